/*
 * Holds one dungeon's settings, stages, monster image paths and drop table, and picks drop items
 * by weighted random draw. Drop items must be in ascending SelectIndex order, because each index
 * is the cumulative upper bound of that item's share. TimeAttack reads CGameProxy's passive item
 * list on every call.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

// Dungeon Information
public class CDungeonVO {
    private int m_nDgnCd;
    private string	m_sDgnNm;
	private int m_nTmAtk,m_nAttrType;
	private float m_fTm, m_fItemDrop;
	private string m_sLstUpDt;
	private List<CStageVO> m_stgList;
	private List<string> m_imgList;
	private List<CDropItemVO> m_dropItemList;
	/// <summary>
	/// Four box values parsed in the constructor from a colon-separated string.
	/// </summary>
	private int[] m_nArrBoxPer = new int[4];

    public CDungeonVO(int nDgnCd, string sDgnNm, int nTmAtk, float fTm, string sLstUpDt, float fItemDrop, string sBoxPer,int nAttrType) {
        m_nDgnCd = nDgnCd;
        m_sDgnNm = sDgnNm;
		m_nTmAtk = nTmAtk;
		m_fTm = fTm;
		m_sLstUpDt = sLstUpDt;
		m_fItemDrop = fItemDrop;
		m_nAttrType = nAttrType;

		// "10:20:30:40" fills all four slots. Fewer parts leave the rest at 0, more than four
		// throw IndexOutOfRangeException, and a non-number throws FormatException.
		string[] arrBoxPer = sBoxPer.Split(':');
		
		for( int i = 0; i < arrBoxPer.Length; ++i ){
			m_nArrBoxPer[i] = int.Parse( arrBoxPer[i] );
		}

        m_stgList = new List<CStageVO>();
		m_imgList = new List<string>();
		m_dropItemList = new List<CDropItemVO>();
    }

    public int DungeonCode { get { return m_nDgnCd; } }
    public string DungeonName { get { return m_sDgnNm; } }
    public List<CStageVO> StageList { get { return m_stgList; } }
	public List<string> ImageList{ get {return m_imgList; } }
	public float MinTime { get { return m_fTm; } }
	public int TimeAttack { get { 
						// While passive item 4 is in use, the time limit grows by 60.
						if (CGameProxy.Instance.PassiveItemList [4].IsUse) {
								return m_nTmAtk + 60;
						} else {
								return m_nTmAtk;
						}
					
		} }
	public float ItemDropRatio { get { return m_fItemDrop; } }
	public List<CDropItemVO> DropItemList { get { return m_dropItemList; } }
	public int[] BoxPerList { get { return m_nArrBoxPer; } }

    public CStageVO GetStage(int nStgCd) {
        for (int i = 0; i < m_stgList.Count; ++i) {
            if (m_stgList[i].StageCode == nStgCd) {
                return m_stgList[i];
            }
        }
        return null;
    }

    public void Reset()
    {
        for (int i = 0; i < m_stgList.Count; ++i)
        {
            m_stgList[i].Reset();
        }
    }

	/// <summary>
	/// -1 means no time has been recorded yet. After that only a smaller time replaces the stored
	/// one: 50 then 45 keeps 45.
	/// </summary>
	public void UpdateMinTime(float fTm){
		if( m_fTm == -1 )
			m_fTm = fTm;
		else
			if( m_fTm > fTm )
				m_fTm = fTm;
	}

	/// <summary>
	/// Weighted draw: with SelectIndex values 10, 30 and 60 the roll is 1 to 60, since Unity's int
	/// Random.Range excludes its max, and a roll of 25 returns the second item. An empty list
	/// throws.
	/// </summary>
	public CDropItemVO SelectRandomItem(){
		int nRan = Random.Range( 1,m_dropItemList[m_dropItemList.Count-1].SelectIndex+1);

		for( int i = 0; i < m_dropItemList.Count; ++i ){
			CDropItemVO dItem = m_dropItemList[i];
			if( dItem.SelectIndex >= nRan){
				return m_dropItemList[i];
			}
		}
		return null;
	}

	public CDropItemVO SelectShowItem(){
		int nRan = Random.Range( 0,m_dropItemList.Count );
		return m_dropItemList[nRan];
	}

	/// <summary>
	/// The same draw, limited to the leading run of items with Rare 0, so rare items are never
	/// picked when the list opens with common ones.
	/// </summary>
	public CDropItemVO SelectSetItem(){
		int max = 0;
		for( int i = 0; i < m_dropItemList.Count; ++i ){
			if( m_dropItemList[i].Rare == 0 ){
				max = m_dropItemList[i].SelectIndex;
			}else{				break;			}
		}
		int nRan = Random.Range( 1,max+1);
		
		for( int i = 0; i < m_dropItemList.Count; ++i ){
			CDropItemVO dItem = m_dropItemList[i];
			if( dItem.SelectIndex >= nRan){
				return m_dropItemList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Boss paths are marked by ":B:", and the first such path is returned, or null if there is
	/// none. GetMonsterList returns all other paths in a new list.
	/// </summary>
	public string GetBossMonster(){
		for( int i = 0; i < m_imgList.Count; ++i ){
			string sPath = m_imgList[i];
			if( sPath.IndexOf( ":B:") > -1 ) return sPath;
		}
		return null;
	}

	public List<string> GetMonsterList(){
		List<string> listTmp = new List<string>();
		for( int i = 0; i < m_imgList.Count; ++i ){
			string sPath = m_imgList[i];
			if( sPath.IndexOf( ":B:") == -1 ) listTmp.Add(sPath);
		}
		return listTmp;
	}
}
