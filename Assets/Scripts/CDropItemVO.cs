/// <summary>
/// Holds a droppable item with its count, rarity and name. SelectIndex is a cumulative upper bound
/// that CDungeonVO compares against a random draw, and AddItemCount adds to the count in place.
/// </summary>
public class CDropItemVO {
	private int		m_nItemCd,
					m_nCnt,
					m_nSelIdx,
					m_nRare;

	private string m_sItemNm;


	public CDropItemVO(int nItemCd, int nCnt, int nSelIdx, int nRare, string sItemNm){
		m_nItemCd = nItemCd;
		m_nCnt = nCnt;
		m_nSelIdx = nSelIdx;
		m_nRare = nRare;
		m_sItemNm = sItemNm;
	}

	public int ItemCode { 	get { return m_nItemCd; 	}}
	public int ItemCount { 	get { return m_nCnt; 		}}
	public int SelectIndex {get { return m_nSelIdx; 	}}
	public int Rare { 		get { return m_nRare; 		}}

	public string ItemName { get { return m_sItemNm; 	}}
	public void AddItemCount( int nCnt ){ m_nCnt += nCnt; }
}
