/*
 * Holds one friend or account entry and parses its last-update time into a DateTime. It derives
 * display values on demand: Level comes from accumulated experience through CGameProxy's level
 * manager, and LastUpdateDate is the elapsed time against CGameProxy's current time. The short
 * constructor leaves the hero array null, Dv and UseYn empty, and the friend number 0, while the
 * long one fills them.
 */
using System;

public class CFriendVO
{
    private long m_lnAcntNo;
    private string m_sNicknm;
    private string m_sProfImg;
    private DateTime m_dtLstUpdDt;

    private string m_sDv = string.Empty;
    private int m_nPt;
    private string m_sUseYn = string.Empty;
    private long m_lnFrndNo = 0;
    private string[] m_arrHeroes;

    private int m_nAccExpr;


    public CFriendVO(long lnAcntNo, string sNicknm, string sProfImg, string sLstUpdDt, int nAccExpr, int nPt)
    {
        this.m_lnAcntNo = lnAcntNo;
        this.m_sNicknm = sNicknm;
        this.m_sProfImg = sProfImg;
        // ParseExact requires the text to match this pattern exactly, with 24-hour time, and
        // throws FormatException otherwise. The null provider means the current culture's format
        // info is used.
        this.m_dtLstUpdDt = DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", null);
        this.m_lnFrndNo = 0;
        this.m_nAccExpr = nAccExpr;
        this.m_nPt = nPt;
    }
    public CFriendVO(long lnAcntNo, string sNicknm, string sProfImg, string sLstUpdDt,
        int nPt, long lnFrndNo, string sDv, string sUseYn, int nAccExpr, string sHeroes)
    {
        this.m_lnAcntNo = lnAcntNo;
        this.m_sNicknm = sNicknm;
        this.m_sProfImg = sProfImg;
        this.m_dtLstUpdDt = DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", null);
        this.m_nPt = nPt;
        this.m_lnFrndNo = lnFrndNo;
        this.m_sDv = sDv;
        this.m_sUseYn = sUseYn;
        // Splits the colon-separated hero list. Input with no colon yields a one-element array,
        // and a null input throws.
        this.m_arrHeroes = sHeroes.Split(':');

        this.m_nAccExpr = nAccExpr;
    }

    public long AccountNo
    {
        get { return this.m_lnAcntNo; }
    }

    public string Nickname
    {
        get { return this.m_sNicknm; }
    }

    public string ProfileImage
    {
        get { return this.m_sProfImg; }
    }

    public long FriendsNo
    {
        get { return this.m_lnFrndNo; }
    }

    public int Point
    {
        get { return this.m_nPt; }
    }

    public string Dv
    {
        get { return this.m_sDv; }
    }

    public string UseYn
    {
        get { return this.m_sUseYn; }
    }

    public string[] Heroes
    {
        get { return this.m_arrHeroes; }
    }

    public int Level
    {
        get
        {
            return CGameProxy.Instance.AccountLevelManager.GetLevel(this.m_nAccExpr);
        }
    }

    public string LastUpdateDate
    {
        get
        {
            // Taking absolute values makes a time after the current time read the same as one
            // before it. For example, 1 day 3 hours apart gives "1D  3H " (the trailing and
            // joining spaces double up), 45 minutes 10 seconds gives "45M ", and anything under a
            // minute shows seconds only.
            TimeSpan ts = CGameProxy.Instance.CurrentDateTime - this.m_dtLstUpdDt;
            if (Math.Abs(ts.Days) > 0) return string.Format("{0}D ", Math.Abs(ts.Days)) + " " + string.Format("{0}H ", Math.Abs(ts.Hours));
            else if (Math.Abs(ts.TotalHours) > 1) return string.Format("{0}H ", Math.Abs(ts.Hours)) + " " + string.Format("{0}M ", Math.Abs(ts.Minutes));
            else if (Math.Abs(ts.TotalMinutes) > 1) return string.Format("{0}M ", Math.Abs(ts.Minutes));
            else return string.Format("{0}S ", Math.Abs(ts.Seconds));


        }
    }
}
