// Stand-in for NGUI's UIWidget: colour, alpha and depth of a label, sprite or texture; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	private Color m_clr = Color.white;
	private GameObject m_goAnchor;

	public int depth;

	public Color color
	{
		get { return m_clr; }
		set { m_clr = value; }
	}

	public override float alpha
	{
		get { return m_clr.a; }
		set { m_clr.a = value; }
	}

	/// <summary>The object the widget is anchored to (its edges follow it on screen).</summary>
	public GameObject anchorTarget { get { return m_goAnchor; } }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		m_goAnchor = go;
	}

	/// <summary>Sizes the widget to its art; nothing is drawn here, so there is nothing to size.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}
