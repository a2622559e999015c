/*
 * Holds one stage's data: its code, order, scene name, two warp strings, the player's start
 * position and lists of obstacles, traps and monsters. The constructor creates all three lists
 * empty, and callers fill them afterwards through the getters. Reset passes the reset down to
 * every monster first and then to every trap.
 */
using UnityEngine;
using System.Collections.Generic;

public class CStageVO {
	private int m_nStgCd;
	private int m_nOrdr;
	private string m_sScnNm;
	
	private string m_sFrWrp;
	private string m_sToWrp;
	
	private Vector3 m_v3CharInitPos;
	private List<string> m_obstList;
	private List<CTrapVO> m_trpList;
	private List<CMonsterVO> m_monList;
	
	public CStageVO(int nStgCd, int nOrdr, string sScnNm, string sFrWrp, string sToWrp, Vector3 v3Pos) {
		m_nStgCd = nStgCd;
		m_nOrdr = nOrdr;
		m_sScnNm = sScnNm;
		m_sFrWrp = sFrWrp;
		m_sToWrp = sToWrp;
		
		m_v3CharInitPos = v3Pos;
		
		m_obstList = new List<string>();
		m_trpList = new List<CTrapVO>();
		m_monList = new List<CMonsterVO>();
	}
	
	public int StageCode {
		get {
			return m_nStgCd;
		}
	}
	
	public string SceneName {
		get {
			return m_sScnNm;
		}
	}
	
	/// <summary>
	/// Returns the list itself, not a copy, so anything a caller adds or removes changes this
	/// stage's data.
	/// </summary>
	public List<string> ObstacleList {
		get {
			return m_obstList;
		}
	}
	
	public List<CTrapVO> TrapList {
		get {
			return m_trpList;
		}
	}

	public List<CMonsterVO> MonsterList {
		get {
			return m_monList;
		}
	}

	public string FromWarp {
		get {
			return m_sFrWrp;
		}
	}
	
	public string ToWarp {
		get {
			return m_sToWrp;
		}
	}
	
	public Vector3 InitPlayerPosition {
		get {
			return m_v3CharInitPos;
		}
	}
	
	/// <summary>
	/// Each trap's Reset also resets the monsters that trap holds.
	/// </summary>
	public void Reset() {
		for(int i=0; i<m_monList.Count; i++) {
			m_monList[i].Reset();
		}

		for(int i=0; i<m_trpList.Count; i++) {
			m_trpList[i].Reset();
		}
	}
}
