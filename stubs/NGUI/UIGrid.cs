// Stand-in for NGUI's UIGrid: lays its active children out in cells, row by row.
using UnityEngine;

[SceneHeld]
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells a row holds; 0 puts every child on one row.</summary>
	public int maxPerLine = 0;

	/// <summary>Places the active children in their cells, in child order.</summary>
	public void Reposition()
	{
		int nIdx = 0;
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) continue;
			int nCol = maxPerLine > 0 ? nIdx % maxPerLine : nIdx;
			int nRow = maxPerLine > 0 ? nIdx / maxPerLine : 0;
			child.localPosition = new Vector3(nCol * cellWidth, -nRow * cellHeight, child.localPosition.z);
			nIdx++;
		}
	}

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		Reposition();
	}
}
