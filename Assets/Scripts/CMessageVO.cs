/*
 * Holds a message's RegNo, an integer exposed as dv, its contents and a RollYn string, all set
 * once in the constructor and read-only afterwards.
 */
using UnityEngine;

public class CMessageVO
{
	public CMessageVO( long lnRegNo, int nDv, string sCnts, string sRollYn )
	{
		m_lnRegNo = lnRegNo;
		m_nDv = nDv;
		m_sCnts = sCnts;
		m_sRollYn = sRollYn;
	}


	private long m_lnRegNo;
	private int m_nDv;
	private string m_sCnts;
	private string m_sRollYn;


	public long RegNo
	{
		get
		{
			return m_lnRegNo;
		}
	}
	
	public int dv
	{
		get
		{
			return m_nDv;
		}
	}
	
	public string Contents
	{
		get
		{
			return m_sCnts;
		}
	}
	
	public string RollYn
	{
		get
		{
			return m_sRollYn;
		}
	}
};
