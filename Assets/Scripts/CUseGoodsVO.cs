/*
 * Holds an item's number, name, seconds and end time.
 */
using UnityEngine;
using System;

public class CUseGoodsVO {
	private int m_nGdsNo;
	private DateTime m_dtEnd;
	private int m_nSec;
	private string m_sGdsNm;

	public CUseGoodsVO(int nGdsNo, string sEndDt, int nSec, string sGdsNm) {
		m_nGdsNo = nGdsNo;
		// Expects exactly "yyyy-MM-dd HH:mm:ss"; other input throws a FormatException.
		m_dtEnd = DateTime.ParseExact(sEndDt, "yyyy-MM-dd HH:mm:ss", null);
		m_nSec = nSec;
		m_sGdsNm = sGdsNm;
	}
	
	public int GoodsNo {
		get {
			return m_nGdsNo;
		}
	}
	
	public DateTime EndDate {
		get {
			return m_dtEnd;
		}
	}
	
	public string GoodsName {
		get {
			// For "Potion(3)" this returns "Potion", cutting from the first '('.
			if(m_sGdsNm.IndexOf('(') > -1) {
				return m_sGdsNm.Split('(')[0];
			}
			
			return m_sGdsNm;
		}
	}
}
