// Stand-in for UnityEngine.Camera: keeps its settings; a simple fixed projection maps world points to the screen and back.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera" on an active object, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in PlayerLoop.Tagged("MainCamera")) {
					Camera cam = (Camera)PlayerLoop.GetComponent(go, typeof(Camera), false);
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		/// <summary>World units per pixel at distance 1 (a perspective camera: none here is orthographic).</summary>
		float Unit
		{
			get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0) / (Screen.height / 2f); }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = Math.Max(v.z, 0.01f);
			return new Vector3(Screen.width / 2f + v.x / f / Unit, Screen.height / 2f + v.y / f / Unit, v.z);
		}

		/// <summary>A ray from the camera through the screen point; it hits only what the host tapped (see Physics).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 d = new Vector3((position.x - Screen.width / 2f) * Unit, (position.y - Screen.height / 2f) * Unit, 1f);
			Ray ray = new Ray(transform.position, transform.rotation * d);
			ray.m_cam = this;
			return ray;
		}
	}
}
