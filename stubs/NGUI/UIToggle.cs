// Stand-in for NGUI's UIToggle: a check box or tab; a tap flips it (in a group it turns the others off) and onChange runs on each change and once at start.
using System.Collections.Generic;
using UnityEngine;

[SceneHeld]
public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	private static List<UIToggle> s_lstActive = new List<UIToggle>();

	[System.NonSerialized] private bool m_bValue;
	[System.NonSerialized] private bool m_bStarted;

	/// <summary>Toggles of the same non-zero group are radio buttons: one on at a time.</summary>
	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public bool value
	{
		get { return m_bStarted ? m_bValue : startsActive; }
		set
		{
			if (!m_bStarted) startsActive = value;
			else if (m_bValue != value) Set(value);
		}
	}

	void OnEnable()
	{
		s_lstActive.Add(this);
	}

	void OnDisable()
	{
		s_lstActive.Remove(this);
	}

	/// <summary>At start the toggle takes its first value, and onChange runs with it.</summary>
	void Start()
	{
		m_bStarted = true;
		m_bValue = !startsActive;
		Set(startsActive);
	}

	void OnClick()
	{
		if (!enabled || (m_bValue && group != 0)) return;
		value = !value;
	}

	private void Set(bool bValue)
	{
		if (bValue && group != 0) {
			foreach (UIToggle tgl in s_lstActive.ToArray()) {
				if (tgl != this && tgl.group == group) tgl.value = false;
			}
		}
		m_bValue = bValue;
		UIToggle prev = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		}
		finally {
			current = prev;
		}
	}
}
