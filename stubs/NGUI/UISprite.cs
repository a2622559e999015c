// Stand-in for NGUI's UISprite: keeps its atlas, sprite name and fill; nothing is drawn.
using UnityEngine;

[SceneHeld]
public class UISprite : UIWidget
{
	private float m_fFill = 1f;

	public UIAtlas atlas;
	public string spriteName;

	public float fillAmount
	{
		get { return m_fFill; }
		set { m_fFill = Mathf.Clamp01(value); }
	}
}
