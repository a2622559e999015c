// Stand-in for NGUI's UIPanel: a clipped area of widgets; keeps its clip values and alpha, nothing is drawn.
using UnityEngine;

[SceneHeld]
public class UIPanel : UIRect
{
	private float m_fAlpha = 1f;

	public Vector2 clipOffset;
	public Vector4 baseClipRegion;

	public override float alpha
	{
		get { return m_fAlpha; }
		set { m_fAlpha = value; }
	}

	/// <summary>Rebuilds the panel's draw calls; nothing is drawn here.</summary>
	public void Refresh()
	{
	}
}
