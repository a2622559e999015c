using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI grid of reusable cells: holds a list of IReuseCellData and shows each through a cell,
/// a child of this grid with an m_CellType component added.
/// The data Index always follows its place in the list.
/// </summary>
public class UIReuseGrid : MonoBehaviour
{
	/// <summary>
	/// The cell component type, a UIReuseScrollViewCell.
	/// </summary>
	public Type m_CellType;

	bool m_bInit;
	List<IReuseCellData> m_dataList = new List<IReuseCellData>();
	List<UIReuseScrollViewCell> m_cellList = new List<UIReuseScrollViewCell>();

	public bool IsInit()
	{
		return m_bInit;
	}

	public void InitData(List<IReuseCellData> dataList = null)
	{
		m_bInit = true;
		m_dataList = dataList ?? new List<IReuseCellData>();
		ResetIndex();
	}

	public void ClearItem(bool bUpdate = true)
	{
		m_dataList.Clear();
		if (bUpdate) UpdateAllCellData();
	}

	public void AddItem(IReuseCellData data, bool bUpdate = true)
	{
		m_dataList.Add(data);
		ResetIndex();
		if (bUpdate) UpdateAllCellData();
	}

	public void RemoveItem(IReuseCellData data, bool bUpdate = true)
	{
		m_dataList.Remove(data);
		ResetIndex();
		if (bUpdate) UpdateAllCellData();
	}

	public void SortList(Comparison<IReuseCellData> comparison)
	{
		m_dataList.Sort(comparison);
		ResetIndex();
		UpdateAllCellData();
	}

	public IReuseCellData GetCellData(int nIndex)
	{
		return m_dataList.Find(x => x.Index == nIndex);
	}

	public IReuseCellData getPvpCellDataByHeroNo(int nHeroNo)
	{
		return m_dataList.Find(x => (x as PvPCellData).heroVO.HeroNo == nHeroNo);
	}

	/// <summary>
	/// Shows data i in cell i: makes the missing cells and removes the spare ones.
	/// </summary>
	public void UpdateAllCellData()
	{
		for (int i = 0; i < m_dataList.Count; i++)
		{
			if (i == m_cellList.Count)
				m_cellList.Add(MakeCell());
			m_cellList[i].UpdateData(m_dataList[i]);
		}

		while (m_cellList.Count > m_dataList.Count)
		{
			Destroy(m_cellList[m_cellList.Count - 1].gameObject);
			m_cellList.RemoveAt(m_cellList.Count - 1);
		}

		GetComponent<UIGrid>().Reposition();
	}

	UIReuseScrollViewCell MakeCell()
	{
		Transform trnf = new GameObject().transform;
		trnf.parent = transform;
		trnf.localScale = Vector3.one;

		return trnf.gameObject.AddComponent(m_CellType) as UIReuseScrollViewCell;
	}

	void ResetIndex()
	{
		for (int i = 0; i < m_dataList.Count; i++)
			m_dataList[i].Index = i;
	}
}
