// Stand-in for UnityEngine.Resources: assets by name from the host's table (Engine.Asset), else blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> s_dict = new Dictionary<string, Object>();

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Assets.Get(s_dict, path, systemTypeInstance, () => Engine.Asset != null ? Engine.Asset(path, systemTypeInstance) : null);
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_bDone = true }; }
	}

	/// <summary>Asset look-up shared by Resources and AssetBundle: one object per name and type, made by the host or as a placeholder.</summary>
	internal static class Assets
	{
		internal static Object Get(Dictionary<string, Object> dict, string name, Type type, Func<Object> hook)
		{
			string sKey = name + "|" + type.FullName;
			if (dict.TryGetValue(sKey, out Object o) && o) return o;
			PlayerLoop.s_nAsset++;
			try {
				o = As(hook() ?? Blank(name.Substring(name.LastIndexOf('/') + 1), type), type);
			}
			finally {
				PlayerLoop.s_nAsset--;
			}
			dict[sKey] = o;
			return o;
		}

		/// <summary>A blank asset of the type (the game asks for a Transform, a UIAtlas or an AudioClip): a prefab object with the component asked for, or a clip.</summary>
		static Object Blank(string name, Type type)
		{
			if (typeof(Component).IsAssignableFrom(type)) {
				GameObject go = new GameObject(name, true);
				if (type != typeof(Transform)) PlayerLoop.AddComponent(go, type, false);
				return go;
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.m_sName = name;
			return o;
		}

		/// <summary>The asset as the type asked for: a prefab's Transform or component when a component type is asked.</summary>
		static Object As(Object o, Type type)
		{
			GameObject go = o as GameObject;
			return go == null ? o : PlayerLoop.GetComponent(go, type, true);
		}
	}
}
