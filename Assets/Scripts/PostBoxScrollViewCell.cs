/*
 * Displays one post box entry inside a reusable scroll-view cell and keeps its expiry label
 * ticking. The list passes a PostBoxCellData to UpdateData, which stores its CPostItemVO, renames
 * the cell, wires the receive click, and calls DisplayPostItemInfo to fill the icon and labels.
 * The item code picks between a character portrait with grade stars and a plain item sprite. A
 * coroutine then redraws the remaining time every second until it reaches "Expired", and each
 * update stops the previous run before starting a new one.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Post box scroll view cell.
/// </summary>
public class PostBoxCell : UIReuseScrollViewCell
{
	/// <summary>
	/// Cached in Awake so the many Find calls below avoid repeated transform lookups.
	/// </summary>
	Transform m_trnf;
	CPostItemVO m_postItemVO;
	/// <summary>
	/// Starts at -1, so the check in UpdateData does not block the first update for a non-negative
	/// index.
	/// </summary>
	int m_oldIndex = -1;

	void Awake()
	{
		m_trnf = this.transform;
	}
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		PostBoxCellData tData = CellData as PostBoxCellData;
		if (tData == null)
			return;

		if (tData.Index == m_oldIndex)
			return;

		m_postItemVO = tData.postItemVO;

		// Stopped by name so a reused cell does not keep counting down for its previous item.
		StopCoroutine("UpdateRemainTime");
		
		// The format pads the index to three digits, so index 5 gives "005:PostItem".
		this.name = string.Format ("{0:00#}:PostItem", tData.Index);
		var evtTrigger = m_trnf.Find("Button").GetComponent<UIButton>();
		var evtList = evtTrigger.onClick;
		// The handler is added only while the list is empty, so repeated updates of a reused cell
		// do not stack click handlers.
		if (evtList.Count == 0)
			EventDelegate.Add(evtList, tData.onClickReceive);
		
		DisplayPostItemInfo();
		StartCoroutine("UpdateRemainTime");
	}


	void DisplayPostItemInfo()
	{
		// Raises PostNo to the highest RegNo shown so far and never lowers it.
		if (CGameProxy.Instance.PostNo < m_postItemVO.RegNo)
			CGameProxy.Instance.PostNo = m_postItemVO.RegNo;

		//캐릭터는 차이나를 표현하기 위해 별도로 처리한다.
		if (m_postItemVO.ItemCode > 0 && m_postItemVO.ItemCode < 10000)
		{
			m_trnf.Find("Item").gameObject.SetActive(true);
			m_trnf.Find("ItemImg").gameObject.SetActive(false);

			Transform trnfChar = m_trnf.Find("Item");
			UISprite trnfCharac = trnfChar.Find("Charc").transform.GetComponent<UISprite>();
			// The atlas name uses the first three characters of CharImageName, so the image name
			// needs at least three characters or Substring throws.
			trnfCharac.atlas = Resources.Load("UICharacter" + m_postItemVO.CharImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			trnfCharac.spriteName = m_postItemVO.CharImageName;

			// Fills star slots S1 to S7 from the numeric Grade; a Grade of "3" turns on S1 to S3
			// and hides the rest.
			for (int i = 0; i < 7; i++)
			{
				Transform trnfS = trnfChar.Find("Charc/S" + (i + 1));
				
				if (i < int.Parse(m_postItemVO.Grade))
				{
					trnfS.gameObject.SetActive(true);
				}
				else
				{
					trnfS.gameObject.SetActive(false);
				}
			}

		}
		else if (m_postItemVO.ItemCode > 40000 && m_postItemVO.ItemCode < 50000)
		{
			m_trnf.Find("Item").gameObject.SetActive(false);
			m_trnf.Find("ItemImg").gameObject.SetActive(true);
			UISprite uiItem = m_trnf.Find("ItemImg").GetComponent<UISprite>();
			if (m_postItemVO.ItemCode <= 400101)
				uiItem.spriteName = "shop_1";
			else
				uiItem.spriteName = "shop_3";
		}
		else
		{
			//item과 cnt
			m_trnf.Find("Item").gameObject.SetActive(false);
			m_trnf.Find("ItemImg").gameObject.SetActive(true);
			UISprite uiItem = m_trnf.Find("ItemImg").GetComponent<UISprite>();
			
			if (m_postItemVO.ItemCode == 10000) //jewel
			{
				if (m_postItemVO.ItemCode == 10000)
				{
					uiItem.spriteName = "jwl";
				}
			}
			else if (m_postItemVO.ItemCode >= 10201 && m_postItemVO.ItemCode <= 10205)
			{
				// The last digit chooses the ticket sprite, so code 10203 gives "shop_ticket_3".
				uiItem.spriteName = "shop_ticket_" + m_postItemVO.ItemCode % 10;
			}
			else if (m_postItemVO.ItemCode == 0) //diamond
			{
				uiItem.spriteName = "shop_11";
			}
			else if (m_postItemVO.ItemCode == 20001) //poing
			{
				uiItem.spriteName = "shop_81";
			}
			else if (m_postItemVO.ItemCode == 20002) //sp
			{
				uiItem.spriteName = "shop_21";
			}
			else if (m_postItemVO.ItemCode == 30001) //smn
			{
				uiItem.spriteName = "smn";
			}
		}
	
		//item name
		m_trnf.Find("ItemName").GetComponent<UILabel>().text = m_postItemVO.ItemName + " "
			+ string.Format("(x{0})", m_postItemVO.Count);
		
		//sender
		m_trnf.Find("Sender").GetComponent<UILabel>().text = string.Format("Sent from : {0}", m_postItemVO.Sender);
		
		//message
		m_trnf.Find("Msg").GetComponent<UILabel>().text = m_postItemVO.Message;

		//만료 일시
		string sTerm = m_postItemVO.GetRemainTime(CGameProxy.Instance.CurrentDateTime);
		m_trnf.Find("Exp").GetComponent<UILabel>().text =  sTerm;
	}

	IEnumerator UpdateRemainTime()
	{
		while(true)
		{
			//만료 일시
			string sTerm = m_postItemVO.GetRemainTime(CGameProxy.Instance.CurrentDateTime);
			// An empty string from GetRemainTime means the time is up; the label then reads
			// "Expired" and the loop ends.
			if (sTerm == string.Empty)
			{
				m_trnf.Find("Exp").GetComponent<UILabel>().text = "Expired";
				break;
			}
			m_trnf.Find("Exp").GetComponent<UILabel>().text =  sTerm;
			yield return new WaitForSeconds(1);
		}
	}
}

public class PostBoxCellData : IReuseCellData
{
	#region constructor
	
	#endregion
	/// <summary>
	/// The index of cells
	/// </summary>
	public int m_Index;
	
	/// <summary>
	/// post item VO
	/// </summary>
	public CPostItemVO postItemVO;

	public EventDelegate onClickReceive;

	/// <summary>
	/// Gets or sets the index.
	/// </summary>
	/// <value>The index.</value>
	public int Index
	{
		get
		{
			return m_Index;
		}
		set
		{
			m_Index = value;
		}
	}
}
