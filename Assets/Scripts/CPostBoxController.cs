/*
 * Drives the post box screen. Start loads the summon effect and sounds from CGameProxy's asset
 * bundles, subscribes to proxy events and requests the post list. The list reply fills a
 * UIReuseGrid with one cell per PostItemList entry, and each cell's receive button calls
 * ReceiveItem. The receive result comes back on the same GetPostBoxListFinish event. It either
 * shows an alert or removes the cell and, when heroes came with it, plays the summon result.
 * m_nScene is 0 while Escape may go back and 99 once a scene change has begun.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CPostBoxController : MonoBehaviour
{
	private const int N_PG_MX = 6;
	
	private Transform m_trnfTopUI;
	private Transform m_trnfRoot;
	private Transform m_trnfGrid;
	private Transform m_trnfItemPrf;
	private Transform m_trnfRslt;
	private Transform m_trnfSmmnPrf;
	
	private UIReuseGrid m_grid;
	/// <summary>
	/// Index into PostItemList of the item being received; -1 until a receive starts.
	/// </summary>
	private int m_receiveNo = -1;
	
	private int m_nScene;
	
	private AudioClip m_auSmmnStart;
	private AudioClip m_auSmmnResult;
	
	void Awake()
	{
		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfTopUI = m_trnfRoot.Find("PopupWindow/TopUI");
		
		m_trnfGrid = m_trnfRoot.Find("PanelView/Grid");
		m_grid = m_trnfGrid.GetComponent<UIReuseGrid>();
		// The grid builds its cells as PostBoxCell.
		m_grid.m_CellType = typeof(PostBoxCell);
		
		m_trnfItemPrf = Resources.Load("PostItem", typeof(Transform)) as Transform;
		
		m_trnfRslt = m_trnfRoot.Find("PanelSelectResult");
	}
	
	void Start()
	{
		AssetBundle assetBundle = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfSmmnPrf = assetBundle.Load("enchant_FX", typeof(Transform)) as Transform;
		
		assetBundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auSmmnStart = assetBundle.Load("001_main_progress_001", typeof(AudioClip)) as AudioClip;
		m_auSmmnResult = assetBundle.Load("001_main_summon_001", typeof(AudioClip)) as AudioClip;
	
		CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
		
		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
		
		CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;
		
		// Fills the top bar immediately instead of waiting for the first UpdateResource event.
		UpdateResourceHandler();
		
		GetPostBoxList();
		
		CGameProxy.Instance.IsNewPost = false;
	}
	
	void OnDestroy()
	{
		// The proxy instance may already be gone, so the unsubscribes are skipped then.
		if (CGameProxy.Instance != null)
		{
			CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;

			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
			
			CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PrevScene();
		}
	}
	
	public void PrevScene()
	{
		// Only scene 0 reacts, so Escape does nothing after a navigation has set 99.
		switch(m_nScene)
		{
		case 0:
			GoBack();
			break;
		}
	}
	
	public void Alert(string sMsg)
	{
		Debug.Log("Alert : " + sMsg);
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(true);
		
		UILabel lblMsg = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lblMsg.text = sMsg;
	}
	
	public void CloseAlert()
	{
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(false);
	}
	
	private void GetPostBoxList()
	{
		CGameProxy.Instance.GetPostBoxListFinish += GetPostBoxListFinishHandler;
		CGameProxy.Instance.GetPostBoxList();
	}
	
	private void GetPostBoxListFinishHandler(int nTot, string sRet, List<CHeroVO> heroList)
	{
		// One-shot subscription: removed on the first reply.
		CGameProxy.Instance.GetPostBoxListFinish -= GetPostBoxListFinishHandler;
		
		// Check have data
		if (m_grid.IsInit()) return ;
		
		m_grid.InitData(null);
		int nCnt = CGameProxy.Instance.PostItemList.Count;
		
		if (nCnt == 0)	m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);

		for (int i=0;i<nCnt;i++)
		{
			PostBoxCellData cellData = new PostBoxCellData();
			cellData.Index = i;
			cellData.postItemVO = CGameProxy.Instance.PostItemList[i];
			// Each cell's receive button calls ReceiveItem on this controller by method name.
			cellData.onClickReceive = new EventDelegate(this, "ReceiveItem");
			
			m_grid.AddItem(cellData, false);
		}
			
		m_grid.UpdateAllCellData();
	}
	
	public void ReceiveItem()
	{
		// The cell's name starts with its zero-padded index, matching the "00#" format used in
		// UpdateRemainTime. For example, "002:PostItem" splits to "002" and gives 2.
		m_receiveNo = int.Parse(UIButton.current.transform.parent.name.Split(':')[0]);
		// The receive reply arrives through GetPostBoxListFinish, so this handler listens on that
		// event.
		CGameProxy.Instance.GetPostBoxListFinish += ReceiveItemHandler;
		CGameProxy.Instance.ReceiveItems(CGameProxy.Instance.PostItemList[m_receiveNo].RegNo.ToString());
	}
	
	private void ReceiveItemHandler(int nTot, string sRet, List<CHeroVO> heroList)
	{
		CGameProxy.Instance.GetPostBoxListFinish -= ReceiveItemHandler;
		
		// A non-empty reply is checked for code substrings in order, and the first match shows its
		// alert. Returning early leaves the cell in the grid. A non-empty reply that matches none
		// of them is treated like success.
		if (sRet != string.Empty)
		{
			// Remind check
			if (sRet.IndexOf("30001:-14") > -1)
			{
				Alert ("Social Points are full.");
				return ;
			}
			else if (sRet.IndexOf(":-11") > -1)
			{
				Alert ("Hero Slots are full.");
				return ;
			}
			else if (sRet.IndexOf("10000:-15") > -1)
			{
				Alert ("Crystals are full.");
				return ;
			}
			else if (sRet.IndexOf(":-16") > -1)
			{
				Alert ("Time Zone Tickets are full.");
				return ;
			}
		}
		
		// Removes the received cell by its stored index, then shows or hides NoPost from the
		// proxy's current list count.
		IReuseCellData reuseCellData = m_grid.GetCellData(m_receiveNo);
		m_grid.RemoveItem(reuseCellData);
		
		if (CGameProxy.Instance.PostItemList.Count == 0)	m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
		else	m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
		
		if (heroList != null && heroList.Count > 0)
		{
			DisplaySummonHero(heroList);
		}
	}
	
	/// <summary>
	/// Once a second, writes each item's remaining time into its Exp label, finding cells by the
	/// "000:PostItem" name. The first item with an empty remaining time is marked "Expired", a
	/// reload starts, and the pass stops. ReloadPostBox stops this by name, so it has to be started
	/// by name.
	/// </summary>
	private IEnumerator UpdateRemainTime()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			
			int i=0;
			while (i < CGameProxy.Instance.PostItemList.Count)
			{
				CPostItemVO postItemVO = CGameProxy.Instance.PostItemList[i];
				Transform trnfPost = m_trnfGrid.Find(i.ToString("00#") + ":PostItem");
				
				string sTerm = postItemVO.GetRemainTime(CGameProxy.Instance.CurrentDateTime); 
				if (sTerm == string.Empty)
				{
					trnfPost.Find("Exp").GetComponent<UILabel>().text = "Expired";
					
					StartCoroutine("ReloadPostBox");
					Debug.Log("XXXXXXXXXXXXXXXXX");
					break;
				}
				trnfPost.Find("Exp").GetComponent<UILabel>().text = sTerm;
				i++;
			}
		}
	}
	
	private IEnumerator ReloadPostBox()
	{
		StopCoroutine("UpdateRemainTime");
		yield return new WaitForSeconds(1f);
		GetPostBoxList();
	}
	
	public void GoBack()
	{
		// Setting 99 before loading keeps Escape from starting a second load.
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}
	
	// Summon
	public void DisplaySummonHero(List<CHeroVO> heroList)
	{
		// The panel shows at once; the results follow after a 1 s wait in the coroutine.
		m_trnfRslt.gameObject.SetActive(true);
		StartCoroutine("DisplaySummonHeroResult", heroList);
	}
	
	private IEnumerator DisplaySummonHeroResult(List<CHeroVO> heroList)
	{
		yield return new WaitForSeconds(1f);
		Debug.Log("DisplaySummonHeroResult : " + heroList.Count);
		
		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");
		
		// For each hero, it replaces the "effect" object and waits 0.2 s. Then it plays the result
		// sound, swaps the model under the character camera and fills in the name and stars. It
		// holds for 1.5 s before the next hero.
		for (int i=0;i<heroList.Count;i++)
		{			
			Transform trnfEff = trnfBg.Find("effect");
			
			if (trnfEff != null)
				Destroy(trnfEff.gameObject);
				
			Transform trnf = Instantiate(m_trnfSmmnPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
			trnf.name = "effect";
			trnf.parent = trnfBg;
			trnf.localScale = new Vector3(640f, 640f, 1f);
			trnf.localPosition = new Vector3(0f, -400f, 0f);

			yield return new WaitForSeconds(0.2f);
			
			CHeroVO heroVO = heroList[i];
			
			PlaySound(2);
			
			// Create Char
			Camera cmr = GameObject.Find("Charc Camera").camera;
			cmr.enabled = true;
			
			Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
			
			if (trnfParent.childCount > 0)
			{
				// DestroyImmediate removes the old model at once, so the new one becomes child 0,
				// which CloseSummonResult destroys later.
				DestroyImmediate(trnfParent.GetChild(0).gameObject);
			}
			
			Transform trnfCharc = Instantiate(heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
			trnfCharc.parent = trnfParent;
			trnfCharc.GetComponent<Animator>().SetBool("IsReady", true);
	
			Transform trnfHero = m_trnfRslt.Find("Bg/Result/HeroBg");
			trnfHero.gameObject.SetActive(true);
			
			trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv1[-] " + heroVO.HeroName;
			
			for (int j=0;j<7;j++)
			{
				Transform trnfStar = trnfHero.Find("S" + (j+1));
				if (j == 0)
				{
					UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
					// Centres the star row by shifting the first star 0.06 left per extra star.
					// MaxEnchant 3 gives -0.12, and only S1–S3 stay visible.
					anchor.relativeOffset.x = (heroVO.MaxEnchant-1) * -0.06f;
				}
				if (j < heroVO.MaxEnchant)
					trnfStar.gameObject.SetActive(true);
				else
					trnfStar.gameObject.SetActive(false);
			}
			
			yield return new WaitForSeconds(1.5f);
		}
		
		// The close collider and Sprite1 are enabled only after every hero has been shown.
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = true;
		trnfReslt.Find("Sprite1").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Undoes DisplaySummonHeroResult and sets scene 0 so Escape works again.
	/// </summary>
	public void CloseSummonResult()
	{
		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");
		
		Transform trnfEff = trnfBg.Find("effect");
	
		if (trnfEff != null)
			Destroy(trnfEff.gameObject);
			
		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;
		
		m_trnfRslt.gameObject.SetActive(false);
	
		Transform trnfHero = trnfReslt.Find("HeroBg");
		trnfHero.gameObject.SetActive(false);
		
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = false;
		trnfReslt.Find("Sprite1").gameObject.SetActive(false);
		
		// Remove char
		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		// Needs a model under Charc, which only the summon display creates.
		Destroy(trnfParent.GetChild(0).gameObject);

		m_nScene = 0;
	}

	/// <summary>
	/// 1 plays the start sound and 2 the result sound; other values play nothing.
	/// </summary>
	public void PlaySound(int nSnd)
	{
		switch(nSnd)
		{
		case 1:		audio.PlayOneShot(m_auSmmnStart);				break;
		case 2:		audio.PlayOneShot(m_auSmmnResult);				break;
		}
	}
	
	// -------- Event Handler --------
	private void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		// "###,##0" adds thousands separators: 1234567 shows as "1,234,567".
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}
	
	public void UpdateMessageHandler(string sCnts)
	{
		UILabel lblMsg = m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>();
		lblMsg.text = sCnts;
		
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Shows or hides the New badge on the post box icon.
	/// </summary>
	void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find("PopupWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}
	
	public void GoPost()
	{
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoHome()
	{
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	public void GoShopWing()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopWing("post");
	}
	
	public void GoShopGold()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopGold("post");
	}
	
	public void GoShopDiamond()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond("post");
	}
}
