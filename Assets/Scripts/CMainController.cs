/*
 * Runs the main lobby scene as a Unity component. Start reads shared state from the CGameProxy
 * singleton, spawns the team characters at nine fixed markers, fills the account, resource and
 * attendance UI, and subscribes to proxy events that OnDestroy later removes. Player actions
 * arrive through public UI callbacks: they open or close panels, ask the proxy for server work,
 * and repaint when the matching proxy event fires. The integer m_nScene records which panel is in
 * front, so the Escape key in Update can close it; the values 99 and 100 get no Escape action. A
 * mode number and a step counter drive the scripted guides, whose final step reports to the proxy
 * and leads to a scene reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using UnityEngine;
using LitJson;

public class CMainController : MonoBehaviour {
	/// <summary>
	/// Character transform hit by the last click-up raycast in Update; PlayOneShot reads its
	/// Animator.
	/// </summary>
	Transform m_trnfSel;
	/// <summary>
	/// Nine spawn markers in team-major order: index i is team i/3, slot i%3, so Pos01 to Pos03
	/// hold team 0 and Pos21 to Pos23 hold team 2.
	/// </summary>
	Transform[] m_arrPos;
	/// <summary>
	/// Characters spawned on the markers, indexed like m_arrPos; an entry stays null where that
	/// team slot is empty.
	/// </summary>
	Transform[] m_arrTrnf;
	/// <summary>
	/// Camera target for each team index 0 to 2; team switches tween the main camera between these
	/// points.
	/// </summary>
	Vector3[] m_v3PosCam;

	/// <summary>
	/// Which panel is in front, read by the Escape handling in Update: 0 lobby, 1 nickname, 2
	/// settings, 3 free battle, 4 key reward, 5 active skills, 6 tutorial list, 7 team prompt, 90
	/// help. The values 99 and 100 get no Escape action.
	/// </summary>
	int m_nScene = 0;

	Animator m_ani;

	bool m_bMoveRight = false;
	bool m_bMoveLeft  = false;
	int m_nBaseIdx    = 0;
	bool m_bTouch     = false;

	float m_fStartPosX;

	float m_fSpeed = 5f;

	bool m_bMenuOpen = false;

	string sCharacterAtlasNo;

	Transform m_trFootBtnBox;
	Transform m_trnfTopUI;

	Transform m_trnfRoot;

	/// <summary>
	/// Team currently shown. The wrap-around in ChangeTeamRight and ChangeTeamLeft keeps it in 0 to
	/// 2, and ChangeTeamTweenFinish saves it to the proxy.
	/// </summary>
	int m_nTeamIdx = 0;

	/// <summary>
	/// Row and effect prefabs loaded in Start; the two effect prefabs come from an asset bundle,
	/// and each spawned copy is destroyed after two seconds.
	/// </summary>
	Transform m_trnfItemPrf;
	Transform m_trnfRsltPrf;
	Transform m_trnfActPrf;
	Transform m_trnfActUpgPrf;

	/// <summary>
	/// Clips that PlaySound picks with codes 1 to 4, in this order.
	/// </summary>
	AudioClip m_auKeyRewd;
	AudioClip m_auPss;
	AudioClip m_auActUpg;
	AudioClip m_auAttd;

	/// <summary>
	/// Bundle holding the atlases used by ChangeBackgroundImage and the help image methods; it is
	/// set only in the Start branch for a finished tutorial.
	/// </summary>
	AssetBundle m_bundleTuto;

	/// <summary>
	/// Keeps the tooltip countdown coroutine looping; CloseTooltip clears it, and the coroutine
	/// exits on its next pass.
	/// </summary>
	bool m_bTimer = false;

	/// <summary>
	/// Gold total of the passive items currently checked in the free battle panel.
	/// GetFreeBattleInfoFinishHandler rebuilds it, and each toggle adjusts it.
	/// </summary>
	int m_nPssItemGold = 0;

	void Awake() {

	}

	// Use this for initialization
	void Start ()
	{
		// While Tutorial is still "N", only the dungeon tutorial is requested, and none of the
		// lobby setup below runs.
		if(CGameProxy.Instance.Tutorial == "N")
		{
			CGameProxy.Instance.GetDungeonTutorial();
		}
		else
		{
			NGUIDebug.Log(string.Empty);

			CGameProxy.Instance.StartCheckWing();
			
			// BGM "N" stops the GameController music; otherwise playback starts only if the music
			// is not already playing, so returning to the lobby does not restart the track.
			if(CGameProxy.Instance.BGM == "N")
			{
				GameObject.Find("GameController").audio.Stop();
			}
			else
			{
				if(!GameObject.Find("GameController").audio.isPlaying)
					GameObject.Find("GameController").audio.Play();
			}

			m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");

			m_v3PosCam = new Vector3[3];
			m_v3PosCam[0] = new Vector3(1.7f, 5.349524f, 12.1f);
			m_v3PosCam[1] = new Vector3(-5.016995f, 5.349524f, 7.375626f);
			m_v3PosCam[2] = new Vector3(-13.1f, 5.349524f, 12.1f);
			m_arrPos = new Transform[9];
			m_arrTrnf = new Transform[9];
			m_arrPos[0] = GameObject.Find("Pos01").transform;
			m_arrPos[1] = GameObject.Find("Pos02").transform;
			m_arrPos[2] = GameObject.Find("Pos03").transform;
			m_arrPos[3] = GameObject.Find("Pos11").transform;
			m_arrPos[4] = GameObject.Find("Pos12").transform;
			m_arrPos[5] = GameObject.Find("Pos13").transform;
			m_arrPos[6] = GameObject.Find("Pos21").transform;
			m_arrPos[7] = GameObject.Find("Pos22").transform;
			m_arrPos[8] = GameObject.Find("Pos23").transform;

			m_trnfRoot = transform;
			m_trnfItemPrf = Resources.Load("Item", typeof(Transform)) as Transform;

			m_trnfActPrf = Resources.Load("ActiveItem", typeof(Transform)) as Transform;
			AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
			m_trnfRsltPrf = bundle.Load("free_treasure_box_FX", typeof(Transform)) as Transform;
			m_trnfActUpgPrf = bundle.Load("PlayerSkillFX", typeof(Transform)) as Transform;

			AssetBundle bundle2 = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
			m_auKeyRewd = bundle2.Load("001_main_keyopenbox_001", typeof(AudioClip)) as AudioClip;
			m_auPss = bundle2.Load("001_main_passive_001", typeof(AudioClip)) as AudioClip;
			m_auActUpg = bundle2.Load("001_main_activeupgrade_001", typeof(AudioClip)) as AudioClip;
			m_auAttd = bundle2.Load("001_dg_stamp_002", typeof(AudioClip)) as AudioClip;

			AssetBundle bundle3 = CGameProxy.Instance.GetAssetBundle("Characters001.unity3d");
			
			// Walks the nine slots in team-major order; for example i = 5 reads team 1, slot 2 and
			// spawns at Pos13. Each hero is turned 180 degrees about Y and gets a shadow 0.02
			// above its position. The shadow is laid flat by a 90-degree X rotation and parented
			// so it follows the character.
			for(int i = 0; i < 9; i++)
			{
				if(CGameProxy.Instance.TeamAllList[i/3][i%3] != null)
				{
					CGameProxy.Instance.TeamAllList[i/3][i%3].Init();
					m_arrTrnf[i] = Instantiate(CGameProxy.Instance.TeamAllList[i/3][i%3].CharacterPrefab, m_arrPos[i].position, m_arrPos[i].rotation) as Transform;
					m_arrTrnf[i].eulerAngles = new Vector3(0, 180f, 0);
					Transform trnfShadow = Instantiate(Resources.Load("CharShadow", typeof(Transform)), new Vector3(m_arrTrnf[i].position.x, m_arrTrnf[i].position.y + 0.02f, m_arrTrnf[i].position.z), m_arrTrnf[i].rotation) as Transform;
					trnfShadow.eulerAngles = new Vector3(90f, 0, 0);
					trnfShadow.localScale = new Vector3(1.1f, 1.1f, 1.1f);
					trnfShadow.parent = m_arrTrnf[i];
				}
			}





			// The camera tweens from wherever it is to the saved active team's position.
			TweenPosition tweenPos = Camera.main.transform.GetComponent<TweenPosition>();
			tweenPos.to = m_v3PosCam[CGameProxy.Instance.ActiveTeam];
			tweenPos.enabled = true;

			m_nTeamIdx = CGameProxy.Instance.ActiveTeam;

			m_trFootBtnBox = m_trnfRoot.Find("PanelWindow/Menu").transform;

			m_trFootBtnBox.Find("GoBattle").GetComponent<UIButton>().isEnabled = false;

			// A guide flag of "N" shows the First marker on the related button: index 2 belongs to
			// the battle button and index 1 to the shop. OpenActiveSkill checks index 0.
			if(CGameProxy.Instance.Guides[2] == "N")
			{
				m_trFootBtnBox.Find("GoBattle/First").gameObject.SetActive(true);
			}
			else
			{
				m_trFootBtnBox.Find("GoBattle/First").gameObject.SetActive(false);
			}

			if(CGameProxy.Instance.Guides[1] == "N")
			{
				m_trnfRoot.Find("SMenu/Sprite/Shop/First").gameObject.SetActive(true);
			}
			else
			{
				m_trnfRoot.Find("SMenu/Sprite/Shop/First").gameObject.SetActive(false);
			}

			// The battle button stays disabled unless area 1 already lists at least one dungeon.
			CAreaVO vo = CGameProxy.Instance.GetArea(1);
			if(vo.DungeonList.Count > 0)
			{
				m_trFootBtnBox.Find("GoBattle").GetComponent<UIButton>().isEnabled = true;
			}

			m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");

			Transform trnfAcc = m_trnfRoot.Find("PanelWindow/Account");
			// Account level and experience ratio both come from AccountLevelManager. The percent
			// label is the slider value times 100 with format 0.0#, so 0.4567 shows 45.67% and
			// 0.45 shows 45.0%.
			trnfAcc.Find("Lvl").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel(CGameProxy.Instance.AccExperience));
			trnfAcc.Find("Nickname").GetComponent<UILabel>().text = CGameProxy.Instance.Nickname;
			trnfAcc.Find("Progress Bar").GetComponent<UISlider>().value = CGameProxy.Instance.AccountLevelManager.GetExprRatio(CGameProxy.Instance.AccExperience);
			trnfAcc.Find("Progress Bar/Label").GetComponent<UILabel>().text = (trnfAcc.Find("Progress Bar").GetComponent<UISlider>().value * 100f).ToString("0.0#") + "%";
			// IsLevelUp shows the marker on the active skill button; OpenActiveSkill clears the
			// flag.
			if(CGameProxy.Instance.IsLevelUp)
			{
				trnfAcc.Find("ButtonAct/First").gameObject.SetActive(true);
			}
			else
			{
				trnfAcc.Find("ButtonAct/First").gameObject.SetActive(false);
			}
			UseGoodsUpdateHandler();

			// A profile image is loaded unless the string is empty or the literal text null;
			// LoadImage fills the texture asynchronously.
			if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
			{
				trnfAcc.Find("Image").gameObject.SetActive(false);
				trnfAcc.Find("Texture").gameObject.SetActive(true);
				StartCoroutine(LoadImage(trnfAcc.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
			}
			else
			{
				trnfAcc.Find("Image").gameObject.SetActive(true);
				trnfAcc.Find("Texture").gameObject.SetActive(false);
			}
			
			// Ten proxy events are subscribed here and the same ten are removed in OnDestroy. A
			// handler added here needs a matching removal there, or the proxy keeps calling into
			// this scene after it is destroyed.
			CGameProxy.Instance.UpdateResource += new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
			CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
			CGameProxy.Instance.UpdatePostBox += new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);
			CGameProxy.Instance.GetAccountAchieveRewardsCountFinish += new CGameProxy.GetAccountAchieveRewardsCountFinishDelegate(GetAccountAchieveRewardsCountFinishHandler);
			CGameProxy.Instance.UseGoodsUpdate += new CGameProxy.UseGoodsUpdateDelegate(UseGoodsUpdateHandler);

			CGameProxy.Instance.UpgradeActiveSkillFinish += new CGameProxy.UpgradeActiveSkillFinishDelegate(UpgradeActiveSkillFinishHandler);

			CGameProxy.Instance.UpdMissionFinish += new CGameProxy.UpdMissionFinishDelegate(UpdMissionFinishHandler);
			CGameProxy.Instance.UpdGuideFinish += new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);
			CGameProxy.Instance.GetFreeBattleInfoFinish += new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
			CGameProxy.Instance.SelectKeyRewardFinish += new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);

			// Paints the current resources once, then requests the post box state and the
			// achievement reward count. Their answers arrive through UpdatePostBoxHandler and
			// GetAccountAchieveRewardsCountFinishHandler.
			UpdateResourceHandler();
			CGameProxy.Instance.GetNewPost();
			CGameProxy.Instance.GetAccountAchieveRewardsCount();

			CGameProxy.Instance.PreviousList.Clear();

			m_trnfRoot.Find("PanelWindow/NoDeck").gameObject.SetActive(false);


			// The Tuto tab stays hidden unless at least one mission flag is still "N".
			Transform trnfTuto = m_trnfRoot.Find("PanelWindow/TopUI/Tuto");
			trnfTuto.gameObject.SetActive(false);
			for(int i = 0; i < CGameProxy.Instance.Missions.Length; i++)
			{
				if(CGameProxy.Instance.Missions[i] == "N")
				{
					trnfTuto.gameObject.SetActive(true);
					break;
				}	
			}

			// UpdMissionFinishHandler leaves a positive Tuto value before it reloads the scene, so
			// the tutorial list opens with the cleared mission animated.
			if(CGameProxy.Instance.Tuto > 0)
			{
				OpenTutorial();
			}

			// The attendance board is built only when AttendCount is positive, and the count is
			// zeroed afterwards, so the board appears once per reward.
			if(CGameProxy.Instance.AttendCount > 0)
			{
				Transform trnfAttend = m_trnfRoot.Find("PanelAttend");
				Transform trnfBg = trnfAttend.Find("Bg");

				for(int i = 0; i < CGameProxy.Instance.AttendRewardList.Count; i++)
				{
					CAttendRewardVO vo2 = CGameProxy.Instance.AttendRewardList[i];

					// Slots are named by a one-based, two-digit index: i = 0 reads AttendReward01.
					Transform trnf = trnfBg.Find("AttendReward" + (i+1).ToString("0#"));
					if(vo2.SpcYn == "Y")
					{
						trnf.GetComponent<UISprite>().spriteName = "Att_bg_2";
						trnf.Find("attend_hero_fx").gameObject.SetActive(true);
					}
					trnf.Find("SeqNo").GetComponent<UILabel>().text = vo2.SequenceNo.ToString();

					string sSprtNm = string.Empty;
					// The item code chooses the icon sprite. Codes above 40000 and below 50000
					// split at 40101 between two hero icons, and any code not listed leaves the
					// sprite name empty.
					if(vo2.ItemCode == 0)
					{
						sSprtNm = "money";
					}
					else if(vo2.ItemCode == 10000)
					{
						sSprtNm = "magic";
					}
					else if(vo2.ItemCode == 20001)
					{
						sSprtNm = "diamond";
					}
					else if(vo2.ItemCode == 20002)
					{
						sSprtNm = "wing";
					}
					else if(vo2.ItemCode == 30001)
					{
						sSprtNm = "Att_point";
					}
					else if(vo2.ItemCode > 40000 && vo2.ItemCode < 50000)
					{
						if(vo2.ItemCode <= 40101)
							sSprtNm = "Att_goldhero";
						else
							sSprtNm = "Att_nomalhero";
					}

					trnf.Find("Sprite").GetComponent<UISprite>().spriteName = sSprtNm;

					// Positive counts show as x with thousands separators, so 1000 gives x1,000.
					// Zero or negative counts show a star and the absolute value, so -3 gives ★3.
					if(vo2.Count > 0)
					{
						trnf.Find("Label").GetComponent<UILabel>().text = "x" + vo2.Count.ToString("#,###");
					}
					else
					{
						trnf.Find("Label").GetComponent<UILabel>().text = "★" + Mathf.Abs(vo2.Count).ToString();
					}

					// Every day up to AttendCount gets its cover shown. Only the day equal to
					// AttendCount replays the stamp tween, which plays the stamp sound when it
					// finishes.
					if(CGameProxy.Instance.AttendCount >= vo2.SequenceNo)
					{
						if(CGameProxy.Instance.AttendCount == vo2.SequenceNo)
						{
							TweenScale tw = trnf.Find("Cover/Sprite").GetComponent<TweenScale>();
							tw.ResetToBeginning();
							EventDelegate.Add(tw.onFinished, new EventDelegate.Callback(PlaySoundHandler));
							tw.enabled = true;
						}
						trnf.Find("Cover").gameObject.SetActive(true);
					}
				}

				trnfAttend.gameObject.SetActive(true);
				CGameProxy.Instance.AttendCount = 0;
			}



			// Paints the character panels for the restored team; this also writes the team back
			// through UpdActiveTeam.
			ChangeTeamTweenFinish();

		}

	}

	/// <summary>
	/// Finish callback of the attendance stamp tween; plays clip 4.
	/// </summary>
	void PlaySoundHandler()
	{
		PlaySound(4);
	}

	/// <summary>
	/// Removes each handler Start added; a new delegate built from the same method compares equal,
	/// so the removal matches the original subscription. The null check covers the case where the
	/// proxy instance is already gone.
	/// </summary>
	void OnDestroy()
	{
		if(CGameProxy.Instance != null)
		{
			CGameProxy.Instance.UpdGuideFinish -= new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);
			CGameProxy.Instance.GetFreeBattleInfoFinish -= new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
			CGameProxy.Instance.SelectKeyRewardFinish -= new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);

			CGameProxy.Instance.UpdMissionFinish -= new CGameProxy.UpdMissionFinishDelegate(UpdMissionFinishHandler);

			CGameProxy.Instance.UpgradeActiveSkillFinish -= new CGameProxy.UpgradeActiveSkillFinishDelegate(UpgradeActiveSkillFinishHandler);

			CGameProxy.Instance.GetAccountAchieveRewardsCountFinish -= new CGameProxy.GetAccountAchieveRewardsCountFinishDelegate(GetAccountAchieveRewardsCountFinishHandler);

			CGameProxy.Instance.UpdatePostBox -= new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);

			CGameProxy.Instance.UpdateMessage -= new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);

			CGameProxy.Instance.UpdateResource -= new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);

			CGameProxy.Instance.UseGoodsUpdate -= new CGameProxy.UseGoodsUpdateDelegate(UseGoodsUpdateHandler);
		}
	}

	public void CloseAttend()
	{
		m_trnfRoot.Find("PanelAttend").gameObject.SetActive(false);
	}

	/// <summary>
	/// Tooltip for a held goods icon. The trigger's name after its first three characters is the
	/// goods number, so Use35 gives 35. Icons whose sprite name contains _off do nothing, and a
	/// number missing from UseGoodsList closes the tooltip instead.
	/// </summary>
	public void DisplayUseGoodsTooltip()
	{
		int nNo = int.Parse(UIEventTrigger.current.name.Substring(3));
		if(UIEventTrigger.current.GetComponent<UISprite>().spriteName.IndexOf("_off") == -1)
		{
			Transform trnfTp = UIEventTrigger.current.transform.parent.Find("UseDes");

			CUseGoodsVO vo = null;
			for(int i = 0; i < CGameProxy.Instance.UseGoodsList.Count; i++)
			{
				if(CGameProxy.Instance.UseGoodsList[i].GoodsNo == nNo)
				{
					vo = CGameProxy.Instance.UseGoodsList[i];
					break;
				}
			}

			if(vo == null)
			{
				CloseTooltip();
			}
			else
			{
				trnfTp.Find("Nm").GetComponent<UILabel>().text = vo.GoodsName;
				// Remaining time is EndDate minus the proxy's current time; the coroutine below
				// refreshes the label each second while m_bTimer holds.
				TimeSpan tm = (vo.EndDate - CGameProxy.Instance.CurrentDateTime);
				UILabel uiLbl = trnfTp.Find("Tm").GetComponent<UILabel>();
				uiLbl.text = string.Format("(Time Left [FF8A00]{0}[-])", GetTimeFormat(tm));
				m_bTimer = true;
				StartCoroutine(StartUseGoodsRemainTime(vo, uiLbl));
				trnfTp.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Loops until m_bTimer is false, waiting one second before each refresh. The flag is checked
	/// before the wait, so one more refresh can run after CloseTooltip.
	/// </summary>
	IEnumerator StartUseGoodsRemainTime(CUseGoodsVO gdsVO, UILabel uiLbl)
	{
		while(true)
		{
			if(m_bTimer)
			{
				yield return new WaitForSeconds(1f);
				TimeSpan tm = (gdsVO.EndDate - CGameProxy.Instance.CurrentDateTime);
				uiLbl.text = string.Format("(Time Left [FF8A00]{0}[-])", GetTimeFormat(tm));
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Formats hours:minutes:seconds with days folded into hours, so 1 day 2 h 3 min 4 s gives
	/// 26:03:04; any negative span gives 00:00:00.
	/// </summary>
	string GetTimeFormat(TimeSpan tm)
	{
		if(tm.TotalSeconds >= 0)
		{
			int nTotalHour = tm.Days * 24;
			return (tm.Hours + nTotalHour).ToString("0#") + ":" + tm.Minutes.ToString("0#") + ":" + tm.Seconds.ToString("0#");
		}
		else
			return "00:00:00";
	}

	/// <summary>
	/// Hides the tooltip and ends the countdown loop through m_bTimer.
	/// </summary>
	public void CloseTooltip()
	{
		Transform trnfTp = m_trnfRoot.Find("PanelWindow/Account/UseDes");
		m_bTimer = false;
		trnfTp.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only Use35 is reset to its off sprite; then each held goods icon is switched to the sprite
	/// use plus its number, and any open tooltip is closed. Every GoodsNo in UseGoodsList needs a
	/// matching UseN child, since Find returns null otherwise.
	/// </summary>
	void UseGoodsUpdateHandler()
	{
		Transform trnfAcc = m_trnfRoot.Find("PanelWindow/Account");

		trnfAcc.Find("Use35").GetComponent<UISprite>().spriteName = "use35_off";

		for(int i = 0; i < CGameProxy.Instance.UseGoodsList.Count; i++)
		{
			trnfAcc.Find("Use" + CGameProxy.Instance.UseGoodsList[i].GoodsNo).GetComponent<UISprite>().spriteName = "use" + CGameProxy.Instance.UseGoodsList[i].GoodsNo;
		}

		CloseTooltip();
	}

	/// <summary>
	/// Hides the three character panels and tweens the camera from the current team's spot to the
	/// next, wrapping 2 to 0. It repaints at once through ChangeTeamTweenFinish instead of waiting
	/// for the tween to end.
	/// </summary>
	public void ChangeTeamRight()
	{
		Transform trnfWindow = m_trnfRoot.Find("PanelWindow");

		for(int i = 0; i < 3; i++)
		{
			trnfWindow.Find("Charc" + (i+1)).gameObject.SetActive(false);
		}

		TweenPosition tweenPos = Camera.main.transform.GetComponent<TweenPosition>();
		tweenPos.from = m_v3PosCam[m_nTeamIdx];
		m_nTeamIdx++;

		if(m_nTeamIdx > 2)
			m_nTeamIdx = 0;

		tweenPos.to = m_v3PosCam[m_nTeamIdx];
		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;

		trnfWindow.Find("NoDeck").gameObject.SetActive(false);

		ChangeTeamTweenFinish();
	}

	/// <summary>
	/// Mirror of ChangeTeamRight that steps backwards, wrapping 0 to 2.
	/// </summary>
	public void ChangeTeamLeft()
	{
		Transform trnfWindow = m_trnfRoot.Find("PanelWindow");

		for(int i = 0; i < 3; i++)
		{
			trnfWindow.Find("Charc" + (i+1)).gameObject.SetActive(false);
		}

		TweenPosition tweenPos = Camera.main.transform.GetComponent<TweenPosition>();
		tweenPos.from = m_v3PosCam[m_nTeamIdx];
		m_nTeamIdx--;

		if(m_nTeamIdx < 0)
			m_nTeamIdx = 2;

		tweenPos.to = m_v3PosCam[m_nTeamIdx];
		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;

		trnfWindow.Find("NoDeck").gameObject.SetActive(false);

		ChangeTeamTweenFinish();
	}

	/// <summary>
	/// Saves m_nTeamIdx as the active team, then fills the three panels from GetTeamList. The
	/// team's deck tab turns on, and each filled slot fades in with level, name and stars. NoDeck
	/// appears only when all three slots are null.
	/// </summary>
	public void ChangeTeamTweenFinish()
	{
		CGameProxy.Instance.UpdActiveTeam(m_nTeamIdx);

		CHeroVO[] vos = CGameProxy.Instance.GetTeamList(m_nTeamIdx);

		Transform trnfWindow = m_trnfRoot.Find("PanelWindow");

		int nEmptyCnt = 0;
		for(int i = 0; i < 3; i++)
		{
			Transform trnfCharc = trnfWindow.Find("Charc" + (i+1));

			Transform trnfTm = trnfWindow.Find("Team" + (i+1));

			if(m_nTeamIdx == i)
				trnfTm.GetComponent<UISprite>().spriteName = "deck_on";
			else
				trnfTm.GetComponent<UISprite>().spriteName = "deck_off";


			if(vos[i] != null)
			{
				trnfCharc.gameObject.SetActive(true);

				TweenAlpha tw = trnfCharc.GetComponent<TweenAlpha>();
				tw.ResetToBeginning();
				tw.enabled = true;

				trnfCharc.Find("Lvl").GetComponent<UILabel>().text = "Lv" + vos[i].Level;
				trnfCharc.Find("Nm").GetComponent<UILabel>().text = vos[i].HeroName;

				// Seven star objects exist. The first is shifted left by 0.336 per star beyond
				// one, so MaxEnchant 5 gives -1.344. Stars past MaxEnchant are hidden, those below
				// Enchant are filled, and the rest show the empty star.
				for(int n = 0; n < 7; n++)
				{
					Transform trnfStar = trnfCharc.Find("S" + (n+1));
					if(n == 0)
					{
						UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
						anchor.relativeOffset.x = (vos[i].MaxEnchant-1) * (-0.336f);
					}
					

					if(n < vos[i].MaxEnchant)
					{
						trnfStar.gameObject.SetActive(true);
						UISprite uiSprt = trnfStar.GetComponent<UISprite>();
						if(n < vos[i].Enchant)
						{
							uiSprt.spriteName = "ico_star";
						}
						else
						{
							uiSprt.spriteName = "ico_star_bg";
						}
					}
					else
					{
						trnfStar.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				trnfCharc.gameObject.SetActive(false);
				nEmptyCnt++;
			}
		}

		if(nEmptyCnt == 3)
		{
			trnfWindow.Find("NoDeck").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the mission badge when the count is zero; otherwise shows the number.
	/// </summary>
	void GetAccountAchieveRewardsCountFinishHandler(int nCnt)
	{
		Transform trnfCnt = m_trnfRoot.Find("SMenu/Sprite/Mission/Cnt");
		if(nCnt == 0)
		{
			trnfCnt.gameObject.SetActive(false);
		}
		else
		{
			trnfCnt.Find("Label").GetComponent<UILabel>().text = nCnt.ToString();
			trnfCnt.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Caches the image in temporaryCachePath under the URL's last path segment, so a URL ending in
	/// /face.png uses face.png. The cached file is tried first. On error, the URL is downloaded,
	/// written to the cache and read back from the file; a failed download ends the coroutine with
	/// the texture unchanged.
	/// </summary>
	IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split(new char[] {'/'});
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
		yield return bmp;

		if(bmp.error != null)
		{
			bmp = new WWW(sUrl);
			yield return bmp;

			if(bmp.error != null)
				yield break;

			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1], bmp.bytes);
			
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
			yield return bmp;
		}
		uiTexure.mainTexture = bmp.texture;
	}


	// Update is called once per frame
	void Update () {
		// Escape closes whichever panel m_nScene names, or opens the quit prompt from the lobby.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(m_nScene == 0)
			{
				DisplayApplicationQuit();
			}
			else if(m_nScene == 1)
			{
				CloseChangeNickname();
			}
			else if(m_nScene == 2)
			{
				CloseSettings();
			}
			else if(m_nScene == 3)
			{
				CloseFreeBattle();
			}
			else if(m_nScene == 4)
			{
				CloseKeyReward();
			}
			else if(m_nScene == 5)
			{
				CloseActiveSkill();
			}
			else if(m_nScene == 6)
			{
				CloseTutorial();
			}
			else if(m_nScene == 7)
			{
				CloseConfirmTeam();
			}
			else if(m_nScene == 90)
			{
				CloseHelp();
			}
		}

		// A released click casts a ray up to 100 units from the main camera; a collider tagged
		// Character gets its touch animation.
		if(Input.GetMouseButtonUp(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100f))
			{
				if(hit.collider.tag == "Character")
				{
					m_trnfSel = hit.collider.transform;
					StartCoroutine("PlayOneShot");
				}
			}
		}
	}

	/// <summary>
	/// Raises IsTouch for one frame and then lowers it, so the Animator sees a single pulse.
	/// </summary>
	public IEnumerator PlayOneShot()
	{
		m_ani = m_trnfSel.GetComponent<Animator>();
		m_ani.SetBool("IsTouch", true);

		yield return null;

		m_ani.SetBool("IsTouch", false);
	}

	/// <summary>
	/// The value 99 keeps Escape from acting while the next scene loads. The other Go methods below
	/// also record main as the scene to return to.
	/// </summary>
	public void GoDungeon()
	{
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}

	public void GoTeam()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}

	public void GoShop()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("shop");
	}

	public void GoPost()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}

	public void GoIllust()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("illu");
	}

	public void GoJewel()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("jewel");
	}

	public void GoFriends()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("friend");
	}

	public void GoAchieve()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("achieve");
	}

	/// <summary>
	/// Flips m_bMenuOpen and starts each submenu child's alpha and position tweens. Only inactive
	/// children are switched, and to the new state, so opening activates them. MenuControlFinish
	/// swaps each tween's ends, so the next call runs the motion the other way.
	/// </summary>
	public void MenuControl()
	{
		if(!m_bMenuOpen)
		{
			m_bMenuOpen = true;
		}
		else
		{
			m_bMenuOpen = false;
		}

		GameObject go = GameObject.Find("UI Root/Footer/BtnSubMenuBox");

		int nCnt = go.transform.childCount;
		for(int i = 0; i < nCnt; i++)
		{
			if(!go.transform.GetChild(i).gameObject.activeSelf)
				go.transform.GetChild(i).gameObject.SetActive(m_bMenuOpen);
			go.transform.GetChild(i).GetComponent<TweenAlpha>().enabled = true;
			go.transform.GetChild(i).GetComponent<TweenPosition>().enabled = true;
		}
	}

	/// <summary>
	/// Swaps from and to on each child's TweenAlpha and on the x and y of its TweenPosition,
	/// leaving z untouched, so the next MenuControl plays the reverse motion.
	/// </summary>
	public void MenuControlFinish()
	{
		GameObject go;
		int nCnt;
		float fFrom1 = 0;
		float fFrom2 = 0;
		float t;
		
		go = GameObject.Find("UI Root/Footer/BtnSubMenuBox");
		{
			nCnt = go.transform.childCount;
			for(int i = 0; i < nCnt; i++)
			{
				t = go.transform.GetChild(i).GetComponent<TweenAlpha>().from;
				go.transform.GetChild(i).GetComponent<TweenAlpha>().from = go.transform.GetChild(i).GetComponent<TweenAlpha>().to;
				go.transform.GetChild(i).GetComponent<TweenAlpha>().to = t;
				
				fFrom1 = go.transform.GetChild(i).GetComponent<TweenPosition>().from.x;
				fFrom2 = go.transform.GetChild(i).GetComponent<TweenPosition>().from.y;
				go.transform.GetChild(i).GetComponent<TweenPosition>().from.x = go.transform.GetChild(i).GetComponent<TweenPosition>().to.x;
				go.transform.GetChild(i).GetComponent<TweenPosition>().from.y = go.transform.GetChild(i).GetComponent<TweenPosition>().to.y;
				go.transform.GetChild(i).GetComponent<TweenPosition>().to.x = fFrom1;
				go.transform.GetChild(i).GetComponent<TweenPosition>().to.y = fFrom2;
				Debug.Log("[" + i + "] [From : " + go.transform.GetChild(i).GetComponent<TweenPosition>().from.x + " x " + go.transform.GetChild(i).GetComponent<TweenPosition>().from.y +
				          		"] [To : " + go.transform.GetChild(i).GetComponent<TweenPosition>().to.x + " x " + go.transform.GetChild(i).GetComponent<TweenPosition>().to.y + "]");
			}
		}
	}

	/*
	 * MENU FUNCTIONS
	 */
	public void OpenChangeNickname()
	{
		// Shows the dim background and plays the panel's scale and fade tweens forward. It also
		// preloads the input with the current nickname and clears any error.
		m_trnfRoot.Find("PanelBg").gameObject.SetActive(true);

		Transform trnfPnl = m_trnfRoot.Find("PanelNickname");

		trnfPnl.gameObject.SetActive(true);

		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayForward();
		tweenScale.enabled = true;

		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayForward();
		tweenAlpha.enabled = true;

		UIInput uiInp = m_trnfRoot.Find("PanelNickname/Input").GetComponent<UIInput>();
		uiInp.value = CGameProxy.Instance.Nickname;
		DisplayErrorMessage(string.Empty);


		m_nScene = 1;
	}

	/// <summary>
	/// Plays the open tweens in reverse; StartClosePanel deactivates the panel half a second later,
	/// once the reverse has had time to run.
	/// </summary>
	public void CloseChangeNickname()
	{
		m_trnfRoot.Find("PanelBg").gameObject.SetActive(false);

		Transform trnfPnl = m_trnfRoot.Find("PanelNickname");

		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayReverse();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayReverse();
		tweenAlpha.enabled = true;

		m_nScene = 0;

		StartCoroutine("StartClosePanel", trnfPnl);
	}

	/// <summary>
	/// Rejects names under two characters locally. Otherwise it subscribes the finish handler and
	/// sends the trimmed name; the handler removes itself, so each reply drops one subscription.
	/// </summary>
	public void ChangeNickname()
	{
		UIInput uiInp = m_trnfRoot.Find("PanelNickname/Input").GetComponent<UIInput>();

		byte[] e_bytes = Encoding.Default.GetBytes(uiInp.value);

		if(uiInp.value.Length < 2)
		{
			DisplayErrorMessage("Enter between 2~14 letters.");
			return;
		}

		CGameProxy.Instance.ChangeNicknameFinish += new CGameProxy.ChangeNicknameFinishDelegate(ChangeNicknameFinishHandler);
		CGameProxy.Instance.ChangeNickname(uiInp.value.Trim());
	}

	/// <summary>
	/// Result 0 means success: the account label is refreshed, the trimmed input goes to the Mobblo
	/// object with this object's name and a callback method name, and the panel closes. Result
	/// -5555 shows the length error; any other result leaves the panel open without a message.
	/// </summary>
	void ChangeNicknameFinishHandler(int nRet)
	{
		CGameProxy.Instance.ChangeNicknameFinish -= new CGameProxy.ChangeNicknameFinishDelegate(ChangeNicknameFinishHandler);

		if(nRet == 0)
		{
			Transform trnfAcc = m_trnfRoot.Find("PanelWindow/Account");
			trnfAcc.Find("Nickname").GetComponent<UILabel>().text = CGameProxy.Instance.Nickname;

			UIInput uiInp = m_trnfRoot.Find("PanelNickname/Input").GetComponent<UIInput>();
			
			CGameProxy.Instance.Mobblo.Params("obj", "MainController");
			CGameProxy.Instance.Mobblo.Params("method", "UpdGameUserNickNameHandler");
			CGameProxy.Instance.Mobblo.Params("data", uiInp.value.Trim());
			CGameProxy.Instance.Mobblo.UpdGameUserNickName();
			
			CloseChangeNickname();
		}
		else if(nRet == -5555)
		{
			DisplayErrorMessage("Enter between 2~14 letters.");
		}
	}

	void DisplayErrorMessage(string sMsg)
	{
		Transform trnf = m_trnfRoot.Find("PanelNickname/ErrMsg");
		
		UILabel lbl = trnf.GetComponent<UILabel>();
		lbl.text = sMsg;
	}

	/// <summary>
	/// Names MainController and MobbloHide, the public method below, as the reply target before
	/// calling ShowTelmelin.
	/// </summary>
	public void MobbloShow()
	{
		CGameProxy.Instance.Mobblo.Params("obj", "MainController");
		CGameProxy.Instance.Mobblo.Params("method", "MobbloHide");
		CGameProxy.Instance.Mobblo.ShowTelmelin();
	}

	/// <summary>
	/// Receives a key string and passes it back to Mobblo as the key parameter.
	/// </summary>
	public void MobbloHide(string sKey)
	{
		CGameProxy.Instance.Mobblo.Params("key", sKey);
	}

	public void MobbloLogout()
	{
		CGameProxy.Instance.Mobblo.Params("obj", "MainController");
		CGameProxy.Instance.Mobblo.Params("method", "MobbloLogoutHandler");
		CGameProxy.Instance.Mobblo.Logout();
	}

	/// <summary>
	/// Logout reply; restarts through the proxy whatever the result string holds.
	/// </summary>
	public void MobbloLogoutHandler(string sResult)
	{
		CGameProxy.Instance.ReStartAfterLogout();
	}

	/// <summary>
	/// Saves the front panel in m_nOldSceneNo and parks m_nScene at 99, so Escape does nothing
	/// while the prompt is up; Close restores the saved value.
	/// </summary>
	void DisplayApplicationQuit()
	{
		m_nOldSceneNo = m_nScene;
		m_nScene = 99;
		m_trnfRoot.Find("PanelQuit").gameObject.SetActive(true);
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void Close()
	{
		m_nScene = m_nOldSceneNo;
		m_trnfRoot.Find("PanelQuit").gameObject.SetActive(false);
	}

	/// <summary>
	/// Shared by the quit prompt and Alert: each saves m_nScene here, and its close method restores
	/// it.
	/// </summary>
	int m_nOldSceneNo;
	/// <summary>
	/// Shows a one-button message and parks m_nScene at 99; CloseAlert restores the saved value.
	/// </summary>
	public void Alert(string sMsg)
	{
		m_nOldSceneNo = m_nScene;
		m_nScene = 99;

		Transform trnfPnl = m_trnfRoot.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(true);

		UILabel uiLbl = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLbl.text = sMsg;
	}

	public void CloseAlert()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(false);

		m_nScene = m_nOldSceneNo;
	}

	/// <summary>
	/// Each toggle pair has its handler removed before its value is set from saved state and added
	/// back afterwards, so these assignments are made with the handlers detached. Only the On or
	/// Off toggle that matches the setting is set true.
	/// </summary>
	public void OpenSettings()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelSettings");
		trnfPnl.gameObject.SetActive(true);
		
		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayForward();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayForward();
		tweenAlpha.enabled = true;

		Transform trnfBg = m_trnfRoot.Find("PanelSettings/Bg/Sprite");
		UIToggle uiToggleBgmY = trnfBg.Find("BGM/ToggleOn").GetComponent<UIToggle>();
		UIToggle uiToggleBgmN = trnfBg.Find("BGM/ToggleOff").GetComponent<UIToggle>();

		EventDelegate.Remove(uiToggleBgmY.onChange, new EventDelegate.Callback(ChangeBGM));
		EventDelegate.Remove(uiToggleBgmN.onChange, new EventDelegate.Callback(ChangeBGM));

		if(CGameProxy.Instance.BGM == "Y")
			uiToggleBgmY.value = true;
		else
			uiToggleBgmN.value = true;

		EventDelegate.Add(uiToggleBgmY.onChange, new EventDelegate.Callback(ChangeBGM));
		EventDelegate.Add(uiToggleBgmN.onChange, new EventDelegate.Callback(ChangeBGM));
		
		UIToggle uiToggleSndY = trnfBg.Find("SND/ToggleOn").GetComponent<UIToggle>();
		UIToggle uiToggleSndN = trnfBg.Find("SND/ToggleOff").GetComponent<UIToggle>();
		
		EventDelegate.Remove(uiToggleSndY.onChange, new EventDelegate.Callback(ChangeSND));
		EventDelegate.Remove(uiToggleSndN.onChange, new EventDelegate.Callback(ChangeSND));

		if(CGameProxy.Instance.SOUND == "Y")
			uiToggleSndY.value = true;
		else
			uiToggleSndN.value = true;

		EventDelegate.Add(uiToggleSndY.onChange, new EventDelegate.Callback(ChangeSND));
		EventDelegate.Add(uiToggleSndN.onChange, new EventDelegate.Callback(ChangeSND));




		UIToggle uiToggleProY = trnfBg.Find("PUSH/ToggleOn").GetComponent<UIToggle>();
		UIToggle uiToggleProN = trnfBg.Find("PUSH/ToggleOff").GetComponent<UIToggle>();
		
		EventDelegate.Remove(uiToggleProY.onChange, new EventDelegate.Callback(ChangeNoti));
		EventDelegate.Remove(uiToggleProN.onChange, new EventDelegate.Callback(ChangeNoti));
		Debug.Log("CGameProxy.Instance.Mobblo.GetReceiveNoti() : " + CGameProxy.Instance.Mobblo.GetReceiveNoti());

		if(CGameProxy.Instance.Mobblo.GetReceiveNoti())
			uiToggleProY.value = true;
		else
			uiToggleProN.value = true;
		
		EventDelegate.Add(uiToggleProY.onChange, new EventDelegate.Callback(ChangeNoti));
		EventDelegate.Add(uiToggleProN.onChange, new EventDelegate.Callback(ChangeNoti));
		
		m_nScene = 2;
	}

	public void CloseSettings()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelSettings");

		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayReverse();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayReverse();
		tweenAlpha.enabled = true;

		StartCoroutine("StartClosePanel", trnfPnl);

		m_nScene = 0;
	}

	/// <summary>
	/// One flag per settings handler: the first time a handler sees a toggle turn on, it clears its
	/// flag and returns without saving. Only later changes are stored.
	/// </summary>
	bool m_bF1 = true;
	bool m_bF2 = true;
	bool m_bF3 = true;

	/// <summary>
	/// Acts only on the toggle that became true, so each On/Off switch is handled once; ToggleOn
	/// means notifications are received.
	/// </summary>
	public void ChangeNoti()
	{
		if(UIToggle.current.value)
		{

			if(m_bF3)
			{
				m_bF3 = false;
				return;
			}
			bool bYn = false;

			if(UIToggle.current.name == "ToggleOn")
			{
				bYn = true;
			}
			CGameProxy.Instance.Mobblo.SetReceiveNoti(bYn);
		}
	}

	/// <summary>
	/// Plays or pauses the GameController music at once, then saves Y or N through the proxy.
	/// </summary>
	public void ChangeBGM()
	{
		if(UIToggle.current.value)
		{
			if(m_bF1)
			{
				m_bF1 = false;
				return;
			}

			string sYn = "N";
			if(UIToggle.current.name == "ToggleOn")
			{
				GameObject.Find("GameController").audio.Play();
				sYn = "Y";
			}
			else
			{
				GameObject.Find("GameController").audio.Pause();
			}
			
			CGameProxy.Instance.ChangeBGM(sYn);
		}
	}

	/// <summary>
	/// Saves Y or N only; PlaySound reads SOUND on each call, so the change applies from the next
	/// clip.
	/// </summary>
	public void ChangeSND()
	{
		if(UIToggle.current.value)
		{
			if(m_bF2)
			{
				m_bF2 = false;
				return;
			}

			string sYn = "N";
			if(UIToggle.current.name == "ToggleOn")
				sYn = "Y";


			CGameProxy.Instance.ChangeSND(sYn);
		}
	}





	/// <summary>
	/// Tween finish callback: deactivates the tween's object, rewinds the tween and re-enables it,
	/// so it is ready the next time the object is shown.
	/// </summary>
	public void ResetTweener()
	{
		UITweener.current.gameObject.SetActive(false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
	}

	/// <summary>
	/// Slides SMenu between x 0 and -353 over 0.3 s, choosing the direction by its current x, and
	/// swaps the button's four sprites to match. Sliding back to 0 also hides the Cnt badge on the
	/// menu button.
	/// </summary>
	public void MoveSlideMenu()
	{
		UIButton uiBtn = UIButton.current;

		TweenPosition tweenPos = m_trnfRoot.Find("SMenu").GetComponent<TweenPosition>();
		tweenPos.duration = 0.3f;
		if(tweenPos.transform.localPosition.x == 0)
		{
			tweenPos.from = new Vector3(0f, 0f, 0f);
			tweenPos.to = new Vector3(-353, 0f, 0f);
			uiBtn.normalSprite = "BtnSub02";
			uiBtn.hoverSprite = "BtnSub02";
			uiBtn.pressedSprite = "BtnSub02";
			uiBtn.disabledSprite = "BtnSub02";
		}
		else
		{
			tweenPos.from = new Vector3(-353f, 0f, 0f);
			tweenPos.to = new Vector3(0f, 0f, 0f);
			uiBtn.normalSprite = "BtnSub01";
			uiBtn.hoverSprite = "BtnSub01";
			uiBtn.pressedSprite = "BtnSub01";
			uiBtn.disabledSprite = "BtnSub01";

			Transform trnfCnt = m_trnfRoot.Find("SMenu/Sprite/Button/Cnt");
			trnfCnt.gameObject.SetActive(false);
		}

		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;
	}

	public void GoHeroInfo()
	{
		// The button name's last character is a one-based slot digit, so a name ending in 2 opens
		// hero index 1 in the team scene.
		int nDir = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length-1)) - 1;

		CGameProxy.Instance.DirHeroIndex = nDir;
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}

	public void OpenFreeBattle()
	{
		// Any null entry in TeamList shows the confirm prompt instead of sending a request.
		// Otherwise the free battle info for the current area is requested, and
		// GetFreeBattleInfoFinishHandler opens the panel.
		bool bOk = false;
		for(int i = 0; i < CGameProxy.Instance.TeamList.Length; i++)
		{
			if(CGameProxy.Instance.TeamList[i] == null)
			{
				bOk = true;
				break;
			}
		}

		if(bOk)
		{
			ConfirmTeam();
			return;
		}
		m_nScene = 3;
		CGameProxy.Instance.GetFreeBattleInfo(CGameProxy.Instance.CurrentAreaCode);
	}

	/// <summary>
	/// Reuses PanelAlert as a yes/no prompt: the single button is hidden, and No and Yes are wired
	/// to CloseConfirmTeam and GoTeam. CloseConfirmTeam restores the single button and detaches
	/// both callbacks, so repeated prompts do not stack them.
	/// </summary>
	public void ConfirmTeam()
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

		UILabel uiLbl = trnfSpr.Find("Label").GetComponent<UILabel>();
		uiLbl.text = "Team is not formed. Would you like to form it now?";
		trnfSpr.Find("Button230").gameObject.SetActive(false);
		trnfSpr.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiBtn = trnfSpr.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, new EventDelegate.Callback(CloseConfirmTeam));
		trnfSpr.Find("ButtonYes").gameObject.SetActive(true);
		uiBtn = trnfSpr.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, new EventDelegate.Callback(GoTeam));

		trnfSpr.parent.parent.gameObject.SetActive(true);

		m_nScene = 7;
	}

	public void CloseConfirmTeam()
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		trnfSpr.Find("Button230").gameObject.SetActive(true);
		trnfSpr.Find("ButtonNo").gameObject.SetActive(false);
		trnfSpr.Find("ButtonYes").gameObject.SetActive(false);
		trnfSpr.parent.parent.gameObject.SetActive(false);
		
		UIButton uiBtn = trnfSpr.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, new EventDelegate.Callback(CloseConfirmTeam));
		uiBtn = trnfSpr.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, new EventDelegate.Callback(GoTeam));

		m_nScene = 0;
	}

	void GetFreeBattleInfoFinishHandler(int nDiflty)
	{
		Transform trnfPnlFld = m_trnfRoot.Find("PanelField");
		Transform trnfBg1 = trnfPnlFld.Find("Bg/MainSprite/SubBG1");

		trnfBg1.Find("LocationSprite/LocationLabel").GetComponent<UILabel>().text = CGameProxy.Instance.SceneVO.Name;
		// The difficulty icon is SceneNo mod 3, with 0 read as 3, so scene 6 shows
		// free_difficulty_3 and scene 7 shows free_difficulty_1.
		int nLvl = CGameProxy.Instance.SceneVO.SceneNo % 3;
		if(nLvl == 0)
			nLvl = 3; 
		trnfBg1.Find("LocationSprite/LevelIconSprite").GetComponent<UISprite>().spriteName = "free_difficulty_" + nLvl;

		// If gold cannot cover every checked passive item, all items are unchecked; m_nPssItemGold
		// is then rebuilt to match the checks shown.
		int nTotalGold = 0;
		for(int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
		{
			if(CGameProxy.Instance.FreePassiveItemList[i].IsUse)
				nTotalGold += CGameProxy.Instance.FreePassiveItemList[i].Price;
		}

		if(CGameProxy.Instance.CurrentGold < nTotalGold)
		{
			for(int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
			{
				CGameProxy.Instance.FreePassiveItemList[i].IsUse = false;
			}
		}

		Transform trnfPI = trnfBg1.Find("PassiveItemSprite");
		m_nPssItemGold = 0;
		for(int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
		{
			Transform trnfPss = trnfPI.Find("Passive" + (i+1));

			trnfPss.Find("GoldSprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[i].Price.ToString("###,###");
			if(CGameProxy.Instance.FreePassiveItemList[i].IsUse)
			{
				trnfPss.Find("Check").gameObject.SetActive(true);
				m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[i].Price;
			}
			else
			{
				trnfPss.Find("Check").gameObject.SetActive(false);
			}
		}


		Transform trnfBg2 = trnfPnlFld.Find("Bg/MainSprite/SubBG2");
		Transform trnfGrd = trnfBg2.Find("PanelMerc/Grid");

		UIGrid grd = trnfGrd.GetComponent<UIGrid>();
		int nChildCnt = trnfGrd.childCount;
		// Existing grid children are reused in order, and extra rows are spawned from the Item
		// prefab. Surplus children are destroyed from the end with DestroyImmediate, so they are
		// gone before Reposition lays out the grid. With 5 children and 3 mercenaries, children 4
		// and 3 are removed.
		for(int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++)
		{
			Transform trnfItem = null;
			if(i < nChildCnt)
			{
				trnfItem = trnfGrd.GetChild(i);
			}
			else
			{
				trnfItem = Instantiate(m_trnfItemPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrd;
				trnfItem.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}

			trnfItem.name = "M:" + i.ToString("0#");

			Transform trnfCharc = trnfItem.Find("Charc");
			DisplayHero(trnfCharc, CGameProxy.Instance.MercenaryList[i]);
		}

		if(nChildCnt > CGameProxy.Instance.MercenaryList.Count)
		{
			int nDel = nChildCnt - CGameProxy.Instance.MercenaryList.Count;
			for(int i = 0; i < nDel; i++)
			{
				Transform trnfDel = trnfGrd.GetChild(nChildCnt - (i+1));
				DestroyImmediate(trnfDel.gameObject);
			}
		}

		grd.Reposition();

		// The first mercenary is preselected when any exist; with none, the NoHero note shows.
		if(CGameProxy.Instance.MercenaryList.Count > 0)
		{
			CGameProxy.Instance.SelectedMercenaryIndex = 0;
			trnfBg2.Find("NoHero").gameObject.SetActive(false);
		}
		else
		{
			trnfBg2.Find("NoHero").gameObject.SetActive(true);
		}


		Transform trnfBg3 = trnfPnlFld.Find("Bg/MainSprite/SubBG3");
		// Key counts for items 10101, 10102 and 10103 fill the gold, silver and bronze labels; a
		// missing item shows 0.
		int nCnt = 0;
		CItemVO gldVO = CGameProxy.Instance.GetItemVO(10101);
		if(gldVO != null)
		{
			nCnt = gldVO.Count;
		}

		trnfBg3.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = nCnt.ToString("#,##0");

		nCnt = 0;
		CItemVO silverVO = CGameProxy.Instance.GetItemVO(10102);
		if(silverVO != null)
		{
			nCnt = silverVO.Count;
		}

		trnfBg3.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = nCnt.ToString("#,##0");

		nCnt = 0;
		CItemVO bronzeVO = CGameProxy.Instance.GetItemVO(10103);
		if(bronzeVO != null)
		{
			nCnt = bronzeVO.Count;
		}
		
		trnfBg3.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = nCnt.ToString("#,##0");

		trnfPnlFld.gameObject.SetActive(true);
	}

	public void CloseFreeBattle()
	{
		m_nScene = 0;
		m_trnfRoot.Find("PanelField").gameObject.SetActive(false);
	}

	/// <summary>
	/// Draws a hero card; ImageName needs at least three characters, since the atlas is UICharacter
	/// plus its first three. Depths stack above the parent sprite's depth d: portrait d+1, level
	/// d+2, frame d+19 and stars d+20 to d+26. Stars follow the same MaxEnchant and Enchant rule as
	/// the lobby panels.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
	{
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

		UISprite uiCh = trnfCharc.GetComponent<UISprite>();
		uiCh.atlas = Resources.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiCh.spriteName = heroVO.ImageName;
		uiCh.depth = nDepth+1;

		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		
		UILabel uiLbl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		uiLbl.text = "Lv" + heroVO.Level;
		uiLbl.depth = nDepth+2;

		Transform trnfNum = trnfCharc.Find("Num1");
		trnfNum.gameObject.SetActive(false);

		for(int i = 0; i < 7; i++)
		{
			Transform trnfStar = trnfCharc.Find("S" + (i+1));
			if(i < heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
				UISprite uiSprt = trnfStar.GetComponent<UISprite>();
				uiSprt.depth = nDepth+(20+i);
				if(i < heroVO.Enchant)
				{
					uiSprt.spriteName = "ico_star";
				}
				else
				{
					uiSprt.spriteName = "ico_star_bg";
				}
			}
			else
			{
				trnfStar.gameObject.SetActive(false);
			}
		}
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth+19;
	}

	/// <summary>
	/// The trigger name's last digit is the one-based item slot. Unchecking subtracts the price.
	/// Checking first tests the running total: with 1000 gold, 600 already checked and a 500 item,
	/// 1100 exceeds 1000, so an alert shows and the description is left unchanged.
	/// </summary>
	public void ToggleFreePassiveItem()
	{
		Transform trnfPI = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG1/PassiveItemSprite");
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length-1)) - 1;

		PlaySound(2);

		Transform trnfPss = trnfPI.Find("Passive" + (nIdx+1));
		if(CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse)
		{
			CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse = false;
			trnfPss.Find("Check").gameObject.SetActive(false);
			m_nPssItemGold -= CGameProxy.Instance.FreePassiveItemList[nIdx].Price;
		}
		else
		{
			if(CGameProxy.Instance.CurrentGold < (m_nPssItemGold + CGameProxy.Instance.FreePassiveItemList[nIdx].Price))
			{
				Debug.Log(CGameProxy.Instance.Gold + ":" + (m_nPssItemGold + CGameProxy.Instance.FreePassiveItemList[nIdx].Price));
				Alert("Not enough Golds.");
				return;
			}

			CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse = true;
			trnfPss.Find("Check").gameObject.SetActive(true);
			m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[nIdx].Price;
		}

		trnfPI.Find("PassiveExplain/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[nIdx].Description;
	}

	/// <summary>
	/// Closes the panel, shows the loading sprite, and sets m_nScene to 100 so Escape does nothing
	/// during the two-second wait before loading.
	/// </summary>
	public void GoFreeBattle()
	{
		CloseFreeBattle();

		Transform trnfSpr = m_trnfRoot.Find("Panel/Loading");
		UISprite sprt = trnfSpr.GetComponent<UISprite>();
		CGameProxy.Instance.SetLoadingSprite(sprt);
		trnfSpr.gameObject.SetActive(true);

		m_nScene = 100;
		StartCoroutine("StartGoFreeBattle");
	}

	IEnumerator StartGoFreeBattle()
	{
		yield return new WaitForSeconds(2f);
		// The scene name is a plus the area and _s plus the stage, each with two digits. Area is
		// (SceneNo-1)/3+1 and stage is SceneNo mod 3 with 0 read as 3, so SceneNo 7 loads a03_s01
		// and SceneNo 6 loads a02_s03.
		CGameProxy.Instance.ExeLoadLevelAsync("a" + ((CGameProxy.Instance.SceneNo-1) / 3 + 1).ToString("0#") + "_s" + ((CGameProxy.Instance.SceneNo % 3) == 0 ? 3 : (CGameProxy.Instance.SceneNo % 3)).ToString("0#"));
	}

	public void SelectKeyReward()
	{
		// The button name after the colon is the key item code; it is kept for ReSelectKeyReward
		// and the reward handler, and no request is sent unless at least one key is held.
		m_nSelKeyItemCd = int.Parse(UIButton.current.name.Split(new char[] {':'})[1]);
		CItemVO vo = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		if(vo == null || vo.Count == 0)
		{
			Alert("Not enough Keys.");
			return;
		}

		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}

	int m_nSelKeyItemCd = 0;

	/// <summary>
	/// Repeats the request with the last key and disables the button; StartOpenBox re-enables it
	/// once the box animation ends.
	/// </summary>
	public void ReSelectKeyReward()
	{
		CItemVO vo = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		if(vo == null || vo.Count == 0)
		{
			Alert("Not enough Keys.");
			return;
		}

		UIButton.current.isEnabled = false;

		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}
	
	/// <summary>
	/// Shows the reward for a key. The item starts at 0.1 scale at y 64 for StartOpenBox to tween.
	/// A hero result shows its portrait with empty stars up to maxEnchant; other results pick a
	/// sprite and label by item code.
	/// </summary>
	void SelectKeyRewardFinishHandler(int nSelItemCd, int nItemCnt, CHeroVO heroVO)
	{
		m_nScene = 4;
		Transform trnfBox = m_trnfRoot.Find("PanelBoxReward");
		Transform trnfBg = trnfBox.Find("Bg");

		Transform trnfItem = trnfBg.Find("Item1");
		trnfItem.localScale = new Vector3(0.1f, 0.1f, 0f);
		trnfItem.localPosition = new Vector3(0f, 64f, 0f);
		Transform trnfHero = trnfItem.Find("Hero");
		Transform trnfImg = trnfItem.Find("Img");

		if(heroVO != null)
		{
			trnfImg.gameObject.SetActive(false);
			trnfHero.gameObject.SetActive(true);
			Debug.Log(heroVO.HeroNo + ":" + heroVO.Character.CharacterNo);
			UISprite uiCh = trnfHero.Find("Charc").transform.GetComponent<UISprite>();
			uiCh.atlas = Resources.Load("UICharacter" + heroVO.Character.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			uiCh.spriteName = heroVO.Character.imageName;

			for(int n = 0; n < 7; n++)
			{
				Transform trnfStar = trnfHero.Find("Charc/S" + (n+1));
				if(n < heroVO.Character.maxEnchant)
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
		else
		{
			trnfImg.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			UISprite uiSprt = trnfImg.GetComponent<UISprite>();
			UILabel uiLbl = trnfImg.Find ("Label").GetComponent<UILabel>();
			switch(nSelItemCd)
			{
				case 0:
					uiSprt.spriteName = "gold";
					uiLbl.text = "Gold " + nItemCnt;
					break;
				
				case 10000:
					CItemVO vo = CGameProxy.Instance.GetItemVO(nSelItemCd);
					uiSprt.spriteName = "jewel";
					uiLbl.text = vo.ItemName + " " + nItemCnt;						
					break;
				
				case 20001:
					uiSprt.spriteName = "diamond";
					uiLbl.text = "Diamond " + nItemCnt;
					break;
			}
		}








		CItemVO vo2 = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		
		// The key icon is freein_key plus the code mod 10100, so 10101 gives freein_key1.
		trnfBg.Find("KeyBg/KeyIcon").GetComponent<UISprite>().spriteName = "freein_key" + m_nSelKeyItemCd%10100;
		
		trnfBg.Find("KeyBg/Cnt").GetComponent<UILabel>().text = vo2.Count.ToString("#,##0");
		
		trnfBg.Find("KeyBg/Text").GetComponent<UILabel>().text = string.Format("{0}", vo2.ItemName);
		
		trnfBg.Find("BoxSprite").gameObject.SetActive(true);
		trnfBg.Find("BoxOpen").gameObject.SetActive(false);
		
		trnfBox.gameObject.SetActive(true);
		
		StartCoroutine("StartOpenBox");





		Transform trnfBg3 = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG3");
		// The matching key label in the free battle panel underneath is also refreshed with the
		// current count.
		switch(m_nSelKeyItemCd)
		{
			case 10101:
			trnfBg3.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = vo2.Count.ToString("#,##0");
			break;
			
			case 10102:
			trnfBg3.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = vo2.Count.ToString("#,##0");
			break;
			
			case 10103:
			trnfBg3.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = vo2.Count.ToString("#,##0");
			break;
		}
	}

	/// <summary>
	/// After one second, swaps the closed box for the open one, spawns the result effect for two
	/// seconds, and plays the item's tweens and clip 1. Half a second later it re-enables ReButton.
	/// </summary>
	IEnumerator StartOpenBox()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		Transform trnfBg = trnfPnl.Find("Bg");

		Transform trnfItem = trnfBg.Find("Item1");

		yield return new WaitForSeconds(1f);

		trnfBg.Find("BoxSprite").gameObject.SetActive(false);
		trnfBg.Find("BoxOpen").gameObject.SetActive(true);
		Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

		Transform trnfEff = Instantiate(m_trnfRsltPrf, trnfBg.position, Quaternion.identity) as Transform;
		trnfEff.parent = trnfBg;
		trnfEff.localScale = new Vector3(360f, 360f, 360f);
		trnfEff.localPosition = new Vector3(0f, 40f, 0f);
		Destroy(trnfEff.gameObject, 2f);

		TweenScale twScale = trnfItem.GetComponent<TweenScale>();
		twScale.ResetToBeginning();
		twScale.enabled = true;

		TweenPosition twPos = trnfItem.GetComponent<TweenPosition>();
		twPos.ResetToBeginning();
		twPos.enabled = true;

		PlaySound(1);

		yield return new WaitForSeconds(0.5f);
		UIButton uiBtn = trnfBg.Find("ReButton").GetComponent<UIButton>();
		uiBtn.isEnabled = true;
		uiBtn.SetState(UIButtonColor.State.Normal, true);

		Debug.Log("@#$%@#$%@#$%#$%@$%^#$%^#^$%^@#%$#%$$%");
		Debug.Log(uiBtn.state);
	}

	/// <summary>
	/// Codes 1 to 4 play the key reward, passive item, skill upgrade and stamp clips. Other codes,
	/// and a SOUND setting of "N", play nothing.
	/// </summary>
	void PlaySound(int nSnd)
	{
		if(CGameProxy.Instance.SOUND == "N")
		{
			return;
		}

		switch(nSnd)
		{
			case 1:
				audio.PlayOneShot(m_auKeyRewd);
				break;

			case 2:
				audio.PlayOneShot(m_auPss);
				break;
				
			case 3:
				audio.PlayOneShot(m_auActUpg);
				break;
				
			case 4:
				audio.PlayOneShot(m_auAttd);
				break;
				
			default:
				break;
		}
	}

	public void CloseKeyReward()
	{
		// Returns m_nScene to 3 because the free battle panel stays open underneath.
		m_nScene = 3;
		m_trnfRoot.Find("PanelBoxReward").gameObject.SetActive(false);
	}

	public void OpenTutorial()
	{
		m_nScene = 6;

		Transform trnfPnl = m_trnfRoot.Find("PanelTuto");

		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayForward();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayForward();
		tweenAlpha.enabled = true;

		trnfPnl.gameObject.SetActive(true);

		// Row 1 is marked clear by the Tutorial flag; rows 2 to 4 read Missions[0] to Missions[2]
		// and also lose their collider when clear. The row whose one-based index equals Tuto
		// replays its clear stamp, and Tuto resets to 0 so the stamp plays once.
		for(int i = 0; i < 4; i++)
		{
			Transform trnfMis = trnfPnl.Find("Bg/Mission" + (i+1));
			if(i == 0)
			{
				if(CGameProxy.Instance.Tutorial == "Y")
				{
					trnfMis.Find("Clear").gameObject.SetActive(true);
				}
			}
			else
			{
				if(CGameProxy.Instance.Missions[i-1] == "Y")
				{
					trnfMis.Find("Clear").gameObject.SetActive(true);
					trnfMis.GetComponent<BoxCollider>().enabled = false;
				}
			}

			if(CGameProxy.Instance.Tuto == i+1)
			{
				Transform trnf = trnfMis.Find("Clear");
				TweenScale tw = trnf.GetComponent<TweenScale>();
				tw.ResetToBeginning();
				tw.enabled = true;

				CGameProxy.Instance.Tuto = 0;
			}
		}
	}

	public void CloseTutorial()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTuto");
		
		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayReverse();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayReverse();
		tweenAlpha.enabled = true;
		
		StartCoroutine("StartClosePanel", trnfPnl);

		m_nScene = 0;
	}

	/// <summary>
	/// Clears the level-up marker, fills the profile and level bar, rebuilds the skill grid the
	/// same way as the mercenary grid, then opens with tweens. If guide 0 is still "N", the active
	/// skill guide starts.
	/// </summary>
	public void OpenActiveSkill()
	{
		m_nScene = 5;

		CGameProxy.Instance.IsLevelUp = false;

		Transform trnfPnlAccBtnAct = m_trnfRoot.Find("PanelWindow/Account/ButtonAct/First");
		trnfPnlAccBtnAct.gameObject.SetActive(false);

		Transform trnfPlayerProfile = m_trnfRoot.Find("PanelPlayerSkill/BgSprite/InsideBg1/Profile");

		trnfPlayerProfile.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel(CGameProxy.Instance.AccExperience)) + CGameProxy.Instance.Nickname;
		if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
		{
			trnfPlayerProfile.Find("Image").gameObject.SetActive(false);
			trnfPlayerProfile.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfPlayerProfile.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
		}
		else
		{
			trnfPlayerProfile.Find("Image").gameObject.SetActive(true);
			trnfPlayerProfile.Find("Texture").gameObject.SetActive(false);
		}

		// At max level the bar is full and reads Max. Otherwise the percent uses ##0.##, so 0.456
		// gives 45.6%, and a ratio of exactly 0 hides the slider with alpha 0.
		if(CGameProxy.Instance.AccountLevelVO.Level == CGameProxy.Instance.AccountLevelManager.GetMaxLevel())
		{
			UISlider uiSldr = trnfPlayerProfile.Find("Progress Bar").GetComponent<UISlider>();
			uiSldr.value = 1f;
			
			trnfPlayerProfile.Find("Progress Bar/Label").GetComponent<UILabel>().text = "Max";
		}
		else
		{
			float fPer = CGameProxy.Instance.AccountLevelManager.GetExprRatio(CGameProxy.Instance.AccExperience);
			UISlider uiSldr = trnfPlayerProfile.Find("Progress Bar").GetComponent<UISlider>();
			uiSldr.value = fPer;
			
			trnfPlayerProfile.Find("Progress Bar/Label").GetComponent<UILabel>().text = (fPer * 100d).ToString("##0.##") + "%";
			
			Debug.Log("fPer : " + fPer);
			
			if(fPer == 0f)
			{
				uiSldr.alpha = 0f;
			}
			else
			{
				uiSldr.alpha = 1;
			}
		}


		Transform trnfGrid = m_trnfRoot.Find("PanelPlayerSkill/BgSprite/PanelView/Grid");
		UIGrid grd = trnfGrid.GetComponent<UIGrid>();
		
		int nChildCnt = trnfGrid.childCount;
		for(int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++)
		{
			Transform trnfItem = null;
			if(i < nChildCnt)
			{
				trnfItem = trnfGrid.GetChild(i);
			}
			else
			{
				trnfItem = Instantiate(m_trnfActPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1f, 1f, 1f);
			}
			
			trnfItem.name = "ActiveItem:" + i.ToString("0#");

			UIButton uiBtn = trnfItem.Find("UpgradeButton").GetComponent<UIButton>();
			// Remove before Add keeps a single UpgradeActiveSkill callback on each reused row.
			EventDelegate.Remove(uiBtn.onClick, new EventDelegate.Callback(UpgradeActiveSkill));
			EventDelegate.Add(uiBtn.onClick, new EventDelegate.Callback(UpgradeActiveSkill));


			DisplayActiveItem(trnfItem, CGameProxy.Instance.ActiveItemList[i]);
		}
		
		if(nChildCnt > CGameProxy.Instance.ActiveItemList.Count)
		{
			int nDel = nChildCnt - CGameProxy.Instance.ActiveItemList.Count;
			for(int i = 0; i < nDel; i++)
			{
				Transform trnfDel = trnfGrid.GetChild(nChildCnt - (i+1));
				DestroyImmediate(trnfDel.gameObject);
			}
		}
		
		grd.Reposition();

		Transform trnfPnl = m_trnfRoot.Find("PanelPlayerSkill");
		trnfPnl.gameObject.SetActive(true);

		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayForward();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayForward();
		tweenAlpha.enabled = true;

		if(CGameProxy.Instance.Guides[0] == "N")
		{
			OpenGuide();
		}
	}

	/// <summary>
	/// Level 50 and above hides the costs and the button. Below that, an account level above the
	/// skill level offers the gold price; otherwise the diamond price shows with a note naming the
	/// next level. Each repaint re-enables the button pressed last.
	/// </summary>
	void DisplayActiveItem(Transform trnf, CActiveItemVO actItemVO)
	{
		trnf.Find("SkillSprite").GetComponent<UISprite>().spriteName = "active" + actItemVO.ItemCode;
		trnf.Find("TitleLabel").GetComponent<UILabel>().text = "Lv" + actItemVO.Level + " " + actItemVO.ItemName;

		trnf.Find("Arrow/DescriptLabel").GetComponent<UILabel>().text = actItemVO.Description;

		if((actItemVO.Level >= 50))
		{
			trnf.Find("Dia").gameObject.SetActive(false);
			trnf.Find("Gold").gameObject.SetActive(false);
			trnf.Find("UpgradeButton").gameObject.SetActive(false);
			
			trnf.Find("limitLabel").GetComponent<UILabel>().text = "Max Level";
		}
		else
		{
			if(m_uiBtnSel != null)
				m_uiBtnSel.isEnabled = true;

			if(CGameProxy.Instance.AccountLevelVO.Level > actItemVO.Level)
			{
				trnf.Find("Gold").gameObject.SetActive(true);
				trnf.Find("Gold/Label").GetComponent<UILabel>().text = actItemVO.Gold.ToString("###,##0");
				
				trnf.Find("Dia").gameObject.SetActive(false);
				
				trnf.Find("limitLabel").GetComponent<UILabel>().text = string.Empty;
				
				Debug.Log("actItemVO.Gold : " + actItemVO.Gold + ":" + actItemVO.Level);
			}
			else
			{
				trnf.Find("Dia").gameObject.SetActive(true);
				trnf.Find ("Dia/Label").GetComponent<UILabel>().text = actItemVO.Dia.ToString("###,##0");
				
				trnf.Find("Gold").gameObject.SetActive(false);
				
				trnf.Find("limitLabel").GetComponent<UILabel>().text = string.Format("Player Level {0}", actItemVO.Level+1);
			}
		}
	}
	/// <summary>
	/// Button pressed in the last UpgradeActiveSkill; it is disabled during the request and
	/// re-enabled when DisplayActiveItem repaints.
	/// </summary>
	UIButton m_uiBtnSel;
	
	/// <summary>
	/// The row name after the colon is the list index, so ActiveItem:03 gives 3. Gold pays when the
	/// account outlevels the skill, diamonds otherwise. A short balance shows an alert and returns
	/// before the button is disabled or a request is sent; after a request, the upgrade effect
	/// spawns on the row for two seconds.
	/// </summary>
	public void UpgradeActiveSkill()
	{
		m_uiBtnSel = UIButton.current;

		int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(new char[] {':'})[1]);
		CActiveItemVO actItemVO = CGameProxy.Instance.ActiveItemList[nIdx];
		
		if(CGameProxy.Instance.AccountLevelVO.Level > actItemVO.Level)
		{
			if(CGameProxy.Instance.CurrentGold < actItemVO.Gold)
			{
				Alert("Not enough Golds.");
				return;
			}
			UIButton.current.isEnabled = false;
			CGameProxy.Instance.UpgradeActiveSkill(actItemVO.ItemCode, false);
		}
		else
		{
			if(CGameProxy.Instance.CurrentDiamond < actItemVO.Dia)
			{
				Alert("Not enough Diamonds.");
				return;
			}
			UIButton.current.isEnabled = false;
			CGameProxy.Instance.UpgradeActiveSkill(actItemVO.ItemCode, true);
		}
		


		Transform trnfEff = Instantiate(m_trnfActUpgPrf, UIButton.current.transform.parent.position, Quaternion.identity) as Transform;
		trnfEff.parent = UIButton.current.transform.parent;
		trnfEff.localScale = new Vector3(640f, 640f, 640f);
		trnfEff.localPosition = new Vector3(116.0316f, -141.2884f, 0f);
		Destroy(trnfEff.gameObject, 2f);
	}

	/// <summary>
	/// Upgrade reply: plays clip 3 and rebuilds the grid the same way OpenActiveSkill does.
	/// </summary>
	void UpgradeActiveSkillFinishHandler()
	{
		PlaySound(3);

		Transform trnfGrid = m_trnfRoot.Find("PanelPlayerSkill/BgSprite/PanelView/Grid");
		UIGrid grd = trnfGrid.GetComponent<UIGrid>();
		
		int nChildCnt = trnfGrid.childCount;
		for(int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++)
		{
			Transform trnfItem = null;
			if(i < nChildCnt)
			{
				trnfItem = trnfGrid.GetChild(i);
			}
			else
			{
				trnfItem = Instantiate(m_trnfActPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1f, 1f, 1f);
			}
			
			trnfItem.name = "ActiveItem:" + i.ToString("0#");

			UIButton uiBtn = trnfItem.Find("UpgradeButton").GetComponent<UIButton>();
			EventDelegate.Remove(uiBtn.onClick, new EventDelegate.Callback(UpgradeActiveSkill));
			EventDelegate.Add(uiBtn.onClick, new EventDelegate.Callback(UpgradeActiveSkill));
			
			
			DisplayActiveItem(trnfItem, CGameProxy.Instance.ActiveItemList[i]);
		}
		
		if(nChildCnt > CGameProxy.Instance.ActiveItemList.Count)
		{
			int nDel = nChildCnt - CGameProxy.Instance.ActiveItemList.Count;
			for(int i = 0; i < nDel; i++)
			{
				Transform trnfDel = trnfGrid.GetChild(nChildCnt - (i+1));
				DestroyImmediate(trnfDel.gameObject);
			}
		}
		
		grd.Reposition();
	}

	public void CloseActiveSkill()
	{
		m_nScene = 0;
		Transform trnfPnl = m_trnfRoot.Find("PanelPlayerSkill");

		TweenScale tweenScale = trnfPnl.GetComponent<TweenScale>();
		tweenScale.PlayReverse();
		tweenScale.enabled = true;
		
		TweenAlpha tweenAlpha = trnfPnl.GetComponent<TweenAlpha>();
		tweenAlpha.PlayReverse();
		tweenAlpha.enabled = true;
		
		StartCoroutine("StartClosePanel", trnfPnl);
	}

	/// <summary>
	/// Starts guide mode 11 at step 0. ProcessTutorial increments the step before choosing, so the
	/// first screen is step 1.
	/// </summary>
	void OpenGuide()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutorial");
		m_nDv = 11;
		m_nTutoStep = 0;
		ProcessTutorial();
		trnfPnl.gameObject.SetActive(true);
	}

	void UpdGuideFinishHandler()
	{

	}

	public void OpenMission()
	{
		// Trigger names ending in 2, 3 or 4 map to mission modes 0, 1 and 2, matching Mission2 to
		// Mission4 in OpenTutorial; the tutorial list then closes behind the guide panel.
		int nDv = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length-1));

		Transform trnfPnl = m_trnfRoot.Find("PanelTutorial");

		switch(nDv)
		{
			case 2:
				m_nDv = 0;
				trnfPnl.Find("Bg/Label").GetComponent<UILabel>().text = "[FBD128]\"Hero Upgrade\"[-] tutorial is in progress.";
				break;
				
			case 3:
				m_nDv = 1;
				trnfPnl.Find("Bg/Label").GetComponent<UILabel>().text = "[FBD128]\"Hero Fusion\"[-] tutorial is in progress.";
				break;
				
			case 4:
				m_nDv = 2;
				trnfPnl.Find("Bg/Label").GetComponent<UILabel>().text = "[FBD128]\"Forge Gears\"[-] tutorial is in progress.";
				break;
		}

		m_nTutoStep = 0;
		ProcessTutorial();
		trnfPnl.gameObject.SetActive(true);


		CloseTutorial();
	}

	/// <summary>
	/// Reskins the guide background with an atlas from the tutorial bundle.
	/// </summary>
	void ChangeBackgroundImage(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutorial");
		
		UISprite uiSprt = trnfPnl.Find("Bg").GetComponent<UISprite>();
		uiSprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprt.spriteName = sSprtNm;
	}

	/// <summary>
	/// Step within the current guide; OpenGuide and OpenMission reset it to 0, and ProcessTutorial
	/// advances it.
	/// </summary>
	int m_nTutoStep = 0;

	/// <summary>
	/// Advances one step and runs that step of mode m_nDv. A step shows either the talking panel or
	/// a top hint with a pulsing target at an anchor offset; GoNextStep hides both and calls back
	/// here. The final step of modes 0, 1 and 2 reports the mission through UpdMission, and mode 11
	/// hides the panel and reports guide 0.
	/// </summary>
	void ProcessTutorial()
	{
		m_nTutoStep++;
		switch(m_nDv)
		{
			case 0:
				switch(m_nTutoStep)
				{
					case 1:
						ChangeBackgroundImage("UITutoEnch", "ench_0");
						DisplayMessage("[6A3409]Let's learn how to [E50000]upgrade[-] the heroes to make them stronger. Shall we begin?");
						break;
						
					case 2:
						ChangeBackgroundImage("UITutoEnch", "ench_1");
						DisplayTopMessage("Tap the Team button.", true);
						TurnOnButton(true, 0.41f, 0.38f);
						break;
						
					case 3:
						ChangeBackgroundImage("UITutoEnch", "ench_2");
						DisplayTopMessage("Select the hero to upgrade.", true);
						TurnOnButton(true, -0.3f, 0.2f);
						break;

					case 4:
						ChangeBackgroundImage("UITutoEnch", "ench_3");
						DisplayTopMessage("Tab the Upgrade button.", true);
						TurnOnButton(true, 0.374f, 0.28f);
						break;

					case 5:
						ChangeBackgroundImage("UITutoEnch", "ench_4");
						DisplayMessage("[6A3409]One or more heroes are required as [E50000]offerings[-] to upgrade the selected hero.");
						break;

					case 6:
						DisplayMessage("[6A3409]The number of the grey stars represents [E50000]the upgrade cap.[-] for the hero. Now, let's choose the offerings.");
						break;
						
					case 7:
						DisplayTopMessage("Choose the offerings.", true);
						TurnOnButton(true, 0.116f, -0.224f);
						break;
						
					case 8:
						ChangeBackgroundImage("UITutoEnch", "ench_5");
						DisplayMessage("[6A3409]The [E50000]success rate[-] has increased. The rate increases by more when a better hero is offered. Let's continue.");
						break;

					case 9:
						DisplayTopMessage("Tap the upgrade button.", true);
						TurnOnButton(true, 0f, -0.05f);
						break;

					case 10:
						ChangeBackgroundImage("UITutoEnch", "ench_6");
						StartCoroutine(StartDisplayMessage(1f, "[6A3409]When successful, A grey star will turn into a [E50000]yellow[-] star. Test your luck with the hero upgrade system."));
						break;
						
					case 11:
						CGameProxy.Instance.UpdMission(0);
						break;
				}
				break;

			case 1:
				switch(m_nTutoStep)
				{
					case 1:
						ChangeBackgroundImage("UITutoEnch", "ench_0");
						DisplayMessage("[6A3409]Let's learn how to [E50000]fuse[-] two heroes and summon a stronger hero. Excited? Hehe, let's begin~!");
						break;
						
					case 2:
						ChangeBackgroundImage("UITutoEnch", "ench_1");
						DisplayTopMessage("Tap Team button.", true);
						TurnOnButton(true, 0.41f, 0.38f);
						break;
						
					case 3:
						ChangeBackgroundImage("UITutoComp", "comp_1");
						DisplayTopMessage("Select the hero to fuse.", true);
						TurnOnButton(true, 0.12f, -0.25f);
						break;
						
					case 4:
						ChangeBackgroundImage("UITutoComp", "comp_2");
						DisplayTopMessage("Tap the Fusion button.", true);
						TurnOnButton(true, 0.374f, 0.149f);
						break;
						
					case 5:
						ChangeBackgroundImage("UITutoComp", "comp_3");
						DisplayMessage("[6A3409]The fusion requires [E50000]two[-] [E50000]fully upgraded heroes[-] from the [E50000]same tier[-] bracket.");
						break;
						
					case 6:
						DisplayMessage("[6A3409]In addition, they need to be [E50000]level 30[-]. Now, let's choose another hero to fuse.");
						break;
						
					case 7:
						DisplayTopMessage("Choose the hero to fuse.", true);
						TurnOnButton(true, -0.365f, -0.18f);
						break;
						
					case 8:
						ChangeBackgroundImage("UITutoComp", "comp_4");
						DisplayMessage("[6A3409]Fusion is [E50000]free[-] and it never fails. Please tap Fusion button.");
						break;

					case 9:
						DisplayTopMessage("Tab the Fuse button.", true);
						TurnOnButton(true, 0f, -0.05f);
						break;

					case 10:
						ChangeBackgroundImage("UITutoComp", "comp_5");
						StartCoroutine(StartDisplayMessage(1f, "[6A3409]The fusion grants a new random [E50000]hero[-] in the next tier bracket. Aim for the highest tier heroes and become the master of the strongests!"));
						break;
						
					case 11:
						CGameProxy.Instance.UpdMission(1);
						break;
						
				}
				break;
				
			case 2:
				switch(m_nTutoStep)
				{
					case 1:
						ChangeBackgroundImage("UITutoEnch", "ench_0");
						DisplayMessage("[6A3409]Let's learn how to [E50000]forge[-] powerful gears for your heroes. Shall we?");
						break;
				
					case 2:
						ChangeBackgroundImage("UITutoEnch", "ench_1");
						DisplayTopMessage("Tap the Team button.", true);
						TurnOnButton(true, 0.41f, 0.38f);
						break;
						
					case 3:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_1");
						DisplayTopMessage("Select a hero.", true);
						TurnOnButton(true, 0.27f, 0.19f);
						break;
						
					case 4:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_2");
						DisplayTopMessage("Tap the Forge button.", true);
						TurnOnButton(true, -0.176f, -0.35f);
						break;
						
					case 5:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_3");
						DisplayMessage("[6A3409]The forging requires a different amount of [E50000]Crystals[-] depending on the selected hero's tier.");
						break;
						
					case 6:
						DisplayTopMessage("Tap Forge button.", true);
						TurnOnButton(true, 0.26f, -0.282f);
						break;
						
					case 7:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_4");
						StartCoroutine(StartDisplayMessage(1f, "[6A3409]How lucky! A legendary shield with bonus options has been forged. As you see, [E50000]three parts[-] are forged at the same time."));
						break;
						
					case 8:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_4");
						DisplayMessage("[6A3409]You can preserve the part you want by [E50000]locking[-] it. However, this requires Golds.");
						break;

					case 9:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_4");
						DisplayMessage("[6A3409]Let's keep the shield and forge the other parts again. Tap the [E50000]lock[-] above the shield.");
						break;

					case 10:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_5");
						DisplayTopMessage("Tap Lock button.", true);
						TurnOnButton(true, -0.0066f, 0.105f);
						break;

					case 11:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_6");
						DisplayTopMessage("Tap Forge button.", true);
						TurnOnButton(true, 0.26f, -0.282f);
						break;

					case 12:
						ChangeBackgroundImage("UITutoEqmt", "eqmt_7");
						StartCoroutine(StartDisplayMessage(1f, "[6A3409]You see? The new gears have replaced the old ones. Empower your heroes with the best [E50000]legendary gears[-] in the game!"));
						break;

					case 13:
						CGameProxy.Instance.UpdMission(2);
						break;
				}
				break;

			case 11:
				switch(m_nTutoStep)
				{
					case 1:
						DisplayMessage("[6A3409] [E50000]Active skills[-] can be improved via upgrades.");
						break;
						
					case 2:
						DisplayMessage("[6A3409]The [E50000]upgrades[-] are constrained by the player's level. You can use Diamonds to bypass this.");
						break;

					case 3:
						DisplayMessage("[6A3409]Active skills must be [E50000]selected[-] in the [E50000]hero info[-] screen in order to be used.", "dyuto_active_pop");
						break;

					case 4:
						m_trnfRoot.Find("PanelTutorial").gameObject.SetActive(false);
						CGameProxy.Instance.UpdGuide(0);
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Delays a message by fSec seconds; used on the result screens.
	/// </summary>
	IEnumerator StartDisplayMessage(float fSec, string sMsg)
	{
		yield return new WaitForSeconds(fSec);
		DisplayMessage(sMsg);
	}

	/// <summary>
	/// Mission reply: Tuto becomes the mode plus 2, the one-based row of the cleared mission, so
	/// mode 0 marks row 2. The scene then reloads, and Start shows the stamp.
	/// </summary>
	void UpdMissionFinishHandler()
	{
		CGameProxy.Instance.Tuto = m_nDv+2;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}

	/// <summary>
	/// Guide mode for ProcessTutorial: 0, 1 and 2 are the missions opened by OpenMission, and 11 is
	/// the active skill guide.
	/// </summary>
	int m_nDv;

	/// <summary>
	/// Places the tap target by anchor offset; when shown, its background pulses between 0.9 and
	/// 1.1 scale over 0.9 s.
	/// </summary>
	void TurnOnButton(bool bOn, float xOffset, float yOffset)
	{
		Transform trnf = m_trnfRoot.Find("PanelTutorial");
		Transform trnfBtn = trnf.Find("Button");

		trnfBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(xOffset, yOffset);

		trnfBtn.gameObject.SetActive(bOn);

		if(bOn)
		{
			TweenScale tweenScale = trnfBtn.Find("Background").GetComponent<TweenScale>();
			tweenScale.from = new Vector3(0.9f, 0.9f, 0.9f);
			tweenScale.to = new Vector3(1.1f, 1.1f, 1.1f);
			tweenScale.duration = 0.9f;
			tweenScale.enabled = true;
		}
	}

	/// <summary>
	/// Shows the talking panel with its continue button hidden; StartShowButton reveals the button
	/// after two seconds.
	/// </summary>
	public void DisplayMessage(string sStr)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutoGirl");
		trnfPnl.Find("Text/Label").GetComponent<UILabel>().text = sStr;
		trnfPnl.Find("Text/Button").gameObject.SetActive(false);
		trnfPnl.gameObject.SetActive(true);
	
		StartCoroutine("StartShowButton");
	}

	/// <summary>
	/// Variant that also shows an image sprite; GoNextStep hides the image again.
	/// </summary>
	public void DisplayMessage(string sStr, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutoGirl");
		Transform trnfImg = trnfPnl.Find("Img");
		trnfImg.GetComponent<UISprite>().spriteName = sSprtNm;
		trnfImg.gameObject.SetActive(true);

		DisplayMessage(sStr);
	}

	IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds(2f);
		m_trnfRoot.Find("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
	}

	/// <summary>
	/// Continue callback: clears the talking panel, slides the top hint out, hides the tap target
	/// and advances the guide.
	/// </summary>
	public void GoNextStep()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutoGirl");
		trnfPnl.gameObject.SetActive(false);
		trnfPnl.Find("Text/Label").GetComponent<UILabel>().text = string.Empty;
		trnfPnl.Find("Img").gameObject.SetActive(false);
		DisplayTopMessage(string.Empty, false);
		TurnOnButton(false, 0f, 0f);

		ProcessTutorial();
	}

	/// <summary>
	/// The top hint slides between x 5000 and 0 at y 600; forward brings it in and reverse sends it
	/// out.
	/// </summary>
	public void DisplayTopMessage(string sStr, bool bForward)
	{
		Transform trnfTop = m_trnfRoot.Find("PanelTutorial");
		trnfTop.Find("TopText/Label").GetComponent<UILabel>().text = sStr;
		TweenPosition tweenPos = trnfTop.Find("TopText").GetComponent<TweenPosition>();
		tweenPos.from = new Vector3(5000f, 600f, 0f);
		tweenPos.to = new Vector3(   0f, 600f, 0f);
		if(bForward == true)
		{
			tweenPos.PlayForward();
		}
		else
		{
			tweenPos.PlayReverse();
		}
		tweenPos.enabled = true;
	}

	/// <summary>
	/// Help state: total pages, current one-based page, help topic, and the m_nScene value that
	/// CloseHelp restores.
	/// </summary>
	int m_nMaxPg;
	int m_nCurPg;
	int m_nHelpDv;
	int m_nOldScene;
	public void OpenHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");

		// The button name after the colon picks the topic; only Skill is handled, giving two pages
		// starting at page 1. The left arrow starts hidden, and the right arrow is hidden only
		// when the topic has a single page.
		switch(UIButton.current.name.Split(new char[] {':'})[1])
		{
			case "Skill":
				m_nMaxPg = 2;
				m_nCurPg = 1;
				m_nHelpDv = 0;

			break;
		}

		if(m_nCurPg == m_nMaxPg)
		{
			trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(false);
		}
		else
		{
			trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(true);
		}

		ProcessHelp();


		m_nOldScene = m_nScene;
		m_nScene = 90;

		trnfPnl.gameObject.SetActive(true);
	}

	void ProcessHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		// Writes page and total, for example 1/2. The background is set only on page 1, and the
		// text sprite is h_skill_txt plus the page number.
		trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>().text = m_nCurPg + "/" + m_nMaxPg;

		if(m_nHelpDv == 0)
		{
			switch(m_nCurPg)
			{
				case 1:
					ChangeHelpBackgroundImage("UIHelpSkill", "h_skill_bg1");
					break;
			}

			ChangeHelpForegroundText("UIHelpSkill", "h_skill_txt" + m_nCurPg);
		}

	}

	void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		
		UISprite uiSprt = trnfPnl.Find("Bg/Scn").GetComponent<UISprite>();
		uiSprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprt.spriteName = sSprtNm;
	}

	void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		
		UISprite uiSprt = trnfPnl.Find("Bg/Scn/Des").GetComponent<UISprite>();
		uiSprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprt.spriteName = sSprtNm;
	}

	/// <summary>
	/// Steps back without going below 1, then shows the left arrow only past page 1 and the right
	/// arrow only before the last page.
	/// </summary>
	public void GoHelpPrev()
	{
		m_nCurPg--;
		if(m_nCurPg < 1)
			m_nCurPg = 1;	

		if(m_nCurPg == 1)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}

		if(m_nCurPg < m_nMaxPg)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}

		ProcessHelp();
	}

	/// <summary>
	/// Steps forward without passing m_nMaxPg, using the same arrow rules as GoHelpPrev.
	/// </summary>
	public void GoHelpNext()
	{
		m_nCurPg++;
		if(m_nCurPg > m_nMaxPg)
			m_nCurPg = m_nMaxPg;

		if(m_nCurPg == 1)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if(m_nCurPg < m_nMaxPg)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
	
		ProcessHelp();
	}

	public void CloseHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		trnfPnl.gameObject.SetActive(false);

		m_nScene = m_nOldScene;
	}

	/// <summary>
	/// Waits 0.5 s for the reverse tweens, then deactivates the panel.
	/// </summary>
	IEnumerator StartClosePanel(Transform trnfPnl)
	{
		yield return new WaitForSeconds(0.5f);
		trnfPnl.gameObject.SetActive(false);
	}

	/// <summary>
	/// Wing count over max plus the WingSec text, then gold and diamonds with thousands separators;
	/// the trailing 0 in the format makes zero show as 0.
	/// </summary>
	public void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}

	public void UpdateMessageHandler(string sCnts)
	{
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}

	private void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}

	/// <summary>
	/// Shop shortcuts pass main as the scene to come back to.
	/// </summary>
	public void GoShopWing()
	{
		CGameProxy.Instance.GoShopWing("main");
	}

	public void GoShopGold()
	{
		CGameProxy.Instance.GoShopGold("main");
	}

	public void GoShopDiamond()
	{
		CGameProxy.Instance.GoShopDiamond("main");
	}
}
