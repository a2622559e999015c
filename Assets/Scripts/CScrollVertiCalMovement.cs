using UnityEngine;

/// <summary>
/// Vertical scroll over a clipped UIPanel with a few grid items reused for many data rows:
/// ListItemControl fills each grid item with its data row.
/// </summary>
public abstract class CScrollVertiCalMovement : MonoBehaviour
{
	/// <summary>
	/// 전체 데이터 수
	/// </summary>
	public int TotDataCnt;

	protected Transform trnGrid;
	protected UIGrid uiGrid;

	/// <summary>
	/// Finds the panel's Grid and fills its items from the first data row.
	/// </summary>
	public void Start()
	{
		trnGrid = transform.Find("Grid");
		uiGrid = trnGrid.GetComponent<UIGrid>();

		for (int i = 0; i < trnGrid.childCount; i++)
			ListItemControl(i, i);
	}

	/// <summary>
	/// Fills grid item nGridItemIdx with data row nDataSelIdx.
	/// </summary>
	public abstract void ListItemControl(int nGridItemIdx, int nDataSelIdx);
}
