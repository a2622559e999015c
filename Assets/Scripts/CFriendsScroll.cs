/*
 * Drives one tab of a vertically scrolling friends list: Start picks the tab from the parent
 * panel's name and asks CGameProxy for that tab's friend list. When the proxy raises Finish for
 * this tab, the script requests today's send count, and that one-shot reply picks the game or
 * non-game friend list, sets the item total and starts the base scroll. ListItemControl then fills
 * each reused grid item from the JSON data. A button is disabled when its friend's muid is already
 * in the backtick-separated send list or that list holds 20 entries.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using LitJson;
using System;
using System.Net;

public class CFriendsScroll : CScrollVertiCalMovement {

	private GameObject FriendsController;

	private Vector3 			PanelInitPosition;
	private Vector2             ClippingInitOffset;

	// Grid
	private int 				nColsCnt;
	private int 				nRowsCnt;

	// UI
	public  EventDelegate		sEventClickMethod;
	public  EventDelegate		sEventClickMethod2;

	// Data
	private int					nViewTotDataCnt;

	/// <summary>
	/// Set in Start to 1 for "Panel1" or 2 for "Panel2"; stays 0 under any other parent.
	/// </summary>
	private int					nTabNo;

	/// <summary>
	/// True when the last split send list had exactly 20 entries; disables every item's button.
	/// </summary>
	private bool				bMaxSnd;
	private string[]			sArrIds;
	private string              sIds;

	private JsonData            FriendsList;


	// Use this for initialization
	void Awake () {

		FriendsController = GameObject.Find ("FriendsController");

		PanelInitPosition = this.GetComponent<Transform>().localPosition;
		ClippingInitOffset = this.GetComponent<UIPanel>().clipOffset;

		CGameProxy.Instance.Finish += FinishHandler;
	}

	void OnDestroy(){
		
		if(CGameProxy.Instance != null){
			CGameProxy.Instance.Finish -= FinishHandler;
		}
	}

	private void FinishHandler (int nDv)
	{
		// Until Start sets nTabNo it is 0, so every Finish passes this check.
		if (nTabNo > 0 && nDv != nTabNo) {
			return;
		}

		this.GetSPointTodayCount (nDv);
	}

	private void GetSPointTodayCount(int nDv)
	{
		// Subscribed only for one reply; SPointFinishHandler removes itself, so each Finish causes
		// one handler run.
		CGameProxy.Instance.SPointFinish += SPointFinishHandler;

		CGameProxy.Instance.GetSPointTodayCount (nDv);
	}

	private void SPointFinishHandler (int nDv, int nCnt, string sIds, int nTot){

		CGameProxy.Instance.SPointFinish -= SPointFinishHandler;

		if (nDv == 1) {
			this.FriendsList = CGameProxy.Instance.GameFriendsList;
			DisplayFriendList (sIds);
		}
		else {
			this.FriendsList = CGameProxy.Instance.NoGameFriendsList;
			DisplayFriendList (sIds);
		}

		if (this.FriendsList != null)
		{
			this.nViewTotDataCnt = FriendsList["data"].Count;
		}

		// TotDataCnt is assigned before base.Start() runs, and the grid sizes are read after it.
		this.TotDataCnt = this.nViewTotDataCnt;
		
		base.Start();

		this.nColsCnt = this.uiGrid.maxPerLine;
		// Visible rows are rounded up, e.g. a clip height of 500 with cells 120 high gives
		// Ceil(4.17) = 5.
		this.nRowsCnt = (int)Mathf.Ceil (this.GetComponent<UIPanel> ().baseClipRegion.w / this.uiGrid.cellHeight);
	}

	// Use this for initialization
	void Start () {

		if (this.transform.parent.name == "Panel1") {
			this.nTabNo = 1;
			CGameProxy.Instance.GetGameFriendsList ();
		}
		else if (this.transform.parent.name == "Panel2") {
			this.nTabNo = 2;
			CGameProxy.Instance.GetNoGameFriendsList ();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public override void ListItemControl(int nGridItemIdx, int nDataSelIdx){

		if (this.nViewTotDataCnt <= 0) {
			return;
		}

		bool bImg = false;
		bool bTexture = false;

		Transform item = this.trnGrid.GetChild (nGridItemIdx).transform;

		item.gameObject.SetActive (true);

		// Grid items past the end of the data are hidden and renamed rather than filled.
		if (this.nViewTotDataCnt <= nDataSelIdx) {
			item.gameObject.SetActive (false);
			item.name = "Item";

			item.Find("Nicknm").GetComponent<UILabel>().text = "Free";
			return;
		}
		// While the limit is not reached, the send list is read again from CFriendsController for
		// each item, so newly sent ids disable their buttons.
		if (bMaxSnd == false) {
			if(nTabNo == 1){
				sIds = FriendsController.GetComponent<CFriendsController>().GetSPointSndLst;
			} else if(nTabNo == 2){
				sIds = FriendsController.GetComponent<CFriendsController>().GetInvitSndLst;
			}
			
			DisplayFriendList(sIds);
		}
		
		// D3 pads the index, so index 7 gives "007:FriendItem".
		item.name = nDataSelIdx.ToString("D3") + ":FriendItem";

		string sImg = FriendsList["data"][nDataSelIdx]["profile_image"].ToString();
		
		// An empty image path shows the "Img" placeholder; any other path shows "Texture" and
		// loads it.
		if(sImg == string.Empty || sImg == null ){
			bImg = true;
		} else {
			bTexture = true;
		}

		item.Find("Nicknm").GetComponent<UILabel>().text = FriendsList["data"][nDataSelIdx]["nickname"].ToString();
		item.Find("Img").gameObject.SetActive(bImg);

		item.Find("Texture").gameObject.SetActive(bTexture);

		if(bTexture == true){
			StartCoroutine(LoadImage(item.Find("Texture").GetComponent<UITexture>(), sImg));
		}
		
		UIButton uiButton = item.Find ("Button").GetComponent<UIButton> ();
		uiButton.isEnabled = true;
		
		EventDelegate.Set(item.Find ("Button").GetComponent<UIButton> ().onClick, sEventClickMethod);
		
		if (item.Find ("ButtonVst") != null) {
			EventDelegate.Set(item.Find ("ButtonVst").GetComponent<UIButton> ().onClick, sEventClickMethod2);
		}
		
		if (bMaxSnd == true) {
			item.Find ("Button").GetComponent<UIButton> ().isEnabled = false;
		}else if (this.sArrIds.Contains (FriendsList["data"][nDataSelIdx]["muid"].ToString()) == true) {
			item.Find ("Button").GetComponent<UIButton> ().isEnabled = false;
		}
	}

	public void DisplayFriendList(string sIds)
	{
		if (sIds == null || sIds == null) {
			return;
		}

		this.sArrIds = null;
		this.bMaxSnd = false;
		
		// Ids are separated by backticks, e.g. "a`b`c" gives three entries; an empty string gives
		// one empty entry.
		this.sArrIds = sIds.Split('`');
		
		if(nTabNo == 1){
			if (this.sArrIds.Length == 20) {
				this.bMaxSnd = true;
			}
		
		} else if(nTabNo == 2){
			
			if (this.sArrIds.Length == 20) {
				this.bMaxSnd = true;
			}
		
		}
	}

	private IEnumerator LoadImage(UITexture uiTexure, string sUrl) {

		// The last URL segment names the cache file under temporaryCachePath.
		string[] sArrImg = sUrl.Split('/');
			WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
			yield return bmp;

			// On a cache miss the image is fetched from the URL and written to the cache; a failed
			// download leaves the texture unchanged.
			if(bmp.error != null){
				bmp = new WWW(sUrl);
				yield return bmp;
				if(bmp.error != null)
					yield break;
				System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1], bmp.bytes);
			}

			uiTexure.mainTexture = bmp.texture;
		}
}
