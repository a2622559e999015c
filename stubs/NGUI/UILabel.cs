// Stand-in for NGUI's UILabel: keeps its text and style; nothing is drawn.
using UnityEngine;

[SceneHeld]
public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Outline,
	}

	public string text = "";
	public int fontSize;
	public Effect effectStyle;
	public Color effectColor;
	public Vector2 effectDistance;
}
