/*
 * Describes one defense stage: code, scene name, price, portal and crystal health points, portal
 * count, owning area code and item drop percentage. It also holds general and boss monster lists
 * that start empty and are filled by callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDefenseAreaVO {
	int m_nDefCd, m_nPrice, m_nPoHp, m_nCrHp, m_nPoCnt, m_nAreaCd,m_nItemDrop;
	string	m_sScnNm;
	
	List<CMonsterVO> m_monList = new List<CMonsterVO>();
	List<CMonsterVO> m_monList2 = new List<CMonsterVO>();

	public CDefenseAreaVO(int nDefCd, string sScnNm, int nPrice, int nPoHp, int nCrHp, int nPoCnt, int nAreaCd,int nItemDrop){
		m_nDefCd = nDefCd;
		m_sScnNm = sScnNm;
		m_nPrice = nPrice;
		m_nPoHp = nPoHp;
		m_nCrHp = nCrHp;
		m_nPoCnt = nPoCnt;
		m_nAreaCd = nAreaCd;
		m_nItemDrop = nItemDrop;
	}

	/// <summary>
	/// Returned by reference, so callers add monsters to it directly; BossMonsterList works the
	/// same way for bosses.
	/// </summary>
	public List<CMonsterVO> GeneralMonsterList{
		get{	return m_monList;	}
	}
	public List<CMonsterVO> BossMonsterList{
		get{	return m_monList2;	}
	}

	public int DefenseCode{ 	get { return m_nDefCd;}	}
	public string SceneName{ 	get { return m_sScnNm;}	}
	public int Price{		get { return m_nPrice;}	}
	public int PortalHealthPoint{	get { return m_nPoHp;}	}
	public int CrystalHealthPoint{	get { return m_nCrHp;}	}
	public int PortalCount{	get { return m_nPoCnt;}	}
	public int AreaCode{	get { return m_nAreaCd;}	}
	public int ItemDropPer{	get { return m_nItemDrop; } }
}
