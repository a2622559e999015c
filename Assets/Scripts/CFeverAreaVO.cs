/*
 * Describes one fever area: its scene, price, player start position, area code and item drop rate
 * are fixed at construction. Its monster and trap lists start empty and are filled after the
 * object is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class CFeverAreaVO
{
    public int m_nFvrCd;
    private string m_sScnNm;
    private int m_nPrice;
    private Vector3 m_v3CharInitPos;
    private int m_nAreaCd;
    private int m_nItemDrop;
    /// <summary>
    /// Both lists are created with the object and never replaced. MonsterList and TrapList return
    /// these same instances rather than copies, so callers add to or clear them in place.
    /// </summary>
    private List<CMonsterVO> m_monList = new List<CMonsterVO>();
    private List<CTrapVO> m_trapList = new List<CTrapVO>();

    public CFeverAreaVO(int nFvrCd, string sScnNm, int nPrice, Vector3 v3InitPos, int nAreaCd, int nItemDrop)
    {
        this.m_nFvrCd = nFvrCd;
        this.m_sScnNm = sScnNm;
        this.m_nPrice = nPrice;
        this.m_v3CharInitPos = v3InitPos;
        this.m_nAreaCd = nAreaCd;
        this.m_nItemDrop = nItemDrop;
    }

    public Vector3 InitPlayerPosition
    {
        get { return this.m_v3CharInitPos; }
    }

    public int AreaCode
    {
        get { return this.m_nAreaCd; }
    }

    public int Price
    {
        get { return this.m_nPrice; }
    }

    public string SceneName
    {
        get { return this.m_sScnNm; }
    }

    public int FeverCode
    {
        get { return this.m_nFvrCd; }
    }
    public List<CMonsterVO> MonsterList
    {
        get { return this.m_monList; }
    }
    public List<CTrapVO> TrapList
    {
        get { return this.m_trapList; }
    }
    public int ItemDropPer
    {
        get { return this.m_nItemDrop; }
    }
}
