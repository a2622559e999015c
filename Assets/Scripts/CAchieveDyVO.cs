/// <summary>
/// A daily quest (ACHVDY row, 8 columns): 0 AchieveNo, 1 Title, 2 Contents ("{0}" = AchieveCount), 3 CurrentCount,
/// 4 AchieveCount, 5 ItemCode, 6 ItemCount (the reward), 7 Status ("R" reward ready, "E" ended, else in progress).
/// </summary>
public class CAchieveDyVO
{
	int		m_nAchvNo, m_nCurCnt, m_nAchvCnt, m_nItemCd, m_nItemCnt;
	string	m_sTit, m_sCnts, m_sStt;

	public CAchieveDyVO(int nAchvNo, string sTit, string sCnts, int nCurCnt, int nAchvCnt, int nItemCd, int nItemCnt, string sStt)
	{
		m_nAchvNo = nAchvNo;
		m_sTit = sTit;
		m_sCnts = sCnts;
		m_nCurCnt = nCurCnt;
		m_nAchvCnt = nAchvCnt;
		m_nItemCd = nItemCd;
		m_nItemCnt = nItemCnt;
		m_sStt = sStt;
	}

	public int AchieveNo		{ get { return m_nAchvNo; } }
	public string Title			{ get { return m_sTit; } }
	public string Contents		{ get { return m_sCnts.IndexOf("{0}") > -1 ? string.Format(m_sCnts, m_nAchvCnt) : m_sCnts; } }
	public int CurrentCount		{ get { return m_nCurCnt; } }
	public int AchieveCount		{ get { return m_nAchvCnt; } }
	public int ItemCode			{ get { return m_nItemCd; } }
	public int ItemCount		{ get { return m_nItemCnt; } }
	public string Status		{ get { return m_sStt; } }
}
