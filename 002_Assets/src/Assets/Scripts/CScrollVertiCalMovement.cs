using UnityEngine;

/// <summary>
/// Vertical scroll over a clipped UIPanel with a few grid items reused for many data rows:
/// as the panel scrolls, each grid item moves to its row and ListItemControl refills it.
/// </summary>
public abstract class CScrollVertiCalMovement : MonoBehaviour
{
	/// <summary>
	/// 전체 데이터 수
	/// </summary>
	public int TotDataCnt;

	protected Transform trnGrid;
	protected UIGrid uiGrid;

	UIPanel m_uiPanel;
	float m_fInitOffsetY;
	int m_nFirstLine;

	/// <summary>
	/// Finds the panel's Grid and fills its items from the first data row.
	/// </summary>
	public void Start()
	{
		m_uiPanel = GetComponent<UIPanel>();
		trnGrid = transform.Find("Grid");
		uiGrid = trnGrid.GetComponent<UIGrid>();
		m_fInitOffsetY = m_uiPanel.clipOffset.y;
		m_nFirstLine = -1;
		LateUpdate();
	}

	protected void LateUpdate()
	{
		if (uiGrid == null)
			return;

		int nCols = Mathf.Max(1, uiGrid.maxPerLine);
		int nLine = (int)((m_fInitOffsetY - m_uiPanel.clipOffset.y) / uiGrid.cellHeight);
		nLine = Mathf.Max(0, Mathf.Min(nLine, (TotDataCnt - 1) / nCols));
		if (nLine == m_nFirstLine)
			return;
		m_nFirstLine = nLine;

		for (int i = 0; i < trnGrid.childCount; i++)
		{
			int nRow = nLine + i / nCols;
			Transform trnfItem = trnGrid.GetChild(i);
			trnfItem.localPosition = new Vector3(trnfItem.localPosition.x, -nRow * uiGrid.cellHeight, trnfItem.localPosition.z);
			ListItemControl(i, nRow * nCols + i % nCols);
		}
	}

	/// <summary>
	/// Fills grid item nGridItemIdx with data row nDataSelIdx.
	/// </summary>
	public abstract void ListItemControl(int nGridItemIdx, int nDataSelIdx);
}
