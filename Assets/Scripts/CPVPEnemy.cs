/*
 * Drives the computer-controlled opponent in a PvP match. It builds the hero model from a CHeroVO,
 * and each frame Update chases the nearest object tagged Player, switches between run, attack and
 * skill animator states, and refreshes the skill cooldown UI. Coroutines do the timed work: GoNext
 * picks a new target, PlayAutoSkill tries skills every 0.5–1.5 s, and others tick damage over
 * time, crowd control, buffs and debuffs. Incoming hits arrive through Damaged and SkillDamaged,
 * which scale damage by enchant and defence, show floating numbers, and pass into DamageProcess
 * for death or knock-back. The flags m_bDead, m_bFinish and m_bStop gate the movement, attack and
 * auto-skill paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CPVPEnemy : CCharacter {
	
	/// <summary>
	/// Tag of opposing units. Target searches, range checks and damage handlers accept only objects
	/// with this tag, while Init tags this unit Monster.
	/// </summary>
	private const string STR_TARGET = "Player";
	
	// Prefab
	private Transform 	m_trnfRoot;
	private UISlider 	m_slider;
	private Transform 	m_trnfOwner;
	private Transform 	m_trnfChar;
	/// <summary>
	/// Stays true until PlayAutoSkill's first pass, which tries one random skill instead of
	/// scanning every skill in order. Reset sets it back to true.
	/// </summary>
	private bool		m_bStart = true;
	private AssetBundle m_bundleEffs;
	private AssetBundle m_bundleSnds;
	
	// Animation
	private bool		m_bMove;
	private bool		m_bAttack;
	private bool		m_bDead;
	private bool		m_bDamage;
	private bool		m_bFinish;
	
	private CHeroVO 	m_heroVO;
	private Animator 	m_animator;
	private NavMeshAgent m_navMeshAgent;
	private Transform	m_trnfHpBarPrf;
	private Transform	m_trnfHpBar;
	
	/// <summary>
	/// Regular-attack target, set through TargetMonster. m_trgtSkMon holds the target of a pending
	/// skill and takes priority in Update's chase and cast logic.
	/// </summary>
	private GameObject		m_trgtMon;
	private GameObject		m_trgtSkMon;
	private Vector3			m_v3TargetPoint;
	
	/// <summary>
	/// Animator state hashes for Attack01 and Run. Update compares against them to choose which
	/// buff scales animator speed.
	/// </summary>
	private int	m_nAtkState;
	private int	m_nMvState;
	
	private Transform		m_trnfAtkEff;
	private Transform		m_trnfHealPrf;
	private Transform		m_trnfDmgPrf;
	private Transform		m_trnfCrtTxtPrf;
	private Transform		m_trnfRunEffPrf;
	private Transform		m_trnfRunEff;
	private Transform		m_trnfTxtPrf;
	private Transform		m_trnfTxt;
	/// <summary>
	/// Set once the skill animation has been requested through SkillIdx. Cleared when the skill
	/// ends, when UseAutoSkill starts a new selection, or when the skill target is handed back as
	/// the normal target.
	/// </summary>
	private bool			m_bSkill;
	/// <summary>
	/// Shader in use before the red hit flash. RestoreShader puts it back 0.2 s later.
	/// </summary>
	private Shader			m_shaderOld;
	
	/// <summary>
	/// Debuff durations in seconds. The debuff coroutines read them when their wait starts.
	/// </summary>
	private int				m_nDebufAtkTm;
	private int				m_nDebufDefTm;
	private int				m_nDebufAtkSpdTm;
	private Transform		m_trnfDebufAtk;
	private Transform		m_trnfDebufDef;
	private Transform		m_trnfDebufAtkSpd;
	
	private Transform 		m_trnfPosn;
	private Transform 		m_trnfBld;
	private Transform 		m_trnfFire;
	private Transform 		m_trnfStun;
	private Transform 		m_trnfIce;
	private Transform 		m_trnfPanic;
	private Transform 		m_trnfElcStk;
		
	/// <summary>
	/// Damage-over-time state. Cnt is the number of remaining 0.5 s ticks and Dmg is the health
	/// removed per tick; a Cnt of 0 means the effect is not running.
	/// </summary>
	private int 			m_nPosnCnt = 0;
	private int 			m_nPosnDmg = 0;
	
	private int 			m_nBldCnt  = 0;
	private int 			m_nBldDmg  = 0;
	
	private int 			m_nFireCnt = 0;
	private int 			m_nFireDmg = 0;
	
	/// <summary>
	/// Crowd-control counters. SkillDamaged adds one per application, and that application's
	/// coroutine removes one when it ends, so the visual stays until the last overlapping
	/// application expires.
	/// </summary>
	private int 			m_nStunCnt = 0;
	private int 			m_nIceCnt  = 0;
	private int 			m_nPanicCnt= 0;
	private int				m_nEShkCnt = 0;
	
	/// <summary>
	/// True while a stun, freeze, fear or shock holds the unit. While it is set, Update,
	/// PlayAutoSkill and GoNext hold back from moving, attacking or casting.
	/// </summary>
	private bool			m_bStop = false;
	private bool			m_bHalf = false;
	
	public CHeroVO Hero
	{
		get { return m_heroVO; }
		// Stops the targeting and auto-skill coroutines before swapping heroes, so they do not run
		// while the model is rebuilt. It then fixes SkillMoveSpeed at 0.3 and rebuilds everything
		// through Init.
		set
		{
			StopCoroutine ("GoNext");
			StopCoroutine ("PlayAutoSkill");
				
			m_heroVO = value;
			m_heroVO.SkillMoveSpeed = 0.3f;
			Init ();
		}
	}
	
	public GameObject TargetMonster
	{
		get { return m_trgtMon; }
		set
		{
			m_trgtMon = value;
		}
	}
	
	/// <summary>
	/// Extra reach added to this unit's range calculations. It feeds the preferred distance from
	/// the target used in Update, DamageProcess and AttackHandler.
	/// </summary>
	public float ReviseRange {
		get { return 2.0f; }
	}
	
	public Transform	TransformChar
	{
		get { return m_trnfChar; }
	}
	
	//=============================================================================
	// 초기화 A
	//=============================================================================	
	void Init()
	{
		// Resets the damage-over-time counters and rebuilds the character model from the hero's
		// prefab as a child of this object. It then wires up the Animator, NavMeshAgent and
		// collider and shows a reusable HP bar. It relies on Awake having already loaded the HP
		// bar prefab.
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;

		m_nBldCnt  = 0;
		m_nBldDmg  = 0;

		m_nFireCnt = 0;
		m_nFireDmg = 0;
		
		// The Monster tag marks this unit as alive. DamageProcess clears it on death, and
		// AnimationEffectHandler ignores events while it is missing.
		gameObject.tag = "Monster";	
		
		m_trnfOwner = GameObject.Find ("PVPEnemy").transform;
		
		// The previous hero model is destroyed before the new one is created, so swapping heroes
		// leaves just one model under this object.
		if ( m_trnfChar != null )
			Destroy ( m_trnfChar.gameObject );
			
		m_trnfChar = Instantiate ( m_heroVO.CharacterPrefab, transform.position, transform.rotation ) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localEulerAngles = new Vector3 ( 0.0f, 0.0f, 0.0f );
		
		// create animation event table
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		
		transform.rotation = m_trnfOwner.rotation;
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer ("Summon");
		
		m_animator = m_trnfChar.GetComponent<Animator>();
		// Full-path hashes let Update compare against AnimatorStateInfo.nameHash each frame
		// without string lookups.
		m_nAtkState = Animator.StringToHash ("Base Layer.Attack01");	
		m_nMvState = Animator.StringToHash ("Base Layer.Run");	
					
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		
		// 부드러운 움직임
		m_navMeshAgent.radius = 0.5f;
		m_navMeshAgent.speed = m_heroVO.MoveSpeed;
		
		BoxCollider bc = m_trnfChar.GetComponent<BoxCollider>();
		// Makes the collider 3 units tall with its centre at 1.5, so it spans from the model's
		// feet to 3 units up whatever the prefab's own size.
		bc.size = new Vector3 ( bc.size.x, 3.0f, bc.size.z );
		bc.center = new Vector3 ( bc.center.x, 1.5f, bc.center.z );
		
		transform.localPosition  = new Vector3 ( 0.0f, 2.8f, 7.254421f );		
		transform.localEulerAngles = new Vector3 ( 0.0f, -180.0f, 0.0f );
		
		// The HP bar is created once and reused on later Init calls. It starts 0.5 units above the
		// model's pos_top marker, and LateUpdate keeps that height while following x and z.
		if ( m_trnfHpBar == null)
		{
			m_trnfHpBar = Instantiate ( m_trnfHpBarPrf, 
				new Vector3 ( transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), 
				UnityEngine.Quaternion.identity) as Transform;
		}

		UISlider slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
		slider.value = m_heroVO.CurrentHealthRatio;
		slider.alpha = 1.0f;
		m_trnfHpBar.gameObject.SetActive ( true );
	}
	
	//=============================================================================
	// 초기화 B
	//=============================================================================	
	void Awake()
	{
		// Loads each prefab this unit spawns from the effects bundle up front, and keeps the sound
		// bundle for the win and lose clips in PlaySoundHandler. Init and the effect methods
		// expect these to be set already.
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle ( "Effects001.unity3d" );
		
		m_trnfHpBarPrf = m_bundleEffs.Load ( "HpBarRed", typeof(Transform) ) as Transform;
		m_trnfCrtTxtPrf = m_bundleEffs.Load ( "TxtCritical", typeof(Transform) ) as Transform;
		
		m_trnfRunEffPrf = m_bundleEffs.Load ( "rpmfx_run", typeof(Transform) ) as Transform;
		
		m_trnfTxtPrf = m_bundleEffs.Load ( "DmgText", typeof(Transform) ) as Transform;
		
		m_trnfHealPrf = m_bundleEffs.Load ( "DmgHeal", typeof(Transform) ) as Transform;
		m_trnfDmgPrf = m_bundleEffs.Load ( "DmgMonster", typeof(Transform) ) as Transform;
		
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle ( "Sounds001.unity3d" );
	}
	
	//=============================================================================
	// 초기화 C
	//=============================================================================
	void Start()
	{
		// Turns off this unit's AudioSource when the game's SOUND setting is N. m_trnfRoot is
		// looked up here, so StartPlayGame has to run after Start.
		if ( CGameProxy.Instance.SOUND == "N" ) {
			audio.enabled = false;
		}
		m_trnfRoot = GameObject.Find ( "UI Root" ).transform;
	}
	
	//=============================================================================
	// 게임 시작
	//=============================================================================
	public void		StartPlayGame()
	{
		// Starts the first target search and the auto-skill loop. The in-game progress bar found
		// here is updated alongside the HP bar whenever health changes.
		StartCoroutine ( "GoNext" );
		StartCoroutine ( "PlayAutoSkill" );
		m_slider = m_trnfRoot.Find ( "PanelInGame/Progress Bar 2" ).GetComponent<UISlider>();
	}
	
	//=============================================================================
	// 업데이트
	//=============================================================================
	void Update() 
	{
		// Runs each frame once a hero is assigned. While the unit is alive, unfinished and not
		// stopped, it splits on whether the agent is moving. Moving means keep chasing and cancel
		// attacks; standing means choose between casting, attacking, closing in, or asking GoNext
		// for a new target. Cooldowns, the skill UI and animator speed are updated in every case.
		Vector3 v3Pos = this.transform.position;
		if ( m_heroVO != null )
		{
			if ( m_bDead == false && m_bFinish == false && m_bStop == false  )
			{
				float fAR = m_heroVO.AttackRange;
				
				// A speed of 0.1 units per second separates the moving branch from the standing
				// branch.
				if ( m_navMeshAgent.velocity.magnitude > 0.1f ) 
				{
					// First frame of movement: cancels any attack and its effect, then spawns the
					// run effect one unit ahead or moves the existing one there.
					if ( m_bMove == false ) {
						m_bAttack = false;
						if ( m_trnfAtkEff != null ) 
							Destroy ( m_trnfAtkEff.gameObject );
						m_bDamage = false;
						
						m_bMove = true;
						
						if ( m_trnfRunEff == null ) {
							m_trnfRunEff = Instantiate ( m_trnfRunEffPrf, v3Pos + transform.forward, Quaternion.identity ) as Transform;
						}
						else {
							m_trnfRunEff.position = v3Pos + transform.forward;
						}
					}	
					
					m_bMove = true;

					// A pending skill target wins over the normal one. The agent heads for it
					// until within SkillRange plus the target's ReviseRange, and is stopped once
					// inside.
					if ( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET ) {
						if ( m_heroVO.SelectedSkillIndex > -1 ) {
							CPVPPlayer mon = m_trgtSkMon.GetComponent<CPVPPlayer>();
							if ( Vector3.Distance ( m_trgtSkMon.transform.position, v3Pos ) > m_heroVO.SkillRange + mon.ReviseRange ) {
								m_navMeshAgent.SetDestination ( m_trgtSkMon.transform.position );
								m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + mon.ReviseRange;
								
								m_bAttack = false;
								if ( m_trnfAtkEff != null ) 
									Destroy ( m_trnfAtkEff.gameObject );
								
								m_animator.SetBool ( "IsAttack", m_bAttack );
							}
							else {
								m_navMeshAgent.Stop ( true );
							}
						}
					}
					else if ( m_trgtMon != null && m_trgtMon.tag == STR_TARGET ) {
						CPVPPlayer mon = m_trgtMon.GetComponent<CPVPPlayer>();
						
						// Preferred distance depends on the opponent's range. Example: opponent
						// range 4 plus ReviseRange 2 gives 6. If this hero's own range is 4 or
						// less, fAR is 6/3 = 2; otherwise fAR is 6.
						if ( m_heroVO.AttackRange <= mon.Hero.AttackRange ) {
							fAR = ( mon.Hero.AttackRange + ReviseRange ) * 1.0f/3.0f;
						}
						else {
							fAR = mon.Hero.AttackRange + ReviseRange;
						}
						
						if ( Vector3.Distance ( m_trgtMon.transform.position, v3Pos ) > fAR + mon.ReviseRange ) {
							// While a skill animation is playing, the agent halts instead of
							// re-pathing toward the target.
							if (m_bSkill == false ) {
								m_navMeshAgent.SetDestination ( m_trgtMon.transform.position );
								m_navMeshAgent.stoppingDistance = fAR + mon.ReviseRange;
							}
							else {
								m_navMeshAgent.Stop ( true );
							}
							m_bAttack = false;
							if ( m_trnfAtkEff != null ) 
								Destroy ( m_trnfAtkEff.gameObject );
							m_animator.SetBool ( "IsAttack", m_bAttack );
						}
						else {
							m_navMeshAgent.Stop ( true );
						}
					}
					
					
					
					m_bDamage = false;
					
					m_animator.SetBool ( "IsMove", m_bMove );
					m_animator.SetBool ( "IsDamage", m_bDamage );	
					
				}
				else 
				{
					// Movement has just ended, so the run effect is removed.
					if ( m_bMove == true ) {
						if ( m_trnfRunEff != null ) 
							Destroy ( m_trnfRunEff.gameObject );
					}
					
					if ( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET ) {
						if ( m_heroVO.SelectedSkillIndex > -1 ) {

							CPVPPlayer mon = m_trgtSkMon.GetComponent<CPVPPlayer>();	
							
							// Allows one unit of slack over the stopping distance, so an agent
							// that stops at the edge of SkillRange still counts as in range and
							// starts the cast.
							if ( Vector3.Distance ( m_trgtSkMon.transform.position, v3Pos ) <= m_heroVO.SkillRange + mon.ReviseRange + 1.0f ) {
								if ( m_heroVO.SelectedSkillIndex > -1 ) {
									transform.LookAt ( m_trgtSkMon.transform.position );
									m_animator.SetInteger ( "SkillIdx", m_heroVO.SelectedSkillIndex );
									m_bSkill = true;
								}
								
								m_navMeshAgent.Stop ( true );
							}
						}
						else {
							// The skill was cleared (index -1) while a skill target remained, so
							// that target becomes the normal attack target.
							m_trgtMon = m_trgtSkMon;
							m_trgtSkMon = null;
							m_bSkill = false;
						}
					}
					else if ( m_trgtMon != null && m_trgtMon.tag == STR_TARGET ) {
						CPVPPlayer mon = m_trgtMon.GetComponent<CPVPPlayer>();
		
						if ( m_heroVO.AttackRange <= mon.Hero.AttackRange ) {
							fAR = ( mon.Hero.AttackRange + ReviseRange ) * 1.0f/3.0f;
						}
						else {
							fAR = mon.Hero.AttackRange + ReviseRange;
						}
						
						// Same one-unit slack as the skill check. The attack animation is started
						// only on the first in-range frame; after that the agent is just kept
						// stopped.
						if ( Vector3.Distance ( m_trgtMon.transform.position, v3Pos ) <= fAR + mon.ReviseRange + 1.0f ) {
							if ( m_bAttack == false ) {
								transform.LookAt ( m_trgtMon.transform.position );
								m_bMove = false;
								m_bAttack = true;
								
								m_animator.SetBool ( "IsAttack", m_bAttack );
								m_animator.SetBool ( "IsMove", m_bMove );		
							}
							m_navMeshAgent.Stop ( true );
						}
						else {
							m_bAttack = false;
							if ( m_trnfAtkEff != null ) 
								Destroy ( m_trnfAtkEff.gameObject );
							m_animator.SetBool ( "IsAttack", m_bAttack );
							m_navMeshAgent.SetDestination ( m_trgtMon.transform.position );
							m_navMeshAgent.stoppingDistance = fAR + mon.ReviseRange;
						}
					}
					else if ( m_heroVO.SelectedSkillIndex > -1 ) {
						// A skill is selected with no target, as UseAutoSkill leaves buffs and
						// heals, so it is cast in place.
						if ( m_bSkill == false ) {
							m_bMove = false;
							m_animator.SetBool ( "IsMove", m_bMove );
							m_animator.SetInteger ( "SkillIdx", m_heroVO.SelectedSkillIndex );
							m_bSkill = true;
									
							m_navMeshAgent.Stop ( true );
						}
					}
					else {
						// Idle with nothing to do: the attack state is dropped, and if the unit
						// was just moving, GoNext is asked for a new target.
						if ( m_trgtMon == null || m_trgtMon.tag != STR_TARGET ) {
							m_bAttack = false;
							if ( m_trnfAtkEff != null ) 
								Destroy ( m_trnfAtkEff.gameObject );
							m_animator.SetBool ( "IsAttack", m_bAttack );
						}
						
						if ( m_bMove == true ) {
							StartCoroutine ( "GoNext" );
						}
						
						m_bMove = false;
						
						m_animator.SetBool ( "IsMove", m_bMove );
					}
				}
			}
			else
			{
				// Dead, finished or crowd-controlled units are held in place every frame.
				m_navMeshAgent.Stop(true);
			}
			
			// Cooldowns keep advancing even while the unit is stopped or dead.
			m_heroVO.AddSkillCoolTime ( Time.deltaTime );
			
			CPVPUIController pvpUiCtrl = m_trnfRoot.GetComponent<CPVPUIController>();
			// Gives each skill button a remaining-cooldown fraction: 0 when ready, otherwise 1 −
			// elapsed/cooldown. Example: 3 s elapsed of a 12 s cooldown gives 1 − 0.25 = 0.75.
			for ( int nIdx = 0; nIdx < m_heroVO.SkillList.Count; nIdx++ ) {
				if ( m_heroVO.GetSkillCoolTimeByIndex ( nIdx ) >= m_heroVO.GetSkillCoolDownTimeByIndex ( nIdx ) ) {
					pvpUiCtrl.SetPlayerSkillState ( nIdx, 0.0f, false );	
				}
				else {
					pvpUiCtrl.SetPlayerSkillState ( nIdx, 1.0f - m_heroVO.GetSkillCoolTimeByIndex ( nIdx ) / m_heroVO.GetSkillCoolDownTimeByIndex ( nIdx ), false );	
				}
			}	
			
			// Attack01 speeds up by the total attack-speed buff and Run by the move-speed buff; a
			// 0.2 buff plays the animation at 1.2×. Any other state runs at normal speed.
			AnimatorStateInfo asi = m_animator.GetCurrentAnimatorStateInfo ( 0 );
			if ( asi.nameHash == m_nAtkState ) {
				m_animator.speed = 1.0f + m_heroVO.TotalBuffAttackSpeed;
			}
			else if ( asi.nameHash == m_nMvState ) {
				
				m_navMeshAgent.speed = m_heroVO.MoveSpeed;
				m_animator.speed = 1.0f + m_heroVO.TotalBuffMoveSpeed;
			}
			else {
				m_animator.speed = 1.0f;
			}
		}	
	}
	
	
	//=============================================================================
	// 시스템 업데이트 : 이 함수가 실행된 이후 렌더링됨
	//=============================================================================		
	public void		LateUpdate()
	{
		// Runs after Update, so the HP bar, run effect and status text follow this unit's final x
		// and z for the frame while keeping their own height. They face yaw 0 when Main Camera is
		// enabled and −90 otherwise.
		Vector3 v3Pos = this.transform.position;
		
		if ( m_trnfHpBar != null ) {
			m_trnfHpBar.transform.position = new Vector3 ( v3Pos.x, m_trnfHpBar.position.y, v3Pos.z );
			
			if ( GameObject.Find ( "Main Camera" ).GetComponent<Camera>().enabled == true )
				m_trnfHpBar.transform.localEulerAngles = new Vector3 ( 0.0f, 0.0f, 0.0f );
			else
				m_trnfHpBar.transform.localEulerAngles = new Vector3 ( 0.0f, -90.0f, 0.0f );
		}
		
		if ( m_trnfRunEff != null ) 
			m_trnfRunEff.transform.position = new Vector3 ( v3Pos.x, m_trnfRunEff.position.y, v3Pos.z );
		
		
		if ( m_trnfTxt != null ) {
			m_trnfTxt.position = new Vector3 ( v3Pos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3Pos.z );
			
			if ( GameObject.Find ( "Main Camera" ).GetComponent<Camera>().enabled == true )
				m_trnfTxt.transform.localEulerAngles = new Vector3 ( 0.0f, 0.0f, 0.0f );
			else
				m_trnfTxt.transform.localEulerAngles = new Vector3 ( 0.0f, -90.0f, 0.0f );
		}
	}
	
	
	
	//=============================================================================
	// 몬스터 향하여 공격
	//=============================================================================	
	private void AttackMonster ( string sTyp, GameObject gmObj, float fRng )
	{
		// Type A stores the target as the normal target; any other type stores it as the skill
		// target. If the target is within fRng plus its ReviseRange, the unit halts and faces it;
		// otherwise it paths there with fRng as the stopping distance.
		if ( sTyp == "A" ) {
			TargetMonster = gmObj;
		}
		else {
			m_trgtSkMon = gmObj;
		}
		
		CPVPPlayer mon = gmObj.GetComponent<CPVPPlayer>();
		
		
		if ( gmObj == null ) {
			Debug.Log ( "gmObjgmObjgmObjgmObjgmObjgmObjgmObj is null");
		}
		
		if ( mon == null ) {
			Debug.Log ( "monmonmonmonmonmonmonmonmonmonmonmon is null");
		}
		
		if ( Vector3.Distance ( gmObj.transform.position, transform.position ) <= fRng + mon.ReviseRange ) {
			m_navMeshAgent.Stop(true);
			transform.LookAt ( gmObj.transform.position );
			m_bMove = false;
			m_animator.SetBool ( "IsMove", m_bMove );
		}
		else {
			m_navMeshAgent.SetDestination ( gmObj.transform.position );
			m_navMeshAgent.stoppingDistance = fRng;
		}
	}
	
	//=============================================================================
	// 자동 스킬 발동
	//=============================================================================	
	IEnumerator PlayAutoSkill ()
	{
		// Every 0.5–1.5 s, while the unit can act, tries to queue a skill. The first pass after
		// start or Reset tries one random index. Later passes try the indices in order, and
		// UseAutoSkill returns early once one stays selected, so the lowest usable index wins.
		// Finish and death stop this loop.
		while ( true ) {
			float fRnd = Random.Range ( 0.5f, 1.5f );
			yield return new WaitForSeconds ( fRnd );
			
			if ( m_bDead == false && m_bFinish == false && m_bStop == false ) {
				
				if ( m_bStart == true ) {
					// Integer Random.Range excludes its upper bound, so nRnd is a valid index from
					// 0 to Count − 1.
					int nRnd = Random.Range ( 0, m_heroVO.SkillList.Count );
					m_bStart = false;
					UseAutoSkill ( nRnd );
				}
				else {
					for (int nIdx = 0; nIdx < m_heroVO.SkillList.Count; nIdx++) {
						UseAutoSkill ( nIdx );
					}
				}
			}
		}	
		
	}
	
	private void UseAutoSkill ( int nIdx )
	{
		// Does nothing while a skill is already queued, so a queued skill is not replaced before
		// AnimationEndHandler clears it.
		if ( m_heroVO.SelectedSkillIndex != -1 )
			return;
		
		// Clears the animator's skill index and m_bSkill, so the new selection starts from a clean
		// cast state.
		m_animator.SetInteger ( "SkillIdx", -1 );
		m_bSkill = false;
			
		// 체력 회복이면서 회복 후 HP가 최대치를 넘으면 넘긴다.
		if ( m_heroVO.SkillList[nIdx].skillType == "H") {
			// Heal skills are skipped when they would overshoot maximum health. Example: max 1000
			// and ratio 0.2 give 200. At 850 HP, 1050 > 1000 so nothing is queued; at 800 HP it
			// is.
			float fPoint = m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
			if ( m_heroVO.CurrentHealthPoint + fPoint > m_heroVO.HealthPoint ) {
				return;
			}
		}
		
		// The index is selected before the cooldown and type checks run. Paths that reject the
		// skill put it back to -1: cooldown not done, an unmatched buff stat, or no opponent.
		m_heroVO.SelectedSkillIndex = nIdx;
		if ( m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime ) {
			// Buff skills with stat D, A, S or C drop both targets and stop, so Update casts them
			// in place. Any other stat cancels the selection.
			if ( m_heroVO.SkillType == "B" ) {
				bool bCheck = false;
				switch ( m_heroVO.Stat ) {
					case "D":
					case "A":
					case "S":
					case "C":
					bCheck = true;
				  	break;
				}
				
				if ( bCheck == true ) {
					TargetMonster = null;
					m_trgtSkMon = null;
					
					m_navMeshAgent.Stop ( true );
				}
				else {
					m_heroVO.SelectedSkillIndex = -1;
				}
			}
			else if ( m_heroVO.SkillType == "H" ) {
				TargetMonster = null;
				m_trgtSkMon = null;
			
				m_navMeshAgent.Stop ( true );
			}
			else if ( m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" ) {
				
				GameObject gmObj = null;
				// Targeted skills reuse the current attack target while it is still tagged Player,
				// otherwise the nearest opponent. With no opponent at all, the selection is
				// cancelled and GoNext runs, which calls Finish.
				if ( m_trgtMon == null || m_trgtMon.tag != STR_TARGET ) {
					gmObj = GetMinDistMonster();
				}
				else {
					gmObj = m_trgtMon;
				}
				
				if ( gmObj != null ) {
					m_bAttack = false;
					if ( m_trnfAtkEff != null ) 
						Destroy ( m_trnfAtkEff.gameObject );
					
					Debug.Log ( "Attack stop 6" );
					AttackMonster ( "S", gmObj, m_heroVO.SkillRange );
				}
				else {
					m_heroVO.SelectedSkillIndex = -1;
					StartCoroutine ( "GoNext" );
				}
			}
		}
		else {
			m_heroVO.SelectedSkillIndex = -1;
		}
	}
	
	
	//=============================================================================
	// 제일 가까운 몬스터 가져오기
	//=============================================================================	
	private GameObject GetMinDistMonster ()
	{
		// Scans every Player-tagged object and returns null when there are none. The <= comparison
		// makes the later object win a distance tie, and the starting value of 10,000,000 admits
		// any closer object.
		GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag ( STR_TARGET );
		
		GameObject monMon = null;
		
		float fDist = 10000000.0f;
		foreach ( GameObject mon in gmObjsMons ) {
			if ( mon.tag == STR_TARGET ) {
				float fMonDist = Vector3.Distance ( transform.position, mon.transform.position );
				
				if ( fMonDist <= fDist ) {
					monMon = mon;
					fDist = fMonDist;
				}
			}
		}
		
		return monMon;
	}
	
	//=============================================================================
	// 텍스트 효과
	//=============================================================================
	private void TextEffect ( string sTxt )
	{
		// Keeps at most one status text: the previous one is destroyed first. The label is written
		// on the prefab before cloning, so the clone carries the text. The clone sits 1 unit above
		// pos_top, LateUpdate keeps it over the unit, and it is destroyed after 3 s.
		if ( m_trnfTxt != null ) {
			Destroy ( m_trnfTxt.gameObject );
		}
		
		UILabel lbl = m_trnfTxtPrf.Find ( "Label" ).GetComponent<UILabel>();
		lbl.text = sTxt;
		lbl.effectStyle = UILabel.Effect.Outline;
		lbl.effectColor = new Color ( 255.0f, 255.0f, 255.0f );
		lbl.effectDistance = new Vector2 ( 2.0f, 2.0f );
		
		m_trnfTxt = Instantiate ( m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity ) as Transform;
		m_trnfTxt.position = new Vector3 ( m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z );
		Destroy ( m_trnfTxt.gameObject, 3.0f );
			
	}
	
	//=============================================================================
	// 회복 효과
	//=============================================================================
	private void HealEffect ( float fHeal )
	{
		// Same pattern as DamageEffect for a heal: the text is set on the prefab, and the clone
		// faces the active camera, tweens from 0.5 to 4.5 units above pos_top, and is destroyed
		// after 1.6 s.
		m_trnfHealPrf.Find ( "Label" ).GetComponent<UILabel>().text = fHeal.ToString();
		
		Transform trnf = Instantiate ( m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity ) as Transform;
		if ( GameObject.Find ( "Main Camera" ).GetComponent<Camera>().enabled == true )
			trnf.localEulerAngles = new Vector3 ( 0.0f, 0.0f, 0.0f );
		else
			trnf.localEulerAngles = new Vector3 ( 0.0f, -90.0f, 0.0f );
			
		trnf.position = new Vector3 ( m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z );
		TweenPosition tweenPos = trnf.GetComponent<TweenPosition>();
		tweenPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		tweenPos.to   = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
		Destroy ( trnf.gameObject, 1.6f );	
	}
	
	//=============================================================================
	// 데미지를 나타내는 효과
	//=============================================================================
	private void DamageEffect ( float fDmg )
	{
		// Spawns a floating damage number. Callers pass integer amounts, so ToString prints them
		// without decimals.
		m_trnfDmgPrf.Find ( "Label" ).GetComponent<UILabel>().text = fDmg.ToString();
		
		Transform trnf = Instantiate ( m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity ) as Transform;
		if ( GameObject.Find ( "Main Camera" ).GetComponent<Camera>().enabled == true )
			trnf.localEulerAngles = new Vector3 ( 0.0f, 0.0f, 0.0f );
		else
			trnf.localEulerAngles = new Vector3 ( 0.0f, -90.0f, 0.0f );
			
		trnf.position = new Vector3 ( m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z );
		TweenPosition tweenPos = trnf.GetComponent<TweenPosition>();
		tweenPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		tweenPos.to   = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
		Destroy ( trnf.gameObject, 1.6f );	
	}
	
	//=============================================================================
	// 공격 중지
	//=============================================================================
	public void		StopAttack()
	{
		// Drops both targets, the attack animation and its effect. It then restarts GoNext to find
		// a new target unless the unit is finished, dead, or has a skill queued.
		Debug.Log ( "Enemy StopAttack" );
		TargetMonster = null;
		m_trgtSkMon = null;
		
		m_bAttack = false;
		m_animator.SetBool ( "IsAttack", m_bAttack );
		Debug.Log ( "Stop Attack 7" );
		if ( m_trnfAtkEff != null ) 
			Destroy ( m_trnfAtkEff.gameObject );
		
		if ( m_bFinish == false && m_bDead == false && m_heroVO.SelectedSkillIndex == -1 ) {
			StartCoroutine ( "GoNext" );
		}
	}

	//=============================================================================
	// 피격
	//=============================================================================	
	public void 		Damaged ( GameObject gmObjMon )
	{
		// Handles a normal hit from a Player-tagged attacker. A critical doubles the attacker's
		// AttackPoint and adds effects, camera shake and a knock-back; otherwise an impact effect
		// plays, with a 10% chance of a short knock-back. The damage is then scaled by defence,
		// given any attribute bonus and taken from health, and DamageProcess decides between death
		// and repositioning.
		if ( gmObjMon.tag == STR_TARGET ) {
			
			CPVPPlayer mon = gmObjMon.GetComponent<CPVPPlayer>();
			
			float fDmg = mon.Hero.AttackPoint;
			
			// Critical roll: a float from 1 to 100 compared with CriticalRatio × 100. A ratio of
			// 0.25 crits on rolls up to 25, about a quarter of the time.
			if ( Random.Range(1.0f, 100.0f) <= mon.Hero.CriticalRatio * 100.0f ) {
				fDmg *= 2;
				
				Transform trnfEff = Instantiate ( m_heroVO.CriticalEffect, transform.position, transform.rotation ) as Transform;
				Destroy ( trnfEff.gameObject, 1.0f );
				
				PlaySoundHandler ( 60 );
				
				Camera.main.SendMessage ( "OnShakeCamera" );
				
				Transform trnfTxt = Instantiate ( m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity ) as Transform;
				if ( GameObject.Find ( "Main Camera" ).GetComponent<Camera>().enabled == true )
					trnfTxt.localEulerAngles = new Vector3 ( 0.0f, 0.0f, 0.0f );
				else
					trnfTxt.localEulerAngles = new Vector3 ( 0.0f, -90.0f, 0.0f );
				TweenPosition tweenPos = trnfTxt.GetComponent<TweenPosition>();
				tweenPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
				tweenPos.to   = m_trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
				Destroy ( trnfTxt.gameObject, 1.0f );	
				
				// Knock-back first tries a point 8 units behind, then 5. The tween runs only when
				// the agent finds a complete path to that point; if neither path completes, the
				// unit does not move.
				NavMeshPath mp = new NavMeshPath();
				Vector3 v3Bk = transform.TransformPoint ( Vector3.back * 8.0f );
				m_navMeshAgent.CalculatePath ( v3Bk, mp );
				
				TweenPosition tp = transform.GetComponent<TweenPosition>();
				tp.from = transform.position;
				
				if ( mp.status == NavMeshPathStatus.PathComplete ) {
					tp.to   = v3Bk;
					tp.duration = 0.3f;
					tp.ResetToBeginning();
					tp.enabled = true;
				}
				else {
					mp = new NavMeshPath();
					v3Bk = transform.TransformPoint ( Vector3.back * 5.0f );
					m_navMeshAgent.CalculatePath ( v3Bk, mp );
					if ( mp.status == NavMeshPathStatus.PathComplete ) {
						tp.to   = v3Bk;
						tp.duration = 0.3f;
						tp.ResetToBeginning();
						tp.enabled = true;
					}
				}
			}
			else {
				if ( mon.Hero.AttackedEffect != null ) {
					Transform trnfDamage = m_trnfChar.Find ( "pos_damage" );
					Transform trnfEff = Instantiate ( mon.Hero.AttackedEffect, trnfDamage.position, trnfDamage.rotation ) as Transform;
					Destroy ( trnfEff.gameObject, 1.0f );
				}
				
				// Integer Random.Range(0, 10) yields 0–9, so the 2-unit knock-back happens on 1
				// roll in 10.
				if ( Random.Range ( 0, 10 ) < 1 ) {
					NavMeshPath mp = new NavMeshPath();
					Vector3 v3Bk = transform.TransformPoint ( Vector3.back * 2.0f );
					m_navMeshAgent.CalculatePath ( v3Bk, mp );
					
					TweenPosition tp = transform.GetComponent<TweenPosition>();
					tp.from = transform.position;
					
					if ( mp.status == NavMeshPathStatus.PathComplete ) {
						tp.to   = v3Bk;
						tp.duration = 0.3f;
						tp.ResetToBeginning();
						tp.enabled = true;
					}
				}
			}
			
			// Defence scaling: damage × X / (X + DefencePoint), rounded up, with X = 8 ×
			// MaxEnchant × EnchantLevel. More defence shrinks the factor; more enchant pushes it
			// toward 1.
			int nDef = (int)Mathf.Ceil ( fDmg * ( 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel /  ( 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint ) ) );
			// Attribute advantage: when (attacker attribute + 2) mod 5 equals this hero's
			// attribute, damage rises 10% and is truncated. Example: attacker attribute 4 gives 6
			// mod 5 = 1, so a defender with attribute 1 hit for 45 takes (int)49.5 = 49.
			if ( ( ( mon.Hero.AttributeType + 2 ) % 5 ) == m_heroVO.AttributeType ) {
				nDef = (int)(nDef * 1.1f);
			}
			if ( mon.Hero.AttackedSoundEffect != null ) {
				audio.PlayOneShot ( mon.Hero.AttackedSoundEffect );
			}
			m_heroVO.AddHealthPoint ( -nDef );
		
			DamageEffect ( nDef );
			
			string sShader = "Self-Illumin/Diffuse";
			
			SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer> ();
			
			// The current shader is remembered only when it is not already the flash shader. This
			// way, overlapping hits within 0.2 s do not save the red flash as the shader to
			// restore.
			if ( renderer.material.shader.name != "Self-Illumin/Diffuse" ) {
				m_shaderOld = renderer.material.shader;
			}
			
			renderer.material.shader = Shader.Find ( sShader );
			if ( renderer.material.HasProperty ( "_Color" ) == true ) {
				renderer.material.SetColor ( "_Color", new Color ( 1.0f, 0.0f, 0.0f, 1.0f) );	
			}
					
			StartCoroutine ( "RestoreShader" );
			
			DamageProcess();
		}
	}
	
	// 붉어진 색 원상 복귀
	IEnumerator RestoreShader ()
	{
		// After 0.2 s, puts back the shader saved before the flash and resets the tint to white.
		yield return new WaitForSeconds ( 0.2f );
		
		SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer> ();
		
		renderer.material.shader = m_shaderOld;
		if ( renderer.material.HasProperty ( "_Color" ) == true ) {
			renderer.material.SetColor ( "_Color", new Color ( 1.0f, 1.0f, 1.0f, 1.0f) );			
		}
	}
	
	
	//=============================================================================
	// 피격 (회전)
	//=============================================================================	
	private void 		Damaged2 ( CPVPPlayer mon )
	{
		// A plain hit with defence scaling but no critical roll, attribute bonus or impact effect.
		// It plays the attacker's hit sound and then runs DamageProcess like other hits.
		int nDef = (int)Mathf.Ceil ( mon.Hero.AttackPoint * ( 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel /  ( 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint ) ) );
		m_heroVO.AddHealthPoint ( -nDef );
		
		DamageEffect ( nDef );
	
		audio.PlayOneShot ( mon.Hero.AttackedSoundEffect );
	
		DamageProcess();
	}
	
	//=============================================================================
	// 생을 다했다.
	//=============================================================================	
	public void 				StopAndFinish()
	{
		// Marks the unit dead without DamageProcess's health check. It empties both health bars,
		// sets the bar's alpha to 0, plays the death voice, starts the death animation and halts
		// the agent.
		UISlider slider = null;
		if ( m_trnfHpBar != null ) {
			slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
		}
		
		if ( m_trnfHpBar != null ) {
			m_slider.value = slider.value = 0.0f;
			slider.alpha = 0.0f;
		}
		
		PlaySoundHandler ( 4 );
		
		m_bDead = true;
		
		m_animator.SetBool ( "IsDead", m_bDead );
		
		m_navMeshAgent.Stop(true);
	}
	
	public void		Reset ()
	{
		// Clears both targets and every state flag, including m_bStart, so the next auto-skill
		// pass picks a random skill again. It then refills both health bars from the current
		// health ratio.
		TargetMonster = null;
		m_trgtSkMon = null;
		
		m_bDead = false;
		m_bMove = false;
		m_bAttack = false;
		m_bDamage = false;
		m_bFinish = false;
		m_bStop = false;
		m_bStart = true;
		m_bSkill = false;
		
		if ( m_trnfHpBar != null ) {
			UISlider slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
			
			m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
			slider.alpha = 1.0f;
		}
	}
	
	//=============================================================================
	// 현재 스테이지를 마쳤다.
	//=============================================================================	
	public void 				Finish()
	{
		// Ends this unit's round: the finish animation plays, the ceremony turns it toward the
		// camera, all debuffs are removed, the agent stops and auto skills end. Update then treats
		// m_bFinish like death and stops acting.
		m_bFinish = true;
		
		m_animator.SetBool ( "IsFinish", m_bFinish );
		
		StartCoroutine ( "SummonCeremony" );
		
		RemoveDebuff();
		
		m_navMeshAgent.Stop(true);	
		
		StopCoroutine ( "PlayAutoSkill" );
	}
	
	//=============================================================================
	// 승리 세리머니 : 카메라 바라보기
	//=============================================================================	
	IEnumerator SummonCeremony ()
	{
		yield return new WaitForSeconds ( 0.2f );
		
		// Uses the unit's own height for the look point, so the model turns toward the camera
		// without tilting.
		transform.LookAt ( new Vector3 ( Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z ) );
	}
	
	//=============================================================================
	// 디버프 제거
	//=============================================================================	
	private void	RemoveDebuff()
	{
		// Stops every damage-over-time, crowd-control and stat-debuff coroutine by name and zeroes
		// their counters and timers. It then clears m_bStop, destroys all status visuals and
		// resets the hero's debuff values, so nothing keeps ticking after death or finish.
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;

		m_nBldCnt  = 0;
		m_nBldDmg  = 0;

		m_nFireCnt = 0;
		m_nFireDmg = 0;

		StopCoroutine ( "ProcessBlood" );
		StopCoroutine ( "ProcessPoison" );
		StopCoroutine ( "ProcessFire" );
		StopCoroutine ( "ProcessStun" );
		StopCoroutine ( "ProcessIce" );
		StopCoroutine ( "ProcessPanic" );
		StopCoroutine ( "ProcessEShock" );
		
		StopCoroutine ( "StartDebuffAttack" );
		StopCoroutine ( "StartDebuffDefense" );
		StopCoroutine ( "StartDebuffAttackSpeed" );

		m_nStunCnt = 0;
		m_nIceCnt  = 0;
		m_nPanicCnt= 0;
		m_nEShkCnt = 0;
		
		m_nDebufAtkTm = 0;
		m_nDebufDefTm = 0;
		m_nDebufAtkSpdTm = 0;
		
		m_bStop = false;
		
		if ( m_trnfPosn != null ) {
			Destroy ( m_trnfPosn.gameObject );
		}
		
		if ( m_trnfBld != null ) {
			Destroy ( m_trnfBld.gameObject );
		}
		
		if ( m_trnfFire != null ) {
			Destroy ( m_trnfFire.gameObject );
		}

		if ( m_trnfStun != null ) {
			Destroy ( m_trnfStun.gameObject );
		}

		if ( m_trnfIce != null ) {
			Destroy ( m_trnfIce.gameObject );
		}

		if ( m_trnfPanic != null ) {
			Destroy ( m_trnfPanic.gameObject );
		}

		if ( m_trnfElcStk != null ) {
			Destroy ( m_trnfElcStk.gameObject );
		}
		
		if ( m_trnfDebufAtk != null ) {
			Destroy ( m_trnfDebufAtk.gameObject );
		}
		
		if ( m_trnfDebufDef != null ) {
			Destroy ( m_trnfDebufDef.gameObject );
		}
		
		if ( m_trnfDebufAtkSpd != null ) {
			Destroy ( m_trnfDebufAtkSpd.gameObject );
		}
		
		m_heroVO.DebuffAttack = 0.0f;
		m_heroVO.DebuffDefense = 0.0f;
		m_heroVO.DebuffAttackSpeed = 0.0f;
	}
	
	//=============================================================================
	// 데미지 처리
	//=============================================================================	
	private void DamageProcess()
	{
		// Common follow-up to every health loss. If health has reached 0 or below, it runs the
		// death sequence once. Otherwise it updates both health bars and slides the unit backwards
		// when it is closer to the opponent than its preferred distance.
		UISlider slider = null;
		if ( m_trnfHpBar != null ) {
			slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
		}
		
		if ( m_bDead == false ) {
			if ( m_heroVO.CurrentHealthPoint <= 0 ) {
				// Untagging stops AnimationEffectHandler from reacting to further animation events
				// on this unit.
				this.gameObject.tag = "Untagged";
				
				RemoveDebuff();
				
				StopCoroutine ( "StartSkillAttack" );

				
				if ( m_trnfHpBar != null ) {
					m_slider.value = slider.value = 0.0f;
					slider.alpha = 0.0f;
				}
				
				m_trnfHpBar.gameObject.SetActive ( false );
				
				PlaySoundHandler ( 4 );
				
				m_bDead = true;
				
				m_animator.SetBool ( "IsDead", m_bDead );
				
				// Tells the opponent to stop attacking, and further down reports the result to the
				// stage. The m_bDead guard keeps this block from running twice when more hits land
				// after death.
				GameObject.FindWithTag ( STR_TARGET ).SendMessage ( "StopAttack" );
				
				m_navMeshAgent.Stop(true);
				
				if ( m_trnfRunEff != null ) 
					Destroy ( m_trnfRunEff.gameObject );
				
				StopCoroutine ( "PlayAutoSkill" );
				
				CPVPStage stage = GameObject.Find ( "Stage" ).GetComponent<CPVPStage>();
				stage.AddGameResult ( true );
			}
			else {
				if ( m_trnfHpBar != null ) {
					m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
				}
				
				GameObject gmObjMon = GameObject.FindWithTag ( STR_TARGET );
				
				if ( gmObjMon != null ) {
					Transform trnfMon = gmObjMon.transform;
					CPVPPlayer mon = trnfMon.GetComponent<CPVPPlayer>();
					
					// Same preferred distance as in Update. Example: preferred distance 2 and
					// actual distance 1.2 give fS = 0.8 > 0.4, so the unit faces the opponent and
					// slides 0.8 units back over 0.2 s. Gaps of 0.4 or less are left alone.
					float fMR = m_heroVO.AttackRange;
					
					if ( m_heroVO.AttackRange <= mon.Hero.AttackRange ) {
						fMR = ( mon.Hero.AttackRange + ReviseRange ) * 1.0f/3.0f;
					}
					else {
						fMR = mon.Hero.AttackRange + ReviseRange;
					}
					
					float fD = Vector3.Distance ( trnfMon.position, transform.position );
					
					
					float fS = fMR - fD;
					
					if ( fS > 0.4f && m_bStop == false ) {
						transform.LookAt ( trnfMon );
						
						TweenPosition tp = transform.GetComponent<TweenPosition>();
						tp.from = transform.position;
						tp.to   = transform.TransformPoint ( Vector3.back * fS / 1.0f );
						
						Debug.Log ( fS + ":" + tp.from + ":" + tp.to );
			
						tp.duration = 0.2f;
						tp.ResetToBeginning();
						tp.enabled = true;
					}
				}
			}
		}
	}
	
	//=============================================================================
	// 스킬 피격
	//=============================================================================	
	public void 		SkillDamaged ( SkillAttackObject sklAtkObj )
	{
		// Handles a skill hit from a Player-tagged caster. It plays the skill's impact effects,
		// deals skill damage and runs DamageProcess. It then applies a secondary effect by skill
		// type (D stat debuff, T damage over time, S crowd control) and flashes the model red.
		if ( sklAtkObj.gmObject.tag == STR_TARGET ) {
					
			CPVPPlayer mon = sklAtkObj.gmObject.GetComponent<CPVPPlayer>();
			
			Transform trnfDmg = m_trnfChar.Find ( "pos_damage" );
			
			int nEffTime = 2;
			if ( sklAtkObj.skillVO.skillAttackedEffectPrefab != null ) {
				Transform trnfEff = Instantiate ( sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfDmg.position, trnfDmg.rotation ) as Transform;
				Destroy ( trnfEff.gameObject, 3.0f );
			}
			
			if ( sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null ) {
				Transform trnfEff = Instantiate ( sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfDmg.position, trnfDmg.rotation ) as Transform;
				Destroy ( trnfEff.gameObject, nEffTime );
			}
			
			// Skill damage is the caster's AttackTotalPoint × skillAttackPoint, scaled by defence
			// like normal hits and rounded up. A result of 0 is raised to 1 before the 10%
			// attribute bonus.
			int nDmg = (int)Mathf.Ceil ( mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint 
				       * ( 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel /  ( 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint ) ) );
			
			if ( nDmg == 0 ) {
				nDmg = 1;
			}

			if ( ( ( mon.Hero.AttributeType + 2 ) % 5 ) == m_heroVO.AttributeType ) {
				nDmg = (int)(nDmg * 1.1f);
			}
			
			
			audio.PlayOneShot ( mon.Hero.SkillAttackedSoundEffect );
			
			m_heroVO.AddHealthPoint ( -nDmg );
			DamageEffect ( nDmg );
			
			DamageProcess();
			

			if ( sklAtkObj.skillVO.skillType == "D" ) {
				if ( sklAtkObj.skillVO.stat == "A" ) {
					// Restarting the timer coroutine means a new debuff on the same stat replaces
					// the value and runs for its full duration, rather than expiring with the
					// earlier one.
					StopCoroutine ( "StartDebuffAttack" );
					m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtk = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					Destroy ( m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime );
					
					TextEffect ( "[FF3C00]Pow Down![-]" );
					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine ( "StartDebuffAttack" );
				}
				else if ( sklAtkObj.skillVO.stat == "D" ) {
					StopCoroutine ( "StartDebuffDefense" );
					m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufDef = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy ( m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime );
					
					TextEffect ( "[FF3C00]Def Down![-]" );
					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine ( "StartDebuffDefense" );
				}
				else if ( sklAtkObj.skillVO.stat == "S" ) {
					StopCoroutine ( "StartDebuffAttackSpeed" );
					m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtkSpd = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy ( m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime );
					
					TextEffect ( "[FF3C00]Atk Spd Down![-]" );
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine ( "StartDebuffAttackSpeed" );
				}
			}
			else if ( sklAtkObj.skillVO.skillType == "T" ) {
				if ( sklAtkObj.skillVO.stat == "P" ) {
					// Damage over time is split into 0.5 s ticks. Example: effectTime 3 gives 6
					// ticks, and AttackTotalPoint 200 with incRatio 0.3 gives ceil(60 / 6) = 10
					// per tick. Re-applying resets the remaining ticks instead of adding to them,
					// and the coroutine starts only when none was running.
					int nPosOld = m_nPosnCnt;
					
					m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					m_nPosnDmg = (int)Mathf.Ceil ( mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt );
										
					if ( nPosOld == 0 ) {
						StartCoroutine ( "ProcessPoison" );
					}
					
					Debug.Log ( "ProcessPoison : " + Time.time);
					
					if ( m_trnfPosn == null ) {
						m_trnfPosn = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
					
					TextEffect ( "[FF3C00]Poison![-]" );
				}
				else if ( sklAtkObj.skillVO.stat == "B" ) {
					int nBldOld = m_nBldCnt;
					
					m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					m_nBldDmg = (int)Mathf.Ceil ( mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt );
					
					if ( nBldOld == 0 ) {
						StartCoroutine ( "ProcessBlood" );
					}
					
					Debug.Log ( "ProcessBlood : " + Time.time);
					
					if ( m_trnfBld == null ) {
						m_trnfBld = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}
					
					TextEffect ( "[FF3C00]Bleed![-]" );
				}
				else if ( sklAtkObj.skillVO.stat == "F" ) {
					int nFireOld = m_nFireCnt;
					
					m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					m_nFireDmg = (int)Mathf.Ceil ( mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt );
					
					if ( nFireOld == 0 ) {
						StartCoroutine ( "ProcessFire" );
					}
					
					Debug.Log ( "ProcessFire : " + Time.time );
					
					if ( m_trnfFire == null ) {
						m_trnfFire = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					
					TextEffect ( "[FF3C00]Burn![-]" );
				}
			}
			else
			if ( sklAtkObj.skillVO.skillType == "S" ) {
				// Crowd control halts the unit at once. Each application starts its own timer
				// coroutine and raises its counter, and the visual is spawned only if none exists
				// yet.
				m_bStop = true;
				
				Transform trnfTop = m_trnfChar.Find ( "pos_top" );
				
				if ( sklAtkObj.skillVO.stat == "S" ) {
					if ( m_trnfStun == null ) {
						m_trnfStun = Instantiate ( sklAtkObj.skillVO.DebuffEffect, 
							new Vector3 ( trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z ), 
							transform.rotation ) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					
					StartCoroutine ( "ProcessStun", sklAtkObj.skillVO.effectTime );
					m_nStunCnt++;
					TextEffect ( "[FF3C00]Stunned![-]" );
				}
				else if ( sklAtkObj.skillVO.stat == "I" ) {
					if ( m_trnfIce == null ) {
						m_trnfIce = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}
					
					StartCoroutine ( "ProcessIce", sklAtkObj.skillVO.effectTime );
					m_nIceCnt ++;
					TextEffect ( "[FF3C00]Frozen![-]" );
				}
				else if ( sklAtkObj.skillVO.stat == "P" ) {
					if ( m_trnfPanic == null ) {
						m_trnfPanic = Instantiate ( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					
					StartCoroutine ( "ProcessPanic", sklAtkObj.skillVO.effectTime );
					m_nPanicCnt ++;
					TextEffect ( "[FF3C00]Fear![-]" );
				}
				else if ( sklAtkObj.skillVO.stat == "L" ) {
					if ( m_trnfElcStk == null ) {
						m_trnfElcStk = Instantiate ( sklAtkObj.skillVO.DebuffEffect, 
							m_trnfChar.Find ( "pos_middle" ).position, 
							transform.rotation ) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find ( "pos_middle" );
					}
					
					StartCoroutine ( "ProcessEShock", sklAtkObj.skillVO.effectTime );
					m_nEShkCnt ++;
					TextEffect ( "[FF3C00]Shock![-]" );
				}
				
				// Cancels the current movement, attack and hit animations, so the unit stays in
				// place until the crowd control ends.
				m_navMeshAgent.Stop(true);
				
				m_bMove = false;
				m_bAttack = false;
				
				if ( m_trnfAtkEff != null ) 
					Destroy ( m_trnfAtkEff.gameObject );
					
				m_bDamage = false;
				m_animator.SetBool ( "IsMove", m_bMove );
				m_animator.SetBool ( "IsAttack", m_bAttack );
				m_animator.SetBool ( "IsDamage", m_bDamage );
			}
			
			
			string sShader = "Self-Illumin/Diffuse";
			
			SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer> ();
			
			if ( renderer.material.shader.name != "Self-Illumin/Diffuse" ) {
				m_shaderOld = renderer.material.shader;
			}
			
			renderer.material.shader = Shader.Find ( sShader );
			if ( renderer.material.HasProperty ( "_Color" ) == true ) {
				renderer.material.SetColor ( "_Color", new Color ( 1.0f, 0.0f, 0.0f, 1.0f) );	
			}
					
			StartCoroutine ( "RestoreShader" );
			
		}
	}
	
	//=============================================================================
	// 독 처리
	//=============================================================================	
	IEnumerator ProcessPoison ()
	{ 
		// While ticks remain, waits 0.5 s and then takes one tick. The post-decrement test charges
		// damage only if the count is still positive, since the count can change during the wait.
		// When it reaches 0, the visual is destroyed and the loop ends.
		while (true) {
			if ( m_nPosnCnt == 0 ) {
				if ( m_trnfPosn != null ) {
					DestroyImmediate ( m_trnfPosn.gameObject );
				}
				
				m_nPosnDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds ( 0.5f );
			
			if ( m_nPosnCnt-- > 0 ) {
				m_heroVO.AddHealthPoint ( -1 * m_nPosnDmg );
				DamageEffect ( m_nPosnDmg );
				
				DamageProcess();
			}
		}	
	}
	
	//=============================================================================
	// 출혈 처리
	//=============================================================================	
	IEnumerator ProcessBlood ()
	{ 
		// Same 0.5 s tick loop as ProcessPoison, using the bleed counter, damage and visual.
		while (true) {
			if ( m_nBldCnt == 0 ) {
				if ( m_trnfBld != null ) {
					DestroyImmediate ( m_trnfBld.gameObject );
				}

				m_nBldDmg = 0;
				break;
			}
		
			yield return new WaitForSeconds ( 0.5f );
			if ( m_nBldCnt-- > 0 ) {
				m_heroVO.AddHealthPoint ( -1 * m_nBldDmg );
				DamageEffect ( m_nBldDmg );

				DamageProcess();
			}
		}	
	}
	
	//=============================================================================
	// 화상 처리
	//=============================================================================	
	IEnumerator ProcessFire ()
	{ 
		// Same 0.5 s tick loop as ProcessPoison, using the burn counter, damage and visual.
		while (true) {
			if ( m_nFireCnt == 0 ) {
				if ( m_trnfFire != null ) {
					DestroyImmediate ( m_trnfFire.gameObject );
				}

				m_nFireDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds ( 0.5f );
			if ( m_nFireCnt-- > 0 ) {
				m_heroVO.AddHealthPoint ( -1 * m_nFireDmg );
				DamageEffect ( m_nFireDmg );

				DamageProcess();
			}
		}	
	}
	
	//=============================================================================
	// 스턴 개수
	//=============================================================================	
	private int GetStunCount()
	{	
		// Counts the crowd-control visuals that still exist (stun, freeze, fear, shock). The
		// Process coroutines treat a count of 0 as no other crowd control still holding the unit.
		int nCnt = 0;
		
		if ( m_trnfStun != null ) {
			nCnt ++;
		}
		
		if ( m_trnfIce != null ) {
			nCnt ++;
		}
		
		if ( m_trnfPanic != null ) {
			nCnt ++;
		}
		
		if ( m_trnfElcStk != null ) {
			nCnt ++;
		}
		
		return nCnt;
	}
	
	//=============================================================================
	// 스턴 처리
	//=============================================================================	
	IEnumerator ProcessStun ( int nSec )
	{ 
		// Each stun application waits its own duration and then lowers the counter. Example: 2 s
		// stuns at t = 0 and t = 1 give a count of 2; at t = 2 it drops to 1 and the visual stays;
		// at t = 3 it hits 0 and the visual goes. m_bStop clears only if no freeze, fear or shock
		// visual remains, and GoNext then resumes targeting.
		m_bMove = false;
		
		m_animator.SetBool ( "IsMove", m_bMove );	
						
		yield return new WaitForSeconds ( nSec );
		
		m_nStunCnt--;
		
		Debug.Log ( "EEEEEEEEEEEEEEEEE----------ProcessStunProcessStunProcessStun : " + m_nStunCnt +":"+GetStunCount() );
		if ( m_nStunCnt <= 0 ) {
			if ( m_trnfStun != null ) {
				DestroyImmediate ( m_trnfStun.gameObject );
				m_trnfStun = null;
			}

			if ( GetStunCount() == 0 ) {
				m_bStop = false;
			}
		}
		
		StartCoroutine ( "GoNext" );
		
	}
	
	//=============================================================================
	// 동상 처리
	//=============================================================================	
	IEnumerator ProcessIce ( int nSec )
	{
		// Same counter pattern as ProcessStun, using the freeze counter and visual.
		m_bMove = false;
		
		m_animator.SetBool ( "IsMove", m_bMove );
						
		yield return new WaitForSeconds ( nSec );
		
		m_nIceCnt--; 
		
		if ( m_nIceCnt <= 0 ) { 
			if ( m_trnfIce != null ) {
				DestroyImmediate ( m_trnfIce.gameObject );
				m_trnfIce = null;
			}

			if ( GetStunCount() == 0 ) {
				m_bStop = false;
			}
		}
		
		StartCoroutine ( "GoNext" );
	}
	
	//=============================================================================
	// 공포 처리
	//=============================================================================	
	IEnumerator ProcessPanic ( int nSec )
	{
		// Same counter pattern as ProcessStun, using the fear counter and visual.
		m_bMove = false;
		
		m_animator.SetBool ( "IsMove", m_bMove );		
						
		yield return new WaitForSeconds ( nSec );
		
		m_nPanicCnt--;
		
		if ( m_nPanicCnt <= 0 ) {
			if ( m_trnfPanic != null ) {
				DestroyImmediate ( m_trnfPanic.gameObject );
				m_trnfPanic = null;
			}

			if ( GetStunCount() == 0 ) {
				m_bStop = false;
			}
		}

		StartCoroutine ( "GoNext" );
	}
	
	//=============================================================================
	// 전기충격 처리
	//=============================================================================	
	IEnumerator ProcessEShock ( int nSec )
	{
		// Same counter pattern as ProcessStun, using the shock counter and visual.
		m_bMove = false;
		
		m_animator.SetBool ( "IsMove", m_bMove );

		yield return new WaitForSeconds ( nSec );
		
		m_nEShkCnt--;
		
		if ( m_nEShkCnt <= 0 ) {
			if ( m_trnfElcStk != null ) {
				DestroyImmediate ( m_trnfElcStk.gameObject );
				m_trnfElcStk = null;
			}

			if ( GetStunCount() == 0 ) {
				m_bStop = false;
			}
		}
		
		StartCoroutine ( "GoNext" );
	}
		
	//=============================================================================
	// 공격력 저하
	//=============================================================================	
	IEnumerator StartDebuffAttack ()
	{
		// Waits the duration recorded when the debuff was applied, then clears the attack debuff.
		// The wait is created once, so later changes to the field do not alter a timer that is
		// already running.
		yield return new WaitForSeconds ( m_nDebufAtkTm );

		m_heroVO.DebuffAttack = 0.0f;
	}
	
	//=============================================================================
	// 방어력 저하
	//=============================================================================	
	IEnumerator StartDebuffDefense ()
	{
		yield return new WaitForSeconds ( m_nDebufDefTm );

		m_heroVO.DebuffDefense = 0.0f;
	}
	
	//=============================================================================
	// 공격속도 저하
	//=============================================================================	
	IEnumerator StartDebuffAttackSpeed ()
	{
		yield return new WaitForSeconds ( m_nDebufAtkSpdTm );

		m_heroVO.DebuffAttackSpeed = 0.0f;
	}
	
	//=============================================================================
	// 다음 실행 대기
	//=============================================================================
	IEnumerator GoNext()
	{
		// Waits 0.01 s. If the unit is crowd-controlled, it only clears the move, attack and hit
		// states. Otherwise, with no skill queued, it attacks the pending skill target if it is
		// still valid, or else the nearest opponent, and calls Finish when none is left.
		yield return new WaitForSeconds ( 0.01f );
		
		
		if ( m_bStop == true ) {
			m_bMove = false;

			m_bAttack = false;
			if ( m_trnfAtkEff != null ) 
				Destroy ( m_trnfAtkEff.gameObject );
			
			m_bDamage = false;
			
			m_animator.SetBool ( "IsMove", m_bMove );
			m_animator.SetBool ( "IsAttack", m_bAttack );
			m_animator.SetBool ( "IsDamage", m_bDamage );
		}
		else {
			if ( m_heroVO.SelectedSkillIndex == -1 ) {
				m_heroVO.SelectedSkillIndex = -1;
				GameObject gmObj = null;
				if ( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET ) {
					gmObj = m_trgtSkMon;
					m_trgtSkMon = null;
				} else {
					gmObj = GetMinDistMonster ();
				}
				
				if ( gmObj != null ) {
					
					AttackMonster ( "A", gmObj, m_heroVO.AttackRange );
					Debug.Log ( "GoNext :: AttackMonster" );
				}
				else {
					Debug.Log ( "EEEEEEEEEEEEEEEEEEEEEEEEEEEE: " + Time.time );
					Finish();
				}
			}
		}
	}
	
	//=============================================================================
	// 스킬 공격 발동
	//=============================================================================	
	public override void SkillAttackHandler ()
	{
		// Fires the queued skill: resets its cooldown, marks it used and shakes the camera, then
		// branches by skill type. Attack-type skills place their effects and start
		// StartSkillAttack. Buffs raise a stat until RemoveBuff clears it after EffectTime. Heals
		// add a share of maximum health and refresh both health bars.
		Debug.Log ( "SkillAttackHandler :: Start : " + Time.time );
		if ( m_heroVO.SelectedSkillIndex == -1 ) {
			Debug.Log ( "SkillAttackHandler :: no skill Selected" );
			return;
		}
		
		if ( m_heroVO.SelectedSkillIndex > -1 ) {
			m_heroVO.ResetSkillCoolTime ( m_heroVO.SelectedSkillIndex );
			m_heroVO.UseSkill ( m_heroVO.SelectedSkillIndex );
			
			Camera.main.SendMessage ( "OnShakeCamera" );
			
			if ( m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" ) {
				Vector3 v3Middle = transform.position;
				Vector3 v3Position = transform.position;
				
				// SkillEffect2Position picks the anchor: 0 uses object positions, 1 uses the
				// pos_middle markers. With SkillEffect2Object P the effect goes on this unit
				// (v3Position); otherwise it goes on the skill target, or on this unit when there
				// is no target (v3Middle).
				switch ( m_heroVO.SkillEffect2Position ) {
				case 0:
					if ( m_heroVO.SkillEffect2Object == "P" ) {
						v3Position = transform.position;
					}
					else {
						if ( m_trgtSkMon == null ) {
							v3Middle   = transform.position;
						}
						else {
							v3Middle   = m_trgtSkMon.transform.position;
						}
					}
					break;
				case 1: // 가슴 :: 타격 가슴 위치
					if ( m_heroVO.SkillEffect2Object == "P" ) {
						v3Position = m_trnfChar.transform.Find ( "pos_middle" ).position;
					}
					else {
						if ( m_trgtSkMon == null ) {
							v3Middle   = m_trnfChar.transform.Find ( "pos_middle" ).position;
						}
						else {
							CPVPPlayer player = m_trgtSkMon.GetComponent<CPVPPlayer>();
							v3Middle = player.TransformChar.Find ( "pos_middle" ).position;
						}
					}
					break;
				}
								
				if ( m_heroVO.SkillEffect2 != null ) {
					
					Transform trnfEff = null;
					
					if ( m_heroVO.SkillEffect2Object == "P" ) {
						trnfEff = Instantiate ( m_heroVO.SkillEffect2, v3Position, transform.rotation ) as Transform;
					}
					else if ( m_heroVO.SkillEffect2Object == "M" ) {
						trnfEff = Instantiate ( m_heroVO.SkillEffect2, v3Middle, transform.rotation ) as Transform;
					}
					
					Destroy ( trnfEff.gameObject, 3.0f );
				}

				if ( m_heroVO.SkillProjectileEffect != null ) {
					Transform trnfPrjEff = Instantiate ( m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find ( "pos_bullet" ).position, transform.rotation ) as Transform;
					// The projectile gets a one-off forward force of 50 and is removed after 1 s.
					// The damage comes from StartSkillAttack, not from the projectile.
					trnfPrjEff.rigidbody.AddForce ( transform.forward * 50.0f );
					Destroy ( trnfPrjEff.gameObject, 1.0f );
				}
				
				StartCoroutine ( "StartSkillAttack", v3Middle );
			}
			else if ( m_heroVO.SkillType == "B" ) {
				Transform trnfEff = null;
				
				Debug.Log ( "SkillAttackHandler :: Buff Start" );
				
				switch ( m_heroVO.Stat ) {
				case "D":
					m_heroVO.BuffDefence = m_heroVO.IncRatio;
				
					trnfEff = Instantiate ( m_heroVO.SkillEffect2, m_trnfChar.Find ( "pos_middle" ).position, transform.rotation ) as Transform;
					trnfEff.parent = m_trnfChar.Find ( "pos_middle" );
					Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );
					
					TextEffect ( "[00EA37]Def Up![-]" );
					
					break;
				case "A":
					m_heroVO.BuffAttack = m_heroVO.IncRatio;
					trnfEff = Instantiate ( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );
					
					TextEffect ( "[00EA37]Pow Up![-]" );
					break; 
				case "S":
					m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
					trnfEff = Instantiate ( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );
					
					TextEffect ( "[00EA37]Atk Spd Up![-]" );
					break;
				case "C":
					m_heroVO.BuffCritical = m_heroVO.IncRatio;
					trnfEff = Instantiate ( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );
					
					TextEffect ( "[00EA37]Crit Up![-]" );
					break;
				}
				
				if ( trnfEff != null ) {
					// The revert coroutine starts only when a buff case matched; an unmatched stat
					// leaves the hero unchanged.
					StartCoroutine ( RemoveBuff ( m_heroVO.Stat, m_heroVO.EffectTime ) );
				}
			}
			else if ( m_heroVO.SkillType == "H" ) {
				if ( m_heroVO.CurrentHealthPoint > 0 ) {
					Transform trnfEff = Instantiate ( m_heroVO.SkillEffect, transform.position, transform.rotation ) as Transform;
					trnfEff.parent = m_trnfChar;
					
					// The heal is maximum health × the character's skillAttack. The floating
					// number shows it truncated to an int.
					float fHeal = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
					m_heroVO.AddHealthPoint ( m_heroVO.HealthPoint * m_heroVO.Character.skillAttack );
					
					HealEffect ( (int)fHeal );
					
					Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );
					
					UISlider slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
					m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
					
					TextEffect ( "[00EA37]HP Recovery![-]" );
				}
			}
		}
		
		Debug.Log ( "SkillAttackHandler :: End : " + Time.time );
	}
	
	//=============================================================================
	// 스킬 피격
	//=============================================================================	
	IEnumerator StartSkillAttack ( Vector3 v3 )
	{	
		// Reads the skill once before waiting, because AnimationEndHandler may reset
		// SelectedSkillIndex during the delay. After SkillDelay it runs SkillCount waves spaced
		// SkillDuration apart. For damage object M, each wave measures every Player-tagged object
		// from the skill target (or from this unit when there is none); for P it measures from
		// this unit. Objects within skillDamageRange plus their ReviseRange plus 0.5 receive
		// SkillDamaged.
		CSkillVO skill = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
		yield return new WaitForSeconds ( skill.SkillDelay );
		
		for (int nIdx = 0; nIdx < skill.SkillCount; nIdx++) {
			GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag ( STR_TARGET );
		
			foreach ( GameObject mon in gmObjsMons ) {
				
				// fDist stays 0 for damage object values other than M and P, so every
				// Player-tagged object in the wave is hit.
				float fDist = 0.0f;
				
				if ( skill.skillDamageObject == "M" ) {
					if ( m_trgtSkMon == null ) {
						v3 = transform.position;
					}
					else {
						v3 = m_trgtSkMon.transform.position;
					}
					
					fDist = Vector3.Distance ( v3, mon.transform.position );
				}
				else if ( skill.skillDamageObject == "P" ) {
					fDist = Vector3.Distance ( transform.position, mon.transform.position );	
				} 
				
				CPVPPlayer monster = mon.GetComponent<CPVPPlayer>();
				
				if ( fDist <= skill.skillDamageRange + monster.ReviseRange + 0.5f ) {
					mon.SendMessage ( "SkillDamaged", new SkillAttackObject ( gameObject, skill ) );
				}
			}
			
			yield return new WaitForSeconds ( skill.SkillDuration );
		}
	}
	
	//=============================================================================
	// 버프 제거
	//=============================================================================
	IEnumerator RemoveBuff ( string sDv, int nTm )
	{
		// Waits the buff's EffectTime, then zeroes the buff for the stat captured at cast time. A
		// later skill selection therefore does not change which buff is removed.
		yield return new WaitForSeconds ( nTm );
		
		Debug.Log ( "RemoveBuff :: " );
		
		switch ( sDv ) {
		case "D" :
			m_heroVO.BuffDefence = 0.0f;
		  	break;
		case "A" :
			m_heroVO.BuffAttack = 0.0f;
		  	break;
		case "S" : 
			m_heroVO.BuffAttackSpeed = 0.0f;
		  	break;
		case "C" :
			m_heroVO.BuffCritical = 0.0f;
		  	break;
		}
	}
	
	
	public override void PlaySoundHandler ( int nSnd )
	{
		// Codes 0 to 4 play the hero's own clips; the attack sound needs a valid target and the
		// skill sound a queued skill. Codes 50 and 51 stop the camera's music and play the lose or
		// win clip from the sound bundle. Volume is set back to 1.0 after every call.
		switch ( nSnd ) {
		case 0: // RunSoundEffect
			
			audio.PlayOneShot ( m_heroVO.RunSoundEffect );
			
			break;
		case 1: // AttackSoundEffect
			
			audio.volume = 0.7f;
			if ( m_trgtMon != null && m_trgtMon.tag == STR_TARGET ) {
				audio.PlayOneShot ( m_heroVO.AttackSoundEffect );
			}
			
			break;
		case 2: // AttackedSoundEffect
			
			audio.PlayOneShot ( m_heroVO.AttackedSoundEffect );
			
			break;
		case 3: // SkillSoundEffect
			
			audio.volume = 0.7f;
			if ( m_heroVO.SelectedSkillIndex > -1 ) {
				audio.PlayOneShot ( m_heroVO.SkillSoundEffect );
			}
			
			break;
			
		case 4: // DeathVoice
			
			audio.PlayOneShot ( m_heroVO.DeathVoice );
			
			break;
			
		case 50:
			
			Camera.main.audio.Stop();
			
			audio.PlayOneShot ( m_bundleSnds.Load ( "001_dg_lose_001", typeof(AudioClip) ) as AudioClip );
			
			break;
			
		case 51:
			
			Camera.main.audio.Stop();
			
			if ( audio == null ) {
				Debug.Log ( "audioaudioaudio is null" );
			}
			else if ( m_bundleSnds == null ) {
				Debug.Log ( "m_bundleSndsm_bundleSnds is null" );
			}
			else {
				AudioClip ac = m_bundleSnds.Load ( "001_dg_win_001", typeof(AudioClip) ) as AudioClip;
				if ( ac == null  ) {
					Debug.Log ( "auauauau is null" );	
				}
				else {
					audio.PlayOneShot ( m_bundleSnds.Load ( "001_dg_win_001", typeof(AudioClip) ) as AudioClip );
				}
			}

			break;
		}
		
		audio.volume = 1.0f;
	}
	
	// 이펙트 발동
	public override void AnimationEffectHandler ( int nEff ) 
	{
		// Case 1 handles the attack-effect event for a living, tagged, unfinished unit that is
		// standing still or attacking. It faces the target, spawns the attack effect at the hero's
		// attack speed and fires a projectile if the hero has one; with no target it drops the
		// effect and asks GoNext for one. Case 2 plays the casting effect for a queued skill.
		Transform trnfEff = null;
		
		switch ( nEff ) {
		case 1:	// 공격 이펙트
			if ( m_bDead == true )
				return;
			
			if ( tag != "Monster" ) {
				return;
			}
			
			if ( m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack == true ) {
				
				if ( m_bFinish == false ) {
					if ( m_trgtMon != null ) {
						transform.LookAt ( m_trgtMon.transform.position );
					}
					
					m_trnfAtkEff = Instantiate ( m_heroVO.AttackEffect, transform.position, transform.rotation ) as Transform;
					Transform aeEffChild = m_trnfAtkEff.GetChild(0);
					
					if ( aeEffChild != null ) {
						NcAttachPrefab nc = aeEffChild.GetComponent<NcAttachPrefab>();
						
						if ( nc != null ) {
							nc.m_fPrefabSpeed = m_heroVO.AttackSpeed;
						}
					}
					m_trnfAtkEff.parent = m_trnfChar;
					Destroy ( m_trnfAtkEff.gameObject, 2.0f );
					
					
					// 원거리 공격
					if ( m_trgtMon != null ) {
						if ( m_heroVO.Projectile != null ) {
							Transform trnfPj = Instantiate ( 
								m_heroVO.Projectile, 
								m_trnfChar.transform.Find ( "pos_bullet" ).position, 
								transform.rotation) as Transform;
							
							CProjectile proj = trnfPj.GetComponent<CProjectile>();
							
							proj.Shooter = "V";
							proj.PVP = 2;
							proj.ShootGameObject = gameObject;
							trnfPj.rigidbody.AddForce ( transform.forward * 100.0f );
						}
					}
					else {
						if ( m_trnfAtkEff != null ) 
							Destroy ( m_trnfAtkEff.gameObject );
						
						if ( m_bDead == false ) {
							StartCoroutine ( "GoNext" );
						}
					}
				}
			}
			
			break;
		case 2:	// 버프 이펙트 (MOB처럼 효과 출력)
			if ( m_bDead == true )
				return;
			
			if ( tag != "Monster" ) {
				return;
			}
			
			if ( m_heroVO.SelectedSkillIndex > -1 ) {
				
				if ( m_trnfAtkEff != null ) 
					Destroy ( m_trnfAtkEff.gameObject );
				// 버프시 시전 이펙트 처리
				if ( m_heroVO.SkillEffect != null ) {
					trnfEff = Instantiate ( m_heroVO.SkillEffect, transform.position, transform.rotation ) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy ( trnfEff.gameObject, 3.0f );
				}
			}
			
			break;
		}
	}
	
	//=============================================================================
	// 공격을 적을 향하여 시도
	//=============================================================================	
	public override void AttackHandler ()
	{
		// Applies a regular hit. If the target is still valid and within the preferred distance
		// plus its ReviseRange plus 1, it receives Damaged through SendMessage. If it is out of
		// range, the unit chases again through AttackMonster. With no valid target, the attack
		// state is dropped.
		if ( m_trgtMon != null && m_trgtMon.tag == STR_TARGET ) {
			CPVPPlayer mon = m_trgtMon.GetComponent<CPVPPlayer>();
			
			float fMR = m_heroVO.AttackRange;
			
			if ( m_heroVO.AttackRange <= mon.Hero.AttackRange ) {
				fMR = ( mon.Hero.AttackRange + ReviseRange ) * 1.0f/3.0f;
			}
			else {
				fMR = mon.Hero.AttackRange + ReviseRange;
			}
			
			if ( Vector3.Distance ( transform.position, m_trgtMon.transform.position ) 
				<= fMR + mon.ReviseRange + 1.0f ) {
				m_trgtMon.SendMessage ( "Damaged", gameObject );
			}
			else {
				AttackMonster ( "A", m_trgtMon, m_heroVO.AttackRange );
			}
		}
		else {
			Debug.Log ( "Stop Attack AttackHandler " );
			
			m_bAttack = false;
			if ( m_trnfAtkEff != null ) 
				Destroy ( m_trnfAtkEff.gameObject );
		}		
	}
	
	//=============================================================================
	// 애니메이이션 종료 처리
	//=============================================================================	
	public override void AnimationEndHandler ( string sAni )
	{
		Debug.Log ( "AnimationEndHandler :: Start : " + Time.time );
		// dmg ends the hit reaction. skill clears the queued skill, then either continues against
		// a still-valid skill target through GoNext or calls StopAttack, which may start a new
		// search. dead hides the HP bar once the death animation has finished.
		switch ( sAni ) {
		case "dmg":
			m_bDamage = false;
			m_animator.SetBool ( "IsDamage", m_bDamage );
				
			break;
		case "skill":
			m_heroVO.SelectedSkillIndex = -1;
			m_animator.SetInteger ( "SkillIdx", m_heroVO.SelectedSkillIndex );
			m_bSkill = false;
				
			if ( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET ) {
				StartCoroutine ( "GoNext" );
			}
			else {
				m_trgtSkMon = null;
				StopAttack();
			}
			
			break;
		case "dead":
			
			m_trnfHpBar.gameObject.SetActive ( false );
			
			break;
		}
		
		Debug.Log ( "AnimationEndHandler :: End : " + Time.time );
	}
}
