// The Player's commands (wait, click, tap, send, type, show), run on the engine stand-in as the Unity player and
// NGUI's UICamera would deliver them. Paths start at a root object (named, or by its tag, as "UI Root"); one that
// does not matches the first active object whose path ends with it.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class Host
{
	TextWriter m_out;

	public Host(TextWriter output)
	{
		m_out = output;
	}

	/// <summary>Gives the engine the table's scenes and assets and loads "Intro", as the Unity player does.</summary>
	public void Start()
	{
		SceneTable.Load(Path.Combine(AppContext.BaseDirectory, "table"));
		Engine.LoadScene("Intro");
		Engine.Step();
	}

	/// <summary>Runs one command line; false once the game has quit.</summary>
	public bool Do(string sLine)
	{
		sLine = sLine.Trim();
		int n = sLine.IndexOf(' ');
		string sCmd = n < 0 ? sLine : sLine.Substring(0, n);
		string sArg = n < 0 ? "" : sLine.Substring(n + 1).Trim();

		switch(sCmd)
		{
		case "": break;
		case "wait": Wait(float.Parse(sArg, CultureInfo.InvariantCulture)); break;
		case "click": Act(sArg, go => UICamera.Notify(go, "OnClick", null)); break;
		case "tap": Act(sArg, go => Engine.Tap(go.GetComponent<Collider>())); break;
		case "send": Send(sArg.Split(' '), false); break;
		case "type": Send(sArg.Split(' '), true); break;
		case "show": Show(sArg); break;
		default: m_out.WriteLine("unknown command: " + sCmd); break;
		}
		return !Engine.QuitCalled;
	}

	void Wait(float fSec)
	{
		for(float t = 0f; t < fSec - Engine.DeltaTime * 0.5f && !Engine.QuitCalled; t += Engine.DeltaTime)
			Engine.Step();
	}

	void Act(string sPath, Action<GameObject> act)
	{
		GameObject go = Find(sPath);
		if(go == null)
		{
			m_out.WriteLine("not found: " + sPath);
			return;
		}
		act(go);
		Engine.Step();
	}

	/// <summary>send PATH METHOD [ARG] or type PATH TEXT: the longest leading words that name an object are the path.</summary>
	void Send(string[] arrWord, bool bType)
	{
		for(int k = arrWord.Length - 1; k > 0; k--)
		{
			GameObject go = Find(string.Join(" ", arrWord, 0, k));
			if(go == null) continue;

			if(bType)
				go.GetComponent<UIInput>().value = string.Join(" ", arrWord, k, arrWord.Length - k);
			else
				go.SendMessage(arrWord[k], Value(string.Join(" ", arrWord, k + 1, arrWord.Length - k - 1)), SendMessageOptions.RequireReceiver);
			Engine.Step();
			return;
		}
		m_out.WriteLine("not found: " + string.Join(" ", arrWord));
	}

	static object Value(string s)
	{
		bool b;
		if(s.Length == 0) return null;
		return bool.TryParse(s, out b) ? (object)b : s;
	}

	/// <summary>The active object at the path from a root, else the first active one whose path ends with it.</summary>
	GameObject Find(string sPath)
	{
		foreach(GameObject go in Engine.Roots())
		{
			if(!go.activeSelf) continue;
			foreach(string sName in new string[] { go.name, go.tag })
			{
				if(sName == sPath) return go;
				if(sPath.StartsWith(sName + "/"))
				{
					Transform t = Walk(go.transform, sPath.Substring(sName.Length + 1));
					if(t != null) return t.gameObject;
				}
			}
		}
		foreach(GameObject go in Engine.Roots())
		{
			Transform t = EndsWith(go.transform, go.name, "/" + sPath);
			if(t != null) return t.gameObject;
		}
		return null;
	}

	static Transform Walk(Transform t, string sRest)
	{
		for(int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if(!c.gameObject.activeSelf) continue;
			if(c.name == sRest) return c;
			if(sRest.StartsWith(c.name + "/"))
			{
				Transform r = Walk(c, sRest.Substring(c.name.Length + 1));
				if(r != null) return r;
			}
		}
		return null;
	}

	static Transform EndsWith(Transform t, string sFull, string sEnd)
	{
		if(!t.gameObject.activeSelf) return null;
		if(("/" + sFull).EndsWith(sEnd)) return t;
		for(int i = 0; i < t.childCount; i++)
		{
			Transform r = EndsWith(t.GetChild(i), sFull + "/" + t.GetChild(i).name, sEnd);
			if(r != null) return r;
		}
		return null;
	}

	void Show(string sPath)
	{
		if(sPath.Length == 0)
		{
			foreach(GameObject go in Engine.Roots()) Print(go.transform, 0);
			return;
		}
		GameObject goAt = Find(sPath);
		if(goAt == null) m_out.WriteLine("not found: " + sPath);
		else Print(goAt.transform, 0);
	}

	/// <summary>One line an active object, indented by depth, with what its widgets show.</summary>
	void Print(Transform t, int nDepth)
	{
		if(!t.gameObject.activeSelf) return;
		StringBuilder sb = new StringBuilder(new string(' ', nDepth * 2)).Append(t.name);
		foreach(Component c in t.GetComponents<Component>())
		{
			if(c is UILabel) sb.Append(" \"").Append(((UILabel)c).text.Replace("\n", "\\n")).Append('"');
			else if(c is UISprite) sb.Append(" [").Append(((UISprite)c).spriteName).Append(']');
			else if(c is UIInput) sb.Append(" input=").Append(((UIInput)c).value);
			else if(c is UISlider) sb.Append(" slider=").Append(((UISlider)c).value.ToString(CultureInfo.InvariantCulture));
			else if(c is UIToggle) sb.Append(" toggle=").Append(((UIToggle)c).value);
		}
		m_out.WriteLine(sb.ToString());
		for(int i = 0; i < t.childCount; i++) Print(t.GetChild(i), nDepth + 1);
	}
}
