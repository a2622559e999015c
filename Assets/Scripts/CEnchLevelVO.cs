/*
 * Holds one enchant table row: the grade, the enchant level, the points for that level and the
 * accumulated total exposed as TotalPoint.
 */
using UnityEngine;
public class CEnchLevelVO {
	int m_nGrd, m_nEnch, m_nPt, m_nAccPt;

	public CEnchLevelVO(int nGrd, int nEnch, int nPt, int nAccPt) {
		m_nGrd = nGrd;
		m_nEnch = nEnch;
		m_nPt = nPt;
		m_nAccPt = nAccPt;
	}

	public int Grade		{	get { return m_nGrd;		}	}
	public int Enchant		{	get { return m_nEnch;		}	}
	public int Point		{	get { return m_nPt;			}	}
	public int TotalPoint	{	get { return m_nAccPt;		}	}
}
