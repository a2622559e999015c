// Stand-in for UnityEngine.AssetBundle (Unity 4's Load) and Caching: a bundle's assets come from the host's table
// (Engine.BundleAsset), else blank placeholders; nothing is downloaded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		Dictionary<string, Object> m_dict = new Dictionary<string, Object>();

		internal AssetBundle(string name) { m_sName = name; }

		public Object Load(string name, Type type)
		{
			return Assets.Get(m_dict, name, type, () => Engine.BundleAsset != null ? Engine.BundleAsset(m_sName, name, type) : null);
		}

		public void Unload(bool unloadAllLoadedObjects) { m_dict.Clear(); }
	}

	public static class Caching
	{
		internal static HashSet<string> s_set = new HashSet<string>();

		public static bool ready { get { return true; } }

		/// <summary>Whether the bundle at the url was fetched at that version during this run.</summary>
		public static bool IsVersionCached(string url, int version) { return s_set.Contains(url + "#" + version); }
	}
}
