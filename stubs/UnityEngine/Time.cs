// Stand-in for UnityEngine.Time: game time, advanced only by the frames the host runs (Engine.Step), in fixed steps.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_fTime;
		internal static float s_fReal;
		internal static int s_nFrame;

		public static float timeScale = 1f;
		public static float time { get { return s_fTime; } }
		public static float deltaTime { get { return Engine.DeltaTime * timeScale; } }
		public static float realtimeSinceStartup { get { return s_fReal; } }
	}
}
