// The Player's table of what the game's scenes, Resources prefabs and bundle assets hold, and which events an
// animation clip fires, read from table/*.txt (derived from the code's own look-ups; the scenes themselves are not
// written). Sections: [scene NAME NAME …] (one section for several scenes that hold the same objects), [prefab NAME],
// [asset BUNDLE NAME] (NAME may end with *), [clips].
// Object lines: PATH | item | item …, PATH from a root in a scene and from the prefab's root ("." is the root) in a
// prefab or asset; an item is "tag TAG", "off" (inactive), "complete" (Find gives only the children the table lists),
// "at X Y Z" (position), "Type.field=VALUE" (a component's setting, e.g. UIToggle.group=1),
// "LIST METHOD" (the editor's wiring: a widget's event list, e.g. onClick, onChange, onFinished, calls METHOD of the first
// script of the scene or prefab that has it) or the type names of its components. Clip lines: PARAMETER VALUE | SECONDS
// [loop|hold] | EVENT EVENT(ARG) …, VALUE * for any but 0; an event fires at the clip's end, or at SECONDS in it if EVENT@SECONDS
// (in order of time); "hold" stays at the clip's end while the value holds; PARAMETER VALUE MODEL: only for animators whose
// object's name starts with MODEL, before the lines without one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class SceneTable
{
	static Dictionary<string, List<string>> s_dictSection = new Dictionary<string, List<string>>();

	public static void Load(string sDir)
	{
		s_dictSection.Clear();
		string[] arrFile = Directory.GetFiles(sDir, "*.txt");
		Array.Sort(arrFile, StringComparer.Ordinal);
		foreach(string sFile in arrFile)
		{
			List<string> lstLine = null;
			foreach(string sRaw in File.ReadAllLines(sFile))
			{
				string sLine = sRaw.Trim();
				if(sLine.Length == 0 || sLine.StartsWith("#")) continue;
				if(sLine.StartsWith("[") && sLine.EndsWith("]"))
				{
					string sKey = sLine.Substring(1, sLine.Length - 2);
					if(!s_dictSection.TryGetValue(sKey, out lstLine)) s_dictSection[sKey] = lstLine = new List<string>();
				}
				else lstLine.Add(sLine);
			}
		}

		Engine.Scene = sName => Build(Scene(sName), null);
		Engine.Asset = (sName, type) => Make(Section("prefab " + sName), sName);
		Engine.BundleAsset = (sBundle, sName, type) => Make(Asset(sBundle, sName), sName);
		Engine.ClipFor = ClipFor;
	}

	static List<string> Section(string sKey)
	{
		List<string> lst;
		return s_dictSection.TryGetValue(sKey, out lst) ? lst : null;
	}

	static List<string> Scene(string sName)
	{
		foreach(KeyValuePair<string, List<string>> kv in s_dictSection)
			if(kv.Key.StartsWith("scene ") && Array.IndexOf(kv.Key.Split(' '), sName) > 0) return kv.Value;
		return null;
	}

	static List<string> Asset(string sBundle, string sName)
	{
		foreach(KeyValuePair<string, List<string>> kv in s_dictSection)
		{
			string[] arr = kv.Key.Split(new char[] { ' ' }, 3);
			if(arr[0] != "asset" || !sBundle.Contains(arr[1])) continue;
			if(arr[2] == sName || (arr[2].EndsWith("*") && sName.StartsWith(arr[2].TrimEnd('*')))) return kv.Value;
		}
		return null;
	}

	static UnityEngine.Object Make(List<string> lstLine, string sName)
	{
		if(lstLine == null) return null;
		GameObject go = new GameObject(sName);
		Build(lstLine, go);
		return go;
	}

	/// <summary>Makes the lines' objects under the root (or as scene roots), their components, tags and places; "off" ones last.</summary>
	static void Build(List<string> lstLine, GameObject goRoot)
	{
		List<GameObject> lstOff = new List<GameObject>();
		List<KeyValuePair<GameObject, string>> lstWire = new List<KeyValuePair<GameObject, string>>();
		foreach(string sLine in lstLine)
		{
			string[] arrItem = sLine.Split('|');
			GameObject go = Path(goRoot, arrItem[0].Trim());
			for(int i = 1; i < arrItem.Length; i++)
			{
				string sItem = arrItem[i].Trim();
				if(sItem == "off") lstOff.Add(go);
				else if(sItem == "complete") Engine.MarkComplete(go.transform);
				else if(sItem.StartsWith("tag ")) go.tag = sItem.Substring(4);
				else if(sItem.StartsWith("on") && sItem.Contains(" ")) lstWire.Add(new KeyValuePair<GameObject, string>(go, sItem));
				else if(sItem.Contains("=")) Assign(go, sItem);
				else if(sItem.StartsWith("at "))
				{
					float[] arr = Array.ConvertAll(sItem.Substring(3).Split(' '), s => float.Parse(s, CultureInfo.InvariantCulture));
					go.transform.position = new Vector3(arr[0], arr[1], arr[2]);
				}
				else foreach(string sType in sItem.Split(' ')) go.AddComponent(TypeOf(sType));
			}
		}
		foreach(KeyValuePair<GameObject, string> kv in lstWire) Wire(kv.Key, kv.Value, goRoot);
		foreach(GameObject go in lstOff) go.SetActive(false);
	}

	/// <summary>Type.field=VALUE: a value the editor keeps on the object's component.</summary>
	static void Assign(GameObject go, string sItem)
	{
		int nDot = sItem.IndexOf('.'), nEq = sItem.IndexOf('=');
		Component c = go.GetComponent(TypeOf(sItem.Substring(0, nDot)));
		string sMember = sItem.Substring(nDot + 1, nEq - nDot - 1);
		FieldInfo fi = c.GetType().GetField(sMember);
		Type type = fi != null ? fi.FieldType : c.GetType().GetProperty(sMember).PropertyType;
		object val = Convert.ChangeType(sItem.Substring(nEq + 1), type, CultureInfo.InvariantCulture);
		if(fi != null) fi.SetValue(c, val);
		else c.GetType().GetProperty(sMember).SetValue(c, val);
	}

	/// <summary>LIST METHOD (onClick, onChange, onFinished …): an event delegate in the object's list of that name to the first script of the scene (or prefab) with that method.</summary>
	static void Wire(GameObject go, string sItem, GameObject goRoot)
	{
		string sList = sItem.Substring(0, sItem.IndexOf(' ')), sMethod = sItem.Substring(sItem.IndexOf(' ') + 1);
		foreach(GameObject goTop in goRoot != null ? new List<GameObject> { goRoot } : Engine.Roots())
		{
			foreach(MonoBehaviour mb in goTop.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if(mb.GetType().GetMethod(sMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
				foreach(Component c in go.GetComponents<Component>())
				{
					FieldInfo fi = c.GetType().GetField(sList);
					if(fi == null || fi.FieldType != typeof(List<EventDelegate>)) continue;
					EventDelegate.Add((List<EventDelegate>)fi.GetValue(c), new EventDelegate(mb, sMethod));
					return;
				}
			}
		}
	}

	/// <summary>The object at the path, made with its parents where missing.</summary>
	static GameObject Path(GameObject goRoot, string sPath)
	{
		if(sPath == ".") return goRoot;
		Transform t = goRoot != null ? goRoot.transform : null;
		foreach(string sName in sPath.Split('/'))
		{
			Transform c = null;
			if(t != null)
			{
				for(int i = 0; i < t.childCount && c == null; i++) if(t.GetChild(i).name == sName) c = t.GetChild(i);
			}
			else
			{
				foreach(GameObject go in Engine.Roots()) if(go.name == sName && c == null) c = go.transform;
			}
			if(c == null)
			{
				c = new GameObject(sName).transform;
				if(t != null) c.parent = t;
			}
			t = c;
		}
		return t.gameObject;
	}

	static Type TypeOf(string sName)
	{
		return typeof(MonoBehaviour).Assembly.GetType(sName) ?? typeof(MonoBehaviour).Assembly.GetType("UnityEngine." + sName);
	}

	/// <summary>The clip a state parameter's value starts: its length and the events it fires, from [clips].</summary>
	static Engine.Clip ClipFor(Animator anim, string sParam, int nValue)
	{
		string[] arrItem = null;
		foreach(string sLine in Section("clips"))
		{
			string[] arrKey = sLine.Split('|')[0].Trim().Split(' ');
			if(arrKey[0] != sParam || (arrKey[1] == "*" ? nValue == 0 : arrKey[1] != nValue.ToString())) continue;
			if(arrKey.Length > 2 ? !anim.name.StartsWith(arrKey[2]) : arrItem != null) continue;
			arrItem = sLine.Split('|');
			if(arrKey.Length > 2) break;
		}
		if(arrItem == null) return null;

		Engine.Clip clip = new Engine.Clip();
		clip.sState = "Base Layer." + sParam;
		string[] arrLen = arrItem[1].Trim().Split(' ');
		clip.fLength = float.Parse(arrLen[0], CultureInfo.InvariantCulture);
		clip.bLoop = arrLen.Length > 1 && arrLen[1] == "loop";
		clip.bHold = arrLen.Length > 1 && arrLen[1] == "hold";
		foreach(string sItem in arrItem[2].Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string sEvt = sItem.Split('@')[0];
			clip.lstAt.Add(sItem.Contains("@") ? float.Parse(sItem.Split('@')[1], CultureInfo.InvariantCulture) : clip.fLength);
			int n = sEvt.IndexOf('(');
			object arg = n < 0 ? null : sEvt.Substring(n + 1, sEvt.Length - n - 2);
			int nArg;
			if(arg != null && int.TryParse((string)arg, out nArg)) arg = nArg;
			clip.lstEvent.Add(new KeyValuePair<string, object>(n < 0 ? sEvt : sEvt.Substring(0, n), arg));
		}
		return clip;
	}
}
