/*
 * Holds one received mail entry: sender, item, count, message, an extra string split on ':' for a
 * character image name and grade, and an expiry time. GetRemainTime turns the gap between expiry
 * and a supplied current time into a short label.
 */
using UnityEngine;
using System;

public class CPostItemVO {
	// 등록 번호
	private int m_nRegNo;

	// 보낸이
	private string m_sSnd;

	// 아이템 코드
	private int m_nItemCd;

	// 아이템명
	private string m_sItemNm;

	// 아이템 수량
	private int m_nCnt;

	// 쪽지
	private string m_sMsg;

	// 기타
	private string m_sEtc;

	// 만료기간(초)
	private int m_nSec;

	// 만료일
	private DateTime m_dtExp;

	private string[] sArrChar;

	// 생성자
	public CPostItemVO(int nRegNo, string sSnd, int nItemCd, int nCnt, string sMsg, string sEtc, int nSec, string sItemNm, string sExpDt) {
		m_nRegNo = nRegNo;
		m_sSnd = sSnd;
		m_nItemCd = nItemCd;
		m_sItemNm = sItemNm;
		m_nCnt = nCnt;
		m_sMsg = sMsg;
		m_sEtc = sEtc;
		m_nSec = nSec;
		// ParseExact with a null provider uses the current culture and throws FormatException when
		// the text does not match the pattern.
		m_dtExp = DateTime.ParseExact(sExpDt, "yyyy-MM-dd HH:mm:ss", null);

		// With an empty extra string the array stays null, and CharImageName and Grade then throw
		// on access.
		if (m_sEtc != string.Empty) sArrChar = m_sEtc.Split(':');
	}

	// 아이템 코드
	public int ItemCode {
		get {
			return m_nItemCd;
		}
	}

	// 아이템명
	public string ItemName {
		get {
			return m_sItemNm;
		}
	}

	// 아이템 수량
	public int Count {
		get {
			return m_nCnt;
		}
	}

	// 보낸이
	public string Sender {
		get {
			return m_sSnd;
		}
	}
	
	// 쪽지
	public string Message {
		get {
			return m_sMsg;
		}
	}
	
	// 등록 번호
	public int RegNo {
		get {
			return m_nRegNo;
		}
	}

	// 캐릭터 이미지
	public string CharImageName {
		get {
			return sArrChar[0];
		}
	}

	// 등급
	public string Grade {
		get {
			return sArrChar[1];
		}
	}

	// 만료일
	public DateTime ExpireDate {
		get {
			return m_dtExp;
		}
	}

	// 남은 시간 설정하기
	public string GetRemainTime(DateTime dtCur) {
		double[] dArrVal = new double[4];
		TimeSpan timeSpan = m_dtExp.Subtract(dtCur);
		
		System.Text.StringBuilder strRet = new System.Text.StringBuilder();
		
		// At most two units are shown: 2 days 5 hours gives "2D 5H Left", 3 hours 20 minutes gives
		// "3H 20M Left", 45 minutes gives "45M Left", 30 seconds gives "< 1 MinLeft"; past expiry
		// gives an empty string.
		if (timeSpan.TotalSeconds >= 0) {
			if (timeSpan.Days >= 1) strRet.Append(string.Format("{0}D ", timeSpan.Days));
			
			if (strRet.Length == 0) {
				if (timeSpan.Hours >= 1) strRet.Append(string.Format("{0}H ", timeSpan.Hours));
			}
			else {
				if (timeSpan.Hours > 0) strRet.Append(string.Format("{0}H ", timeSpan.Hours));
				strRet.Append("Left");
				return strRet.ToString();
			}
			
			if (strRet.Length == 0) {
				if (timeSpan.Minutes >= 1) {
					strRet.Append(string.Format("{0}M ", timeSpan.Minutes));
					strRet.Append("Left");
					return strRet.ToString();
				}
				else {
					strRet.Append("< 1 Min");
					strRet.Append("Left");
					return strRet.ToString();
				}
			}
			else {
				if (timeSpan.Minutes > 0) strRet.Append(string.Format("{0}M ", timeSpan.Minutes));
				strRet.Append("Left");
				return strRet.ToString();
			}
		}
		
		return string.Empty;
	}
}
