using UnityEngine;

/// <summary>
/// The player's (or a visited friend's) account: one ACCT row of the game server, 31 columns split by '\u0002'.
///  0 long AccountNo       1 string Nickname      2 int Gold            3 int AccExperience   4 int ActiveTeam (0-5)
///  5 int MaxTeam          6 int MaxSlot          7 int SummonPoint     8 int ClearAreaCode   9 int ClearDungeonCode
/// 10 string IsNewDungeon "Y"/"N" (the last result opened a new dungeon)   11 int CurrentAreaNum (area*100+dungeon)
/// 12 int Diamond *       13 string UserId (muid) *   14 string BGM "Y"/"N"   15 string SOUND "Y"/"N"
/// 16 string ProfileImage *   17 int MapCharacterPos (area*100+dungeon)   18 string registration date * (unused)
/// 19 int MercUseCount    20 int MercRentCount   21 string Tutorial "Y"/"N"   22 int MercRcvCount
/// 23 int PostNo (newest post seen)   24 string last login date (unused)   25 int SceneNo (free battle)
/// 26-28 float LastPosition x, y, z   29 string Missions "Y:N:N"   30 string Guides "N:N:N"
/// Update takes every column but the starred ones (12, 13, 16, 18): diamonds and the profile image come from the portal.
/// Level and AccountLevelVO follow from AccExperience through the account level table.
/// </summary>
public class CAccountVO
{
	long	m_lnAcntNo;
	string	m_sUsrId, m_sNicknm, m_sPrfImg, m_sBgm, m_sSnd, m_sTuto;
	int		m_nGold, m_nDia, m_nAccExpr, m_nActTeam, m_nMaxTeam, m_nMaxSlot, m_nSmnPt;
	int		m_nClrAreaCd, m_nClrDgnCd, m_nCurAreaNum, m_nMapCharPos, m_nPostNo, m_nScnNo;
	int		m_nMercUseCnt, m_nMercRentCnt, m_nMercRcvCnt;
	bool	m_bNewDgn;
	Vector3	m_v3LstPos;
	string[] m_arrMissions, m_arrGuides;

	public CAccountVO(long lnAcntNo, string sNicknm, int nGold, int nAccExpr, int nActTeam, int nMaxTeam, int nMaxSlot, int nSmnPt,
		int nClrAreaCd, int nClrDgnCd, string sNewDgnYn, int nCurAreaNum, int nDia, string sUsrId, string sBgm, string sSnd,
		string sPrfImg, int nMapCharPos, string sRegDt, int nMercUseCnt, int nMercRentCnt, string sTuto, int nMercRcvCnt,
		int nPostNo, string sLstLgnDt, int nScnNo, float fX, float fY, float fZ, string sMissions, string sGuides)
	{
		m_nDia = nDia;
		m_sUsrId = sUsrId;
		m_sPrfImg = sPrfImg;
		Update(lnAcntNo, sNicknm, nGold, nAccExpr, nActTeam, nMaxTeam, nMaxSlot, nSmnPt, nClrAreaCd, nClrDgnCd, sNewDgnYn, nCurAreaNum,
			sBgm, sSnd, nMapCharPos, nMercUseCnt, nMercRentCnt, sTuto, nMercRcvCnt, nPostNo, sLstLgnDt, nScnNo, fX, fY, fZ, sMissions, sGuides);
	}

	/// <summary>a fresh ACCT row from the server (columns 12, 13, 16, 18 left out)</summary>
	public void Update(long lnAcntNo, string sNicknm, int nGold, int nAccExpr, int nActTeam, int nMaxTeam, int nMaxSlot, int nSmnPt,
		int nClrAreaCd, int nClrDgnCd, string sNewDgnYn, int nCurAreaNum, string sBgm, string sSnd, int nMapCharPos,
		int nMercUseCnt, int nMercRentCnt, string sTuto, int nMercRcvCnt, int nPostNo, string sLstLgnDt, int nScnNo,
		float fX, float fY, float fZ, string sMissions, string sGuides)
	{
		m_lnAcntNo = lnAcntNo;
		m_sNicknm = sNicknm;
		m_nGold = nGold;
		m_nAccExpr = nAccExpr;
		m_nActTeam = nActTeam;
		m_nMaxTeam = nMaxTeam;
		m_nMaxSlot = nMaxSlot;
		m_nSmnPt = nSmnPt;
		m_nClrAreaCd = nClrAreaCd;
		m_nClrDgnCd = nClrDgnCd;
		m_bNewDgn = sNewDgnYn == "Y";
		m_nCurAreaNum = nCurAreaNum;
		m_sBgm = sBgm;
		m_sSnd = sSnd;
		m_nMapCharPos = nMapCharPos;
		m_nMercUseCnt = nMercUseCnt;
		m_nMercRentCnt = nMercRentCnt;
		m_sTuto = sTuto;
		m_nMercRcvCnt = nMercRcvCnt;
		m_nPostNo = nPostNo;
		m_nScnNo = nScnNo;
		m_v3LstPos = new Vector3(fX, fY, fZ);
		m_arrMissions = sMissions.Split(':');
		m_arrGuides = sGuides.Split(':');
	}

	public long AccountNo			{ get { return m_lnAcntNo; } }
	public string UserId			{ get { return m_sUsrId; } }
	public string Nickname			{ get { return m_sNicknm; } }
	public string ProfileImage		{ get { return m_sPrfImg; } set { m_sPrfImg = value; } }
	public int Gold					{ get { return m_nGold; } }
	public int Diamond				{ get { return m_nDia; } set { m_nDia = value; } }
	public int AccExperience		{ get { return m_nAccExpr; } }
	public int Level				{ get { return CGameProxy.Instance.AccountLevelManager.GetLevel(m_nAccExpr); } }
	public CAccountLevelVO AccountLevelVO	{ get { return CGameProxy.Instance.AccountLevelManager.GetLevelVO(m_nAccExpr) as CAccountLevelVO; } }
	public int ActiveTeam			{ get { return m_nActTeam; } set { m_nActTeam = value; } }
	public int MaxTeam				{ get { return m_nMaxTeam; } }
	public int MaxSlot				{ get { return m_nMaxSlot; } }
	public int SummonPoint			{ get { return m_nSmnPt; } }
	public int ClearAreaCode		{ get { return m_nClrAreaCd; } }
	public int ClearDungeonCode		{ get { return m_nClrDgnCd; } }
	public bool IsNewDungeon		{ get { return m_bNewDgn; } }
	public int CurrentAreaNum		{ get { return m_nCurAreaNum; } }
	public int MapCharacterPos		{ get { return m_nMapCharPos; } }
	public int MercUseCount			{ get { return m_nMercUseCnt; } }
	public int MercRentCount		{ get { return m_nMercRentCnt; } }
	public int MercRcvCount			{ get { return m_nMercRcvCnt; } }
	public int PostNo				{ get { return m_nPostNo; } set { m_nPostNo = value; } }
	public int SceneNo				{ get { return m_nScnNo; } }
	public Vector3 LastPosition		{ get { return m_v3LstPos; } }
	public string BGM				{ get { return m_sBgm; } set { m_sBgm = value; } }
	public string SOUND				{ get { return m_sSnd; } set { m_sSnd = value; } }
	public string Tutorial			{ get { return m_sTuto; } set { m_sTuto = value; } }
	public string[] Missions		{ get { return m_arrMissions; } }
	public string[] Guides			{ get { return m_arrGuides; } }
}
