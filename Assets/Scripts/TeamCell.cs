using UnityEngine;

/// <summary>
/// Team hero scroll view cell (team and enchant grids of CTeamController).
/// </summary>
public class TeamCell : UIReuseScrollViewCell
{
	CTeamController m_teamCtrl;

	void Awake()
	{
		m_teamCtrl = FindObjectOfType(typeof(CTeamController)) as CTeamController;
	}

	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		TeamCellData tData = CellData as TeamCellData;
		if (tData == null)
			return;

		this.name = tData.Index.ToString("00#") + ":Item:" + tData.heroVO.HeroNo;

		var evtList = this.transform.GetComponent<UIEventTrigger>().onClick;
		if (evtList.Count == 0)
			EventDelegate.Add(evtList, tData.sEventClickMethod);

		m_teamCtrl.DisplayHero(this.transform.Find("Charc"), tData.heroVO);
	}
}
