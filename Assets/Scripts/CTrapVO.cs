/*
 * Describes one trap by its number, position, rotation and scale, plus a list of attached monsters
 * that starts empty. Reset resets each attached monster.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTrapVO {
	private int m_nTrpNo;
	private Vector3 m_v3Pos;
	private Vector3 m_v3Rot;
	private Vector3 m_v3Scl;
	private List<CMonsterVO> m_monList;
	
	public CTrapVO(int nTrpNo, Vector3 v3Pos, Vector3 v3Rot, Vector3 v3Scl) {
		m_nTrpNo = nTrpNo;
		m_v3Pos = v3Pos;
		m_v3Rot = v3Rot;
		m_v3Scl = v3Scl;
		
		m_monList = new List<CMonsterVO>();
	}
	
	/// <summary>
	/// Returns the list itself, so callers fill it after construction.
	/// </summary>
	public List<CMonsterVO> MonsterList {
		get {
			return m_monList;
		}
	}
	
	public Vector3 Position {
		get {
			return m_v3Pos;
		}
	}
	
	public Vector3 Rotation {
		get {
			return m_v3Rot;
		}
	}
	
	public Vector3 Scale {
		get {
			return m_v3Scl;
		}
	}
	
	public void Reset() {
		for(int i=0; i<m_monList.Count; i++) {
			m_monList[i].Reset();
		}
	}
}
