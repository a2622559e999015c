// Stand-in for UnityEngine's small enums the game names.
namespace UnityEngine
{
	public enum Space { Self }

	public enum ForceMode { Force, Impulse, VelocityChange }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum TouchPhase { Began, Moved }

	public enum KeyCode { Escape = 27 }
}
