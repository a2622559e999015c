// Stand-in for NGUI's NGUIDebug: its on-screen log goes to the engine's log.
using UnityEngine;

public static class NGUIDebug
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
