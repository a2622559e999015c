/*
 * Wraps a shared CGameItemVO with a level and a per-level increase. Most item data passes straight
 * through, while the effect value, its description text and the gold and diamond costs are derived
 * from the level.
 */
using UnityEngine;

public class CActiveItemVO {
    private CGameItemVO m_gmItem;

    private int m_nLvl;
        private float m_fIncPer;

        public CActiveItemVO(int nLvl, float fIncPer, CGameItemVO gmItem) {
			m_nLvl = nLvl;
            m_fIncPer = fIncPer;
            m_gmItem = gmItem;
		}

    public int Level { get { return m_nLvl; } }
    public int ItemCode { get { return m_gmItem.ItemCode; } }
    public int LimitNo { get { return m_gmItem.LimitNo; } }
    public int CooldownTime { get { return m_gmItem.CooldownTime; } }
    public int SkillTime { get { return m_gmItem.SkillTime; } }
    public string Effect { get { return m_gmItem.Effect; } }
    public Transform ActiveEffect { get { return m_gmItem.ActiveEffect; } }

    /// <summary>
    /// Base value plus a linear bonus per level: base 0.1, increase 0.02 and level 3 give 0.16.
    /// </summary>
    public float Value { get { return m_gmItem.Value + m_fIncPer * m_nLvl; } }

    public int Price { get { return 0; } }
    public string ItemName { get { return m_gmItem.ItemName; } }

    public string Description
    {
        get {
            // The item code picks which arguments fill the Des template. Codes 2 to 5 show the
            // value as a percentage with at most two decimals, and unlisted codes return the
            // template unchanged.
            switch(m_gmItem.ItemCode)
            {
                case 1:
                    return string.Format(m_gmItem.Des, Value * 100);
                case 2:
                case 3:
                case 4:
                case 5:
                    return string.Format(m_gmItem.Des, m_gmItem.SkillTime, (Value * 100).ToString("#0.##"));
                case 9:
                    return string.Format(m_gmItem.Des, m_gmItem.SkillTime);
                default:
                    return m_gmItem.Des;
            }
        }
    }

    /// <summary>
    /// Cubic in level + 1, rounded up to a multiple of 100. Level 1 gives 8 + 40 - 1 + 1 - 10 = 38,
    /// and 0.38 rounds up to 1, so 100 gold.
    /// </summary>
    public int Gold { get {
        //Dia = Ceil(Gold / 1000)
        return (int)Mathf.Ceil((Mathf.Pow(m_nLvl + 1, 3) + 10 * Mathf.Pow(m_nLvl + 1, 2) - m_nLvl + 1 - 10) / 100) * 100;
        } }

    public int Dia { get { return (int)Mathf.Ceil(Gold / 1000.0f); } }
}
