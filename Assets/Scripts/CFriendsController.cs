/*
 * Runs the friends screen: it shows four tab panels (social points, invites, friend list, nickname
 * search), fetches each panel's data through CGameProxy, and builds the rows when the matching
 * finish event comes back. Awake resolves the UI transforms and binds a cell class to each of the
 * three reuse grids. Start subscribes the handlers that fill those grids, and OnDestroy removes
 * every one of them. Row buttons find their data by parsing the index after ':' in the parent
 * object's name, so row names and list order must stay in step. m_nScene records which overlay is
 * open, which decides what Escape does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Net;
using LitJson;

/// <summary>
/// Every Find path assumes a scene object named "UI Root" with PanelWindow/TopUI, PanelFriends
/// (Panel1–Panel4, PanelBg), PanelAlert, PanelHelp and PanelMessage beneath it.
/// </summary>
public class CFriendsController : MonoBehaviour
{
	private Transform m_trnfRoot;

	private Transform m_trnfTopUI;

	private Transform m_trnfItemPrf;
	private Transform m_trnfItemPrf2;
	/// <summary>
	/// m_trnfItemPrf3 is the template cloned for the nickname-search rows in Panel4.
	/// </summary>
	private Transform m_trnfItemPrf3;
	
	private Transform m_trnfFriends;

	private Transform m_trnfGrid1;
	/// <summary>
	/// Panel1's grid holds FriendMobbloCell rows, Panel2's FriendAddMobbloCell rows and Panel3's
	/// FriendCell rows, as set in Awake.
	/// </summary>
	private UIReuseGrid m_grid1;

	private Transform m_trnfGrid2;
	private UIReuseGrid m_grid2;

	private Transform m_trnfGrid3;
	private UIReuseGrid m_grid3;

	/// <summary>
	/// One saved slot: OpenHelp and Alert store the current scene here, and CloseHelp and
	/// CloseAlert restore it, so only one level of overlay is remembered.
	/// </summary>
	private int m_nOldScene;
	private int m_nScene = 0; // 0:기본화면|1:표시(friend)|2:확인(friend)|3:질문(friend)|90:일반도움말표시|91:이벤트도움말:표시|99:화면이동대기|100:Alert표시

	/// <summary>
	/// Filled from the server's sIds when a social point or invite is sent successfully, and
	/// readable only through the two getters below.
	/// </summary>
	private string sSPointSndLst;
	private string sInvitSndLst;

	/// <summary>
	/// Remaining social points, counted in points as (20 − sends) × 5; m_nAvbInv counts remaining
	/// invites as 20 − sends. AddSPointHandler refuses to send when either is zero.
	/// </summary>
	private int m_nAvbSPoint;
	private int m_nAvbInv;

	public string GetSPointSndLst
	{
		get
		{
			return sSPointSndLst;
		}
	}
	
	public string GetInvitSndLst
	{
		get
		{
			return sInvitSndLst;
		}
	}

	// Use this for initialization
	void	Awake()
	{
		// Created here because DelFriend appends the removed cells to it.
		m_delFriendList = new List<IReuseCellData>();

		// Awake runs before Start, so m_trnfTopUI is ready when Start calls UpdateResourceHandler.
		m_trnfRoot		= GameObject.Find("UI Root").transform;
		m_trnfTopUI		= m_trnfRoot.Find("PanelWindow/TopUI");
		
		m_trnfItemPrf	= (Resources.Load("FriendItem", typeof(Transform))	as Transform);
		m_trnfItemPrf2	= (Resources.Load("FriendItem2", typeof(Transform))	as Transform);
		m_trnfItemPrf3	= (Resources.Load("FriendItem3", typeof(Transform))	as Transform);
		
		m_trnfFriends	= m_trnfRoot.Find ("PanelFriends");

		m_trnfGrid1		= m_trnfFriends.Find ("Panel1/PanelView/Grid");
		m_grid1			= m_trnfGrid1.GetComponent<UIReuseGrid>();
		// Each grid gets its cell class here, before the display methods call InitData and
		// AddItem.
		m_grid1.m_CellType = typeof( FriendMobbloCell );

		m_trnfGrid2		= m_trnfFriends.Find ("Panel2/PanelView/Grid");
		m_grid2			= m_trnfGrid2.GetComponent<UIReuseGrid>();
		m_grid2.m_CellType = typeof( FriendAddMobbloCell );
		
		m_trnfGrid3		= m_trnfFriends.Find ("Panel3/PanelView/Grid");
		m_grid3			= m_trnfGrid3.GetComponent<UIReuseGrid>();
		m_grid3.m_CellType = typeof( FriendCell );
	}
	
	// Use this for initialization
	void	Start()
	{
		// The help pages take their atlases from this bundle through ChangeHelpBackgroundImage and
		// ChangeHelpForegroundText.
		m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");
		
		// Each of the ten subscriptions here has a matching removal in OnDestroy; add any new one
		// in both places.
		CGameProxy.Instance.UpdateResource	+= UpdateResourceHandler;
		CGameProxy.Instance.UpdateMessage	+= UpdateMessageHandler;
		CGameProxy.Instance.Finish			+= FinishHandler;
		CGameProxy.Instance.UpdatePostBox	+= UpdatePostBoxHandler;
		
		CGameProxy.Instance.AddSPointFinish		+= AddSPointFinishHandler;
		CGameProxy.Instance.SPointFinish		+= SPointFinishHandler;
		
		CGameProxy.Instance.GetFriendsListByNicknameFinish		+= GetFriendsListByNicknameFinishHandler;
		CGameProxy.Instance.GetFriendsListFinish		+= GetFriendsListFinishHandler;
		CGameProxy.Instance.AddFriendFinish		+= AddFriendFinishHandler;
		CGameProxy.Instance.DelFriendFinish		+= DelFriendFinishHandler;
		
		// Called directly so the top bar shows current values without waiting for the event.
		UpdateResourceHandler();

		// The screen opens on the friend list panel; Panel4 is left as the scene has it.
		m_trnfRoot.Find ("PanelFriends/Panel1").gameObject.SetActive(false);
		m_trnfRoot.Find ("PanelFriends/Panel2").gameObject.SetActive(false);
		m_trnfRoot.Find ("PanelFriends/Panel3").gameObject.SetActive(true);
		
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
	
	// Use this for destruction
	void OnDestroy()
	{
		// The sent-id list is static, so it is reset here so that a later instance of this screen
		// starts empty.
		FriendMobbloCellData.sIds = string.Empty;
		// The proxy may already be gone during teardown, so unsubscribing is skipped in that case.
		if (CGameProxy.Instance != null)
		{
			CGameProxy.Instance.GetFriendsListByNicknameFinish	-= GetFriendsListByNicknameFinishHandler;
			CGameProxy.Instance.SPointFinish	-= SPointFinishHandler;
			CGameProxy.Instance.AddSPointFinish		-= AddSPointFinishHandler;
			
			CGameProxy.Instance.UpdatePostBox	-= UpdatePostBoxHandler;
			CGameProxy.Instance.Finish			-= FinishHandler;
			CGameProxy.Instance.UpdateMessage	-= UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource	-= UpdateResourceHandler;
			
			CGameProxy.Instance.GetFriendsListFinish	-= GetFriendsListFinishHandler;
			CGameProxy.Instance.AddFriendFinish	-= AddFriendFinishHandler;
			CGameProxy.Instance.DelFriendFinish	-= DelFriendFinishHandler;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) == true)
		{
			PrevScene();
		}
		
		// Long-press delete: OnPressHandler sets m_bPress and OnReleaseHandler clears it. Holding
		// for 2 seconds (about 120 frames at 60 fps) opens the delete confirmation once and resets
		// the timer.
		if (m_bPress == true)
		{
			m_fTerm += Time.deltaTime;
			if (m_fTerm >= 2.0f)
			{
				m_bPress = false;
				m_fTerm = 0.0f;
				OpenDeleteFriend();
			}
		}
	}
	
	/// <summary>
	/// Only scenes 0, 2 and 90 respond to Escape; 99 (loading or alert) and any other value ignore
	/// it.
	/// </summary>
	public void	PrevScene()
	{
		switch (m_nScene)
		{
		case 0:
			GoBack();
			break;
		case 2:
			CloseConfirm();
			break;
		case 90:
			CloseHelp();
			break;
		default:
			break;
		}
	}
	
	// 오늘 보낸양 체크
	private void GetSPointTodayCount(int nDv)
	{
		// The answer arrives in SPointFinishHandler with the same nDv.
		CGameProxy.Instance.GetSPointTodayCount(nDv);
	}
	
	/// <summary>
	/// nDv 1 is the social point tab and anything else is the invite tab. For nDv 1 the ids already
	/// sent today are stored in the static field the cells read, and the remaining points are
	/// derived, e.g. nCnt 4 → (20 − 4) × 5 = 80. After that the game friend list is requested.
	/// </summary>
	private void SPointFinishHandler(int nDv, int nCnt, string sIds, int nTot)
	{
		if (nDv == 1)
		{
			FriendMobbloCellData.sIds = sIds;
			m_nAvbSPoint = (20 - nCnt) * 5;
			m_trnfRoot.Find ("PanelFriends/Panel1/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("My Daily Social Points : {0}", (20 - nCnt) * 5);
			
			// 무비블로 Mobblo 그리드
			CGameProxy.Instance.GetGameFriendsList();
		}
		else
		{
			// Invites left are counted directly, e.g. nCnt 4 → 16.
			m_nAvbInv = 20 - nCnt;
			m_trnfRoot.Find ("PanelFriends/Panel2/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("My Daily Invites : {0}", 20 - nCnt);
			
			// 무비블로 Nonmobblos
			DisplayNoGameFriendsList(sIds, nTot);
		}
	}
	
	public void	GoBack()
	{
		// 99 makes PrevScene ignore Escape while the next scene loads.
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}
	
	public void	SelectTabHandler()
	{
		// Acts only when a toggle turns on. The tab index is the toggle name's last character,
		// e.g. "TabButton3" → 3, so tab names must end in a single digit.
		if (UIToggle.current.value == true)
		{
			int idx = int.Parse (UIToggle.current.name.Substring (UIToggle.current.name.Length - 1));
			
			if (idx == 1)
			{
				Transform trnfSPointGrid = m_trnfRoot.Find ("PanelFriends/Panel1/PanelView/Grid");
				m_trnfRoot.Find ("PanelFriends/Panel1").gameObject.SetActive(true);
				m_trnfRoot.Find ("PanelFriends/Panel2").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel3").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel4").gameObject.SetActive(false);
				
				// Panel1 and Panel2 fetch only while their grid is empty, so switching back to
				// them keeps the rows already built.
				if (trnfSPointGrid.childCount == 0)
				{
					GetSPointTodayCount(idx);
				}
			}else if (idx == 2)
			{
				m_trnfRoot.Find ("PanelFriends/Panel1").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel2").gameObject.SetActive(true);
				m_trnfRoot.Find ("PanelFriends/Panel3").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel4").gameObject.SetActive(false);
				
				if (m_trnfGrid2.childCount == 0)
				{
					CGameProxy.Instance.GetNoGameFriendsList();
				}
			}else if (idx == 3)
			{
				// The friend list tab asks for fresh data each time it is selected.
				GetGameFriendsList();
				
				m_trnfRoot.Find ("PanelFriends/Panel1").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel2").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel3").gameObject.SetActive(true);
				m_trnfRoot.Find ("PanelFriends/Panel4").gameObject.SetActive(false);
			}else if (idx == 4)
			{
				// The search tab resets the input and its header, then asks for the summon-based
				// list.
				DisplaySearchFriend();
				m_trnfRoot.Find ("PanelFriends/Panel1").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel2").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel3").gameObject.SetActive(false);
				m_trnfRoot.Find ("PanelFriends/Panel4").gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// With nDv 1 the Panel1 grid is built from the ids SPointFinishHandler stored. Any other nDv
	/// first asks for that day's count, whose handler then builds the invite list.
	/// </summary>
	private void FinishHandler(int nDv)
	{
		if (nDv == 1)
		{
			DisplayGameFriendsList(FriendMobbloCellData.sIds);
		}else
		{
			GetSPointTodayCount(nDv);
		}
	}
	
	private void GoFriendVisitMobblo()
	{
		// Rows are named "Prefix:index", so "FriendItem:0003" gives index 3 into
		// GameFriendsList["data"].
		int idx = int.Parse (UIButton.current.transform.parent.name.Split (':')[1]);
		
		CGameProxy.Instance.VisitedUserId = CGameProxy.Instance.GameFriendsList["data"][idx]["muid"].ToString();
		
		m_nScene = 99;
		// "friend" is stored so the visit scene can come back here through GoBack.
		CGameProxy.Instance.PreviousSceneName = "friend";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	private void DisplaySearchFriend()
	{
		UIInput input = m_trnfRoot.Find("PanelFriends/Panel4/Input").GetComponent<UIInput> ();
		input.value = string.Empty;	//""

		// False makes AddFriend and GoFriendVisit index the search results (m_frndList2) instead
		// of the friend list.
		m_bFrnd = false;

		Transform trnfBg = m_trnfRoot.Find ("PanelFriends/Panel4/Bg");
		trnfBg.Find ("SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString() + "/" + 500;
		// Tickets left are MaxUseCount − MercUseCount, e.g. 5 − 2 → 3.
		trnfBg.Find ("UseCount").GetComponent<UILabel>().text = string.Format("My Comrade Ticket : {0}", CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);
		
		CGameProxy.Instance.GetGameFriendsListBySummon();
	}
	
	public void GetGameFriendsListByNickname()
	{
		UIInput input = m_trnfRoot.Find("PanelFriends/Panel4/Input").GetComponent<UIInput> ();
				
		// Search terms shorter than two characters send no request.
		if( input.value.Length < 2 )
		{
			return;
		}
				
		CGameProxy.Instance.GetGameFriendsListByNickname(input.value);
	}
	
	/// <summary>
	/// Reuses the rows already in Panel4's grid, clones more when there are more results, and
	/// destroys the surplus. For example, 5 existing rows and 3 results reuse rows 0–2 and destroy
	/// children 4 and 3.
	/// </summary>
	private void GetFriendsListByNicknameFinishHandler(List<CFriendVO> list)
	{
		m_frndList2 = list;
		m_bFrnd = false;
		Debug.Log ("친구수 : " + list.Count);
		
		Transform trnfGridList	= m_trnfRoot.Find("PanelFriends/Panel4/PanelView/Grid");
		UIGrid grid				= trnfGridList.GetComponent<UIGrid>();
		int nItemCnt			= trnfGridList.childCount;
		
		Transform trnfItem;
		for (int i = 0; i < list.Count; i++)
		{
			if (i <= nItemCnt - 1)
			{
				trnfItem = trnfGridList.GetChild(i);
			}else
			{
				// Click handlers are attached only when a row is created; reused rows keep the
				// handlers they already have.
				trnfItem		= Instantiate(m_trnfItemPrf3, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as Transform;
				grid.AddChild(trnfItem);
				
				trnfItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				
				EventDelegate.Add( trnfItem.Find("ButtonVst").GetComponent<UIButton>().onClick, GoFriendVisit);
				EventDelegate.Add( trnfItem.Find("ButtonAdd").GetComponent<UIButton>().onClick, AddFriend);
			}
			
			trnfItem.Find ("ButtonAdd").gameObject.SetActive (true);
			
			// The "000#" format pads to four digits, e.g. 7 → "FriendItem:0007"; the button
			// handlers parse the number after ':'.
			trnfItem.name						= "FriendItem:" + i.ToString("000#");
			DisplayGameFriendInfo(trnfItem, list[i]);
			trnfItem.Find ("NoHero").gameObject.SetActive(false);
		}
		
		if (nItemCnt > list.Count)
		{
			int nItemDelCnt = nItemCnt - list.Count;
			for (int i = 0; i < nItemDelCnt; i++)
			{
				// Children are taken from the end backward, so the indices of the rows that remain
				// do not shift.
				trnfItem = trnfGridList.GetChild (nItemCnt - (i + 1));
				// DestroyImmediate makes the removed rows leave the grid before Reposition lays it
				// out.
				DestroyImmediate(trnfItem.gameObject);
			}
		}
		
		grid.Reposition();
	}
	
	private void GetGameFriendsList()
	{
		CGameProxy.Instance.GetGameFriendList();
	}

	/// <summary>
	/// m_frndList backs Panel3 and m_frndList2 backs the search panel, and m_bFrnd picks between
	/// them. Row indices must match positions in these lists.
	/// </summary>
	private List<CFriendVO>	m_frndList;
	private List<CFriendVO>	m_frndList2;
	private List<IReuseCellData> m_delFriendList;
	
	/// <summary>
	/// Rebuilds Panel3 from scratch each time: the grid is initialised once, emptied, filled with
	/// one cell per friend, and refreshed.
	/// </summary>
	private void GetFriendsListFinishHandler(List<CFriendVO> list)
	{
		m_bFrnd = true;
		m_frndList = list;

		Transform trnfBg = m_trnfRoot.Find("PanelFriends/Panel3/Bg");
		trnfBg.Find ("SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString() + "/" + 500;
		trnfBg.Find ("UseCount").GetComponent<UILabel>().text = string.Format("My Comrade Ticket : {0}", CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);
		
		Transform trnfGridList	= m_trnfRoot.Find("PanelFriends/Panel3/PanelView/Grid");
		UIGrid grid				= trnfGridList.GetComponent<UIGrid>();
		int nItemCnt			= trnfGridList.childCount;
		
		// Init grid
		if (m_grid3.IsInit () == false)
		{
			m_grid3.InitData();
		}
		
		// Clear items.
		if (m_trnfGrid3.childCount != 0)
		{
			m_grid3.ClearItem();
		}

		// Add cell data
		for (int i = 0; i < list.Count; i++)
		{
			FriendCellData cdi = new FriendCellData();
			cdi.Index = i;
			cdi.friendVO = list[i];
			// These EventDelegates look methods up by name string, so renaming GoFriendVisit,
			// AddFriend, OnPressHandler or OnReleaseHandler breaks the binding with no compile
			// error.
			cdi.sEventClickVst	= new EventDelegate(this, "GoFriendVisit");
			cdi.sEventClickAdd	= new EventDelegate(this, "AddFriend");
			cdi.OnPressHandler		=	new EventDelegate(this, "OnPressHandler");
			cdi.OnReleaseHandler	=	new EventDelegate(this, "OnReleaseHandler");
			m_grid3.AddItem(cdi);
		}

		// Update cell data
		FriendCell.m_isRefresh = true;
		m_grid3.UpdateAllCellData();
		FriendCell.m_isRefresh = false;
		
		// The "NoFrnd" notice shows only when the list is empty.
		if (list.Count == 0)
		{
			trnfBg.Find ("NoFrnd").gameObject.SetActive(true);
		}else
		{
			trnfBg.Find ("NoFrnd").gameObject.SetActive(false);
		}
	}

	private void OnPressHandler()
	{
		m_bPress = true;
		// The pressed object's name, in the form "Buttondel:0000", is what ConfirmTeam and
		// DelFriend later parse for the row index.
		m_trnfDel = UIEventTrigger.current.transform;
		Debug.Log ("Pressed");
	}
	
	/// <summary>
	/// Releasing before two seconds cancels the pending delete, because the timer is reset.
	/// </summary>
	private void OnReleaseHandler()
	{
		Debug.Log ("Release");
		m_bPress = false;
		m_fTerm = 0.0f;
	}
	
	private void	OpenDeleteFriend()
	{
		Debug.Log ("OpenDeleteFriendOpenDeleteFriendOpenDeleteFriend : " + m_trnfDel.name);	// Buttondel:0000
		ConfirmTeam();

	}

	/// <summary>
	/// Reads the row index from the pressed object's name, shows that friend's nickname, and swaps
	/// the alert's single button for Yes/No. Yes calls DelFriend and No calls CloseConfirm. Scene 2
	/// makes Escape close the dialog.
	/// </summary>
	public void	ConfirmTeam()
	{
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find ("PanelAlert/Bg/Sprite");
		
		 int idx = int.Parse (m_trnfDel.name.Split (':')[1]);
		string nickname =(m_grid3.GetCellData (idx) as FriendCellData).friendVO.Nickname;
		// 해당 사람 삭제시 디스플레이
		
		UILabel	lbMsg	=	trnfAlert.Find("Label").GetComponent<UILabel>();
		lbMsg.text = string.Format("Would you like to delete {0} from the list?", nickname);
		
		trnfAlert.Find ("Button230").gameObject.SetActive (false);
		trnfAlert.Find ("ButtonNo").gameObject.SetActive (true);
		
		UIButton btn	=	trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(CloseConfirm));
		
		trnfAlert.Find ("ButtonYes").gameObject.SetActive (true);
		
		btn				=	trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(DelFriend));
		
		// trnfAlert is PanelAlert/Bg/Sprite, so two parents up is PanelAlert itself.
		trnfAlert.parent.parent.gameObject.SetActive(true);
		
		m_nScene = 2;
	}
	
	/// <summary>
	/// Puts the alert back into its one-button form, hides it, detaches the Yes/No callbacks and
	/// returns to scene 0.
	/// </summary>
	public void CloseConfirm()
	{
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find ("PanelAlert/Bg/Sprite");
		
		trnfAlert.Find ("Button230").gameObject.SetActive (true);
		trnfAlert.Find ("ButtonNo").gameObject.SetActive (false);
		trnfAlert.Find ("ButtonYes").gameObject.SetActive (false);
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
		
		UIButton btn	=	trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(btn.onClick, new EventDelegate.Callback(CloseConfirm));
		
		btn				=	trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(btn.onClick, new EventDelegate.Callback(DelFriend));
		
		m_nScene = 0;
	}
	
	private void DisplayGameFriendInfo(Transform trnfItem, CFriendVO frndVO)
	{
		trnfItem.Find("Nicknm").GetComponent<UILabel>().text 			= "Lv" + frndVO.Level + " " + frndVO.Nickname;
		// Heroes is read by position: [2] level, [1] current stars, [4] star slots and [3] image
		// name, with Dv as the mark; these are parsed as ints except the name.
		trnfItem.Find("Label").GetComponent<UILabel>().text 			= "Last Login: " + frndVO.LastUpdateDate + " ago";
		
		string	sImgUrl = frndVO.ProfileImage;
		// An empty URL or the literal text "null" shows the placeholder image instead of loading a
		// texture.
		if (sImgUrl == string.Empty || sImgUrl == "null")
		{
			trnfItem.Find("Img").gameObject.SetActive(true);
			trnfItem.Find("Texture").gameObject.SetActive(false);
			
		}else
		{
			trnfItem.Find("Img").gameObject.SetActive(false);
			trnfItem.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfItem.Find("Texture").GetComponent<UITexture>(), sImgUrl));
		}
		
		// The heart sprite name is built from Point, e.g. Point 3 → "ico_heart_3".
		trnfItem.Find("Frame/Sprite").GetComponent<UISprite>().spriteName 	= "ico_heart_" + frndVO.Point;
		
		// 조건에 맞게 표시해준다.
		if (frndVO.FriendsNo == 0)
		{
			trnfItem.Find("Item").gameObject.SetActive(false);
		}else
		{
			trnfItem.Find("Item").gameObject.SetActive(true);
			DisplayHero(trnfItem.Find("Item/Charc"), int.Parse (frndVO.Heroes[2]), int.Parse (frndVO.Heroes[1]), int.Parse (frndVO.Heroes[4]), frndVO.Heroes[3], frndVO.Dv);
			
			if (frndVO.UseYn == "Y")
			{
				trnfItem.Find("Item").Find("Dim").gameObject.SetActive(true);
			}else
			{
				trnfItem.Find("Item").Find("Dim").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Stacks depths above the parent sprite's depth d: character d+1, level label d+2, frame d+19,
	/// stars d+20 to d+26, mark d+20, dim d+50. The atlas name uses the first three characters of
	/// the image name, e.g. "abc12" → "UICharacterabc", so the name needs at least three
	/// characters.
	/// </summary>
	public void	DisplayHero(Transform trnfCharc, int nLvl, int nEnch, int nMaxEnch, string sImgNm, string sMark)
	{
		int			nDepth	= trnfCharc.parent.GetComponent<UISprite>().depth;
		UISprite	sprt	= trnfCharc.GetComponent<UISprite>();
		
		sprt.atlas			=	Resources.Load ("UICharacter" + sImgNm.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		sprt.spriteName		= sImgNm;
		sprt.depth			= nDepth + 1;
		
		// 이미지를 넣어 준다.
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		
		UILabel	dispText	= trnfCharc.Find("Lv").GetComponent<UILabel>();
		dispText.text	= "Lv" + nLvl;
		dispText.depth		= nDepth + 2;

		for (int i = 0; i < 7; i++)
		{
			Transform trnf = trnfCharc.Find("S" + (i + 1));
			
			// With nMaxEnch 5 and nEnch 3, S1–S3 are full stars, S4–S5 empty stars, and S6–S7
			// hidden.
			if (i < nMaxEnch)
			{
				trnf.gameObject.SetActive(true);
				UISprite spr = trnf.GetComponent<UISprite>();
				spr.depth = nDepth + (20 + i);
				if (i < nEnch)
				{
					spr.spriteName	= "ico_star";
				}else
				{
					spr.spriteName	= "ico_star_bg";
				}
			}else
			{
				trnf.gameObject.SetActive(false);
			}
			
		}
		
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
		// The mark sprite uses the lowercased mark, e.g. "W" → "ico_hero_w".
		trnfCharc.parent.Find("Mark").GetComponent<UISprite>().spriteName = "ico_hero_" + sMark.ToLower();
		trnfCharc.parent.Find("Mark").GetComponent<UISprite>().depth = nDepth + 20;
		trnfCharc.parent.Find("Dim").GetComponent<UISprite>().depth = nDepth + 50;
	}
	
	public void AddFriend()
	{
		int idx = int.Parse (UIButton.current.transform.parent.name.Split (':')[1]);
		
		// m_bFrnd picks the list that the row index refers to; your own account number is refused
		// before any request.
		if ((m_bFrnd ? m_frndList : m_frndList2) [idx].AccountNo == CGameProxy.Instance.AccountNo)
		{
			Alert("You cannot add yourself in the friends list.");
			return;
		}
		CGameProxy.Instance.AddFriend( (m_bFrnd ? m_frndList : m_frndList2) [idx].AccountNo );
	}
	
	// 친구등록 응답 핸들러.
	private void AddFriendFinishHandler(int nRet, int nRel, string sIn, string sOut)
	{
		if (nRet == 1)
		{
			Alert("A friend has been added.");
			// On success, turning on TabButton3 moves the user to the friend list tab.
			m_trnfRoot.Find("PanelFriends/PanelBg/TabButton3").GetComponent<UIToggle>().value = true;
		}else if (nRet == -1)
		{
			Alert("Already in the friend list.");
		}else if (nRet == -2)
		{
			Alert("Your friend list is full.");
		}
	}

	private int m_nSelIdx		= -1;
	/// <summary>
	/// Takes the row index from the pressed object's name. It removes that cell from grid3 and
	/// keeps it in m_delFriendList, sends the delete request with that friend's AccountNo, and then
	/// removes the same index from m_frndList. The AccountNo is read before RemoveAt, which is why
	/// this order is needed.
	/// </summary>
	public void	DelFriend()
	{
		if (m_trnfDel != null)
			{
		m_nSelIdx		= int.Parse (m_trnfDel.name.Split (':')[1]);
				IReuseCellData		cellDel	=	m_grid3.GetCellData(m_nSelIdx);
				FriendCell.m_isRefresh = true;
		m_grid3.RemoveItem( cellDel );
				FriendCell.m_isRefresh = false;
		m_delFriendList.Add( cellDel );
		Debug.Log ("DelFriend : " + m_nSelIdx);
		CGameProxy.Instance.DelFriend( m_frndList[m_nSelIdx].AccountNo );
		m_frndList.RemoveAt(m_nSelIdx);
			}
	}
	
	//친구삭제 응답 핸들러
	private void DelFriendFinishHandler(int nRet, int nRel)
	{
		// The confirmation closes whatever the result; only a result of 1 shows a message.
		CloseConfirm();
		if (nRet == 1)
		{
			Alert("Removed from the friend list.");
		}
	}

	public void GoFriendVisit()
	{
		int idx = int.Parse (UIButton.current.transform.parent.name.Split (':')[1]);
		
		// m_bFrnd decides whether the row index refers to the friend list or to the search
		// results.
		if (m_bFrnd == true)
		{
			CGameProxy.Instance.VisitedUserId = m_frndList[idx].AccountNo.ToString ();
		}else
		{
			CGameProxy.Instance.VisitedUserId = m_frndList2[idx].AccountNo.ToString ();
		}

		m_nScene = 99;

		CGameProxy.Instance.PreviousSceneName = "friend";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	/// <summary>
	/// Builds the Panel1 grid, one FriendMobbloCellData per entry in GameFriendsList["data"], each
	/// holding its JSON entry and its visit and send delegates. The "Sprite" notice shows when the
	/// list count is zero.
	/// </summary>
	private void	DisplayGameFriendsList(string sIds)
	{
		string[] arrIds = null;
		if (sIds != string.Empty)
		{
			arrIds = sIds.Split ('`');
		}
		
		int nLstCnt = 0;
		if (CGameProxy.Instance.GameFriendsList != null)
		{
			nLstCnt = CGameProxy.Instance.GameFriendsList ["data"].Count;
		}
		
		int nTotCnt		= CGameProxy.Instance.GameFriendsList ["data"].Count;
				
		// The transforms are resolved again here rather than reusing the ones set in Awake.
		m_trnfRoot		= GameObject.Find("UI Root").transform;
		m_trnfFriends	= m_trnfRoot.Find ("PanelFriends");
		m_trnfGrid1		= m_trnfFriends.Find ("Panel1/PanelView/Grid");
		m_grid1			= m_trnfGrid1.GetComponent<UIReuseGrid>();
		
		int nItemCnt	= m_trnfGrid1.childCount;
		
		//친구 리스트 모블로 리스트에 추가하기
		// Init grid
		if( m_grid1.IsInit() == false )
		{
			m_grid1.InitData();
		}
		
		// Clear items.
		if( nItemCnt != 0 )
		{
			m_grid1.ClearItem();
		}

		for (int i = 0; i < nTotCnt; i++)
		{
			FriendMobbloCellData cdi	= new FriendMobbloCellData();
			cdi.Index					= i;
			cdi.jFriend					= CGameProxy.Instance.GameFriendsList ["data"][i];
			cdi.onClickVst				= new EventDelegate(this, "GoFriendVisitMobblo");
			cdi.onClickBtn				= new EventDelegate(this, "AddSPointHandler");
			m_grid1.AddItem(cdi);
		}
		
		// Update cell data
		m_grid1.UpdateAllCellData();

		if (nLstCnt == 0)
		{
			m_trnfRoot.Find ("PanelFriends/Panel1/Sprite").gameObject.SetActive(true);
		}else
		{
			m_trnfRoot.Find ("PanelFriends/Panel1/Sprite").gameObject.SetActive(false);
		}

		m_trnfRoot.Find ("PanelFriends/Panel1/Bg/SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString() + "/" + 500;
	}
	
	/// <summary>
	/// Builds the Panel2 invite grid from NoGameFriendsList["data"] in the same clear-and-refill
	/// way, then updates the milestone checks from nTot.
	/// </summary>
	private void	DisplayNoGameFriendsList(string sIds, int nTot)
	{
		// SPoint 보낸 리스트
		FriendAddMobbloCellData.sIds = sIds;
		
		int nLstCnt			= 0;
		if (CGameProxy.Instance.NoGameFriendsList != null)
		{
			nLstCnt			= CGameProxy.Instance.NoGameFriendsList ["data"].Count;
		}
		
		JsonData jNoGameFriendsList	= CGameProxy.Instance.NoGameFriendsList;
		Debug.Log (jNoGameFriendsList.ToString ());
    
		// Init grid
		if( m_grid2.IsInit() == false )
		{
			m_grid2.InitData();
		}
		
		// Clear items.
		if( m_trnfGrid2.childCount != 0 )
		{
			m_grid2.ClearItem();
		}

		for (int i = 0; i < nLstCnt; i++)
		{
			FriendAddMobbloCellData cdi	= new FriendAddMobbloCellData();
			cdi.Index					= i;
			cdi.jFriend					= jNoGameFriendsList ["data"][i];
			cdi.onClickInvite			= new EventDelegate(this, "AddSPointHandler");
			m_grid2.AddItem(cdi);
		}
		
		// Update cell data
		m_grid2.UpdateAllCellData();

		if (nLstCnt == 0)
		{
			m_trnfRoot.Find ("PanelFriends/Panel2/Sprite").gameObject.SetActive(true);
		}else
		{
			m_trnfRoot.Find ("PanelFriends/Panel2/Sprite").gameObject.SetActive(false);
		}
		
		m_trnfRoot.Find ("PanelFriends/Panel2/Bg/SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString() + "/" + 500;

		DisplayCheck(nTot);
	}
	/// <summary>
	/// Disables the clicked button at once so one row cannot send twice. The active panel decides
	/// the kind: Panel1 visible means dv 1 (social point), otherwise dv 2 (invite). The target id
	/// is appended to the static sent list with a backtick separator, e.g. "a`b" becomes "a`b`c".
	/// The result arrives in AddSPointFinishHandler.
	/// </summary>
	public void	AddSPointHandler()
	{
		int idx = int.Parse (UIButton.current.transform.parent.name.Split (':')[1]);
		UIButton.current.isEnabled	=	false;
		string sTo = string.Empty;
		
		// Propose 일때	: DV = 1
		// Invite 일때	: DV = 2
		int nDv = 1;
		if (m_trnfRoot.Find("PanelFriends/Panel1").gameObject.activeSelf == true)
		{
			// 보낼수 있는 양
			if (m_nAvbSPoint == 0)
			{
				Alert("No more Social Points to send today.");
				return;
			}
			
			sTo = CGameProxy.Instance.GameFriendsList ["data"][idx]["muid"].ToString ();
			FriendMobbloCellData.sIds = FriendMobbloCellData.sIds + "`" + sTo;
		}else
		{
			// 초대 보낼수 있는 양
			if (m_nAvbInv == 0)
			{
				Alert("No more invites to send today.");
				return;
			}
			sTo = CGameProxy.Instance.NoGameFriendsList ["data"][idx]["muid"].ToString ();
			nDv = 2;
			FriendAddMobbloCellData.sIds = FriendAddMobbloCellData.sIds + "`" + sTo;
		}
		

		CGameProxy.Instance.AddSPoint( sTo, nDv );
	}

	/// <summary>
	/// True after the friend list loads, false once the search tab opens or returns results.
	/// </summary>
	private bool	m_bFrnd = true;

	/// <summary>
	/// nRslt 0 means success. For dv 1, reaching 20 sends disables every send button in Panel1 and
	/// leaves 0 points ((20 − 20) × 5). For dv 2, the invite count and the milestone checks are
	/// refreshed from nTot. Negative codes show the matching message, and invite code −1 shows
	/// nothing.
	/// </summary>
	private void AddSPointFinishHandler(int nDv, int nRslt, int nCnt, string sIds, int nTot)
	{

		if (nDv == 1)
		{
			if (nRslt == 0)
			{
				Alert("The Social Point has been sent.");
				sSPointSndLst = null;
				sSPointSndLst = sIds;
				
				// 오늘전송하기
				if (nCnt == 20)
				{
					Transform trnfItemGrid = m_trnfRoot.Find("PanelFriends/Panel1/PanelView/Grid");
					int nItemCnt = trnfItemGrid.childCount;
					
					for (int i = 0; i < nItemCnt; i++)
					{
						Transform trnfItem = trnfItemGrid.GetChild(i);
						trnfItem.Find ("Button").GetComponent<UIButton>().isEnabled = false;
					}
				}
				
				m_nAvbSPoint = (20 - nCnt) * 5;

				m_trnfRoot.Find ("PanelFriends/Panel1/Bg/TodayCount").GetComponent<UILabel> ().text = string.Format ("My Daily Social Points : {0}", (20 - nCnt) * 5);
			}else
			{
				switch(nRslt)
				{
				case -1:
					Alert("The account doesn't exist.");

					break;
				case -2:
					Alert("No more Social Points to send today.");
					break;	
				}
			}
		}else
		{
			if (nRslt == 0)
			{
				Alert("The invitation has been sent.");
				sInvitSndLst = null;
				sInvitSndLst = sIds;
				m_nAvbInv = 20 - nCnt;
				m_trnfRoot.Find ("PanelFriends/Panel2/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("My Daily Invites : {0}", 20 - nCnt);

				DisplayCheck(nTot);
			}else
			{
				switch(nRslt)
				{
				case -1:
					break;
				case -2:
					Alert("No more invites to send today.");
					break;
					
				}
			}
		}
	}
	
	public void GoVisit()
	{
		Debug.Log ("GoVisitGoVisitGoVisitGoVisit");

		// Unlike the other visit handlers, this reads the part before ':' in the parent's name as
		// the index.
		int idx = int.Parse (UIButton.current.transform.parent.name.Split (':')[0]);
		
		// userId로 데이터를 가지고 온다.
		CGameProxy.Instance.VisitedUserId = CGameProxy.Instance.GameFriendsList ["data"][idx]["muid"].ToString ();
		m_nScene = 99;
		
		CGameProxy.Instance.PreviousSceneName = "friend";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	public void GoRandomVisit()
	{
		m_nScene = 99;
		// An empty VisitedUserId is passed to the visit scene in place of a chosen friend.
		CGameProxy.Instance.VisitedUserId = string.Empty;
		CGameProxy.Instance.PreviousSceneName = "friend";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	// 친구 5명 이벤트
	private void DisplayCheck(int nTot)
	{
		Transform trnfPanel2	= m_trnfRoot.Find("PanelFriends/Panel2");
		
		trnfPanel2.Find ("Chk1").gameObject.SetActive(false);
		trnfPanel2.Find ("Chk2").gameObject.SetActive(false);
		trnfPanel2.Find ("Chk3").gameObject.SetActive(false);
		trnfPanel2.Find ("Chk4").gameObject.SetActive(false);
		trnfPanel2.Find ("Chk5").gameObject.SetActive(false);
		
		if (nTot >= 1)
		{
			trnfPanel2.Find ("Chk1").gameObject.SetActive(true);
		}
		if (nTot >= 5)
		{
			trnfPanel2.Find ("Chk2").gameObject.SetActive(true);
		}
		if (nTot >= 10)
		{
			trnfPanel2.Find ("Chk3").gameObject.SetActive(true);
		}
		if (nTot >= 20)
		{
			trnfPanel2.Find ("Chk4").gameObject.SetActive(true);
		}
		if (nTot >= 40)
		{
			trnfPanel2.Find ("Chk5").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Caches images in temporaryCachePath under the URL's last path segment, e.g. a URL ending
	/// "/photos/p7.png" is stored as "p7.png". It tries the cached file first; if that fails it
	/// downloads, writes the bytes, and reloads from the file. A failed download leaves the texture
	/// unchanged.
	/// </summary>
	private IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		string[]	sArrImg		= sUrl.Split ('/');
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

		yield return bmp;
		
		if (bmp.error != null)
		{
			bmp = new WWW(sUrl);
			yield return bmp;
			if (bmp.error != null)
				yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1], bmp.bytes);
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
				
			yield return bmp;
		}
		
		uiTexure.mainTexture	= bmp.texture;
	}
	
	public void SendWing()
	{
	}
	
	//
	// 도움말
	//
	private int m_nMaxPg;
	private int m_nCurPg;
	private int m_nHelpDv;

	public void	OpenHelp()
	{
        Transform trnfHelpPanel = m_trnfRoot.Find("PanelHelp");
        // The help set comes from the button name after ':'; "Frnd" gives three pages. The left
        // arrow starts hidden because the help always opens on page 1.
        switch (UIButton.current.name.Split (':')[1])
        {
        case "Frnd"	:
            m_nMaxPg	= 3;
            m_nCurPg	= 1;
            m_nHelpDv	= 0;
            break;
        }
        if (m_nCurPg == m_nMaxPg)
        {
            trnfHelpPanel.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfHelpPanel.Find("Bg/ButtonRight").gameObject.SetActive(false);
        }else
        {
            trnfHelpPanel.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfHelpPanel.Find("Bg/ButtonRight").gameObject.SetActive(true);
        }
        
        ProcessHelp();
        
        m_nOldScene = m_nScene;
        // Saving the previous scene lets CloseHelp return to it; 90 makes Escape close the help.
        m_nScene = 90;
        trnfHelpPanel.gameObject.SetActive(true);
	}
	
	private void ProcessHelp()
	{
		Transform trnfHelpPanel		= m_trnfRoot.Find("PanelHelp");
		// The page label reads e.g. "2/3". The background is changed only on page 1, while the
		// text sprite changes on every page as "h_frnd_txt" + page.
		trnfHelpPanel.Find("Bg/Sprite/Label").GetComponent<UILabel>().text	= m_nCurPg + "/" + m_nMaxPg;
		
		
		// 일반도움말
		if (m_nHelpDv == 0)
		{
			switch (m_nCurPg)
			{
			case 1:	
				ChangeHelpBackgroundImage("UIHelpFrnd",	"h_frnd_bg1");
				break;
			}
			ChangeHelpForegroundText("UIHelpFrnd",	"h_frnd_txt" + m_nCurPg);
		}
	}

	private AssetBundle	m_bundleTuto;
	private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
	{
		Transform trnfHelpPanel					= m_trnfRoot.Find("PanelHelp");
		UISprite spriteBg						= trnfHelpPanel.Find("Bg/Scn").GetComponent<UISprite>();
		spriteBg.atlas							= m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		spriteBg.spriteName						= sSprtNm;
	}
	
	private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
	{
		Transform trnfHelpPanel					= m_trnfRoot.Find("PanelHelp");
		UISprite spriteBg						= trnfHelpPanel.Find("Bg/Scn/Des").GetComponent<UISprite>();
		spriteBg.atlas							= m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		spriteBg.spriteName						= sSprtNm;
	}
	
	public void GoHelpPrev()
	{
		// Moves back one page, stopping at 1, then sets the arrows; e.g. page 2 of 3 → page 1,
		// left hidden, right shown.
		m_nCurPg --;
		if (m_nCurPg < 1)
		{
			m_nCurPg = 1;
		}
		
		if (m_nCurPg == 1)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		}else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if (m_nCurPg < m_nMaxPg)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		}else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}
	
	public void	GoHelpNext()
	{
		// Moves forward one page, stopping at the last; e.g. page 2 of 3 → page 3, left shown,
		// right hidden.
		m_nCurPg ++;
		if (m_nCurPg > m_nMaxPg)
		{
			m_nCurPg = m_nMaxPg;
		}
		
		if (m_nCurPg == 1)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		}else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if (m_nCurPg < m_nMaxPg)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		}else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
        
        ProcessHelp();
	}
	
	public void	CloseHelp()
	{
        Transform trnfHelpPanel = m_trnfRoot.Find("PanelHelp");
        trnfHelpPanel.gameObject.SetActive(false);
        
        m_nScene = m_nOldScene;
	}

	//
	// CGameProxy Event Handler
	//
	private void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text		= CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text	= CGameProxy.Instance.WingSec;
		// "###,##0" groups thousands and keeps a single zero, e.g. 1234567 → "1,234,567" and 0 →
		// "0".
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text		= CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text	= CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}

	private void UpdateMessageHandler(string sCnts)
	{
        m_trnfRoot.Find ("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find ("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	private void	UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find ("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}

	public void GoHome()
	{
		// Unlike GoPost and the visit handlers, this does not set PreviousSceneName.
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}

	public void GoPost()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.PreviousSceneName = "friend";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}

	public void GoShopWing()
	{
		m_nScene = 99;

		// "friend" is passed so the shop can return to this screen.
		CGameProxy.Instance.GoShopWing("friend");
	}
	
	public void GoShopGold()
	{
		m_nScene = 99;

		CGameProxy.Instance.GoShopGold("friend");
	}
	
	public void GoShopDiamond()
	{
		m_nScene = 99;

		CGameProxy.Instance.GoShopDiamond("friend");
	}

	/// <summary>
	/// Reuses PanelAlert for plain messages and sets scene 99 so Escape is ignored while it shows;
	/// CloseAlert restores the saved scene.
	/// </summary>
	public void Alert(string sMsg)
	{
		Debug.Log ("Alert : " + sMsg);
		
		Transform trnfAlert = m_trnfRoot.Find ("PanelAlert");
		trnfAlert.gameObject.SetActive (true);
		
		UILabel	lbMsg	=	trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lbMsg.text		=	sMsg;
		
		m_nOldScene		= m_nScene;
		m_nScene = 99;
	}
	
	public void	CloseAlert()
	{
		Transform trnfAlert = m_trnfRoot.Find ("PanelAlert");
		trnfAlert.gameObject.SetActive (false);
		
		m_nScene		= m_nOldScene;
	}

	// 1.	친구관련
	bool m_bPress;
	float m_fTerm;
	Transform m_trnfDel;
}
