// Stand-in for NGUI's UIWidget: colour, alpha and depth of a label, sprite or texture; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public int depth;
	public Color color = Color.white;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Anchors the widget's edges to the object on screen; nothing is laid out here.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
	}

	/// <summary>Sizes the widget to its art; nothing is drawn here, so there is nothing to size.</summary>
	public void MakePixelPerfect()
	{
	}
}
