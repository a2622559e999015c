using UnityEngine;

/// <summary>
/// Collections win scroll view cell.
/// </summary>
public class CollectionsCell : UIReuseScrollViewCell
{
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		CollectionsCellData tData = CellData as CollectionsCellData;
		if (tData == null)
			return ;

		// Index 5 with CharacterNo 12 gives "005:Item:12".
		this.name = tData.Index.ToString("00#") + ":Item:" + tData.charcVO.CharacterNo;

		var evtTrigger = this.transform.GetComponent<UIEventTrigger>();
		var evtList = evtTrigger.onClick;
		// The click delegate is attached only on first use, so a reused cell keeps its first
		// sEventClickMethod.
		if (evtList.Count == 0)
			EventDelegate.Add(evtList, tData.sEventClickMethod);

		this.transform.localScale = new Vector3(0.78f, 0.78f, 0.78f);
		//Chracter icon and ownership
		DisplayCharacter(this.transform, tData.charcVO, tData.m_uiAtlas);
	}

	/// <summary>
	/// Displaies the character.
	/// </summary>
	/// <param name="trnform">Trnform.</param>
	/// <param name="charcVO">Charc V.</param>
	void DisplayCharacter(Transform trnform, CCharacterVO charcVO, UIAtlas uiAtlas)
	{
		Transform trnfChar = trnform.FindChild("Charc");
		UISprite trnfCharac = trnfChar.GetComponent<UISprite>();
		trnfCharac.atlas = uiAtlas;
		trnfCharac.spriteName = charcVO.imageName;
		trnfChar.Find("New").gameObject.SetActive(false);
		trnfChar.Find("Lv").GetComponent<UILabel>().gameObject.SetActive(false);

		// The first maxEnchant of the seven star slots are shown. Values of 7 or more show all
		// seven.
		for (int i = 0; i < 7; i++)
		{
			Transform trnfS = trnfChar.Find("S" + (i + 1));
			if (i < charcVO.maxEnchant)
			{
				trnfS.gameObject.SetActive(true);
				UISprite uiS = trnfS.GetComponent<UISprite>();
				uiS.spriteName = "ico_star";
			}
			else
			{
				trnfS.gameObject.SetActive(false);
			}
		}

		// Dim is a sibling of Charc. It is shown for characters not owned, and the level badge is
		// hidden for them.
		if (charcVO.IsOwn == true)
		{
			trnfChar.parent.Find ("Dim").gameObject.SetActive (false);

			// Hero 50 shows "lv50". Any other value of 30 or more shows "lv30", and values below
			// 30 hide the badge.
			if (charcVO.Hero >= 30)
			{
				if (charcVO.Hero == 50)
				{
					trnfChar.Find ("LvMx").GetComponent<UISprite> ().spriteName = "lv50";
				}
				else
				{
					trnfChar.Find ("LvMx").GetComponent<UISprite> ().spriteName = "lv30";
				}
				trnfChar.Find ("LvMx").gameObject.SetActive (true);
			}
			else
			{
				trnfChar.Find ("LvMx").gameObject.SetActive (false);
			}
		}
		else
		{
			trnfChar.parent.Find ("Dim").gameObject.SetActive (true);
			trnfChar.Find ("LvMx").gameObject.SetActive (false);
		}
		return ;
	}

}

/// <summary>
/// Collections cell data.
/// </summary>
public class CollectionsCellData : IReuseCellData
{
#region constructor

#endregion

	/// <summary>
	/// The index of cells
	/// </summary>
	public int m_Index;

	/// <summary>
	/// The character VO.
	/// </summary>
	public CCharacterVO charcVO;

	public UIAtlas m_uiAtlas;

	public EventDelegate sEventClickMethod;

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
