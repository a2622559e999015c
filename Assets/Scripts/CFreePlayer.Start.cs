/*
 * Sets up the infinite-mode player when the scene starts. It caches the UI root and stage
 * controller, loads effect prefabs and sound clips from two asset bundles, and picks the active
 * hero from m_arrHero by CGameProxy's current index. It then spawns that hero's model under this
 * object and rebuilds the skill, active-item and buff state the hero carried in, including
 * cooldowns still running. Next it wires the UI handlers, moves the agent to the scene's start
 * point, fills the gold, area and drop labels, and applies passive items to all three heroes. The
 * order matters: m_hero and m_trnfChar must exist before any step that reads the hero or attaches
 * effects to the model.
 */
using UnityEngine;
using System;

/// <summary>
/// 무한모드 플레이어 클래스
/// </summary>
public partial class CFreePlayer : CCharacter
{
	//
	// Functions
	//
	void Start ()
	{
		Debug.Log("StartStartStartStartStartStartStartStart : " + m_arrHero[ 0 ].CurrentHealthRatio );
		// When the sound setting is "N", the AudioSource reached through the audio shortcut is
		// disabled for this object.
		if ( CGameProxy.Instance.SOUND == "N" ) {
			audio.enabled = false;
		}
		// The root is found by GameObject name, and every later UI lookup is a relative path under
		// it, so renaming "UI Root" or any panel child breaks the lookups below.
		m_trnfUIRoot = GameObject.Find("UI Root").transform;

		// camUI
		camUI = m_trnfUIRoot.Find("Camera").GetComponent<Camera>();

		// get component
		m_stgCtrl = GameObject.Find("Stage").GetComponent<CFreeStageController>();

		// asset bundle
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		// Each Load below uses an `as` cast, so a prefab or clip that is missing or of another
		// type leaves its field null rather than throwing here.
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");

		// load effect
		m_trnfRunEffPrf 	= m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
		m_trnfTargetPointerPrf	= m_bundleEffs.Load("rpmfx_crystal_point", typeof(Transform)) as Transform;
		m_trnfMonSelPrf 	= m_bundleEffs.Load("rpmfx_target_mob", typeof(Transform)) as Transform;
		m_trnfHpBarPrf		= m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;
		m_trnfDmgPrf		= m_bundleEffs.Load("DmgPlayer", typeof(Transform)) as Transform;
		m_trnfTxtPrf		= m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfDebffEff		= m_bundleEffs.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
		m_trnfFvrEffPrf		= m_bundleEffs.Load("rpmfx_buff_treasure01", typeof(Transform)) as Transform;
		m_trnfActPrf		= m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;
		m_trnfHealPrf		= m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
		m_trnfCrtPrf		= m_bundleEffs.Load("GameCrt_FX_fire", typeof(Transform)) as Transform;
		m_trnfOnePrf		= m_bundleEffs.Load("main_sk_fx_fire", typeof(Transform)) as Transform;
		m_trnfCrtTxtPrf		= m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;
		m_trnfChgEffPrf		= m_bundleEffs.Load("Ch_change_FX_00", typeof(Transform)) as Transform;
		// gage
		m_charImgList.Add( m_trnfUIRoot.Find("Panel/Char1") );
		// The order of these three slots is relied on later: slot 0 shows the active hero, slot 1
		// the second hero and slot 2 the third.
		m_charImgList.Add( m_trnfUIRoot.Find("Panel/Char2") );
		m_charImgList.Add( m_trnfUIRoot.Find("Panel/Char3") );

		m_trnfMinus = m_trnfUIRoot.Find("Panel/ActiveItem/Price");

		m_uiSprtCrt = m_trnfUIRoot.Find("Panel/GageCrt/Gage").GetComponent<UISprite>();
		// The critical gauge is restored from the ratio held in CGameProxy, so its progress
		// carries across scene loads.
		m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

		// sound clips
		m_auCharChg = m_bundleSnds.Load("effect_01_change", typeof(AudioClip)) as AudioClip;
		m_auReviv = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
		m_auCrt = m_bundleSnds.Load("001_dg_critical_001", typeof(AudioClip)) as AudioClip;
		m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
		m_auHrry = m_bundleSnds.Load("001_dg_hurryup_001", typeof(AudioClip)) as AudioClip;
		m_auHpDn = m_bundleSnds.Load("001_dg_hpdown_001", typeof(AudioClip)) as AudioClip;
		m_auGetGold = m_bundleSnds.Load("001_dg_goldget_003", typeof(AudioClip)) as AudioClip;
		m_auPrtOpen = m_bundleSnds.Load("001_dg_potalopen_001", typeof(AudioClip)) as AudioClip;
		m_auWarn = m_bundleSnds.Load("001_dg_warning_001", typeof(AudioClip)) as AudioClip;
		m_auActive = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
		m_auSmmn = m_bundleSnds.Load("001_dg_call_001", typeof(AudioClip)) as AudioClip;

		m_auDrpJwl = m_bundleSnds.Load("001_dg_jeweldrop_001", typeof(AudioClip)) as AudioClip;
		m_auDrpKey = m_bundleSnds.Load("001_dg_keydrop_001", typeof(AudioClip)) as AudioClip;
		m_auMon = m_bundleSnds.Load("001_mon_beattack_001", typeof(AudioClip)) as AudioClip;

		m_uiOnButton = m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIButton>();
		// m_uiOnButton is kept so the button's state can be changed later; DisplayOneButton near
		// the end of Start sets its first display.
		EventDelegate.Add ( m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIEventTrigger>().onClick, OneButtonClickHandler );

		// The hero is chosen by CGameProxy's CurrentHeroIndex, and Init runs before any of its
		// skills, health or items are read.
		m_hero = m_arrHero[ CGameProxy.Instance.CurrentHeroIndex ];
		m_hero.Init();

		// set character prefab
		m_trnfChar = Instantiate ( m_hero.CharacterPrefab, transform.position, Quaternion.identity ) as Transform;
		// The model is parented to the player, so it follows whatever moves this transform,
		// including the NavMeshAgent.
		m_trnfChar.parent = this.transform;
		m_trnfChar.Rotate( new Vector3( 0, 0, 0) );
		Debug.Log( "-----------------------" + m_trnfChar.rotation );
		// Animation events are delivered to scripts on the object that plays the animation, so the
		// receiver is added to the spawned model itself.
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

		// set effect position
		m_trnfCharEff = m_trnfChar;

		// init animator
		m_animator = m_trnfChar.GetComponent<Animator>();
		// StringToHash turns the full layer-qualified state paths into the integer IDs the
		// Animator uses to identify states.
		m_nAtkState	= Animator.StringToHash("Base Layer.Attack01");
		m_nMvState	= Animator.StringToHash("Base Layer.Run");

		// set collider
		BoxCollider collider = m_trnfChar.GetComponent<BoxCollider>();
		// The box is forced to a height of 3 with its centre at 1.5, so it spans y = 1.5 − 1.5 = 0
		// to 1.5 + 1.5 = 3 in the model's local space; x and z keep the prefab's values.
		collider.size = new Vector3 ( collider.size.x, 3.0f, collider.size.z );
		collider.center = new Vector3 ( collider.center.x, 1.5f, collider.center.z );

		// set hp bar
		m_trnfHpBar = Instantiate ( m_trnfHpBarPrf, new Vector3( transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z ), Quaternion.identity ) as Transform;
		// The HP bar is not parented to the model; it is spawned 0.5 above the model's "pos_top"
		// child and tilted about 50 degrees around x.
		m_trnfHpBar.localEulerAngles = new Vector3( 49.96f, 0, 0 );

		UISlider hpBar = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		hpBar.value = m_hero.CurrentHealthRatio;

		// set skill button
		m_hero.SelectedSkillIndex = -1;
		m_charSkillList.Clear();

		// There are three fixed button slots, and only the first SkillList.Count of them are shown
		// and listed. m_charSkillList index i therefore matches skill index i. For example, with 2
		// skills, buttons 1 and 2 are active and button 3 is hidden; more than 3 skills still
		// gives only 3 buttons.
		for ( int i = 0; i < 3; i++ ) {
			Transform skillButton = m_trnfUIRoot.Find("Panel/SkillButton"+(i+1));
			if ( i < m_hero.SkillList.Count ) {
				m_charSkillList.Add( skillButton );
				skillButton.gameObject.SetActive( true );
			} else {
				skillButton.gameObject.SetActive( false );
			}
		}

		// set active item
		Transform actTrnf = m_trnfUIRoot.Find("Panel/ActiveItem" );
		// The sprite name is "act" plus the item code with at least two digits; code 5 gives
		// "act05" and code 12 gives "act12".
		ChangeActiveItemSprites( actTrnf.GetComponent<UIButton>(), "act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#") );
		EventDelegate.Add ( actTrnf.GetComponent<UIButton>().onClick, UseActiveItem );

