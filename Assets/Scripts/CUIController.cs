/*
 * Runs the in-dungeon UI: the tutorial text steps, the pause menu, the reward-card popup, the
 * success and failure result panels, and the forge offer shown after a failure. Start caches child
 * panels by path and loads sound clips and an effect prefab from asset bundles obtained through
 * CGameProxy.Instance; the other methods are button or tween handlers that toggle those panels and
 * call into CGameProxy.Instance or the CPlayer on the "Player" object. Requests that finish later
 * subscribe a handler to a CGameProxy event just before the request, and the handler unsubscribes
 * itself first. The end of a run goes OpenRewardPopup, countdown, card flip, then
 * DisplayPlayResult, which starts AnimateExperience. Pausing sets Time.timeScale to 0, and every
 * WaitForSeconds delay here uses scaled time, so those delays stall while it stays at 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Class CUIController.
/// </summary>
public class CUIController : MonoBehaviour
{		
	/// <summary>
	/// Dim background shown behind the tutorial, pause and result panels, and hidden again when the
	/// game resumes or moves on.
	/// </summary>
	private Transform m_panelBg;
	private Transform m_trnfPnl;
	private Transform m_trnfPause;
	/// <summary>
	/// Success result panel; ResetTweener also reaches into its "Ruler" child, and ReplayHandler
	/// checks whether it is active to decide which result panel to close.
	/// </summary>
	private Transform m_trnfSuceess;
	/// <summary>
	/// Failure result panel; it also hosts the forge offer under "Item1", which SelectEquipment and
	/// its finish handler update.
	/// </summary>
	private Transform m_trnfFailure;
	/// <summary>
	/// Alert inside GameTextPanel that OpenAlert shows after a failed run;
	/// ContinuePlayFinishHandler and CloseAlert hide it. This is not the same object as m_trnfAlrt.
	/// </summary>
	private Transform m_trnfAlert;
	private Transform m_trnfBoss;
	private Transform m_trnfHrry;
	/// <summary>
	/// Top-level "PanelAlert" used by Alert() for short one-line messages such as missing currency.
	/// </summary>
	private Transform m_trnfAlrt;
	private Transform m_trnfTuto;
	/// <summary>
	/// Sprite inside the reward popup. Its parent is the popup root that gets shown and hidden, and
	/// its children Item1, Item2, Time, Des and ButtonOK hold the reward cards and their controls.
	/// </summary>
	private Transform m_trnfRwdSprt;

	/// <summary>
	/// Cached in Start for sound playback and a few calls; several other methods look up "Player"
	/// again with GameObject.Find instead.
	/// </summary>
	private CPlayer m_player;

	/// <summary>
	/// Effect prefab that SelectEquipmentFinishHandler instantiates over each equipment slot.
	/// </summary>
	private Transform m_trnfInstPrf;
	
	/// <summary>
	/// Set by DisplayPlayResult. AnimateExperience reads it after the animation to decide whether
	/// to open the continue alert, which it does only on failure.
	/// </summary>
	private bool m_bSuccess;
	private int m_nSeq = 1;
	
	/// <summary>
	/// Cleared on every DisplayPlayResult call. RotationDropItem indexes it by m_nDrpIdx up to
	/// DropItemList.Count, so it must hold at least that many card transforms.
	/// </summary>
	private List<Transform> m_itemList = new List<Transform>();
	/// <summary>
	/// Kept after Start so that Exit and ConformHandler can load the background music clip from the
	/// same bundle later.
	/// </summary>
	private AssetBundle m_bundleSnds;
	private AudioClip m_auGraph;
	private AudioClip m_auItem;
	private AudioClip m_auLvlUp;
	private AudioClip m_auRank;
	private AudioClip m_auSelRewds;
	private AudioClip m_auSelRewdsFail;
	private AudioClip m_auAcntLvlUp;
	private AudioClip m_auEqmt;
	
	UILabel[] m_arrUiLbl;
	
	/// <summary>
	/// Tutorial step counter. DisplayTutorialStep increments it before switching, so from 0 the
	/// first call shows step 1. DisplayTutorialDeath sets it to 100, so the next increment gives
	/// 101, which matches no case.
	/// </summary>
	int m_nTotuStep;
	
	/// <summary>
	/// Records whether the ready effect was active when the pause menu opened, so that Continue
	/// restores it exactly rather than always turning it on.
	/// </summary>
	bool m_bCrt;
	bool m_bSk;

	/// <summary>
	/// Last navigation choice (0 replay, 1 next dungeon, 2 previous dungeon). GoDungeon repeats it,
	/// and with the default 0 it replays.
	/// </summary>
	int m_nGoPlay;
	/// <summary>
	/// Index of the drop card currently flipping in RotationDropItem; it moves on only after a card
	/// completes its half turn.
	/// </summary>
	int m_nDrpIdx;
	/// <summary>
	/// Arguments saved by OpenRewardPopup so that DisplayPlayResult can run with them once the
	/// reward popup is closed.
	/// </summary>
	string[] m_sArr;
	int m_nAreaNum;
	
	/// <summary>
	/// Experience gained by each of the three team members, parsed from the colon-separated sArr[6]
	/// in DisplayPlayResult and consumed by AnimateExperience.
	/// </summary>
	int[] m_nArrExpr = new int[3];
	/// <summary>
	/// Degrees added to a card's Y rotation per step. At 30, a card starting at 0 swaps to its
	/// front at step 3 (90°) and finishes at step 6 (180°), with 0.02 s between steps.
	/// </summary>
	float m_fSpeed = 30.0f;
	/// <summary>
	/// Picks which child ("Item" + value) gets the result effect in RotationRewardsItem. SelectSet
	/// sets it to 2 and SelectRandom to 1.
	/// </summary>
	int m_nSelRewd = 1;

	/// <summary>
	/// Set by OpenRewardPopup when MaxSlot is no greater than the hero count. DisplayPlayResult
	/// uses it to show the mailbox note for hero rewards.
	/// </summary>
	bool m_bFull;

	void Start()
	{
		// Every path is resolved once here. Transform.Find returns null for a missing child, so a
		// renamed node only fails later, with a NullReferenceException in whichever handler uses
		// it.
		m_trnfPnl = transform.Find("Panel");
		m_panelBg = transform.Find("PanelBg");
		m_trnfTuto = transform.Find("PanelTutorial");
		m_trnfPause = transform.Find("GameTextPanel/Pause");
		m_trnfSuceess = transform.Find("GameTextPanel/PanelSuccess");
		m_trnfFailure = transform.Find("GameTextPanel/PanelFailure");	
		m_trnfAlert = transform.Find("GameTextPanel/PanelAlert");
		m_trnfBoss = transform.Find("Panel/Boss");
		m_trnfHrry = transform.Find("GameTextPanel/Hurryup");
		m_trnfAlrt = transform.Find("PanelAlert");
		m_trnfRwdSprt = transform.Find("GameTextPanel/PanelRewards/Sprite");

		m_player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auGraph = m_bundleSnds.Load("001_dg_graph_002", typeof(AudioClip)) as AudioClip;
		m_auItem = m_bundleSnds.Load("001_dg_itemopen_001", typeof(AudioClip)) as AudioClip;
		m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
		m_auRank = m_bundleSnds.Load("001_dg_stamp_001", typeof(AudioClip)) as AudioClip;
		m_auSelRewds = m_bundleSnds.Load("001_dg_rewardselect_001", typeof(AudioClip)) as AudioClip;
		m_auAcntLvlUp = m_bundleSnds.Load("001_dg_playerlevelup_001", typeof(AudioClip)) as AudioClip;
		m_auEqmt = m_bundleSnds.Load("001_main_itemproduction_001", typeof(AudioClip)) as AudioClip;
		m_auSelRewdsFail = m_bundleSnds.Load("001_dg_rewardbomb_001", typeof(AudioClip)) as AudioClip;
		
		// The effect bundle is only needed for the one prefab, so it is not kept in a field.
		AssetBundle bundlePrf = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");

		m_trnfInstPrf = bundlePrf.Load("ItemInstall_fx", typeof(Transform)) as Transform;

		// In this mode the pause menu loses its exit button, and the timer, currency, item, summon
		// and related HUD children are hidden for the whole scene.
		if (CGameProxy.Instance.Tutorial == "N")
		{
			m_trnfPause.Find("Exit").gameObject.SetActive(false);
			m_trnfPnl.Find("Timer").gameObject.SetActive(false);
			m_trnfPnl.Find("Area").gameObject.SetActive(false);
			m_trnfPnl.Find("Gold").gameObject.SetActive(false);
			m_trnfPnl.Find("Pause").gameObject.SetActive(false);
			m_trnfPnl.Find("DropGold").gameObject.SetActive(false);
			m_trnfPnl.Find("DropJewel").gameObject.SetActive(false);
			m_trnfPnl.Find("PI1").gameObject.SetActive(false);
			m_trnfPnl.Find("PI2").gameObject.SetActive(false);
			m_trnfPnl.Find("PI3").gameObject.SetActive(false);
			m_trnfPnl.Find("PI4").gameObject.SetActive(false);
			m_trnfPnl.Find("PI5").gameObject.SetActive(false);
			m_trnfPnl.Find("USE35").gameObject.SetActive(false);
			m_trnfPnl.Find("SummonButton").gameObject.SetActive(false);
			m_trnfPnl.Find("ActiveItem").gameObject.SetActive(false);
		}
	}

	void Update() {
	}
	
	/// <summary>
	/// Displaies the tutorial death.
	/// </summary>
	public void DisplayTutorialDeath()
	{
		// Shows the genie message and freezes the game with timeScale 0. Setting the step to 100
		// makes the following DisplayTutorialStep (through GoNextStep) land on 101, so it only
		// closes the panel.
		m_panelBg.gameObject.SetActive(true);
		m_trnfTuto.Find("Sprite/Label").GetComponent<UILabel>().text = "Master, wake up!! I am your genie and I will re-vitalize your life.";
		m_trnfTuto.gameObject.SetActive(true);
		Time.timeScale = 0.0f;

		m_nTotuStep = 100;
	}

	public void UpdTutorial()
	{
		// Subscribes before issuing the request so the finish event cannot be missed; the handler
		// removes itself before moving to the next step.
		CGameProxy.Instance.TutorialFinish += TutorialFinishHandler;
		CGameProxy.Instance.UpdTutorial();
	}
	
	private void TutorialFinishHandler()
	{
		CGameProxy.Instance.TutorialFinish -= TutorialFinishHandler;
		DisplayTutorialStep();
	}
	
	/// <summary>
	/// Displaies the tutorial.
	/// </summary>
	public void DisplayTutorialStep()
	{
		m_nTotuStep++;
		switch (m_nTotuStep)
		{
			// 튜토리얼 시작(자동전투 설명)
			case 1:
				DisplayMessage("[6A3409]Welcome back! Let's learn about the [E50000]auto-combat[-].");
				break;
			
			// 자동전투 설명
			case 2:
				DisplayMessage("[6A3409]The auto-combat allows [E50000]auto movement[-] and [E50000]auto normal attack[-].");
				break;
			
			// 자동전투 시작
			case 3:
				DisplayTopMessage("Defeat all monsters.", true);
				CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
				player.StartTutorialPlay();
				break;
			
			case 4:
				// Reversing the same tween slides the top banner back out; the empty text keeps
				// the old goal from lingering.
				DisplayTopMessage(string.Empty, false);
				DisplayMessage("[6A3409]Great job. I am impressed. I believe you are ready for the real adventure.");
				break;
			
			// 튜토리얼 끝
			case 5:
				DisplayMessage("[6A3409]I have provided a few heroes for you to get started. Hopefully you can make good out of them. Good luck!");
				break;
		}
	}
	
	public void DisplayMessage(string sStr)
	{
		// The continue button is hidden first and then revealed 2 s later by StartShowButton, so
		// the player cannot skip a message instantly. Under timeScale 0 the button would not
		// appear.
		m_trnfTuto.Find("Text/Label").GetComponent<UILabel>().text = sStr;
		m_trnfTuto.Find("Text/Button").gameObject.SetActive(false);
		m_trnfTuto.gameObject.SetActive(true);
		
		StartCoroutine("StartShowButton");
	}
	
	IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds(2);

		m_trnfTuto.Find("Text/Button").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Goes the next step.
	/// </summary>
	public void GoNextStep()
	{
		m_trnfTuto.gameObject.SetActive(false);
		// Step 5 is the last message. Its button ends the tutorial on the proxy and loads the
		// "main" scene; any other step advances.
		if (m_nTotuStep == 5)
		{
			CGameProxy.Instance.ClearTutorial();
			CGameProxy.Instance.Tuto = 1;
			CGameProxy.Instance.ExeLoadLevelAsync("main");
		}
		else
		{
			DisplayTutorialStep();
		}
	}
	
	/// <summary>
	/// Displaies the top message.
	/// </summary>
	/// <param name='sStr'>
	/// S string.
	/// </param>
	public void DisplayTopMessage(string sStr, bool bForward)
	{
		m_trnfPnl.Find("TopText/Label").GetComponent<UILabel>().text = sStr;
		
		// The tween endpoints are reset on every call: it runs from x 5000 to x 0 at height 600.
		// Playing forward slides the banner in, playing in reverse slides it out, and enabling the
		// component starts playback.
		TweenPosition tween = m_trnfPnl.Find("TopText").GetComponent<TweenPosition>();
		tween.from = new Vector3(5000f, 600f, 0f);
		tween.to = new Vector3(0f, 600f, 0f);
		
		if (bForward)
		{
			tween.PlayForward();
		}
		else
		{
			tween.PlayReverse();
		}

		tween.enabled = true;
	}

	public void StartPlayGameHandler()
	{
		m_player.StartPlayGameHandler();

		// Uses UITweener.current, which refers to the tweener whose finish callback is running, so
		// this only works when wired as a tween's on-finished handler; it hides that tweened
		// object.
		UITweener.current.gameObject.SetActive(false);
	}
	
	public void OpenPauseMenu()
	{
		m_panelBg.gameObject.SetActive(true);
		m_trnfPause.gameObject.SetActive(true);

		// The active states of both ready effects are captured before they are hidden, so Continue
		// can put each back as it was.
		m_bCrt = transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.activeSelf;
		m_bSk = transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.activeSelf;		
		
		if (m_bCrt)
		{
			transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.SetActive(false);
		}
		
		if (m_bSk)
		{
			transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.SetActive(false);
		}
		
		// Music is paused and time frozen. Tweens and WaitForSeconds-based coroutines that use
		// scaled time also stop until Continue sets timeScale back to 1.
		GameObject.Find("GameController").audio.Pause();
		Time.timeScale = 0f;
	}
	
	/// <summary>
	/// Continue the game.
	/// </summary>
	public void Continue()
	{	
		m_panelBg.gameObject.SetActive(false);
		m_trnfPause.gameObject.SetActive(false);
		
		transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.SetActive(m_bCrt);
		transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.SetActive(m_bSk);
		
		// Music resumes only when the BGM setting is "Y", so a player who turned music off does
		// not hear it after unpausing.
		if (CGameProxy.Instance.BGM == "Y")
		{
			GameObject.Find("GameController").audio.Play();
		}
		
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Exit from the game.
	/// </summary>
	public void Exit()
	{
		// Time.timeScale is global and survives scene loads, so it is restored before leaving. The
		// music clip is swapped here but not started.
		Time.timeScale = 1f;
		GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
		
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}
	
	public void ConformHandler()
	{
		// Resets the Ruler stamp tween on the success panel so it can replay next time, then
		// resets heroes and returns to the area map with the map music clip loaded.
		ResetTweener();
		
		m_trnfBoss.gameObject.SetActive(false);
		
		CGameProxy.Instance.ResetHeroes();
		
		GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}
	
	public void ReplayHandler()
	{
		// With no wings the alert is shown and nothing else changes, including m_nGoPlay.
		if (CGameProxy.Instance.CurrentWing == 0)
		{
			Alert("Not enough Wings.");
			return;
		}
		
		ResetTweener();
		
		int nWingCount = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if (itemVO != null)
		{
			nWingCount = itemVO.Count;
		}
		
		
		// Recorded so that GoDungeon can repeat this choice later.
		m_nGoPlay = 0;
		
		m_trnfBoss.gameObject.SetActive(false);
		m_trnfHrry.gameObject.SetActive(false);
		m_panelBg.gameObject.SetActive(false);
		CGameProxy.Instance.Replay();
		
		// Only one result panel is expected to be open: the success panel is closed if active,
		// otherwise the failure panel.
		if (m_trnfSuceess.gameObject.activeSelf)
		{
			m_trnfSuceess.gameObject.SetActive(false);
		}
		else
		{
			m_trnfFailure.gameObject.SetActive(false);
		}
	}
	
	public void GoNextDungeon()
	{
		if (CGameProxy.Instance.CurrentWing == 0)
		{
			Alert("Not enough Wings.");
			return;
		}
		
		// Checked after the wing check, so with no wings the player sees the wing message even at
		// the last dungeon.
		if (CGameProxy.Instance.IsEndDungeon())
		{
			Alert("The last dungeon.");
			return;
		}
		
		ResetTweener();
		
		int nWingCount = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if (itemVO != null)
		{
			nWingCount = itemVO.Count;
		}
		
		m_nGoPlay = 1;
		
		m_trnfBoss.gameObject.SetActive(false);
		m_trnfHrry.gameObject.SetActive(false);
		m_panelBg.gameObject.SetActive(false);
		CGameProxy.Instance.PlayNextDungeon();
		
		// Moving to the next dungeon is only offered from the success panel, so only that panel is
		// closed.
		m_trnfSuceess.gameObject.SetActive(false);
	}
	
	public void GoPervDungeon()
	{
		if (CGameProxy.Instance.CurrentWing == 0)
		{
			Alert("Not enough Wings.");
			return;
		}
		
		// Area 1, dungeon 1 has no previous dungeon, so the request is refused.
		if (CGameProxy.Instance.CurrentAreaCode == 1 && CGameProxy.Instance.CurrentDungeonCode == 1)
		{
			Alert("The 1st dungeon.");
			return; 
		}
		
		m_nGoPlay = 2;
		
		int nWingCount = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if (itemVO != null)
		{
			nWingCount = itemVO.Count;
		}
		
		m_trnfBoss.gameObject.SetActive(false);
		m_trnfHrry.gameObject.SetActive(false);
		m_panelBg.gameObject.SetActive(false);
		CGameProxy.Instance.PlayPrevDungeon();
		
		// Moving to a previous dungeon is only offered from the failure panel, so only that panel
		// is closed.
		m_trnfFailure.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Re-runs the action recorded in m_nGoPlay after the confirm panel. It closes both result
	/// panels and the confirm panel first, whichever of them is open.
	/// </summary>
	public void GoDungeon()
	{
		if (CGameProxy.Instance.CurrentWing == 0)
		{
			Alert("Not enough Wings.");
			return;
		}
		
		m_trnfBoss.gameObject.SetActive(false);
		m_trnfHrry.gameObject.SetActive(false);
		m_panelBg.gameObject.SetActive(false);
		
		m_trnfFailure.gameObject.SetActive(false);
		m_trnfSuceess.gameObject.SetActive(false);
		
		CloseConfirm();
		
		switch (m_nGoPlay)
		{
		case 0:
			CGameProxy.Instance.Replay();
			break;
		case 1:
			CGameProxy.Instance.PlayNextDungeon();
			break;
		case 2:
			CGameProxy.Instance.PlayPrevDungeon();
			break;
		}
	}
	
	public void OpenConfirm(string sMsg)
	{
		// The panel is looked up on each call rather than cached in Start.
		Transform trnfConfirm = transform.Find("PanelConfirm");
		trnfConfirm.gameObject.SetActive(true);
		UILabel uiLbl = trnfConfirm.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLbl.text = sMsg;
	}
	
	public void CloseConfirm()
	{
		transform.Find("PanelConfirm").gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills the "Item1" block of the given result panel with the hero's three gear slots (Ap, Dp,
	/// Hp) and the forge cost. Each empty slot gets its empty-slot sprite, "No Gears" and blank
	/// values. A filled slot gets a sprite named from a prefix plus EquipmentCode, e.g. "ap3", or
	/// "apld3" when LegendCode is nonzero. The legend bonus is shown as a percentage: LegendValue
	/// 0.15 gives "+15%".
	/// </summary>
	void DisplayHeroEquipment(Transform trnfResult)
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		Transform trnfRslt = trnfResult.Find("Item1");
		if (player.Hero.EquipmentAp == null)
		{
			trnfRslt.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "big_sword_slot";
			trnfRslt.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = "No Gears";
			trnfRslt.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfRslt.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			// The labels are re-activated here because a filled slot must show all three; the
			// empty branch only blanks their text.
			trnfRslt.Find("Eqmt1/EqmtNm").gameObject.SetActive(true);
			trnfRslt.Find("Eqmt1/EqmtVal").gameObject.SetActive(true);
			trnfRslt.Find("Eqmt1/LgdVal").gameObject.SetActive(true);
			
			trnfRslt.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = player.Hero.EquipmentAp.EquipmentName;
			trnfRslt.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Format("Pow +{0}", player.Hero.EquipmentAp.EquipmentValue);
			
			if (player.Hero.EquipmentAp.LegendCode == 0)
			{
				trnfRslt.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + player.Hero.EquipmentAp.EquipmentCode;
				trnfRslt.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfRslt.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + player.Hero.EquipmentAp.EquipmentCode;
				trnfRslt.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = player.Hero.EquipmentAp.LegendName + " +" + (player.Hero.EquipmentAp.LegendValue * 100f) + "%";
			}
		}
		
		if (player.Hero.EquipmentDp == null)
		{
			trnfRslt.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "big_shield_slot";
			trnfRslt.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = "No Gears";
			trnfRslt.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfRslt.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfRslt.Find("Eqmt2/EqmtNm").gameObject.SetActive(true);
			trnfRslt.Find("Eqmt2/EqmtVal").gameObject.SetActive(true);
			trnfRslt.Find("Eqmt2/LgdVal").gameObject.SetActive(true);
			
			trnfRslt.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = player.Hero.EquipmentDp.EquipmentName;
			trnfRslt.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Format("Def +{0}", player.Hero.EquipmentDp.EquipmentValue);
			
			if (player.Hero.EquipmentDp.LegendCode == 0)
			{
				trnfRslt.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + player.Hero.EquipmentDp.EquipmentCode;
				trnfRslt.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfRslt.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + player.Hero.EquipmentDp.EquipmentCode;
				trnfRslt.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = player.Hero.EquipmentDp.LegendName + " +" + (player.Hero.EquipmentDp.LegendValue * 100f) + "%";
			}
		}
		
		if (player.Hero.EquipmentHp == null)
		{
			trnfRslt.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "big_armor_slot";
			trnfRslt.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = "No Gears";
			trnfRslt.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfRslt.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfRslt.Find("Eqmt3/EqmtNm").gameObject.SetActive(true);
			trnfRslt.Find("Eqmt3/EqmtVal").gameObject.SetActive(true);
			trnfRslt.Find("Eqmt3/LgdVal").gameObject.SetActive(true);
			
			trnfRslt.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = player.Hero.EquipmentHp.EquipmentName;
			trnfRslt.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Format("HP +{0}", player.Hero.EquipmentHp.EquipmentValue);
			
			if (player.Hero.EquipmentHp.LegendCode == 0)
			{
				trnfRslt.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + player.Hero.EquipmentHp.EquipmentCode;
				trnfRslt.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfRslt.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + player.Hero.EquipmentHp.EquipmentCode;
				trnfRslt.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = player.Hero.EquipmentHp.LegendName + " +" + (player.Hero.EquipmentHp.LegendValue * 100f) + "%";
			}
		}
		
		int nWingCount = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if (itemVO != null)
		{
			nWingCount = itemVO.Count;
		}
		// Shows the count of item 10000 (0 when the player has none) against the account's
		// MaxMagicCount.
		trnfRslt.Find("Jwl/Label").GetComponent<UILabel>().text = nWingCount + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
		
		// Forge cost is 5·M·(M−1)/2 + 20 with M = MaxEnchant: M 1 gives 20, M 3 gives 35, M 5
		// gives 70. M·(M−1) is always even, so the integer division is exact. SelectEquipment uses
		// the same formula and the two must stay in step.
		int nMaxCnt = 5 * (player.Hero.MaxEnchant) * (player.Hero.MaxEnchant - 1) / 2 + 20;
		trnfRslt.Find("ButtonSelect/Label").GetComponent<UILabel>().text = string.Format("x{0} Forge", nMaxCnt);
	}
	
	/// <summary>
	/// Selects the equipment.
	/// </summary>
	public void SelectEquipment()
	{
		// Passed unchanged to the proxy as the result argument of the request.
		string sResultNo = "0:0:0";
		
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		int nMaxCnt = 5 * (player.Hero.MaxEnchant) * (player.Hero.MaxEnchant - 1) / 2 + 20;
		
		int nWingCount = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if (itemVO != null)
		{
			nWingCount = itemVO.Count;
		}
		
		// The cost check is done against the locally held count of item 10000 before any request
		// is sent.
		if (nWingCount < nMaxCnt)
		{
			Alert("Not enough Crystals.");
			return;
		}
		
		Transform trnfRslt = m_trnfFailure.Find("Item1");
		// The forge button and cost label are hidden so the request cannot be sent twice while it
		// is pending.
		trnfRslt.Find("ButtonSelect").gameObject.SetActive(false);
		trnfRslt.Find("Jwl").gameObject.SetActive(false);
		CGameProxy.Instance.SelectEquipmentFinish += SelectEquipmentFinishHandler;
		
		Debug.Log("player.Hero.HeroNo : " + player.Hero.HeroNo);
		CGameProxy.Instance.SelectEquipment(player.Hero.HeroNo, sResultNo);
	}

	void SelectEquipmentFinishHandler()
	{
		CGameProxy.Instance.SelectEquipmentFinish -= SelectEquipmentFinishHandler;
		
		Transform trnfRslt = m_trnfFailure.Find("Item1");

		m_player.PlayEffectSound(m_auEqmt);
		
		// One effect is spawned per slot Eqmt1 to Eqmt3, parented to the slot so it follows it,
		// scaled up to fit the UI's scale, and destroyed after 3 s.
		for (int i = 0; i < 3; i++)
		{
			Transform trnfSld = trnfRslt.Find("Eqmt" + (i + 1));

			Transform trnfEff = Instantiate(m_trnfInstPrf, trnfSld.position, Quaternion.identity) as Transform;
			trnfEff.parent = trnfSld;
			trnfEff.localScale = new Vector3(180, 180, 180);
			Destroy(trnfEff.gameObject, 3f);
		}

		// The slots are refreshed 1.5 s later by DisplayEquipmentResult, so the new gear appears
		// under the effect rather than before it.
		StartCoroutine("DisplayEquipmentResult");
	}
	
	IEnumerator DisplayEquipmentResult()
	{
		yield return new WaitForSeconds(1.5f);

		DisplayHeroEquipment(m_trnfFailure);
	}
	
	/// <summary>
	/// Displaies the play result.
	/// </summary>
	/// <param name='sArr'>
	/// S arr.
	/// </param>
	public void DisplayPlayResult(string[] sArr, int nAreaNum)
	{
		// Expects sArr to have at least 11 entries: [2] elapsed seconds (may have a decimal part),
		// [3] gold, [4] "Y" for success, [6] experience as "a:b:c", [7] "Y" to show the rank
		// stamp, [8] the second currency amount, [10] "Y" for an account level-up. It picks the
		// success or failure panel, fills rewards and the three team rows, and then starts
		// AnimateExperience.
		m_itemList.Clear();
		
		Transform trnfRslt = null;		
		
		m_panelBg.gameObject.SetActive(true);
		
		int nWingCount = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if (itemVO != null)
		{
			nWingCount = itemVO.Count;
		}
		
		if (sArr[4] == "Y")
		{
			m_bSuccess = true;
			trnfRslt = m_trnfSuceess;
			
			if (sArr[7] == "Y") 
			{
				trnfRslt.Find("Ruler").gameObject.SetActive(true);
				m_player.PlayEffectSound(m_auRank);
			}
			
			trnfRslt.Find("Item0").gameObject.SetActive(true);
		}
		else
		{
			m_bSuccess = false;
			trnfRslt = m_trnfFailure;
			
			// On failure the navigation buttons stay hidden until CloseAlert restores them after
			// the continue alert is dismissed.
			trnfRslt.Find("ButtonGomap").gameObject.SetActive(false);
			trnfRslt.Find("ButtonPrev").gameObject.SetActive(false);
			trnfRslt.Find("ButtonReplay").gameObject.SetActive(false);
			trnfRslt.Find("Sprite").gameObject.SetActive(true);
			
			CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
			// A hero with attack gear gets the plain "Item0" block; one without gets the forge
			// offer in "Item1".
			if (player.Hero.EquipmentAp != null)
			{
				trnfRslt.Find("Item0").gameObject.SetActive(true);
				trnfRslt.Find("Item1").gameObject.SetActive(false);
			}
			else
			{
				trnfRslt.Find("Item0").gameObject.SetActive(false);
				trnfRslt.Find("Item1").gameObject.SetActive(true);
				
				DisplayHeroEquipment(trnfRslt);
			}
		}
		
		trnfRslt.gameObject.SetActive(true);
		
		Debug.Log("RETURN EXPR : " + sArr[6]);
		// Splits on the ':' character. All three parts must parse as integers, or int.Parse or the
		// array index throws.
		string[] sExArr = sArr[6].Split(":"[0]);
		
		m_nArrExpr[0] = int.Parse(sExArr[0]);
		m_nArrExpr[1] = int.Parse(sExArr[1]);
		m_nArrExpr[2] = int.Parse(sExArr[2]);
		
		if (m_bSuccess)
		{
			trnfRslt.Find("Msg").GetComponent<UILabel>().text = string.Empty;
			Transform trnfClr = trnfRslt.Find("Item0");

			DisplaySetItem(trnfClr, CGameProxy.Instance.DropItemList[0]);
			
			// Code 0 with count 0 is the empty draw: DisplaySetItem shows the "result_fail"
			// sprite, and here the fail effect replaces Sprite1 and Sprite2.
			if (CGameProxy.Instance.DropItemList[0].ItemCode == 0 && CGameProxy.Instance.DropItemList[0].ItemCount == 0)
			{
				trnfClr.Find("result_fail_FX_03").gameObject.SetActive(true);
				trnfClr.Find("Sprite1").gameObject.SetActive(false);
				trnfClr.Find("Sprite2").gameObject.SetActive(false);
			}
			
			// Codes 1 to 9999 are heroes, and the mailbox note depends on m_bFull. Codes 10201 to
			// 10205 depend on IsOver, which is cleared after display so the note appears once.
			if (CGameProxy.Instance.DropItemList[0].ItemCode > 0 && CGameProxy.Instance.DropItemList[0].ItemCode < 10000)
			{
				if (m_bFull)
				{
					trnfRslt.Find("Msg").GetComponent<UILabel>().text = "The Hero Slots are full. Sending to your mailbox.";
				}
			}
			else if (CGameProxy.Instance.DropItemList[0].ItemCode >= 10201 && CGameProxy.Instance.DropItemList[0].ItemCode <= 10205)
			{
				if (CGameProxy.Instance.IsOver)
				{
					trnfRslt.Find("Msg").GetComponent<UILabel>().text = "Time Zone Tickets are full. Sending to the mailbox.";
					CGameProxy.Instance.IsOver = false;
				}
			}
				
			// When a second reward exists, the first card is shifted left by 0.2 of the anchor's
			// relative offset to make room for it in "Item1". Any Msg text set here replaces the
			// earlier one.
			if (CGameProxy.Instance.OtherRewardsitem != null)
			{
				UIAnchor anchor = trnfClr.GetComponent<UIAnchor>();
				anchor.relativeOffset.x = -0.2f;
				
				Transform trnfClrOth = trnfRslt.Find("Item1");
				trnfClrOth.gameObject.SetActive(true);
				DisplaySetItem(trnfClrOth, CGameProxy.Instance.OtherRewardsitem);
				
				if (CGameProxy.Instance.OtherRewardsitem.ItemCode > 0 && CGameProxy.Instance.OtherRewardsitem.ItemCode < 10000)
				{
					if (m_bFull)
					{
						trnfRslt.Find("Msg").GetComponent<UILabel>().text = "The Hero Slots are full. Sending to your mailbox.";
					}
				}
				
				Debug.Log("CGameProxy.Instance.OtherRewardsitem : " + CGameProxy.Instance.OtherRewardsitem.ItemCode + ":" + CGameProxy.Instance.OtherRewardsitem.ItemName + ":" + CGameProxy.Instance.OtherRewardsitem.ItemCount);
			}
		}
		
		int nMaxCnt = CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
		
		// "###,##0" groups thousands and keeps at least one digit: 1234567 becomes "1,234,567" and
		// 0 becomes "0".
		trnfRslt.Find("ResultBox/Gold").GetComponent<UILabel>().text = "+" + int.Parse(sArr[3]).ToString("###,##0");
		// The amount turns red once the held count has reached the cap, e.g. 30 of a 30 maximum.
		if (nWingCount >= nMaxCnt)
		{
			trnfRslt.Find("ResultBox/Jewel").GetComponent<UILabel>().text = "[FF0000]+" + int.Parse(sArr[8]).ToString("###,##0") + " (" + nWingCount.ToString("#,##0") + "/" + nMaxCnt.ToString("###,##0") + ")[-]";
		}
		else
		{
			trnfRslt.Find("ResultBox/Jewel").GetComponent<UILabel>().text = "+" + int.Parse(sArr[8]).ToString("###,##0") + " (" + nWingCount.ToString("#,##0") + "/" + nMaxCnt.ToString("###,##0") + ")";
		}
		// Only the integer part of the seconds is used. For "125.7" that is 125, giving 125/60 = 2
		// and 125%60 = 5, so "02:05".
		trnfRslt.Find("ResultBox/Time").GetComponent<UILabel>().text = (int.Parse(sArr[2].Split("."[0])[0]) / 60).ToString("0#") + ":" + (int.Parse(sArr[2].Split("."[0])[0]) % 60).ToString("0#");

		
		for (int i = 0; i < 3; i++)
		{
			Transform trnfR = trnfRslt.Find("Result" + (i + 1));
			
			Transform trnfCharc = trnfR.Find("Hero/Charc");
			UISprite uiImg = trnfCharc.GetComponent<UISprite>();
			// The atlas is chosen from the first three characters of ImageName, so every name must
			// have at least three characters. TeamList must hold three members.
			uiImg.atlas = Resources.Load("UICharacter" + CGameProxy.Instance.TeamList[i].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			uiImg.spriteName = CGameProxy.Instance.TeamList[i].ImageName;
			
			// Seven star slots: those below MaxEnchant are shown, and those below Enchant are
			// filled. MaxEnchant 5 with Enchant 3 gives 3 filled, 2 empty and 2 hidden.
			for (int j = 0; j < 7; j++)
			{
				Transform trnfStar = trnfCharc.Find("S" + (j + 1));
				if (j < CGameProxy.Instance.TeamList[i].MaxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
					if (j < CGameProxy.Instance.TeamList[i].Enchant)
					{
						trnfStar.GetComponent<UISprite>().spriteName = "ico_star";
					}
					else
					{
						trnfStar.GetComponent<UISprite>().spriteName = "ico_star_bg";
					}
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
			}
			
			// Level and bar start from the experience before this run; AnimateExperience then
			// moves them toward TotalExperience.
			int nLvl = CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience);
			UILabel uiLvl = trnfR.Find("Level").GetComponent<UILabel>();
			uiLvl.text = "Lv" + nLvl;

			UILabel uiNm = trnfR.Find("Name").GetComponent<UILabel>();
			uiNm.text = CGameProxy.Instance.TeamList[i].HeroName;
			
			if (CGameProxy.Instance.TeamList[i].Level == CGameProxy.Instance.TeamList[i].MaxLevel)
			{
				Transform trnfExprBar = trnfR.Find("ExprBar");
				trnfExprBar.GetComponent<UISlider>().value = 1f;
				trnfExprBar.Find("Label").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				float fExprRatio = CGameProxy.Instance.GetLevelRatio(CGameProxy.Instance.TeamList[i].OldAccExperience);
				Transform trnfExprBar = trnfR.Find("ExprBar");
				trnfExprBar.GetComponent<UISlider>().value = fExprRatio;
				// "##0.##" gives up to two decimals: ratio 0.4567 shows "45.67%".
				trnfExprBar.Find("Label").GetComponent<UILabel>().text = (fExprRatio * 100f).ToString("##0.##") + "%";
			}
			
			UILabel lblExpr = trnfR.Find("AcqExpr").GetComponent<UILabel>();
			lblExpr.text = int.Parse(sExArr[i]).ToString("###,##0");
			
			// Marks a member whose stars are all filled, who is at level 30 or above, and whose
			// MaxEnchant is still below the top of 7.
			if (CGameProxy.Instance.TeamList[i].MaxEnchant < 7 && CGameProxy.Instance.TeamList[i].Level >= 30 && CGameProxy.Instance.TeamList[i].Enchant == CGameProxy.Instance.TeamList[i].MaxEnchant)
			{
				trnfR.Find("Comp").gameObject.SetActive(true);
			}
			
			Debug.Log("ACQ EXPR : " + sExArr[i] + ":" + CGameProxy.Instance.TeamList[i].OldAccExperience + ":" + CGameProxy.Instance.TeamList[i].TotalExperience);
		}
		
		if (sArr[10] == "Y")
		{
			Transform trnfLvlUp = transform.Find("GameTextPanel/PanelLevelUp");
			Transform trnfRwdSprt = trnfLvlUp.Find("Bg");
			CAccountLevelVO accLvlVO = CGameProxy.Instance.AccountLevelVO;
			

			trnfRwdSprt.Find("LvlBg/Lvl").GetComponent<UILabel>().text = string.Format("Lv{0} ", accLvlVO.Level);
			StringBuilder sb = new StringBuilder();
			// The diamond line is added only when the level reward's ItemCode is 20001; the
			// newline keeps it separate from the cap lines below.
			if (accLvlVO.ItemCode == 20001)
			{
				sb.Append(string.Format("[E50000]{0}[-] [FF9E10]Diamonds[-] has been sent to the mailbox.", accLvlVO.ItemCount));
			}
			
			if (sb.Length > 0)
			{
				sb.Append("\n");
			}
			
			sb.Append(string.Format("Max Comrade Tickets : [E50000]{0}[-]", accLvlVO.MaxUseCount));
			sb.Append("\n");
			sb.Append(string.Format("Max Crystals : [E50000]{0}[-]", accLvlVO.MaxMagicCount));
			trnfRwdSprt.Find("Rewards/Label").GetComponent<UILabel>().text = sb.ToString();
			
			
			
			trnfLvlUp.gameObject.SetActive(true);
			
			m_player.PlayEffectSound(m_auAcntLvlUp);
		}
		
		StartCoroutine(AnimateExperience(trnfRslt));
	}
	
	public void GoHeroInfo()
	{
		// Takes the hero index from the last character of the clicked parent's name: "Result2"
		// gives 2, then index 1. That name must end in a single digit.
		int nSel = int.Parse(UIEventTrigger.current.transform.parent.name.Substring(
			UIEventTrigger.current.transform.parent.name.Length - 1)) - 1;
				
		GameObject.Find("GameController").audio.clip = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
		if (CGameProxy.Instance.BGM == "Y")
		{
			GameObject.Find("GameController").audio.Play();
		}
		
		CGameProxy.Instance.DirHeroIndex = nSel;
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}

	/// <summary>
	/// Flips each card in m_itemList in turn, starting after 1 s. nSpace starts at SlotCount and
	/// drops by one per hero card revealed; once it is below zero, the finished hero card shows its
	/// "Sprite" child. With SlotCount 1, the first hero leaves 0 and the second drops to −1 and is
	/// marked.
	/// </summary>
	IEnumerator RotationDropItem(Transform trnfResult)
	{

		yield return new WaitForSeconds(1f);

		m_nDrpIdx = 0;
		int nCnt = CGameProxy.Instance.DropItemList.Count;
		int nSpace = CGameProxy.Instance.SlotCount;
		Debug.Log("MAX : " + CGameProxy.Instance.MaxSlot + " : HERO COUNT : " + CGameProxy.Instance.HeroList.Count);
		
		while(true)
		{
			if (m_nDrpIdx < nCnt)
			{
				Transform trnf = m_itemList[m_nDrpIdx];
				
				// Each step adds m_fSpeed degrees. At 90° or more the back becomes the front once,
				// because the sprite-name check stops a repeat. At 180° the card and its Hero and
				// Img children are reset to zero rotation and the index moves on.
				trnf.eulerAngles = new Vector3(0f, trnf.eulerAngles.y + m_fSpeed, 0f);
				if (trnf.eulerAngles.y >= 180f)
				{
					trnf.eulerAngles = new Vector3(0f, 0f, 0f);
					trnf.Find("Hero").eulerAngles = new Vector3(0f, 0f, 0f);
					trnf.Find("Img").eulerAngles = new Vector3(0f, 0f, 0f);
					
					m_player.PlayEffectSound(m_auItem);
					
					if (trnf.Find("Hero").gameObject.activeSelf)
					{
						if (nSpace < 0)
						{
							trnf.Find("Sprite").gameObject.SetActive(true);
						}
					}
					
					m_nDrpIdx++;
				}
				else if (trnf.eulerAngles.y >= 90f)
				{
					UISprite uiSprite = trnf.GetComponent<UISprite>();
					if (uiSprite.spriteName == "card_back")
					{
						uiSprite.spriteName = "card_front";
						
						CDropItemVO dropItemVO = CGameProxy.Instance.DropItemList[m_nDrpIdx];
						
						if (dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000)
						{
							trnf.Find("Hero").gameObject.SetActive(true);
							nSpace --;
							Debug.Log("============================================== : " + nSpace);
						}
						else
						{
							trnf.Find("Img").gameObject.SetActive(true);
						}
					}
				}
				yield return new WaitForSeconds(0.02f);
			}
			else
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Runs 40 steps 0.05 s apart (about 2 s of scaled time). Each step adds gained/40 to a float
	/// total per member: 200 experience adds 5 per step. Level and bar are recomputed from the old
	/// experience plus the truncated total. Members who started at their MaxLevel show 0 gained. If
	/// all three gains are zero, both the animation and the final pass are skipped.
	/// </summary>
	IEnumerator AnimateExperience(Transform trnfResult)
	{
		int nIdx = 0;
		int nCnt = 40;
		float[] fArr = new float[3];

		if (m_nArrExpr[0] + m_nArrExpr[1] + m_nArrExpr[2] > 0)
		{
			while (nIdx < nCnt)
			{
				for (int i = 0; i < 3; i++)
				{
					Transform trnfRslt = trnfResult.Find("Result" + (i + 1));
					
					if (CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience) 
						!= CGameProxy.Instance.TeamList[i].MaxLevel)
					{
						Transform trnfCharc = trnfRslt.Find("Hero/Charc");
						float fDiff = m_nArrExpr[i] * 1f / nCnt;
						fArr[i] += fDiff;
						
						int nOldLvl = CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience + ((int)fArr[i]));
						UILabel lblLvl = trnfRslt.Find("Level").GetComponent<UILabel>();
						lblLvl.text = "Lv" + nOldLvl;
						
						if (nOldLvl == CGameProxy.Instance.GetMaxLevel())
						{
							Transform trnfExprBar = trnfRslt.Find("ExprBar");
							trnfExprBar.GetComponent<UISlider>().value = 1f;
							trnfExprBar.Find("Label").GetComponent<UILabel>().text = string.Empty;
						}
						else
						{
							float fExprRatio = CGameProxy.Instance.GetLevelRatio(CGameProxy.Instance.TeamList[i].OldAccExperience + ((int)fArr[i]));
							Transform trnfExprBar = trnfRslt.Find("ExprBar");
							trnfExprBar.GetComponent<UISlider>().value = fExprRatio;
							trnfExprBar.Find("Label").GetComponent<UILabel>().text = (fExprRatio * 100f).ToString("##0.##") + "%";
							
							UILabel lblExpr = trnfRslt.Find("AcqExpr").GetComponent<UILabel>();
							lblExpr.text = fArr[i].ToString("###,##0");
						}
					}
					else
					{
						UILabel lblExpr = trnfRslt.Find("AcqExpr").GetComponent<UILabel>();
						lblExpr.text = "0";
					}
				}
				m_player.PlayEffectSound(m_auGraph);
				
				yield return new WaitForSeconds(0.05f);
				
				nIdx++;
			}
			
			// The final pass sets exact values from TotalExperience, so float rounding in the
			// steps does not linger. It shows "LvlUp" and plays its sound for each member whose
			// level rose.
			for (int i = 0; i < 3; i++)
			{
				Transform trnfRslt = trnfResult.Find("Result" + (i + 1));
				if (CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience) 
					!= CGameProxy.Instance.TeamList[i].MaxLevel)
				{
					Transform trnfCharc = trnfRslt.Find("Hero/Charc");
					int nOldLvl = CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].TotalExperience);
					UILabel lblLvl = trnfRslt.Find("Level").GetComponent<UILabel>();
					lblLvl.text = "Lv" + nOldLvl;
					
					if (nOldLvl == CGameProxy.Instance.GetMaxLevel())
					{
						Transform trnfExprBar = trnfRslt.Find("ExprBar");
						trnfExprBar.GetComponent<UISlider>().value = 1f;
						trnfExprBar.Find("Label").GetComponent<UILabel>().text = string.Empty;
					}
					else
					{
						float fExprRatio = CGameProxy.Instance.GetLevelRatio(CGameProxy.Instance.TeamList[i].TotalExperience);
						Transform trnfExprBar = trnfRslt.Find("ExprBar");
						trnfExprBar.GetComponent<UISlider>().value = fExprRatio;
						trnfExprBar.Find("Label").GetComponent<UILabel>().text = (fExprRatio * 100f).ToString("##0.##") + "%";
						
						UILabel lblExpr = trnfRslt.Find("AcqExpr").GetComponent<UILabel>();
						lblExpr.text = m_nArrExpr[i].ToString("###,##0");
					}
					
					if (CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].TotalExperience) 
						> CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience))
					{
						trnfRslt.Find("LvlUp").gameObject.SetActive(true);
						m_player.PlayEffectSound(m_auLvlUp);
					}
					else
					{
						trnfRslt.Find("LvlUp").gameObject.SetActive(false);
					}
				}
				else
				{
					UILabel lblExpr = trnfRslt.Find("AcqExpr").GetComponent<UILabel>();
					lblExpr.text = "0";
				}
			}
		}
		
		// On failure the continue alert opens 1 s after the experience display, whether or not any
		// experience was animated.
		if (!m_bSuccess)
		{
			StartCoroutine(DisplayConintinue());
		}
	}
	
	IEnumerator DisplayConintinue()
	{
		yield return new WaitForSeconds(1f);
		OpenAlert();
	}
	
	/// <summary>
	/// Turns the card to its back with Hero and Img hidden, then fills their content while they
	/// stay hidden; the flip coroutine reveals the right child at 90°. Codes 1 to 9999 are heroes
	/// with empty stars up to maxEnchant, 10000 is "jewel", and 10201 to 10205 use "result_ticket"
	/// plus the last digit (10203 gives "result_ticket3"). Code 0 is gold or the fail sprite
	/// depending on count, and 20001 and 20002 have their own sprites. Any other code leaves the
	/// sprite and label unchanged.
	/// </summary>
	void DisplayDropItem(Transform trnfItem, CDropItemVO dropItemVO)
	{
		ChangeDropItemBackground(trnfItem, true);
		
		Debug.Log("DisplayDropItem : " + dropItemVO.ItemCode + ":" + dropItemVO.ItemCount);
		
		if (dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000)
		{
			Transform trnfHero = trnfItem.Find("Hero");
			CCharacterVO charVO = CGameProxy.Instance.GetCharacter(dropItemVO.ItemCode);
			UISprite uiImg = trnfHero.Find("Charc").transform.GetComponent<UISprite>();
			uiImg.atlas = Resources.Load("UICharacter" + charVO.imageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
			uiImg.spriteName = charVO.imageName;
			for (int i = 0; i < 7; i++)
			{
				Transform trnfStar = trnfHero.Find("Charc/S" + (i + 1));
				if (i < charVO.maxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
					trnfStar.GetComponent<UISprite>().spriteName = "ico_star_bg";
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
			}
		}
		else if (dropItemVO.ItemCode == 10000)
		{
			Transform trnfSld = trnfItem.Find("Img");
			UISprite uiSld = trnfSld.GetComponent<UISprite>();
			UILabel lblImg = trnfSld.Find("Label").GetComponent<UILabel>();
			uiSld.spriteName = "jewel";
			lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
		}
		else if (dropItemVO.ItemCode >= 10201 && dropItemVO.ItemCode <= 10205)
		{
			Transform trnfSld = trnfItem.Find("Img");
			UISprite uiSld = trnfSld.GetComponent<UISprite>();
			UILabel lblImg = trnfSld.Find("Label").GetComponent<UILabel>();
			uiSld.spriteName = "result_ticket" + (dropItemVO.ItemCode % 10);
			lblImg.text = dropItemVO.ItemName;
		}
		else
		{
			Transform trnfSld = trnfItem.Find("Img");
			UISprite uiSld = trnfSld.GetComponent<UISprite>();
			UILabel lblImg = trnfSld.Find("Label").GetComponent<UILabel>();
			switch(dropItemVO.ItemCode)
			{
				case 0:
					if (dropItemVO.ItemCount > 0)
					{
						uiSld.spriteName = "gold";
						lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
					}
					else
					{
						uiSld.spriteName = "result_fail";
						lblImg.text = string.Empty;
					}
					break;
				case 20001:
					uiSld.spriteName = "diamond";
					lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
					break;
				case 20002:
					uiSld.spriteName = "wing";
					lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
					break;
			}
		}
	}
	
	/// <summary>
	/// Uses the same code mapping as DisplayDropItem but shows the matching Hero or Img child
	/// immediately, face up, with no flip.
	/// </summary>
	void DisplaySetItem(Transform trnfItem, CDropItemVO dropItemVO)
	{
		Transform trnfHero = trnfItem.Find("Hero");
		Transform trnfImg = trnfItem.Find("Img");

		if (dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000)
		{
			trnfImg.gameObject.SetActive(false);
			trnfHero.gameObject.SetActive(true);
			
			CCharacterVO charVO = CGameProxy.Instance.GetCharacter(dropItemVO.ItemCode);
			UISprite uiImg = trnfHero.Find("Charc").transform.GetComponent<UISprite>();
			uiImg.atlas = Resources.Load("UICharacter" + charVO.imageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
			uiImg.spriteName = charVO.imageName;
			for (int i = 0; i < 7; i++)
			{
				Transform trnfStar = trnfHero.Find("Charc/S" + (i + 1));
				if (i < charVO.maxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
					trnfStar.GetComponent<UISprite>().spriteName = "ico_star_bg";
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
			}
		}
		else if (dropItemVO.ItemCode == 10000)
		{
			trnfImg.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			
			UISprite uiSld = trnfImg.GetComponent<UISprite>();
			UILabel lblImg = trnfImg.Find("Label").GetComponent<UILabel>();
			uiSld.spriteName = "jewel";
			lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
		}
		else if (dropItemVO.ItemCode >= 10201 && dropItemVO.ItemCode <= 10205)
		{
			trnfImg.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			
			UISprite uiSld = trnfImg.GetComponent<UISprite>();
			UILabel lblImg = trnfImg.Find("Label").GetComponent<UILabel>();
			uiSld.spriteName = "result_ticket" + (dropItemVO.ItemCode % 10);
			lblImg.text = dropItemVO.ItemName;
		}
		else
		{
			trnfImg.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			
			UISprite uiSld = trnfImg.GetComponent<UISprite>();
			UILabel lblImg = trnfImg.Find("Label").GetComponent<UILabel>();
			switch(dropItemVO.ItemCode)
			{
				case 0:
					if (dropItemVO.ItemCount > 0)
					{
						uiSld.spriteName = "gold";
						lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
					}
					else
					{
						uiSld.spriteName = "result_fail";
						lblImg.text = string.Empty;
					}
					break;
				case 20001:
					uiSld.spriteName = "diamond";
					lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
					break;
				case 20002:
					uiSld.spriteName = "wing";
					lblImg.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
					break;
			}
		}	
	}
	
	/// <summary>
	/// Only the back state hides the Hero and Img children; switching to the front changes just the
	/// card sprite.
	/// </summary>
	void ChangeDropItemBackground(Transform trnfItem, bool bBack)
	{
		UISprite uiSprite = trnfItem.GetComponent<UISprite>();
		if (bBack)
		{
			uiSprite.spriteName = "card_back";
			trnfItem.Find("Img").gameObject.SetActive(false);
			trnfItem.Find("Hero").gameObject.SetActive(false);
		}
		else
		{
			uiSprite.spriteName = "card_front";
		}
	}
	
	void OpenAlert()
	{
		m_trnfAlert.gameObject.SetActive(true);
	}
	
	public void CloseAlert()
	{
		// Restores the failure panel's three navigation buttons that DisplayPlayResult hid, and
		// removes its overlay sprite.
		m_trnfFailure.Find("Sprite").gameObject.SetActive(false);
		m_trnfAlert.gameObject.SetActive(false);
		m_trnfFailure.Find("ButtonGomap").gameObject.SetActive(true);
		m_trnfFailure.Find("ButtonPrev").gameObject.SetActive(true);
		m_trnfFailure.Find("ButtonReplay").gameObject.SetActive(true);
	}
	
	public void ContinuePlay()
	{
		Debug.Log("ContinuePlayContinuePlay");
		
		// The diamond check is local and only blocks the request; the revive happens in the finish
		// handler once the proxy reports back.
		if (CGameProxy.Instance.Diamond < 3)
		{
			Alert("Not enough Diamonds.");
			return;
		}
		
		CGameProxy.Instance.ContinuePlayFinish += ContinuePlayFinishHandler;
		CGameProxy.Instance.ContinuePlayDia();
	}
	
	private void ContinuePlayFinishHandler()
	{
		CGameProxy.Instance.ContinuePlayFinish -= ContinuePlayFinishHandler;
	
		m_trnfAlert.gameObject.SetActive(false);
		m_trnfFailure.gameObject.SetActive(false);
		m_panelBg.gameObject.SetActive(false);
		
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		player.Revive();
	}
	
	public void Attack()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		player.Attack();
		
		Debug.Log("Attack");
	}
	
	/// <summary>
	/// The three numbered variants act on UITweener.current and are meant as tween finish handlers.
	/// Each hides the object, rewinds the tween and re-enables it, so the next activation plays
	/// from the start.
	/// </summary>
	public void ResetTweener3()
	{
		UITweener.current.gameObject.SetActive(false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
	}
	
	/// <summary>
	/// Resets the tweener.
	/// </summary>
	public void ResetTweener()
	{
		UITweener uiTween = m_trnfSuceess.Find("Ruler").GetComponent<UITweener>();
		uiTween.gameObject.SetActive(false);
		uiTween.ResetToBeginning();
		uiTween.enabled = true;
	}
	
	public void ResetTweener2()
	{
		Transform trnf = UITweener.current.transform;
		trnf.gameObject.SetActive(false);
		
		TweenPosition tweenPos = trnf.GetComponent<TweenPosition>();
		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;
		
		TweenScale tweenScl = trnf.GetComponent<TweenScale>();
		tweenScl.ResetToBeginning();
		tweenScl.enabled = true;
	}
	
	public void ResetTweener4()
	{
		Transform trnf = UITweener.current.transform;
		trnf.gameObject.SetActive(false);
		
		// Expects two TweenScale components and one TweenAlpha on the same object; index [1]
		// throws if only one TweenScale is present.
		TweenScale tweenScl = trnf.GetComponents<TweenScale>()[0];
		tweenScl.ResetToBeginning();
		tweenScl.enabled = true;
		
		tweenScl = trnf.GetComponents<TweenScale>()[1];
		tweenScl.ResetToBeginning();
		tweenScl.enabled = true;
		
		TweenAlpha tweenAlp = trnf.GetComponent<TweenAlpha>();
		tweenAlp.ResetToBeginning();
		tweenAlp.enabled = true;
	}
	
	public void ClosePanelClear()
	{
		transform.Find("GameTextPanel/PanelClear").gameObject.SetActive(false);
	}
	
	private void Alert(string sMsg)
	{
		Debug.Log("Alert : " + sMsg);
		m_trnfAlrt.gameObject.SetActive(true);
		UILabel uiLbl = m_trnfAlrt.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLbl.text = sMsg;
	}
	
	public void AlertClose()
	{
		m_trnfAlrt.gameObject.SetActive(false);
	}
	
	public void ChangeCharacters()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		int nNewIdx = player.ChangeCharactersButton();
		
		// A return of −1 from ChangeCharactersButton means no switch took place, so the Change
		// button stays visible.
		if (nNewIdx > -1)
		{
			transform.Find("Panel/Change").gameObject.SetActive(false);
		}
	}
	
	public void FinishResultMessage()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		player.FinishResultMessage();
	}
	
	public void OpenRewardPopup(string[] sArr, int nAreaNum)
	{
		m_sArr = sArr;
		m_nAreaNum = nAreaNum;
		
		// Computed before the reward is shown, so the mailbox note in DisplayPlayResult reflects
		// the slot state at popup time.
		if (CGameProxy.Instance.MaxSlot <= CGameProxy.Instance.HeroList.Count)
		{
			m_bFull = true;
		}
		else
		{
			m_bFull = false;
		}
		
		CGameProxy.Instance.SetRewardsItem(false);
		
		m_panelBg.gameObject.SetActive(true);
		Transform trnfRwdSprt = m_trnfRwdSprt.Find("Item2");
		
		Debug.Log("OpenRewardPopup : " + CGameProxy.Instance.DropItemList[0].ItemName + ":" + CGameProxy.Instance.DropItemList[0].ItemCount + ":" + CGameProxy.Instance.DropItemList[0].ItemCode);
		
		// The reward card Item2 is shown face up at once.
		DisplaySetItem(trnfRwdSprt, CGameProxy.Instance.DropItemList[0]);
		
		m_trnfRwdSprt.parent.gameObject.SetActive(true);
		// Started by name so that SelectSet and SelectRandom can stop it with StopCoroutine using
		// the same string.
		StartCoroutine("StartCountDown");
	}
	
	IEnumerator StartCountDown()
	{
		UILabel uiLbl = m_trnfRwdSprt.Find("Time").GetComponent<UILabel>();
		int nCnt = 9;
		
		// Shows 9 after the first second and 0 after the tenth, then clears the label and picks
		// SelectSet automatically.
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(1);
			uiLbl.text = (nCnt - i).ToString();
			Debug.Log("StartCountDown : " + uiLbl.text);
		}
		
		uiLbl.text = string.Empty;
		
		SelectSet();
	}
	
	public void SelectSet()
	{
		StopCoroutine("StartCountDown");

		m_nSelRewd = 2;
		
		Transform trnfItem1 = m_trnfRwdSprt.Find("Item1");
		Transform trnfItem2 = m_trnfRwdSprt.Find("Item2");
		// Both colliders are disabled so a second pick cannot start another flip. Both pick
		// methods flip Item1.
		trnfItem1.GetComponent<BoxCollider>().enabled = false;
		trnfItem2.GetComponent<BoxCollider>().enabled = false;
		
		CDropItemVO dropItemVO = CGameProxy.Instance.GetShowRewardsItem();
		DisplayDropItem(trnfItem1, dropItemVO);
		
		Debug.Log("SelectSet");
		
		// bSel false makes RotationRewardsItem treat an empty result as granted rather than as a
		// failed draw.
		StartCoroutine(RotationRewardsItem(trnfItem1, dropItemVO, false));
	}
	
	public void SelectRandom()
	{
		StopCoroutine("StartCountDown");
		
		m_nSelRewd = 1;
		
		Transform trnfItem1 = m_trnfRwdSprt.Find("Item1");
		Transform trnfItem2 = m_trnfRwdSprt.Find("Item2");
		trnfItem1.GetComponent<BoxCollider>().enabled = false;
		trnfItem2.GetComponent<BoxCollider>().enabled = false;
		
		// Called with true before Item1 shows DropItemList[0]; OpenRewardPopup makes the same call
		// with false.
		CGameProxy.Instance.SetRewardsItem(true);
		
		DisplayDropItem(trnfItem1, CGameProxy.Instance.DropItemList[0]);
		
		Debug.Log("SelectRandom");
		
		StartCoroutine(RotationRewardsItem(trnfItem1, CGameProxy.Instance.DropItemList[0], true));
	}
	
	/// <summary>
	/// Flips one card with the same 30° steps as RotationDropItem, then starts
	/// AfterSelectRewardItem. It puts the result effect and text on "Item" + m_nSelRewd. Only an
	/// empty result (code 0, count 0) from the random pick gets the fail sound, effect and message.
	/// </summary>
	IEnumerator RotationRewardsItem(Transform trnf, CDropItemVO dropItemVO, bool bSel)
	{
		while(true)
		{
			trnf.eulerAngles = new Vector3(0f, trnf.eulerAngles.y + m_fSpeed, 0f);
			if (trnf.eulerAngles.y >= 180f)
			{
				trnf.eulerAngles = new Vector3(0f, 0f, 0f);
				trnf.Find("Hero").eulerAngles = new Vector3(0f, 0f, 0f);
				trnf.Find("Img").eulerAngles = new Vector3(0f, 0f, 0f);
				
				m_player.PlayEffectSound(m_auItem);
				
				break;
			}
			else if (trnf.eulerAngles.y >= 90f)
			{
				UISprite uiSprite = trnf.GetComponent<UISprite>();
				if (uiSprite.spriteName == "card_back")
				{
					uiSprite.spriteName = "card_front";
					
					if (dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000)
					{
						trnf.Find("Hero").gameObject.SetActive(true);
					}
					else
					{
						trnf.Find("Img").gameObject.SetActive(true);
					}
				}
			}
			
			yield return new WaitForSeconds(0.02f);
		}
		
		StartCoroutine("AfterSelectRewardItem");
		
		Transform trnfItem = m_trnfRwdSprt.Find("Item" + m_nSelRewd);

		if (dropItemVO.ItemCode == 0 && dropItemVO.ItemCount == 0)
		{
			if (bSel)
			{
				m_player.PlayEffectSound(m_auSelRewdsFail);
				trnfItem.Find("result_fail_FX_00").gameObject.SetActive(true);
				
				m_trnfRwdSprt.Find("Des").GetComponent<UILabel>().text = "Better luck next time...";
			}
			else
			{
				m_player.PlayEffectSound(m_auSelRewds);
				trnfItem.Find("result_reward_FX").gameObject.SetActive(true);
				
				m_trnfRwdSprt.Find("Des").GetComponent<UILabel>().text = "The reward is granted!";
			}
		}
		else
		{
			m_player.PlayEffectSound(m_auSelRewds);
			trnfItem.Find("result_reward_FX").gameObject.SetActive(true);
			
			m_trnfRwdSprt.Find("Des").GetComponent<UILabel>().text = "The reward is granted!";
		}
	}
	
	IEnumerator AfterSelectRewardItem()
	{
		// The 1 s wait lets the flip effect play before ReceiveRewardsItem is called and the OK
		// button appears.
		yield return new WaitForSeconds(1f);
		
		CGameProxy.Instance.ReceiveRewardsItem();
		
		m_trnfRwdSprt.Find("Time").gameObject.SetActive(false);
		
		m_trnfRwdSprt.Find("ButtonOK").gameObject.SetActive(true);
	}
	
	public void CloseRewardsItemPopup()
	{
		// Clearing the second reward first means DisplayPlayResult shows only the first card.
		CGameProxy.Instance.OtherRewardsitem = null;
		m_trnfRwdSprt.parent.gameObject.SetActive(false);
		DisplayPlayResult(m_sArr, m_nAreaNum);
		
		// The gold HUD label is refreshed after the result panel so it shows the proxy's current
		// gold.
		UILabel uiLbl = transform.Find("Panel/Gold/Label").GetComponent<UILabel>();
		uiLbl.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
	}
	
	public void ReceiveAnotherItem()
	{
		// Needs 10 diamonds. If the proxy then holds an OtherRewardsitem, DisplayPlayResult shows
		// it as a second card.
		if (CGameProxy.Instance.Diamond < 10)
		{
			Alert("Not enough Diamonds.");
			return;
		}
		
		CGameProxy.Instance.ReceiveAnotherRewardsItem();
		m_trnfRwdSprt.parent.gameObject.SetActive(false);
		DisplayPlayResult(m_sArr, m_nAreaNum);
		
		UILabel uiLbl = transform.Find("Panel/Gold/Label").GetComponent<UILabel>();
		uiLbl.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
	}
	
	public void OnPress(bool val)
	{
		Debug.Log("OnPress : " + Time.time);
	}

	public void Summon()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		player.Summon();
	}
	
	public void GoOpenEnchant()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		int nSel = 0;
		// Finds the current hero among the first three team entries: a match at 0 gives 0, at 1
		// gives 1, and anything else gives 2, even when no entry matches.
		if (CGameProxy.Instance.TeamList[0].HeroNo != player.Hero.HeroNo)
		{
			if (CGameProxy.Instance.TeamList[1].HeroNo == player.Hero.HeroNo)
			{
				nSel = 1;
			}
			else
			{
				nSel = 2;
			}
		}
		
		GameObject.Find("GameController").audio.clip = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
		if (CGameProxy.Instance.BGM == "Y")
		{
			GameObject.Find("GameController").audio.Play();
		}
		
		// TeamPopupNo 1 here and 2 in GoOpenEquipment tell the team scene which popup to open; the
		// previous scene is set to "main".
		CGameProxy.Instance.TeamPopupNo = 1;
		CGameProxy.Instance.DirHeroIndex = nSel;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}
	
	public void GoOpenEquipment()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		int nSel = 0;
		if (CGameProxy.Instance.TeamList[0].HeroNo != player.Hero.HeroNo)
		{
			if (CGameProxy.Instance.TeamList[1].HeroNo == player.Hero.HeroNo)
			{
				nSel = 1;
			}
			else
			{
				nSel = 2;
			}
		}
		
		GameObject.Find("GameController").audio.clip = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
		if (CGameProxy.Instance.BGM == "Y")
		{
			GameObject.Find("GameController").audio.Play();
		}
		
		CGameProxy.Instance.TeamPopupNo = 2;
		CGameProxy.Instance.DirHeroIndex = nSel;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}

	public void CloseLevelUpPanel()
	{
		transform.Find("GameTextPanel/PanelLevelUp").gameObject.SetActive(false);
	}
}
