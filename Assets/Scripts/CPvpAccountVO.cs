using UnityEngine;
using System;

public class CPvpAccountVO {
	/// <summary>
	/// The upper limit for the request count that grows back over time.
	/// </summary>
	private const int MAX_APP = 10;
	
	// 지역코드
	private int m_nAreaCd;
	
	// Pvp 번호
	private int m_nPvpNo;
	
	// 점수
	private int m_nScr;
	
	// 승수
	private int m_nWin;
	
	// 패수
	private int m_nLose;
	
	// 연승
	private int m_nSWin;
	
	// 랭킹
	private int m_nRanking;
	
	// 기준 요청 횟수
	private int m_nAppBase;
	
	// 요청 계산을 위한 기준 시각
	private DateTime m_dtApp;
	
	// 요청 증가 시간 - 단위 분
	private int m_nAppMin;
	
	// 배율
	private float m_fPer;
	
	// 닉네임
	private string m_sNicknm;
	
	// 프로필 이미지
	private string m_sProfImg;

	// 계정 번호
	private long m_lnAcntNo;
	
	// 점수
	private int m_nRnkScr;
	
	// 경험치
	private int m_nAccExpr;

	// 생성자
	public CPvpAccountVO(int nAreaCd, int nPvpNo, int nScr, int nWin, int nLose, int nSWin, int nRanking, int nAppBase, string sAppDt, int nAppMin, string sNicknm, string sProfImg, long lnAcntNo, int nRnkScr, int nAccExpr) {
		m_nAreaCd = nAreaCd;
		m_nPvpNo = nPvpNo;
		m_nScr = nScr;
		m_nWin = nWin;
		m_nLose = nLose;
		m_nSWin = nSWin;
		m_nRanking = nRanking;
		m_nAppBase = nAppBase;
		m_dtApp = DateTime.ParseExact(sAppDt, "yyyy-MM-dd HH:mm:ss", null);
		m_nAppMin = nAppMin;
		m_sNicknm = sNicknm;
		m_sProfImg = sProfImg;
		m_lnAcntNo = lnAcntNo;
		m_nRnkScr = nRnkScr;
		m_nAccExpr = nAccExpr;
	}

	// 계정 레벨
	public int Level {
		get {
			return CGameProxy.Instance.AccountLevelManager.GetLevel(m_nAccExpr);
		}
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

	// 지역코드
	public int AreaCode {
		get {
			return m_nAreaCd;
		}
	}

	// PVP 번호
	public int PvpNo {
		get {
			return m_nPvpNo;
		}
	}

	// 점수
	public int Score {
		get {
			return m_nScr;
		}
	}

	// 승수
	public int Win {
		get {
			return m_nWin;
		}
	}

	// 전체 경기 수
	public int Total {
		get {
			return m_nWin + m_nLose;
		}
	}

	// 연승
	public int ConsWin {
		get {
			return m_nSWin;
		}
	}

	// 랭킹
	public int Ranking {
		get {
			return m_nRanking;
		}
	}

	// 계산된 요청 횟수
	public int CurrentAppCount {
		get {
			// A stored count already at or above the limit is returned as it is, so it can exceed
			// MAX_APP.
			if (m_nAppBase >= MAX_APP) return m_nAppBase;

			TimeSpan ts = CGameProxy.Instance.CurrentDateTime - m_dtApp;
			// One request is added per m_nAppMin minutes since m_dtApp. Base 3, a 30-minute
			// interval and 95 minutes elapsed give 3 + 3 = 6, capped at MAX_APP.
			int nCnt = m_nAppBase + (int)(ts.TotalSeconds * (1f / (m_nAppMin * 60f)));

			if (nCnt > MAX_APP) nCnt = MAX_APP;

			return nCnt;
		}
	}

	// 요청 자동 증가 남은 시간
	public string RemainTime {
		get {
			int nCnt = this.CurrentAppCount;
			if (nCnt >= MAX_APP) return "-- : --";

			TimeSpan ts = CGameProxy.Instance.CurrentDateTime - m_dtApp;
			// Seconds until the next request. A 30-minute interval with 95 minutes (5700 s)
			// elapsed gives 1800 - 5700 % 1800 = 1500, shown as "25 : 00".
			int nSec = (m_nAppMin * 60) - ((int)ts.TotalSeconds % (m_nAppMin * 60));

			int nMin = ((int)(nSec / 60f));
			int nRmSec = nSec % 60;

			return nMin.ToString("0#") + " : " + nRmSec.ToString("0#");
		}
	}

	// 패자 점수 배율
	public float Per {
		get {
			return m_fPer;
		}
		set {
			m_fPer = value;
		}
	}

	// PVP 레벨
	public int PvpLevel {
		get {
			// Level 2 starts above 1300, not at it, while every other step is inclusive. 1300
			// gives 1 and 1301 gives 2. CPvpRankVO uses the same table.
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
}
