// Stand-in for UnityEngine.Object: the base of every engine object. A destroyed object compares equal to null (and is false);
// Instantiate deep-copies an object's hierarchy; Destroy acts at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nLastId;

		internal string m_sName = "";
		internal bool m_bDestroyed;
		internal int m_nId = ++s_nLastId;

		public virtual string name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal static bool Alive(Object o) { return (object)o != null && !o.m_bDestroyed; }

		public static implicit operator bool(Object o) { return Alive(o); }

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Alive(this); }

		public override int GetHashCode() { return m_nId; }

		/// <summary>A copy of a prefab's object (the game passes a Transform), placed at the position and rotation.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return PlayerLoop.Instantiate((Component)original, position, rotation);
		}

		/// <summary>Destroys the object (a GameObject with its children and components) at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) PlayerLoop.s_lstKill.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }

		/// <summary>Keeps the object's root when a level is loaded.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_bKeep = true;
		}

		/// <summary>The first live component of the type on an active object of the scene, or null.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in PlayerLoop.FindAll(type)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type) { return PlayerLoop.FindAll(type).ToArray(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return PlayerLoop.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
	}
}
