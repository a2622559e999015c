/*
 * Runs the screens of a PvP match: the entry screen with both decks, the player's choice of fight
 * order, the round intro and result animations, the in-game HUD and the alert and confirm dialogs.
 * Start loads effect prefabs and sound clips from two asset bundles, and later methods instantiate
 * or play them. The fields for enemy heroes, enemy nickname, enemy profile image and the chosen
 * order are shared across these screens. They are filled by Start (when IsExPvp is set) or by
 * DisplayPvpDeck, then changed by UpdateOrder and read by StartPvp and DisplayGameUI. Control goes
 * to the CPVPStage on the "Stage" object through StartRound, GoNextState and GoPvpUseDia, and that
 * stage supplies the hero lists, current index and results shown in the HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolnoNex;
using LitJson;
using System;
using System.Net;


public class CPVPUIController: MonoBehaviour {

	/// <summary>
	/// Prefabs and clips here are only assigned in Start, so any method that instantiates or plays
	/// them depends on Start having run first.
	/// </summary>
	Transform m_trnfEffPrf;
	AudioClip m_auSlash;
	AudioClip m_auRound;
	AudioClip m_auCharc;
	AudioClip m_auWin;
	AudioClip m_auRsltWin;
	AudioClip m_auRsltLose;
	AudioClip m_auOdr;
	Transform m_trnfWinPrf;
	Transform m_trnfLosePrf;

	/// <summary>
	/// Starts as three null entries. It is replaced by the friend's list in Start when IsExPvp is
	/// set, or by the argument of DisplayPvpDeck.
	/// </summary>
	CHeroVO[] m_arrEnemy = new CHeroVO[3];
	/// <summary>
	/// Fight position per deck hero, indexed like Hero1..Hero3: 0 means unassigned and 1 to 3 is
	/// the slot. UpdateOrder writes it and StartPvp fills the gaps.
	/// </summary>
	int[] m_nArrOrdr = new int[3];

	/// <summary>
	/// Cached as "Lv{level} nickname" so DisplayGameUI can show the enemy on the Acnt2 panel
	/// without going back to the account data.
	/// </summary>
	string m_sEnmyNicknm;
	string m_sEnmyProfImg;

	/// <summary>
	/// Counts order clicks. Even values mean the next click picks the first fighter, odd values
	/// mean it picks the second.
	/// </summary>
	int m_nClkCnt = 0;

	void Start() {

		AssetBundle asbEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfEffPrf = asbEff.Load("Pvp_round_FX_01_SET", typeof(Transform)) as Transform;
		m_trnfWinPrf = asbEff.Load("Pvp_win_wing_FX", typeof(Transform)) as Transform;
		m_trnfLosePrf = asbEff.Load("Pvp_lose_FX", typeof(Transform)) as Transform;

		AssetBundle asbSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auSlash = asbSnd.Load("001_pvp_effect_001", typeof(AudioClip)) as AudioClip;
		m_auRound = asbSnd.Load("001_pvp_round_001", typeof(AudioClip)) as AudioClip;
		m_auCharc = asbSnd.Load("001_pvp_character_001", typeof(AudioClip)) as AudioClip;
		m_auWin = asbSnd.Load("001_pvp_win_001", typeof(AudioClip)) as AudioClip;
		m_auRsltWin = asbSnd.Load("001_pvp_finalwin_001", typeof(AudioClip)) as AudioClip;
		m_auRsltLose = asbSnd.Load("001_pvp_finallose_001", typeof(AudioClip)) as AudioClip;
		m_auOdr = asbSnd.Load("001_pvp_order_001", typeof(AudioClip)) as AudioClip;

		if(CGameProxy.Instance.IsExPvp) {
			m_arrEnemy = CGameProxy.Instance.FriendHeroList;
			// A friend at level 12 named Kim gives "Lv12 Kim". The trailing space in the format
			// separates level and name.
			m_sEnmyNicknm = string.Format("Lv{0} ", CGameProxy.Instance.FriendAccount.Level) + CGameProxy.Instance.FriendAccount.Nickname;
			m_sEnmyProfImg = CGameProxy.Instance.FriendAccount.ProfileImage;
		}

	}

	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Fills PanelPvpEnter: arena title, the enemy's profile, rank sprite, score and portraits,
	/// then the player's own profile and deck, and shows the panel last so it appears fully
	/// populated.
	/// </summary>
	public void DisplayPvpDeck(CHeroVO[] arrEnmyList) {
		m_arrEnemy = arrEnmyList;
		
		Transform trnfParent = transform.Find("PanelPvpEnter");

		Transform trnfSprite = trnfParent.Find("Bg/Sprite");

		//pvp area

		CAreaVO pvpArea = CGameProxy.Instance.CurrentPvpArea;
		trnfSprite.Find("PvpTitle").GetComponent<UILabel>().text = string.Format("{0} Arena", pvpArea.AreaName);

		//laod account, pvp info
		Transform trnfEnemy = trnfSprite.Find("EnemyTeam");

		Transform trnfPnl = trnfEnemy.Find("Profile/Fr");

		// An empty string or the literal text "null" both mean no picture. The default Img sprite
		// is shown instead, and otherwise the Texture widget is loaded asynchronously by
		// LoadImage.
		if(pvpArea.PvpEnemyAccountVO.ProfileImage != string.Empty && pvpArea.PvpEnemyAccountVO.ProfileImage != "null") {
			trnfPnl.Find("Img").gameObject.SetActive(false);
			trnfPnl.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfPnl.Find("Texture").GetComponent<UITexture>(), pvpArea.PvpEnemyAccountVO.ProfileImage));
		} else {
			trnfPnl.Find("Img").gameObject.SetActive(true);
			trnfPnl.Find("Texture").gameObject.SetActive(false);
		}

		m_sEnmyProfImg = pvpArea.PvpEnemyAccountVO.ProfileImage;
		// The chained assignment puts the same text on the label and in m_sEnmyNicknm, which
		// DisplayGameUI reads later.
		trnfEnemy.Find("NickName").GetComponent<UILabel>().text 
			= m_sEnmyNicknm = string.Format("Lv{0} ", pvpArea.PvpEnemyAccountVO.Level) + pvpArea.PvpEnemyAccountVO.Nickname;
		trnfEnemy.Find("RankImg").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + pvpArea.PvpEnemyAccountVO.PvpLevel;
		// "#,##0" adds group separators from the current culture, so 12345 shows as "12,345" under
		// an English culture.
		trnfEnemy.Find("PvpPoint").GetComponent<UILabel>().text = string.Format("{0}", pvpArea.PvpEnemyAccountVO.Score.ToString("#,##0"));

		// One EnemyHeroN child must exist for each array entry. Enemies only get a sprite name
		// here, while own heroes get the full DisplayHero layout.
		for(int i = 0; i < m_arrEnemy.Length; i++) {
			UISprite uiSpr = trnfEnemy.Find("EnemyHero" + (i + 1) + "/Charc").GetComponent<UISprite>();
			uiSpr.spriteName = m_arrEnemy[i].ImageName;
		}

		//my
		Transform trnfMyTeam = trnfSprite.Find("MyTeam");

		trnfPnl = trnfMyTeam.Find("Profile/Fr");

		if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null") {
			trnfPnl.Find("Img").gameObject.SetActive(false);
			trnfPnl.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfPnl.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
		} else {
			trnfPnl.Find("Img").gameObject.SetActive(true);
			trnfPnl.Find("Texture").gameObject.SetActive(false);
		}

		trnfMyTeam.Find("NickName").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelVO.Level) + CGameProxy.Instance.Nickname;
		trnfMyTeam.Find("RankImg").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + pvpArea.PvpAccountVO.PvpLevel;
		trnfMyTeam.Find("PvpPoint").GetComponent<UILabel>().text = string.Format("{0}", pvpArea.PvpAccountVO.Score.ToString("#,##0"));

		// Each PvpDeck entry i is drawn into child "Hero{i+1}/Charc" with level, stars and depth
		// layering.
		for(int i = 0; i < CGameProxy.Instance.PvpDeck.Length; i++) {
			Transform trnfChar = trnfMyTeam.Find("Hero" + (i + 1));
			DisplayHero(trnfChar.Find("Charc"), CGameProxy.Instance.PvpDeck[i]);
		}

		trnfParent.gameObject.SetActive(true);
	}

	public void GoAreaMap() {
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}

	/// <summary>
	/// Hides the entry panel, completes the order array and passes it to the stage. Unassigned
	/// slots get increasing numbers starting at 2, so a player who chose only hero 2 as first turns
	/// [0,1,0] into [2,1,3].
	/// </summary>
	public void StartPvp() {
		transform.Find("PanelPvpEnter").gameObject.SetActive(false);

		CPVPStage pvpStg = GameObject.Find("Stage").GetComponent<CPVPStage>();

		int nOdr = 2;
		for(int i = 0; i < 3; i++) {
			if(m_nArrOrdr[i] == 0) {
				m_nArrOrdr[i] = nOdr++;
			}
			Debug.Log("StartPvp : " + m_nArrOrdr[i]);
		}

		pvpStg.StartRound(m_nArrOrdr);
	}

	/// <summary>
	/// Shows the two fighters of a round: each hero is initialised, then its portrait, name and 3D
	/// model go on the left or right panel, and the round sprite is set (nRound 2 gives
	/// "pvpround_round2"). FinishRound then starts the animations.
	/// </summary>
	public void DisplayRound(CHeroVO heroVO1, CHeroVO heroVO2, int nRound) {
		Debug.Log("DisplayRoundDisplayRoundDisplayRound");
		heroVO1.Init();
		heroVO2.Init();

		Transform trnfLeft = transform.Find("PanelLeft/Sprite");
		UISprite uiSpr = trnfLeft.Find("Player/Background").GetComponent<UISprite>();
		uiSpr.spriteName = heroVO1.ImageName;
		transform.Find("PanelLeft/Sprite/Label").GetComponent<UILabel>().text = heroVO1.HeroName;

		Transform trnfPos = trnfLeft.Find("Pos");
		// Only the first child is removed. DestroyImmediate is used so the old model is gone
		// before the new one is parented, keeping one model per Pos anchor across rounds.
		if(trnfPos.childCount != 0) {
			DestroyImmediate(trnfPos.GetChild(0).gameObject);
		}

		Transform trnf = Instantiate(heroVO1.CharacterPrefab, trnfPos.position, Quaternion.identity) as Transform;
		trnf.parent = trnfPos;
		trnf.localEulerAngles = new Vector3(0, 180, 0);
		// The model sits under UI space, so it is scaled by 200 and turned 180 degrees about Y.
		trnf.localScale = new Vector3(200, 200, 200);

		Transform trnfRight = transform.Find("PanelRight/Sprite");
		uiSpr = trnfRight.Find("Player/Background").GetComponent<UISprite>();
		uiSpr.spriteName = heroVO2.ImageName;
		transform.Find("PanelRight/Sprite/Label").GetComponent<UILabel>().text = heroVO2.HeroName;

		trnfPos = trnfRight.Find("Pos");
		if(trnfPos.childCount != 0) {
			DestroyImmediate(trnfPos.GetChild(0).gameObject);
		}
		
		trnf = Instantiate(heroVO2.CharacterPrefab, trnfPos.position, Quaternion.identity) as Transform;
		trnf.parent = trnfPos;
		trnf.localEulerAngles = new Vector3(0, 180, 0);
		trnf.localScale = new Vector3(200, 200, 200);

		UISprite uiSprRnd = transform.Find("Panel/Round").GetComponent<UISprite>();
		uiSprRnd.spriteName = "pvpround_round" + nRound.ToString();


		FinishRound();
	}

	/// <summary>
	/// Restarts the intro tweens: the first TweenPosition on each side panel and the scale and
	/// alpha tweens on PanelVs. It then starts the timed coroutines, with the slash at 1.8 s and
	/// the panels moving out at 1.9 s.
	/// </summary>
	public void FinishRound() {
		TweenPosition twPosR = transform.Find("PanelRight").GetComponents<TweenPosition>()[0];
		twPosR.ResetToBeginning();
		TweenPosition twPosL = transform.Find("PanelLeft").GetComponents<TweenPosition>()[0];
		twPosL.ResetToBeginning();

		TweenScale twScl = transform.Find("PanelVs").GetComponent<TweenScale>();
		twScl.ResetToBeginning();

		TweenAlpha twAlp = transform.Find("PanelVs").GetComponent<TweenAlpha>();
		twAlp.ResetToBeginning();

		twPosR.enabled = true;
		twPosL.enabled = true;
		twScl.enabled = true;
		twAlp.enabled = true;

		PlayEffectSound(3);
		StartCoroutine("DisplaySlash");
		StartCoroutine("HidePlayers");
	}

	/// <summary>
	/// Uses the second TweenPosition (index 1) on each panel, so both panels need at least two such
	/// components in this order.
	/// </summary>
	IEnumerator HidePlayers() {
		yield return new WaitForSeconds(1.9f);

		TweenPosition twPosR = transform.Find("PanelRight").GetComponents<TweenPosition>()[1];
		twPosR.ResetToBeginning();
		TweenPosition twPosL = transform.Find("PanelLeft").GetComponents<TweenPosition>()[1];
		twPosL.ResetToBeginning();

		twPosR.enabled = true;
		twPosL.enabled = true;

		transform.Find("Panel/Round").gameObject.SetActive(false);
		
	}

	/// <summary>
	/// After 1.8 s, spawns the slash effect at the round sprite, scaled 700 and rotated 90 degrees
	/// about Z, and destroys it after half a second. It also shakes the camera through SendMessage
	/// and plays the slash clip.
	/// </summary>
	IEnumerator DisplaySlash() {
		yield return new WaitForSeconds(1.8f);

		Transform trnfRound = transform.Find("Panel/Round");
		//slash effect
		Transform trnf = Instantiate(m_trnfEffPrf, trnfRound.position, Quaternion.identity) as Transform;
		trnf.parent = transform.Find("Panel");
		trnf.localScale = new Vector3(700, 700, 700);
		trnf.localEulerAngles = new Vector3(0, 0, 90);
		Destroy(trnf.gameObject, 0.5f);

		Camera.main.SendMessage("OnShakeCamera");
		PlayEffectSound(1);

		// After 0.1 s more, the round sprite scales in with the round sound, and HideRound removes
		// it one second later.
		yield return new WaitForSeconds(0.1f);

		//anim round sprite
		trnfRound.gameObject.SetActive(true);
		TweenScale twScale = trnfRound.GetComponent<TweenScale>();
		twScale.ResetToBeginning();
		twScale.enabled = true;

		PlayEffectSound(2);

		StartCoroutine("HideRound");
	}

	IEnumerator HideRound() {
		yield return new WaitForSeconds(1f);

		transform.Find("Panel/Round").gameObject.SetActive(false);
	}

	/// <summary>
	/// Reuses the TweenScale on Panel/Result and resets from, to and duration on every call,
	/// growing 0.2 to 1.5 in 0.5 s. A win sets the win sprite, plays sound 4 and spawns the wing
	/// effect. A loss sets the lose sprite and its effect with no sound. Each effect is destroyed
	/// after 3 s.
	/// </summary>
	public void DisplayResult(bool bWin) {
		TweenScale twScale = transform.Find("Panel/Result").GetComponent<TweenScale>();
		twScale.from = new Vector3(0.2f, 0.2f, 0.2f);
		twScale.to = new Vector3(1.5f, 1.5f, 1.5f);
		twScale.duration = 0.5f;
		
		twScale.ResetToBeginning();
		twScale.enabled = true;

		Transform trnfRound = transform.Find("Panel/Round");

		if(bWin) {
			twScale.transform.GetComponent<UISprite>().spriteName = "pvpround_win";
			PlayEffectSound(4);

			Transform trnf = Instantiate(m_trnfWinPrf, trnfRound.position, Quaternion.identity) as Transform;
			trnf.parent = transform.Find("Panel");
			trnf.localScale = new Vector3(640, 640, 640);
			Destroy(trnf.gameObject, 3f);

		} 
		else {
			twScale.transform.GetComponent<UISprite>().spriteName = "pvpround_lose";

			Transform trnf = Instantiate(m_trnfLosePrf, trnfRound.position, Quaternion.identity) as Transform;
			trnf.parent = transform.Find("Panel");
			trnf.localScale = new Vector3(640, 640, 640);
			Destroy(trnf.gameObject, 3f);
		}

		twScale.transform.gameObject.SetActive(true);
	}

	/// <summary>
	/// This and PlayResultSound both play the round clip (code 2).
	/// </summary>
	public void PlayResultPlayerSound() {
		PlayEffectSound(2);
	}

	public void PlayResultSound() {
		PlayEffectSound(2);
	}

	/// <summary>
	/// StartNextState widens the camera field of view from 45 to 75 over 1 s, waits 2 s, hides the
	/// HUD and result banner, then calls the stage's GoNextState.
	/// </summary>
	public void FinishResult() {
		StartCoroutine("StartNextState");
	}

	IEnumerator StartNextState() {

		TweenFOV twFov = Camera.main.transform.GetComponent<TweenFOV>();
		twFov.from = 45;
		twFov.to = 75;
		twFov.duration = 1f;
		twFov.ResetToBeginning();
		twFov.enabled = true;

		yield return new WaitForSeconds(2f);

		transform.Find("PanelInGame").gameObject.SetActive(false);
		transform.Find("Panel/Result").gameObject.SetActive(false);

		CPVPStage pvpStg = GameObject.Find("Stage").GetComponent<CPVPStage>();
		pvpStg.GoNextState();
	}

	/// <summary>
	/// When IsExPvp is set, stores the friend's account number as a string in VisitedUserId before
	/// loading the "visit" scene. Otherwise it returns to the area map.
	/// </summary>
	public void GoFriend() {
		if(CGameProxy.Instance.IsExPvp) {
			CGameProxy.Instance.VisitedUserId = CGameProxy.Instance.FriendAccount.AccountNo.ToString();
			CGameProxy.Instance.ExeLoadLevelAsync("visit");
		} else {
			GoAreaMap();
		}
	}

	/// <summary>
	/// Clears IsExPvp and reloads the arena scene. "0#" pads the code to two digits, so area 3
	/// gives "a03_pvp" and area 12 gives "a12_pvp".
	/// </summary>
	public void GoPVP() {
		CGameProxy.Instance.IsExPvp = false;
		CGameProxy.Instance.ExeLoadLevelAsync("a" + CGameProxy.Instance.CurrentPvpArea.AreaCode.ToString("0#") + "_pvp");
	}

	/// <summary>
	/// Caches images under temporaryCachePath, using the last path segment of the URL as the file
	/// name, so ".../img/p.png" becomes "p.png". The cached file is tried first. On error it
	/// downloads the URL, writes the bytes and reads the file back. If the download also fails, the
	/// texture is left unchanged. URLs ending in the same file name share one cache entry.
	/// </summary>
	IEnumerator LoadImage (UITexture uiTexure, string sUrl) {
		string[] sArrImg = sUrl.Split('/');
		WWW bmp = new WWW ("file://" + Application.temporaryCachePath + "/" + sArrImg [sArrImg.Length - 1]);
		yield return bmp;
		if (bmp.error != null) {
			bmp = new WWW (sUrl);
			yield return bmp;
			if (bmp.error != null)
				yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg [sArrImg.Length - 1], bmp.bytes);

			bmp = new WWW ("file://" + Application.temporaryCachePath + "/" + sArrImg [sArrImg.Length - 1]);
			yield return bmp;
		}

		uiTexure.mainTexture = bmp.texture;
	}

	/// <summary>
	/// Builds the in-game HUD: both accounts (rank and score only when IsExPvp is false), the
	/// current hero's active item button, up to three skill icons per side, and the roster with
	/// per-battle results read from the stage.
	/// </summary>
	public void DisplayGameUI() {

		//my info
		Transform trnfAcnt = transform.Find("PanelInGame/Acnt1");
		trnfAcnt.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelVO.Level) + CGameProxy.Instance.Nickname;

		if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null") {
			trnfAcnt.Find("Image").gameObject.SetActive(false);
			trnfAcnt.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfAcnt.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
		} else {
			trnfAcnt.Find("Image").gameObject.SetActive(true);
			trnfAcnt.Find("Texture").gameObject.SetActive(false);
		}

		if(! CGameProxy.Instance.IsExPvp) {
			trnfAcnt.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.PvpLevel;
			trnfAcnt.Find("Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.Score.ToString("#,##0");
			trnfAcnt.Find("Lvl").gameObject.SetActive(true);
			trnfAcnt.Find("Label").gameObject.SetActive(true);
		}

		//enemy info
		trnfAcnt = transform.Find("PanelInGame/Acnt2");
		trnfAcnt.Find("Nickname").GetComponent<UILabel>().text = m_sEnmyNicknm;
		
		if(m_sEnmyProfImg != string.Empty && m_sEnmyProfImg != "null") {
			trnfAcnt.Find("Image").gameObject.SetActive(false);
			trnfAcnt.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfAcnt.Find("Texture").GetComponent<UITexture>(), m_sEnmyProfImg));
		} else {
			trnfAcnt.Find("Image").gameObject.SetActive(true);
			trnfAcnt.Find("Texture").gameObject.SetActive(false);
		}

		if(! CGameProxy.Instance.IsExPvp) {
			trnfAcnt.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + CGameProxy.Instance.CurrentPvpArea.PvpEnemyAccountVO.PvpLevel;
			trnfAcnt.Find("Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentPvpArea.PvpEnemyAccountVO.Score.ToString("#,##0");
			trnfAcnt.Find("Lvl").gameObject.SetActive(true);
			trnfAcnt.Find("Label").gameObject.SetActive(true);
		}

		//game UI

		CPVPStage pvpStg = GameObject.Find("Stage").GetComponent<CPVPStage>();

		Transform trnfGame = transform.Find("PanelInGame");

		//player hero
		trnfGame.Find("Progress Bar 1").GetComponent<UISlider>().value = 1f;

		Transform trnfItem = trnfGame.Find("ActiveItem");

		// All button states use the same sprite, built from the item code padded to two digits
		// (code 5 gives "act05").
		ChangeActiveItemSprites(trnfItem.GetComponent<UIButton>(),
		                        "act" + pvpStg.HeroList[pvpStg.CurrentIndex].ActiveItemCode.ToString("0#"),
		                        "act" + pvpStg.HeroList[pvpStg.CurrentIndex].ActiveItemCode.ToString("0#"),
		                        "act" + pvpStg.HeroList[pvpStg.CurrentIndex].ActiveItemCode.ToString("0#"),
		                        "act" + pvpStg.HeroList[pvpStg.CurrentIndex].ActiveItemCode.ToString("0#"),
		                        "act" + pvpStg.HeroList[pvpStg.CurrentIndex].ActiveItemCode.ToString("0#"));
		
		UIButton uiActivieItemBtn = trnfItem.GetComponent<UIButton>();
		UISprite uiActiveItemCover = trnfItem.Find("BackgroundOff").GetComponent<UISprite>();
		UILabel uiLblTurn = trnfItem.Find("Label").GetComponent<UILabel>();

		// Re-enables the button and clears the turn label and cover overlay so that state from a
		// previous round does not carry over.
		uiActivieItemBtn.isEnabled = true;
		uiLblTurn.text = string.Empty;
		uiActiveItemCover.fillAmount = 0;

		EventDelegate.Add(trnfItem.GetComponent<UIButton>().onClick, UseActiveItem);

		// There are three fixed slots, PS1 to PS3. Slots beyond the hero's skill count are hidden,
		// and skills past the third are not shown.
		for(int i = 0; i < 3; i++) {
			Transform trnfSkill = trnfGame.Find("PS" + (i + 1));
			if(i < pvpStg.HeroList[pvpStg.CurrentIndex].SkillList.Count) {
				trnfSkill.Find("Sprite").GetComponent<UISprite>().spriteName = pvpStg.HeroList[pvpStg.CurrentIndex].SkillList[i].skillImage;
				trnfSkill.Find("Cover").GetComponent<UISprite>().fillAmount = 0f;
				trnfSkill.gameObject.SetActive(true);
			} else {
				trnfSkill.gameObject.SetActive(false);
			}
		}

		for(int i = 0; i < pvpStg.HeroList.Length; i++) {
			Transform trnf = trnfGame.Find("P" + (i + 1));
			trnf.Find("Charc").GetComponent<UISprite>().spriteName = pvpStg.HeroList[i].ImageName;

			// A ResultList value of 0 hides the mark, 1 means the player's hero won, and any other
			// value means it lost.
			int nResult = pvpStg.ResultList[i];
			if(nResult == 0) {	//waiting  battle
				trnf.Find("GmRslt").gameObject.SetActive(false);
			} else {
				trnf.Find("GmRslt").gameObject.SetActive(true);
				if(nResult == 1) { //win
					trnf.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_win";
				} else { //lose
					trnf.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_lose";
				}
			}
		}
		
		trnfGame.Find("Progress Bar 2").GetComponent<UISlider>().value = 1f;

		for(int i = 0; i < 3; i++) {
			Transform trnfSkill = trnfGame.Find("ES" + (i + 1));
			if(i < pvpStg.EnemyList[pvpStg.CurrentIndex].SkillList.Count) {
				trnfSkill.Find("Sprite").GetComponent<UISprite>().spriteName = pvpStg.EnemyList[pvpStg.CurrentIndex].SkillList[i].skillImage;
				trnfSkill.Find("Cover").GetComponent<UISprite>().fillAmount = 0f;
				trnfSkill.gameObject.SetActive(true);
			} else {
				trnfSkill.gameObject.SetActive(false);
			}
		}
		
		for(int i = 0; i < pvpStg.EnemyList.Length; i++) {
			Transform trnf = trnfGame.Find("E" + (i + 1));
			trnf.Find("Charc").GetComponent<UISprite>().spriteName = pvpStg.EnemyList[i].ImageName;

			// The same ResultList index drives the paired enemy row, so the enemy's sprite is the
			// opposite of the player's.
			int nResult = pvpStg.ResultList[i];
			if(nResult == 0) {	//waiting  battle
				trnf.Find("GmRslt").gameObject.SetActive(false);
			} else {
				trnf.Find("GmRslt").gameObject.SetActive(true);
				if(nResult == 1) { //win
					trnf.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_lose";
				} else { //lose
					trnf.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_win";
				}
			}
		}

		trnfGame.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets every button state sprite and the visible Background sprite. BackgroundOff is looked up
	/// on the button's parent, and the null check skips buttons that have none.
	/// </summary>
	void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack) {
		uiImgBtn.normalSprite = sNormal;
		uiImgBtn.hoverSprite = sHover;
		uiImgBtn.pressedSprite = sPressed;
		uiImgBtn.disabledSprite = sDisabled;
		
		UISprite uiSpr = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		uiSpr.spriteName = sNormal;
		
		Transform trnf = uiImgBtn.transform.parent.Find("BackgroundOff");
		if(trnf != null) {
			UISprite uiSprBack = trnf.GetComponent<UISprite>();
			uiSprBack.fillAmount = 0;
		}
	}

	/// <summary>
	/// Forwards to CPVPPlayer on the object tagged "Player" and does nothing when no such object
	/// exists.
	/// </summary>
	public void UseActiveItem() {
		GameObject goPlr = GameObject.FindWithTag("Player");
		if(goPlr != null) {
			CPVPPlayer plrRou = goPlr.GetComponent<CPVPPlayer>();
			plrRou.UseActiveItem();
		}
	}

	/// <summary>
	/// nIdx is 0-based, so 0 targets PS1 or ES1. bPlayer picks the player's or the enemy's slots,
	/// and fVal sets the cover's fill amount, where 0 is empty and 1 is full.
	/// </summary>
	public void SetPlayerSkillState(int nIdx, float fVal, bool bPlayer) {
		Transform trnfSkill;
		if(bPlayer) {
			trnfSkill = transform.Find("PanelInGame/PS" + (nIdx + 1) + "/Cover");
		} else {
			trnfSkill = transform.Find("PanelInGame/ES" + (nIdx + 1) + "/Cover");
		}
		trnfSkill.GetComponent<UISprite>().fillAmount = fVal;
	}

	/// <summary>
	/// Returns at once when the SOUND setting is "N". Codes 1 to 4 and 6 to 8 map to clips, and any
	/// other code plays nothing. PlayOneShot on the main camera's AudioSource lets clips overlap.
	/// </summary>
	public void PlayEffectSound(int nSnd) {

		if(CGameProxy.Instance.SOUND == "N") {
			return;
		}

		switch(nSnd) {
		case 1: //slash
			(Camera.main.audio as AudioSource).PlayOneShot(m_auSlash);
			break;
		case 2: //round
			(Camera.main.audio as AudioSource).PlayOneShot(m_auRound);
			break;
		case 3: //char
			(Camera.main.audio as AudioSource).PlayOneShot(m_auCharc);
			break;
		case 4: //win
			(Camera.main.audio as AudioSource).PlayOneShot(m_auWin);
			break;

		case 6: //final win
			(Camera.main.audio as AudioSource).PlayOneShot(m_auRsltWin);
			break;
		case 7: //final lose
			(Camera.main.audio as AudioSource).PlayOneShot(m_auRsltLose);
			break;

		case 8: //order
			(Camera.main.audio as AudioSource).PlayOneShot(m_auOdr);
			break;				 
		}
	}

	/// <summary>
	/// Layers the hero card relative to the parent sprite's depth: portrait +1, level +2, frame +19
	/// and stars +20 to +26, so the frame covers portrait and level but not the stars.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO) {
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

		UISprite uiSpr = trnfCharc.GetComponent<UISprite>();
		// The atlas name uses the first three characters of ImageName, so "h01_a" loads
		// "UICharacterh01". Names shorter than three characters throw.
		uiSpr.atlas = Resources.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiSpr.spriteName = heroVO.ImageName;
		uiSpr.depth = nDepth + 1;

		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel uiLbl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		uiLbl.text = "Lv" + heroVO.Level;
		uiLbl.depth = nDepth + 2;

		// Seven star slots exist. With MaxEnchant 5 and Enchant 2, S1 and S2 get ico_star, S3 to
		// S5 get ico_star_bg, and S6 and S7 are hidden.
		for(int i = 0; i < 7; i++) {
			Transform trnfStar = trnfCharc.Find("S" + (i + 1));
			if(i < heroVO.MaxEnchant) {
				trnfStar.gameObject.SetActive(true);
				UISprite uiSprStr = trnfStar.GetComponent<UISprite>();
				uiSprStr.depth = nDepth + (20 + i);
				if(i < heroVO.Enchant) {
					uiSprStr.spriteName = "ico_star";
				} else {
					uiSprStr.spriteName = "ico_star_bg";
				}
			} else {
				trnfStar.gameObject.SetActive(false);
			}
		}

		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
	}

	public void DisplayNoEnemy() {
		Alert("Unable to find an opponent. Please try again later.");
	}

	public void DisplayIdle() {
		Alert("Arena is closed every Sunday between 17:30 and 18:30 due to maintenance.");
	}

	/// <summary>
	/// Shares PanelAlert with Confirm. CloseAlert only hides the panel.
	/// </summary>
	public void Alert(string sMsg) {
		Transform trnfPnl = transform.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(true);
		UILabel uiLbl = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLbl.text = sMsg;
	}

	public void CloseAlert() {
		Transform trnfPnl = transform.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(false);
	}

	/// <summary>
	/// Turns the alert into a yes/no dialog by hiding Button230 and showing ButtonNo (to GoAreaMap)
	/// and ButtonYes (to GoPvpUseDia). Handlers are added on each call.
	/// </summary>
	public void Confirm(string sMsg) {
		Transform trnfPnl = transform.Find("PanelAlert/Bg/Sprite");

		UILabel uiLbl = trnfPnl.Find("Label").GetComponent<UILabel>();
		uiLbl.text = sMsg;

		trnfPnl.Find("Button230").gameObject.SetActive(false);
		trnfPnl.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiBtn = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, GoAreaMap);

		trnfPnl.Find("ButtonYes").gameObject.SetActive(true);
		uiBtn = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, GoPvpUseDia);

		transform.Find("PanelAlert").gameObject.SetActive(true);

	}

	/// <summary>
	/// Restores the single-button layout before passing control to the stage, so a later Alert
	/// shows the normal button again.
	/// </summary>
	public void GoPvpUseDia() {
		transform.Find("PanelAlert").gameObject.SetActive(false);
		Transform trnfPnl = transform.Find("PanelAlert/Bg/Sprite");
		trnfPnl.Find("Button230").gameObject.SetActive(true);
		trnfPnl.Find("ButtonNo").gameObject.SetActive(false);
		trnfPnl.Find("ButtonYes").gameObject.SetActive(false);

		CPVPStage pvpSt = GameObject.Find("Stage").GetComponent<CPVPStage>();
		pvpSt.GoPvpUseDia();
	}

	public void UpdateOrder() {
		// The clicked hero's index comes from the last character of the trigger's name, so "Hero2"
		// gives 1. Names must end in a digit from 1 to 3.
		int nCurIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		Transform trnfPnl = transform.Find("PanelPvpEnter");

		Transform trnfBg = trnfPnl.Find("Bg/Sprite");

		Transform trnfMy = trnfBg.Find("MyTeam");

		PlayEffectSound(8);

		// On an even click, the clicked hero becomes first, every other slot resets to 0 and shows
		// its arrow. This restarts the choice.
		if(m_nClkCnt % 2 == 0) {
			for(int i = 0; i < 3 ; i++) {
				Transform trnf = trnfMy.Find("Hero" + (i + 1));
				Transform trnfNum = trnf.Find("Num");
				if(nCurIdx == i) {
					trnfNum.gameObject.SetActive(true);
					UISprite uiSpr = trnfNum.GetComponent<UISprite>();
					uiSpr.spriteName = "pvpinfor_number_1";
					m_nArrOrdr[i] = 1;
					trnf.Find("Arrow").gameObject.SetActive(false);
				} else {
					trnfNum.gameObject.SetActive(false);
					m_nArrOrdr[i] = 0;
					trnf.Find("Arrow").gameObject.SetActive(true);
				}
			}

		} else {
			// On an odd click, choosing the first fighter again is ignored, and the click count is
			// not advanced. The sound has already played.
			if(m_nArrOrdr[nCurIdx] == 1) {
				return;
			}

			Transform trnf = trnfMy.Find("Hero" + (nCurIdx + 1));
			Transform trnfNum = trnf.Find("Num");
			trnfNum.gameObject.SetActive(true);
			UISprite uiSpr = trnfNum.GetComponent<UISprite>();
			uiSpr.spriteName = "pvpinfor_number_2";
			trnf.Find("Arrow").gameObject.SetActive(false);
			m_nArrOrdr[nCurIdx] = 2;

			// The one remaining unassigned hero becomes third. Clicking Hero3 and then Hero1 gives
			// [0,0,1], then [2,0,1], then [2,3,1].
			for(int i = 0; i < 3; i++) {
				if(m_nArrOrdr[i] == 0) {
					trnf = trnfMy.Find("Hero" + (i + 1));
					trnfNum = trnf.Find("Num");
					trnfNum.gameObject.SetActive(true);
					uiSpr = trnfNum.GetComponent<UISprite>();
					uiSpr.spriteName = "pvpinfor_number_3";
					trnf.Find("Arrow").gameObject.SetActive(false);
					m_nArrOrdr[i] = 3;
				}
			}
		}

		m_nClkCnt++;
	}
}
