/*
 * Holds one PVP ranking row for display: account, score, position, nickname, profile image, rank
 * score and account experience. Level is looked up from experience through the game proxy's level
 * manager on every read, and two tier getters map score and rank score onto tiers 1 to 9 with the
 * same thresholds.
 */
using UnityEngine;

public class CPvpRankVO {
	// 지역코드
	private int m_nAreaCd;

	// Pvp 번호
	private int m_nPvpNo;
	
	// 계정번호
	private long m_lnAcntNo;
	
	// 점수
	private int m_nScr;
	
	// 순위
	private int m_nRanking;
	
	// 닉네임
	private string m_sNicknm;
	
	// 프로필 이미지
	private string m_sProfImg;

	// 점수
	private int m_nRnkScr;
	
	// 경험치
	private int m_nAccExpr;

	// 생성자
	public CPvpRankVO(int nAreaCd, int nPvpNo, long lnAcntNo, int nScr, int nRanking, string sNicknm, string sProfImg, int nRnkScr, int nAccExpr) {
		m_nAreaCd = nAreaCd;
		m_nPvpNo = nPvpNo;
		m_lnAcntNo = lnAcntNo;
		m_nScr = nScr;
		m_nRanking = nRanking;
		m_sNicknm = sNicknm;
		m_sProfImg = sProfImg;
		m_nRnkScr = nRnkScr;
		m_nAccExpr = nAccExpr;
	}

	// 현재 점수
	public int RankScore {
		get {
			return m_nRnkScr;
		}
	}

	// 계정 번호
	public long AccountNo {
		get {
			return m_lnAcntNo;
		}
	}

	// 점수
	public int Score {
		get {
			return m_nScr;
		}
	}

	// 순위
	public int Ranking {
		get {
			return m_nRanking;
		}
	}

	// 닉네임
	public string Nickname {
		get {
			return m_sNicknm;
		}
	}

	// 프로필 이미지
	public string ProfileImage {
		get {
			return m_sProfImg;
		}
	}

	// 계정 레벨
	public int Level {
		get {
			return CGameProxy.Instance.AccountLevelManager.GetLevel(m_nAccExpr);
		}
	}

	// PVP 레벨
	public int PvpLevel {
		get {
			// Tiers step every 200 points from 1500 inclusive, but tier 2 needs more than 1300:
			// 1300 gives 1, 1301 gives 2, 1500 gives 3, 2700 and above give 9.
			if (m_nScr >= 2700) return 9;
			else if (m_nScr >= 2500) return 8;
			else if (m_nScr >= 2300) return 7;
			else if (m_nScr >= 2100) return 6;
			else if (m_nScr >= 1900) return 5;
			else if (m_nScr >= 1700) return 4;
			else if (m_nScr >= 1500) return 3;
			else if (m_nScr > 1300) return 2;
			return 1;
		}
	}
	
	// PVP Rank 레벨
	public int PvpRankLevel {
		get {
			// Same table applied to rank score, so the two tiers can differ: a score of 2000 gives
			// 5 while a rank score of 1400 gives 2.
			if (m_nRnkScr >= 2700) return 9;
			else if (m_nRnkScr >= 2500) return 8;
			else if (m_nRnkScr >= 2300) return 7;
			else if (m_nRnkScr >= 2100) return 6;
			else if (m_nRnkScr >= 1900) return 5;
			else if (m_nRnkScr >= 1700) return 4;
			else if (m_nRnkScr >= 1500) return 3;
			else if (m_nRnkScr > 1300) return 2;
			return 1;
		}
	}
}
