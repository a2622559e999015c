using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Friend add mobblo cell.
/// </summary>
public class FriendAddMobbloCell : UIReuseScrollViewCell
{
#region variable
	Transform m_trnf;
	Transform m_trnfBtnInvite;
	/// <summary>
	/// Index this cell last drew, or -1 before its first draw. UpdateData redraws only when the
	/// incoming index differs, so a recycled cell given the same row again keeps its label and
	/// picture without reloading.
	/// </summary>
	int m_oldIndex = -1;
	/// <summary>
	/// Handle of the running image-load coroutine. It is kept so that the next draw can stop it
	/// first, which keeps a slow earlier download from setting the picture of a row the cell no
	/// longer shows.
	/// </summary>
	IEnumerator m_coLoad;
#endregion

#region mono methodeo
	void Awake()
	{
		m_trnf = this.transform;
		// The invite button child is looked up once here, so Awake must have run before the first
		// UpdateData.
		m_trnfBtnInvite = m_trnf.FindChild("Button");

	}
#endregion

#region update data
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		// Data of any other type is ignored and the cell keeps its current contents.
		FriendAddMobbloCellData tData = CellData as FriendAddMobbloCellData;
		if (tData == null)
			return ;

		// The "000#" format pads the index, e.g. index 7 gives "FriendItem:0007" and 123 gives
		// "FriendItem:0123".
		this.name = string.Format ("FriendItem:{0:000#}", tData.Index);
		// The invite button is renamed with the row it currently shows, e.g. "BTN:7".
		m_trnfBtnInvite.name = "BTN:" + tData.Index;
		var onClickList = m_trnfBtnInvite.GetComponent<UIButton>().onClick;
		// The handler is attached only while the click list is empty. A recycled cell therefore
		// keeps the delegate from the first data it received rather than gaining one more per
		// update.
		if (onClickList.Count == 0)
			EventDelegate.Add(onClickList, tData.onClickInvite);


		// The -1 check covers the first call. For example, with m_oldIndex 3 and tData.Index 3 the
		// draw is skipped.
		if (m_oldIndex == -1 || m_oldIndex != tData.Index)
		{
			DisplayGameFriendInfo(tData.jFriend);
		}

		m_oldIndex = tData.Index;
	}

	void DisplayGameFriendInfo(LitJson.JsonData frndVO)
	{
		m_trnf.Find("Nicknm").GetComponent<UILabel>().text = frndVO["nickname"].ToString();
		// The button is re-enabled before the muid check below, so a recycled cell does not carry
		// over a previous row's disabled state.
		m_trnfBtnInvite.GetComponent<UIButton>().isEnabled = true;
		//texture start
		string sUrl = frndVO["profile_image"].ToString();
		// Any earlier load is stopped before choosing between the placeholder and a new download.
		if (m_coLoad != null)
			StopCoroutine(m_coLoad);
		// An empty URL or the literal text "null" shows the "Img" placeholder and hides the
		// texture.
		if (sUrl == string.Empty || sUrl == "null")
		{
			m_trnf.Find("Img").gameObject.SetActive(true);
			m_trnf.Find("Texture").gameObject.SetActive(false);
		}
		else
		{
			m_trnf.Find("Img").gameObject.SetActive(false);
			m_trnf.Find("Texture").gameObject.SetActive(true);
			m_coLoad = LoadImage(m_trnf.Find("Texture").GetComponent<UITexture>(), sUrl);
			StartCoroutine(m_coLoad);
		}
		//texture end

		//mobblo muid을 가지고 있는 블록 버튼을 비활성화 한다.
		string []arrMuids = null;
		// sIds holds muids joined by backquotes, e.g. "a`b`c" splits into three entries. A null or
		// empty list leaves arrMuids null and the button enabled.
		if (!string.IsNullOrEmpty(FriendAddMobbloCellData.sIds))
			arrMuids = FriendAddMobbloCellData.sIds.Split('`');

		if (arrMuids != null)
		{
			for (int i = 0; i < arrMuids.Length; i++)
			{
				// The friend's muid is compared with each entry, and the first match disables the
				// invite button.
				if (frndVO["muid"].ToString() == arrMuids[i])
				{
					m_trnfBtnInvite.GetComponent<UIButton>().isEnabled = false;
					break;
				}
			}
		}

		return ;
	}

	/// <summary>
	/// The picture is looked up cache-first, under the last path segment of the URL in the
	/// temporary cache folder. For example, "x/y/pic.png" becomes temporaryCachePath + "/pic.png".
	/// </summary>
	IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split('/');
		WWW bmp = new WWW("file://" + Application.temporaryCachePath  + "/" + sArrImg[sArrImg.Length - 1] );
		yield return bmp;

		// If the cache read fails, the URL is fetched. If that also fails, the coroutine ends and
		// the texture stays as it was; on success the bytes are written to the cache so later
		// loads find the file.
		if (bmp.error != null)
		{
			bmp = new WWW(sUrl);
			yield return bmp;
			if (bmp.error != null)
				yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" +sArrImg[sArrImg.Length - 1], bmp.bytes);
		}
		
		// Whichever request succeeded, cache or network, supplies the texture.
		uiTexure.mainTexture = bmp.texture;
	}
