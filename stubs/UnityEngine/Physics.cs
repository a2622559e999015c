// Stand-in for UnityEngine.Physics: rays against the colliders' boxes, and trigger messages when colliders overlap.
// A ray from the screen (Camera.ScreenPointToRay) hits only what the host tapped (Engine.Tap), seen by that camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		internal static List<Collider> s_lstCol = new List<Collider>();
		internal static Collider s_colTap;
		internal static Collider s_colNext;
		static HashSet<long> s_setTouch = new HashSet<long>();
		static HashSet<int> s_setIgnore = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			int n = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore) s_setIgnore.Add(n);
			else s_setIgnore.Remove(n);
		}

		static bool Ignored(Collider a, Collider b)
		{
			int l1 = a.gameObject.layer, l2 = b.gameObject.layer;
			return s_setIgnore.Contains(Math.Min(l1, l2) * 32 + Math.Max(l1, l2));
		}

		/// <summary>The camera that sees the collider: the nearest camera above it, else the main camera.</summary>
		internal static Camera CameraOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent) {
				Camera cam = (Camera)PlayerLoop.GetComponent(t.gameObject, typeof(Camera), false);
				if (cam != null) return cam;
			}
			return Camera.main;
		}

		static List<Collider> Live()
		{
			s_lstCol.RemoveAll(c => c.m_bDestroyed);
			return s_lstCol.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			List<RaycastHit> lst = new List<RaycastHit>();
			// The distance argument is ignored for a screen ray, unlike Unity.
			if (ray.m_cam != null) {
				if (s_colTap != null && CameraOf(s_colTap) == ray.m_cam)
					lst.Add(new RaycastHit { m_col = s_colTap, point = s_colTap.transform.position, distance = Vector3.Distance(ray.origin, s_colTap.transform.position) });
				return lst.ToArray();
			}
			foreach (Collider c in Live()) {
				// A ray that starts inside a box hits it at distance 0, and colliders on the
				// Ignore Raycast layer are hit too; Unity's default ray skips both.
				float f = c.Hit(ray);
				if (f >= 0f && f <= distance) lst.Add(new RaycastHit { m_col = c, point = ray.GetPoint(f), distance = f });
			}
			// Hits are sorted nearest first; Unity's RaycastAll gives them in no set order.
			lst.Sort((a, b) => a.distance.CompareTo(b.distance));
			return lst.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			RaycastHit[] arr = RaycastAll(ray, distance);
			hitInfo = arr.Length > 0 ? arr[0] : new RaycastHit();
			return arr.Length > 0;
		}

		static bool HasBody(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

		static void Tell(Collider c, string msg, Collider other)
		{
			if (!c || !c.gameObject.activeInHierarchy) return;
			c.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>OnTriggerEnter/Exit(Collider) to both objects when a pair with a trigger and a body starts or stops overlapping.</summary>
		internal static void CheckTriggers()
		{
			List<Collider> lst = Live();
			int n = lst.Count;
			Vector3[] arrMin = new Vector3[n], arrMax = new Vector3[n];
			bool[] arrBody = new bool[n];
			for (int i = 0; i < n; i++) {
				lst[i].Box(out arrMin[i], out arrMax[i]);
				arrBody[i] = HasBody(lst[i]);
			}
			HashSet<long> setNow = new HashSet<long>();
			List<Collider[]> lstEnter = new List<Collider[]>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++) {
					Collider a = lst[i], b = lst[j];
					if (!(a.isTrigger || b.isTrigger) || !(arrBody[i] || arrBody[j])) continue;
					Vector3 a0 = arrMin[i], a1 = arrMax[i], b0 = arrMin[j], b1 = arrMax[j];
					if (a0.x > b1.x || b0.x > a1.x || a0.y > b1.y || b0.y > a1.y || a0.z > b1.z || b0.z > a1.z) continue;
					if (a.gameObject == b.gameObject || Ignored(a, b)) continue;
					long nKey = Key(a, b);
					setNow.Add(nKey);
					if (!s_setTouch.Contains(nKey)) lstEnter.Add(new[] { a, b });
				}
			List<Collider[]> lstExit = new List<Collider[]>();
			foreach (long nKey in s_setTouch)
				if (!setNow.Contains(nKey)) {
					Collider a = lst.Find(c => c.m_nId == (int)(nKey >> 32)), b = lst.Find(c => c.m_nId == (int)(nKey & 0xffffffff));
					if (a != null && b != null) lstExit.Add(new[] { a, b });
				}
			s_setTouch = setNow;
			foreach (Collider[] p in lstEnter) { Tell(p[0], "OnTriggerEnter", p[1]); Tell(p[1], "OnTriggerEnter", p[0]); }
			foreach (Collider[] p in lstExit) { Tell(p[0], "OnTriggerExit", p[1]); Tell(p[1], "OnTriggerExit", p[0]); }
		}

		static long Key(Collider a, Collider b) { return ((long)a.m_nId << 32) | (uint)b.m_nId; }
	}

	public struct Ray
	{
		Vector3 m_v3Origin;
		Vector3 m_v3Dir;
		/// <summary>The camera a screen ray comes from (null for other rays).</summary>
		internal Camera m_cam;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_v3Origin = origin;
			m_v3Dir = direction.normalized;
			m_cam = null;
		}

		public Vector3 origin { get { return m_v3Origin; } }
		public Vector3 direction { get { return m_v3Dir; } }
		public Vector3 GetPoint(float distance) { return m_v3Origin + m_v3Dir * distance; }
	}

	public struct RaycastHit
	{
		internal Collider m_col;

		public Vector3 point;
		public float distance;

		public Collider collider { get { return m_col; } }
	}

	public struct LayerMask
	{
		static List<string> s_lstName = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>The built-in layers keep Unity's numbers; other names get the next free number from 8 on.</summary>
		public static int NameToLayer(string layerName)
		{
			int n = s_lstName.IndexOf(layerName);
			if (n >= 0) return n;
			// An unknown name becomes a new layer, past 31 if need be, where Unity returns -1.
			s_lstName.Add(layerName);
			return s_lstName.Count - 1;
		}
	}
}
