// Stand-in for UnityEngine's colliders and Rigidbody: each collider is a box around its object (no rotation) for rays and
// trigger overlaps; a Rigidbody moves by the velocity AddForce gives it (no gravity: there are no floors to land on).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal override void OnAdded() { Physics.s_lstCol.Add(this); }

		/// <summary>The Rigidbody on this object or the nearest one above it.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = (Rigidbody)PlayerLoop.GetComponent(t.gameObject, typeof(Rigidbody), false);
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalHalf { get { return new Vector3(0.5f, 0.5f, 0.5f); } }

		internal void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(LocalCenter), s = transform.lossyScale, h = LocalHalf;
			h = new Vector3(Math.Abs(h.x * s.x), Math.Abs(h.y * s.y), Math.Abs(h.z * s.z));
			min = c - h;
			max = c + h;
		}

		/// <summary>Distance along the ray to the box, or -1.</summary>
		internal float Hit(Ray ray)
		{
			Box(out Vector3 b0, out Vector3 b1);
			float tMin = 0f, tMax = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { b0.x, b0.y, b0.z }, hi = { b1.x, b1.y, b1.z };
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-8f) {
					if (o[i] < lo[i] || o[i] > hi[i]) return -1f;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return -1f;
			}
			return tMin;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalHalf { get { return size / 2f; } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalHalf { get { return new Vector3(radius, Math.Max(radius, height / 2f), radius); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public bool isKinematic;

		/// <summary>The velocity change of a body of mass 1: a force acts over one 0.02 s physics step of Unity's.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += mode == ForceMode.Force ? force * 0.02f : force;
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

		internal override void EngineUpdate()
		{
			if (!isKinematic) transform.position += velocity * Time.deltaTime;
		}
	}
}
