/*
 * Runs the shop scene. On start it loads sounds and a summon effect from asset bundles, subscribes
 * to the game proxy's resource, message and purchase events, and selects the tab stored in the
 * proxy's shop index. Selecting a tab rebuilds the grid from the proxy's goods list, filtered by
 * division number, and wires each item's button to a buy method; that method reads the goods
 * number back from the item's name, checks funds and asks the proxy to buy, and the matching event
 * handler then plays a sound and shows an alert. m_bEnabled blocks overlapping purchases, and
 * m_nScene blocks the Escape key while an alert, summon or scene load is active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolnoNex;

public class CShopController : MonoBehaviour {

	/// <summary>
	/// Scene objects looked up once in Awake, plus the prefabs for the summon effect and for a shop
	/// item row.
	/// </summary>
	private Transform m_trnfRslt, m_trnfRoot, m_trnfTopUI, m_trnfGrid, m_trnfSmmnPrf, m_trnfGdsPrf;
	/// <summary>
	/// 0 lets Escape leave the scene; 99 is set while an alert, summon result or scene load is in
	/// progress, so ProcessBack ignores Escape.
	/// </summary>
	private int m_nScene = 0;
	private AudioClip m_auSmmnStart, m_auSmmnResult, m_auBuy;

	/// <summary>
	/// Title label and name of the most recently built Social Point item; CloseSummonResult writes
	/// the name back into that label.
	/// </summary>
	private UILabel m_uiLabel = null;
	private string m_sGdsNm = null;

	/// <summary>
	/// Busy flag: each buy method clears it before requesting a purchase, and completion handlers,
	/// BuyFailedResult, a failed BuyItemResult and CloseAlert set it again, so one request runs at
	/// a time.
	/// </summary>
	private bool m_bEnabled = true;
	private bool m_bFirst = true;
	
	void Awake(){
		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");
		m_trnfRslt = m_trnfRoot.Find("PanelSelectResult");
		m_trnfGrid = m_trnfRoot.Find("PanelView/Grid");
		m_trnfGdsPrf = Resources.Load("ShopItem", typeof(Transform)) as Transform;
	}

	// Use this for initialization
	void Start () {
		// All shop sounds go through this AudioSource via PlaySound, so disabling it silences the
		// shop when the sound setting is "N".
		if (CGameProxy.Instance.SOUND == "N") this.audio.enabled = false;
		
		AssetBundle asbd;
		asbd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auSmmnStart = asbd.Load("001_main_progress_001", typeof(AudioClip)) as AudioClip;
		m_auSmmnResult = asbd.Load("001_main_summon_001", typeof(AudioClip)) as AudioClip;
		m_auBuy = asbd.Load("001_main_buy_001", typeof(AudioClip)) as AudioClip;

		asbd = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfSmmnPrf = asbd.Load("enchant_FX", typeof(Transform)) as Transform;
		
		// Every subscription here has a matching removal in OnDestroy; adding a new event means
		// adding both.
		CGameProxy.Instance.UpdateResource += UpdateResource;
		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
		CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;
		CGameProxy.Instance.UpdGuideFinish += UpdGuideFinishHandler;
		
		CGameProxy.Instance.BuyWingFinish += BuyWingHandler;
		CGameProxy.Instance.SummonHeroFinish += SummonHeroHandler;
		CGameProxy.Instance.BuyMagicFinish += BuyMagicFinishHandler;
		CGameProxy.Instance.BuyGoldFinish += BuyGoldHandler;
		CGameProxy.Instance.BuyExtendFinish += BuyExtendHandler;
		CGameProxy.Instance.BuyDiamondFinish += BuyDiamondFinishHandler;
	
		// Fills the top bar and selects the saved tab before the tutorial check, so the guide
		// opens over a populated shop.
		UpdateResource();
		DisplayShop();
		UILabel uiLabel = m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		// Summon points are always shown against a fixed 500, here and wherever the label is
		// refreshed.
		uiLabel.text = CGameProxy.Instance.SummonPoint + "/" + 500;
		
		// Guide slot 1 belongs to the shop; "N" means its tutorial has not finished, and tutorial
		// step 4 reports it done through UpdGuide(1).
		if (CGameProxy.Instance.Guides[1] == "N")
			OpenGuide();
		
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}

	void OnDestroy(){
		// Removal is skipped when the proxy instance no longer exists.
		if (CGameProxy.Instance != null){
			
			CGameProxy.Instance.BuyDiamondFinish -= BuyDiamondFinishHandler;
			CGameProxy.Instance.BuyExtendFinish -= BuyExtendHandler;
			CGameProxy.Instance.BuyGoldFinish -= BuyGoldHandler;
			CGameProxy.Instance.BuyMagicFinish -= BuyMagicFinishHandler;
			CGameProxy.Instance.SummonHeroFinish -= SummonHeroHandler;
			CGameProxy.Instance.BuyWingFinish -= BuyWingHandler;
			
			CGameProxy.Instance.UpdGuideFinish -= UpdGuideFinishHandler;
			CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource -= UpdateResource;
		}
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ProcessBack();
		}
	}
	
	public void PlaySound(int nSnd){
		// 1 is the summon start sound, 2 a summon result and 3 a completed purchase; any other
		// number plays nothing.
		switch(nSnd){
		case 1: audio.PlayOneShot(m_auSmmnStart); break;
		case 2: audio.PlayOneShot(m_auSmmnResult); break;
		case 3: audio.PlayOneShot(m_auBuy); break;
		}
	}

	public void SelectTabHandler(){
		// Only the toggle being switched on acts, so the toggle switched off in the same change
		// does not rebuild the grid.
		if (UIToggle.current.value){
			// The tab number is the last character of the toggle's name, e.g. "Tab9" gives 9, so
			// tab names must end in a single digit.
			int nSelDv = int.Parse(UIToggle.current.name.Substring(UIToggle.current.name.Length-1));
			CGameProxy.Instance.ShopIndex = nSelDv;
			
			// Tab 9 holds the real-money diamond items, whose prices must come from the store
			// before the list is drawn.
			if (nSelDv == 9){
				GetInAppPurchaseData();
			} else{
				DisplayShopList(nSelDv);
			}
		}
	}

	public void DisplayShop(){
		Debug.Log("DisplayShop : " + CGameProxy.Instance.ShopIndex);
		// Tabs are named "Tab" plus the shop index; turning a toggle's value on is how the shop
		// changes tab.
		m_trnfRoot.Find("PanelWindow/Tab" + CGameProxy.Instance.ShopIndex).GetComponent<UIToggle>().value = true;
	}

	void GetInAppPurchaseData(){
		string sPriceInfo = string.Empty;
		
		if (StoreKit.isEnable)
		{
			// Without store price info the diamond list is still drawn, but no purchase callbacks
			// are registered.
			if(StoreKit.m_priceInfo == null || StoreKit.m_priceInfo == string.Empty)
			{
				DisplayShopList(9);	
				return;			
			}
			
			StoreKit storeKit = StoreKit.GetInstance();
			// These callbacks report the outcome of a store purchase; only success continues to
			// server verification.
			storeKit.handlerBuyFailed         = BuyFailedResult;
			storeKit.handlerBuyFinished       = BuyFinishedResult;
			
			sPriceInfo =  StoreKit.m_priceInfo;
		}
		else
		{
			//Test for Unity Player
			sPriceInfo = "com.mobblo.allstars.cash.30:30 Dia (Flyff Allstars):₩3,000:₩3,000";
			sPriceInfo += "|com.mobblo.allstars.cash.55:55 Dia (Flyff Allstars):₩5,000:₩5,000";
			sPriceInfo += "|com.mobblo.allstars.cash.115:115 Dia (Flyff Allstars):₩10,000:₩10,000";
			sPriceInfo += "|com.mobblo.allstars.cash.240:240 Dia (Flyff Allstars):₩20,000:₩20,000";
			sPriceInfo += "|com.mobblo.allstars.cash.650:650 Dia (Flyff Allstars):₩50,000:₩50,000";
		}
			
		// Price info is a '|'-separated list with ':'-separated fields; the fourth field (index 3)
		// is the display price.
		string[] outArr = sPriceInfo.Split ('|');		
		int nPriceCnt=0;
		// Price entries are matched to division 9 goods by position: the n-th diamond item in
		// GoodsList takes the n-th entry, so both must be in the same order.
		for(int nList=0; nList<CGameProxy.Instance.GoodsList.Count; nList++)
		{
			CGoodsVO vo = CGameProxy.Instance.GoodsList[nList] as CGoodsVO;
			if(vo.DivNo != 9 ) continue;
			
			string[] subArr = outArr[nPriceCnt].Split(':');
			vo.PriceString = subArr[3];
			nPriceCnt++;
		}		

		DisplayShopList(9);
	}

	void BuyFailedResult(string productIdentifier, SKError error)
	{
		switch (error) 
		{
		case SKError.ClientInvalid:
			break;
		case SKError.PaymentCancelled:
			break;
		case SKError.PaymentInvalid:
			break;
		case SKError.PaymentNotAllowed:
			break;
		case SKError.Unknown:
			break;
		}

		Debug.Log("Buy Fail : " + error);		
		// A failed or cancelled purchase only logs the error and unlocks the shop; the switch does
		// not treat any error type differently.
		m_bEnabled = true;
	}
	
	void BuyFinishedResult(string productIdentifier)
	{
		Debug.Log(string.Format("handlerBuyFinished\nindentifier={0}", productIdentifier));
		
		StoreKit storeKit = StoreKit.GetInstance();
		string receiptBase64 = storeKit.GetFirstProductReceipt(productIdentifier);
		
		
		// The receipt string holds the purchase data and its signature separated by eight slashes;
		// index 0 is the data and index 1 the signature.
		String[] values = receiptBase64.Split(new string[] { "////////" }, StringSplitOptions.None);
		
		Game game = CGameProxy.Instance.Mobblo;
		// Names this object and BuyItemResult as the target for the verification result, so the
		// game object name must stay stable while a purchase is pending.
		game.Params("obj",     gameObject.name);
		game.Params("method",  "BuyItemResult");
		game.Params("data",    values[0]);
		game.Params("signature", values[1]);
		// The proxy's transaction number is sent with the receipt so the server can match the
		// purchase to this request.
		game.Params("no",       (CGameProxy.Instance.TrnNo).ToString());
		
		game.Params("platform", "google");
		game.Purchase();
	}

	void BuyItemResult(string sData){
		Debug.Log("in BuyItemResult : " + sData);
		LitJson.JsonData data = LitJson.JsonMapper.ToObject(sData);
		
		string sResult = data["result"].ToString();
		// The server reply is JSON; a result of "1" means verified, and any other value unlocks
		// the shop without crediting diamonds.
		if (sResult != "1"){
			Debug.Log("fail. result is " + sResult);
			m_bEnabled = true;
			return;
		}
		string sCnts = data["message"].ToString();
		string sTranNo = data["data"].ToString();
		
		StoreKit storeKit = StoreKit.GetInstance();
		// The receipt is consumed only after the server accepts it, so an unverified purchase is
		// not consumed here.
		storeKit.ConsumeFirstProductReceipt(StoreKit.purchasingProductIdentifier);
		
		string pendingProduct = StoreKit.CheckPendingPurchase();
		// If another purchase is pending it is posted first and the diamond update is skipped for
		// now.
		if(pendingProduct != null)		
		{
			StoreKit.PostPurchase(pendingProduct);				
			return;
		}
		
		Debug.Log ("Buy Success!!!!!" + sData);
		// Passes the server's result, message and transaction data to the proxy to credit the
		// diamonds.
		CGameProxy.Instance.UpdUserDiaTran(sResult, sCnts, sTranNo);
	}
	
	public void DisplayShopList(int nDv){
		// Clears the old rows first, so switching tabs never leaves items from another division in
		// the grid.
		ClearGrid();

		UIGrid uiGrid = m_trnfGrid.GetComponent<UIGrid>();
		UILabel uiLabel = m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		uiLabel.text = CGameProxy.Instance.SummonPoint + "/" + 500;
		
		for (int nList=0; nList<CGameProxy.Instance.GoodsList.Count; nList++){
			CGoodsVO goodsVO = CGameProxy.Instance.GoodsList[nList] as CGoodsVO;
			if (goodsVO.DivNo != nDv) continue;
			
			Transform trnf = Instantiate(m_trnfGdsPrf, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as Transform;
			// The name has the form "ShopItem:<index>:<goods number>", e.g. "ShopItem:00003:31";
			// buy methods split on ':' and read index 2, so neither part may contain a colon.
			trnf.name = "ShopItem:" + nList.ToString("00000") + ":" + goodsVO.GoodsNo;
			uiGrid.AddChild(trnf);
			// Scale is reset after parenting into the grid so the row is drawn at its prefab size.
			trnf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			DisplayGoods(trnf, goodsVO);
		}
	}
	
	void DisplayGoods(Transform trnfGds, CGoodsVO gdsVO){
		UILabel uiLabel = trnfGds.Find("Label").GetComponent<UILabel>();
		uiLabel.text = gdsVO.GoodsName;
		
		Transform trnfSprtBg = trnfGds.Find("SpriteBg");
		UILabel uiLabelDes = trnfSprtBg.Find("Label").GetComponent<UILabel>();
		uiLabelDes.text = gdsVO.Description;

		Transform trnfBt = trnfSprtBg.Find("Button230");
		Transform trnfSprt = trnfBt.Find("Sprite");
		UILabel uiLabelPrc = trnfBt.Find("Dia").GetComponent<UILabel>();

		// Payment codes: "D" diamonds, "G" gold, "C" real currency using the store price text from
		// GetInAppPurchaseData, "S" Social Points. Any other code leaves the prefab's icon and
		// price text unchanged.
		switch (gdsVO.Payment){
			case "D":
				trnfSprt.GetComponent<UISprite>().spriteName = "diamond_3";
				uiLabelPrc.text = "x" + gdsVO.Price;
				break;
			case "G":
				trnfSprt.GetComponent<UISprite>().spriteName = "big_money";
				uiLabelPrc.text = "x" + gdsVO.Price;
				break;
			case "C":
				trnfSprt.GetComponent<UISprite>().spriteName = "blank";
				uiLabelPrc.text = gdsVO.PriceString;
			break;
			case "S":
				// Only the last "S" item built is remembered; earlier ones are overwritten.
				m_uiLabel = uiLabel;
				m_sGdsNm = gdsVO.GoodsName;
				trnfSprt.GetComponent<UISprite>().spriteName = "ico_s_pt";
				uiLabelPrc.text = "x" + gdsVO.Price;
				uiLabel.text = gdsVO.GoodsName;
				break;
		}

		UILabel uiLabelBt = trnfBt.Find("Label").GetComponent<UILabel>();
		UISprite spr = trnfSprtBg.Find("Sprite").GetComponent<UISprite>();
		// The picture sprite for each item is named "shop_" plus its goods number.
		spr.spriteName = "shop_" + gdsVO.GoodsNo;
		
		UIButton bt = trnfBt.GetComponent<UIButton>();
		// The division number decides which buy method the button calls: 1 summon, 2 gold, 3
		// wings, 4 extensions or EXP, 5 crystals, 9 diamonds. Other divisions get no click
		// handler.
		switch (gdsVO.DivNo){
			case 1:
				uiLabelBt.text = "Buy";
				EventDelegate.Add(bt.onClick, SummonHero);
				break;
			case 2:
				uiLabelBt.text = "Buy";
				EventDelegate.Add(bt.onClick, BuyGold);
				break;
			case 3:
				uiLabelBt.text = "Buy";
				EventDelegate.Add(bt.onClick, BuyWing);
				break;
			case 4:
				if (gdsVO.GoodsNo == 31){
					uiLabelBt.text = "Buy";
					EventDelegate.Add(bt.onClick, BuyExtend);
					
					int nFrom = 5, nTo = 7;
					// Simplifies to MaxWing - 4. For example MaxWing 10 gives 6, so the price is 6
					// times the base price; MaxWing 12 gives 8, which is above 7, so the item
					// shows as maxed.
					int nMaxNew = nTo - ((nFrom + nTo) - CGameProxy.Instance.MaxWing) + 1;
					if (nTo < nMaxNew){
						uiLabelBt.text = "Maxed";
						uiLabelPrc.text = "x0";
						uiLabel.text = gdsVO.GoodsName + " (Maxed)";
						trnfSprtBg.Find("Label").GetComponent<UILabel>().text = "Maximum capacity reached.";
					} else{
						int nExtenPriceNew = (int)(gdsVO.Price * nMaxNew);
						uiLabelPrc.text = "x" + nExtenPriceNew;
						// The prefab description is a format string; {0} and {1} become the
						// current and next wing capacity.
						trnfSprtBg.Find("Label").GetComponent<UILabel>().text = 
							string.Format(trnfSprtBg.Find("Label").GetComponent<UILabel>().text, CGameProxy.Instance.MaxWing, CGameProxy.Instance.MaxWing+1);
					}
				}
				else if (gdsVO.GoodsNo == 32){
					uiLabelBt.text = "Buy";
					EventDelegate.Add(bt.onClick, BuyExtend);
					
					int nFrom = 10, nTo = 15;
					// Simplifies to MaxSlot/4 - 9. For example MaxSlot 40 gives 1 (not maxed, flat
					// price), and MaxSlot 100 gives 16, which is above 15, so the item shows as
					// maxed.
					int nMaxNew = nTo - ((nFrom + nTo) - CGameProxy.Instance.MaxSlot/4) + 1;
					if (nTo < nMaxNew){
						uiLabelBt.text = "Maxed";
						uiLabelPrc.text = "x0";
						uiLabel.text = gdsVO.GoodsName + " (Maxed)";
						trnfSprtBg.Find("Label").GetComponent<UILabel>().text = "Maximum capacity reached.";
					} else{
						int nExtenPriceNew = (int)(gdsVO.Price);
						uiLabelPrc.text = "x" + nExtenPriceNew;
						trnfSprtBg.Find("Label").GetComponent<UILabel>().text = 
							string.Format(trnfSprtBg.Find("Label").GetComponent<UILabel>().text, CGameProxy.Instance.MaxSlot, CGameProxy.Instance.MaxSlot+4);
					}
				} else{
					uiLabelBt.text = "Buy";
					EventDelegate.Add(bt.onClick, BuyExpr);
				}
				break;

			case 5:
				uiLabelBt.text = "Buy";
				EventDelegate.Add(bt.onClick, BuyMagic);
				break;
			case 9:
				uiLabelBt.text = "Buy";
				EventDelegate.Add(bt.onClick, BuyDiamond);
				break;
		}
	}
	public void ClearGrid(){
		// The count is taken first and child 0 is destroyed each pass: DestroyImmediate detaches
		// it at once, so the next child moves to index 0.
		int nCntChild = m_trnfGrid.childCount;
		for (int nChild = 0; nChild < nCntChild; nChild++)
			DestroyImmediate(m_trnfGrid.GetChild(0).gameObject);

		m_trnfGrid.GetComponent<UIGrid>().Reposition();
		m_trnfGrid.parent.GetComponent<UIPanel>().Refresh();
		// Resets the scroll panel's position and clip offset so a new list starts at the top.
		m_trnfGrid.parent.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_trnfGrid.parent.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, -340.0f);
	}

	public void GoBack(){
		m_nScene = 99;
		// Leaving resets the saved tab, so the next visit opens tab 1.
		CGameProxy.Instance.ShopIndex = 1;
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}

	public void SummonHero(){
		// Returns at once if a purchase is in progress. Later alerts leave the flag cleared until
		// CloseAlert sets it again.
		if (m_bEnabled) m_bEnabled = false;
		else return;
		
		// The clicked button sits two levels below the item row, whose name carries the goods
		// number.
		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		if (gdsVO.Payment == "S"){
			// Summoning with Social Points needs a free hero slot; slots are full when MaxSlot is
			// at most the number of heroes held.
			if (CGameProxy.Instance.MaxSlot <= CGameProxy.Instance.HeroList.Count) {
				Alert("The Hero Slots are full.");
				return;
			}
			if (CGameProxy.Instance.SummonPoint < gdsVO.Price) {
				Alert("Not enough Social Points.");
				return;
			}
		} else if (gdsVO.Payment == "D"){
			if (CGameProxy.Instance.Diamond < gdsVO.Price){
				Alert("Not enough Diamonds.");
				return;
			}
		} else return;
	
		// The result panel opens before the request is sent, and m_nScene 99 keeps Escape from
		// leaving while the result is pending.
		m_trnfRslt.gameObject.SetActive(true);		
		CGameProxy.Instance.SummonHero(nGdsNo);
		m_nScene = 99;
	}

	void SummonHeroHandler(List<CHeroVO> heroList){
		Debug.Log("SummonHeroHandler");
		
		// Starts the staged reveal and refreshes summon points at once, since Social Point summons
		// spend them.
		StartCoroutine(DisplaySummonHeroResult(heroList));
		
		UILabel uiLabel = m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		uiLabel.text = CGameProxy.Instance.SummonPoint + "/" + 500;
	}
	
	IEnumerator DisplaySummonHeroResult(List<CHeroVO> heroList){
		yield return new WaitForSeconds(1.0f);
		
		Debug.Log("DisplaySummonHeroResult : " + heroList.Count);
		
		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");

		// Each hero gets a new effect instance, a 0.2 s pause, its sound, its model on the
		// character camera, its name and stars, then 1.5 s before the next.
		for (int nHero=0; nHero<heroList.Count; nHero++){

			Transform trnfEff = trnfBg.Find("effect");
			if (trnfEff != null)
				Destroy(trnfEff.gameObject);
			
			Transform trnf = Instantiate(m_trnfSmmnPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
			trnf.name = "effect";
			trnf.parent = trnfBg;
			trnf.localScale = new Vector3(640f, 640f, 1f);
			trnf.localPosition = new Vector3(0f, -400f, 0f);
			
			yield return new WaitForSeconds(0.2f);
			
			CHeroVO heroVO = heroList[nHero];
			
			PlaySound(2);
			
			Camera cmr = GameObject.Find("Charc Camera").camera;
			cmr.enabled = true;

			Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
			if (trnfParent.childCount > 0)
				DestroyImmediate(trnfParent.GetChild(0).gameObject);
			
			Transform trnfCharc = Instantiate(heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
			trnfCharc.parent = trnfParent;
			trnfCharc.GetComponent<Animator>().SetBool("IsReady",  true);

			Transform trnfHero = m_trnfRslt.Find("Bg/Result/HeroBg");
			trnfHero.gameObject.SetActive(true);
			trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv1[-] " + heroVO.HeroName;
	
			for (int nStar=0; nStar<7; nStar++){
				Transform trnfStar = trnfHero.Find("S" + (nStar+1));
	
				if (nStar == 0) {
					UIAnchor anc = trnfStar.GetComponent<UIAnchor>();
					// The first star moves left by 0.073 for each star past the first to keep the
					// row centred; e.g. MaxEnchant 5 gives an offset of -0.292.
					anc.relativeOffset.x = ((heroVO.MaxEnchant-1)*-0.073f);
				}
				// Seven star objects exist; the first MaxEnchant are shown, so values above 7
				// still show seven.
				if (nStar < heroVO.MaxEnchant)	trnfStar.gameObject.SetActive(true);
				else trnfStar.gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(1.5f);
		}

		// The close control turns on only after every hero is shown, so CloseSummonResult cannot
		// run mid-reveal.
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = true;
		trnfReslt.Find("Sprite1").gameObject.SetActive(true);
	}
	
	public void CloseSummonResult(){
		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");
		
		Transform trnfEff = trnfBg.Find("effect");
		if (trnfEff != null)
			Destroy(trnfEff.gameObject);

		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;

		// Restores the Social Point item's title from the remembered name.
		m_uiLabel.text = m_sGdsNm;
		m_trnfRslt.gameObject.SetActive(false);
		Transform trnfHero = trnfReslt.Find("HeroBg");
		trnfHero.gameObject.SetActive(false);

		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = false;
		trnfReslt.Find("Sprite1").gameObject.SetActive(false);

		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		// Removes the summoned model shown on the character camera.
		Destroy(trnfParent.GetChild(0).gameObject);
		
		// Both gates reopen only here, so the shop stays locked for the whole summon sequence.
		m_nScene = 0;
		m_bEnabled = true;
	}

	public void Alert(string sMsg){
		Debug.Log("Alert : " + sMsg);

		Transform trnfAlrt = m_trnfRoot.Find("PanelAlert");
		trnfAlrt.gameObject.SetActive(true);

		UILabel uiLabel = trnfAlrt.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
		
		// Blocks Escape while the alert is open; CloseAlert clears this.
		m_nScene = 99;
	}

	public void CloseAlert(){
		Transform trnfAlrt = m_trnfRoot.Find("PanelAlert");
		trnfAlrt.gameObject.SetActive(false);
		// Closing any alert also unlocks buying, which is how a purchase stopped by a failed check
		// becomes possible again.
		m_bEnabled = true;
		m_nScene = 0;
	}
	
	void ProcessBack(){
		if (m_nScene == 0) GoBack();
	}

	public void BuyMagic(){
		if (m_bEnabled) m_bEnabled = false;
        else return;
		
		Debug.Log("BuyMagic : " + UIButton.current.transform.parent.parent.name);
		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		if (gdsVO.Payment == "D"){
			if (CGameProxy.Instance.Diamond < gdsVO.Price){
				Alert("Not enough Diamonds."); return;}
		} else if (gdsVO.Payment == "S"){
			if (CGameProxy.Instance.SummonPoint < gdsVO.Price) {
				Alert("Not enough Social Points."); return;}
			// Item 10000 is read as the crystals held; with Social Point payment the purchase must
			// not push the total above the account level's cap, e.g. 10 bought with 95 held and a
			// cap of 100 is refused.
			CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
			if (gdsVO.Count + itemVO.Count > CGameProxy.Instance.AccountLevelVO.MaxMagicCount){
				Alert("Crystals are full. Unable to purchase more."); return;}
		}
		CGameProxy.Instance.BuyMagic(nGdsNo);
	}
	
	void BuyMagicFinishHandler(int nMagic){
		PlaySound(3);
		UILabel uiLabel = m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		uiLabel.text = CGameProxy.Instance.SummonPoint + "/" + 500;
		
		Alert(string.Format("Purchased {0} Crystals.", nMagic));
		m_bEnabled = true;
	}
	
	public void BuyGold(){
		if (m_bEnabled) m_bEnabled = false;
        else return;
		
		Debug.Log("BuyGold : " + UIButton.current.transform.parent.parent.name);
		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		// Only diamond payment is checked here; other payment types go straight to the proxy.
		if (gdsVO.Payment == "D" && CGameProxy.Instance.Diamond < gdsVO.Price) {
			Alert("Not enough Diamonds.");
			return;
		}
		CGameProxy.Instance.BuyGold(nGdsNo);
	}
	
	public void BuyGoldHandler(int nGold){  
		PlaySound(3);
		Alert(string.Format("Purchased {0} Golds.", nGold));
		m_bEnabled = true;
	}

	public void BuyDiamondFinishHandler(int nDia){
		PlaySound(3);
		Alert(string.Format("{0} Diamonds purchased.", nDia));
		m_bEnabled = true;
	}
	
	public void BuyDiamond(){
		// The store checks come before the busy flag is taken, so these early returns leave the
		// shop unlocked.
		if (!StoreKit.isEnable){
			Debug.Log("Not allowed in unity player!!!");
			return;
		}
		if(StoreKit.m_priceInfo == null || StoreKit.m_priceInfo == string.Empty)
		{
			Debug.Log("Not allowed in Stage Mode!!!");
			return;					
		}
		
		if (m_bEnabled) m_bEnabled = false;
        else return;

		Debug.Log("BuyDiamond : " + UIButton.current.transform.parent.parent.name);
		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGameProxy.Instance.BuyDiamond(nGdsNo);
		
	}
	
	public void BuyWing(){
		if (m_bEnabled) m_bEnabled = false;
        else return;

		Debug.Log ("BuyWing : " + UIButton.current.transform.parent.parent.name);
		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		if (gdsVO.Payment == "D"){
			if (CGameProxy.Instance.Diamond < gdsVO.Price){
				Alert("Not enough Diamonds.");
				return;
			}
		} else if (gdsVO.Payment == "S"){
			if (CGameProxy.Instance.SummonPoint < gdsVO.Price) {
				Alert("Not enough Social Points.");
				return;
			}
		} else return;
		
		CGameProxy.Instance.BuyWing(nGdsNo);
	}
	
	public void BuyWingHandler(int nWing){
		PlaySound(3);
		// Redraws the wing tab before showing the alert.
		DisplayShopList(3);
		Alert(string.Format("Purchased {0} Wings.", nWing));
		m_bEnabled = true;
	}
	
	public void BuyExpr(){
		if (m_bEnabled) m_bEnabled = false;
        else return;

		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		// Only diamond payment is checked before the EXP item request.
		if (gdsVO.Payment == "D" && CGameProxy.Instance.Diamond < gdsVO.Price){
			Alert("Not enough Diamonds."); return;}

		CGameProxy.Instance.BuyExpr(nGdsNo);
	}

	public void BuyExtend(){
		if (m_bEnabled) m_bEnabled = false;
        else return;

		Debug.Log ("BuyExtend : " + UIButton.current.transform.parent.parent.name);
		int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);

		// The expected cost, which uses the same formulas DisplayGoods uses to show the price, so
		// the check matches the price the player sees.
		int nSum = 0;
		if (gdsVO.GoodsNo == 31){
			int nFrom = 5, nTo = 7;
			int nMaxNew = nTo - ((nFrom + nTo) - CGameProxy.Instance.MaxWing) + 1;
			if (nTo < nMaxNew){
				Alert("Maximum capacity reached."); return;}
			nSum = (int)(gdsVO.Price * nMaxNew);
		} else if (gdsVO.GoodsNo == 32){
			int nFrom = 10, nTo = 15;
			int nMaxNew = nTo - ((nFrom + nTo) - CGameProxy.Instance.MaxSlot/4) + 1;
			if (nTo < nMaxNew){
				Alert("Maximum capacity reached."); return;}
			nSum = (int)(gdsVO.Price);
		} else return;

		if (gdsVO.Payment == "D" && CGameProxy.Instance.Diamond < nSum){
			Alert("Not enough Diamonds."); return;}

		CGameProxy.Instance.BuyExtend(nGdsNo);
	}
	
	public void BuyExtendHandler(int nGdsNo){
		PlaySound(3);
		// Redraws the extension tab so the new capacity, price and maxed state are recalculated.
		DisplayShopList(4);

		// Goods 31 and 32 are the wing and hero slot extensions; any other goods number gets the
		// EXP bonus message.
		if (nGdsNo == 31) Alert("The maximum Wings capacity increased.");
		else if (nGdsNo == 32) Alert("The maximum Hero Slots have been increased.");
		else Alert("EXP bonus is now active.");
		
		m_bEnabled = true;
	}
	
	public void ResetTweener(){
		// Hides the finished tween's object, rewinds it and enables it again, ready to play the
		// next time the object is shown.
		UITweener.current.gameObject.SetActive(false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
	}

	/// <summary>
	/// Tutorial step counter; ProcessTutorial increments it before acting, so resetting it to 0
	/// makes the next step 1.
	/// </summary>
	int m_nTutoStep = 0;

	void OpenGuide(){
		m_nTutoStep = 0;
		ProcessTutorial();
	}
		
	void UpdGuideFinishHandler(){
	}
	
	void ProcessTutorial(){
		m_nTutoStep++;
		
		switch (m_nTutoStep){
			case 1:
				// Steps 1 to 3 each show a message with its own image; GoNextStep, called from the
				// message's button, advances.
				DisplayMessage("[6A3409]You can summon [E50000]premium heroes[-] using Diamonds or summon normal heroes using Social Points from the store.", "dyuto_shop_pop1");
				break;
			case 2:
				DisplayMessage("[6A3409]Other useful items like [E50000]EXP boosts[-] and [E50000]Hero Slots extension[-] are also available in the store.", "dyuto_shop_pop2");
				break;
			case 3:
				DisplayMessage("[6A3409] [E50000]Wings[-], [E50000]Golds[-], [E50000]Crystals[-] and [E50000]Diamonds[-] are for sale as well. Spend wise and save you time~!", "dyuto_shop_pop3");
				break;
			case 4:
				// Step 4 reports the shop guide done; any step after that does nothing.
				CGameProxy.Instance.UpdGuide(1);
				break;
		}
	}
	IEnumerator StartDisplayMessage(float fSec, string sMsg){
		yield return new WaitForSeconds(fSec);
		DisplayMessage(sMsg);
	}
	IEnumerator StartShowButton(){
		// The continue button appears only 2 seconds after a message is shown.
		yield return new WaitForSeconds(2.0f);
		m_trnfRoot.Find("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
	}
	
	public void DisplayMessage(string sStr){
		Transform trnfTutoGirl = m_trnfRoot.Find("PanelTutoGirl");
		trnfTutoGirl.Find("Text/Label").GetComponent<UILabel>().text = sStr;
		// The button is hidden each time a new message is shown, and StartShowButton shows it
		// again after the delay.
		trnfTutoGirl.Find("Text/Button").gameObject.SetActive(false);

		trnfTutoGirl.gameObject.SetActive(true);
		StartCoroutine("StartShowButton");
	}
	
	public void DisplayMessage(string sStr, string sSprtNm){
		Transform trnfTutoGirl = m_trnfRoot.Find("PanelTutoGirl");
		Transform trnfImg = trnfTutoGirl.Find("Img");
		trnfImg.GetComponent<UISprite>().spriteName = sSprtNm;
		trnfImg.gameObject.SetActive(true);
		
		DisplayMessage(sStr);
	}
	
	public void GoNextStep(){
		Transform trnfTutoGirl = m_trnfRoot.Find("PanelTutoGirl");
		trnfTutoGirl.gameObject.SetActive(false);
		// The panel is hidden and its text cleared before the next step runs, so a step that shows
		// nothing leaves the panel closed.
		trnfTutoGirl.Find("Text/Label").GetComponent<UILabel>().text = string.Empty;
		ProcessTutorial();
	}
	
	public void UpdateResource(){
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		// "###,##0" adds group separators and keeps at least one digit, e.g. 1234567 becomes
		// "1,234,567" and 0 becomes "0".
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}
	
	public void UpdateMessageHandler(string sCnts){
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}

	void UpdatePostBoxHandler(bool bNew){
		// The "New" badge follows the proxy's new-post flag; Start also calls this so the badge is
		// correct on entry.
		m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}

	public void GoHome(){
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}

	public void GoPost(){
		m_nScene = 99;
		// Records this scene as the one the post scene returns to.
		CGameProxy.Instance.PreviousSceneName = "shop";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoShopWing(){
		// Each shortcut stores the tab index and then selects that tab through DisplayShop.
		CGameProxy.Instance.ShopIndex = 3;
		DisplayShop();
	}

	public void GoShopGold(){
		CGameProxy.Instance.ShopIndex = 2;
		DisplayShop();
	}

	public void GoShopDiamond(){
		CGameProxy.Instance.ShopIndex = 9;
		DisplayShop();
	}
}
