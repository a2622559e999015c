/*
 * Holds one achievement row and turns raw progress into display values. CurrentCount turns a
 * running total into progress within the current level. Contents puts the level's target count
 * into the description template when it has a {0} slot.
 */
using UnityEngine;

public class CAchieveVO {

	int		m_nAchvNo, m_nCurLvl, m_nCurCnt;
	string	m_sStt, m_sTit;
	int		m_nMaxLvl,m_nAchvCnt;
	string	m_sCnts;
	int		m_nItemCd, m_nItemCnt;
    int m_nAccAchvCnt;

    public CAchieveVO(int nAchvNo, int nCurLvl, int nCurCnt, string sStt, string sTit, int nMaxLvl, int nAchvCnt, string sCnts, int nItemCd, int nItemCnt, int nAccAchvCnt)
    {
        m_nAchvNo = nAchvNo;
        m_nCurLvl = nCurLvl;
        m_nCurCnt = nCurCnt;
        m_sStt = sStt;
        m_sTit = sTit;
        m_nMaxLvl = nMaxLvl;
        m_nAchvCnt = nAchvCnt;
        m_sCnts = sCnts;
        m_nItemCd = nItemCd;
        m_nItemCnt = nItemCnt;
        m_nAccAchvCnt = nAccAchvCnt;
    }

	public int AchieveNo	{	get { return m_nAchvNo;		}	}
	public int CurrentLevel {	get { return m_nCurLvl;		}	}

    /// <summary>
    /// Once the running count reaches m_nAccAchvCnt, the full target m_nAchvCnt is returned.
    /// Otherwise the earlier share (m_nAccAchvCnt - m_nAchvCnt) is subtracted: accumulated 30,
    /// target 20 and count 15 give 15 - 10 = 5.
    /// </summary>
    public int CurrentCount { get {
        if (m_nCurCnt >= m_nAccAchvCnt)
        {
            return m_nAchvCnt;
        }
        return m_nCurCnt - (m_nAccAchvCnt - m_nAchvCnt);
    } }

    public string Status { get { return m_sStt; } }
    public string Title { get { return m_sTit; } }
	public int MaxLevel		{	get { return m_nMaxLvl;		}	}
	public int AchieveCount	{	get { return m_nAchvCnt;	}	}
	public string  Contents	{	
		get {
			if(m_sCnts.IndexOf("{0}") > -1){
                return string.Format(m_sCnts, m_nAchvCnt);
			}
			return m_sCnts;
		}	
	}

	public int ItemCode	{	get { return m_nItemCd;	}	}
	public int ItemCount{	get { return m_nItemCnt;}	}
}
