/*
 * Maps accumulated experience to a level by scanning level records in list order, treating each
 * TotalExperience as the threshold that ends that level. It also reports progress within the
 * current level as a fraction from 0 to 1. The lookups assume TotalExperience ascends and that
 * each Level equals its list position plus one.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLevelManager
{
    private List<CLevelVO> m_lvlList = new List<CLevelVO>();

    public List<CLevelVO> LevelList
    {
        get { return m_lvlList; }
    }

    public int GetLevel(int nAccExpr)
    {
        // The scan stops before the last record, so experience beyond every earlier threshold
        // falls through to the last level. An empty list throws.
        for(int i = 0; i < m_lvlList.Count - 1; i ++)
        {
            if(m_lvlList[i].TotalExperience > nAccExpr)
            {
                return m_lvlList[i].Level;
            }
        }

        return m_lvlList[m_lvlList.Count - 1].Level;
    }

    public CLevelVO GetLevelVO(int nAccExpr)
    {
        for(int i = 0; i < m_lvlList.Count - 1; i ++)
        {
            if(m_lvlList[i].TotalExperience > nAccExpr)
            {
                return m_lvlList[i];
            }
        }

        return m_lvlList[m_lvlList.Count - 1];
    }

    public int GetMaxLevel()
    {
        // This returns the record count, not the largest Level value.
        return m_lvlList.Count;
    }

    public float GetExprRatio(int nAccExpr)
    {
        // Example with thresholds 100 and 250: 180 experience gives level 2, a previous total of
        // 100 and a span of 150. Progress is 80/150 ≈ 0.53.
        if(m_lvlList[m_lvlList.Count - 2].TotalExperience <= nAccExpr)
        {
            return 1f;
        }

        int nLevel = GetLevel(nAccExpr);

        int nTotPrevExpr = 0;
        if(nLevel > 1)
        {
            nTotPrevExpr = m_lvlList[nLevel - 2].TotalExperience;
        }

        int nTotCurrExpr = m_lvlList[nLevel - 1].TotalExperience - nTotPrevExpr;
        int nCurrExpr = nAccExpr - nTotPrevExpr;

        return ((nCurrExpr * 1f) / nTotCurrExpr);
    }
}
