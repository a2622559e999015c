// Stand-in for UnityEngine.Application: level loading through the host's scene table, quitting, and the app's paths.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_sLevel = "";
		static string s_sCache;

		public static string loadedLevelName { get { return s_sLevel; } }

		/// <summary>Swaps the level at the end of this frame: roots not kept are destroyed, then the host builds the named level.</summary>
		public static void LoadLevel(string name) { PlayerLoop.s_sLevel = name; }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			PlayerLoop.s_sLevel = name;
			PlayerLoop.s_opLevel = new AsyncOperation();
			return PlayerLoop.s_opLevel;
		}

		/// <summary>Recorded for the host (Engine.QuitCalled), which ends the run.</summary>
		public static void Quit() { Engine.QuitCalled = true; }

		public static string temporaryCachePath
		{
			get
			{
				if (s_sCache == null) {
					s_sCache = Path.Combine(Path.GetTempPath(), "allstars-cache");
					Directory.CreateDirectory(s_sCache);
				}
				return s_sCache;
			}
		}
	}
}
