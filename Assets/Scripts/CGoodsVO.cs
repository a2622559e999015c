/*
 * Holds one purchasable goods entry and builds a dollar-prefixed price string once, when the entry
 * is constructed. Every other value is fixed at construction, and only Price and PriceString have
 * setters.
 */
using UnityEngine;

public class CGoodsVO
{
    private int m_nDv;
    private int m_nGdsNo;
    private string m_sGdsNm;
    private string m_sPaymnt;
    private float m_fPrc;
    private string m_sPrc;
    private int m_nCnt;
    private string m_sDescrpt;
    private int m_nSale;

	public CGoodsVO (int nDv, int nGdsNo, string sGdsNm, string sPaymnt, float fPrc, int nCnt, string sDescrpt, int nSale)
	{
        this.m_nDv = nDv;
        this.m_nGdsNo = nGdsNo;
        this.m_sGdsNm = sGdsNm;
        this.m_sPaymnt = sPaymnt;
        this.m_fPrc = fPrc;
        // PriceString is computed only here, so assigning Price later leaves it unchanged, and the
        // two must be set together. float.ToString uses the current culture, so 0.99 becomes
        // "$0.99" only where the decimal separator is a period.
        this.m_sPrc = "$" + this.m_fPrc.ToString();
        this.m_nCnt = nCnt;
        this.m_sDescrpt = sDescrpt;
        this.m_nSale = nSale;
	}

    public int DivNo
    {
        get { return this.m_nDv; }
    }
    public int GoodsNo
    {
        get { return this.m_nGdsNo; }
    }

    public float Price
    {
        get { return this.m_fPrc; }
        set { this.m_fPrc = value; }
    }

    public string PriceString
    {
        get { return this.m_sPrc; }
        set { this.m_sPrc = value; }
    }

    public int Count
    {
        get { return this.m_nCnt; }
    }
    public int Sale
    {
        get { return this.m_nSale; }
    }

    public string GoodsName
    {
        get { return this.m_sGdsNm; }
    }

    public string Payment
    {
        get { return this.m_sPaymnt; }
    }

    public string Description
    {
        get { return this.m_sDescrpt; }
    }
}
