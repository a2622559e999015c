/*
 * Drives the achievement screen, whose two tabbed panels are filled from CGameProxy: the daily
 * list on Panel1 and the account list on Panel2. Awake caches scene transforms and item prefabs,
 * Start subscribes to the proxy's events and opens the daily tab, and OnDestroy unsubscribes. Each
 * list's finish handler instantiates one grid row per entry, and the reward handlers later redraw
 * those same rows in place. Row names carry the list index, which the button callbacks parse back
 * to find the entry to claim. m_nScene gates the Escape key and is set to 99 while an alert is
 * open or a scene load has started.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAchieveController : MonoBehaviour {

	private Transform m_trnfRoot;
	private Transform m_trnfTopUI;

	/// <summary>
	/// Prefab for account-list rows. Instances are created in GetAccountAchieveListFinishHandler.
	/// </summary>
	private Transform m_trnfItemPrf;

	/// <summary>
	/// Prefab for daily-list rows. Instances are created in GetAchieveDailyListFinishHandler.
	/// </summary>
	private Transform m_trnfDyItemPrf;

	private Transform m_trnfPanel1;
	private Transform m_trnfGrid1;
	private UIGrid m_uiGrid1;

	private Transform m_trnfPanel2;
	private Transform m_trnfGrid2;
	private UIGrid m_uiGrid2;

	/// <summary>
	/// Each list stays null until its finish handler stores it. While a list is null, opening its
	/// tab sends a request to the proxy.
	/// </summary>
	private List<CAchieveVO> m_achvList = null;
	private List<CAchieveDyVO> m_achvDyList = null;

	/// <summary>
	/// m_nScene is 0 while the screen is idle, and 0 is the only value PrevScene acts on.
	/// m_nOldScene keeps the value that Alert replaced, so CloseAlert can put it back.
	/// </summary>
	private int m_nOldScene;
	private int m_nScene;
	//---------------------------------------------------
	// Behavior function
	//---------------------------------------------------
	void Awake() {
		// All lookup paths here are fixed, so the scene hierarchy must contain these exact names.
		// Later calls on these transforms depend on them being found.
		m_trnfRoot = GameObject.Find("UI Root").transform;

		m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");

		m_trnfItemPrf = Resources.Load("AchieveItem", typeof(Transform)) as Transform;

		m_trnfDyItemPrf = Resources.Load("AchieveDyItem", typeof(Transform)) as Transform;

		m_trnfPanel1 = m_trnfRoot.Find("PanelAchieve/Panel1");
		m_trnfGrid1 = m_trnfPanel1.Find("PanelView/Grid");
		m_uiGrid1 = m_trnfGrid1.GetComponent<UIGrid>();

		m_trnfPanel2 = m_trnfRoot.Find("PanelAchieve/Panel2");
		m_trnfGrid2 = m_trnfPanel2.Find("PanelView/Grid");
		m_uiGrid2 = m_trnfGrid2.GetComponent<UIGrid>();
	}
	
	// Use this for initialization
	void Start () {
		CGameProxy.Instance.UpdateResource += new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
		CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
		CGameProxy.Instance.UpdatePostBox += new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);

		CGameProxy.Instance.GetAchieveDailyListFinish += new CGameProxy.GetAchieveDailyListFinishDelegate(GetAchieveDailyListFinishHandler);
		CGameProxy.Instance.GetAccountAchieveListFinish += new CGameProxy.GetAccountAchieveListFinishDelegate(GetAccountAchieveListFinishHandler);

		CGameProxy.Instance.ReceiveAchieveDailyRewardFinish += new CGameProxy.ReceiveAchieveDailyRewardFinishDelegate(ReceiveAchieveDailyRewardsFinishHandler);
		CGameProxy.Instance.ReceiveAccountAchieveRewardsFinish += new CGameProxy.ReceiveAccountAchieveRewardsFinishDelegate(ReceiveAccountAchieveRewardsFinishHandler);

		// Draws the resource bar and the post badge from the proxy's current values, then opens
		// the daily tab so its list is requested.
		UpdateResourceHandler();

		GetAccountAchieveDailyList();

		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}

	void OnDestroy (){
		// The proxy instance is checked first, so unsubscribing is skipped if it no longer exists
		// during teardown.
		if (CGameProxy.Instance != null) {
			CGameProxy.Instance.UpdatePostBox -= new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);

			CGameProxy.Instance.UpdateMessage -= new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
			CGameProxy.Instance.UpdateResource -= new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);

			CGameProxy.Instance.GetAchieveDailyListFinish -= new CGameProxy.GetAchieveDailyListFinishDelegate(GetAchieveDailyListFinishHandler);
			CGameProxy.Instance.GetAccountAchieveListFinish -= new CGameProxy.GetAccountAchieveListFinishDelegate(GetAccountAchieveListFinishHandler);

			CGameProxy.Instance.ReceiveAchieveDailyRewardFinish -= new CGameProxy.ReceiveAchieveDailyRewardFinishDelegate(ReceiveAchieveDailyRewardsFinishHandler);
			CGameProxy.Instance.ReceiveAccountAchieveRewardsFinish -= new CGameProxy.ReceiveAccountAchieveRewardsFinishDelegate(ReceiveAccountAchieveRewardsFinishHandler);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) PrevScene();
	}

	/// <summary>
	/// Switches to the daily tab. On the first call, while the list is still null, it hides the
	/// tab's badge and asks the proxy for the list; the reply arrives in
	/// GetAchieveDailyListFinishHandler. Later calls only swap the panels.
	/// </summary>
	public void GetAccountAchieveDailyList(){
		m_trnfPanel1.gameObject.SetActive(true);
		m_trnfPanel2.gameObject.SetActive(false);

		if (m_achvDyList != null) return;

		Transform trnf = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
		trnf.gameObject.SetActive(false);

		CGameProxy.Instance.GetAchieveDailyList();
	}

	/// <summary>
	/// Account-tab counterpart of GetAccountAchieveDailyList, answered by
	/// GetAccountAchieveListFinishHandler.
	/// </summary>
	public void GetAccountAchieveList(){
		m_trnfPanel1.gameObject.SetActive(false);
		m_trnfPanel2.gameObject.SetActive(true);

		if (m_achvList != null) return;

		Transform trnf = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
		trnf.gameObject.SetActive(false);

		CGameProxy.Instance.GetAccountAchieveList();
	}

	/// <summary>
	/// Builds the daily tab from the proxy's stored list rather than from an argument, adding one
	/// row per entry to grid 1. It then sets the daily badge to the count of "R" entries and the
	/// in-progress label to the count of entries whose status is not "E". nAchvCnt becomes the
	/// account tab's badge, so both badges are set before that tab is opened.
	/// </summary>
	void GetAchieveDailyListFinishHandler(int nAchvCnt){
		m_achvDyList = CGameProxy.Instance.AchievDailyList;

		int nCnt = 0;
		int nGetCnt = 0;
		for (int i=0; i<m_achvDyList.Count; i++){
			Transform trnfItem = Instantiate(m_trnfDyItemPrf, Vector3.zero, Quaternion.identity) as Transform;

			m_uiGrid1.AddChild(trnfItem);
			trnfItem.localScale = new Vector3(1f, 1f, 1f);
			
			// The index is zero-padded to two digits, so 3 becomes "AchieveItem:03".
			// ReceiveDailyRewardsHandler splits the name on ':' and parses it back to the list
			// index, so the name must keep this shape.
			trnfItem.name = "AchieveItem:" + i.ToString("0#");
			
			DisplayAchieveDyItem(trnfItem, m_achvDyList[i]);

			// For example, statuses R, any other value, and E give nCnt 2 and nGetCnt 1.
			if (m_achvDyList[i].Status != "E") {
				nCnt++;

				if (m_achvDyList[i].Status == "R") nGetCnt++;
			}
		}

		// Lays out all newly added children once, after the loop.
		m_uiGrid1.Reposition();

		Transform trnfT = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
		if (nGetCnt > 0) {
			trnfT.gameObject.SetActive(true);
			trnfT.Find("Label").GetComponent<UILabel>().text = nGetCnt.ToString();
		}
		else trnfT.gameObject.SetActive(false);

		trnfT = m_trnfPanel1.Find("Bg/Count");
		trnfT.GetComponent<UILabel>().text = string.Format("In progress : {0}", nCnt);

		trnfT = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
		if (nAchvCnt > 0) {
			trnfT.gameObject.SetActive(true);
			trnfT.Find("Label").GetComponent<UILabel>().text = nAchvCnt.ToString();
		}
		else trnfT.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same build for the account tab in grid 2. Here the list comes as an argument, and nAchvDyCnt
	/// drives the daily tab's badge.
	/// </summary>
	void GetAccountAchieveListFinishHandler (List<CAchieveVO> list, int nAchvDyCnt){
		m_achvList = list;

		int nCnt = 0;
		int nGetCnt = 0;
		for (int i=0; i<list.Count; i++){
			Transform trnfItem = Instantiate(m_trnfItemPrf, Vector3.zero, Quaternion.identity) as Transform;

			m_uiGrid2.AddChild(trnfItem);
			trnfItem.localScale = Vector3.one;
			
			trnfItem.name = "AchieveItem:" + i.ToString("0#");
			
			DisplayAchieveItem(trnfItem, list[i]);

			if (list[i].Status != "E") {
				nCnt++;
				if (list[i].Status == "R") nGetCnt++;
			}
		}

		m_uiGrid2.Reposition();

		Transform trnfT = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
		if (nGetCnt > 0) {
			trnfT.gameObject.SetActive(true);
			trnfT.Find("Label").GetComponent<UILabel>().text = nGetCnt.ToString();
		}
		else trnfT.gameObject.SetActive(false);

		trnfT = m_trnfPanel2.Find("Bg/Count");
		trnfT.GetComponent<UILabel>().text = string.Format("In progress : {0}", nCnt);

		trnfT = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
		if (nAchvDyCnt > 0) {
			trnfT.gameObject.SetActive(true);
			trnfT.Find("Label").GetComponent<UILabel>().text = nAchvDyCnt.ToString();
		}
		else trnfT.gameObject.SetActive(false);

		Debug.Log ("GetAccountAchieveListFinishHandler : " + nAchvDyCnt);
	}

	/// <summary>
	/// Fills one daily row; its level label always reads "Day". Status "E" shows the Finish mark
	/// and hides the reward, button and progress bar. Any other status shows the reward icon and
	/// count, and shows the claim button only when the status is "R".
	/// </summary>
	void DisplayAchieveDyItem(Transform trnfItem, CAchieveDyVO achvDyVO){
		Transform trnfT = trnfItem.Find("LevelBg/Level");
		trnfT.GetComponent<UILabel>().text = "Day";

		trnfT = trnfItem.Find("Title");
		trnfT.GetComponent<UILabel>().text = achvDyVO.Title;

		trnfT = trnfItem.Find("Cnts");
		trnfT.GetComponent<UILabel>().text = achvDyVO.Contents;

		trnfT = trnfItem.Find("Progress Bar");
		UISlider uiSlider = trnfT.GetComponent<UISlider>();
		// The 1.0f forces float division, so 3 of 10 gives 0.3 where integer division would give
		// 0.
		uiSlider.value = achvDyVO.CurrentCount * 1.0f / achvDyVO.AchieveCount;

		trnfT = trnfItem.Find("Progress Bar/Label");
		UILabel uiLabel = trnfT.GetComponent<UILabel>();
		uiLabel.text = achvDyVO.CurrentCount + "/" + achvDyVO.AchieveCount;

		trnfT = trnfItem.Find("Progress Bar/Foreground");
		// The bar's fill is hidden while the current count is 0.
		if (achvDyVO.CurrentCount == 0) trnfT.gameObject.SetActive(false);
		else trnfT.gameObject.SetActive(true);

		trnfT = trnfItem.Find("Button");
		UIButton uiButton = trnfT.GetComponent<UIButton>();
		// Every row gets the same ReceiveDailyRewardsHandler, which tells rows apart by the
		// clicked button's parent name.
		EventDelegate.Add(uiButton.onClick, new EventDelegate.Callback(ReceiveDailyRewardsHandler));

		if (achvDyVO.Status == "E") {
			trnfT = trnfItem.Find("Finish");
			trnfT.gameObject.SetActive(true);

			trnfT = trnfItem.Find("Item");
			trnfT.gameObject.SetActive(false);
			
			trnfT = trnfItem.Find("ItemCnt");
			trnfT.gameObject.SetActive(false);

			trnfT = trnfItem.Find("Button");
			trnfT.gameObject.SetActive(false);

			trnfT = trnfItem.Find("Progress Bar");
			trnfT.gameObject.SetActive(false);
		}
		else {
			trnfT = trnfItem.Find("Finish");
			trnfT.gameObject.SetActive(false);
			
			trnfT = trnfItem.Find("Item");
			trnfT.gameObject.SetActive(true);

			trnfT = trnfItem.Find("ItemCnt");
			trnfT.gameObject.SetActive(true);

			UISprite uiSprite = trnfItem.Find("Item").GetComponent<UISprite>();
			
			// Item codes outside these cases leave the sprite name as it already was.
			switch(achvDyVO.ItemCode){
			case 0:
				// Gold
				uiSprite.spriteName = "big_money";
				break;
			case 10000:
				uiSprite.spriteName = "magic";
				break;
			case 20001:
				// Diamond
				uiSprite.spriteName = "diamond_3";
				break;
			case 20002:
				// M Wing
				uiSprite.spriteName = "mini_wing";
				break;
			case 30001:
				// Badge
				uiSprite.spriteName = "ico_s_pt";
				break;
			default:
				break;
			}

			// trnfT still points at ItemCnt from above, so this is the count label. This step
			// depends on that order; for example, 1500 shows as "x1,500".
			UILabel uiLabel2 = trnfT.GetComponent<UILabel>();
			uiLabel2.text = "x" + achvDyVO.ItemCount.ToString("#,###");

			trnfT = trnfItem.Find("Progress Bar");
			trnfT.gameObject.SetActive(true);

			if (achvDyVO.Status == "R") {
				trnfT = trnfItem.Find("Button");
				trnfT.gameObject.SetActive(true);
			}
			else {
				trnfT = trnfItem.Find("Button");
				trnfT.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same layout as DisplayAchieveDyItem, except the level label shows CurrentLevel and the
	/// button calls ReceiveRewardsHandler.
	/// </summary>
	void DisplayAchieveItem(Transform trnfItem, CAchieveVO achvVO){
		Transform trnfT = trnfItem.Find("LevelBg/Level");
		UILabel uiLabel = trnfT.GetComponent<UILabel>();
		uiLabel.text = achvVO.CurrentLevel.ToString();

		trnfT = trnfItem.Find("Title");
		trnfT.GetComponent<UILabel>().text = achvVO.Title;
		
		trnfT = trnfItem.Find("Cnts");
		trnfT.GetComponent<UILabel>().text = achvVO.Contents;

		trnfT = trnfItem.Find("Progress Bar");
		UISlider uiSlider = trnfT.GetComponent<UISlider>();
		uiSlider.value = achvVO.CurrentCount * 1.0f / achvVO.AchieveCount;

		trnfT = trnfItem.Find("Progress Bar/Label");
		uiLabel = trnfT.GetComponent<UILabel>();
		uiLabel.text = achvVO.CurrentCount + "/" + achvVO.AchieveCount;

		trnfT = trnfItem.Find("Progress Bar/Foreground");
		if (achvVO.CurrentCount == 0) trnfT.gameObject.SetActive(false);
		else trnfT.gameObject.SetActive(true);

		trnfT = trnfItem.Find("Button");
		UIButton uiButton = trnfT.GetComponent<UIButton>();
		EventDelegate.Add(uiButton.onClick, new EventDelegate.Callback(ReceiveRewardsHandler));

		if (achvVO.Status == "E") {
			trnfT = trnfItem.Find("Finish");
			trnfT.gameObject.SetActive(true);
			
			trnfT = trnfItem.Find("Item");
			trnfT.gameObject.SetActive(false);
			
			trnfT = trnfItem.Find("ItemCnt");
			trnfT.gameObject.SetActive(false);

			trnfT = trnfItem.Find("Button");
			trnfT.gameObject.SetActive(false);

			trnfT = trnfItem.Find("Progress Bar");
			trnfT.gameObject.SetActive(false);
		}
		else {
			trnfT = trnfItem.Find("Finish");
			trnfT.gameObject.SetActive(false);

			trnfT = trnfItem.Find("Item");
			trnfT.gameObject.SetActive(true);

			trnfT = trnfItem.Find("ItemCnt");
			trnfT.gameObject.SetActive(true);

			UISprite uiSprite = trnfItem.Find("Item").GetComponent<UISprite>();
			
			switch(achvVO.ItemCode){
			case 0:
				// Gold
				uiSprite.spriteName = "big_money";
				break;
			case 10000:
				uiSprite.spriteName = "magic";
				break;
			case 20001:
				// Diamond
				uiSprite.spriteName = "diamond_3";
				break;
			case 20002:
				// M Wing
				uiSprite.spriteName = "mini_wing";
				break;
			case 30001:
				// Badge
				uiSprite.spriteName = "ico_s_pt";
				break;
			default:
				break;
			}

			UILabel uiLabel2 = trnfT.GetComponent<UILabel>();
			uiLabel2.text = "x" + achvVO.ItemCount.ToString("#,###");
			
			trnfT = trnfItem.Find("Progress Bar");
			trnfT.gameObject.SetActive(true);

			if (achvVO.Status == "R") {
				trnfT = trnfItem.Find("Button");
				trnfT.gameObject.SetActive(true);
			}
			else {
				trnfT = trnfItem.Find("Button");
				trnfT.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The clicked button's parent is the row named "AchieveItem:NN", and NN indexes m_achvDyList.
	/// Row names must therefore follow the current list's order.
	/// </summary>
	void ReceiveDailyRewardsHandler (){
		string[] sSpl = UIButton.current.transform.parent.name.Split (':');
		int nKey = int.Parse (sSpl[1]);

		Debug.Log ("ReceiveDailyRewardsHandler" + m_achvDyList[nKey].Title);

		CGameProxy.Instance.ReceiveAchieveDailyReward(m_achvDyList[nKey].AchieveNo);
	}

	/// <summary>
	/// Same index lookup, made against the account list.
	/// </summary>
	void ReceiveRewardsHandler (){
		string[] sSpl = UIButton.current.transform.parent.name.Split (':');
		int nKey = int.Parse (sSpl[1]);

		CGameProxy.Instance.ReceiveAchieveRewards(m_achvList[nKey].AchieveNo);
	}

	/// <summary>
	/// Results 1 and -1 both show a message and redraw the daily rows from the proxy's list.
	/// Results -4, -5 and any other value only show a message.
	/// </summary>
	void ReceiveAchieveDailyRewardsFinishHandler(int nResult){
		Debug.Log ("ReceiveAchieveDailyRewardsFinishHandler : " + nResult);

		switch(nResult){
		case 1 :
			Alert("Quest Reward received.");
			updateAchvDyList();
			break;
		case -1 :
			Alert ("Expired. Unable to receive.");
			updateAchvDyList();
			break;
		case -4 :
			Alert ("Social Points are full.");
			break;
		case -5 :
			Alert ("Crystals are full.");
			break;
		default :
			Alert ("Failed to receive the rewards.");
			break;
		}
	}

	/// <summary>
	/// Redraws the existing rows of grid 1 by child index instead of instantiating new ones. It
	/// relies on the grid already holding at least as many children as the list has entries, and it
	/// leaves the account tab's badge unchanged.
	/// </summary>
	void updateAchvDyList (){
		m_achvDyList = CGameProxy.Instance.AchievDailyList;
		
		int nCnt = 0;
		int nGetCnt = 0;
		for (int i=0; i<m_achvDyList.Count; i++){
			Transform trnfItem = m_trnfGrid1.GetChild(i);
			
			trnfItem.name = "AchieveItem:" + i.ToString("0#");
			
			DisplayAchieveDyItem(trnfItem, m_achvDyList[i]);
			
			if (m_achvDyList[i].Status != "E") {
				nCnt++;
				
				if (m_achvDyList[i].Status == "R") nGetCnt++;
			}
		}

		Transform trnfT = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
		if (nGetCnt > 0) {
			trnfT.gameObject.SetActive(true);
			trnfT.Find("Label").GetComponent<UILabel>().text = nGetCnt.ToString();
		}
		else trnfT.gameObject.SetActive(false);

		m_uiGrid1.Reposition();

		trnfT = m_trnfPanel1.Find("Bg/Count");
		trnfT.GetComponent<UILabel>().text = string.Format("In progress : {0}", nCnt);
	}

	/// <summary>
	/// Takes the server's new account list and redraws grid 2's existing rows by child index, as
	/// updateAchvDyList does. The daily tab's badge is not touched here.
	/// </summary>
	void ReceiveAccountAchieveRewardsFinishHandler(List<CAchieveVO> list) {
		m_achvList.Clear();
		m_achvList = list;

		Alert("Quest Reward received.");
		
		int nCnt = 0;
		int nGetCnt = 0;

		UIGrid uiGrid = m_trnfGrid2.GetComponent<UIGrid>();

		for (int i=0; i<list.Count; i++){
			Transform trnfItem = m_trnfGrid2.GetChild(i);
			
			trnfItem.name = "AchieveItem:" + i.ToString("0#");
			
			DisplayAchieveItem(trnfItem, list[i]);
			
			if (list[i].Status != "E") {
				nCnt++;
				if (list[i].Status == "R") nGetCnt++;
			}
		}

		uiGrid.Reposition();
		
		Transform trnfT = m_trnfPanel2.Find("Bg/Count");
		trnfT.GetComponent<UILabel>().text = string.Format("In progress : {0}", nCnt);
		
		trnfT = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
		if (nGetCnt > 0) {
			trnfT.gameObject.SetActive(true);
			trnfT.Find("Label").GetComponent<UILabel>().text = nGetCnt.ToString();
		}
		else trnfT.gameObject.SetActive(false);
	}
	
	public void PrevScene(){
		// Only state 0 leads anywhere. Other values, such as 99 during an alert or after a load
		// has started, make Escape do nothing.
		switch(m_nScene){
		case 0 :
			GoBack();
			break;
		}
	}
	
	public void GoBack(){
		// Set to 99 before loading, so a further Escape press cannot start another load.
		m_nScene = 99;
		
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}
	
	/// <summary>
	/// Redraws the top bar: the wing count as current/max plus the WingSec text, and gold and
	/// diamonds formatted with "###,##0", so 0 shows "0" and 1234567 shows "1,234,567".
	/// </summary>
	void UpdateResourceHandler (){
		Transform trnfT;
		
		// -> wing
		trnfT = m_trnfTopUI.Find("Wing/Label");
		trnfT.GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		
		trnfT = m_trnfTopUI.Find("Wing/Label2");
		trnfT.GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		
		// Gold
		trnfT = m_trnfTopUI.Find("Gold/Label");
		trnfT.GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		
		// Diamond
		trnfT = m_trnfTopUI.Find("Diamond/Label");
		trnfT.GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}
	
	void UpdateMessageHandler (string sCnts){
		// The text is set before the panel is activated, so the message appears already filled.
		Transform trnf = m_trnfRoot.Find("PanelMessage/Message/Label");
		trnf.GetComponent<UILabel>().text = sCnts;
		trnf = m_trnfRoot.Find("PanelMessage/Message");
		trnf.gameObject.SetActive(true);
	}
	
	void UpdatePostBoxHandler(bool bNew){
		Transform trnf = m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New");
		trnf.gameObject.SetActive(bNew);
	}
	
	public void GoPost(){
		m_nScene = 99;
		
		// Stores "achieve" in PreviousSceneName, the value GoBack loads, before switching to the
		// post scene.
		CGameProxy.Instance.PreviousSceneName = "achieve";
		
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoHome(){
		m_nScene = 99;
		
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	public void GoShopWing(){
		m_nScene = 99;
		
		// Each shop jump passes "achieve" to the proxy, the same name GoPost records as the
		// previous scene.
		CGameProxy.Instance.GoShopWing("achieve");
	}
	
	public void GoShopGold(){
		m_nScene = 99;
		
		CGameProxy.Instance.GoShopGold("achieve");
	}
	
	public void GoShopDiamond(){
		m_nScene = 99;
		
		CGameProxy.Instance.GoShopDiamond("achieve");
	}
	
	public void Alert(string sMsg){
		Debug.Log ("Alert : " + sMsg);
		Transform cTran = m_trnfRoot.Find("PanelAlert");
		cTran.gameObject.SetActive(true);
		
		UILabel cLabel = cTran.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		cLabel.text = sMsg;
		
		// Saves the current state and sets 99 so Escape is ignored while the alert is shown.
		// CloseAlert restores the saved state.
		m_nOldScene = m_nScene;
		m_nScene = 99;
	}
	
	public void CloseAlert(){
		Transform cTran = m_trnfRoot.Find("PanelAlert");
		cTran.gameObject.SetActive(false);
		
		m_nScene = m_nOldScene;
	}
}
