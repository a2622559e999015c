// Stand-in for NGUI's UIButton: runs its onClick list when tapped while enabled, and shows its state by sprite name.
using System.Collections.Generic;
using UnityEngine;

[SceneHeld]
public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	private bool m_bEnabled = true;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>A disabled button takes no taps and shows its disabled look.</summary>
	public bool isEnabled
	{
		get { return enabled && m_bEnabled; }
		set
		{
			m_bEnabled = value;
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	protected override void OnStateChanged()
	{
		UISprite sprite = GetComponent<UIWidget>() as UISprite;
		if (sprite == null) return;
		string sName = state == State.Disabled ? disabledSprite : normalSprite;
		if (!string.IsNullOrEmpty(sName)) sprite.spriteName = sName;
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try {
			EventDelegate.Execute(onClick);
		}
		finally {
			current = null;
		}
	}
}
