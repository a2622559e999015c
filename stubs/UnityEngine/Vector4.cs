// Stand-in for UnityEngine.Vector4 (a clip region here): of its four floats only the w the game reads.
namespace UnityEngine
{
	public struct Vector4
	{
		public float w;
	}
}
