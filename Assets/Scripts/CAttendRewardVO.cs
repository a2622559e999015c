/*
 * Fixed record of one attendance reward: its sequence number, the item code and count granted, the
 * SpcYn string and the item's display name.
 */
using UnityEngine;

public class CAttendRewardVO {
	int m_nSeqNo,  m_nItemCd, m_nCnt;
	string m_sSpcYn,  m_sItemNm;

	public CAttendRewardVO(int nSeqNo, int nItemCd, int nCnt, string sSpcYn, string sItemNm ) {
		m_nSeqNo	= nSeqNo;
		m_nItemCd	= nItemCd;
		m_nCnt		= nCnt;
		m_sSpcYn	= sSpcYn;
		m_sItemNm	= sItemNm;
	}
	public int SequenceNo	{	get { return m_nSeqNo;	}		}
	public int ItemCode		{	get { return m_nItemCd;	}		}
	public int Count		{	get { return m_nCnt;	}		}
	public string SpcYn		{	get { return m_sSpcYn;	}		}
	public string ItemName	{	get { return m_sItemNm;	}		}
}