#endregion
}

/// <summary>
/// Row data for FriendAddMobbloCell: index, the friend's JSON record and the invite click delegate.
/// </summary>
public class FriendAddMobbloCellData : IReuseCellData
{
#region constructor

#endregion
	/// <summary>
	/// The index of cells
	/// </summary>
	public int m_Index;

	/// <summary>
	/// Json 객체이다.
	/// </summary>
	public LitJson.JsonData jFriend;

	public EventDelegate onClickInvite;
	/// <summary>
	/// Static, so one list is shared by every row. It should be set before cells are drawn, because
	/// a cell already showing the same index does not check it again.
	/// </summary>
	public static string sIds;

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

/// <summary>
/// Friend cell list.
/// </summary>
public class FriendCell : UIReuseScrollViewCell
{
	#region variable
	Transform m_trnf;
	Transform m_trnfBtnVst;
	Transform m_trnfBtnAdd;
	int m_oldIndex = -1;
	IEnumerator m_coLoad;

	/// <summary>
	/// Static flag that makes every FriendCell redraw on UpdateData even when its index is
	/// unchanged. Nothing in these classes resets it.
	/// </summary>
	public static bool m_isRefresh =false;
	#endregion
	
	#region mono methodeo
	void Awake()
	{
		m_trnf = this.transform;
		m_trnfBtnVst = m_trnf.FindChild("ButtonVst");
		m_trnfBtnAdd = m_trnf.FindChild("ButtonAdd");

		
	}
	#endregion
	
	#region update data
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		FriendCellData tData = CellData as FriendCellData;
		if (tData == null)
			return ;

		this.name = string.Format ("FriendItem:{0:000#}", tData.Index);

		// An empty visit click list marks a cell whose handlers are not yet wired. In that case
		// the press, release, visit and add delegates are all attached in one pass.
		var onClickList = m_trnfBtnVst.GetComponent<UIButton>().onClick;
		if (onClickList.Count == 0)
		{
			var onClickAddList = m_trnfBtnAdd.GetComponent<UIButton>().onClick;

			var onPressList = this.transform.GetComponent<UIEventTrigger>().onPress;
			var onReleaseList = this.transform.GetComponent<UIEventTrigger>().onRelease;
			EventDelegate.Add(onPressList, tData.OnPressHandler);
			EventDelegate.Add(onReleaseList, tData.OnReleaseHandler);

			EventDelegate.Add(onClickList, tData.sEventClickVst);
			EventDelegate.Add(onClickAddList, tData.sEventClickAdd);
			EventDelegate.Add(onClickAddList, tData.sEventClickAdd);
			EventDelegate.Add(onClickAddList, tData.sEventClickAdd);
		}

		// Besides an index change, m_isRefresh also forces a redraw.
		if (m_oldIndex == -1 || m_oldIndex != tData.Index || m_isRefresh == true)
		{
			DisplayGameFriendInfo(tData.friendVO);
		}

		m_oldIndex = tData.Index;
	}
	
	void DisplayGameFriendInfo(CFriendVO frndVO)
	{
		// The level is prepended, e.g. Level 12 and Nickname "abc" give "Lv12 abc".
		m_trnf.Find("Nicknm").GetComponent<UILabel>().text = string.Format("Lv{0} ", frndVO.Level) + frndVO.Nickname;
		// LastUpdateDate is inserted as given, e.g. "3h" gives "Last Login: 3h ago".
		m_trnf.Find("Label").GetComponent<UILabel>().text = string.Format("Last Login: {0} ago", frndVO.LastUpdateDate);

		//texture display
		string sUrl = frndVO.ProfileImage;
		if (m_coLoad != null)
			StopCoroutine(m_coLoad);
		if (sUrl == string.Empty || sUrl == "null")
		{
			m_trnf.Find("Img").gameObject.SetActive(true);
			m_trnf.Find("Texture").gameObject.SetActive(false);
		}
		else
		{
			m_trnf.Find("Img").gameObject.SetActive(false);
			m_trnf.Find("Texture").gameObject.SetActive(true);
			m_coLoad = LoadImage(m_trnf.Find("Texture").GetComponent<UITexture>(), sUrl);
			StartCoroutine(m_coLoad);
		}

		

		//friend point의 level.
		m_trnf.Find("Frame/Sprite").GetComponent<UISprite>().spriteName = "ico_heart_" + frndVO.Point;

		//freind의  hero
		if (frndVO.FriendsNo == 0)
		{
			// A FriendsNo of 0 hides the hero slot entirely.
			m_trnf.Find("Item").gameObject.SetActive(false);
		}
		else
		{
			m_trnf.Find("Item").gameObject.SetActive(true);
			// Heroes fields map as [2] level, [1] current stars, [4] max stars and [3] sprite
			// name. Fields 1, 2 and 4 must parse as integers or int.Parse throws.
			DisplayHero(m_trnf.Find("Item/Charc"), int.Parse(frndVO.Heroes[2]), int.Parse(frndVO.Heroes[1]), int.Parse(frndVO.Heroes[4]), frndVO.Heroes[3], frndVO.Dv);

			// "Y" shows the Dim overlay over the hero; any other value hides it.
			if (frndVO.UseYn == "Y")
			{
				m_trnf.Find("Item").Find("Dim").gameObject.SetActive(true);
			}
			else
			{
				m_trnf.Find("Item").Find("Dim").gameObject.SetActive(false);
			}
		}
		
		
	}

