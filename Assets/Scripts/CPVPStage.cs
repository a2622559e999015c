/*
 * Runs a best-of-three hero duel scene, from the entry request through each round to the final
 * result panel. Start either takes exhibition decks directly or asks the game proxy to start a
 * ranked match, whose reply arrives through StartPvpFinishHandler. Each round runs a coroutine
 * chain: show the round, load both fighters, then start play with a camera zoom. The round index,
 * per-round results and win/lose counters are shared state. AddGameResult writes them, and
 * GoNextState reads them to pick the next round or finish by saving the result (ranked) or showing
 * the panel at once (exhibition).
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CPVPStage : MonoBehaviour 
{
	/// <summary>
	/// Rounds per match; bounds the reorder in StartRound and the final-result loop, while the
	/// arrays below and SavePvpResult use three slots directly.
	/// </summary>
	private const int MAX_GM_CNT = 3;

	private Transform m_trnfRoot;

	private Transform m_trnfPlayer;
	/// <summary>
	/// Player heroes in play order, replaced by the proxy's deck at match start; slot m_nCurIdx is
	/// the current round's fighter.
	/// </summary>
	private CHeroVO[] m_arrHero = new CHeroVO[3];

	private Transform m_trnfEnemy;
	private CHeroVO[] m_arrEnemy = new CHeroVO[3];

	/// <summary>
	/// Per-round outcome: 1 for a player win, -1 for a loss, and the default 0 for a round that was
	/// never played.
	/// </summary>
	private int[] m_nArrRslt = new int[3];

	private bool m_bStart;
	private int m_nCnt;

	/// <summary>
	/// Zero-based round index, advanced only by GoNextState and read by the display coroutines and
	/// AddGameResult.
	/// </summary>
	private int m_nCurIdx;

	/// <summary>
	/// Used by GoNextState to end the match and by DisplayFinalResult to choose Victory or Defeat.
	/// </summary>
	private int m_nWinCnt;
	private int m_nLoseCnt;
	
	public CHeroVO[] HeroList
	{
		get
		{
			return m_arrHero;
		}
	}
	
	public CHeroVO[] EnemyList
	{
		get
		{
			return m_arrEnemy;
		}
	}
	
	/// <summary>
	/// Returns the live array, so callers see each result as AddGameResult writes it.
	/// </summary>
	public int[] ResultList
	{
		get
		{
			return m_nArrRslt;
		}
	}

	public int CurrentIndex
	{
		get
		{
			return m_nCurIdx;
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		// The clone is renamed because AddGameResult, DisplayFinalResult and StartNextPlay find
		// the controller with GameObject.Find("UI Root").
		m_trnfRoot = Instantiate(Resources.Load("UI Root Pvp", typeof(Transform)), new Vector3(0, 0, 0), Quaternion.identity) as Transform;
		m_trnfRoot.name = "UI Root";
	}

	void Start()
	{
		AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		Camera.main.audio.clip = bundle.Load("001_pvp_room_001", typeof(AudioClip)) as AudioClip;
		// Music is loaded either way but only plays when the proxy's BGM setting is "Y".
		if (CGameProxy.Instance.BGM == "Y")
		{
			Camera.main.audio.Play();
		}

		m_trnfPlayer = GameObject.Find("PVPPlayer").transform;
		m_trnfEnemy = GameObject.Find("PVPEnemy").transform;

		CGameProxy.Instance.StartPvpFinish += StartPvpFinishHandler;
		CGameProxy.Instance.SavePvpResultFinish += SavePvpResultFinishHandler;

		// Exhibition matches skip the server request and show round one at once; ranked entry
		// passes 0 on the ticket path and 1 on the diamond path in GoPvpUseDia.
		if (CGameProxy.Instance.IsExPvp == true)
		{
			m_arrHero = CGameProxy.Instance.ExPvpDeck;
			m_arrEnemy = CGameProxy.Instance.FriendHeroList;

			StartCoroutine("StartDisplayRound");
		}
		else
		{
			if (CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.CurrentAppCount == 0)
			{
				CPVPUIController ctrl = m_trnfRoot.GetComponent<CPVPUIController>();
				ctrl.Confirm("Not enough Arena Tickets. Spend 1 Diamond to enter?");
			}
			else
			{
				CGameProxy.Instance.StartPvp(0);
			}
		}
	}
	
	public void GoPvpUseDia()
	{
		CPVPUIController ctrl = m_trnfRoot.GetComponent<CPVPUIController>();
		// At least one diamond is required; otherwise only an alert is shown and no request is
		// sent.
		if (CGameProxy.Instance.CurrentDiamond < 1)
		{
			ctrl.Alert("Not enough Diamonds.");
			return;
		}

		CGameProxy.Instance.StartPvp(1);
	}
	
	void OnDestroy()
	{
		if(CGameProxy.Instance != null)
		{
			CGameProxy.Instance.SavePvpResultFinish -= SavePvpResultFinishHandler;
			CGameProxy.Instance.StartPvpFinish -= StartPvpFinishHandler;
		}
	}

	/// <summary>
	/// The idle flag wins over a null enemy list; only a non-idle reply with enemies sets up both
	/// decks.
	/// </summary>
	private void StartPvpFinishHandler(CHeroVO[] enmyHeroList, bool bIdel)
	{
		CPVPUIController ctrl = m_trnfRoot.GetComponent<CPVPUIController>();
		if (bIdel == true)
		{
			ctrl.DisplayIdle();
		}
		else if (enmyHeroList == null)
		{
			ctrl.DisplayNoEnemy();
		}
		else
		{
			// Array.Clone copies only the array, so later swaps leave the proxy's deck order alone
			// while the hero objects, and the passive values set on them, stay shared.
			m_arrHero = (CHeroVO[])CGameProxy.Instance.PvpDeck.Clone();
			m_arrEnemy = enmyHeroList;

			// 적용중인 수동 아이템 확인해서 PVP덱에 적용
			for (int i=0; i<CGameProxy.Instance.PvpPassiveItemList.Count; i++)
			{
				CGameItemVO itemVO = CGameProxy.Instance.PvpPassiveItemList[i];
				// Values are assigned, not added, so among in-use items with the same effect the
				// last one in the list wins; effects other than "A" and "D" are ignored.
				if (itemVO.IsUse == true)
				{
					switch(itemVO.Effect)
					{
						case "A": // 공격력
							m_arrHero[0].PassiveAttack = itemVO.Value;
							m_arrHero[1].PassiveAttack = itemVO.Value;
							m_arrHero[2].PassiveAttack = itemVO.Value;
							break;
						case "D": // 방어력
							m_arrHero[0].PassiveDefence = itemVO.Value;
							m_arrHero[1].PassiveDefence = itemVO.Value;
							m_arrHero[2].PassiveDefence = itemVO.Value;
							break;
					}
				}
			}

			ctrl.DisplayPvpDeck(enmyHeroList);
		}
	}

	private void SwapHero(int nIdx1, int nIdx2)
	{
		Debug.Log("SwapHero : " + nIdx1 + ":" + nIdx2);

		CHeroVO tmpHeroVO = m_arrHero[nIdx1];
		m_arrHero[nIdx1] = m_arrHero[nIdx2];
		m_arrHero[nIdx2] = tmpHeroVO;
	}

	/// <summary>
	/// nArr[j] is the 1-based play order chosen for hero j; each position i pulls in the entry
	/// equal to i+1 and swaps the heroes alongside. Example {3,1,2} with heroes A,B,C becomes
	/// {1,2,3} with B,C,A. The last slot falls into place, so the outer loop stops one short. The
	/// caller's array is reordered in place.
	/// </summary>
	public void StartRound(int[] nArr)
	{
		// 출전순서대로 다시 정렬
		for (int i=0; i<(MAX_GM_CNT-1); i++)
		{
			for(int j=i; j<MAX_GM_CNT; j++)
			{
				if(nArr[j]-1 == i)
				{
					int n = nArr[j];
					nArr[j] = nArr[i];
					nArr[i] = n;
					
					SwapHero(i, j);
				}
			}
		}

		StartCoroutine("StartDisplayRound");
	}

	private IEnumerator StartDisplayRound()
	{
		yield return new WaitForSeconds(0.2f);

		CPVPUIController ctrl = m_trnfRoot.GetComponent<CPVPUIController>();
		// Round labels are 1-based, so index 0 shows as round 1.
		ctrl.DisplayRound(m_arrHero[m_nCurIdx], m_arrEnemy[m_nCurIdx], m_nCurIdx+1);

		StartCoroutine("StartNextPlay");
	}

	/// <summary>
	/// Records the current round without advancing it; GoNextState moves on to the next round.
	/// </summary>
	public void AddGameResult(bool bWin)
	{
		CPVPUIController ctrl = GameObject.Find("UI Root").GetComponent<CPVPUIController>();

		if (bWin == true)
		{
			m_nArrRslt[m_nCurIdx] = 1;
			m_nWinCnt++;

			ctrl.DisplayResult(true);
		}
		else
		{
			m_nArrRslt[m_nCurIdx] = -1;
			m_nLoseCnt++;

			ctrl.DisplayResult(false);
		}

		GameObject.Find("Main Camera").GetComponent<Camera>().enabled = true;
	}

	private void SavePvpResult()
	{
		// 승패 셋팅
		string strPvpResult = m_nArrRslt[0] + ":" + m_nArrRslt[1] + ":" + m_nArrRslt[2];
		
		// 상대 GmHero 인덱스 셋팅
		string friendIdx = m_arrEnemy[0].HeroNo + ":" + m_arrEnemy[1].HeroNo + ":" + m_arrEnemy[2].HeroNo;
		
		// 덱에 꽂은 GmHero 인덱스 입력 셋팅
		string deckIdx = m_arrHero[0].HeroNo + ":" + m_arrHero[1].HeroNo + ":" + m_arrHero[2].HeroNo;

		CGameProxy.Instance.SavePvpResult(strPvpResult, friendIdx, deckIdx);
	}

	private void SavePvpResultFinishHandler(int nAcqScr, int nAcqSPt)
	{
		DisplayFinalResult(nAcqScr, nAcqSPt);
	}

	private void DisplayFinalResult(int nAcqScr, int nAcqSPt)
	{
		CPVPUIController ctrl = GameObject.Find("UI Root").GetComponent<CPVPUIController>();
		Transform trnfResult = m_trnfRoot.Find("PanelResult");
		// Equal counts fall to the Defeated branch.
		if (m_nWinCnt > m_nLoseCnt)
		{
			trnfResult.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_win_effect";
			trnfResult.Find("ResultBg/Label").GetComponent<UILabel>().text = "[FF9E10]Victory[-]";
			ctrl.PlayEffectSound(6);
		}
		else
		{
			trnfResult.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_lose_effect";
			trnfResult.Find("ResultBg/Label").GetComponent<UILabel>().text = "[DA0707]Defeated[-]";
			ctrl.PlayEffectSound(7);
		}
		
		for (int i=0; i<MAX_GM_CNT; i++)
		{
			Transform trnfRndInfo = trnfResult.Find("Round" + (i+1));
			DisplayHero(trnfRndInfo.Find("Hero/Charc"), m_arrHero[i]);
			DisplayHero(trnfRndInfo.Find("EHero/Charc"), m_arrEnemy[i]);
			// The winner's frame gets the win stroke and the loser is dimmed; unplayed rounds
			// still show both heroes with blank labels.
			if (m_nArrRslt[i] == 1)
			{
				trnfRndInfo.Find("Label1").GetComponent<UILabel>().text = "[FFD250]Win[-]";
				trnfRndInfo.Find("Label2").GetComponent<UILabel>().text = "[FF0000]Lose[-]";
				trnfRndInfo.Find("Hero/Frame").GetComponent<UISprite>().spriteName = "pvpresults_winstroke";
				trnfRndInfo.Find("EHero/Dim").gameObject.SetActive(true);
			}
			else if (m_nArrRslt[i] == -1)
			{
				trnfRndInfo.Find("Label1").GetComponent<UILabel>().text = "[FF0000]Lose[-]";
				trnfRndInfo.Find("Label2").GetComponent<UILabel>().text = "[FFD250]Win[-]";
				trnfRndInfo.Find("EHero/Frame").GetComponent<UISprite>().spriteName = "pvpresults_winstroke";
				trnfRndInfo.Find("Hero/Dim").gameObject.SetActive(true);
			}
			else
			{
				trnfRndInfo.Find("Label1").GetComponent<UILabel>().text = string.Empty;
				trnfRndInfo.Find("Label2").GetComponent<UILabel>().text = string.Empty;
			}
		}
		
		Transform trnfResultInfo = trnfResult.Find("ResultInfo");
		
		// Exhibition matches hide the reward info and show only Button230, matching the zeros
		// passed from GoNextState.
		if (CGameProxy.Instance.IsExPvp == true)
		{
			trnfResultInfo.gameObject.SetActive(false);
			trnfResult.Find("Button230").gameObject.SetActive(true);
			trnfResult.Find("ButtonOk").gameObject.SetActive(false);
			trnfResult.Find("ButtonCon").gameObject.SetActive(false);
		}
		else
		{
			trnfResultInfo.Find("AcqScr").GetComponent<UILabel>().text = nAcqScr.ToString();
			// "#,##0" adds group separators, e.g. 12345 shows as "12,345".
			trnfResultInfo.Find("Scr").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.Score.ToString("#,##0");
			
			if (CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.ConsWin == 0)
			{
				trnfResultInfo.Find("SWin").GetComponent<UILabel>().text = "0";
			}
			else
			{
				trnfResultInfo.Find("SWin").GetComponent<UILabel>().text = string.Format("{0}", CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.ConsWin.ToString());
			}
			// Example: 1234 summon points shows "1,234/500".
			trnfResultInfo.Find("SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString("#,##0") + "/" + 500;
			
			string strTmp = string.Empty;
			// The sign is added by hand over the absolute value: -15 gives "-15", 20 gives "+20",
			// 0 gives "0".
			if (nAcqSPt > 0)
			{
				strTmp = "+";
			}
			else if (nAcqSPt < 0)
			{
				strTmp = "-";
			}
			trnfResultInfo.Find("AcqSPt/Label").GetComponent<UILabel>().text = strTmp + Math.Abs(nAcqSPt).ToString();
			
			trnfResult.Find("Button230").gameObject.SetActive(false);
			trnfResult.Find("ButtonOk").gameObject.SetActive(true);
			trnfResult.Find("ButtonCon").gameObject.SetActive(true);
			trnfResultInfo.gameObject.SetActive(true);
			
		}
		trnfResult.gameObject.SetActive(true);
	}

	public void GoNextState()
	{
		// The match ends after three rounds or when either side reaches two wins. Example: win,
		// win stops after round two, leaving slot 2 as 0; win, loss goes on to index 2.
		if (m_nWinCnt + m_nLoseCnt == 3 ||
		    m_nWinCnt == 2 || m_nLoseCnt == 2)
		{
			if (CGameProxy.Instance.IsExPvp == true)
			{
				DisplayFinalResult(0, 0);
			}
			else
			{
				// Ranked results wait for SavePvpResultFinish, which supplies the earned score and
				// points to the panel.
				SavePvpResult();
			}
		}
		else
		{
			m_nCurIdx++;
			StartCoroutine("StartDisplayRound");
		}
	}

	/// <summary>
	/// Both fighters are cleared, then each gets an initialised clone of its round hero with
	/// Multiple set to 4.
	/// </summary>
	private IEnumerator StartNextPlay()
	{
		// 다음 라운드 플레이어/상대 캐릭터 클리어
		m_trnfPlayer.GetComponent<CPVPPlayer>().Reset();
		m_trnfEnemy.GetComponent<CPVPEnemy>().Reset();

		// 다음 라운드 셋팅
		CHeroVO heroVO = m_arrHero[m_nCurIdx].Clone();
		heroVO.Init();
		m_trnfPlayer.GetComponent<CPVPPlayer>().Hero = heroVO;
		m_trnfPlayer.GetComponent<CPVPPlayer>().Hero.Multiple = 4;
		
		heroVO = m_arrEnemy[m_nCurIdx].Clone();
		heroVO.Init();
		m_trnfEnemy.GetComponent<CPVPEnemy>().Hero = heroVO;
		m_trnfEnemy.GetComponent<CPVPEnemy>().Hero.Multiple = 4;
		
		yield return new WaitForSeconds(2.0f);
		
		// The game UI appears as soon as StartPlayGame begins, one second before the fighters
		// start.
		StartCoroutine("StartPlayGame");
		
		CPVPUIController ctrl = GameObject.Find("UI Root").GetComponent<CPVPUIController>();
		ctrl.DisplayGameUI();

		Debug.Log("StartPlayGameStartPlayGameStartPlayGame : " + m_nCurIdx);
	}

	private IEnumerator StartPlayGame()
	{
		yield return new WaitForSeconds(1.0f);
		
		m_trnfPlayer.GetComponent<CPVPPlayer>().StartPlayGame();
		m_trnfEnemy.GetComponent<CPVPEnemy>().StartPlayGame();

		// Play starts together with a 0.6-second zoom from 75 to 20 degrees, which StartCameraMove
		// follows.
		m_bStart = true;
		m_nCnt = 0;

		TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
		twFOV.from = 75;
		twFOV.to = 20;
		twFOV.duration = 0.6f;
		twFOV.ResetToBeginning();
		twFOV.enabled = true;

		StartCoroutine("StartCameraMove");
	}

	private IEnumerator StartCameraMove()
	{
		// Waits out the 0.6-second zoom, then eases back to 45; ResetToBeginning makes the tween
		// replay from the new start value.
		yield return new WaitForSeconds(0.6f);

		TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
		twFOV.from = 20;
		twFOV.to = 45;
		twFOV.duration = 0.3f;
		twFOV.ResetToBeginning();
		twFOV.enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Depths are offsets from the parent frame sprite: portrait +1, level +2, frame +19 and stars
	/// +20 to +26, so the frame covers the portrait and stars sit on top. The atlas comes from the
	/// first three characters of ImageName, so shorter names make Substring throw.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
	{
		Transform trnfFrame = trnfCharc.parent;
		
		int nDepth = trnfFrame.GetComponent<UISprite>().depth;
		
		UISprite sprCharc = trnfCharc.GetComponent<UISprite>();
		sprCharc.atlas = Resources.Load("UICharacter"  + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		sprCharc.spriteName = heroVO.ImageName;
		sprCharc.depth = nDepth + 1;
		
		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
		
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel lblLvl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		lblLvl.text = "Lv" + heroVO.Level;
		lblLvl.depth = nDepth + 2;
		
		// Seven star slots: MaxEnchant of them are shown, the first Enchant filled. Example:
		// MaxEnchant 5, Enchant 3 gives S1–S3 filled, S4–S5 empty and S6–S7 hidden.
		for(int i=0; i<7; i++)
		{
			Transform trnfStar = trnfCharc.Find("S" + (i+1));
			if(i < heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
				UISprite sprStar = trnfStar.GetComponent<UISprite>();
				sprStar.depth = nDepth + 20 + i;
				if(i < heroVO.Enchant)
				{
					sprStar.spriteName = "ico_star";
				}
				else
				{
					sprStar.spriteName = "ico_star_bg";
				}
			}
			else
			{
				trnfStar.gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
	}
}
