/// <summary>
/// One account level (ACCTLEVEL row, 9 ints): 0 Level, 1 Experience, 2 TotalExperience (as CLevelVO),
/// 3 MaxUseCount (comrade tickets), 4 MaxRentCount, 5 MaxRcvCount, 6 MaxMagicCount (crystals),
/// 7 ItemCode, 8 ItemCount (the level-up reward).
/// </summary>
public class CAccountLevelVO : CLevelVO
{
	int m_nMaxUseCnt, m_nMaxRentCnt, m_nMaxRcvCnt, m_nMaxMgcCnt, m_nItemCd, m_nItemCnt;

	public CAccountLevelVO(int nLvl, int nExpr, int nAccExpr, int nMaxUseCnt, int nMaxRentCnt, int nMaxRcvCnt, int nMaxMgcCnt, int nItemCd, int nItemCnt)
		: base(nLvl, nExpr, nAccExpr)
	{
		m_nMaxUseCnt = nMaxUseCnt;
		m_nMaxRentCnt = nMaxRentCnt;
		m_nMaxRcvCnt = nMaxRcvCnt;
		m_nMaxMgcCnt = nMaxMgcCnt;
		m_nItemCd = nItemCd;
		m_nItemCnt = nItemCnt;
	}

	public int MaxUseCount		{ get { return m_nMaxUseCnt; } }
	public int MaxRentCount		{ get { return m_nMaxRentCnt; } }
	public int MaxRcvCount		{ get { return m_nMaxRcvCnt; } }
	public int MaxMagicCount	{ get { return m_nMaxMgcCnt; } }
	public int ItemCode			{ get { return m_nItemCd; } }
	public int ItemCount		{ get { return m_nItemCnt; } }
}
