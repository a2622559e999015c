using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A spawn area. Entries in m_monList are templates, cloned on each pick.
/// </summary>
public class CSectorVO {
	// 씬 번호
	private int m_nScnNo;
	
	// 구역 번호
	private int m_nSecNo;
	
	// 중심 위치
	private Vector3 m_v3Center;
	
	// 반지름
	private float m_fRds;
	
	// 몬스터 생성 개수
	private int m_nRegenCnt;
	
	// 생성 최소 시간
	private int m_nRegenMin;
	
	// 생성 최대 시간
	private int m_nRegenMax;
	
	// 생성 시간
	private int m_nRegenTime;
	
	// 몬스터 VO 리스트
	private List<CMonsterVO> m_monList = new List<CMonsterVO>();

	// 생성자
	public CSectorVO(int nScnNo, int nSecNo, float fPosX, float fPosY, float fPosZ, float fRds, int nRegenCnt, int nRegenMin, int nRegenMax) {
		m_nScnNo = nScnNo;
		m_nSecNo = nSecNo;
		m_v3Center = new Vector3(fPosX, fPosY, fPosZ);
		m_fRds = fRds;
		m_nRegenCnt = nRegenCnt;
		m_nRegenMin = nRegenMin;
		m_nRegenMax = nRegenMax;
		// Rolled once here and kept. GetRandomRegenTime rolls a new value on every call. Both
		// include nRegenMax.
		m_nRegenTime = Random.Range(nRegenMin, nRegenMax + 1);
	}

	// 몬스터 리스트
	public List<CMonsterVO> MonsterList {
		get {
			return m_monList;
		}
	}
	
	// 중심 위치
	public Vector3 CenterPosition {
		get {
			return m_v3Center;
		}
	}
	
	// 반지름
	public float Radius {
		get {
			return m_fRds;
		}
	}
	
	// 구역번호
	public int SectorNo {
		get {
			return m_nSecNo;
		}
	}
	
	// 몬스터 생성 개수
	public int RegenCount {
		get {
			return m_nRegenCnt;
		}
	}

	// 몬스터 리젠 시간
	public int RegenTime {
		get {
			return m_nRegenTime;
		}
	}

	// Selected Index 로 몬스터 선택하기.
	public CMonsterVO GetRandomMonster() {
		// Uses the same cumulative 1..10000 scheme as the scene drop table. A roll above the last
		// SelectIndex returns null. Clone(false) leaves m_charVO.Init to CMonsterVO.Init.
		int nRand = Random.Range(1, 10001);
		for (int i=0; i<m_monList.Count; i++) {
			if (m_monList[i].SelectIndex >= nRand) {
				// 몬스터를 생성하는 코드는 CSectorVO 안에서 하기 때문에 Clone().
				return m_monList[i].Clone(false);
			}
		}
		
		return null;
	}

	public int GetRandomRegenTime() {
		return Random.Range(m_nRegenMin, m_nRegenMax + 1);
	}
}