	/// <summary>
	/// Draws a hero portrait with depths relative to the parent sprite, so the layers stack as
	/// portrait +1, level +2, frame +19, mark +20, stars +20 to +26 and dim +50.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, int nLvl,
	                        int nEnch,
	                        int nMaxEnch,
	                        string sImgNm, string sMark)
	{
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		UISprite spCharc = trnfCharc.GetComponent<UISprite>();
		// The atlas is chosen by the first three characters of the sprite name, e.g. "abc01" loads
		// "UICharacterabc". Names shorter than three characters make Substring throw.
		spCharc.atlas = Resources.Load("UICharacter" + sImgNm.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		spCharc.spriteName = sImgNm;
		spCharc.depth = nDepth + 1;
		
		//Lv
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		
		UILabel ullvl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		ullvl.text = "Lv" + nLvl;
		ullvl.depth = nDepth + 2;
		
		//강화
		for (int i = 0; i < 7; i++)
		{
			// There are seven star slots, S1 to S7. For example, with nMaxEnch 5 and nEnch 2, S1
			// and S2 are filled, S3 to S5 show the background star, and S6 and S7 are hidden.
			Transform trnfS = trnfCharc.Find("S" + (i + 1));
			if (i < nMaxEnch)
			{
				trnfS.gameObject.SetActive(true);
				UISprite uiS = trnfS.GetComponent<UISprite>();
				uiS.depth = nDepth + (20 + i);
				if (i < nEnch)
				{
					uiS.spriteName = "ico_star";
				}
				else
				{
					uiS.spriteName = "ico_star_bg";
				}
				
			}
			else
			{
				trnfS.gameObject.SetActive(false);
			}
		}

		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
		// The mark is lowercased into the sprite name, e.g. "AB" gives "ico_hero_ab".
		trnfCharc.parent.Find("Mark").GetComponent<UISprite>().spriteName = "ico_hero_" + sMark.ToLower();
		trnfCharc.parent.Find("Mark").GetComponent<UISprite>().depth = nDepth + 20;
		trnfCharc.parent.Find("Dim").GetComponent<UISprite>().depth = nDepth + 50;

	}

	/// <summary>
	/// texture로직으로 load을 한다.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="uiTexure">Ui texure.</param>
	/// <param name="sUrl">S url.</param>
	IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split('/');
		WWW bmp = new WWW("file://" + Application.temporaryCachePath  + "/" + sArrImg[sArrImg.Length - 1] );
		yield return bmp;

		if (bmp.error != null)
		{
			bmp = new WWW(sUrl);
			yield return bmp;
			if (bmp.error != null)
				yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" +sArrImg[sArrImg.Length - 1], bmp.bytes);
		}
		
		uiTexure.mainTexture = bmp.texture;
	}
	#endregion
}

/// <summary>
/// Row data for FriendCell: index, friend record, and the four delegates the cell wires when its
/// visit button has no handlers.
/// </summary>
public class FriendCellData : IReuseCellData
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
	public CFriendVO friendVO;
	
	public EventDelegate sEventClickVst;
	public EventDelegate sEventClickAdd;
	
	/// <summary>
	/// The press and release delegates go on the cell's UIEventTrigger, not on a button.
	/// </summary>
	public EventDelegate OnPressHandler;
	public EventDelegate OnReleaseHandler;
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

