/*
 * Holds one game item's stats and description template, and at construction loads its activation
 * effect Transform from the Effects001 asset bundle when an effect name is given. Description
 * fills the template's placeholders according to the item's Dv group and item code, while Des
 * returns the template unformatted. IsUse is the only mutable state and starts false.
 */
using UnityEngine;

public class CGameItemVO
{
    private string m_sDv;
    private int m_nItemCd;
    private string m_sItemNm;
    private string m_sEff;
    private float m_fVal;
    private int m_nTm;
    private int m_nClTm;
    private int m_nGold;
    private string m_sDescrpt;
    private Transform m_trnfActEff;
    private int m_nLmtNo;
    private bool m_bUse = false;


    public CGameItemVO(string sDv, int nItemCd, string sItemNm, string sEff, float fVal, int nTm, int nClTm, int nGold, string sDescrpt, string sActEff, int nLmtNo)
    {
        this.m_sDv = sDv;
        this.m_nItemCd = nItemCd;
        this.m_sItemNm = sItemNm;
        this.m_sEff = sEff;
        this.m_fVal = fVal;
        this.m_nTm = nTm;
        this.m_nClTm = nClTm;
        this.m_nGold = nGold;
        this.m_sDescrpt = sDescrpt;
        this.m_nLmtNo = nLmtNo;
        this.m_bUse = false;

        // Only a non-empty effect name triggers a load, so items without one keep ActiveEffect
        // null. The bundle from GetAssetBundle is used directly, so it has to be available before
        // such an item is constructed.
        if (sActEff != string.Empty)
        {
            AssetBundle assetObjs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
            this.m_trnfActEff = assetObjs.Load(sActEff, typeof(Transform)) as Transform;
        }
        
    }

    public bool IsUse
    {
        get { return this.m_bUse; }
        set { this.m_bUse = value; }
    }
    public int ItemCode
    {
        get { return this.m_nItemCd; }
    }

    public string ItemName
    {
        get { return this.m_sItemNm; }
    }

    public string Effect
    {
        get { return this.m_sEff; }
    }

    public float Value
    {
        get { return this.m_fVal; }
    }

    public int SkillTime
    {
        get { return this.m_nTm; }
    }

    public int CooldownTime
    {
        get { return this.m_nClTm; }
    }

    public int Price
    {
        get { return this.m_nGold; }
    }

    public string Des
    {
        get { return this.m_sDescrpt; }
    }

    /// <summary>
    /// Fractional values are shown as percentages by multiplying by 100. For example, group "A"
    /// code 2 with m_nTm 10 and m_fVal 0.2 fills {0} with 10 and {1} with 20. Group "P" or "F" code
    /// 5 truncates m_fVal to an int, so 3.7 shows as 3. Any other group or code returns the
    /// template unchanged. string.Format throws FormatException if the template refers to an index
    /// beyond the arguments given for that case.
    /// </summary>
    public string Description
    {
        get {
            if (m_sDv == "A")
            {
                switch (m_nItemCd)
                {
                    case 1: return string.Format(this.m_sDescrpt, m_fVal*100);
                    case 2: return string.Format(this.m_sDescrpt, m_nTm, (m_fVal * 100));
                    case 3: return string.Format(this.m_sDescrpt, m_nTm, (m_fVal*100));
                    case 4: return string.Format(this.m_sDescrpt, m_nTm, (m_fVal * 100));
                    case 5: return string.Format(this.m_sDescrpt, m_nTm, (m_fVal * 100));
                    case 9: return string.Format(this.m_sDescrpt, m_nTm);
                    default : return this.m_sDescrpt;
                }
            }
            else if (m_sDv == "P" || m_sDv == "F")
            {
                switch (m_nItemCd)
                {
                    case 2: return string.Format(this.m_sDescrpt, (m_fVal * 100));
                    case 3: return string.Format(this.m_sDescrpt, (m_fVal * 100));
                    case 4: return string.Format(this.m_sDescrpt, (m_fVal * 100));
                    case 5: return string.Format(this.m_sDescrpt, (int)m_fVal);
                    default: return this.m_sDescrpt;
                }
            }
            else if (m_sDv == "V")
            {
                return string.Format(this.m_sDescrpt, m_fVal * 100);
            }
            else return this.m_sDescrpt;

        }
    }

    public Transform ActiveEffect
    {
        get { return this.m_trnfActEff; }
    }

    public int LimitNo
    {
        get { return this.m_nLmtNo; }
    }
}
