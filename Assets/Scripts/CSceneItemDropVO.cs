using UnityEngine;

public class CSceneItemDropVO {
	// 몬스터 타입
	private string m_sMonType;

	// 아이템 코드
	private int m_nItemCd;

	// 수량 최소
	private int m_nCntMin;

	// 수량 최대
	private int m_nCntMax;

	// 선택 Index
	private int m_nSelIdx;

	// 생성자
	public CSceneItemDropVO(string sMonType, int nItemCd, int nCntMin, int nCntMax, int nSelIdx) {
		m_sMonType = sMonType;
		m_nItemCd = nItemCd;
		m_nCntMin = nCntMin;
		m_nCntMax = nCntMax;
		// A cumulative threshold on a 1..10000 scale. CSceneVO.GetRandomItemDrop picks the first
		// entry whose value reaches the roll.
		m_nSelIdx = nSelIdx;
	}

	// 몬스터 타입
	public string MonsterType {
		get {
			return m_sMonType;
		}
	}

	// 아이템 코드
	public int ItemCode {
		get {
			return m_nItemCd;
		}
	}

	// 수량 최소
	public int MinCount {
		get {
			return m_nCntMin;
		}
	}

	// 수량 최대
	public int MaxCount {
		get {
			return m_nCntMax;
		}
	}

	// 선택 Index
	public int SelectIndex {
		get {
			return m_nSelIdx;
		}
	}

	// Random 수량
	public int GetRandomCount() {
		// The max is made inclusive, so min 1 and max 3 yields 1, 2 or 3.
		return Random.Range(m_nCntMin, m_nCntMax + 1);
	}
}