/// <summary>
/// Friend mobblo display cell.
/// </summary>
public class FriendMobbloCell : UIReuseScrollViewCell
{
#region variable
	Transform m_trnf;
	Transform m_trnfBtnVst;
	Transform m_trnfBtn;
	/// <summary>
	/// Index this cell last drew, or -1 before its first draw; equal indexes skip the redraw.
	/// </summary>
	int m_oldIndex = -1;
	IEnumerator m_coLoad;
#endregion

#region mono methodeo
	void Awake()
	{
		m_trnf = this.transform;
		m_trnfBtnVst = m_trnf.FindChild("ButtonVst");
		// "Button" is the action button whose enabled state follows the muid list.
		m_trnfBtn = m_trnf.FindChild("Button");
	}
#endregion

#region update data
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public override void UpdateData(IReuseCellData CellData)
	{
		FriendMobbloCellData tData = CellData as FriendMobbloCellData;
		if (tData == null)
			return ;

		this.name = string.Format ("FriendItem:{0:000#}", tData.Index);

		var onClickVstList = m_trnfBtnVst.GetComponent<UIButton>().onClick;
		var onClickList = m_trnfBtn.GetComponent<UIButton>().onClick;

		EventDelegate.Add(onClickVstList, tData.onClickVst);
		EventDelegate.Add(onClickList, tData.onClickBtn);
		
		if (m_oldIndex == -1 || m_oldIndex != tData.Index)
		{
			DisplayGameFriendInfo(tData.jFriend);
		}
		
		m_oldIndex = tData.Index;
	}

	void DisplayGameFriendInfo(LitJson.JsonData frndVO)
	{
		// The nickname is shown with the game nickname in parentheses, e.g. "abc(def)".
		m_trnf.Find("Nicknm").GetComponent<UILabel>().text = frndVO["nickname"].ToString() + "(" + frndVO["game_nickname"].ToString() + ")";
		m_trnfBtn.GetComponent<UIButton>().isEnabled = true;

		Debug.Log(frndVO["nickname"].ToString() + ": " + frndVO["send_time"].ToString() + ", " + frndVO["req_time"].ToString());
		//texture start
		string sUrl = frndVO["profile_image"].ToString();
		if (m_coLoad != null)
			StopCoroutine(m_coLoad);
		if (sUrl == string.Empty || sUrl == "null")
		{
			m_trnf.Find("Img").gameObject.SetActive(true);
			m_trnf.Find("Texture").gameObject.SetActive(false);
		}
		else
		{
			m_trnf.Find("Img").gameObject.SetActive(false);
			m_trnf.Find("Texture").gameObject.SetActive(true);
			m_coLoad = LoadImage(m_trnf.Find("Texture").GetComponent<UITexture>(), sUrl);
			StartCoroutine(m_coLoad);
		}
		//texture end
		
		//mobblo muid을 가지고 있는 블록 버튼을 비활성화 한다.
		string []arrMuids = null;
		// sIds starts as string.Empty, which leaves every button enabled until a list is set.
		if (FriendMobbloCellData.sIds != string.Empty)
			arrMuids = FriendMobbloCellData.sIds.Split('`');
		
		if (arrMuids != null)
		{
			for (int i = 0; i < arrMuids.Length; i++)
			{
				// The first muid match disables the action button. It was re-enabled above, so
				// recycled cells start fresh.
				if (frndVO["muid"].ToString() == arrMuids[i])
				{
					m_trnfBtn.GetComponent<UIButton>().isEnabled = false;
					break;
				}
			}
		}
		
		return ;
	}
	
	IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split('/');
		// As in the other cells, the cache file is named by the last URL segment, with a network
		// fetch and cache write when it is missing.
		WWW bmp = new WWW("file://" + Application.temporaryCachePath  + "/" + sArrImg[sArrImg.Length - 1] );
		yield return bmp;
		
		if (bmp.error != null)
		{
			bmp = new WWW(sUrl);
			yield return bmp;
			if (bmp.error != null)
				yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" +sArrImg[sArrImg.Length - 1], bmp.bytes);
		}
		
		uiTexure.mainTexture = bmp.texture;
	}
#endregion
}

/// <summary>
/// Row data for FriendMobbloCell: index, the friend's JSON record, and the visit and action click
/// delegates.
/// </summary>
public class FriendMobbloCellData : IReuseCellData
{
#region constructor
	
#endregion
	/// <summary>
	/// The index of cells
	/// </summary>
	public int m_Index;

	/// <summary>
	/// Json 객체이다.(친구 정보 contenct 정보와 회원정보가 있다.)
	/// </summary>
	public LitJson.JsonData jFriend;

	public EventDelegate onClickVst;
	public EventDelegate onClickBtn;
	/// <summary>
	/// Static and shared by all rows: backquote-separated muids whose action button is disabled.
	/// </summary>
	public static string sIds = string.Empty;
	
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
