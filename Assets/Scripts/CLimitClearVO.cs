/*
 * Holds a numbered entry with three title strings and an image name, all fixed at construction,
 * plus an IsNew flag that callers may set.
 */
using UnityEngine;

public class CLimitClearVO
{
	public CLimitClearVO( int nLmtNo, string sTit1, string sTit2, string sTit3, string sImg )
	{
		this.m_nLmtNo = nLmtNo;
		this.m_sTit1 = sTit1;
		this.m_sTit2 = sTit2;
		this.m_sTit3 = sTit3;
		this.m_sImg = sImg;
	}

	private int m_nLmtNo;
	private string m_sTit1;
	private string m_sTit2;
	private string m_sTit3;
	private string m_sImg;
	/// <summary>
	/// The constructor does not set this, so it starts false until IsNew is assigned.
	/// </summary>
	private bool m_bNew;


	public int LimitNo
	{
		get
		{
			return m_nLmtNo;
		}
	}

	public string Title1
	{
		get
		{
			return m_sTit1;
		}
	}

	public string Title2
	{
		get
		{
			return m_sTit2;
		}
	}

	public string Title3
	{
		get
		{
			return m_sTit3;
		}
	}

	public string ImageName
	{
		get
		{
			return m_sImg;
		}
	}

	public bool IsNew
	{
		get
		{
			return m_bNew;
		}
		set
		{
			m_bNew = value;
		}
	}
};
