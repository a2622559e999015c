// Stand-in for UnityEngine.GameObject: a named, tagged object of the scene with its Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_trnf;
		internal List<Component> m_lstCmp = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bAsset;
		internal bool m_bKeep;
		string m_sTag = "Untagged";

		/// <summary>
		/// Any int is kept; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		/// <summary>
		/// While PlayerLoop.s_nAsset is above 0, the object stays off the scene's roots; a new
		/// GameObject in Unity always joins the scene.
		/// </summary>
		public GameObject(string name) : this(name, PlayerLoop.s_nAsset > 0) { }

		internal GameObject(string name, bool bAsset)
		{
			m_sName = name;
			m_bAsset = bAsset;
			m_trnf = new Transform();
			m_trnf.m_go = this;
			m_lstCmp.Add(m_trnf);
			if (!bAsset) PlayerLoop.s_lstRoot.Add(m_trnf);
			PlayerLoop.s_nVer++;
		}

		public override string name
		{
			get { return m_sName; }
			set { m_sName = value; PlayerLoop.s_nVer++; }
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_trnf; } }

		public string tag
		{
			get { return m_sTag; }
			// Any string is taken; Unity throws for a tag that is not defined.
			set { m_sTag = value; PlayerLoop.s_nVer++; }
		}

		public bool activeSelf { get { return m_bActive; } }

		public bool activeInHierarchy
		{
			get { return m_bActive && (m_trnf.m_trnfParent == null || m_trnf.m_trnfParent.m_go.activeInHierarchy); }
		}

		/// <summary>Activates or deactivates the object; its scripts get Awake/OnEnable or OnDisable (and lose their coroutines).</summary>
		public void SetActive(bool value)
		{
			if (m_bActive == value) return;
			PlayerLoop.ChangeActive(this, () => m_bActive = value);
		}

		public Component AddComponent(Type componentType) { return PlayerLoop.AddComponent(this, componentType, true); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Passing true may add an absent component (see Engine), where Unity returns null.
		/// </summary>
		public Component GetComponent(Type type) { return PlayerLoop.GetComponent(this, type, true); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component { return (T)PlayerLoop.GetComponentInChildren(this, typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return PlayerLoop.GetComponents<T>(this, false, true); }
		public T[] GetComponentsInChildren<T>() where T : Component { return PlayerLoop.GetComponents<T>(this, true, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return PlayerLoop.GetComponents<T>(this, true, includeInactive); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		/// <summary>Calls the method named on every script of the object (public or not), the overload chosen by the argument's type.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) { PlayerLoop.SendMessage(this, methodName, value, true, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName) { PlayerLoop.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { PlayerLoop.SendMessage(this, methodName, null, false, options); }

		/// <summary>The active object of that name, or at that path from a root ("a/b/c"), or null.</summary>
		public static GameObject Find(string name) { return PlayerLoop.FindGameObject(name); }

		public static GameObject FindWithTag(string tag)
		{
			List<GameObject> lst = PlayerLoop.Tagged(tag);
			return lst.Count > 0 ? lst[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return PlayerLoop.Tagged(tag).ToArray();
		}
	}
}
