// Stand-in for UnityEngine's small enums the game names.
namespace UnityEngine
{
	public enum Space { World, Self }

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }
}
