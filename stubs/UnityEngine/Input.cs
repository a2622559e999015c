// Stand-in for UnityEngine.Input: the touch the host reports (Engine.Tap): pressed for one frame, released the next;
// no keys are ever down.
namespace UnityEngine
{
	public static class Input
	{
		internal static bool s_bNext;
		internal static Vector3 s_v3Next;
		/// <summary>0 no touch, 1 pressed this frame, 2 released this frame.</summary>
		static int s_nState;
		static Vector3 s_v3Pos;

		internal static void BeginFrame()
		{
			if (s_nState == 1) s_nState = 2;
			else if (s_bNext) {
				s_nState = 1;
				s_v3Pos = s_v3Next;
				s_bNext = false;
				Physics.s_colTap = Physics.s_colNext;
				Physics.s_colNext = null;
			}
		}

		internal static void EndFrame()
		{
			if (s_nState != 2) return;
			s_nState = 0;
			Physics.s_colTap = null;
		}

		public static Vector3 mousePosition { get { return s_v3Pos; } }
		public static int touchCount { get { return s_nState == 1 ? 1 : 0; } }
		public static Touch[] touches { get { return s_nState == 1 ? new[] { new Touch { phase = TouchPhase.Began } } : new Touch[0]; } }

		public static bool GetMouseButtonDown(int button) { return s_nState == 1 && button == 0; }
		public static bool GetMouseButtonUp(int button) { return s_nState == 2 && button == 0; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 deltaPosition;
		public float deltaTime;
	}
}