		// ActiveItemCoolTime counts elapsed time up toward ActiveItemCooldownTime, so a smaller
		// value means the cooldown is still running. With a cooldown of 30 and 12.4 elapsed, the
		// label shows 30 − 12 = 18, the bar fills to 1 − 12.4/30 ≈ 0.59, and the button stays
		// disabled.
		if ( m_hero.ActiveItemCoolTime < m_hero.ActiveItemCooldownTime ) {
			UIButton btn = actTrnf.GetComponent<UIButton>();
			UISprite cooldownTimeBar = actTrnf.Find("BackgroundOff").GetComponent<UISprite>();
			UILabel cooldownTimeLabel = actTrnf.Find("Label").GetComponent<UILabel>();
			cooldownTimeLabel.text = (m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime) ).ToString();
			cooldownTimeBar.fillAmount = 1-(m_hero.ActiveItemCoolTime/m_hero.ActiveItemCooldownTime);
			btn.isEnabled = false;

			CActiveItemVO actVO = CGameProxy.Instance.GetActiveItem( m_hero.ActiveItemCode );
			// If the item has a duration and less time has passed than that duration, its effect
			// is still in force. The effect is spawned again, its value is applied again, and
			// ResetActiveItem is scheduled for the time left. With SkillTime 10 and 4 elapsed, the
			// reset comes after 6. An effect letter not matched below restores nothing.
			if ( actVO.SkillTime > 0 ) {
				if ( m_hero.ActiveItemCoolTime < actVO.SkillTime ) {
					switch ( actVO.Effect ) {
					case "A":
						m_trnfActEff = Instantiate ( actVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						m_hero.ActiveAttack = actVO.Value;
						StartCoroutine ( "ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime );
						break;
					// The defence effect is attached at the model's "pos_middle" child; the other
					// cases attach it to the model root.
					case "D":
						m_trnfActEff = Instantiate ( actVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation ) as Transform;
						m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
						m_hero.ActiveDefence = actVO.Value;
						StartCoroutine ( "ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime );
						break;
					case "P":
						m_trnfActEff = Instantiate ( actVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						m_hero.ActiveAttackSpeed = actVO.Value;
						StartCoroutine ( "ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime );
						break;
					case "C":
						m_trnfActEff = Instantiate ( actVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						m_hero.ActiveCritical = actVO.Value;
						StartCoroutine ( "ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime );
						break;
					// This case sets only the m_bNoDmg flag and applies no value from the item.
					case "M":
						m_bNoDmg = true;
						m_trnfActEff = Instantiate ( actVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						StartCoroutine ( "ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime );
						break;
					}
				}
			}
		}

		// check character skill
		m_hero.SkillSeqList.Clear();

		for ( int i = 0; i < m_charSkillList.Count; i++ ) {
			UIButton skillBtn = m_charSkillList[ i ].gameObject.GetComponent<UIButton>();
			ChangeUIImageButtonSprites( skillBtn, m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i) );
			UIButton btn = m_charSkillList[ i ].GetComponent<UIButton>();
			EventDelegate.Add ( btn.onClick, UseSkillHandler );
			// The remaining-time label and fill bar are computed the same way as for the active
			// item above.
			if ( m_hero.GetSkillCoolTimeByIndex( i ) < m_hero.GetSkillCoolDownTimeByIndex( i ) ) {
				UILabel cooldownTimeLabel = m_charSkillList[ i ].Find("Label").GetComponent<UILabel>();
				cooldownTimeLabel.text = (m_hero.GetSkillCoolDownTimeByIndex( i ) - Mathf.Floor( m_hero.GetSkillCoolTimeByIndex( i ))).ToString();
				UISprite cooldownTimeBar = m_charSkillList[ i ].Find("BackgroundOff").GetComponent<UISprite>();
				cooldownTimeBar.fillAmount = 1-(m_hero.GetSkillCoolTimeByIndex( i )/m_hero.GetSkillCoolDownTimeByIndex( i ));
				skillBtn.isEnabled = false;

				// For buff skills ("B"), the stat letter picks the hero field. The effect is
				// restored only when that buff is still above zero and its effect time has not yet
				// run out. Otherwise the buff is cleared to 0 so no stale bonus remains.
				if ( m_hero.GetSkillTypeByIndex(i) == "B" ) {
					Transform instEff = null;

					switch ( m_hero.GetStatByIndex(i) ) {
					case "D":
						if ( m_hero.BuffDefence > 0 ) {
							if ( m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i) ) {
								instEff = Instantiate ( m_hero.GetSkillEffectByIndex(i), m_trnfChar.Find("pos_middle").position, transform.rotation ) as Transform;
								instEff.parent = m_trnfChar.Find("pos_middle");
								// The spawned effect destroys itself when the time left runs out,
								// for example effect time 15 minus 6.7 elapsed gives 8.3 seconds.
								Destroy( instEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
								Debug.Log( "Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
							} else {
								m_hero.BuffDefence = 0f;
							}
						} else {
							m_hero.BuffDefence = 0f;
						}
						break;
					case "A":
						if ( m_hero.BuffAttack > 0 ) {
							if ( m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i) ) {
								instEff = Instantiate ( m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation ) as Transform;
								instEff.parent = m_trnfChar;
								Destroy( instEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
								Debug.Log( "Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
							} else {
								m_hero.BuffAttack = 0f;
							}
						} else {
							m_hero.BuffAttack = 0f;
						}
						break;
					case "S":
						if ( m_hero.BuffAttackSpeed > 0 ) {
							if ( m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i) ) {
								instEff = Instantiate ( m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation ) as Transform;
								instEff.parent = m_trnfChar;
								Destroy( instEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
								Debug.Log( "Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
							} else {
								m_hero.BuffAttackSpeed = 0f;
							}
						} else {
							m_hero.BuffAttackSpeed = 0f;
						}
						break;
					case "C":
						if ( m_hero.BuffCritical > 0 ) {
							if ( m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i) ) {
								instEff = Instantiate ( m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation ) as Transform;
								instEff.parent = m_trnfChar;
								Destroy( instEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
								Debug.Log( "Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
							} else {
								m_hero.BuffCritical = 0f;
							}
						} else {
							m_hero.BuffCritical = 0f;
						}
						break;
					}

					// RemoveBuff runs only when an effect was restored, and it receives the
					// seconds left truncated to an int, so 15 − 6.7 = 8.3 becomes 8.
					if ( instEff != null ) {
						StartCoroutine ( RemoveBuff ( m_hero.GetStatByIndex(i), (int)(m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex( i ))) );
					}
				}
			} else {
				// A ready heal skill ("H") is queued only if its full heal fits under maximum HP.
				// With HealthPoint 1000 and skillAttackPoint 0.2 the heal is 200: at 850 HP the
				// total would be 1050 and the skill is skipped, while at 800 HP the total is
				// exactly 1000 and it is queued. Every other ready skill is always queued.
				if ( m_hero.SkillList[i].skillType == "H" ) {
					float heal = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
					if ( (m_hero.CurrentHealthPoint + heal) <= m_hero.HealthPoint ) {
						m_hero.SkillSeqList.Add ( i );
					}
				} else {
					m_hero.SkillSeqList.Add ( i );
				}
			}
		}

		m_uiToggle = m_trnfUIRoot.Find("Panel/Auto").GetComponent<UIToggle>();
		EventDelegate.Add ( m_uiToggle.onChange, SetAutoHandler );
		// The toggle shows the current AutoPlay value, and its script is then disabled; the effect
		// glow is turned on only in auto mode.
		m_uiToggle.value = AutoPlay;
		m_uiToggle.enabled = false;
		if ( AutoPlay ) {
			m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(true);
		}

		// set char slider
		UISprite gauge = m_charImgList[0].Find("Background").GetComponent<UISprite>();
		// The atlas name is "UICharacter" plus the first three characters of ImageName, so
		// ImageName must be at least three characters long or Substring throws.
		gauge.atlas = Resources.Load("UICharacter"+m_hero.ImageName.Substring(0,3), typeof(UIAtlas) ) as UIAtlas;
		gauge.spriteName = m_hero.ImageName;
		// Each slot's GameObject name is rewritten as "CharN:" followed by the hero number, which
		// records which hero that slot holds.
		m_charImgList[0].name = "Char1:" + m_hero.HeroNo;
		m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
		UISlider curHp = m_charImgList[0].Find("Progress Bar").GetComponent<UISlider>();
		curHp.value = m_hero.CurrentHealthRatio;

		Debug.Log("First : " + m_hero.CurrentHealthRatio );

		UIButton btnY = m_charImgList[1].GetComponent<UIButton>();
		ChangeUIImageButtonSprites( btnY, m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].ImageName );
		Debug.Log("Second Image : " + m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].ImageName );
		m_charImgList[1].name = "Char2:" + m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].HeroNo;
		
		curHp = m_charImgList[1].Find("Progress Bar").GetComponent<UISlider>();
		curHp.value = m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].CurrentHealthRatio;
		Debug.Log( "CGameProxy.Instance.SecondHeroIndex : " + CGameProxy.Instance.SecondHeroIndex + ":" + m_arrHero[ CGameProxy.Instance.SecondHeroIndex ].CurrentHealthRatio );
		// A slot's change button starts disabled while its entry in the static coolTimes array is
		// below 30. Both slots 1 and 2 route clicks to ChangeCharacterHandler.
		if ( CGameProxy.coolTimes[1] < 30 ) {
			btnY.isEnabled = false;
		}

		UIButton btnYY = m_charImgList[1].GetComponent<UIButton>();
		EventDelegate.Add ( btnYY.onClick, ChangeCharacterHandler );

		UIButton btnZ = m_charImgList[2].GetComponent<UIButton>();
		ChangeUIImageButtonSprites( btnZ,m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].ImageName, m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].ImageName );
		Debug.Log("Third Image : " + m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].ImageName );
		m_charImgList[2].name = "Char3:" + m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].HeroNo;
		
		curHp = m_charImgList[2].Find("Progress Bar").GetComponent<UISlider>();
		curHp.value = m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].CurrentHealthRatio;
		Debug.Log( "CGameProxy.Instance.ThirdHeroIndex : " + CGameProxy.Instance.ThirdHeroIndex + ":" + m_arrHero[ CGameProxy.Instance.ThirdHeroIndex ].CurrentHealthRatio );
		if ( CGameProxy.coolTimes[2] < 30 ) {
			btnZ.isEnabled = false;
		}

		UIButton btnZZ = m_charImgList[2].GetComponent<UIButton>();
		EventDelegate.Add ( btnZZ.onClick, ChangeCharacterHandler );

		// set navmesh agent component
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.2f;
		// The agent's speed comes from the active hero's MoveSpeed.
		m_navMeshAgent.speed = m_hero.MoveSpeed;

		CharacterController cc =  transform.GetComponent<CharacterController>();

		// The CharacterController and the agent are both turned off while the transform is moved
		// to the scene's start position, then turned back on, so neither keeps the object at its
		// old spot.
		cc.enabled = false;
		m_navMeshAgent.enabled = false;
		transform.position = CGameProxy.Instance.SceneVO.InitPosition;
		cc.enabled = true;
		m_navMeshAgent.enabled = true;

		// gold
		m_lblGold = m_trnfUIRoot.Find("Panel/Gold/Label").GetComponent<UILabel>();
		// InitGold is captured only on stage index 0, so later stages keep showing the gold held
		// on entering the first one. The "###,##0" format gives "1,234,567" for 1234567 and "0"
		// for 0. The area label below turns SceneNo into "group - step" in threes: scene 5 gives
		// "2 - 2", and scene 6 gives "2 - 3" because a remainder of 0 is shown as 3.
		if ( CGameProxy.Instance.CurrentStageIndex == 0 ) {
			CGameProxy.Instance.InitGold = CGameProxy.Instance.CurrentGold;
		}
		m_lblGold.text = CGameProxy.Instance.InitGold.ToString("###,##0");

		// area
		m_trnfUIRoot.Find("Panel/Area/Label").GetComponent<UILabel>().text = ( (CGameProxy.Instance.SceneVO.SceneNo-1)/3 + 1 ) + " - " + ( CGameProxy.Instance.SceneVO.SceneNo%3==0?3:CGameProxy.Instance.SceneVO.SceneNo%3 );

		// timer
		m_lblTimer = m_trnfUIRoot.Find("Panel/Timer/Label").GetComponent<UILabel>();

		// These panels are cached for later toggling; Danger and Change are also used at the end
		// of Start.
		m_trnfDanger = m_trnfUIRoot.Find("Panel/Danger");
		m_trnfChg = m_trnfUIRoot.Find("Panel/Change");
		m_trnfFever = m_trnfUIRoot.Find("Panel/Fever");
		m_trnfAtkBtn = m_trnfUIRoot.Find("Panel/Attack");

		// select skill effect
		m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex );

		// Each used goods entry updates its sprite only if a matching "Panel/USE" child exists;
		// entries without a child are skipped.
		for ( int i = 0; i < CGameProxy.Instance.UseGoodsList.Count; i++ ) {
			CUseGoodsVO goodsVO = CGameProxy.Instance.UseGoodsList[ i ];
			Transform useTrnf = m_trnfUIRoot.Find("Panel/USE" + goodsVO.GoodsNo );
			if ( useTrnf != null ) {
				useTrnf.GetComponent<UISprite>().spriteName = "use" + goodsVO.GoodsNo;
			}
		}

		// Four passive slots are read, so FreePassiveItemList needs at least four entries and
		// m_arrHero at least three. Indices 1 to 3 set attack, defence or move-speed bonuses on
		// all three heroes, and reset them to 0 when unused so no earlier value carries over.
		// Index 0 has no stat here and instead starts PlayAutoSkill further down.
		for ( int i = 0; i < 4; i ++ ) {
			Transform piTrnf = m_trnfUIRoot.Find("Panel/PI" + (i+1));
			if ( CGameProxy.Instance.FreePassiveItemList[ i ].IsUse ) {
				piTrnf.GetComponent<UISprite>().spriteName = "pi_" + (i+1);
				switch ( i ) {
				case 1:
					m_arrHero[0].PassiveAttack = CGameProxy.Instance.FreePassiveItemList[ 1 ].Value;
					m_arrHero[1].PassiveAttack = CGameProxy.Instance.FreePassiveItemList[ 1 ].Value;
					m_arrHero[2].PassiveAttack = CGameProxy.Instance.FreePassiveItemList[ 1 ].Value;
					break;
				case 2:
					m_arrHero[0].PassiveDefence = CGameProxy.Instance.FreePassiveItemList[ 2 ].Value;
					m_arrHero[1].PassiveDefence = CGameProxy.Instance.FreePassiveItemList[ 2 ].Value;
					m_arrHero[2].PassiveDefence = CGameProxy.Instance.FreePassiveItemList[ 2 ].Value;
					break;
				case 3:
					m_arrHero[0].PassiveMoveSpeed = CGameProxy.Instance.FreePassiveItemList[ 3 ].Value;
					m_arrHero[1].PassiveMoveSpeed = CGameProxy.Instance.FreePassiveItemList[ 3 ].Value;
					m_arrHero[2].PassiveMoveSpeed = CGameProxy.Instance.FreePassiveItemList[ 3 ].Value;
					break;
				}
			} else {
				piTrnf.GetComponent<UISprite>().spriteName = "pi_" + (i+1) + "_off";
				switch ( i ) {
				case 1:
					m_arrHero[0].PassiveAttack = 0;
					m_arrHero[1].PassiveAttack = 0;
					m_arrHero[2].PassiveAttack = 0;
					break;
				case 2:
					m_arrHero[0].PassiveDefence = 0;
					m_arrHero[1].PassiveDefence = 0;
					m_arrHero[2].PassiveDefence = 0;
					break;
				case 3:
					m_arrHero[0].PassiveMoveSpeed = 0;
					m_arrHero[1].PassiveMoveSpeed = 0;
					m_arrHero[2].PassiveMoveSpeed = 0;
					break;
				}
			}
		}
		
		// The manual attack button is shown only when auto play is off.
		if ( AutoPlay ) {
			SetAttackButton( false );
		} else {
			SetAttackButton( true );
		}

		// Poison and blood each attach an effect to the model and start their coroutines by name
		// when CGameProxy still holds a count above zero.
		if ( CGameProxy.Instance.PoisonCount > 0 ) {
			m_trnfPosn = Instantiate ( m_bundleEffs.Load("rpmfx_debuff_poison", typeof(Transform) ), transform.position, transform.rotation ) as Transform;
			m_trnfPosn.parent = m_trnfChar;
			StartCoroutine( "ProcessPoison" );
		}
		
		if ( CGameProxy.Instance.BloodCount > 0 ) {
			m_trnfBld = Instantiate ( m_bundleEffs.Load("rpmfx_debuff_blood", typeof(Transform) ), transform.position, transform.rotation ) as Transform;
			m_trnfBld.parent = m_trnfChar;
			StartCoroutine( "ProcessBlood" );
		}

		// drop
		CGameProxy.Instance.TempGold = CGameProxy.Instance.Gold;
		// The Temp values take a snapshot of the currencies and keys at stage start, and the drop
		// labels show them with thousands separators.
		CGameProxy.Instance.TempJewel = CGameProxy.Instance.Jewel;
		CGameProxy.Instance.TempGdKey = CGameProxy.Instance.GoldKey;
		CGameProxy.Instance.TempSvKey = CGameProxy.Instance.SilverKey;
		CGameProxy.Instance.TempBrKey = CGameProxy.Instance.BronzeKey;

		m_uiLblDropGold = m_trnfUIRoot.transform.Find("Panel/DropGold/Label").GetComponent<UILabel>();
		m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("#,##0");

		m_uiLblDropJewel = m_trnfUIRoot.transform.Find("Panel/DropJewel/Label").GetComponent<UILabel>();
		m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("#,##0");
		
		m_uiLblDropGdKey = m_trnfUIRoot.transform.Find("Panel/DropGdKey/Label").GetComponent<UILabel>();
		m_uiLblDropGdKey.text = CGameProxy.Instance.TempGdKey.ToString("#,##0");
		
		m_uiLblDropSvKey = m_trnfUIRoot.transform.Find("Panel/DropSvKey/Label").GetComponent<UILabel>();
		m_uiLblDropSvKey.text = CGameProxy.Instance.TempSvKey.ToString("#,##0");
		
		m_uiLblDropBrKey = m_trnfUIRoot.transform.Find("Panel/DropBrKey/Label").GetComponent<UILabel>();
		m_uiLblDropBrKey.text = CGameProxy.Instance.TempBrKey.ToString("#,##0");

		// set direction
		if ( !m_bSetDir ) {
			// The default direction is applied only when m_bSetDir shows no direction has been set
			// yet.
			SetDirection( false );
		}
		
		Debug.Log( "StartStartStartStartStartStartStartStart------------------------" );

		if ( CGameProxy.Instance.FreePassiveItemList[0].IsUse ) {
			StartCoroutine( "PlayAutoSkill" );
		}

		DisplayOneButton();

		// summon
		Transform summonBtn = m_trnfUIRoot.Find("Panel/SummonButton");
		// The summon button is disabled when there are no mercenaries or when IsUseMercenary is
		// already true; it is enabled in its normal state only when mercenaries exist and none is
		// in use.
		if ( CGameProxy.Instance.MercenaryList.Count == 0 ) {
			summonBtn.GetComponent<UIButton>().enabled = false;
			summonBtn.GetComponent<UIButton>().SetState( UIButtonColor.State.Disabled, true );
		} else {
			if ( CGameProxy.Instance.IsUseMercenary ) {
				if ( CGameProxy.Instance.SummonTime >= 20f ) {
					summonBtn.GetComponent<UIButton>().enabled = false;
					summonBtn.GetComponent<UIButton>().SetState( UIButtonColor.State.Disabled, true );
				} else {
					summonBtn.GetComponent<UIButton>().enabled = false;
					summonBtn.GetComponent<UIButton>().SetState( UIButtonColor.State.Disabled, true );
				}
			} else {
				summonBtn.GetComponent<UIButton>().enabled = true;
				summonBtn.GetComponent<UIButton>().SetState( UIButtonColor.State.Normal, true );
			}
		}

		// Play starts only after the hero, UI, position and coroutines above are all set up.
		StartPlayGameHandler();

		// danger point
		if ( !AutoPlay ) {
			// In manual play only, HP below 30% shows the danger panel and plays sound 54. The
			// change prompt also appears when GetNextCharacter returns an index above −1.
			if ( m_hero.CurrentHealthRatio < 0.3f ) {
				m_trnfDanger.gameObject.SetActive ( true );
				if ( GetNextCharacter() > -1 ) {
					m_trnfChg.gameObject.SetActive ( true );
					DisplayChangeOneButton( true );
				}
				PlaySoundHandler( 54 );
			}
		}
	}
}
