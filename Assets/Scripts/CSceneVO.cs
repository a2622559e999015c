using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene data: warp names, start position, spawn sectors and the item drop table. Callers fill both
/// lists through SectorList and ItemDropList.
/// </summary>
public class CSceneVO {
	// 씬 번호
	private int m_nScnNo;
	
	// 전체 맵 씬 이름
	private string m_sNm;
	
	// 씬 이름(맵 이름)
	private string m_sScnNm;
	
	// 이전 씬 이름(목록)
	private string m_sPrevScnNm;
	
	// 다음 씬 이름(목록)
	private string m_sNextScnNm;
	
	// 이전 워프게이트 명
	private string m_sWarp1;
	
	// 초기위치 1
	private Vector3	m_v3Pos1;
	
	// 다음 워프게이트 명
	private string m_sWarp2;

	// 초기위치 2
	private Vector3	m_v3Pos2;

	// 1분 공격 수
	private int m_nTmAtk;

	// 구역 리스트
	private List<CSectorVO> m_secList = new List<CSectorVO>();

	// 아이템 드랍 리스트
	private List<CSceneItemDropVO> m_dropList = new List<CSceneItemDropVO>();


	// 생성자
	public CSceneVO(int nScnNo, string sNm, string sScnNm, string sPrevScnNm, string sNextScnNm, string sWarp1, float fPos1X, float fPos1Y, float fPos1Z, string sWarp2, float fPos2X, float fPos2Y, float fPos2Z, int nTmAtk) {
		m_nScnNo = nScnNo;
		m_sNm = sNm;
		m_sScnNm = sScnNm;
		m_sPrevScnNm = sPrevScnNm;
		m_sNextScnNm = sNextScnNm;
		m_sWarp1 = sWarp1;
		m_v3Pos1 = new Vector3(fPos1X, fPos1Y, fPos1Z);
		m_sWarp2 = sWarp2;
		m_v3Pos2 = new Vector3(fPos2X, fPos2Y, fPos2Z);
		m_nTmAtk = nTmAtk;
	}

	// 씬 번호
	public int SceneNo {
		get {
			return m_nScnNo;
		}
	}
	
	// 구역 리스트
	public List<CSectorVO> SectorList {
		get {
			return m_secList;
		}
	}

	
	// ItemDrop 을 가져온다.
	public List<CSceneItemDropVO> ItemDropList {
		get {
			return m_dropList;
		}
	}
	
	public string Name {
		get {
			return m_sNm;
		}
	}

	
	// 이전 워프게이트 명
	public string PrevWarpName {
		get {
			return m_sWarp1;
		}
	}
	
	// 다음 워프게이트 명
	public string NextWarpName {
		get {
			return m_sWarp2;
		}
	}
	
	// 이전 씬 이름
	public string PrevSceneName {
		get {
			return m_sPrevScnNm;
		}
	}
	
	// 다음 씬 이름
	public string NextSceneName {
		get {
			return m_sNextScnNm;
		}
	}
	
	// 플레이어 초기 위치
	public Vector3 InitPosition {
		get {
			return m_v3Pos1;
		}
	}
	
	// 1분 공격 수
	public int TimeAttack {
		get {
			return m_nTmAtk;
		}
	}
	
	public CSceneItemDropVO GetRandomItemDrop(string sMonType) {
		// FindAll keeps list order, and the cumulative thresholds below depend on that order.
		List<CSceneItemDropVO> dropList = m_dropList.FindAll(delegate(CSceneItemDropVO itemDropVO) {
			return itemDropVO.MonsterType == sMonType;
		});

		// Rolls 1..10000. The first entry whose SelectIndex is at least the roll wins, so
		// thresholds must ascend. Thresholds 3000 and 10000 give 30% and 70%. If the last
		// threshold is below 10000, the rest of the range returns null. A type with no entries
		// also returns null.
		int nRand = Random.Range(1, 10001);
		for (int i=0; i<dropList.Count; i++) {
			if (dropList[i].SelectIndex >= nRand) {
				return dropList[i];
			}
		}
		
		return null;
	}

	// 소멸자
	~CSceneVO() {
		m_secList.Clear();
		m_secList = null;

		m_dropList.Clear();
		m_dropList = null;
	}
}
