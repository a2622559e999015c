/*
 * Drives the scene where the player looks at another account. It asks CGameProxy for that
 * account's data, places up to nine hero models at fixed anchors (three teams of three), and
 * tweens the camera between three team positions. It also fills NGUI labels for the account, a
 * paged friend list of five rows per page, and the support and summon menu cards. Replies come
 * back through CGameProxy events, which are subscribed in Start and removed in OnDestroy;
 * AddFriend and DelFriend add one-shot handlers that unsubscribe themselves. The button methods
 * read state that the reply handlers write (m_acntVO, m_teamList, m_nTeamIdx, m_sArrFOF), so they
 * depend on a FriendInfoFinish reply having arrived first.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Net;
using System.Collections.Generic;

public class CVisitController : MonoBehaviour
{
	/// <summary>
	/// Camera targets, one per team and indexed by m_nTeamIdx (0 to 2); used as TweenPosition
	/// endpoints.
	/// </summary>
	private Vector3[] m_v3PosCam;
	/// <summary>
	/// Nine model anchors laid out as team * 3 + slot, so Pos01..Pos03 are team 0 and Pos21..Pos23
	/// are team 2.
	/// </summary>
	private Transform[] m_arrPos;
	private Transform[] m_arrTrnf;
	private Transform m_trnfTopUI;
	private Transform m_trnfRoot;
	private Transform m_trnfWindow;
	/// <summary>
	/// One-based page of the friend list; each page covers five entries of m_sArrFOF.
	/// </summary>
	private int m_nPage = 1;
	/// <summary>
	/// Currently shown team, kept in 0..2 by the wrap-around in ChangeTeamLeft and ChangeTeamRight.
	/// </summary>
	private int m_nTeamIdx;
	private Transform m_trnfPanelFade;
	/// <summary>
	/// Holds m_nScene while help is open, so CloseHelp can restore it.
	/// </summary>
	private int m_nOldScene;
	/// <summary>
	/// Controls what GoBack does: 0 loads the previous scene, 90 closes help, and 99 (set just
	/// before any scene load) makes Back do nothing.
	/// </summary>
	private int m_nScene;

	/// <summary>
	/// Jagged [team][slot] hero table from the last FriendInfoFinish reply; a null entry is an
	/// empty slot.
	/// </summary>
	private CHeroVO[][] m_teamList;
	/// <summary>
	/// Visited account; null before the first reply and after GoRandom, which
	/// FriendInfoFinishHandler uses to decide on the initial camera tween.
	/// </summary>
	private CAccountVO m_acntVO;
	/// <summary>
	/// Each entry is split on '`' into fields: [0] account number, [1] image URL, [2] value passed
	/// to GetLevel, [3] time as "yyyy-MM-dd HH:mm:ss", [4] heart sprite suffix.
	/// </summary>
	private string[] m_sArrFOF;
	private Transform m_trnfSmnPrf;
	private AudioClip m_acSmn;
	private AssetBundle m_bundleTuto;
	/// <summary>
	/// Help paging state: page count, current one-based page, and which help set is shown (only set
	/// 0 is drawn by ProcessHelp).
	/// </summary>
	private int m_nMaxPg;
	private int m_nCurPg;
	private int m_nHelpDv;
	
	/// <summary>
	/// Follows the BGM setting: "N" stops the GameController's AudioSource; any other value starts
	/// it if it is not already playing.
	/// </summary>
	private void Awake() {
		if(CGameProxy.Instance.BGM == "N")
			GameObject.Find("GameController").audio.Stop();
		else {
			if(!GameObject.Find("GameController").audio.isPlaying)
				GameObject.Find("GameController").audio.Play();
		}
	}

	/// <summary>
	/// Caches scene objects by name, loads the summon effect, its sound and the help bundle, then
	/// subscribes to the proxy events before sending the first request, so the handler is in place
	/// when the reply comes back.
	/// </summary>
	private void Start()
	{
		m_v3PosCam = new Vector3[3] {
			new Vector3( -0.1f, 4.409987f, 13.59213f),
			new Vector3( -6.76f, 4.409987f, 10.59213f),
			new Vector3(-14.95f, 4.409987f, 13.59213f)
		};

		// Both arrays hold nine items to match three teams of three slots.
		m_arrPos = new Transform[9];
		m_arrTrnf = new Transform[9];

		// The order of these assignments sets the index layout that FriendInfoFinishHandler reads
		// with i / 3 and i % 3.
		m_arrPos[0] = GameObject.Find("Pos01").transform;
		m_arrPos[1] = GameObject.Find("Pos02").transform;
		m_arrPos[2] = GameObject.Find("Pos03").transform;

		m_arrPos[3] = GameObject.Find("Pos11").transform;
		m_arrPos[4] = GameObject.Find("Pos12").transform;
		m_arrPos[5] = GameObject.Find("Pos13").transform;

		m_arrPos[6] = GameObject.Find("Pos21").transform;
		m_arrPos[7] = GameObject.Find("Pos22").transform;
		m_arrPos[8] = GameObject.Find("Pos23").transform;

		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfWindow = m_trnfRoot.Find("PanelWindow");
		m_trnfPanelFade = m_trnfRoot.Find("PanelFade");

		AssetBundle bundle = CGameProxy.Instance.GetAssetBundle ("Effects001.unity3d");
		m_trnfSmnPrf = (bundle.Load ("friend_call_FX", typeof(Transform))) as Transform;

		bundle = CGameProxy.Instance.GetAssetBundle ("Sounds001.unity3d");
		m_acSmn = (bundle.Load ("001_main_friendcall_001", typeof(AudioClip))) as AudioClip;	
		
		// Kept as a field because the help atlases are loaded from it on demand in
		// ChangeHelpBackgroundImage and ChangeHelpForegroundText.
		m_bundleTuto = CGameProxy.Instance.GetAssetBundle ("Tuto001.unity3d");

		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;

		CGameProxy.Instance.FriendInfoFinish      += FriendInfoFinishHandler;
		CGameProxy.Instance.SupportHeroFinish     += SupportHeroFinishHandler;
		CGameProxy.Instance.SummonFriendHeroFinish += SummonFriendHeroFinishHandler;

		GetFriendHeroList();
	}

	/// <summary>
	/// Removes the same four handlers added in Start so the proxy does not call into this destroyed
	/// component; the null check covers a proxy that no longer exists.
	/// </summary>
	private void OnDestroy()
	{
		if (CGameProxy.Instance != null) {
			CGameProxy.Instance.SummonFriendHeroFinish -= SummonFriendHeroFinishHandler;
			CGameProxy.Instance.SupportHeroFinish -= SupportHeroFinishHandler;
			CGameProxy.Instance.FriendInfoFinish      -= FriendInfoFinishHandler;

			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
		}
	}

	private void GetFriendHeroList() {
		CGameProxy.Instance.GetFriendInfoByUserId();
	}

	/// <summary>
	/// Stores the reply and resets the list to page 1, then redraws the remaining ticket count as
	/// MaxUseCount minus MercUseCount (for example 5 - 2 shows "3").
	/// </summary>
	private void SupportHeroFinishHandler(CAccountVO acntVO, string sIn, string sOut, string[] sArrFOF) {
		m_acntVO  = acntVO;
		m_sArrFOF = sArrFOF;
		m_nPage = 1;

		m_trnfWindow.Find("Menu/UseCnt/Cnt").GetComponent<UILabel>().text = string.Format("{0}",
			CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);

		// Relation 1 enables both menu buttons, and type "S" plays the summon effect on the
		// support card.
		UpdateButtons(1, sIn, sOut, "S");
		UpdateFOF();
	}

	/// <summary>
	/// Same refresh as the support reply, plus the rent label as "remaining / max" (max 3 with 1
	/// rented shows "2 / 3"); type "M" plays the effect on the summon card.
	/// </summary>
	private void SummonFriendHeroFinishHandler(CAccountVO acntVO, int nRel, string sIn, string sOut, string[] sArrFOF) {
		m_acntVO  = acntVO;
		m_sArrFOF = sArrFOF;
		m_nPage = 1;

		m_trnfWindow.Find ("Menu/UseCnt/Cnt").GetComponent<UILabel> ().text
		= string.Format ("{0}", CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);

		m_trnfWindow.Find("Rent/Label").GetComponent<UILabel>().text = (acntVO.AccountLevelVO.MaxRentCount - acntVO.MercRentCount) + " / " + acntVO.AccountLevelVO.MaxRentCount;

		UpdateButtons(nRel, sIn, sOut, "M");
		UpdateFOF();
	}

	/// <summary>
	/// Builds the whole page for a new account: models, account panel, friend button state, team
	/// cards, menu cards and friend list.
	/// </summary>
	private void FriendInfoFinishHandler(CAccountVO acntVO, CHeroVO[][] teamHero, int nFrndRel, string sIn, string sOut, string[] sArrFOF) {
		m_sArrFOF = sArrFOF;
		m_nPage = 1;
	
		AssetBundle bundle = CGameProxy.Instance.GetAssetBundle ("Characters001.unity3d");

		// i runs 0..8 and maps to team i / 3 and slot i % 3; for example i = 5 is team 1, slot 2,
		// which is anchor Pos13. Only non-null heroes replace an anchor's first child.
		for (int i = 0; i < 9; i++) {
			if (teamHero [i / 3] [i % 3] != null) {
				if (m_arrPos[i].childCount > 0) {
					// Destroy is deferred to the end of the frame, so the old model still exists
					// while the new one is created.
					Destroy (m_arrPos [i].GetChild (0).gameObject);
				}				

				m_arrTrnf[i] = Instantiate (teamHero [i / 3][i % 3].CharacterPrefab, m_arrPos[i].position, m_arrPos[i].rotation) as Transform;
				// Turns the model 180 degrees around Y.
				m_arrTrnf[i].eulerAngles = new Vector3(0,180,0);
				m_arrTrnf[i].parent = m_arrPos[i];

				// The shadow sits 0.02 units above the model's position and is laid flat by the 90
				// degree X rotation before it is parented to the model.
				Transform trnfShadow = Instantiate (Resources.Load ("CharShadow", typeof(Transform)), new Vector3 (m_arrTrnf [i].position.x, m_arrTrnf [i].position.y + 0.02f, m_arrTrnf [i].position.z), m_arrTrnf [i].rotation) as Transform;
				trnfShadow.eulerAngles = new Vector3 (90, 0, 0);
				trnfShadow.localScale = new Vector3 (1.1f, 1.1f, 1.1f);
				trnfShadow.parent = m_arrTrnf [i];
			}
		}

		Transform trnfAcnt = m_trnfWindow.Find("Account");

		trnfAcnt.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", acntVO.Level) + acntVO.Nickname;
		m_trnfWindow.Find("Rent/Label").GetComponent<UILabel>().text = (acntVO.AccountLevelVO.MaxRentCount - acntVO.MercRentCount) + " / " + acntVO.AccountLevelVO.MaxRentCount;
		m_trnfWindow.Find("Menu/UseCnt/Cnt").GetComponent<UILabel>().text = string.Format("{0}",
			CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);

		// An empty string or the literal text "null" both fall back to the placeholder image.
		if (acntVO.ProfileImage != string.Empty && acntVO.ProfileImage != "null") {
			trnfAcnt.Find("Image").gameObject.SetActive(false);
			trnfAcnt.Find("Texture").gameObject.SetActive(true);
		
			StartCoroutine(LoadImage(trnfAcnt.Find("Texture").GetComponent<UITexture>(), acntVO.ProfileImage));
		}
		else {
			trnfAcnt.Find("Image").gameObject.SetActive(true);
			trnfAcnt.Find("Texture").gameObject.SetActive(false);
		}

		m_nTeamIdx = acntVO.ActiveTeam;

		if (m_acntVO == null) {
			TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
			
			tp.to = m_v3PosCam [m_nTeamIdx];
			tp.enabled = true;
		}
		
		m_teamList = teamHero;
		m_acntVO   = acntVO;

		// Restarts the fade sprite's alpha tween from its first value.
		TweenAlpha ta = m_trnfPanelFade.Find ("Sprite").GetComponent<TweenAlpha> ();
		ta.ResetToBeginning ();
		ta.enabled = true;
		
		// A relation above 1 offers AddFriend, while 0 or 1 offer DelFriend; the same number picks
		// the heart sprite "ico_heart_N".
		if (nFrndRel > 1) {
			m_trnfWindow.Find ("Account/AddFriend").gameObject.SetActive (true);
			m_trnfWindow.Find ("Account/DelFriend").gameObject.SetActive (false);
		
		} else {
			m_trnfWindow.Find ("Account/AddFriend").gameObject.SetActive (false);
			m_trnfWindow.Find ("Account/DelFriend").gameObject.SetActive (true);
		}

		m_trnfWindow.Find("Account/Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + nFrndRel;
		
		ChangeTeamTweenFinish ();
		UpdateButtons (nFrndRel, sIn, sOut, string.Empty);
		UpdateFOF ();
	}

	/// <summary>
	/// Moves back one page, clamped at page 1.
	/// </summary>
	public void GoLeft() {
		--m_nPage;
		if (m_nPage == 0)
			m_nPage = 1;
		
		UpdateFOF();
	}
	
	/// <summary>
	/// Integer division gives the page count; 11 entries gives (10 / 5) + 1 = 3, 10 entries gives
	/// 2, and an empty array gives 1.
	/// </summary>
	public void GoRight() {
		int nMaxPage = ((m_sArrFOF.Length - 1) / 5) + 1;

		++m_nPage;
		if (m_nPage > nMaxPage)
			m_nPage = nMaxPage;
		
		UpdateFOF();
	}
	
	/// <summary>
	/// Fills the five row objects Frnd0..Frnd4 for the current page, or shows NoFrnd when the list
	/// is null or empty.
	/// </summary>
	private void UpdateFOF() {
		Transform trnf = m_trnfWindow.Find ("Friends");

		if (m_sArrFOF != null && m_sArrFOF.Length > 0) {
			trnf.Find ("NoFrnd").gameObject.SetActive (false);

			// Page 2 starts at index 5; row name = "Frnd" + (i - nStIdx), so index 7 is drawn in
			// Frnd2.
			int nStIdx = (m_nPage - 1) * 5;
			for (int i = nStIdx; i < nStIdx + 5; i++) {
				if (i < m_sArrFOF.Length) {
					string[] sArrFRI = m_sArrFOF[i].Split('`');
					
					Transform trnfFrnd = trnf.Find("Frnd" + (i - nStIdx));
					
					string sUrl = sArrFRI[1];
					if (sUrl == string.Empty || sUrl == "null") {
						trnfFrnd.Find("Image").gameObject.SetActive(true);
						trnfFrnd.Find("Texture").gameObject.SetActive(false);
					}
					
					else {
						trnfFrnd.Find("Image").gameObject.SetActive(false);
						trnfFrnd.Find("Texture").gameObject.SetActive(true);
						
						StartCoroutine (LoadImage (trnfFrnd.Find ("Texture").GetComponent<UITexture> (), sUrl));
					}
					
					trnfFrnd.Find ("Level").GetComponent<UILabel> ().text = 
								string.Format ("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel (int.Parse (sArrFRI [2])));
					
					// The time must match the exact pattern, and the null provider means the
					// current culture is used.
					trnfFrnd.Find("Time").GetComponent<UILabel>().text = GetLastUpdateDate(DateTime.ParseExact(sArrFRI[3], "yyyy-MM-dd HH:mm:ss", null));

					// The player's own account gets the home mark instead of a heart.
					if (long.Parse(sArrFRI[0]) == CGameProxy.Instance.AccountNo)
						trnfFrnd.Find("Mark").GetComponent<UISprite>().spriteName = "my_home";
					else
						trnfFrnd.Find("Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + sArrFRI[4];
					
					trnfFrnd.gameObject.SetActive(true);
				} else {
					// Rows past the end are hidden; for example 7 entries on page 2 shows Frnd0
					// and Frnd1 and hides Frnd2 to Frnd4.
					trnf.Find ("Frnd" + (i - nStIdx)).gameObject.SetActive (false);
				}
			}
		}
		
		else {
			trnf.Find ("NoFrnd").gameObject.SetActive (true);

			for (int i = 0; i < 5; i++) {
				trnf.Find ("Frnd" + i).gameObject.SetActive (false);
			}
		}

		// The title shows the total number of entries, not the count on the current page.
		trnf.Find ("Title/Label").GetComponent<UILabel> ().text = string.Format ("My Comrades {0}",
				m_sArrFOF != null ? m_sArrFOF.Length : 0);
	}
	
	/// <summary>
	/// The last character of the clicked trigger's name is the row digit 0..4; for example row 3 on
	/// page 2 reads entry 8. Clicking the player's own row does nothing; any other row stores the
	/// account id and reloads this scene.
	/// </summary>
	public void GoVisit() {
		int nGoIdx = int.Parse (UIEventTrigger.current.name.Substring (UIEventTrigger.current.name.Length - 1));
		long lAcntNo = long.Parse(m_sArrFOF [((m_nPage - 1) * 5) + nGoIdx].Split('`') [0]);
		
		if (lAcntNo == CGameProxy.Instance.AccountNo)
			return;
		
		m_nScene = 99;

		CGameProxy.Instance.VisitedUserId = lAcntNo.ToString();
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}

	/// <summary>
	/// sIn and sOut are ':'-separated hero records; the fields used are [3] mark, [4] used flag,
	/// [5] enchant, [6] level, [8] image name and [9] max enchant. The records are indexed only
	/// when they are non-empty.
	/// </summary>
	private void UpdateButtons(int nRel, string sIn, string sOut, string sType) {
		string[] sArrIn  = sIn.Split(':');
		string[] sArrOut = sOut.Split(':');

		Transform trnfMenu = m_trnfWindow.Find("Menu");

		// Resets to the default state, with both cards hidden and both buttons shown, before the
		// relation branches below override it.
		trnfMenu.Find ("ItemSupport").gameObject.SetActive (false);
		trnfMenu.Find ("ItemSummon").gameObject.SetActive (false);

		trnfMenu.Find ("Support").gameObject.SetActive (true);
		trnfMenu.Find ("Summon").gameObject.SetActive (true);

		// Relation 0 allows only summon, relation 1 allows both summon and support, and any other
		// value disables both buttons.
		if (nRel == 0) {
			trnfMenu.Find ("Support").GetComponent<UIButton> ().isEnabled = false;
			trnfMenu.Find ("Support/Support_FX").gameObject.SetActive(false);
			trnfMenu.Find ("Summon").GetComponent<UIButton> ().isEnabled = true;
			trnfMenu.Find ("Summon/Summon_FX").gameObject.SetActive(true);

			// An existing summoned hero replaces the Summon button with its card.
			if (sIn != string.Empty) {
				trnfMenu.Find ("Summon").gameObject.SetActive (false);

				DisplayHero(trnfMenu.Find("ItemSummon/Charc"), int.Parse(sArrIn[6]), int.Parse(sArrIn[5]), int.Parse(sArrIn[9]),
						sArrIn[8], sArrIn[3], sArrIn[4], "IN");
				trnfMenu.Find ("ItemSummon").gameObject.SetActive (true);

				if(sType == "M") {
					// The effect is parented to the card at local (80, -40, 0) and removed after
					// 0.5 seconds.
					Transform trnfSmn = Instantiate (m_trnfSmnPrf, trnfMenu.Find("ItemSummon").position, Quaternion.identity) as Transform;
					trnfSmn.parent = trnfMenu.Find ("ItemSummon");
					trnfSmn.localPosition = new Vector3(80,-40,0);
					Destroy (trnfSmn.gameObject, 0.5f);
					
					PlaySound (1);	
				}
			}
		}
		
		else if (nRel == 1) {
			trnfMenu.Find ("Support").GetComponent<UIButton> ().isEnabled = true;
			trnfMenu.Find ("Support/Support_FX").gameObject.SetActive(true);
			trnfMenu.Find ("Summon").GetComponent<UIButton> ().isEnabled = true;
			trnfMenu.Find ("Summon/Summon_FX").gameObject.SetActive(true);

			if (sIn != string.Empty) {
				trnfMenu.Find ("Summon").gameObject.SetActive (false);

				DisplayHero(trnfMenu.Find("ItemSummon/Charc"), int.Parse(sArrIn[6]), int.Parse(sArrIn[5]), int.Parse(sArrIn[9]),
						sArrIn[8], sArrIn[3], sArrIn[4], "IN");
				trnfMenu.Find ("ItemSummon").gameObject.SetActive (true);
				
				if(sType == "M") {
					Transform trnfSmn = Instantiate (m_trnfSmnPrf, trnfMenu.Find("ItemSummon").position, Quaternion.identity) as Transform;
					trnfSmn.parent = trnfMenu.Find ("ItemSummon");
					trnfSmn.localPosition = new Vector3(80,-40,0);
					Destroy (trnfSmn.gameObject, 0.5f);
					
					PlaySound (1);	
				}
			}
			
			// Only relation 1 reaches this branch, so only then does the supported hero's card
			// appear.
			if (sOut != string.Empty) {
				trnfMenu.Find ("Support").gameObject.SetActive (false);

				DisplayHero(trnfMenu.Find("ItemSupport/Charc"), int.Parse(sArrOut[6]), int.Parse(sArrOut[5]), int.Parse(sArrOut[9]),
						sArrOut[8], sArrOut[3], sArrOut[4], "OUT");
				trnfMenu.Find ("ItemSupport").gameObject.SetActive (true);

				if(sType == "S") {
					Transform trnfSmn = Instantiate (m_trnfSmnPrf, trnfMenu.Find("ItemSupport").position, Quaternion.identity) as Transform;
					trnfSmn.parent = trnfMenu.Find ("ItemSupport");
					trnfSmn.localPosition = new Vector3(80,-40,0);
					Destroy (trnfSmn.gameObject, 0.5f);
				
					PlaySound (1);	
				}
			}
		}
		
		else { 
			trnfMenu.Find ("Support").GetComponent<UIButton> ().isEnabled = false;
			trnfMenu.Find ("Support/Support_FX").gameObject.SetActive(false);
			trnfMenu.Find ("Summon").GetComponent<UIButton> ().isEnabled = false;
			trnfMenu.Find ("Summon/Summon_FX").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sound id 1 plays the summon clip; any other id plays nothing, and the SOUND setting "N"
	/// mutes all of them.
	/// </summary>
	private void PlaySound(int nEff) {
		if (CGameProxy.Instance.SOUND == "N")
			return;
		
		switch(nEff) {
		case 1:
			audio.PlayOneShot (m_acSmn);
			break;
		}
	}

	/// <summary>
	/// All depths are relative to the parent sprite depth d. With d = 10: portrait 11, level 12,
	/// frame 29, mark 30, stars 30 to 36, dim 60.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, int nLvl, int nEnch, int nMaxEnch, string sImgNm, string sMark, string sUseYn, string sType) {
		int nDepth = trnfCharc.parent.GetComponent<UISprite> ().depth;

		UISprite uis = trnfCharc.GetComponent<UISprite> ();
		
		// The atlas is chosen by the first three characters of the image name, so the name must be
		// at least three characters long.
		uis.atlas = Resources.Load ("UICharacter" + sImgNm.Substring (0, 3), typeof(UIAtlas)) as UIAtlas;
		uis.spriteName = sImgNm;
		uis.depth = nDepth + 1;
		
		trnfCharc.Find("Lv").gameObject.SetActive (true);
		UILabel lbl = trnfCharc.Find ("Lv").GetComponent<UILabel> ();
		lbl.text = "Lv" + nLvl;
		lbl.depth = nDepth + 2;
		
		// Star slots S1..S7. The first nMaxEnch are shown and the first nEnch are filled; max 5
		// with enchant 3 fills S1 to S3, shows empty S4 and S5, and hides S6 and S7.
		for (int j = 0; j < 7; j++) {
			Transform trnfStar = trnfCharc.Find ("S" + (j + 1));
			
			if (j < nMaxEnch) {
				trnfStar.gameObject.SetActive(true);
				
				UISprite uiStar = trnfStar.GetComponent<UISprite>();
				uiStar.depth = nDepth + (20 + j);
				
				if (j < nEnch) {
					uiStar.spriteName = "ico_star";
				} else {
					uiStar.spriteName = "ico_star_bg";
				}
			} else {
				trnfStar.gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find ("Frame").GetComponent<UISprite> ().depth = nDepth + 19;
		
		Debug.Log ("sMark : " + sMark);
		
		// "IN" cards use the "ico_hero_" prefix and others use "ico_hero_out_"; the mark is
		// lower-cased in both cases.
		if (sType == "IN") {
			trnfCharc.parent.Find ("Mark").GetComponent<UISprite> ().spriteName = "ico_hero_" + sMark.ToLower ();
		} else {
			trnfCharc.parent.Find ("Mark").GetComponent<UISprite> ().spriteName = "ico_hero_out_" + sMark.ToLower ();
		}
		
		
		trnfCharc.parent.Find ("Mark").GetComponent<UISprite> ().depth = nDepth + 20;
		trnfCharc.parent.Find ("Dim").GetComponent<UISprite> ().depth = nDepth + 50;
		
		// Only "Y" shows the dim overlay.
		if (sUseYn == "Y") {
			trnfCharc.parent.Find ("Dim").gameObject.SetActive (true);
		}
		
		else {
			trnfCharc.parent.Find ("Dim").gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// The checks run in order and stop at the first one that fails: the player must have at least
	/// one hero in any team, tickets must remain, and the friend must be able to receive. Only then
	/// is the request sent, and the reply arrives in SupportHeroFinishHandler.
	/// </summary>
	public void SupportHero() {
		bool bTeamEx = false;
	
		for(int j=0; j<3; j++) {
			for(int k=0; k<3; k++) {
				if(CGameProxy.Instance.TeamAllList [j][k] != null) {
					bTeamEx = true;
					break;
				}
			}
			
			if(bTeamEx)
				break;
		}
		
		if (!bTeamEx) {
			Alert("The Comrade hero is not available.");
			return;
		}
		
		if(CGameProxy.Instance.AccountLevelVO.MaxUseCount == CGameProxy.Instance.MercUseCount) {
			Alert("No more Comrade Ticket.");
			return;
		}
		
		if (m_acntVO.AccountLevelVO.MaxRcvCount == m_acntVO.MercRcvCount) {
			Alert("The friend cannot receive more supports.");
			return;
		}
		
		CGameProxy.Instance.SupportHero(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// Disables the pressed button so it cannot be tapped again, and re-enables it on every failed
	/// check. The friend's selected team needs at least one hero, tickets must remain, and the
	/// friend must have rents left.
	/// </summary>
	public void SummonFriendHero() {
		UIButton.current.isEnabled = false;
		bool bNotEx = true;
		
		for(int i=0; i<3; i++) {
			if(m_teamList[m_nTeamIdx][i] != null) { bNotEx = false; break; }
		}
		
		if(bNotEx) {
			Alert ("You friend has no team formed.");
			UIButton.current.isEnabled = true;
			return;
		}
		
		if(CGameProxy.Instance.AccountLevelVO.MaxUseCount == CGameProxy.Instance.MercUseCount) {
			Alert ("No more Comrade Ticket.");
			UIButton.current.isEnabled = true;
			return;
		}
		
		if(m_acntVO.AccountLevelVO.MaxRentCount == m_acntVO.MercRentCount) {
			Alert ("No more Comrade heroes to summon today.");
			UIButton.current.isEnabled = true;
			return;
		}

		CGameProxy.Instance.SummonFriendHero(m_acntVO.AccountNo, m_nTeamIdx);
	}

	/// <summary>
	/// The handler is added just before the request and removes itself when the reply arrives.
	/// </summary>
	public void AddFriend() {
		CGameProxy.Instance.AddFriendFinish += AddFriendFinishHandler;
		CGameProxy.Instance.AddFriend(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// nRet 1 means added, -1 already a friend, -2 list full; any other code restores the buttons
	/// without an alert.
	/// </summary>
	private void AddFriendFinishHandler(int nRet, int nRel, string sIn, string sOut) {
		CGameProxy.Instance.AddFriendFinish -= AddFriendFinishHandler;
		
		if (nRet == 1) {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(false);
			m_trnfWindow.Find ("Account/DelFriend").gameObject.SetActive (true);
			m_trnfWindow.Find("Account/Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + nRel;
			UpdateButtons(nRel, sIn, sOut, string.Empty);
			
			Alert ("A friend has been added.");
			
		} else {
			m_trnfWindow.Find ("Account/AddFriend").gameObject.SetActive (true);
			m_trnfWindow.Find ("Account/DelFriend").gameObject.SetActive (false);

			if (nRet == -1)
				Alert ("Already in the friend list.");
			
			else if (nRet == -2)
				Alert ("Your friend list is full.");

		}
	}

	public void DelFriend() {
		CGameProxy.Instance.DelFriendFinish += DelFriendFinishHandler;
		CGameProxy.Instance.DelFriend(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// On success the menu is redrawn with empty hero records, so both cards stay hidden for the
	/// new relation.
	/// </summary>
	private void DelFriendFinishHandler(int nRet, int nRel) {
		CGameProxy.Instance.DelFriendFinish -= DelFriendFinishHandler;
		
		if (nRet == 1) {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(true);
			m_trnfWindow.Find ("Account/DelFriend").gameObject.SetActive (false);
			m_trnfWindow.Find ("Account/Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + nRel;
			UpdateButtons(nRel, string.Empty, string.Empty, string.Empty);
			
			Alert ("Removed from the friend list.");

		} else {
			m_trnfWindow.Find ("Account/AddFriend").gameObject.SetActive (false);
			m_trnfWindow.Find ("Account/DelFriend").gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Hides the fade sprite and rewinds its tween, so the next activation (as in GoRandom) plays
	/// from the start.
	/// </summary>
	public void ResetTweener() {
		UITweener uit = m_trnfPanelFade.Find ("Sprite").GetComponent<UITweener> ();
	
		uit.gameObject.SetActive (false);
		uit.ResetToBeginning ();
	}

	/// <summary>
	/// Hides the team cards, then tweens the camera from the current team to the next one, wrapping
	/// 2 to 0.
	/// </summary>
	public void ChangeTeamRight() {
		for (int i = 0; i < 3; i++) {
			m_trnfWindow.Find ("Charc" + (i + 1)).gameObject.SetActive (false);
		}

		TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
		tp.from = m_v3PosCam [m_nTeamIdx];

		++m_nTeamIdx;
		if(m_nTeamIdx > 2)
			m_nTeamIdx = 0;
		
		tp.to = m_v3PosCam [m_nTeamIdx];
		tp.ResetToBeginning ();
		tp.enabled = true;

		// The cards are redrawn right away rather than when the camera tween ends.
		ChangeTeamTweenFinish ();
	}
	
	/// <summary>
	/// Same as ChangeTeamRight in the other direction, wrapping 0 to 2.
	/// </summary>
	public void ChangeTeamLeft() {
		for (int i = 0; i < 3; i++) {
			m_trnfWindow.Find ("Charc" + (i + 1)).gameObject.SetActive (false);
		}

		TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
		tp.from = m_v3PosCam [m_nTeamIdx];
		
		--m_nTeamIdx;
		if(m_nTeamIdx < 0)
			m_nTeamIdx = 2;
		
		tp.to = m_v3PosCam [m_nTeamIdx];
		tp.ResetToBeginning ();
		tp.enabled = true;
		
		ChangeTeamTweenFinish ();
	}

	public CHeroVO[] GetTeamList(int nTeamNo) {
		return m_teamList[nTeamNo];
	}

	/// <summary>
	/// Marks the selected Team1..Team3 tab as "deck_on" and fills Charc1..Charc3 from that team's
	/// three slots, hiding cards for empty slots.
	/// </summary>
	public void ChangeTeamTweenFinish() {
		CHeroVO[] heroList = GetTeamList (m_nTeamIdx);
	
		for (int i = 0; i < 3; i++) {
			Transform trnfCharc = m_trnfWindow.Find ("Charc" + (i + 1));
			Transform trnf      = m_trnfWindow.Find ("Team" + (i + 1));
			
			if(m_nTeamIdx == i) {
				trnf.GetComponent<UISprite>().spriteName = "deck_on";
			}
			
			else {
				trnf.GetComponent<UISprite>().spriteName = "deck_off";
			}
			
			if(heroList[i] != null) {
				trnfCharc.gameObject.SetActive(true);
				trnfCharc.gameObject.SetActive(true);

				TweenAlpha ta = trnfCharc.GetComponent<TweenAlpha>();
				ta.ResetToBeginning();
				ta.enabled = true;

				trnfCharc.Find("Lvl").GetComponent<UILabel>().text = "Lv" + heroList[i].Level;
				trnfCharc.Find("Nm").GetComponent<UILabel>().text  = heroList[i].HeroName;
				
				for (int j = 0; j < 7; j++) {
					Transform trnfStar = trnfCharc.Find("S" + (j + 1));
					
					if(j == 0) {
						UIAnchor uia = trnfStar.GetComponent<UIAnchor>();
						
						// Shifts the first star's anchor left by 0.28 per extra star; MaxEnchant 5
						// gives an offset of -1.12.
						uia.relativeOffset.x = (float)(heroList[i].MaxEnchant - 1) * -0.28f;
					}
					
					if(j < heroList[i].MaxEnchant) {
						trnfStar.gameObject.SetActive(true);
						
						UISprite uiStar = trnfStar.GetComponent<UISprite>();
						
						if(j < heroList[i].Enchant) {
							uiStar.spriteName = "ico_star";
						} else {
							uiStar.spriteName = "ico_star_bg";
						}
					} else {
						trnfStar.gameObject.SetActive(false);
					}
				}
			}
			
			else {
				trnfCharc.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Shows the fade, clears the account and team data so the next reply is treated as a first
	/// load, and removes the models at once so the anchors are empty before asking for a random
	/// account.
	/// </summary>
	public void GoRandom() {
		m_trnfPanelFade.Find ("Sprite").gameObject.SetActive (true);
		m_teamList = null;
		m_acntVO   = null;
		
		for (int i = 0; i < m_arrPos.Length; i++) {
			if (m_arrPos [i].childCount > 0) {
				DestroyImmediate (m_arrPos [i].GetChild (0).gameObject);
			}
		}

		CGameProxy.Instance.GetRandomFriendInfo();
	}

	/// <summary>
	/// Escape, which is also the Android back key, goes through GoBack.
	/// </summary>
	private void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			GoBack ();
		}
	}

	/// <summary>
	/// Requires all three slots of the friend's selected team and all three of the player's
	/// TeamList slots to be filled. It then hands both sides to the proxy and loads the arena
	/// scene.
	/// </summary>
	public void GoPVP() {
		for(int i=0; i<3; i++) {
			if(m_teamList[m_nTeamIdx][i] == null) {
				Alert ("The friend is not ready to participate in Arena.");
				return;
			}
		}

		for(int i=0; i<3; i++) {
			if(CGameProxy.Instance.TeamList[i] == null) {
				Alert ("Please form Arena team to participate.");
				return;
			}
		}

		GameObject.Find("GameController").audio.Pause();
		m_nScene = 99;
		CGameProxy.Instance.FriendAccount  = m_acntVO;
		CGameProxy.Instance.FriendHeroList = m_teamList [m_nTeamIdx];
		CGameProxy.Instance.IsExPvp = true;
		CGameProxy.Instance.ExPvpDeck = CGameProxy.Instance.TeamList;
		
		CGameProxy.Instance.ExeLoadLevelAsync("a01_pvp");
	}

	/// <summary>
	/// Any scene value other than 0 or 90 is ignored, so Back does nothing once a scene load has
	/// begun.
	/// </summary>
	public void GoBack() {
		switch(m_nScene) {
		case 0:
			m_nScene = 99;
			CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);	
			break;
		case 90:
			CloseHelp();
			break;
		}
	}

	/// <summary>
	/// Caches by the URL's last path segment in temporaryCachePath, so ".../a/pic.jpg" becomes
	/// "pic.jpg". It reads that cached file first; on error it downloads the image, writes it to
	/// the cache and reads it back. A failed download leaves the texture unchanged.
	/// </summary>
	private IEnumerator LoadImage(UITexture uiTexure, string sUrl) {
		string[] sArrImg = sUrl.Split ('/');

		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
		yield return bmp;

		if (bmp.error != null) {
			bmp = new WWW(sUrl);
			yield return bmp;
			if (bmp.error != null)
				yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1], bmp.bytes);

			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
			yield return bmp;
		}
		
		uiTexure.mainTexture = bmp.texture;
	}

	/// <summary>
	/// Shows the message panel with the text pushed by the proxy.
	/// </summary>
	private void UpdateMessageHandler(string sCnts) {
		m_trnfRoot.Find ("PanelMessage/Message/Label").GetComponent<UILabel> ().text = sCnts;
		m_trnfRoot.Find ("PanelMessage/Message").gameObject.SetActive (true);
	}
	
	/// <summary>
	/// The part of the button name after ':' picks the help set; "Vst" gives 4 pages starting at
	/// page 1, and other names keep the earlier values. Setting m_nScene to 90 makes Back close
	/// help.
	/// </summary>
	public void OpenHelp() {
		Transform trnfWndw = m_trnfRoot.Find ("PanelHelp");
		
		switch (UIButton.current.name.Split (':') [1]) {
		case "Vst":
			m_nMaxPg = 4;
			m_nCurPg = 1;
			m_nHelpDv = 0;
			break;
		}
		
		if (m_nCurPg == m_nMaxPg) {
			trnfWndw.Find ("Bg/ButtonLeft").gameObject.SetActive (false);
			trnfWndw.Find ("Bg/ButtonRight").gameObject.SetActive (false);
		} else {
			trnfWndw.Find ("Bg/ButtonLeft").gameObject.SetActive (false);
			trnfWndw.Find ("Bg/ButtonRight").gameObject.SetActive (true);
		}
		
		ProcessHelp ();
		
		m_nOldScene = m_nScene;
		m_nScene = 90;
		
		trnfWndw.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Writes the page label, for example "2/4". The background is set only on page 1 and is kept
	/// for the later pages, while the text sprite "h_vst_txt" + page changes on every page.
	/// </summary>
	private void ProcessHelp() {
		Transform trnfWndw = m_trnfRoot.Find("PanelHelp");
		trnfWndw.Find ("Bg/Sprite/Label").GetComponent<UILabel> ().text = "" + m_nCurPg + "/" + m_nMaxPg;
		
		if (m_nHelpDv == 0) {
			switch (m_nCurPg) {
			case 1:
				ChangeHelpBackgroundImage("UIHelpVst", "h_vst_bg1");
				break;
			}
			
			ChangeHelpForegroundText ("UIHelpVst", "h_vst_txt" + m_nCurPg);
		}
	}
	
	private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm) {
		Transform trnfWndw = m_trnfRoot.Find ("PanelHelp");
		
		UISprite uis = trnfWndw.Find ("Bg/Scn").GetComponent<UISprite>();
		uis.atlas = m_bundleTuto.Load (sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uis.spriteName = sSprtNm;
	}
	
	private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm) {
		Transform trnfWndw = m_trnfRoot.Find ("PanelHelp");
		
		UISprite uis = trnfWndw.Find ("Bg/Scn/Des").GetComponent<UISprite>();
		uis.atlas = m_bundleTuto.Load (sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uis.spriteName = sSprtNm;
	}
	
	/// <summary>
	/// Clamps the page at 1, then shows Left only above page 1 and Right only below the last page.
	/// </summary>
	public void GoHelpPrev() {
		m_nCurPg-- ;
		
		if (m_nCurPg < 1)
			m_nCurPg = 1;
		
		if (m_nCurPg == 1) {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonLeft").gameObject.SetActive (false);
		} else {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonLeft").gameObject.SetActive (true);
		}
		
		if (m_nCurPg < m_nMaxPg) {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonRight").gameObject.SetActive (true);
		} else {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonRight").gameObject.SetActive (false);
		}
		
		ProcessHelp ();
	}
	
	/// <summary>
	/// Clamps the page at m_nMaxPg, with the same button visibility rules as GoHelpPrev.
	/// </summary>
	public void GoHelpNext() {
		m_nCurPg++ ;
		
		if (m_nCurPg > m_nMaxPg)
			m_nCurPg = m_nMaxPg;
		
		if (m_nCurPg == 1) {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonLeft").gameObject.SetActive (false);
		} else {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonLeft").gameObject.SetActive (true);
		}
		
		if (m_nCurPg < m_nMaxPg) {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonRight").gameObject.SetActive (true);
		} else {
			m_trnfRoot.Find ("PanelHelp/Bg/ButtonRight").gameObject.SetActive (false);
		}
		
		ProcessHelp ();
	}
	
	/// <summary>
	/// Restores the scene value saved by OpenHelp, so Back works as it did before help was opened.
	/// </summary>
	public void CloseHelp() {
		Transform trnfWndw = m_trnfRoot.Find ("PanelHelp");
		trnfWndw.gameObject.SetActive (false);
		
		m_nScene = m_nOldScene;
	}
	
	/// <summary>
	/// Setting 99 before loading makes later Back presses do nothing.
	/// </summary>
	public void GoHome() {
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	public void GoPost() {
		m_nScene = 99;
		// Records this scene as PreviousSceneName, the value GoBack loads.
		CGameProxy.Instance.PreviousSceneName = "visit";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}	

	public void GoShopWing() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopWing("visit");
	}

	public void GoShopGold() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopGold("visit");
	}

	public void GoShopDiamond() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond("visit");
	}

	/// <summary>
	/// There is a single alert panel, so a second alert replaces the text of the first.
	/// </summary>
	public void Alert (string sMsg) {
		Transform trnf = m_trnfRoot.Find ("PanelAlert");
		trnf.gameObject.SetActive (true);

		UILabel uil = trnf.Find ("Bg/Sprite/Label").GetComponent<UILabel> ();
		uil.text = sMsg;
	}

	public void CloseAlert() {
		Transform trnf = m_trnfRoot.Find ("PanelAlert");
		trnf.gameObject.SetActive (false);
	}

	/// <summary>
	/// Uses the absolute elapsed time against the proxy clock, so past and future times read the
	/// same. Two days and five hours gives "2D  5H ", 90 minutes gives "1H  30M ", 42 minutes gives
	/// "42M ", and anything one minute or less is shown in seconds.
	/// </summary>
	public string GetLastUpdateDate(DateTime dtLstUpdDt) {
		TimeSpan ts = CGameProxy.Instance.CurrentDateTime - dtLstUpdDt;

		if (Math.Abs(ts.Days) > 0)
			return string.Format("{0}D ", Math.Abs(ts.Days)) + " "
				+ string.Format("{0}H ", Math.Abs(ts.Hours));
		
		else if (Math.Abs(ts.TotalHours) > 1)
			return string.Format("{0}H ", Math.Abs(ts.Hours)) + " "
				+ string.Format("{0}M ", Math.Abs(ts.Minutes));
		
		else if (Math.Abs(ts.TotalMinutes) > 1)
			return string.Format("{0}M ", Math.Abs(ts.Minutes));
		
		else
			return string.Format("{0}S ", Math.Abs(ts.Seconds));
	}
}
