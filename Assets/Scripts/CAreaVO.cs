/*
 * Groups one area's dungeons, fever areas and defense areas with two settable PVP account records.
 * The three lists start empty, are never replaced, and are filled by callers through the returned
 * references.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAreaVO {
	int		m_nAreaCd;
    string	m_sAreaNm;

    CPvpAccountVO m_pvpAcntVO;
    CPvpAccountVO m_pvpEnmyAcntVO;

    List<CDungeonVO> m_dungeonList = new List<CDungeonVO>();
    List<CFeverAreaVO> m_fvrList = new List<CFeverAreaVO>();
    List<CDefenseAreaVO> m_defList = new List<CDefenseAreaVO>();

    public CAreaVO(int nAreaCd, string sAreaNm) {
        m_nAreaCd = nAreaCd;
        m_sAreaNm = sAreaNm;
	}

    public CPvpAccountVO PvpEnemyAccountVO
    {
        get { return m_pvpEnmyAcntVO; }
        set { m_pvpEnmyAcntVO = value; }
    }

    public CPvpAccountVO PvpAccountVO
    {
        get { return m_pvpAcntVO; }
        set { m_pvpAcntVO = value; }
    }

    public int AreaCode { get { return m_nAreaCd; } }

	public string 		 AreaName			{	get { return m_sAreaNm;		}	}
	public List<CDungeonVO> DungeonList		{	get { return m_dungeonList;	}	}
    public List<CFeverAreaVO> FeverAreaList { get { return m_fvrList; } }
	public List<CDefenseAreaVO> DefenseAreaList {	get {return m_defList;	}	}

	/// <summary>
	/// Linear search by dungeon code that returns the first match or null. GetDungeonIndex below
	/// returns that match's list position, or -1.
	/// </summary>
	public CDungeonVO GetDungeon( int nDgnCd){
		for( int i = 0; i < m_dungeonList.Count; ++i ){
			if( m_dungeonList[i].DungeonCode == nDgnCd )
				return m_dungeonList[i];
		}
		return null;
	}

	public int GetDungeonIndex( int nDgnCd){
		for( int i = 0; i < m_dungeonList.Count; ++i ){
			if( m_dungeonList[i].DungeonCode == nDgnCd )
				return i;
		}
		return -1;
	}
}
