// Stand-in for UnityEngine.Transform: position, rotation and scale of an object, and its place among parent and children.
// Find of a child the scene would hold gives that child, made empty when absent (unless the host marked the transform complete).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_trnfParent;
		internal List<Transform> m_lstChild = new List<Transform>();
		internal bool m_bComplete;
		Vector3 m_v3Pos = Vector3.zero;
		Quaternion m_qRot = Quaternion.identity;
		Vector3 m_v3Scale = Vector3.one;

		public Vector3 localPosition { get { return m_v3Pos; } set { m_v3Pos = value; } }
		public Quaternion localRotation { get { return m_qRot; } set { m_qRot = value; } }
		public Vector3 localScale { get { return m_v3Scale; } set { m_v3Scale = value; } }

		public Vector3 position
		{
			get { return m_trnfParent != null ? m_trnfParent.TransformPoint(m_v3Pos) : m_v3Pos; }
			set { m_v3Pos = m_trnfParent != null ? m_trnfParent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_trnfParent != null ? m_trnfParent.rotation * m_qRot : m_qRot; }
			set { m_qRot = m_trnfParent != null ? Quaternion.Inverse(m_trnfParent.rotation) * value : value; }
		}

		public Vector3 lossyScale
		{
			get { return m_trnfParent != null ? Vector3.Scale(m_trnfParent.lossyScale, m_v3Scale) : m_v3Scale; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return m_qRot.eulerAngles; } set { m_qRot = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_v3Pos + m_qRot * Vector3.Scale(m_v3Scale, p);
			return m_trnfParent != null ? m_trnfParent.TransformPoint(v) : v;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_trnfParent != null) p = m_trnfParent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_qRot) * (p - m_v3Pos);
			return new Vector3(Div(v.x, m_v3Scale.x), Div(v.y, m_v3Scale.y), Div(v.z, m_v3Scale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		/// <summary>Turns the object about its own axes.</summary>
		public void Rotate(Vector3 eulerAngles) { m_qRot = m_qRot * Quaternion.Euler(eulerAngles); }

		/// <summary>Moves the object along its own axes (Space.Self, the only space the game names).</summary>
		public void Translate(Vector3 translation, Space relativeTo) { position += rotation * translation; }

		/// <summary>Setting it keeps the world position, rotation and scale, as Unity does.</summary>
		public Transform parent
		{
			get { return m_trnfParent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform p)
		{
			if (p == m_trnfParent) return;
			Vector3 v3Pos = position, v3Scl = lossyScale;
			Quaternion q = rotation;
			PlayerLoop.ChangeActive(m_go, () => {
				if (m_trnfParent != null) m_trnfParent.m_lstChild.Remove(this);
				else PlayerLoop.s_lstRoot.Remove(this);
				m_trnfParent = p;
				if (p != null) p.m_lstChild.Add(this);
				else if (!m_go.m_bAsset) PlayerLoop.s_lstRoot.Add(this);
			});
			position = v3Pos;
			rotation = q;
			Vector3 v3Par = p != null ? p.lossyScale : Vector3.one;
			m_v3Scale = new Vector3(Div(v3Scl.x, v3Par.x), Div(v3Scl.y, v3Par.y), Div(v3Scl.z, v3Par.z));
		}

		public Transform root { get { return m_trnfParent != null ? m_trnfParent.root : this; } }

		public int childCount { get { return m_lstChild.Count; } }

		public Transform GetChild(int index) { return m_lstChild[index]; }

		/// <summary>The descendant at the path ("a/b/c"), active or not; an absent one is made empty (none if marked complete).</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string seg in name.Split('/')) {
				if (seg.Length == 0) continue;
				Transform c = t.m_lstChild.Find(x => x.m_go.m_sName == seg);
				if (c == null) {
					if (t.m_bComplete) return null;
					c = new GameObject(seg, t.m_go.m_bAsset).m_trnf;
					c.SetParent(t);
				}
				t = c;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_lstChild.ToArray().GetEnumerator(); }
	}
}
