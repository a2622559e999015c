/*
 * Maps grades and accumulated points to enchant levels using a flat list whose rows for grade g
 * start at index g(g+1)/2 − 1 and hold cumulative TotalPoint values.
 */
using System.Collections.Generic;
using UnityEngine;

public class CEnchLevelManager
{
	private List<CEnchLevelVO> m_enchLvlList = new List<CEnchLevelVO>();
      
	public List<CEnchLevelVO> EnchantLevelList{
		get { return m_enchLvlList; }
	}
	
    public int GetEnchant(int nGrd, int AccPt)
    {
		if ( AccPt == 0 ) return 0;

        // Grade 2 gives Idx 2, so rows 2 through 4 are scanned.
        int Idx = ((nGrd * (nGrd + 1)) >> 1) - 1;

        for (int i = Idx; i < (Idx + (nGrd + 1)); i++)
        {
            if (m_enchLvlList[i].Grade == nGrd)
            {
                // The first row whose TotalPoint is zero or above AccPt gives the enchant.
                if (m_enchLvlList[i].TotalPoint == 0)
                {
                   return m_enchLvlList[i].Enchant;
                }
                else if (m_enchLvlList[i].TotalPoint > AccPt)
                {
                    return m_enchLvlList[i].Enchant;
                }
            }
        }
        return 0;
    }

    public int GetLevelTotalPoint(int nGrd, int nEnch)
    {
        // An enchant equal to the grade yields -1.
        if (nGrd == nEnch) return -1;

        int nIdx = ((nGrd * (nGrd + 1)) >> 1) - 1 + nEnch;
        // Later enchants return the step from the previous row's cumulative total.
        if (nEnch == 0)
            return m_enchLvlList[nIdx].TotalPoint;
        else
            return m_enchLvlList[nIdx].TotalPoint - m_enchLvlList[nIdx - 1].TotalPoint;
    }

    public int GetPrevLevelAccPoint(int nGrd, int nEnch)
    {
        if (nGrd == nEnch) return -1;
        if (nEnch == 0) return 0;
		
        int nIdx = ((nGrd * (nGrd + 1)) >> 1) - 1 + nEnch;
        return m_enchLvlList[nIdx - 1].TotalPoint;
    }
}
