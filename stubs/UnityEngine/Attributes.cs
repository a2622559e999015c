// Stand-in for UnityEngine's script attributes (serialization and editor marks), and the mark the stand-in kits put on their components.
using System;

namespace UnityEngine
{
	/// <summary>A non-public field kept in scenes and prefabs (copied by Instantiate).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	/// <summary>
	/// Not Unity's: marks a stand-in kit's component (NGUI …) as one the scene would hold, like the engine's own:
	/// GetComponent adds it when absent, and Instantiate copies all its fields. Inherited by subclasses.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class SceneHeldAttribute : Attribute { }
}
