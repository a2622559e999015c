/*
 * Holds an item code, name and count; only the count can change after construction.
 */
using UnityEngine;

public class CItemVO
{
	public CItemVO( int nItemCd, string sItemNm, int nCnt )
	{
		m_nItemCd = nItemCd;
		m_sItemNm = sItemNm;
		m_nCnt = nCnt;
	}

	private int m_nItemCd;
	private string m_sItemNm;
	private int m_nCnt;


	public int ItemCode
	{
		get
		{
			return m_nItemCd;
		}
	}

	public string ItemName
	{
		get
		{
			return m_sItemNm;
		}
	}

	public int Count
	{
		get
		{
			return m_nCnt;
		}
	}


	/// <summary>
	/// Adds nCnt as given, without clamping, so a negative value lowers the count.
	/// </summary>
	public void AddCount( int nCnt )
	{
		m_nCnt += nCnt;
	}
};
