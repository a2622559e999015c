/*
 * Drives the player's hero in the tutorial stage. It keeps three hero records from the game proxy
 * and builds the current hero's model, HP bar, skill buttons and party thumbnails. Each frame it
 * steers a NavMeshAgent toward a tapped point or a targeted monster and sets animator flags for
 * the move, attack, damage and skill states. Animation events call the overridden handlers, which
 * deal damage to monsters through SendMessage and then run the IsFinish coroutine to pick the next
 * target, while per-frame helpers advance the skill and swap cooldowns and redraw their covers.
 * Awake must fill the hero array and find the UI root before Start builds everything that the
 * later handlers read. Some actions move the tutorial on by calling the stage controller when its
 * Step equals a set value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Player
/// </summary>
public class CTutoPlayer : CCharacter
{
	private const float STOP_GAP = 0f;

	#region [Property]

	/// <summary>
	/// Only stores the flag; each caller pushes the new value to the animator itself with
	/// SetBool("IsMove").
	/// </summary>
	public bool IsMove
	{
		get { return m_bMove; }
		set { m_bMove = value; } 
	}
	
	/// <summary>
	/// Clearing this flag also destroys the attack effect instance spawned in
	/// AnimationEffectHandler. So every place that sets IsAttack to false also removes a swing
	/// effect that is still showing.
	/// </summary>
	public bool IsAttack
	{
		get { return m_bAttack; }
		set 
		{ 
			m_bAttack = value;

			if (!m_bAttack)
			{
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
			}
		} 
	}

	/// <summary>
	/// Hero, Hp and Ap read the current hero record, so after ChangeCharacter replaces m_hero they
	/// report the new hero's values.
	/// </summary>
	public CHeroVO Hero
	{
		get { return m_hero; } 
	}

	public float Hp
	{
		get { return m_hero.CurrentHealthPoint; }
	}

	public float Ap
	{
		get { return m_hero.AttackPoint; }
	}

	/// <summary>
	/// Setting a target destroys the old selection marker and spawns a new one one unit above the
	/// new monster. The value must be non-null because its transform is read at once.
	/// AttackMonster("A") goes through this setter.
	/// </summary>
	public GameObject TargetMonster
	{
		get
		{
			return m_trgtMon;
		}
		set
		{
			m_trgtMon = value;
			if(m_trnfMonSel != null)
			{
				Destroy(m_trnfMonSel.gameObject);
			}

			m_trnfMonSel = (PreObj.Instantiate(m_trnfMonSelPrf, new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1, m_trgtMon.transform.position.z), Quaternion.identity) as Transform);
		}
	}
	#endregion

	#region [Fields]

	// UI Root
	private Transform m_trnfUIRoot;
	
	#region [Asset]
	/// <summary>
	/// Instance of the current hero's prefab, parented to this object. ChangeCharacter destroys it
	/// and creates a new one.
	/// </summary>
	private Transform m_trnfChar;
	/// <summary>
	/// HP bar instance, not parented. LateUpdate copies only x and z from the player, so its height
	/// is fixed where Start or ChangeCharacter placed it.
	/// </summary>
	private Transform m_trnfHpBar;
	/// <summary>
	/// Prefabs from here to m_trnfCrtTxtPrf are loaded from the effects bundle in Start and cloned
	/// when needed.
	/// </summary>
	private Transform m_trnfHpBarPrf;
	private Transform m_trnfRunEffPrf;
	private Transform m_trnfTargetPointerPrf;
	private Transform m_trnfMonSelPrf;
	private Transform m_trnfDmgPrf;
	private Transform m_trnfTxtPrf;
	private Transform m_trnfDebffEff;
	private Transform m_trnfFvrEffPrf;
	private Transform m_trnfActPrf;
	private Transform m_trnfHealPrf;
	private Transform m_trnfCrtPrf;
	private Transform m_trnfOnePrf;
	private Transform m_trnfCrtTxtPrf;

	#endregion

	// Effects
	private Transform m_trnfRunEff;
	/// <summary>
	/// Marker at the MoveTo destination. Update destroys it when movement ends, and it is also
	/// destroyed when a skill is used or the hero dies.
	/// </summary>
	private Transform m_trnfTargetPointer;
	/// <summary>
	/// Selection marker that Update keeps one unit above whichever target is active.
	/// </summary>
	private Transform m_trnfMonSel;
	/// <summary>
	/// The one floating text that TextEffect allows; LateUpdate keeps it one unit above the model's
	/// pos_top.
	/// </summary>
	private Transform m_trnfTxt;
	/// <summary>
	/// Attack swing effect from AnimationEffectHandler case 1. The IsAttack setter, StopAttack and
	/// case 2 destroy it.
	/// </summary>
	private Transform m_trnfAtkEff;
	private Transform m_trnfDanger;
	/// <summary>
	/// Attack button. DisplayOneButton reads its isEnabled to choose the normal or dimmed attack
	/// sprite.
	/// </summary>
	private Transform m_trnfAtkBtn;

	/// <summary>
	/// Normal attack target, read by Update, AttackHandler and sound case 1.
	/// </summary>
	private GameObject m_trgtMon;
	/// <summary>
	/// Copy of m_trgtSkMon taken in SkillAttackHandler. StartSkillAttack reads it for all its
	/// waves, so clearing m_trgtSkMon afterwards does not move the damage centre.
	/// </summary>
	private GameObject m_trgtSkMon2;
	/// <summary>
	/// Skill target. Update checks it before m_trgtMon, so a pending skill takes priority over the
	/// normal attack.
	/// </summary>
	private GameObject m_trgtSkMon;

	/// <summary>
	/// Last point passed to MoveTo, where the target pointer is placed.
	/// </summary>
	private Vector3 m_v3TargetPoint;

	#region [Audio]
	
	private AudioClip m_auCharChg;
	private AudioClip m_auReviv;
	private AudioClip m_auCrt;
	private AudioClip m_auLvlUp;
	private AudioClip m_auHrry;
	private AudioClip m_auHpDn;
	private AudioClip m_auGetGold;
	private AudioClip m_auPrtOpen;
	private AudioClip m_auWarn;
	private AudioClip m_auActive;
	private AudioClip m_auSmmn;
	#endregion
	
	// Player Vo
	private CHeroVO m_hero;
	/// <summary>
	/// The three tutorial heroes. Array positions match the proxy's CurrentHeroIndex,
	/// SecondHeroIndex and ThirdHeroIndex.
	/// </summary>
	private CHeroVO[] m_arrHero = new CHeroVO[3];
	
	/// <summary>
	/// Movement flag, pushed to the animator as "IsMove".
	/// </summary>
	private bool m_bMove;
	private bool m_bAttack;
	/// <summary>
	/// Set once in DamageProcess. It blocks character swaps, further damage handling and
	/// DisplayOneButton.
	/// </summary>
	private bool m_bDead;
	private bool m_bDamage;
	private bool m_bFinish;
	private bool m_bReady = true;
	/// <summary>
	/// Set when the skill index is sent to the animator and cleared at the "skill" animation end.
	/// It keeps Update's no-target branch from restarting the same skill every frame.
	/// </summary>
	private bool m_bSkill;
	/// <summary>
	/// When true, skill taps are ignored and IsFinish only resets the flags instead of picking a
	/// new target.
	/// </summary>
	private bool m_bStop;

	// Player Animator
	private Animator m_animator;

	// Assetbundle
	private AssetBundle m_bundleEffs;
	/// <summary>
	/// Sounds bundle. PlaySoundHandler also loads the win and lose clips from it when they are
	/// needed.
	/// </summary>
	private AssetBundle m_bundleSnds;


	// List of player thumb nails. Index 0 is current player. 1,2 is not current.
	private List<Transform> m_charImgList = new List<Transform>();

	// List of player skill thumb nails of option panel.
	private List<Transform> m_charSkillList = new List<Transform>();

	// Stage Controller
	private CTutoStageController m_stgCtrl;

	// NavMeshAgent
	private NavMeshAgent m_navMeshAgent;

	/// <summary>
	/// The "one button". Its sprites show the first queued skill, the attack icon, or the change
	/// icon.
	/// </summary>
	private UIButton m_uiOnButton;
	#endregion

	#region [Unity Function]
	/// <summary>
	/// Runs before Start, so the hero array and UI root are ready when Start reads them. This needs
	/// at least three entries in TutorialHeroList and an object named "UI Root".
	/// </summary>
	void Awake()
	{
		// Load all heroes
		m_arrHero[0] = CGameProxy.Instance.TutorialHeroList[0];
		m_arrHero[1] = CGameProxy.Instance.TutorialHeroList[1];
		m_arrHero[2] = CGameProxy.Instance.TutorialHeroList[2];
		
		// Find UI root
		m_trnfUIRoot = GameObject.Find("UI Root").transform;
	}

	void Start()
	{
		// With the proxy's SOUND setting "N" the AudioSource is disabled. The PlayOneShot calls
		// elsewhere are still made.
		if(CGameProxy.Instance.SOUND == "N")
		{
			audio.enabled = false;
		}
		// Load all effects
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		// Effect prefabs are looked up by name in the effects bundle and cast to Transform.
		m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
		m_trnfTargetPointerPrf = m_bundleEffs.Load("rpmfx_crystal_point", typeof(Transform)) as Transform;
		m_trnfMonSelPrf = m_bundleEffs.Load("rpmfx_target_mob", typeof(Transform)) as Transform;
		m_trnfHpBarPrf = m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;
		m_trnfDmgPrf = m_bundleEffs.Load("DmgPlayer", typeof(Transform)) as Transform;
		m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
		
		m_trnfDebffEff = m_bundleEffs.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
		m_trnfFvrEffPrf = m_bundleEffs.Load("rpmfx_buff_treasure01", typeof(Transform)) as Transform;
		m_trnfActPrf = m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;
		m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
		
		m_trnfCrtPrf = m_bundleEffs.Load("GameCrt_FX_fire", typeof(Transform)) as Transform;
		m_trnfOnePrf = m_bundleEffs.Load("main_sk_fx_fire", typeof(Transform)) as Transform;
		
		m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;

		// Load all sounds
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		// Clips are loaded once here; cases 52 to 62 of PlaySoundHandler play them.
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
		
		// Stage controller found through the object named "Stage". Its Step value decides when
		// this script moves the tutorial on.
		m_stgCtrl = GameObject.Find("Stage").GetComponent<CTutoStageController>();
	
		#region [Hero Images]
		// Load all character images
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char1"));
		// Slot 0 is always the active hero and slots 1 and 2 the benched ones. Each slot's name
		// carries a hero number after a colon, which ChangeCharacter and
		// CheckChangeCharacterButtons parse.
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char2"));
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char3"));
		#endregion
		
		#region [Hero Skills]
		// Load all character skill vo
		m_hero = m_arrHero[CGameProxy.Instance.CurrentHeroIndex];
		// Init runs on the chosen hero before its stats, prefab and skills are read below.
		m_hero.Init();
		
		#endregion
		
		// The model is parented to this object, which carries the NavMeshAgent, so it moves with
		// the agent. CAnimationEvent is added to the model.
		m_trnfChar = PreObj.Instantiate(m_hero.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.Rotate(new Vector3(0, 0, 0));
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		
		m_animator = m_trnfChar.GetComponent<Animator>();
		
		BoxCollider boxCollider = m_trnfChar.GetComponent<BoxCollider>();
		// Height 3 with centre 1.5 makes the box run from local y 0 to 3, whatever the prefab's
		// own collider height.
		boxCollider.size = new Vector3(boxCollider.size.x, 3, boxCollider.size.z);
		boxCollider.center = new Vector3(boxCollider.center.x, 1.5f, boxCollider.center.z);
		
		// The bar's height is taken from the model's pos_top child plus 0.5, so each character
		// prefab needs a pos_top transform.
		m_trnfHpBar = PreObj.Instantiate(m_trnfHpBarPrf,
		                              new Vector3(transform.position.x,
		                                          m_trnfChar.Find("pos_top").position.y + 0.5f,
		                                          transform.position.z),
		                              Quaternion.identity) as Transform;

		UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		uiSlider.value = m_hero.CurrentHealthRatio;
		
		// -1 means no skill is selected; most handlers branch on this value.
		m_hero.SelectedSkillIndex = -1;
		
		// Fills SkillSeqList with the skills that are ready to use. A type "H" skill is queued
		// only if its amount fits under max health. Example: HealthPoint 1000 and skillAttackPoint
		// 0.2 give 200, so at 850 current health the skill is left out because 1050 exceeds 1000,
		// but at 800 it is queued.
		m_charSkillList.Clear();
		m_hero.SkillSeqList.Clear();
		// Fixed at three to match the SkillButton1 to SkillButton3 objects. Buttons past
		// SkillList.Count are hidden.
		for (int i = 0; i < 3; i++)
		{
			Transform trnfSkillButton = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));
			if (i < m_hero.SkillList.Count)
			{
				m_charSkillList.Add(trnfSkillButton);
				trnfSkillButton.gameObject.SetActive (true);
				
				UIButton uiSprBtn = m_charSkillList[i].gameObject.GetComponent<UIButton>();
				ChangeUIImageButtonSprites(uiSprBtn,
										   m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i));
				if (m_hero.SkillList[i].skillType == "H")
				{
					float fHealth = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
					if (m_hero.CurrentHealthPoint + fHealth <= m_hero.HealthPoint)
					{
						m_hero.SkillSeqList.Add(i);
					}
				}
				else
				{
					m_hero.SkillSeqList.Add(i);
				}
			}
			else
			{
				trnfSkillButton.gameObject.SetActive (false);
			}
		}

		// Initialize current hero's thumb nail
		UISprite uiSprImage = m_charImgList[0].Find("Background").GetComponent<UISprite>();
		// The atlas name is "UICharacter" plus the first three characters of ImageName, so every
		// ImageName needs at least three characters.
		uiSprImage.atlas = Resources.Load("UICharacter" + m_hero.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiSprImage.spriteName = m_hero.ImageName;
		
		// Writes the "Char1:<HeroNo>" name that CheckChangeCharacterButtons and ChangeCharacter
		// parse later.
		m_charImgList[0].name = "Char1:" + m_hero.HeroNo;
		m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
		UISlider uiLabel = m_charImgList[0].Find("Progress Bar").GetComponent<UISlider>();
		uiLabel.value = m_hero.CurrentHealthRatio;
		
		// Initialize second hero's thumb nail
		UIButton uiSprBtn1 = m_charImgList[1].GetComponent<UIButton>();
		// The benched thumbnails are filled through ChangeUIImageButtonSprites. It changes only
		// the atlas and sprite when the button has a BackgroundBg child.
		ChangeUIImageButtonSprites(uiSprBtn1, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName);
		

		m_charImgList[1].name = "Char2:" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].HeroNo;
		uiLabel = m_charImgList[1].Find("Progress Bar").GetComponent<UISlider>();
		
		uiLabel.value = m_arrHero[CGameProxy.Instance.SecondHeroIndex].CurrentHealthRatio;

		// Initialize third hero's thumb nail
		UIButton uiSprBtn2 = m_charImgList[2].GetComponent<UIButton>();
		ChangeUIImageButtonSprites(uiSprBtn2, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName);
		
		
		m_charImgList[2].name = "Char3:" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].HeroNo;
		uiLabel = m_charImgList[2].Find("Progress Bar").GetComponent<UISlider>();
		
		uiLabel.value = m_arrHero[CGameProxy.Instance.ThirdHeroIndex].CurrentHealthRatio;
		
		// Agent radius is fixed at 0.2, and speed comes from the current hero's MoveSpeed.
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.2f;
		m_navMeshAgent.speed = m_hero.MoveSpeed;


		// Init skill button
		m_uiOnButton = m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIButton>();		
		// These two references are needed before DisplayOneButton, which reads both.
		m_trnfAtkBtn = m_trnfUIRoot.Find("Panel/Attack");
		
		// Called after SkillSeqList has been built, because the icon it shows comes from
		// SkillSeqList[0].
		DisplayOneButton();
		
		// Started by name. StartTutorial waits one second and then asks the stage controller for
		// the first tutorial step.
		StartCoroutine("StartTutorial");
	}

	IEnumerator StartTutorial()
	{
		yield return new WaitForSeconds(1f);

		m_stgCtrl.ProcessTutorial();
	}

	#region [Move/Update]

	/// <summary>
	/// A state machine keyed on agent speed. Above 0.1 the hero is moving, and the branch keeps
	/// re-aiming at a skill or attack target. At or below 0.1 the hero has arrived, and the branch
	/// starts a skill or an attack or goes idle. The shared tail keeps the marker on the target and
	/// updates the buttons.
	/// </summary>
	void Update()
	{
		Vector3 v3ChrPos = transform.position;
		
		// Move to target position, check collision with target
		if (m_navMeshAgent.velocity.magnitude > 0.1f)
		{
			// On the first moving frame any attack or hit reaction is cancelled before the run
			// animation starts.
			if (!IsMove)
			{
				IsAttack = false;
				m_bDamage = false;
				IsMove = true;
				
				m_animator.SetBool("IsMove", IsMove);
				m_animator.SetBool("IsDamage", m_bDamage);
			}
			
			// One run effect at a time, placed one unit ahead; LateUpdate then keeps it at the
			// player's x and z.
			if (m_trnfRunEff == null)
			{
				m_trnfRunEff = PreObj.Instantiate(m_trnfRunEffPrf, v3ChrPos + (transform.forward), Quaternion.identity) as Transform;
			}
			
			// When I move to attack
			if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				// Monsters can move, so while the hero is too far the destination is refreshed
				// each frame, with stopping distance SkillRange plus the monster's ReviseRange.
				// Once within that distance the agent is stopped.
				if (m_hero.SelectedSkillIndex > -1)
				{
					CTutoMonster monster = m_trgtSkMon.GetComponent<CTutoMonster>();
					if (Vector3.Distance(m_trgtSkMon.transform.position, v3ChrPos) > m_hero.SkillRange + monster.ReviseRange) 
					{
						m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
						m_navMeshAgent.stoppingDistance = m_hero.SkillRange + monster.ReviseRange;
					}
					else
					{
						m_navMeshAgent.Stop(true);
					}
				}
			}
			else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
			{
				CTutoMonster monster = m_trgtMon.GetComponent<CTutoMonster>();
				if (Vector3.Distance(m_trgtMon.transform.position, v3ChrPos) > m_hero.AttackRange + monster.ReviseRange) 
				{
					m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
					m_navMeshAgent.stoppingDistance = m_hero.AttackRange + monster.ReviseRange;
				}
				else
				{
					m_navMeshAgent.Stop(true);
				}
			}

			// Re-sent each moving frame so the animator cannot be left in attack or damage while
			// the hero runs.
			IsAttack = false;
			m_bDamage = false;
			IsMove = true;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else
		{

			// IsMove is still true from the moving frames, so the run effect and target pointer
			// are cleared here once the agent slows down.
			if (IsMove)
			{
				if (m_trnfRunEff != null)
				{
					Destroy(m_trnfRunEff.gameObject);
				}

				if (m_trnfTargetPointer != null)
				{
					Destroy(m_trnfTargetPointer.gameObject);
				}

				// Reaching a destination while the stage is at step 5 finishes that mission.
				if(m_stgCtrl.Step == 5)
				{
					m_stgCtrl.FinishMission();
				}
			}

			// When I arrive to attack
			if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				if (m_hero.SelectedSkillIndex > -1)
				{
					CTutoMonster monster = m_trgtSkMon.GetComponent<CTutoMonster>();
					// Arrival allows 0.5 beyond the stopping distance. Example: SkillRange 2 and
					// ReviseRange 1 count any distance up to 3.5 as arrived, and the animator then
					// gets SkillIdx.
					if (Vector3.Distance(m_trgtSkMon.transform.position, v3ChrPos) <= m_hero.SkillRange + monster.ReviseRange + 0.5f && m_hero.SelectedSkillIndex > -1)
					{
						transform.LookAt(m_trgtSkMon.transform.position);

						m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
						m_bSkill = true;
					}
				}
			}
			else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
			{
				CTutoMonster monster = m_trgtMon.GetComponent<CTutoMonster>();
				// The !IsAttack check starts the attack once per approach. IsAttack stays true
				// until the attack is ended elsewhere.
				if (Vector3.Distance(m_trgtMon.transform.position, v3ChrPos) <= m_hero.AttackRange + monster.ReviseRange + 0.5f && !IsAttack)
				{
					transform.LookAt(m_trgtMon.transform.position);
					IsMove = false;
					IsAttack = true;
					
					m_animator.SetBool("IsAttack", IsAttack);
					m_animator.SetBool("IsMove", IsMove);
				}
			}
			else
			{
				// When I arrive to move
				if (m_hero.SelectedSkillIndex > -1) 
				{
					// With no target but a skill selected (the buff and heal paths clear targets),
					// the skill animation starts where the hero stands. m_bSkill stops it from
					// being set again every frame.
					if (!m_bSkill) {
						IsMove = false;
						m_animator.SetBool("IsMove", IsMove);
						m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
						m_bSkill = true;
					}
				}
				else 
				{
					IsMove = false;
					m_animator.SetBool("IsMove", IsMove);
				}
			}
		}
		
		// Runs whether moving or not. The marker follows the target, and within skill range the
		// hero keeps facing the skill target.
		if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
		{
			if (m_trnfMonSel != null)
			{
				m_trnfMonSel.transform.position = new Vector3(m_trgtSkMon.transform.position.x, m_trgtSkMon.transform.position.y + 1.0f, m_trgtSkMon.transform.position.z);
			}
			if (m_hero.SelectedSkillIndex > -1)
			{
				CTutoMonster monster = m_trgtSkMon.GetComponent<CTutoMonster>();
				if (Vector3.Distance(m_trgtSkMon.transform.position, v3ChrPos) <= m_hero.SkillRange + monster.ReviseRange)
				{
					transform.LookAt(m_trgtSkMon.transform.position);
				}
			}
		}
		else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
		{
			if (m_trnfMonSel != null)
			{
				m_trnfMonSel.transform.position = new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1.0f, m_trgtMon.transform.position.z);
			}
		}
		
		// Both checks run every frame because they add Time.deltaTime to the cooldown counters.
		CheckSkillButton();
		CheckChangeCharacterButtons();
	}
	
	/// <summary>
	/// Advances the skill cool time of all three heroes, so benched heroes' skills also recharge.
	/// It then redraws the current hero's skill buttons. A disabled button shows the remaining
	/// whole seconds and a shrinking cover, and is enabled once cool time reaches the cooldown.
	/// </summary>
	void CheckSkillButton()
	{
		for (int i = 0; i < m_arrHero.Length; i++)
		{
			m_arrHero[i].AddSkillCoolTime(Time.deltaTime);
		}

		int nCurrentCharIndex = GetCurrentCharacterIndex();

		// check skills.
		for (int i = 0; i < m_charSkillList.Count; i++)
		{
			UIButton uiBtn = m_charSkillList[i].gameObject.GetComponent<UIButton>();
			UISprite uiSprCover = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
			UILabel uiLabel = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

			if (!uiBtn.isEnabled)
			{
				// A ready skill is requeued through RechargeSkill, but a type "H" skill only if
				// its heal fits under max health. The button is enabled either way.
				if (m_arrHero[nCurrentCharIndex].GetSkillCoolTimeByIndex(i) >= m_arrHero[nCurrentCharIndex].GetSkillCoolDownTimeByIndex(i))
				{
					if (m_arrHero[nCurrentCharIndex].SkillList[i].skillType == "H")
					{
						float fHealth = m_arrHero[nCurrentCharIndex].HealthPoint * m_arrHero[nCurrentCharIndex].SkillList[i].skillAttackPoint;
						if (m_arrHero[nCurrentCharIndex].CurrentHealthPoint + fHealth <= m_arrHero[nCurrentCharIndex].HealthPoint)
						{
							m_arrHero[nCurrentCharIndex].RechargeSkill(i);
							DisplayOneButton();
						}
					}
					else
					{
						m_arrHero[nCurrentCharIndex].RechargeSkill(i);
						DisplayOneButton();
					}
					uiBtn.isEnabled = true;
					uiLabel.text = string.Empty;
					uiSprCover.fillAmount = 0.0f;
				}
				else
				{
					// Example: cooldown 10 and cool time 3.6 show "7" (10 minus floor 3.6) with a
					// cover fill of 1 - 0.36 = 0.64.
					uiLabel.text = (m_arrHero[nCurrentCharIndex].GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_arrHero[nCurrentCharIndex].GetSkillCoolTimeByIndex(i))).ToString();
					uiSprCover.fillAmount = 1.0f - m_arrHero[nCurrentCharIndex].GetSkillCoolTimeByIndex(i) / m_arrHero[nCurrentCharIndex].GetSkillCoolDownTimeByIndex(i);
				}
			}
			else
			{
				// An enabled heal button that was not queued because health was too high is
				// checked again every frame and requeued once the heal fits.
				if (m_arrHero[nCurrentCharIndex].GetSkillCoolTimeByIndex(i) >= m_arrHero[nCurrentCharIndex].GetSkillCoolDownTimeByIndex(i))
				{
					if (m_arrHero[nCurrentCharIndex].SkillList[i].skillType == "H")
					{
						float fHealth = m_arrHero[nCurrentCharIndex].HealthPoint * m_arrHero[nCurrentCharIndex].SkillList[i].skillAttackPoint;
						if (m_arrHero[nCurrentCharIndex].CurrentHealthPoint + fHealth <= m_arrHero[nCurrentCharIndex].HealthPoint)
						{
							m_arrHero[nCurrentCharIndex].RechargeSkill(i);
							DisplayOneButton();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Drives the three party thumbnails with the static counters in CGameProxy, which are indexed
	/// by slot. The loop length comes from coolTimes, so it must not exceed the three thumbnails.
	/// </summary>
	void CheckChangeCharacterButtons()
	{
		for (int i = 0; i < CGameProxy.coolTimes.Length; i++)
		{
			CGameProxy.coolTimes[i] += Time.deltaTime;
			CGameProxy.healthCoolTimes[i] += Time.deltaTime;

			UIButton uiBtn = m_charImgList[i].GetComponent<UIButton>();
			UILabel uiLabel = m_charImgList[i].Find("Label").GetComponent<UILabel>();
			UISprite uiSprCover = m_charImgList[i].Find("Cover").GetComponent<UISprite>();
			
			// The slot's name must end in ":<HeroNo>". int.Parse throws on anything else, and an
			// unknown hero number gives -1.
			int nCharacterIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[i].name.Split(':')[1]));
			
			if (!uiBtn.isEnabled)
			{				
				// A thumbnail disabled by a swap is enabled again once its counter reaches 30
				// seconds.
				if (CGameProxy.coolTimes[i] >= 30.0f)
				{
					uiBtn.isEnabled = true;
					uiLabel.text = string.Empty;
					uiSprCover.fillAmount = 0;
				}
				
				// While the health counter is under 30 seconds, a disabled slot's hero regains
				// HealthPoint times deltaTime / 100 per frame, which is 1% of max health per
				// second. Example: max 1000 gives 10 HP a second, and a counter at 12.4 shows
				// "18".
				if (CGameProxy.healthCoolTimes[i] < 30.0f)
				{
					uiLabel.text = (30.0f - Mathf.Floor(CGameProxy.healthCoolTimes[i])).ToString();
					m_arrHero[nCharacterIndex].AddHealthPoint(m_arrHero[nCharacterIndex].HealthPoint * (Time.deltaTime / 100.0f));
					
					uiSprCover.fillAmount = 1.0f - CGameProxy.healthCoolTimes[i] / 30.0f;
				}
			}
			
			UISlider uiLabel2 = m_charImgList[i].Find("Progress Bar").GetComponent<UISlider>();
			uiLabel2.value = m_arrHero[nCharacterIndex].CurrentHealthRatio;
			
			// An empty bar is hidden through alpha rather than shown as a zero-width fill.
			if (uiLabel2.value == 0.0f)
			{
				uiLabel2.alpha = 0.0f;
			}
			else
			{
				uiLabel2.alpha = 1.0f;
			}
		}
	}
	
	/// <summary>
	/// Linear search by hero number; returns -1 when no hero matches.
	/// </summary>
	public int GetCharacterIndexByHeroNo(int nHeroNo)
	{
		for (int i = 0; i < m_arrHero.Length; i++)
		{
			if (m_arrHero[i] != null && m_arrHero[i].HeroNo == nHeroNo)
			{
				return i;
			}
		}
		return -1;
	}
	
	// 현재 캐릭터 인덱스 (0, 1, 2)
	private int GetCurrentCharacterIndex()
	{
		// Compares by reference with m_hero, so the result is the array position of the active
		// hero, or -1 if m_hero is not in the array.
		for (int i = 0; i < m_arrHero.Length; i++)
		{
			if (m_arrHero[i] != null && m_arrHero[i] == m_hero)
			{
				return i;
			}
		}
		return -1;
	}
	#endregion


	#region [Button Func]

	/// <summary>
	/// Change Char
	/// </summary>
	public void ChangeCharacterHandler()
	{
		// Always asks for array index 1. If that hero is already active, ChangeCharacter returns
		// without doing anything.
		ChangeCharacter(1);
	}

	/// <summary>
	/// Swaps the active hero in a fixed order. It moves the outgoing hero into the thumbnail slot
	/// the incoming one used and starts that slot's 30-second cooldown. It then rebuilds the skill
	/// buttons for the new hero, replaces the model and slot 0, and replays the state flags onto
	/// the new Animator.
	/// </summary>
	private void ChangeCharacter(int nIdx)
	{
		if (!m_bDead && !m_bFinish)
		{
			// No swap while the camera's Focus flag is set.
			if (Camera.main.GetComponent<CameraSmooth>().Focus)
			{
				return;
			}

			// 현재 캐릭터 인덱스 (0, 1, 2)
			int nCurrentCharIndex = GetCurrentCharacterIndex();
			Debug.Log("ChangeCharacter :" + nIdx + ":old:" + nCurrentCharIndex);
			
			if (nIdx == nCurrentCharIndex)
			{
				return;
			}
			// ResetActive is called on the outgoing hero before m_hero is reassigned.
			m_hero.ResetActive();
			
			// Slot 1 is assumed to hold the incoming hero. The string compare against the hero
			// number after the colon falls back to slot 2 when it does not.
			int nChangeCharIndex = 1;
			
			// 캐릭터 변경 리스트의 버튼을 2 right , 3 left
			UIButton uiSprBtn = m_charImgList[1].GetComponent<UIButton>();
			if (m_charImgList[1].name.Split(':')[1] != m_arrHero[nIdx].HeroNo.ToString())
			{
				uiSprBtn = m_charImgList[2].GetComponent<UIButton>();
				nChangeCharIndex = 2;
			}
			
			// 타 캐릭터 이미지 
			ChangeUIImageButtonSprites(uiSprBtn, m_arrHero[nCurrentCharIndex].ImageName, m_arrHero[nCurrentCharIndex].ImageName, m_arrHero[nCurrentCharIndex].ImageName, m_arrHero[nCurrentCharIndex].ImageName, m_arrHero[nCurrentCharIndex].ImageName);
			
			m_charImgList[nChangeCharIndex].name = "Char" + (nChangeCharIndex + 1) + ":" + m_arrHero[nCurrentCharIndex].HeroNo;
			
			m_charImgList[nChangeCharIndex].Find("LvlUp").gameObject.SetActive(false);
			
			// Zeroing both counters disables the freed slot for 30 seconds and starts the
			// benched-hero healing in CheckChangeCharacterButtons.
			CGameProxy.coolTimes[nChangeCharIndex] = 0.0f;
			CGameProxy.healthCoolTimes[nChangeCharIndex] = 0.0f;
			uiSprBtn.isEnabled = false;
			
			// Every m_hero read after this line refers to the incoming hero.
			m_hero = m_arrHero[nIdx];
			
			m_hero.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
			
			m_charSkillList.Clear();
			m_hero.SkillSeqList.Clear();
			// Same button and queue rules as Start, plus the click handler. Skills still cooling
			// down keep their buttons disabled and are not queued.
			for (int i = 0; i < 3; i++)
			{
				Transform trnfSkillButton = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));
				UIButton uiBtn = trnfSkillButton.GetComponent<UIButton>();
				if (i < m_hero.SkillList.Count)
				{
					m_charSkillList.Add(trnfSkillButton);
					trnfSkillButton.gameObject.SetActive(true);
					// Visible skill buttons get UseSkillHandler as a click callback, and hidden
					// ones have it removed.
					EventDelegate.Add(uiBtn.onClick, new EventDelegate.Callback(UseSkillHandler));
					
					if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
					{
						uiBtn.isEnabled = false;
					}
					else
					{
						if (m_hero.SkillList[i].skillType == "H")
						{
							float fHealth = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
							if (m_hero.CurrentHealthPoint + fHealth <= m_hero.HealthPoint)
							{
								m_hero.SkillSeqList.Add(i);
							}
						}
						else
						{
							m_hero.SkillSeqList.Add(i);
						}
					}
				}
				else
				{
					trnfSkillButton.gameObject.SetActive (false);
					EventDelegate.Remove(uiBtn.onClick, new EventDelegate.Callback(UseSkillHandler));
				}
			}
			
			for (int i = 0; i < m_charSkillList.Count; i++)
			{
				UIButton uiSprBtn2 = m_charSkillList[i].gameObject.GetComponent<UIButton>();
				ChangeUIImageButtonSprites(uiSprBtn2,
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i),
				                           m_hero.GetSkillImageByIndex(i));
			}
			
			UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			uiSlider.value = m_hero.CurrentHealthRatio;
			
			// destroy character model
			Destroy(m_trnfChar.gameObject);
			
			// Add Effect
			Transform trnfEffect = PreObj.Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), transform.position, transform.rotation) as Transform;
			// The smoke effect is removed after one second, and sound code 61 plays the
			// character-change clip.
			Destroy(trnfEffect.gameObject, 1.0f);
			
			PlaySoundHandler(61);
			
			// Set up new character model
			m_trnfChar = PreObj.Instantiate(m_hero.CharacterPrefab, transform.position, transform.rotation) as Transform;
			m_trnfChar.parent = transform;
			
			// The new model uses the current rotation. Its Animator replaces m_animator, so the
			// state flags below must be sent again.
			m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
			
			m_animator = m_trnfChar.GetComponent<Animator>();
			
			// The bar height is set again because the new model's pos_top can be at a different
			// height.
			m_trnfHpBar.position = new Vector3(transform.position.x,
			                                   m_trnfChar.Find("pos_top").position.y + 0.5f,
			                                   transform.position.z);
			
			BoxCollider boxCollider = m_trnfChar.GetComponent<BoxCollider>();
			boxCollider.size = new Vector3(boxCollider.size.x, 3, boxCollider.size.z);
			boxCollider.center = new Vector3(boxCollider.center.x, 1.5f, boxCollider.center.z);
			
			// Initialize current hero's thumb nail
			UISprite uiSprImage = m_charImgList[0].Find("Background").GetComponent<UISprite>();
			uiSprImage.atlas = Resources.Load("UICharacter" + m_arrHero[nIdx].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			uiSprImage.spriteName = m_arrHero[nIdx].ImageName;
			
			m_charImgList[0].name = "Char1:" + m_arrHero[nIdx].HeroNo;
			m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
			
			m_charImgList[nChangeCharIndex].Find("LvlUp").gameObject.SetActive(false);
			
			// A fresh Animator starts from its defaults, so every current flag is copied onto it.
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDead", m_bDead);
			m_animator.SetBool("IsDamage", m_bDamage);
			m_animator.SetBool("IsFinish", m_bFinish);

			Debug.Log("ChangeCharacter :: " + m_bReady + ":" + IsMove + ":" + IsAttack + ":" + m_bDead + ":" + m_bDamage + ":" + m_bFinish);

			// Re-enables attack and redraws the one button for the new hero's queue.
			SetAttackButton(true);

			// Step 21 of the tutorial continues once a swap has completed.
			if(m_stgCtrl.Step == 21)
			{
				m_stgCtrl.ProcessTutorial();
			}
		}
	}
	
	#endregion

	/// <summary>
	/// Sets all four button sprite states and the Background sprite to sNormal.
	/// </summary>
	private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		uiImgBtn.normalSprite = sNormal;
		uiImgBtn.hoverSprite = sHover;
		uiImgBtn.pressedSprite = sPressed;
		uiImgBtn.disabledSprite = sDisabled;
		
		UISprite uiSprBack = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		uiSprBack.spriteName = sNormal;
		
		// The BackgroundOff cover is looked up under the button's parent, not the button itself,
		// and reset to empty when found.
		Transform trnfFrontSprite = uiImgBtn.transform.parent.Find("BackgroundOff");
		if (trnfFrontSprite != null)
		{
			UISprite uiSprFront = trnfFrontSprite.GetComponent<UISprite>();
			uiSprFront.fillAmount = 0.0f;
		}
		
	}


	/// <summary>
	/// Runs after Update and the agent's movement, so the bar, run effect and floating text follow
	/// the player's x and z in the same frame. The bar and effect keep their own height.
	/// </summary>
	void LateUpdate()
	{
		Vector3 v3ChrPos = transform.position;
		
		// move up from character position
		if (m_trnfHpBar != null)
		{
			m_trnfHpBar.transform.position = new Vector3(v3ChrPos.x, m_trnfHpBar.position.y, v3ChrPos.z);
		}
		if (m_trnfRunEff != null)
		{
			m_trnfRunEff.transform.position = new Vector3(v3ChrPos.x, m_trnfRunEff.position.y, v3ChrPos.z);
		}
		if (m_trnfTxt != null)
		{
			m_trnfTxt.position = new Vector3(v3ChrPos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3ChrPos.z);
		}
	}

	#region [Sound]
	/// <summary>
	/// The one-button action. It always selects skill index 0 and is ignored while another skill is
	/// selected. It checks the hero-level cooldown and branches on SkillType. Buff and heal skills
	/// clear targets so Update starts them in place, and attack-type skills walk to a monster
	/// first.
	/// </summary>
	public void UseSkillHandler()
	{
		if (m_bStop) return;

		// A selected skill blocks new taps until AnimationEndHandler resets the index to -1.
		if (m_hero.SelectedSkillIndex != -1)
		{
			Debug.Log("UseSkillHandler :: Cannot use skill!!!! : " + Time.time);
			return;
		}

		m_hero.SelectedSkillIndex = 0;
		if (m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime)
		{
			// Buff skills go ahead only for Stat values D, A, S and C, the same values RemoveBuff
			// and SkillAttackHandler handle. Any other Stat cancels the selection, and the attack
			// button is disabled in both cases.
			if (m_hero.SkillType == "B")
			{
				bool bSet = false;
				switch (m_hero.Stat)
				{
				case "D" :
				case "A" :
				case "S" :
				case "C" : bSet = true; break;
				}

				if (bSet)
				{
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop(true);

					Debug.Log("UseSkillHandler :: buff : " + m_hero.SelectedSkillIndex);
				}
				else
				{
					m_hero.SelectedSkillIndex = -1;
				}	
				SetAttackButton(false);
			}
			else if (m_hero.SkillType == "H")
			{
				// Clearing both targets and stopping the agent sends Update into its no-target
				// branch, which plays the skill where the hero stands.
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);
				SetAttackButton(false);
			}
			else if (m_hero.SkillType == "A" || m_hero.SkillType == "T" || m_hero.SkillType == "S" || m_hero.SkillType == "D")
			{
				// The old move pointer is removed because the hero is about to walk toward a
				// monster instead.
				if (m_trnfTargetPointer != null)
				{
					Destroy(m_trnfTargetPointer.gameObject);
				}

				GameObject gmObjMon = null;
				// Keeps the current attack target if it is still tagged "Monster", otherwise takes
				// the nearest one. With none in the scene the selection is cancelled.
				if(m_trgtMon == null || m_trgtMon.tag != "Monster")
				{
					gmObjMon = GetMinDistMonster();
				}
				else
				{
					gmObjMon = m_trgtMon;
				}

				Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@ : " + gmObjMon);
				if (gmObjMon != null)
				{
					IsAttack = false;
					Debug.Log("UseSkillHandler :: Set Skill Index -> " + m_hero.SelectedSkillIndex + " : " + Time.time);
					AttackMonster("S", gmObjMon, m_hero.SkillRange);
					SetAttackButton(false);
				}
				else
				{
					m_hero.SelectedSkillIndex = -1;
				}
			}
			
			Debug.Log("UseSkillHandler :: " + m_trgtSkMon + " : " + Time.time);
		}
		else
		{
			m_hero.SelectedSkillIndex = -1;
		}
	}

	/// <summary>
	/// Toggles the attack button and then redraws the one button, because DisplayOneButton reads
	/// this button's state.
	/// </summary>
	private void SetAttackButton(bool bEnabled)
	{
		m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = bEnabled;

		DisplayOneButton();
	}

	/// <summary>
	/// Two button layouts. One with a BackgroundBg child is a character thumbnail and gets only a
	/// "UICharacter" atlas. Any other is a skill button, which gets all four sprite states and a
	/// "UISkill" atlas. Both atlases use the first three characters of sNormal, and the parent's
	/// Cover fill is reset.
	/// </summary>
	private void ChangeUIImageButtonSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		UISprite uiSprBack = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		if(uiImgBtn.transform.Find("BackgroundBg") != null)
		{
			uiSprBack.atlas = Resources.Load("UICharacter" + sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		}
		else
		{
			uiImgBtn.normalSprite = sNormal;
			uiImgBtn.hoverSprite = sHover;
			uiImgBtn.pressedSprite = sPressed;
			uiImgBtn.disabledSprite = sDisabled;
			uiSprBack.atlas = Resources.Load("UISkill" + sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		}
		uiSprBack.spriteName = sNormal;

		Transform trnfFrontSprite = uiImgBtn.transform.parent.Find("Cover");
		if (trnfFrontSprite != null)
		{
			UISprite uiSprFront = trnfFrontSprite.GetComponent<UISprite>();
			uiSprFront.fillAmount = 0.0f;
		}
	}
	#endregion
	
	// OnStage function

	public void MoveTo(Vector3 v3)
	{
		// Moves to the given point with a stopping distance of 0.5, reusing one target pointer.
		// While a monster target is held, Update's moving branch aims the agent at that monster
		// instead.
		m_v3TargetPoint = v3;
		m_navMeshAgent.SetDestination(v3);

		m_navMeshAgent.stoppingDistance = 0.5f;

		if (m_trnfTargetPointer == null)
		{
			m_trnfTargetPointer = PreObj.Instantiate(m_trnfTargetPointerPrf, m_v3TargetPoint, Quaternion.identity) as Transform;
		}
		else
		{
			m_trnfTargetPointer.position = m_v3TargetPoint;
		}
	}

	/// <summary>
	/// Drops both targets and removes the selection marker and attack effect. At step 8 it also
	/// moves the tutorial on.
	/// </summary>
	public void StopAttack()
	{
		m_trgtMon = null;
		m_trgtSkMon = null;

		if (m_trnfMonSel != null)
		{
			Destroy(m_trnfMonSel.gameObject);
		}

		if(m_trnfAtkEff != null)
		{
			Destroy(m_trnfAtkEff.gameObject);
		}

		if(m_stgCtrl.Step == 8)
		{
			m_stgCtrl.ProcessTutorial();
		}
	}

	public void NotifyDead()
	{
		GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
	}
	
	/// <summary>
	/// Attacks the nearest monster tagged "Monster" and does nothing when there is none.
	/// </summary>
	public void AttackMonster()
	{
		GameObject gmObjMon = GetMinDistMonster();
		
		if (gmObjMon != null)
		{
			m_trgtMon = gmObjMon;
			
			AttackMonster("A", gmObjMon, m_hero.AttackRange);
		}
	}
	
	/// <summary>
	/// Linear scan over all "Monster"-tagged objects. The start value 10,000,000 means only
	/// monsters within that distance count. With &lt;=, a tie goes to the later object in the
	/// array, and the result is null when no monster exists.
	/// </summary>
	private GameObject GetMinDistMonster()
	{
		GameObject[] arrGmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
		GameObject gmObjMon = null;
		
		float fMinDist = 10000000;
		foreach (GameObject _gmObjMon in arrGmObjsMons)
		{
			// Check the target is alive
			if (_gmObjMon.tag == "Monster")
			{
				float fMonsDist = Vector3.Distance(transform.position, _gmObjMon.transform.position);
				if (fMonsDist <= fMinDist)
				{
					gmObjMon = _gmObjMon;
					fMinDist = fMonsDist;
				}
			}
		}
		return gmObjMon;
	}
	
	/// <summary>
	/// The "A" type goes through TargetMonster, which already spawns a new marker, so the block
	/// below only repositions it. The "S" type sets only the skill target and leaves m_trgtMon as
	/// it was.
	/// </summary>
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
	{
		if (sTyp == "A")
		{
			TargetMonster = gmObj;
		}
		else
		{
			m_trgtSkMon = gmObj;
		}
		
		if (m_trnfMonSel == null)
		{
			m_trnfMonSel = (PreObj.Instantiate(m_trnfMonSelPrf, new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1.0f, gmObj.transform.position.z), Quaternion.identity) as Transform);
		}
		else
		{
			m_trnfMonSel.transform.position = new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1.0f, gmObj.transform.position.z);
		}
		
		CTutoMonster monster = gmObj.GetComponent<CTutoMonster>();
		// When out of reach the hero runs with stopping distance fRng. Update later refines this
		// to range plus ReviseRange. Within reach the agent is stopped and the hero turns to the
		// monster.
		if (Vector3.Distance(gmObj.transform.position, transform.position) > fRng + monster.ReviseRange)
		{
			IsMove = true;

			Debug.Log("AttackMonster :: Run go monster " + Time.time);
			m_animator.SetBool("IsMove", IsMove);
			m_navMeshAgent.SetDestination(gmObj.transform.position);
			m_navMeshAgent.stoppingDistance = fRng;
		}
		else
		{
			m_navMeshAgent.Stop(true);
			Debug.Log("AttackMonster :: Stop to attack " + Time.time);
			
			transform.LookAt(gmObj.transform.position);
			m_bMove = false;
			m_animator.SetBool("IsMove", m_bMove);
		}
	}
	#endregion
	#region [Damage]
	
	/// <summary>
	/// Applies one monster hit. It rolls a critical with double damage, reduces damage by
	/// enchantment against defence, and plays the monster's hit sound. It then applies the damage
	/// and clamps health, and hands off to DamageEffect and DamageProcess.
	/// </summary>
	private void Damaged(GameObject gmObjMon)
	{
		if (gmObjMon.tag == "Monster")
		{
			CTutoMonster gmObjMonc = gmObjMon.GetComponent<CTutoMonster>();
			
			float fMonDmg = gmObjMonc.Ap;
			// Critical roll: a CriticalRatio of 0.15 succeeds on rolls up to 15 within the 1 to
			// 100 range.
			if (Random.Range(1.00f, 100.00f) <= gmObjMonc.Monster.CriticalRatio * 100.0f)
			{
				// Critical!!
				fMonDmg *= 2;
				
				Debug.Log("Critical!!!!!!!!!!!!!!!!!!!!!");
				Transform trnfMonCrtc = PreObj.Instantiate(m_hero.CriticalEffect, transform.position, transform.rotation) as Transform;
				Destroy(trnfMonCrtc.gameObject, 1.0f);
			
				PlaySoundHandler(60);
				Camera.main.SendMessage("OnShakeCamera");

				Transform trnfCrtTxt = PreObj.Instantiate(m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
				TweenPosition tp = trnfCrtTxt.GetComponent<TweenPosition>();
				
				tp.from = m_trnfChar.Find("pos_top").position + (Vector3.up) * 0.4f;
				tp.to = m_trnfChar.Find("pos_top").position + (Vector3.up) * 4.0f;
				
				Destroy(trnfCrtTxt.gameObject, 1.0f);
			}
			
			// Damage is monster Ap times P / (P + DefencePoint), where P = 8 x MaxEnchant x
			// EnchantLevel, rounded up. With floating-point members, P 80, defence 20 and Ap 50
			// give 50 x 0.8 = 40.
			int nDmg = (int)Mathf.Ceil(fMonDmg * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel/ ((8 * m_hero.MaxEnchant * m_hero.EnchantLevel) + m_hero.DefencePoint)));
			
			
			// Sound
			if (gmObjMonc.Monster.AttackedSoundEffect != null)
			{
				audio.PlayOneShot(gmObjMonc.Monster.AttackedSoundEffect);
			}
			
			// NPC Death protection
			float fMinHp = m_hero.HealthPoint * 0.3f;
			
			// After the hit, health is raised back to 30% of max whenever it falls below that.
			// Example: max 1000 sets a floor of 300, so 320 minus 50 becomes 300, not 270.
			m_hero.AddHealthPoint(-nDmg);
			
			// Because of this clamp, health that starts above zero cannot be taken to zero through
			// this method.
			if (m_hero.CurrentHealthPoint < fMinHp)
			{
				m_hero.AddHealthPoint(fMinHp - m_hero.CurrentHealthPoint);
			}

			
			DamageEffect(nDmg);
			DamageProcess();
		}
	}
	
	/// <summary>
	/// Decides between death and a hit reaction from current health, and refreshes the HP bar when
	/// it exists.
	/// </summary>
	private void DamageProcess()
	{
		UISlider uiSlider = null;
		if (m_trnfHpBar != null)
		{
			uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		
		if (!m_bDead)
		{
			// check character death
			if (m_hero.CurrentHealthPoint <= 0)
			{
				// Stopping by name only works because StartSkillAttack is started with its string
				// name.
				StopCoroutine("StartSkillAttack");
				
				// hero is dead
				m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
				if (m_trnfHpBar != null)
				{
					uiSlider.value = 0.0f;
					uiSlider.alpha = 0.0f;
				}
				
				PlaySoundHandler(4);
					
				m_bDead = true;
				m_animator.SetBool("IsDead", m_bDead);
				
				if (m_trnfTargetPointer != null)
				{
					Destroy(m_trnfTargetPointer.gameObject);
				}
				
				// Clearing the proxy's IsStart flag and setting m_bDead also blocks later swaps
				// and one-button redraws.
				CGameProxy.Instance.IsStart = false;
				
				StartCoroutine("DisplayMessage", 1);
			}
			else
			{
				// The hit animation is flagged only when the hero is neither attacking, moving nor
				// casting. In the other non-attack states the current flag is just sent again.
				if (!IsAttack)
				{
					if (!IsMove && m_hero.SelectedSkillIndex == -1)
					{
						m_bDamage = true;
					}
					m_animator.SetBool("IsDamage", m_bDamage);
				}
				
				if (m_trnfHpBar != null)
				{
					uiSlider.value = m_hero.CurrentHealthRatio;
				}
			}
		}
	}

	/// <summary>
	/// Writes the number onto the prefab's label before cloning, so the clone shows it. The clone
	/// rises from 0.5 to 4.5 above pos_top and is destroyed after 1.6 seconds.
	/// </summary>
	private void DamageEffect(float fDmg)
	{
		m_trnfDmgPrf.Find("Label").GetComponent<UILabel>().text = fDmg.ToString();
		
		Transform trnfDmg = PreObj.Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		trnfDmg.position = new Vector3(m_trnfChar.position.x,
		                               m_trnfChar.Find("pos_top").position.y + 0.5f,
		                               m_trnfChar.position.z);
		
		TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
		tp.from = m_trnfChar.Find("pos_top").position + (Vector3.up) * 0.5f;
		tp.to = m_trnfChar.Find("pos_top").position + (Vector3.up) * 4.5f;
		
		Destroy(trnfDmg.gameObject, 1.6f);
	}
	/// <summary>
	/// Same pattern as DamageEffect for heal numbers, using the heal prefab.
	/// </summary>
	private void HealEffect(float fHeal)
	{
		m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();
		
		Transform trnfHeal = PreObj.Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		trnfHeal.position = new Vector3(m_trnfChar.position.x,
		                                m_trnfChar.Find("pos_top").position.y + 0.5f,
		                                m_trnfChar.position.z);
		
		TweenPosition tp = trnfHeal.GetComponent<TweenPosition>();
		tp.from = m_trnfChar.Find("pos_top").position + (Vector3.up) * 0.5f;
		tp.to = m_trnfChar.Find("pos_top").position + (Vector3.up) * 4.5f;
		
		Destroy(trnfHeal.gameObject, 1.6f);
	}

	/// <summary>
	/// Keeps at most one floating text: the previous one is destroyed, the prefab's label is styled
	/// and cloned, and the clone is removed after 3 seconds.
	/// </summary>
	private void TextEffect(string sTxt)
	{
		if (m_trnfTxt != null)
		{
			Destroy(m_trnfTxt.gameObject);
		}

		UILabel uiLabel = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		uiLabel.text = sTxt;
		uiLabel.effectStyle = UILabel.Effect.Outline;
		uiLabel.effectColor = new Color(255, 255, 255);
		uiLabel.effectDistance = new Vector2(2, 2);
		
		m_trnfTxt = PreObj.Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x,
		                                m_trnfChar.Find("pos_top").position.y + 1.0f,
		                                m_trnfChar.position.z);

		Destroy(m_trnfTxt.gameObject, 3f);
		
	}
	#endregion

	#region [No Skill]
	/// <summary>
	/// Chooses what the one button shows, unless the game is finished, the hero is dead, or the
	/// button is in change mode. With an empty skill queue it shows the attack icon, dimmed when
	/// the attack button is disabled. Otherwise it shows the first queued skill's image and enables
	/// the button.
	/// </summary>
	private void DisplayOneButton()
	{
		if(!m_bFinish && !m_bDead && m_uiOnButton.normalSprite != "001_change")
		{
			// In the attack-icon branch the button's isEnabled is left as it was.
			if(m_hero.SkillSeqList.Count == 0)
			{
				if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
				{
					m_uiOnButton.normalSprite = "001_attack";
					m_uiOnButton.pressedSprite = "001_attack";
					m_uiOnButton.hoverSprite = "001_attack";
					m_uiOnButton.disabledSprite = "001_attack";

					UISprite uiSprBack = m_uiOnButton.transform.Find("Background").GetComponent<UISprite>();
					uiSprBack.spriteName = "001_attack";
				}
				else
				{
					m_uiOnButton.normalSprite = "001_attack_dim";
					m_uiOnButton.pressedSprite = "001_attack_dim";
					m_uiOnButton.hoverSprite = "001_attack_dim";
					m_uiOnButton.disabledSprite = "001_attack_dim";

					UISprite uiSprBack = m_uiOnButton.transform.Find("Background").GetComponent<UISprite>();
					uiSprBack.spriteName = "001_attack_dim";
				}
			}
			else
			{
				m_uiOnButton.normalSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.pressedSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.hoverSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.disabledSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;

				UISprite uiSprBack = m_uiOnButton.transform.Find("Background").GetComponent<UISprite>();
				uiSprBack.spriteName = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.isEnabled = true;
			}
		}
	}
	/// <summary>
	/// Switches the one button into or out of change mode. Entering sets the four state sprites to
	/// the change icon but not the Background sprite.
	/// </summary>
	private void DisplayChangeOneButton(bool bShow)
	{
		if(!m_bFinish && !m_bDead)
		{
			if(bShow)
			{
				m_uiOnButton.normalSprite = "001_change";
				m_uiOnButton.pressedSprite = "001_change";
				m_uiOnButton.hoverSprite = "001_change";
				m_uiOnButton.disabledSprite = "001_change";
			}
			else
			{
				if(m_uiOnButton.normalSprite == "001_change")
				{
					// Blanking the normal sprite first is needed because DisplayOneButton refuses
					// to run while the sprite is still the change icon.
					m_uiOnButton.normalSprite = string.Empty;
					
					DisplayOneButton();
				}
			}
		}
	}


	#endregion
	

	/// <summary>
	/// Waits the buff duration in whole seconds, then zeroes the buff matching the stat letter. Any
	/// other letter leaves all buffs unchanged.
	/// </summary>
	private IEnumerator RemoveBuff(string sDv, int nTm)
	{
		yield return new WaitForSeconds(nTm);
		
		Debug.Log("RemoveBuff :: ");
		switch (sDv)
		{
		case "D" : m_hero.BuffDefence = 0.0f; break;
		case "A" : m_hero.BuffAttack = 0.0f; break;
		case "S" : m_hero.BuffAttackSpeed = 0.0f; break;
		case "C" : m_hero.BuffCritical = 0.0f; break;
		}
	}
	
	/// <summary>
	/// Deals a skill's area damage in waves. It waits SkillDelay, then runs SkillCount waves spaced
	/// SkillDuration apart. Each wave rescans all "Monster" objects and sends DamagedRange to those
	/// within skillDamageRange plus ReviseRange plus 0.5 of the centre.
	/// </summary>
	private IEnumerator StartSkillAttack(Vector3 v3)
	{
		// The skill is read once here, so resetting SelectedSkillIndex later does not change the
		// remaining waves.
		CSkillVO skillVO = m_hero.SkillList[m_hero.SelectedSkillIndex];
		
		yield return new WaitForSeconds(skillVO.SkillDelay);
		
		for (int i =0; i< skillVO.SkillCount; i++)
		{
			
			GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
			foreach (GameObject mon in gmObjsMons)
			{
				float fDist = 0.0f;
				// With damage object "M" the centre is the copied target's position each wave, or
				// the player when there is no copy. With "P" it is the player. Any other value
				// leaves the distance at 0, so every monster is in range.
				if (skillVO.skillDamageObject == "M")
				{
					if (m_trgtSkMon2 == null)
					{
						v3 = transform.position;
						Debug.Log("transform.positiontransform.positiontransform.position");
					}
					else 
					{
						v3 = m_trgtSkMon2.transform.position;
						Debug.Log("m_trgtSkMon.transform.positionm_trgtSkMon.transform.position");
					}
					
					fDist = Vector3.Distance(v3, mon.transform.position);
				}
				else if (skillVO.skillDamageObject == "P")
				{
					fDist = Vector3.Distance(transform.position, mon.transform.position);
				}
				
				
				CTutoMonster monster = mon.GetComponent<CTutoMonster>();
				
				Debug.Log(monster.Monster.CharacterVO.characterName + ":" + fDist + ":" + (skillVO.skillDamageRange + monster.ReviseRange + 0.5f));
				
				if (fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f)
				{
					bool bTarget = false;
					
					// The bTarget flag marks the copied skill target among the monsters hit.
					if (m_trgtSkMon2 != null)
					{
						if (m_trgtSkMon2 == mon)
						{
							bTarget = true;
						}
					}

					mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
				}
			}
			yield return new WaitForSeconds(skillVO.SkillDuration);
		}
		// After the last wave, IsFinish picks the next monster to attack.
		StartCoroutine("IsFinish");
	}
	#region [Collision]

	/// <summary>
	/// Entering a trigger tagged "Warp" moves the tutorial on.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.collider.tag == "Warp")
		{
			m_stgCtrl.ProcessTutorial();
		}
	}
	#endregion
	#region [Event]
	/// <summary>
	/// Maps sound codes to clips. Codes 0 to 4 are the hero's own clips, and 50 and 51 stop the
	/// GameController's audio and load the lose or win clip from the bundle. Codes 52 to 62 are the
	/// clips preloaded in Start.
	/// </summary>
	public override void PlaySoundHandler(int nSnd)
	{
		switch (nSnd)
		{
		case 0 : audio.PlayOneShot(m_hero.RunSoundEffect); break;
		case 1 : 
			audio.volume = 0.7f;
			if (m_trgtMon != null && m_trgtMon.tag == "Monster")
			{
				audio.PlayOneShot(m_hero.AttackSoundEffect);
			}
			break;
		case 2 : audio.PlayOneShot(m_hero.AttackedSoundEffect); break;
		case 3 : 
			audio.volume = 0.7f;
			if (m_hero.SelectedSkillIndex > -1)
			{
				audio.PlayOneShot(m_hero.SkillSoundEffect); 
			}
			break;
		case 4 : audio.PlayOneShot(m_hero.DeathVoice); break;
			
		// Codes 50 and 51 load their clip on each call rather than from a cached field.
		case 50 : 
			GameObject.Find("GameController").audio.Stop();
			audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip))	as AudioClip);
			break;
		case 51 : 
			GameObject.Find("GameController").audio.Stop();
			if(audio == null)
			{
				Debug.Log("audioaudioaudio is null");
			}
			else if (m_bundleSnds == null)
			{
				Debug.Log("m_bundleSndsm_bundleSnds is null");
			}
			
			else 
			{
				AudioClip aa = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
				if (aa == null)
				{
					Debug.Log("auauauau is null");
				}
				else
				{
					audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip))	as AudioClip);
				}
			}
			break;
		case 52 : audio.PlayOneShot(m_auLvlUp); break;
		case 53 : audio.PlayOneShot(m_auHrry); break;
		case 54 : audio.PlayOneShot(m_auHpDn); break;
		case 55 : audio.PlayOneShot(m_auGetGold); break;
		case 56 : audio.PlayOneShot(m_auPrtOpen); break;
		case 57 : audio.PlayOneShot(m_auWarn); break;
		case 58 : audio.PlayOneShot(m_auActive); break;
		case 59 : audio.PlayOneShot(m_auReviv); break;
		case 60 : audio.PlayOneShot(m_auCrt); break;
		case 61 : audio.PlayOneShot(m_auCharChg); break;
		case 62 : audio.PlayOneShot(m_auSmmn); break;
			
		}
		// Runs after every code, so the 0.7 set by codes 1 and 3 does not carry over to later
		// calls.
		audio.volume = 1.0f;
	}
	
	/// <summary>
	/// One attack hit on the current target. Within AttackRange plus ReviseRange plus 1.0 the
	/// target is sent Damaged, with double AttackPoint on a critical. Out of that reach the hero
	/// re-approaches, and with no target the attack ends.
	/// </summary>
	public override void AttackHandler()
	{
		if (m_trgtMon != null && m_trgtMon.tag == "Monster")
		{
			CTutoMonster monsterc = m_trgtMon.GetComponent<CTutoMonster>();
			// check attack range
			if (Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_hero.AttackRange + monsterc.ReviseRange + 1.0f)
			{
				bool bDmg = false;
				// Same roll as in Damaged: CriticalRatio 0.2 succeeds on rolls up to 20.
				if (Random.Range(1.00f, 100.00f) <= m_hero.CriticalRatio * 100.0f)
				{
					// Critical!!
					bDmg = true;
				}
				else
				{
					bDmg = false;
				}
				
				Transform trnfMonCenter = monsterc.trnfChar.Find("pos_damage");
				if (bDmg)
				{
					m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * 2, true));
					
					// Play a critical effect
					Transform trnfAtkEff = PreObj.Instantiate(m_hero.CriticalEffect, trnfMonCenter.position, trnfMonCenter.rotation) as Transform;
					Destroy(trnfAtkEff.gameObject, 1.0f);
					
					PlaySoundHandler(60);
					
					
					Camera.main.SendMessage("OnShakeCamera");
					
					if (m_trgtMon != null)
					{
						Transform trnfCrtTxt = PreObj.Instantiate(m_trnfCrtTxtPrf, monsterc.trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
						TweenPosition tp = trnfCrtTxt.GetComponent<TweenPosition>();
						
						tp.from = monsterc.trnfChar.Find("pos_top").position + (Vector3.up) * 0.4f;
						tp.to = monsterc.trnfChar.Find("pos_top").position + (Vector3.up) * 4.0f;
						
						Destroy(trnfCrtTxt.gameObject, 1.0f);
					}
				}
				else
				{
					m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint, true));
					if (m_hero.AttackedEffect != null)
					{
						Transform trnfAtkEff = PreObj.Instantiate(m_hero.AttackedEffect, trnfMonCenter.position, trnfMonCenter.rotation) as Transform;
						Destroy(trnfAtkEff.gameObject, 1.0f);
					}
				}
				
			}
			else
			{
				// The monster moved out of reach between swings, so the hero walks back into
				// attack range.
				AttackMonster("A", m_trgtMon, m_hero.AttackRange);
			}
		}
		else
		{
			// The target is gone or no longer tagged "Monster". Setting IsAttack to false also
			// removes the swing effect.
			IsAttack = false;
			m_animator.SetBool("IsAttack", IsAttack);
		}
	}

	
	/// <summary>
	/// Effect 1 is the attack swing, shown only while stopped or attacking and not finished; effect
	/// 2 is the skill cast effect.
	/// </summary>
	public override void AnimationEffectHandler(int nEff)
	{
		Transform trnfAtkEff = null;

		switch (nEff)
		{
		case 1 :
			// Faces the target and spawns the swing effect parented to the model, removed after 2
			// seconds. A projectile, if the hero has one, is pushed forward with force 100.
			if(m_navMeshAgent.velocity.magnitude < 0.1f || IsAttack)
			{
				if(!m_bFinish)
				{
					if (m_trgtMon != null)
					{
						transform.LookAt(m_trgtMon.transform.position);
					}

					Debug.Log(m_hero.AttackEffect.name);
					m_trnfAtkEff = PreObj.Instantiate(m_hero.AttackEffect, transform.position, transform.rotation) as Transform;

					Transform trnfOne = m_trnfAtkEff.GetChild(0);
					
					if (trnfOne != null)
					{
						// When the effect's first child has NcAttachPrefab, its prefab speed is
						// set to the hero's AttackSpeed.
						NcAttachPrefab npCom = trnfOne.GetComponent<NcAttachPrefab>();
						
						if (npCom != null)
						{
							npCom.m_fPrefabSpeed = m_hero.AttackSpeed;
						}
					}
					
					m_trnfAtkEff.parent = m_trnfChar;
					Destroy(m_trnfAtkEff.gameObject, 2.0f);
					
					// Projectile
					if (m_trgtMon != null)
					{
						if (m_hero.Projectile != null)
						{
							Transform trnfProj = PreObj.Instantiate(m_hero.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;

							CProjectile comProjectile = trnfProj.GetComponent<CProjectile>();
							comProjectile.Shooter = "P";
							trnfProj.rigidbody.AddForce(transform.forward * 100.0f);
						}
					}
					else
					{
						// A swing with no target cancels the effect and attack state and starts
						// IsFinish to find another monster.
						if(m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}


						if (!m_bDead)
						{
							IsAttack = false;
							m_animator.SetBool("IsAttack", IsAttack);
							
							StartCoroutine("IsFinish");
						}
					}
				}
			}
			break;
		case 2 :
			// display hitting effect
			if (m_hero.SelectedSkillIndex > -1)
			{
				// The skill effect replaces any swing effect and is removed after 3 seconds.
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}

				if (m_hero.SkillEffect != null)
				{
					trnfAtkEff = PreObj.Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfAtkEff.parent = m_trnfChar;
					Destroy(trnfAtkEff.gameObject, 3.0f);
				}
			}
			Debug.Log("AttackEffectHandler :: Skill Effect End : " + Time.time);
			break;
		}
	}
	
	/// <summary>
	/// "dmg" ends the hit reaction. "skill" clears the selection, continues against the skill
	/// target if it is still tagged "Monster" or otherwise stops attacking, and at step 15 moves
	/// the tutorial on.
	/// </summary>
	public override void AnimationEndHandler(string sAni)
	{
		Debug.Log("AnimationEndHandler :: Start : " + Time.time);
		switch (sAni)
		{
		case "dmg" :
			m_bDamage = false;
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
		case "skill" :
			m_hero.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
			m_bSkill = false;
			Debug.Log("AnimationEndHandler :: AnimationEndHandler : " + Time.time + ":" + m_animator.GetBool("IsMove") + ":" + m_animator.GetBool("IsAttack"));
			
			if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				Debug.Log("AnimationEndHandler :: Skill Target Monster is alive. : " + Time.time);
				StartCoroutine("IsFinish");
			}
			else
			{
				m_trgtSkMon = null;
				StopAttack();
			}

			if(m_stgCtrl.Step == 15)
			{
				m_stgCtrl.ProcessTutorial();
			}
			break;
		}
	}
	
	/// <summary>
	/// Picks the follow-up after an attack or skill ends. It waits 0.05 seconds, then either resets
	/// all flags when stopped or, with no skill selected, re-engages a monster.
	/// </summary>
	private IEnumerator IsFinish()
	{
		yield return new WaitForSeconds(0.05f);

		if(m_bStop)
		{
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else if (m_hero.SelectedSkillIndex == -1)
		{
			GameObject gmObjMon = null;
			// The pending skill target is used once and cleared, otherwise the nearest monster is
			// taken. Only a monster closer than 10 units is attacked.
			if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				gmObjMon = m_trgtSkMon;
				m_trgtSkMon = null;
				Debug.Log("IsFinish :: Skill Damaged Monster");
			}
			else
			{
				gmObjMon = GetMinDistMonster();
			}

			if (gmObjMon == null || gmObjMon.tag != "Monster") yield break;
			if (Vector3.Distance(gmObjMon.transform.position, transform.position) < 10.0f)
			{
				Debug.Log("IsFinish :: AttackMonster -> " + gmObjMon + " : " + Time.time);
				AttackMonster("A", gmObjMon, m_hero.AttackRange);
			}
		}
	}
	
	
	/// <summary>
	/// Applies the selected skill when its animation event fires. It resets that skill's cooldown
	/// and calls UseSkill, flashes the one button, and disables the skill's button with a full
	/// cover so CheckSkillButton starts the countdown. It then branches by SkillType into area
	/// damage, buff or heal.
	/// </summary>
	public override void SkillAttackHandler()
	{
		Debug.Log("SkillAttackHandler :: Start : " + Time.time);
		if (m_hero.SelectedSkillIndex == -1)
		{
			Debug.Log("SkillAttackHandler :: no skill Selected");
			return;
		}
		
		if (m_hero.SelectedSkillIndex > -1)
		{
			m_hero.ResetSkillCoolTime(m_hero.SelectedSkillIndex);
			m_hero.UseSkill(m_hero.SelectedSkillIndex);

			// Change one button effect
			DisplayOneButton();

			// The flash is parented to the one button with local scale 620 and removed after 2
			// seconds.
			Transform trnfEff = PreObj.Instantiate(m_trnfOnePrf, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as Transform;
			trnfEff.parent = m_uiOnButton.transform;
			trnfEff.localScale = new Vector3(620, 620, 1);
			trnfEff.localPosition = new Vector3(-1.771f, 20.3f, 0);
			Destroy(trnfEff.gameObject, 2.0f);

			Debug.Log (m_hero.SelectedSkillIndex);
			
			// The selected index must be below m_charSkillList.Count, since it indexes the visible
			// skill buttons.
			UIButton uiSkillBtn = m_charSkillList[m_hero.SelectedSkillIndex].gameObject.GetComponent<UIButton>();
			uiSkillBtn.isEnabled = false;
			UISprite uiSprCover = m_charSkillList[m_hero.SelectedSkillIndex].Find("BackgroundOff").GetComponent<UISprite>();
			uiSprCover.fillAmount = 1.0f;
			
			Camera.main.SendMessage("OnShakeSkillCamera");

			if(m_hero.SkillType == "A" || m_hero.SkillType == "T" || m_hero.SkillType == "S" || m_hero.SkillType == "D")
			{
				Debug.Log("AAAAAAAAAAAAAAAAAAA" + Time.time);
				Vector3 v3 = transform.position;
				Vector3 v3Pos = transform.position;

				// Position 0 uses ground positions and position 1 uses pos_middle. Object "P"
				// fills v3Pos from the player, and any other value fills v3 from the skill target
				// or from the player when there is none.
				switch (m_hero.SkillEffect2Position) // skill effect apply position
				{
				case 0 :
					if (m_hero.SkillEffect2Object == "P")
					{
						v3Pos = transform.position;
						Debug.Log("111111111111111111111111111111");
					}
					else
					{
						if(m_trgtSkMon == null)
						{
							v3 = transform.position;
						}
						else
						{
							v3 = m_trgtSkMon.transform.position;
						}
						Debug.Log("3333333333333333333333333 : " + Time.time);
					}
					break;
				case 1 :
					if (m_hero.SkillEffect2Object == "P")
					{
						v3Pos = m_trnfChar.Find("pos_middle").position;
						Debug.Log("2222222222222222222222222222222");
					}
					else
					{
						if(m_trgtSkMon == null)
						{
							v3 = m_trnfChar.Find("pos_middle").position;
						}
						else
						{
							CTutoMonster monsterc = m_trgtSkMon.GetComponent<CTutoMonster>();
							v3 = monsterc.trnfChar.Find("pos_middle").position;
						}
					}
					break;
				}
				
				
				// The secondary effect is placed at v3Pos for "P" and at v3 for "M", and removed
				// after 3 seconds.
				if (m_hero.SkillEffect2 != null)
				{
					Transform trnfMainSkillA = null;
					if (m_hero.SkillEffect2Object == "P")
					{
						trnfMainSkillA = PreObj.Instantiate(m_hero.SkillEffect2, v3Pos, transform.rotation) as Transform;
					}
					else if (m_hero.SkillEffect2Object == "M")
					{
						trnfMainSkillA = PreObj.Instantiate(m_hero.SkillEffect2, v3, transform.rotation) as Transform;
					}
					Destroy(trnfMainSkillA.gameObject, 3.0f);
				}
				
				if (m_hero.SkillProjectileEffect != null)
				{
					Transform trnfBullet = PreObj.Instantiate(m_hero.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
					trnfBullet.rigidbody.AddForce(transform.forward * 50.0f);
					
					Destroy(trnfBullet.gameObject, 1.0f);
				}
				
				// Copies the target before the waves start, and v3 becomes the starting centre for
				// StartSkillAttack.
				m_trgtSkMon2 = m_trgtSkMon;
				StartCoroutine("StartSkillAttack", v3);
			}
			else if (m_hero.SkillType == "B")
			{
				Transform trnfPassiv = null;
				// passive skill list = D,A,S,C
				Debug.Log ("SkillAttackHandler :: Buff Start");
				// Each buff sets one buff field to IncRatio, attaches SkillEffect2 and shows a
				// text. RemoveBuff clears the field after EffectTime only if an effect was
				// created.
				switch (m_hero.Stat)
				{
				case "D" :
					m_hero.BuffDefence = m_hero.IncRatio;
					
					trnfPassiv = PreObj.Instantiate(m_hero.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
					trnfPassiv.parent = m_trnfChar.Find("pos_middle");
					Destroy(trnfPassiv.gameObject, m_hero.EffectTime);
					TextEffect("[00EA37]Def Up![-]");
					break;
				case "A" :
					m_hero.BuffAttack = m_hero.IncRatio;
					
					trnfPassiv = PreObj.Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
					trnfPassiv.parent = m_trnfChar;
					Destroy(trnfPassiv.gameObject, m_hero.EffectTime);
					TextEffect("[00EA37]Pow Up![-]");
					break;
				case "S" :
					m_hero.BuffAttackSpeed = m_hero.IncRatio;
					
					trnfPassiv = PreObj.Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
					trnfPassiv.parent = m_trnfChar;
					Destroy(trnfPassiv.gameObject, m_hero.EffectTime);
					TextEffect("[00EA37]Atk Spd Up![-]");
					break;
				case "C" :
					m_hero.BuffCritical = m_hero.IncRatio;
					
					trnfPassiv = PreObj.Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
					trnfPassiv.parent = m_trnfChar;
					Destroy(trnfPassiv.gameObject, m_hero.EffectTime);
					TextEffect("[00EA37]Crit Up![-]");
					break;
				}
				
				if (trnfPassiv != null)
				{
					StartCoroutine(RemoveBuff(m_hero.Stat, m_hero.EffectTime));
				}
			}
			else if (m_hero.SkillType == "H")
			{
				// Heals HealthPoint x Character.skillAttack: max 1000 and 0.2 add 200, and the
				// label shows "200". At 30% health or more the danger marker is hidden and the one
				// button leaves change mode.
				if (m_hero.CurrentHealthPoint > 0)
				{
					Transform trnfHeal = PreObj.Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfHeal.parent = m_trnfChar;
				
					float fHealtHeal = m_hero.HealthPoint * m_hero.Character.skillAttack;
					m_hero.AddHealthPoint(m_hero.HealthPoint * m_hero.Character.skillAttack);

					HealEffect((int)fHealtHeal);
				
					Destroy(trnfHeal.gameObject, m_hero.EffectTime);
				
					UISlider m_uiFillUp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					m_uiFillUp.value = m_hero.CurrentHealthRatio;
					if (m_hero.CurrentHealthRatio >= 0.3f)
					{
						if (m_trnfDanger != null)
						{
							m_trnfDanger.gameObject.SetActive(false);
						}
						DisplayChangeOneButton(false);
					}

					TextEffect("[00EA37]HP Recovery![-]");
				}
			}
		}
		
		Debug.Log("SkillAttackHandler :: End : " + Time.time);
	}
	#endregion
}
