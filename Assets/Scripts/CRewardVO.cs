using UnityEngine;

/// <summary>
/// A reward entry. Its Weight only competes with entries that share the same SequenceNo.
/// </summary>
public class CRewardVO {
	// 로그 번호
	private long m_lnLogNo;

	// 레이스 내에서 표시되는 순서 번호
	// 이 순서에 해당되는 보상 리스트 내에서만 비중에 따라 걸린다.
	private int m_nSeqNo;
	
	// 아이템 코드
	private int m_nItemCd;

	// 획득 개수
	private int m_nCnt;

	// 비중
	private int m_nWght;
	
	// 선택 순서
	private int m_nSel;
	
	/// <summary>
	/// 생성자
	/// </summary>
	public CRewardVO(long lnLogNo, int nSeqNo, int nItemCd, int nCnt, int nWght) {
		m_lnLogNo = lnLogNo;
		m_nSeqNo = nSeqNo;
		m_nItemCd = nItemCd;
		m_nCnt = nCnt;
		m_nWght = nWght;
		// Nothing is selected yet. Callers set the pick order through SelectedNo.
		m_nSel = 0;		
	}
	
	/// <summary>
	/// 로그번호
	/// </summary>
	public long LogNo {
		get {
			return m_lnLogNo;
		}
	}

	/// <summary>
	/// 레이스 내 표시되는 순서 번호
	/// </summary>
	public int SequenceNo {
		get {
			return m_nSeqNo;
		}
	}

	/// <summary>
	/// 아이템 코드
	/// </summary>
	public int ItemCode {
		get {
			return m_nItemCd;
		}
	}

	/// <summary>
	/// 획득 개수
	/// </summary>
	public int Count {
		get {
			return m_nCnt;
		}
	}
	
	/// <summary>
	/// 선택 순서
	/// </summary>
	public int SelectedNo {
		get {
			return m_nSel;
		}
		set {
			m_nSel = value;
		}
	}
	
	/// <summary>
	/// 비중
	/// </summary>
	public int Weight {
		get {
			return m_nWght;
		}
	}
}
