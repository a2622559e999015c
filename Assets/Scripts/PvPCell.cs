using UnityEngine;

/// <summary>
/// Arena hero scroll view cell (CAreaMap PvP tab 2).
/// </summary>
public class PvPCell : UIReuseScrollViewCell
{
	CAreaMap m_areaMap;

	void Awake()
	{
		m_areaMap = FindObjectOfType(typeof(CAreaMap)) as CAreaMap;
	}

	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		PvPCellData tData = CellData as PvPCellData;
		if (tData == null)
			return;

		this.name = tData.Index.ToString("00#") + ":Item:" + tData.heroVO.HeroNo;

		var evtList = this.transform.GetComponent<UIEventTrigger>().onClick;
		if (evtList.Count == 0)
			EventDelegate.Add(evtList, tData.onClickHero);

		m_areaMap.DisplayHero(this.transform.Find("Charc"), tData.heroVO, true);
	}
}
