// Stand-in for UnityEngine.Component: a part of a GameObject, reaching its object, siblings and messages.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.m_trnf; } }

		public override string name
		{
			get { return m_go.name; }
			set { m_go.name = value; }
		}

		public string tag { get { return m_go.tag; } }

		public T GetComponent<T>() where T : Component { return m_go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_go.GetComponentInChildren<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_go.GetComponentsInChildren<T>(); }

		public AudioSource audio { get { return m_go.audio; } }
		public Camera camera { get { return m_go.camera; } }
		public Collider collider { get { return m_go.collider; } }
		public Rigidbody rigidbody { get { return m_go.rigidbody; } }

		public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
		public void SendMessage(string methodName) { m_go.SendMessage(methodName); }

		/// <summary>Per-frame work of an engine component (animator, agent …), run by the frame loop.</summary>
		internal virtual void EngineUpdate() { }

		/// <summary>Called when the component joins an object of the scene.</summary>
		internal virtual void OnAdded() { }
	}

	/// <summary>A component that can be enabled or disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value) return;
				m_bEnabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}
	}
}
