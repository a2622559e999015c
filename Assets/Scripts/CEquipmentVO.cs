/// <summary>
/// Holds one equipment record as read-only values fixed by the constructor, and lets stat code ask,
/// through GetValue, whether the item's legend bonus applies to a given stat. Each item carries a
/// single legend code, so at most one stat key gives a nonzero result. Every other key, and any key
/// it does not recognize, gives 0.
/// </summary>
public class CEquipmentVO
{
	private int m_nEqmtCd;
	private int m_nLgdCd;	
	private int m_nEqmtVal;
	private float m_fLgdVal;
	private string m_sEqmtNm;
	private int m_nGrd;
	private string m_sLgdNm;
	private int m_nHeroNo;
	private int m_nCatCd;

	public CEquipmentVO (int nHeroNo, int nCatCd, int nEqmtCd, int nLgdCd, int nEqmtVal,float fLgdVal, string sEqmtNm, int nGrd, string sLgdNm)
	{
		this.m_nHeroNo = nHeroNo;
		this.m_nCatCd = nCatCd;
		this.m_nEqmtCd = nEqmtCd;
		this.m_nLgdCd = nLgdCd;
		this.m_nEqmtVal = nEqmtVal;
		this.m_fLgdVal = fLgdVal;
		this.m_sEqmtNm = sEqmtNm;
		this.m_nGrd = nGrd;
		this.m_sLgdNm = sLgdNm;
	}

	public int CategoryCode
	{
		get {return this.m_nCatCd;}
	}

	public int EquipmentCode
	{
		get {return this.m_nEqmtCd;}
	}

	public int LegendCode
	{
		get {return this.m_nLgdCd;}
	}

	public int EquipmentValue
	{
		get {return this.m_nEqmtVal;}
	}

	public float LegendValue
	{
		get {return this.m_fLgdVal;}
	}

	public string EquipmentName
	{
		get{ return this.m_sEqmtNm;}
	}
	public int EquipmentGrade
	{
		get {return this.m_nGrd;}
	}

    public string LegendName
    {
    	get { return this.m_sLgdNm;}
    }

  
    /// <summary>
    /// Compares the key, case-sensitively, against a fixed set of lowercase keys. It returns
    /// LegendValue only when LegendCode equals the Legends member paired with that key. For
    /// example, an item whose LegendCode is (int)Legends.attackPower and whose LegendValue is 0.15
    /// returns 0.15 for "atk" but 0 for "crt" or "Atk". EquipmentValue plays no part here, and
    /// summing GetValue over several items adds only the legends that match.
    /// </summary>
    public float GetValue(string sTyp)
    {
        switch (sTyp)
        {
            case "crt":
                if (this.m_nLgdCd == (int)Legends.criticalDmg) return this.LegendValue;
                else return 0;
            case "atkspd":
                if (this.m_nLgdCd == (int)Legends.attackSpeed) return this.LegendValue;
                else return 0;
            case "atk":
                if (this.m_nLgdCd == (int)Legends.attackPower) return this.LegendValue;
                else return 0;
            case "expr":
                if (this.m_nLgdCd == (int)Legends.bonusExpr) return this.LegendValue;
                else return 0;
            case "def":
                if (this.m_nLgdCd == (int)Legends.defense) return this.LegendValue;
                else return 0;
            case "mvspd":
                if (this.m_nLgdCd == (int)Legends.movingSpeed) return this.LegendValue;
                else return 0;
            case "hp":
                if (this.m_nLgdCd == (int)Legends.recoveryHP) return this.LegendValue;
                else return 0;
            case "gold":
                if (this.m_nLgdCd == (int)Legends.bonusGold) return this.LegendValue;
                else return 0;
            case "jwl":
                if (this.m_nLgdCd == (int)Legends.bonusJewel) return this.LegendValue;
                else return 0;
            default:
                return 0;
        }
    }




}
