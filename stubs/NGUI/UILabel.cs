// Stand-in for NGUI's UILabel: keeps its text and style; nothing is drawn.
using UnityEngine;

[SceneHeld]
public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public string text = "";
	public int fontSize = 16;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
}
