// Stand-in engine's host side (not Unity's): what the Player calls to run the game's scripts without Unity.
// Hooks the host sets: Scene(name) builds a level's root objects (new GameObject, AddComponent …; they wake once it returns);
// Asset(name, type) gives a Resources asset and BundleAsset(bundle, name, type) an asset of a bundle (objects made inside
// these two are prefabs, outside the scene; null gives a blank placeholder); ClipFor(animator, parameter, value) tells what
// the clip a state parameter starts fires (null: nothing). Frames: LoadScene(name) swaps the level now; Step() runs one frame
// of DeltaTime game seconds. Input: Tap(collider): pressed in the next frame, released in the one after. Roots() lists the
// scene's root objects; QuitCalled tells Application.Quit was called.
// GetComponent adds an absent component only of the engine's types (namespace UnityEngine; renderers never: they are art the table
// gives) or of types marked [SceneHeld].
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>What a state's clip does: it sends its events in order, each at its time in lstAt (at animator speed 1; at fLength if not given), then loops while the state holds if bLoop, or stays at its end while it holds if bHold.</summary>
		public class Clip
		{
			public string sState = "Base Layer.Idle";
			public float fLength = 0.3f;
			public bool bLoop;
			public bool bHold;
			public List<KeyValuePair<string, object>> lstEvent = new List<KeyValuePair<string, object>>();
			public List<float> lstAt = new List<float>();
		}

		public static Action<string> Scene;
		public static Func<string, Type, Object> Asset;
		public static Func<string, string, Type, Object> BundleAsset;
		public static Func<Animator, string, int, Clip> ClipFor;

		public static float DeltaTime = 1f / 30f;
		public static bool QuitCalled;

		public static void LoadScene(string name) { PlayerLoop.SwapLevel(name); }

		public static void Step() { PlayerLoop.Step(); }

		/// <summary>
		/// A one-finger touch at the collider's screen point during the next frame (touchCount 1, mouse button down and up);
		/// that frame, rays from the screen hit it at its position.
		/// </summary>
		public static void Tap(Collider collider)
		{
			Camera cam = Physics.CameraOf(collider);
			Input.s_v3Next = cam != null ? cam.WorldToScreenPoint(collider.transform.position) : Vector3.zero;
			Input.s_bNext = true;
			Physics.s_colNext = collider;
		}

		public static List<GameObject> Roots()
		{
			return PlayerLoop.s_lstRoot.ConvertAll(t => t.gameObject);
		}

		/// <summary>From now on Find under the transform gives only children that exist.</summary>
		public static void MarkComplete(Transform t) { t.m_bComplete = true; }

		/// <summary>Runs an action at the start of the next frame.</summary>
		public static void Later(Action action) { PlayerLoop.s_lstLater.Add(action); }
	}
}
