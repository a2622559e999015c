/*
 * Runs an AI-controlled summoned ally that fights monsters next to the player. Start spawns the
 * hero model from m_heroVO under this object, configures the NavMeshAgent, loads effect prefabs
 * from an asset bundle, places a floating HP bar and starts the PlayAutoSkill loop. Each frame,
 * Update picks one of four actions: chase or cast at the skill target, chase or hit the normal
 * target, cast a self skill, or idle, and it mirrors that choice into Animator bools. The
 * overridden handlers apply outgoing hits and effects and clear the pending skill, while Damaged,
 * SkillDamaged and DamageProcess take incoming damage, start debuff, damage-over-time and
 * crowd-control coroutines, and mark death. All these paths share the state flags, the two target
 * fields and m_heroVO.SelectedSkillIndex, where -1 means no skill is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CSummon : CCharacter
{
    /// <summary>
    /// Transform of the object tagged "Player", looked up in Start; it is used only to copy that
    /// object's rotation onto the summon when it spawns.
    /// </summary>
    Transform m_trnfOwner;

	/// <summary>
	/// Instantiated hero model, parented to this object; every anchor lookup in this class
	/// (pos_top, pos_middle, pos_damage, pos_bullet) searches under it, so the prefab must contain
	/// those children.
	/// </summary>
	Transform m_trnfChar;
    /// <summary>
    /// Bundles come from CGameProxy in Start; effects supply the HP bar, text and run prefabs,
    /// sounds supply the win and lose clips loaded in PlaySoundHandler.
    /// </summary>
    AssetBundle m_bundleEffs;
    AssetBundle m_bundleSnds;
	
	/// <summary>
	/// Stays true until the first auto-skill tick, which tries one random skill; later ticks try
	/// every skill in list order.
	/// </summary>
	bool      m_bStart = true;
	/// <summary>
	/// Local copies of the Animator bools IsMove, IsAttack, IsDead and IsDamage; Update and the
	/// handlers write the flag first and then push it with SetBool.
	/// </summary>
	bool      m_bMove;
	bool      m_bAttack;
	/// <summary>
	/// Set once by DamageProcess or StopAndFinish; together with m_bFinish and m_bStop it shuts off
	/// the movement AI in Update, Run and the auto-skill loop.
	/// </summary>
	bool      m_bDead;
	bool      m_bDamage;
    bool      m_bFinish;
	
    /// <summary>
    /// Must be assigned through Hero before Start runs, because Start reads CharacterPrefab,
    /// MoveSpeed and the health ratio from it.
    /// </summary>
    CHeroVO m_heroVO;
	
    Animator m_animator;
    
    /// <summary>
    /// Speed is refreshed from m_heroVO.MoveSpeed every frame the Run state plays; stoppingDistance
    /// is rewritten by every call that sets a destination.
    /// </summary>
    NavMeshAgent m_navMeshAgent;
    
    /// <summary>
    /// Prefab and single instance of the HP bar; the instance is not parented, so LateUpdate moves
    /// it by hand and FinishTimeout destroys it.
    /// </summary>
    Transform m_trnfHpBarPrf;
    Transform m_trnfHpBar;
	
    /// <summary>
    /// Normal-attack target; Update checks m_trgtSkMon first, so this one only drives movement and
    /// attacks when no skill target tagged "Monster" is set.
    /// </summary>
    GameObject m_trgtMon;
    /// <summary>
    /// Skill target set by AttackMonster with a type other than "A"; it is cleared when a
    /// target-less skill starts, and GoNext consumes it as the next attack target.
    /// </summary>
    GameObject m_trgtSkMon;
    
    Vector3       m_v3TargetPoint;

    /// <summary>
    /// Full-path hashes compared with the current Animator state in Update to choose which buff
    /// scales the animation speed.
    /// </summary>
    int m_nAtkState;
    int m_nMvState;

    /// <summary>
    /// Attack effect currently playing on the model; every path that cancels an attack destroys it
    /// so the swing visual does not outlive the attack.
    /// </summary>
    Transform m_trnfAtkEff;
	
    /// <summary>
    /// Floating number prefabs; HealEffect and DamageEffect write the label text into the prefab
    /// itself before cloning it.
    /// </summary>
    Transform m_trnfHealPrf;
    Transform m_trnfDmgPrf;
    
    /// <summary>
    /// Prefab for the floating critical-hit text spawned by Damaged and AttackHandler.
    /// </summary>
    Transform m_trnfCrtTxtPrf;
    
    Transform m_trnfRunEffPrf;
    /// <summary>
    /// Single run-effect instance created when movement starts and destroyed when the summon stops
    /// or is destroyed.
    /// </summary>
    Transform m_trnfRunEff;
    
    Transform m_trnfTxtPrf;
    /// <summary>
    /// Only one status text exists at a time; TextEffect destroys the previous one before spawning
    /// the next.
    /// </summary>
    Transform m_trnfTxt;

    /// <summary>
    /// True while a skill animation is requested through the "SkillIdx" parameter;
    /// AnimationEndHandler clears it when the skill animation ends.
    /// </summary>
    bool m_bSkill;
    
    /// <summary>
    /// Durations in seconds read by the StartDebuff coroutines when they start; SkillDamaged writes
    /// them just before restarting each coroutine.
    /// </summary>
    int   m_nDebufAtkTm;
    int   m_nDebufDefTm;
    int   m_nDebufAtkSpdTm;
    /// <summary>
    /// Visuals for the three stat debuffs; each one is scheduled for destruction after the debuff's
    /// effectTime.
    /// </summary>
    Transform m_trnfDebufAtk;
    Transform m_trnfDebufDef;
    Transform m_trnfDebufAtkSpd;

    /// <summary>
    /// Status visuals; a null (or destroyed) value means the effect is not active, and GetStunCount
    /// counts the last four of them to decide when m_bStop may be cleared.
    /// </summary>
    Transform m_trnfPosn;
    Transform m_trnfBld;
    Transform m_trnfFire;
    Transform m_trnfStun;
    Transform m_trnfIce;
    Transform m_trnfPanic;
    Transform m_trnfElcStk;
    /// <summary>
    /// For poison, bleed and fire, the Cnt field is the number of 0.5-second ticks left and the Dmg
    /// field is the damage per tick; a count of 0 means no tick loop is running.
    /// </summary>
    int m_nPosnCnt = 0;
    int m_nPosnDmg = 0;
    int m_nBldCnt = 0;
    int m_nBldDmg = 0;
    int m_nFireCnt = 0;
    int m_nFireDmg = 0;
    int m_nStunCnt = 0;
    /// <summary>
    /// For stun, ice, panic and shock, the count is the number of timer coroutines still pending;
    /// an effect ends when its own count reaches zero.
    /// </summary>
    int m_nIceCnt = 0;
    int m_nPanicCnt = 0;
    int m_nEShkCnt = 0;

    /// <summary>
    /// Crowd-control lock set by SkillDamaged for skill type "S"; while it is true, Run, Update's
    /// AI and the auto-skill loop do nothing until the last crowd-control effect ends.
    /// </summary>
    bool m_bStop;

    /// <summary>
    /// Assigning a hero also forces its SkillMoveSpeed to 0.3f on the assigned object, so a null
    /// value throws inside the setter.
    /// </summary>
    public CHeroVO Hero 
    {
        get 
        {
            return m_heroVO;
        }
        set 
        {
            m_heroVO = value;
            m_heroVO.SkillMoveSpeed = 0.3f;
        }
    }
    
    /// <summary>
    /// Normal-attack target; AttackMonster("A", ...) and AnimationEndHandler write it through this
    /// property.
    /// </summary>
    public GameObject TargetMonster
    {
        get { return m_trgtMon; }
        set { m_trgtMon = value; }
    }
    
    /// <summary>
    /// Exposes the spawned model, which is null until Start has instantiated it.
    /// </summary>
    public Transform TransformCharc
    {
        get { return m_trnfChar; }
    }

    /// <summary>
    /// Moves the summon to a point; it is ignored while the summon is finished, dead or
    /// crowd-controlled, and each accepted call starts its own StartRun coroutine, so the last one
    /// to finish sets the final destination.
    /// </summary>
    public void Run(Vector3 v3Pos, bool bStop)
    {
        // These flags are checked only here, before the delay in StartRun, and are not checked
        // again when the destination is applied.
        if(!m_bFinish && !m_bDead && !m_bStop)
        {
            StartCoroutine(StartRun(v3Pos, bStop));
        }
    }
    
    /// <summary>
    /// Drops the current targets at once when bStop is true, then applies the destination after a
    /// random delay.
    /// </summary>
    IEnumerator StartRun(Vector3 v3Pos, bool bStop)
    {
        // Clearing both targets keeps Update from steering back toward a monster while the summon
        // runs to v3Pos.
        if(bStop)
        {
            m_trgtMon = null;
            m_trgtSkMon = null;
            m_bAttack = false;
            if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
            m_animator.SetBool("IsAttack", m_bAttack);
			Debug.Log("Attack stop 1");
        }
        
        // Random delay between 0.5 and 0.8 seconds before the summon starts moving.
        float fRnd = UnityEngine.Random.Range(0.5f, 0.8f);
        yield return new WaitForSeconds(fRnd);
        
        // A stopping distance of 2 makes the summon halt about two units short of v3Pos instead of
        // landing on the exact point.
        m_navMeshAgent.SetDestination(v3Pos);
        m_navMeshAgent.stoppingDistance = 2.0f;
    }

	/// <summary>
	/// Builds the summon. It requires Hero to be set, an object tagged "Player" to exist, and the
	/// hero prefab to contain pos_top, an Animator and a BoxCollider.
	/// </summary>
	void Start () 
    {
        // A SOUND setting of "N" disables this AudioSource, so every PlayOneShot call on it stays
        // silent.
        if(CGameProxy.Instance.SOUND == "N")
        {
            audio.enabled = false;
        }

        // FindWithTag returns null when nothing has the tag, so without a "Player" object the
        // .transform access throws here.
        m_trnfOwner = GameObject.FindWithTag("Player").transform;
        // The model is a child with zero local rotation, so turning this root with LookAt or the
        // rotation copy below turns the model as well.
        m_trnfChar = Instantiate(m_heroVO.CharacterPrefab, transform.position, transform.rotation) as Transform;
        m_trnfChar.parent = transform;
        m_trnfChar.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        
        // CAnimationEvent is added at runtime to the model that carries the Animator.
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

        // The summon starts facing the same way as the player object.
        transform.rotation = m_trnfOwner.rotation;
        
        // Only the model is moved to the "Summon" layer; this root object keeps its own layer.
        m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");
    
        m_animator = m_trnfChar.GetComponent<Animator>();
        
        // Hashes for the base-layer attack and run states, compared in Update with nameHash.
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
		m_nMvState = Animator.StringToHash("Base Layer.Run");

        m_navMeshAgent = GetComponent<NavMeshAgent>();
        // A small agent radius of 0.2 lets the summon pass close to other agents.
        m_navMeshAgent.radius = 0.2f;
        m_navMeshAgent.speed = m_heroVO.MoveSpeed;
        
        // Every prefab below is loaded by name from this bundle; a name missing from the bundle
        // yields null and fails later at its Instantiate call.
        m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        
        m_trnfHpBarPrf = m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;

        m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;

        m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
        
        m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
        m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
        m_trnfDmgPrf = m_bundleEffs.Load("DmgPlayer", typeof(Transform)) as Transform;
       
        m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");

        // The bar spawns at the summon's x/z and 0.5 above the model's pos_top; LateUpdate later
        // moves only x and z, so this height is kept for the bar's whole life.
        m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
        UISlider uiHpSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        // Health ratio is 0 to 1; a hero spawned at 60 of 100 HP shows the bar 60 percent full.
        uiHpSlider.value = m_heroVO.CurrentHealthRatio;

        // Resizes the model's collider to 3 units tall centred at 1.5, so it spans local y from 0
        // to 3 whatever the prefab had.
        BoxCollider bdCollider = m_trnfChar.GetComponent<BoxCollider>();
        bdCollider.size = new Vector3(bdCollider.size.x, 3.0f, bdCollider.size.z);
        bdCollider.center = new Vector3(bdCollider.center.x, 1.5f, bdCollider.center.z);
        
        // Started by name, so it can also be stopped by name; it loops for the summon's whole
        // lifetime.
        StartCoroutine("PlayAutoSkill");
	}
    
    /// <summary>
    /// The run effect is not parented to the summon, so it must be destroyed explicitly or it would
    /// stay in the scene.
    /// </summary>
    void OnDestroy() 
    {
        if(m_trnfRunEff != null) Destroy(m_trnfRunEff.gameObject);
    }
	
	// Update is called once per frame
	void Update () 
	{
        // The AI tick. An agent speed above 0.1 counts as moving, and movement cancels attacks and
        // re-steers toward the skill target or the normal target. When the summon stands still, it
        // starts a skill or an attack once the target is within range plus 0.5 slack. v3MonPos
        // holds this summon's own position.
        Vector3 v3MonPos = transform.position;
        
        // A dead, finished or crowd-controlled summon skips all decisions and only has its agent
        // stopped each frame.
        if(!m_bDead && !m_bFinish && !m_bStop)
		{
            // The threshold uses the agent's actual velocity, not its path state, so a summon
            // pushed by other agents also counts as moving.
            if(m_navMeshAgent.velocity.magnitude > 0.1f)
			{
				// This runs only on the first moving frame after standing: it cancels the attack
				// and creates or repositions the single run effect one unit ahead.
				if(!m_bMove)
				{
					m_bAttack = false;
                    if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					Debug.Log("Attack stop2 : " + Time.time);
				
				    m_bDamage = false;
				    m_bMove = true;
                
                    if(m_trnfRunEff == null)
                    {
					    m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3MonPos + transform.forward, Quaternion.identity) as Transform;
                    }
                    else
                    {
				        m_trnfRunEff.position = v3MonPos + transform.forward;
                    }
				}
                
                // m_bMove may be set back to false below when the target is already in range,
                // which stops the agent within the same frame.
                m_bMove = true;

				// The skill target takes priority over the normal target whenever it is still
				// tagged "Monster".
				if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
				{
					// With no skill pending, nothing here steers toward the skill target; the
					// standing branch below then hands it over to m_trgtMon.
					if(m_heroVO.SelectedSkillIndex > -1)
					{
						CMonster monster = m_trgtSkMon.GetComponent<CMonster>();
                        if(monster != null)
                        {
                            // Chases until within SkillRange + ReviseRange; with SkillRange 5 and
                            // ReviseRange 1, the agent is told to stop at 6 units.
                            if(Vector3.Distance(m_trgtSkMon.transform.position, v3MonPos) > m_heroVO.SkillRange + monster.ReviseRange)
                            {
                                m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + monster.ReviseRange;
                                m_bAttack = false;  
                                if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                                m_animator.SetBool("IsAttack", m_bAttack);
                            }
                            else 
                            {
                                m_navMeshAgent.Stop(true);
                                m_bMove = false;
                            }
                        }
                        else
                        {
                            // Targets without CMonster are handled as CFreeMonster, using the same
                            // rules and that component's ReviseRange.
                            CFreeMonster freeMon = m_trgtSkMon.GetComponent<CFreeMonster>();
                            if(Vector3.Distance(m_trgtSkMon.transform.position, v3MonPos) > m_heroVO.SkillRange + freeMon.ReviseRange)
                            {
                                m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + freeMon.ReviseRange;
                                m_bAttack = false; 
                                if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                                m_animator.SetBool("IsAttack", m_bAttack);
                            }
                            else 
                            {
                                m_navMeshAgent.Stop(true);
                                m_bMove = false;
                            }
                        }
					}
				}
				else if(m_trgtMon != null && m_trgtMon.tag == "Monster")
				{
                    // Same chase rule for the normal target, using AttackRange instead of
                    // SkillRange.
                    CMonster monster = m_trgtMon.GetComponent<CMonster>();
                    if(monster != null)
                    {
					    if(Vector3.Distance(m_trgtMon.transform.position, v3MonPos) > m_heroVO.AttackRange + monster.ReviseRange)
					    {
                            // During a skill animation the summon holds position instead of
                            // chasing, but the attack is still cancelled below.
                            if(!m_bSkill)
                            {
                                m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + monster.ReviseRange;
                            }
                            else
                            {
                                m_navMeshAgent.Stop(true);
                                m_bMove = false;
                            }

                            m_bAttack = false;  
                            if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                            m_animator.SetBool("IsAttack", m_bAttack);

                            Debug.Log("Attack stop 4 : " + m_bMove + ":" + m_bSkill);
                        }
                        else 
                        {
                            // Already within range while the agent is still moving: the agent is
                            // stopped now and the standing branch starts the attack on a later
                            // frame.
                            m_navMeshAgent.Stop(true);
                            m_bMove = false;
                        }
                    }
                    else
                    {
                        CFreeMonster freeMon = m_trgtMon.GetComponent<CFreeMonster>();
                        if(Vector3.Distance(m_trgtMon.transform.position, v3MonPos) > m_heroVO.AttackRange + freeMon.ReviseRange)
                        {
                            if(!m_bSkill)
                            {
                                m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + freeMon.ReviseRange;
                            }
                            else
                            {
                                m_navMeshAgent.Stop(true);
                                m_bMove = false;
                            }

                            m_bAttack = false;  
                            if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                            m_animator.SetBool("IsAttack", m_bAttack);

                            Debug.Log("Attack stop 4 : " + m_bMove + ":" + m_bSkill);
                        }
                        else 
                        {
                            m_navMeshAgent.Stop(true);
                            m_bMove = false;
                        }
                    }
				}

				// Being hit does not interrupt movement; the damage flag is cleared on every
				// moving frame.
				m_bDamage = false;
				
				m_animator.SetBool("IsMove", m_bMove);
				m_animator.SetBool("IsDamage", m_bDamage);
			}
			else 
			{
                // m_bMove is still true from the last moving frame, so the run effect is removed
                // only on the first frame after stopping.
                if(m_bMove && m_trnfRunEff != null) Destroy(m_trnfRunEff.gameObject);

				// Standing with a skill target: the skill starts once the target is within
				// SkillRange + ReviseRange + 0.5. With 5 and 1, an agent that halts at 6.3 units
				// still casts, because the limit is 6.5.
				if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
				{
					if(m_heroVO.SelectedSkillIndex > -1)
					{
						CMonster monster = m_trgtSkMon.GetComponent<CMonster>();
                        if(monster != null)
                        {
                            if(Vector3.Distance(m_trgtSkMon.transform.position, v3MonPos) <= m_heroVO.SkillRange + monster.ReviseRange + 0.5f)
                            {
                                if(m_heroVO.SelectedSkillIndex > -1)
                                {
                                    transform.LookAt(m_trgtSkMon.transform.position);
                                    m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                                    m_bSkill = true;
                                }
                                // The agent is stopped whether or not the skill started, so the
                                // summon does not drift while casting.
                                m_navMeshAgent.Stop(true);
                            }
                        }
                        else
                        {
                            CFreeMonster freeMon = m_trgtSkMon.GetComponent<CFreeMonster>();
                            if(Vector3.Distance(m_trgtSkMon.transform.position, v3MonPos) <= m_heroVO.SkillRange + freeMon.ReviseRange + 0.5f)
                            {
                                if(m_heroVO.SelectedSkillIndex > -1)
                                {
                                    transform.LookAt(m_trgtSkMon.transform.position);
                                    m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                                    m_bSkill = true;
                                }
                                m_navMeshAgent.Stop(true);
                            }
                        }
					}
					else
					{
						// With no skill pending, the skill target becomes the normal target and
						// m_bSkill is cleared.
						m_trgtMon = m_trgtSkMon;
						m_trgtSkMon = null;
						m_bSkill = false;
					}
				}
				else if(m_trgtMon != null && m_trgtMon.tag == "Monster")
				{
                    CMonster monster = m_trgtMon.GetComponent<CMonster>();
                    if(monster != null)
                    {
					    // Normal target within AttackRange + ReviseRange + 0.5; out of range, this
					    // branch issues no new destination, and AttackMonster, called from
					    // AttackHandler or GoNext, restarts the chase.
					    if(Vector3.Distance(m_trgtMon.transform.position, v3MonPos) <= m_heroVO.AttackRange + monster.ReviseRange + 0.5f)
					    {
						    // The m_bAttack guard starts the attack once, facing the target,
						    // instead of re-aiming on every frame.
						    if(!m_bAttack)
						    {
                                transform.LookAt(m_trgtMon.transform.position);
							    m_bMove = false;
							    m_bAttack = true;
							    m_animator.SetBool("IsAttack", m_bAttack);
							    m_animator.SetBool("IsMove", m_bMove);
						    }
                            m_navMeshAgent.Stop(true);
					    }
                    }
                    else
                    {
                        CFreeMonster freeMon = m_trgtMon.GetComponent<CFreeMonster>();
					    if(Vector3.Distance(m_trgtMon.transform.position, v3MonPos) <= m_heroVO.AttackRange + freeMon.ReviseRange + 0.5f)
					    {
						    if(!m_bAttack)
						    {
                                transform.LookAt(m_trgtMon.transform.position);
							    m_bMove = false;
							    m_bAttack = true;
							    m_animator.SetBool("IsAttack", m_bAttack);
							    m_animator.SetBool("IsMove", m_bMove);
						    }
                            m_navMeshAgent.Stop(true);
					    }
                    }
				}
				else if(m_heroVO.SelectedSkillIndex > -1)
				{
					// A skill is pending but no target is set, which happens for buff and heal
					// skills because UseAutoSkill clears both targets for them, so the skill is
					// played in place.
					if(!m_bSkill)
					{
						m_bMove = false;
						m_animator.SetBool("IsMove", m_bMove);
						m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                        m_bSkill = true;
                        m_navMeshAgent.Stop(true);
					}
					else 
					{
					}
				}
				else 
				{
					// Idle: an attack is cancelled only when the normal target is gone or no
					// longer tagged "Monster".
					if(m_trgtMon == null || m_trgtMon.tag != "Monster")
					{
						m_bAttack = false;
                        if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
						m_animator.SetBool("IsAttack", m_bAttack);
					}

					m_bMove = false;
					m_animator.SetBool("IsMove", m_bMove);
				}
			}
		}
        else
        {
            // Keeps the agent halted every frame while dead, finished or stopped, overriding any
            // destination set meanwhile.
            m_navMeshAgent.Stop(true);
        }

        // Cooldown time accrues every frame, including while dead or crowd-controlled.
        m_heroVO.AddSkillCoolTime(Time.deltaTime);
		
		// Animation speed follows the active state. Attack01 plays at 1 + TotalBuffAttackSpeed, so
		// a 0.2 buff gives 1.2x; Run plays at 1 + TotalBuffMoveSpeed; any other state plays at 1x.
		AnimatorStateInfo nxtStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
        if(nxtStateInfo.nameHash == m_nAtkState)
		{
            m_animator.speed = 1.0f + m_heroVO.TotalBuffAttackSpeed;
		}
		else if(nxtStateInfo.nameHash == m_nMvState)
		{
            // The agent speed is reset from MoveSpeed each frame the Run state is active, so
            // changes to MoveSpeed take effect during the run.
            m_navMeshAgent.speed = m_heroVO.MoveSpeed;
            m_animator.speed = 1.0f + m_heroVO.TotalBuffMoveSpeed;
		}
		else
		{
			m_animator.speed = 1.0f;
		}
    }
    
    /// <summary>
    /// Runs after all Update calls so the HP bar, run effect and status text follow the summon's
    /// final position in this frame.
    /// </summary>
    public void LateUpdate()
    {
		Vector3 v3MonPos = transform.position;
		
        if(m_trnfHpBar != null)
        {
            // Only x and z follow the summon; the bar keeps the height it was spawned at.
            m_trnfHpBar.transform.position = new Vector3(v3MonPos.x, m_trnfHpBar.position.y, v3MonPos.z);
        }
        
        if(m_trnfRunEff != null)
        {
            m_trnfRunEff.transform.position = new Vector3(v3MonPos.x, m_trnfRunEff.position.y, v3MonPos.z);
        }

        if(m_trnfTxt != null)
        {
            // The status text is placed one unit above pos_top, looked up again every frame.
            m_trnfTxt.position = new Vector3(v3MonPos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3MonPos.z);
        }
    }

    /// <summary>
    /// Turns toward or chases gmObj. sTyp "A" sets it as the normal target and any other value as
    /// the skill target. gmObj must carry CMonster or, failing that, CFreeMonster.
    /// </summary>
    void AttackMonster(String sTyp, GameObject gmObj, float fRng)
    {
        if(sTyp == "A")
        {
            TargetMonster = gmObj;
        }
        else
        {
            m_trgtSkMon = gmObj;
        }

		Vector3 v3MonPos = transform.position;
		
        CMonster monster = gmObj.GetComponent<CMonster>();
        if(monster != null) 
        {
            // In range when within fRng + ReviseRange: the summon stops, faces the target and
            // leaves IsMove off.
            if(Vector3.Distance(gmObj.transform.position, v3MonPos) <= fRng + monster.ReviseRange)
            {
                m_navMeshAgent.Stop(true);
                transform.LookAt(gmObj.transform.position);
                m_bMove = false;
                m_animator.SetBool("IsMove", m_bMove);
            }
            else
            {
                m_bMove = true;
                Debug.Log("AttackMonster :: Run go monster " + Time.time);
                m_animator.SetBool("IsMove", m_bMove);
                m_navMeshAgent.SetDestination(gmObj.transform.position);
                // The chase stops at fRng without ReviseRange. With fRng 2 and ReviseRange 1, an
                // agent that arrives at 2 units is already inside the 3-unit in-range test used
                // here.
                m_navMeshAgent.stoppingDistance = fRng;
            }
        }
        else
        {
            CFreeMonster freeMon = gmObj.GetComponent<CFreeMonster>();
            if(Vector3.Distance(gmObj.transform.position, v3MonPos) <= fRng + freeMon.ReviseRange)
            {
                m_navMeshAgent.Stop(true);
                transform.LookAt(gmObj.transform.position);
                m_bMove = false;
                m_animator.SetBool("IsMove", m_bMove);
            }
            else
            {
                m_bMove = true;
                Debug.Log("AttackMonster :: Run go monster " + Time.time);
                m_animator.SetBool("IsMove", m_bMove);
                m_navMeshAgent.SetDestination(gmObj.transform.position);
                m_navMeshAgent.stoppingDistance = fRng;
            }
        }
    }

    /// <summary>
    /// Tries auto skills every 0.5 to 1.5 seconds for the summon's whole life, pausing its attempts
    /// while dead, finished or crowd-controlled.
    /// </summary>
    IEnumerator PlayAutoSkill()
    {
        while(true)
        {
            float fRnd = UnityEngine.Random.Range(0.5f, 1.5f);
            yield return new WaitForSeconds(fRnd);

            if(!m_bDead && !m_bFinish && !m_bStop)
            {
				if(m_bStart)
				{
                	// Range with ints excludes the upper bound, so the first attempt picks an
                	// index from 0 to Count-1.
                	int nRnd = UnityEngine.Random.Range(0, m_heroVO.SkillList.Count);
					m_bStart = false;
                	UseAutoSkill(nRnd);
				}
				else 
				{
					// Later ticks try skills in list order; once one is accepted,
					// SelectedSkillIndex is no longer -1 and the remaining calls in that tick
					// return at once, so lower indices get the first chance.
					for(int i=0;i<m_heroVO.SkillList.Count;i++)
                	{
						UseAutoSkill(i);
					}
				}
			}
		}
    }
    
    /// <summary>
    /// Decides whether skill nIdx can start now. It sets SelectedSkillIndex tentatively and sets it
    /// back to -1 when the cooldown has not elapsed, a buff stat is unsupported, or a targeted
    /// skill has no target.
    /// </summary>
    void UseAutoSkill(int nIdx)
    {
        // Only one skill may be pending; AnimationEndHandler or a rejection below must reset the
        // index to -1 before another skill can be chosen.
        if(m_heroVO.SelectedSkillIndex != -1)
        {
			Debug.Log("UseAutoSkill :: Cannot use skill!!!! : " + Time.time);
            return; 
        }

        // Clears any stale skill request on the Animator before a new one is considered.
        m_animator.SetInteger("SkillIdx", -1);
        m_bSkill = false;

        // A heal is skipped while it would overfill HP. With HealthPoint 1000 and skillAttackPoint
        // 0.3, the gain is 300, so the heal is tried only at 700 HP or less.
        if(m_heroVO.SkillList[nIdx].skillType == "H")
        {
            float fInc = m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
            if(m_heroVO.CurrentHealthPoint + fInc > m_heroVO.HealthPoint) 
            {
                return;
            }
        }

        // The index is set before the cooldown and type checks, which read m_heroVO's current
        // skill.
        m_heroVO.SelectedSkillIndex = nIdx;

        // Cooldown is ready when the accumulated time fed by Update reaches the skill's cool-down
        // time.
        if(m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime)
        {
            // Buffs are accepted only for the stats D, A, S and C, the same cases
            // SkillAttackHandler applies and RemoveBuff resets.
            if(m_heroVO.SkillType == "B")
            {
                bool bOk = false;

                switch(m_heroVO.Stat)
                {
                    case "D":
                    case "A":
                    case "S":
                    case "C":
                        bOk = true;
                        break;
                }
                
                if(bOk)
                {
                    // Buffs and heals drop both targets, which routes Update into its in-place
                    // self-cast branch.
                    m_trgtMon = null;
                    m_trgtSkMon = null;
                    m_navMeshAgent.Stop(true);
                }
                else 
                {
                    m_heroVO.SelectedSkillIndex = -1;
                }
            }
            else if(m_heroVO.SkillType == "H")
            {
                m_trgtMon = null;
                m_trgtSkMon = null;
                m_navMeshAgent.Stop(true);
            }
            else if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" 
                    || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
            {
                // Targeted skill types need a live normal target; it is handed to AttackMonster as
                // the skill target, to be approached within SkillRange.
                GameObject gmObj = null;
                if(m_trgtMon != null && m_trgtMon.tag == "Monster")
                {
                    gmObj = m_trgtMon;
                }
                if(gmObj != null)
                {
                    m_bAttack = false;
                    if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					Debug.Log("Attack stop 6");
                    AttackMonster("S", gmObj, m_heroVO.SkillRange);
                }
                else
                {
                    m_heroVO.SelectedSkillIndex = -1;
                }
            }
        }
        else 
        {
            m_heroVO.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// Linear scan over every object tagged "Monster"; returns null when there are none.
    /// </summary>
    GameObject GetMinDistMonster()
    {
        GameObject[] gmObjMons = GameObject.FindGameObjectsWithTag("Monster");
        
        // Start value for the minimum; monsters farther than 10000000 units are never chosen.
        float fMinDist = 10000000.0f;
        GameObject gmObjChoice = null;
        
        foreach(GameObject mon in gmObjMons)
        {
            if(mon.tag == "Monster")
            {
	            float fDist = Vector3.Distance(this.transform.position, mon.transform.position);
	            // Using <= means that of two monsters at the same distance, the one later in the
	            // array wins.
	            if(fDist <= fMinDist)
	            {
	                gmObjChoice = mon;
	                fMinDist = fDist;
	            }
            }
        }
        
        return gmObjChoice;
    }

    /// <summary>
    /// Shows a single status text above the model for 3 seconds; sTxt may carry NGUI colour tags
    /// such as the [FF3C00]…[-] pairs used by the callers.
    /// </summary>
    void TextEffect(String sTxt) 
    {
        if(m_trnfTxt != null) Destroy(m_trnfTxt.gameObject);
        
        // The text and outline are written onto the prefab's label before cloning, so the clone is
        // created already showing sTxt.
        UILabel uiLabel = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = sTxt;
        uiLabel.effectStyle = UILabel.Effect.Outline;
        uiLabel.effectColor = new Color(255.0f, 255.0f, 255.0f);
        uiLabel.effectDistance = new Vector2(2.0f, 2.0f);

        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);

        // Destroyed after 3 seconds, or earlier when the next TextEffect replaces it.
        Destroy(m_trnfTxt.gameObject, 3.0f);
    }
    
    /// <summary>
    /// Spawns a floating heal number that tweens from 0.5 to 4.5 units above pos_top and is
    /// destroyed after 1.6 seconds.
    /// </summary>
    void HealEffect(float fHeal)
    {
        UILabel uiLabel = m_trnfHealPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = fHeal.ToString();
        Transform trnfHeal = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        trnfHeal.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
        
        // The tween endpoints are world positions taken at spawn time, so the number does not
        // follow the summon afterwards.
        TweenPosition ts = trnfHeal.GetComponent<TweenPosition>();
        ts.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        ts.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
        
        Destroy(trnfHeal.gameObject, 1.6f);
    }
    
    /// <summary>
    /// Same floating number as HealEffect with the damage prefab; callers pass whole numbers, so no
    /// decimals appear.
    /// </summary>
    void DamageEffect(float fDmg)
    {
        UILabel uiLabel = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = fDmg.ToString();
        Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
        
        TweenPosition ts = trnfDmg.GetComponent<TweenPosition>();
        ts.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        ts.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
        
        Destroy(trnfDmg.gameObject, 1.6f);
    }
    
    /// <summary>
    /// Cancels the attack flag, effect and animation without touching the targets or the agent.
    /// </summary>
    public void StopAttack()
    {
        m_bAttack = false;
        if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
        m_animator.SetBool("IsAttack", m_bAttack);
        Debug.Log("Stop Attack 7");
    }
    
    /// <summary>
    /// Applies a basic monster hit to this summon: it rolls a critical, reduces damage by defence,
    /// adds the attribute bonus, subtracts HP and runs DamageProcess.
    /// </summary>
    public void Damaged(GameObject gmObjMon)
    {
        if(gmObjMon.tag == "Monster")
        {
            CMonster mon = gmObjMon.GetComponent<CMonster>();
            if(mon != null)
            {
                float fDamage = mon.Ap;
                // Random.Range(1, 100) is compared with CriticalRatio × 100. A ratio of 0.25 gives
                // a limit of 25, so about 24 of every 99 rolls are critical.
                if(UnityEngine.Random.Range(1.0f, 100.0f) <= mon.Monster.CriticalRatio * 100.0f)
                {
                    // A critical hit doubles the raw damage before defence is applied.
                    fDamage *= 2.0f;
                    Transform trnfCriticalEff = Instantiate(m_heroVO.CriticalEffect, transform.position, transform.rotation) as Transform;
                    Destroy(trnfCriticalEff.gameObject, 1.0f);
                    // PlaySoundHandler has no case for 60, so this call only resets the volume to
                    // 1.
                    PlaySoundHandler(60);
	            	Camera.main.SendMessage("OnShakeCamera");

                    Transform m_trnfText = Instantiate(m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
                    TweenPosition ts = m_trnfText.GetComponent<TweenPosition>();
                    ts.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
                    ts.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
                    Destroy(m_trnfText.gameObject, 1.0f);
                }
                // Defence scales damage by K / (K + DefencePoint) with K = 8 × MaxEnchant ×
                // EnchantLevel, worked in the operand types of those CHeroVO members; if the ratio
                // comes to 0.8, a 50-point hit becomes 40 after the int cast drops any fraction.
                int nDmg = (int)(fDamage * (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel / (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
                    
                // Attribute advantage: a monster of type t deals 10 percent more to a hero whose
                // type is (t + 2) mod 5; type 4 is strong against type 1, and 37 damage becomes 40
                // after truncation.
                if((mon.Monster.AttributeType + 2)%5 == m_heroVO.AttributeType)
                {
                    nDmg = (int)(nDmg * 1.1f);
                }
                
                if(mon.Monster.AttackedSoundEffect != null) audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
                // HP is reduced before the number is shown and before DamageProcess checks for
                // death.
                m_heroVO.AddHealthPoint(-nDmg);
                DamageEffect(nDmg);
                DamageProcess();
            }
            else
            {
                // CFreeMonster hits use the same critical and defence rules but no attribute
                // bonus.
                CFreeMonster freeMon = gmObjMon.GetComponent<CFreeMonster>();
                float fDamage = freeMon.Ap;
                if(UnityEngine.Random.Range(1.0f, 100.0f) <= freeMon.Monster.CriticalRatio * 100.0f)
                {
                    fDamage *= 2.0f;
                    Transform trnfCriticalEff = Instantiate(m_heroVO.CriticalEffect, transform.position, transform.rotation) as Transform;
                    Destroy(trnfCriticalEff.gameObject, 1.0f);
                    PlaySoundHandler(60);
	            	Camera.main.SendMessage("OnShakeCamera");

                    Transform m_trnfText = Instantiate(m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
                    TweenPosition ts = m_trnfText.GetComponent<TweenPosition>();
                    ts.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
                    ts.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
                    Destroy(m_trnfText.gameObject, 1.0f);
                }
                int nDmg = (int)(fDamage * (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel / (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
                
                if(freeMon.Monster.AttackedSoundEffect != null) audio.PlayOneShot(freeMon.Monster.AttackedSoundEffect);
                m_heroVO.AddHealthPoint(-nDmg);
                DamageEffect(nDmg);
                DamageProcess();
            }
        }
    }
    
    /// <summary>
    /// Damage variant with no critical roll and no attribute bonus, using only the monster's Ap and
    /// the defence factor.
    /// </summary>
    void Damaged2(CMonster mon)
    {
        int nDmg = (int)(mon.Ap * (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel / (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
        m_heroVO.AddHealthPoint(-nDmg);
        DamageEffect(nDmg);
        audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
        DamageProcess();
    }
    
    /// <summary>
    /// CFreeMonster overload of the same calculation.
    /// </summary>
    void Damaged2(CFreeMonster mon)
    {
        int nDmg = (int)(mon.Ap * (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel / (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
        m_heroVO.AddHealthPoint(-nDmg);
        DamageEffect(nDmg);
        audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
        DamageProcess();
    }

    /// <summary>
    /// Forces the death state without damage: it empties and hides the bar, plays the death voice
    /// and stops the agent, but does not notify monsters as DamageProcess does.
    /// </summary>
    public void StopAndFinish()
    {
        UISlider uiHpSlider = null;
        if(m_trnfHpBar != null)
        {
            uiHpSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }

        if(m_trnfHpBar != null)
        {
            uiHpSlider.value = 0.0f;
            uiHpSlider.alpha = 0.0f;
        }

        // Sound id 4 is the hero's death voice.
        PlaySoundHandler(4);

        m_bDead = true;
        m_animator.SetBool("IsDead", m_bDead);
        m_navMeshAgent.Stop(true);

    }

    /// <summary>
    /// Ends the fight with the finish animation and, after half a second, turns the summon to face
    /// the camera.
    /// </summary>
    public void Finish()
    {
        m_bFinish = true;
        m_animator.SetBool("IsFinish", m_bFinish);
        StartCoroutine("SummonCeremony");
        m_navMeshAgent.Stop(true);
    }

    /// <summary>
    /// Waits 0.5 seconds so the turn happens after the finish animation has begun.
    /// </summary>
    IEnumerator SummonCeremony()
    {
        yield return new WaitForSeconds(0.5f);
        // The camera's height is replaced with the summon's own, so the summon turns only around
        // the vertical axis.
        transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
    }

    /// <summary>
    /// Shared follow-up to every hit: it refreshes the HP bar or, on the first drop to 0 or below,
    /// switches the summon to dead.
    /// </summary>
    void DamageProcess()
    {
        UISlider uiHpSlider = null;
        if(m_trnfHpBar != null)
        {
            uiHpSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }

        // The m_bDead guard makes the death sequence run once, even when damage-over-time ticks
        // keep arriving.
        if(!m_bDead)
        {
            if(m_heroVO.CurrentHealthPoint <= 0.0f)
            {
                // Stops any area-skill waves still running, because StartSkillAttack was started
                // by name.
                StopCoroutine("StartSkillAttack");

                if(m_trnfHpBar != null)
                {
                    uiHpSlider.value = 0.0f;
                    uiHpSlider.alpha = 0.0f;
                }

                // Every object tagged "Monster" receives StopSummonAttack so that monsters stop
                // attacking the dead summon.
                GameObject[] gmObjMons = GameObject.FindGameObjectsWithTag("Monster");
                foreach(GameObject mon in gmObjMons)
                {
                    if(mon.tag == "Monster")
                    {
                        Debug.Log("StopSummonAttackStopSummonAttackStopSummonAttack");
                        mon.SendMessage("StopSummonAttack");
                    }
                }
                	
                PlaySoundHandler(4);

                m_bDead = true;
                m_animator.SetBool("IsDead", m_bDead);
                m_navMeshAgent.Stop(true);
            }
            else if(m_trnfHpBar != null) 
            {
                // While alive, the bar shows the current health ratio after each hit.
                uiHpSlider.value = m_heroVO.CurrentHealthRatio;
            }
        }
    }

    /// <summary>
    /// Applies a monster skill hit: it spawns the hit effects at pos_damage, deals scaled damage
    /// and then, by skillType, applies a stat debuff ("D"), a damage-over-time effect ("T") or a
    /// crowd-control lock ("S").
    /// </summary>
    public void SkillDamaged(SkillAttackObject sklAtkObj)
    {
        if(sklAtkObj.gmObject.tag == "Monster")
        {
            CMonster mon = sklAtkObj.gmObject.GetComponent<CMonster>();

            if(mon != null)
            {
                // Hit effects spawn at the model's pos_damage anchor; the skill-specific effect
                // lasts 3 seconds and the general one 2.
                Transform trnfAttackedPos = m_trnfChar.Find("pos_damage");
                                                
                int nDestroyTime = 2;
                if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
                {
                    Transform trnfEff = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
                    Destroy(trnfEff.gameObject, 3.0f);
                }
                if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
                {
                    Transform trnfEff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
                    Destroy(trnfEff.gameObject, nDestroyTime);
                }
                    
                // Skill damage is AttackTotalPoint × skillAttackPoint × the defence factor; 200 ×
                // 1.5 with a factor of 0.8 gives 240.
                int nDmg = (int)(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel / (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
                
                if((mon.Monster.AttributeType + 2)%5 == m_heroVO.AttributeType)
                {
                    nDmg = (int)(nDmg * 1.1f);
                }
                
                // Damage and the death check run before the debuff, so a killing hit still applies
                // its debuff state.
                m_heroVO.AddHealthPoint(-nDmg);

                DamageEffect(nDmg);
                DamageProcess();

                // Stat debuffs replace each other: restarting the named coroutine means only the
                // newest duration is counted down before the value returns to 0.
                if(sklAtkObj.skillVO.skillType == "D")
                {
                    if(sklAtkObj.skillVO.stat == "A")
                    {
                        StopCoroutine("StartDebuffAttack");
                        m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
                        m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfDebufAtk.parent = m_trnfChar;
                        // Each debuff visual removes itself after effectTime, independently of the
                        // timer coroutine.
                        Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Pow Down![-]");

                        // The duration must be stored before StartCoroutine, because the coroutine
                        // reads it when it starts.
                        m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
                        StartCoroutine("StartDebuffAttack");
                    }
                    else if(sklAtkObj.skillVO.stat == "D")
                    {
                        StopCoroutine("StartDebuffDefense");
                        m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
                        m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfDebufDef.parent = m_trnfChar;
                        Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Def Down![-]");

                        m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
                        StartCoroutine("StartDebuffDefense");
                    }
                    else if(sklAtkObj.skillVO.stat == "S")
                    {
                        StopCoroutine("StartDebuffAttackSpeed");
                        m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
                        m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfDebufAtkSpd.parent = m_trnfChar;
                        Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Atk Spd Down![-]");

                        m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
                        StartCoroutine("StartDebuffAttackSpeed");
                    }
                }
                else if(sklAtkObj.skillVO.skillType == "T")
                {
                    // Damage over time lasts effectTime / 0.5 ticks. A poison with effectTime 3,
                    // AttackTotalPoint 100 and incRatio 0.5 gives 6 ticks of ceil(50 / 6) = 9.
                    if(sklAtkObj.skillVO.stat == "P")
                    {
                        // A new poison overwrites the tick count and damage, so a running loop
                        // continues with the new values; a loop is started only when none was
                        // running (old count 0).
                        int nPosnCntTmp = m_nPosnCnt;
                        m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                        m_nPosnDmg = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt);
                        if(nPosnCntTmp == 0) StartCoroutine("ProcessPoison");
                        
						Debug.Log("ProcessPoison : " + Time.time);

                        // The visual is created only when absent; ProcessPoison removes it when
                        // the count runs out.
                        if(m_trnfPosn == null)
                        {
                            m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfPosn.parent = m_trnfChar;
                        }
						TextEffect("[FF3C00]Poison![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "B")
                    {
                        int nBldCntTmp = m_nBldCnt;
                        m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                        m_nBldDmg = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt);
                        if(nBldCntTmp == 0) StartCoroutine("ProcessBlood");

						Debug.Log("ProcessBlood : " + Time.time);

                        if(m_trnfBld == null)
                        {
                            m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfBld.parent = m_trnfChar;
                        }
						TextEffect("[FF3C00]Bleed![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "F")
                    {
                        int nFireCntTmp = m_nFireCnt;
                        m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                        m_nFireDmg = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt);
                        if(nFireCntTmp == 0) StartCoroutine("ProcessFire");
                        
						Debug.Log("ProcessFire : " + Time.time);

                        if(m_trnfFire == null)
                        {
                            m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfFire.parent = m_trnfChar;
                        }
						TextEffect("[FF3C00]Burn![-]");
                    }
                }
                else if(sklAtkObj.skillVO.skillType == "S")
                {
                    // Every crowd-control skill locks the AI by setting m_bStop; it is cleared
                    // only after every stun, ice, panic and shock visual is gone.
                    m_bStop = true;

                    Transform trnfTop = m_trnfChar.Find("pos_top");

                    if(sklAtkObj.skillVO.stat == "S")
                    {
                        // A repeated stun reuses the existing visual but starts another timer and
                        // raises the count, so the effect lasts until the last timer ends.
                        if(m_trnfStun == null)
                        {
                            m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z), transform.rotation) as Transform;
                            m_trnfStun.parent = m_trnfChar;
                        }
                        // The timer is started by name with effectTime as its argument, in
                        // seconds.
                        StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
                        m_nStunCnt++;
						TextEffect("[FF3C00]Stunned![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "I")
                    {
                        if(m_trnfIce == null)
                        {
                            m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfIce.parent = m_trnfChar;
                        }
                        StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
                        m_nIceCnt++;
						TextEffect("[FF3C00]Frozen![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "P")
                    {
                        if(m_trnfPanic == null)
                        {
                            m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfPanic.parent = m_trnfChar;
                        }
                        StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
                        m_nPanicCnt++;
						TextEffect("[FF3C00]Fear![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "L")
                    {
                        if(m_trnfElcStk == null)
                        {
                            m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                            m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                        }
                        StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
                        m_nEShkCnt++;
						TextEffect("[FF3C00]Shock![-]");
                    }
                    
                    // Halts the agent and clears the move, attack and damage animations at once so
                    // the summon stands still while locked.
                    m_navMeshAgent.Stop(true);
                    m_bMove = false;
                    m_bAttack = false;
                    if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                    m_bDamage = false;
                    m_animator.SetBool("IsMove", m_bMove);
                    m_animator.SetBool("IsAttack", m_bAttack);
                    m_animator.SetBool("IsDamage", m_bDamage);
                }
            }
            else
            {
                // CFreeMonster skill hits follow the same branches, without the attribute bonus.
                CFreeMonster freeMon = sklAtkObj.gmObject.GetComponent<CFreeMonster>();

                Transform trnfAttackedPos = m_trnfChar.Find("pos_damage");
                                                
                int nDestroyTime = 2;
                if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
                {
                    Transform trnfEff = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
                    Destroy(trnfEff.gameObject, 3.0f);
                }
                if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
                {
                    Transform trnfEff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
                    Destroy(trnfEff.gameObject, nDestroyTime);
                }
                    
                // Same skill damage formula, using CFreeMonster's AttackTotalPoint.
                int nDmg = (int)(freeMon.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel / (8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
                
                m_heroVO.AddHealthPoint(-nDmg);

                DamageEffect(nDmg);
                DamageProcess();

                if(sklAtkObj.skillVO.skillType == "D")
                {
                    if(sklAtkObj.skillVO.stat == "A")
                    {
                        StopCoroutine("StartDebuffAttack");
                        m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
                        m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfDebufAtk.parent = m_trnfChar;
                        Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Pow Down![-]");

                        m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
                        StartCoroutine("StartDebuffAttack");
                    }
                    else if(sklAtkObj.skillVO.stat == "D")
                    {
                        StopCoroutine("StartDebuffDefense");
                        m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
                        m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfDebufDef.parent = m_trnfChar;
                        Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Def Down![-]");

                        m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
                        StartCoroutine("StartDebuffDefense");
                    }
                    else if(sklAtkObj.skillVO.stat == "S")
                    {
                        StopCoroutine("StartDebuffAttackSpeed");
                        m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
                        m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfDebufAtkSpd.parent = m_trnfChar;
                        Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Atk Spd Down![-]");

                        m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
                        StartCoroutine("StartDebuffAttackSpeed");
                    }
                }
                else if(sklAtkObj.skillVO.skillType == "T")
                {
                    if(sklAtkObj.skillVO.stat == "P")
                    {
                        int nPosnCntTmp = m_nPosnCnt;
                        m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                        m_nPosnDmg = (int)Mathf.Ceil(freeMon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt);
                        if(nPosnCntTmp == 0) StartCoroutine("ProcessPoison");
                        
						Debug.Log("ProcessPoison : " + Time.time);

                        if(m_trnfPosn == null)
                        {
                            m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfPosn.parent = m_trnfChar;
                        }
						TextEffect("[FF3C00]Poison![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "B")
                    {
                        int nBldCntTmp = m_nBldCnt;
                        m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                        m_nBldDmg = (int)Mathf.Ceil(freeMon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt);
                        if(nBldCntTmp == 0) StartCoroutine("ProcessBlood");

						Debug.Log("ProcessBlood : " + Time.time);

                        if(m_trnfBld == null)
                        {
                            m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfBld.parent = m_trnfChar;
                        }
						TextEffect("[FF3C00]Bleed![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "F")
                    {
                        int nFireCntTmp = m_nFireCnt;
                        m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                        m_nFireDmg = (int)Mathf.Ceil(freeMon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt);
                        if(nFireCntTmp == 0) StartCoroutine("ProcessFire");
                        
						Debug.Log("ProcessFire : " + Time.time);

                        if(m_trnfFire == null)
                        {
                            m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfFire.parent = m_trnfChar;
                        }
						TextEffect("[FF3C00]Burn![-]");
                    }
                }
                else if(sklAtkObj.skillVO.skillType == "S")
                {
                    m_bStop = true;

                    Transform trnfTop = m_trnfChar.Find("pos_top");

                    if(sklAtkObj.skillVO.stat == "S")
                    {
                        if(m_trnfStun == null)
                        {
                            m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z), transform.rotation) as Transform;
                            m_trnfStun.parent = m_trnfChar;
                        }
                        StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
                        m_nStunCnt++;
						TextEffect("[FF3C00]Stunned![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "I")
                    {
                        if(m_trnfIce == null)
                        {
                            m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfIce.parent = m_trnfChar;
                        }
                        StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
                        m_nIceCnt++;
						TextEffect("[FF3C00]Frozen![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "P")
                    {
                        if(m_trnfPanic == null)
                        {
                            m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                            m_trnfPanic.parent = m_trnfChar;
                        }
                        StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
                        m_nPanicCnt++;
						TextEffect("[FF3C00]Fear![-]");
                    }
                    else if(sklAtkObj.skillVO.stat == "L")
                    {
                        if(m_trnfElcStk == null)
                        {
                            m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                            m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                        }
                        StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
                        m_nEShkCnt++;
						TextEffect("[FF3C00]Shock![-]");
                    }
                    
                    m_navMeshAgent.Stop(true);
                    m_bMove = false;
                    m_bAttack = false;
                    if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                    m_bDamage = false;
                    m_animator.SetBool("IsMove", m_bMove);
                    m_animator.SetBool("IsAttack", m_bAttack);
                    m_animator.SetBool("IsDamage", m_bDamage);
                }
            }
        }
    }

    /// <summary>
    /// Damage-over-time loop: every 0.5 seconds it deals m_nPosnDmg while ticks remain, then
    /// removes the visual and exits. SkillDamaged may reset the count while the loop runs.
    /// </summary>
    IEnumerator ProcessPoison()
    {
        while(true)
        {
            // The count is checked before waiting, so after the last tick the loop exits on its
            // next pass without waiting again.
            if(m_nPosnCnt == 0)
            {
                // DestroyImmediate makes m_trnfPosn compare equal to null right away, so the next
                // poison hit creates a fresh visual.
                DestroyImmediate(m_trnfPosn.gameObject);
                m_nPosnDmg = 0;
                break;
            }

            yield return new WaitForSeconds(0.5f);
		    // The post-decrement ticks while the count is above 0; a count of 6 gives 6 ticks over
		    // 3 seconds and leaves the count at 0.
		    if(m_nPosnCnt-- > 0)
            {
                m_heroVO.AddHealthPoint(-1 * m_nPosnDmg);
                DamageEffect(m_nPosnDmg);
                DamageProcess();
            }
		}
    }

    /// <summary>
    /// Same tick loop as ProcessPoison for bleed, using m_nBldCnt and m_nBldDmg.
    /// </summary>
    IEnumerator ProcessBlood()
    {
        while(true)
        {
            if(m_nBldCnt == 0)
            {
                DestroyImmediate(m_trnfBld.gameObject);
                m_nBldDmg = 0;
                break;
            }
            yield return new WaitForSeconds(0.5f);
		    if(m_nBldCnt-- > 0)
            {
                m_heroVO.AddHealthPoint(-1 * m_nBldDmg);
                DamageEffect(m_nBldDmg);
                DamageProcess();
            }
		}
    }
    
    /// <summary>
    /// Same tick loop as ProcessPoison for burn, using m_nFireCnt and m_nFireDmg.
    /// </summary>
    IEnumerator ProcessFire()
    {
        while(true)
        {
            if(m_nFireCnt == 0)
            {
                DestroyImmediate(m_trnfFire.gameObject);
                m_nFireDmg = 0;
                break;
            }
            yield return new WaitForSeconds(0.5f);
		    if(m_nFireCnt-- > 0)
            {
                m_heroVO.AddHealthPoint(-1 * m_nFireDmg);
                DamageEffect(m_nFireDmg);
                DamageProcess();
            }
		}
    }

    /// <summary>
    /// Counts the crowd-control visuals still alive (stun, ice, panic, shock); zero means no lock
    /// remains.
    /// </summary>
    int GetStunCount()
    {
        int nTotal = 0;
        if(m_trnfStun != null) nTotal++;
        if(m_trnfIce != null) nTotal++;
        if(m_trnfPanic != null) nTotal++;
        if(m_trnfElcStk != null) nTotal++;

        return nTotal;
    }

    /// <summary>
    /// One timer per stun application: it stops the run animation, waits nSec seconds, then drops
    /// the count and removes the visual when no stun timers remain.
    /// </summary>
    IEnumerator ProcessStun(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        
        yield return new WaitForSeconds(nSec);
        
        // Overlapping stuns at t=0 and t=2, each 3 seconds long, raise the count to 2; at t=3 it
        // falls to 1 and the visual stays, and at t=5 it reaches 0 and the visual is removed.
        m_nStunCnt--;
        if(m_nStunCnt <= 0)
        {
            if(m_trnfStun != null)
            {
                Destroy(m_trnfStun.gameObject);
                m_trnfStun = null;
            }

            // The lock is released only when no other crowd-control visual is still present.
            if(GetStunCount() == 0)
            {
                m_bStop = false;
            }
        }
    }

    /// <summary>
    /// Timer for frozen, following the same count and release rules as ProcessStun.
    /// </summary>
    IEnumerator ProcessIce(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        
        yield return new WaitForSeconds(nSec);
        
        m_nIceCnt--;
        if(m_nIceCnt <= 0)
        {
            if(m_trnfIce != null)
            {
                Destroy(m_trnfIce.gameObject);
                m_trnfIce = null;
            }

            if(GetStunCount() == 0)
            {
                m_bStop = false;
            }
        }
    }

    /// <summary>
    /// Timer for panic, following the same count and release rules as ProcessStun.
    /// </summary>
    IEnumerator ProcessPanic(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        
        yield return new WaitForSeconds(nSec);
        
        m_nPanicCnt--;
        if(m_nPanicCnt <= 0)
        {
            if(m_trnfPanic != null)
            {
                Destroy(m_trnfPanic.gameObject);
                m_trnfPanic = null;
            }

            if(GetStunCount() == 0)
            {
                m_bStop = false;
            }
        }
    }

    /// <summary>
    /// Timer for shock, following the same count and release rules as ProcessStun.
    /// </summary>
    IEnumerator ProcessEShock(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        
        yield return new WaitForSeconds(nSec);
        
        m_nEShkCnt--;
        if(m_nEShkCnt <= 0)
        {
            if(m_trnfElcStk != null)
            {
                // The shock visual is parented under pos_middle and is removed immediately instead
                // of at the end of the frame.
                DestroyImmediate(m_trnfElcStk.gameObject);
                m_trnfElcStk = null;
            }

            if(GetStunCount() == 0)
            {
                m_bStop = false;
            }
        }
    }

    /// <summary>
    /// Clears the attack debuff after m_nDebufAtkTm seconds; SkillDamaged stops and restarts this
    /// coroutine on each new attack debuff.
    /// </summary>
    IEnumerator StartDebuffAttack()
    {
        yield return new WaitForSeconds(m_nDebufAtkTm);
        m_heroVO.DebuffAttack = 0.0f;
    }
    
    /// <summary>
    /// Clears the defence debuff after m_nDebufDefTm seconds.
    /// </summary>
    IEnumerator StartDebuffDefense()
    {
        yield return new WaitForSeconds(m_nDebufDefTm);
        m_heroVO.DebuffDefense = 0.0f;
    }
    
    /// <summary>
    /// Clears the attack-speed debuff after m_nDebufAtkSpdTm seconds.
    /// </summary>
    IEnumerator StartDebuffAttackSpeed()
    {
        yield return new WaitForSeconds(m_nDebufAtkSpdTm);
        m_heroVO.DebuffAttackSpeed = 0.0f;
    }

    /// <summary>
    /// After a short 0.01-second delay, it picks the next target: the pending skill target if it is
    /// still a monster, otherwise the nearest monster.
    /// </summary>
    IEnumerator GoNext()
    {
        yield return new WaitForSeconds(0.01f);

        // While crowd-controlled, the summon only resets its animation flags and picks no target.
        if(m_bStop)
        {
            m_bMove = false;
            m_bAttack = false;
            if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
            m_bDamage = false;
            m_animator.SetBool("IsMove", m_bMove);
            m_animator.SetBool("IsAttack", m_bAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
        }
        else if(m_heroVO.SelectedSkillIndex == -1)
        {
            m_heroVO.SelectedSkillIndex = -1;
            GameObject gmObj = null;
            // The skill target is consumed here and becomes the normal target through
            // AttackMonster("A", ...).
            if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
            {
                gmObj = m_trgtSkMon;
                m_trgtSkMon = null;
            }
            else 
            {
                // With no skill target, the nearest monster is chosen; when none exist, gmObj
                // stays null and nothing happens.
                gmObj = GetMinDistMonster();
            }

            if(gmObj != null)
            {
                AttackMonster("A", gmObj, m_heroVO.AttackRange);
				Debug.Log("GoNext :: AttackMonster");
            }
        }
    }
    
    /// <summary>
    /// Fires the pending skill at its hit moment: it resets the cooldown, marks the skill used and
    /// shakes the camera, then branches on SkillType for area attacks, buffs (B) or heals (H).
    /// </summary>
    public override void SkillAttackHandler()
    {
		Debug.Log("SkillAttackHandler :: Start : " + Time.time);
        
        // Returns early when no skill is pending, so a stray event after AnimationEndHandler
        // cleared the skill does nothing.
        if(m_heroVO.SelectedSkillIndex == -1) 
        {
            Debug.Log("SkillAttackHandler :: no skill Selected");
            return;
        }

        if(m_heroVO.SelectedSkillIndex > -1)
        {
            // The cooldown restarts here, at the hit moment, not when UseAutoSkill accepted the
            // skill.
            m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex);
            m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);
            Camera.main.SendMessage("OnShakeCamera");
        
            if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" 
                    || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
            {
                Vector3 v3 = transform.position;
                Vector3 v3Target = transform.position;

                // SkillEffect2Position 0 uses ground positions and 1 uses pos_middle anchors.
                // SkillEffect2Object "P" places the effect on the summon (v3Target), and any other
                // value places it on the skill target (v3), or on the summon when there is no
                // target.
                switch(m_heroVO.SkillEffect2Position)
                {
                    case 0:
                        if(m_heroVO.SkillEffect2Object == "P")
                        {
                            v3Target = transform.position;
                        }
                        else 
                        {
                            if(m_trgtSkMon == null) v3 = transform.position;
                            else v3 = m_trgtSkMon.transform.position;
                        }
                        break;
                    // For targets, pos_middle is read from CMonster's model, or from
                    // CFreeMonster's model when CMonster is absent.
                    case 1:
                        if(m_heroVO.SkillEffect2Object == "P")
                        {
                            v3Target = m_trnfChar.transform.Find("pos_middle").position;
                        }
                        else 
                        {
                            if(m_trgtSkMon == null) v3 = m_trnfChar.transform.Find("pos_middle").position;
                            else 
                            {
                                CMonster m = m_trgtSkMon.GetComponent<CMonster>();
                                if(m != null)
                                {
                                    v3 = m.trnfChar.transform.Find("pos_middle").position;
                                }
                                else 
                                {
                                    CFreeMonster fm = m_trgtSkMon.GetComponent<CFreeMonster>();
                                    v3 = fm.trnfChar.transform.Find("pos_middle").position;
                                }
                           }
                        }
                        break;
                }
                
                if(m_heroVO.SkillEffect2 != null)   // 이펙트
                {
                    Transform trnfSkillEff = null;
                    // "P" spawns the effect at v3Target, on the summon, and "M" at v3, on the
                    // target; either way it is destroyed after 3 seconds.
                    if(m_heroVO.SkillEffect2Object == "P")
                    {
                        trnfSkillEff = Instantiate(m_heroVO.SkillEffect2, v3Target, transform.rotation) as Transform;
                    }
                    else if(m_heroVO.SkillEffect2Object == "M")
                    {
                        trnfSkillEff = Instantiate(m_heroVO.SkillEffect2, v3, transform.rotation) as Transform;
                    }
                    Destroy(trnfSkillEff.gameObject, 3.0f);
                }

                if(m_heroVO.SkillProjectileEffect != null)  // 미사일
                {
                    // The projectile leaves from pos_bullet with a forward force of 50 and is
                    // destroyed after 1 second, whether or not it hits.
                    Transform trnfSkillProjEff = Instantiate(m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                    trnfSkillProjEff.rigidbody.AddForce(transform.forward * 50.0f);
                    Destroy(trnfSkillProjEff.gameObject, 1.0f);
                }

                // Area damage is applied by StartSkillAttack, centred on v3 or re-read from the
                // skill target on each wave.
                StartCoroutine("StartSkillAttack", v3);
            }
            else if(m_heroVO.SkillType == "B")  // 버프
			{
                Transform trnfBuff = null;
				Debug.Log("SkillAttackHandler :: Buff Start");
                // Each stat writes IncRatio into its buff field and spawns a visual that lasts
                // EffectTime; the "D" visual hangs from pos_middle and the others from the model.
                switch(m_heroVO.Stat)
                {
                    case "D":
                        m_heroVO.BuffDefence = m_heroVO.IncRatio;
                        trnfBuff = Instantiate(m_heroVO.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        trnfBuff.parent = m_trnfChar.Find("pos_middle");
                        Destroy(trnfBuff.gameObject, m_heroVO.EffectTime);
						TextEffect("[00EA37]Def Up![-]");
                        break;
                    case "A":
                        m_heroVO.BuffAttack = m_heroVO.IncRatio;
                        trnfBuff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfBuff.parent = m_trnfChar;
                        Destroy(trnfBuff.gameObject, m_heroVO.EffectTime);
						TextEffect("[00EA37]Pow Up![-]");
                        break;
                    case "S":
                        m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
                        trnfBuff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfBuff.parent = m_trnfChar;
                        Destroy(trnfBuff.gameObject, m_heroVO.EffectTime);
						TextEffect("[00EA37]Atk Spd Up![-]");
                        break;
                    case "C":
                        m_heroVO.BuffCritical = m_heroVO.IncRatio;
                        trnfBuff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfBuff.parent = m_trnfChar;
                        Destroy(trnfBuff.gameObject, m_heroVO.EffectTime);
						TextEffect("[00EA37]Crit Up![-]");
                        break;
                    default:
                        break;
                }
                
                // The buff value is reset only when a visual was created, that is, for one of the
                // four known stats.
                if(trnfBuff != null) StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
            }
            else if(m_heroVO.SkillType == "H")   // 힐
            {
                // A heal is skipped once HP is 0 or below.
                if(m_heroVO.CurrentHealthPoint > 0.0f)
                {
                    Transform trnfBuff = Instantiate(m_heroVO.SkillEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                    trnfBuff.parent = m_trnfChar.Find("pos_middle");
                    // The heal is HealthPoint × Character.skillAttack; a 1000-HP hero with 0.2
                    // gains 200.
                    float fHeal = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
                    m_heroVO.AddHealthPoint(m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
                    HealEffect((int)fHeal);
                    Destroy(trnfBuff.gameObject, m_heroVO.EffectTime);
                    // The bar is refreshed directly, because a heal does not go through
                    // DamageProcess.
                    UISlider uiHpSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    uiHpSlider.value = m_heroVO.CurrentHealthRatio;
					TextEffect("[00EA37]HP Recovery![-]");
                }
            }
        }
		Debug.Log("SkillAttackHandler :: End : " + Time.time);
    }
    
    /// <summary>
    /// Deals area damage in SkillCount waves: after SkillDelay it sends DamagedRange to every
    /// monster within skillDamageRange + ReviseRange + 0.5 of the centre, then waits SkillDuration
    /// between waves.
    /// </summary>
    IEnumerator StartSkillAttack(Vector3 v3)
    {
        // The skill is captured before the first yield, so the waves keep using it after
        // AnimationEndHandler resets SelectedSkillIndex.
        CSkillVO skillVO = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);

        // Each wave searches for monsters again, so monsters that arrive or die between waves are
        // counted or skipped.
        for(int i=0;i<skillVO.SkillCount;i++)
        {
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");

            foreach(GameObject mon in gmObjsMons)
            {
                float fDist = 0.0f;
                // "M" centres each wave on the skill target's current position, or on the summon
                // once the target is gone; "P" centres on the summon. Any other value leaves the
                // distance at 0, which puts every monster in range.
                if(skillVO.skillDamageObject == "M")
                {
                    if(m_trgtSkMon == null) v3 = transform.position;
                    else v3 = m_trgtSkMon.transform.position;
                    fDist = Vector3.Distance(v3, mon.transform.position);
                }
                else if(skillVO.skillDamageObject == "P")
                {
                    fDist = Vector3.Distance(transform.position, mon.transform.position);
                }

                CMonster monster = mon.GetComponent<CMonster>();
                if(monster != null)
                {
                    // With skillDamageRange 3 and ReviseRange 1, monsters up to 4.5 units from the
                    // centre are hit.
                    if(fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f)
                    {
                        // bTarget marks the skill's own target inside the DamagedRange message so
                        // the receiver can tell it apart from bystanders.
                        bool bTarget = false; 
                        if(m_trgtSkMon != null && m_trgtSkMon == mon) 
                        {
                            bTarget = true;
                        }

                        mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                    }
                }
                else
                {
                    CFreeMonster freeMon = mon.GetComponent<CFreeMonster>();
                    if(fDist <= skillVO.skillDamageRange + freeMon.ReviseRange + 0.5f)
                    {
                        bool bTarget = false; 
                        if(m_trgtSkMon != null && m_trgtSkMon == mon) 
                        {
                            bTarget = true;
                        }

                        mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                    }
                }
            }
            // The wait also follows the last wave, so the coroutine ends SkillDuration after the
            // final hit.
            yield return new WaitForSeconds(skillVO.SkillDuration);
        }    
    }
    
    /// <summary>
    /// Waits nTm seconds and then zeroes the buff named by sDv; unknown codes are ignored.
    /// </summary>
    IEnumerator RemoveBuff(String sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);

		Debug.Log("RemoveBuff :: ");

        switch(sDv)
        {
            case "D":
                m_heroVO.BuffDefence = 0.0f ;
                break;
            case "A":
                m_heroVO.BuffAttack = 0.0f ;
                break;
            case "S":
                m_heroVO.BuffAttackSpeed = 0.0f ;
                break;
            case "C":
                m_heroVO.BuffCritical = 0.0f ;
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Plays a sound by id: 0 run, 1 attack (only when the target is a monster), 2 hit, 3 skill
	/// (only while a skill is pending), 4 death voice, and 50 and 51 for the lose and win clips;
	/// unknown ids play nothing.
	/// </summary>
	public override void PlaySoundHandler(int nSnd) 
    {
		switch(nSnd)
        {
            case 0:
	            audio.PlayOneShot(m_heroVO.RunSoundEffect);
                break;
			// Attack and skill sounds play at volume 0.7, and the volume is set back to 1 at the
			// end of every call.
			case 1:
				audio.volume = 0.7f;
				if(m_trgtMon != null && m_trgtMon.tag == "Monster")
				{
					audio.PlayOneShot(m_heroVO.AttackSoundEffect);
				}
                break;
			case 2:
                audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
                break;
			case 3:
                audio.volume = 0.7f;
                if(m_heroVO.SelectedSkillIndex > -1)
                {
                    audio.PlayOneShot(m_heroVO.SkillSoundEffect);
                }
				break;
			case 4:
				audio.PlayOneShot(m_heroVO.DeathVoice);
				break;
			case 50:	// lose
				// Stops the main camera's AudioSource before playing the result clip loaded from
				// the sounds bundle.
				Camera.main.audio.Stop();
				audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
				break;
			case 51:	// win
				Camera.main.audio.Stop();

				if(audio == null) Debug.Log("audioaudioaudio is null");
				else if(m_bundleSnds == null) Debug.Log("m_bundleSndsm_bundleSnds is null");
				else
				{
					AudioClip au = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;

					if(au == null) Debug.Log("auauauau is null");
					else audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
				}
				break;
            default:
                break;
		}
        // Runs for every id, including unknown ones, so any call leaves the volume at 1.
        audio.volume = 1.0f;
	}
	
	/// <summary>
	/// Event 1 is the attack swing: it spawns the attack effect and, when the hero has one, a
	/// projectile. Event 2 is the skill cast: it swaps the attack effect for the skill effect.
	/// </summary>
	public override void AnimationEffectHandler(int nEff) 
    {
		Transform trnfSkillEff = null;
		switch(nEff)
		{
            case 1:
                // Dead summons ignore swing events.
                if(m_bDead) return;

                // A swing counts when the summon is standing still or already attacking, so it is
                // not fired while running.
                if(m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack)
                {
                    if(!m_bFinish)
			        {
                        if(m_trgtMon != null)
                        {
                            transform.LookAt(m_trgtMon.transform.position);
                        }

                        // The attack effect's first child gets its NcAttachPrefab speed from
                        // AttackSpeed; GetChild(0) requires that child to exist.
                        m_trnfAtkEff = Instantiate(m_heroVO.AttackEffect, transform.position, transform.rotation) as Transform;

                        Transform pr = m_trnfAtkEff.GetChild(0);
                        if(pr != null)
                        {
                            NcAttachPrefab mod = pr.GetComponent<NcAttachPrefab>();
                            if(mod != null)
                            {
                                mod.m_fPrefabSpeed = m_heroVO.AttackSpeed;
                            }
                        }
                        m_trnfAtkEff.parent = m_trnfChar;
						Destroy(m_trnfAtkEff.gameObject, 2.0f);

                        // Projectiles leave pos_bullet with a force of 100; CProjectile is told
                        // the shooter is "S" and given this summon.
                        if(m_trgtMon != null)
                        {
                            if(m_heroVO.Projectile != null)
                            {
                                Transform trnfProj = Instantiate(m_heroVO.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                                CProjectile ch = trnfProj.GetComponent<CProjectile>();
                                ch.Shooter = "S";
                                ch.Summon = this;
                                trnfProj.rigidbody.AddForce(transform.forward * 100.0f);
                            }
                        }
                        else if(m_trnfAtkEff != null) 
                        {
                            // Without a target, the effect just created is removed at once.
                            Destroy(m_trnfAtkEff.gameObject);
                        }
                    }
                }

                break;
		    case 2:
				// The skill effect appears only while a skill is pending, replaces the attack
				// effect and lasts 3 seconds.
				if(m_heroVO.SelectedSkillIndex > -1)
				{
					if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					
                    if(m_heroVO.SkillEffect != null) 
					{
						trnfSkillEff = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
						trnfSkillEff.parent = m_trnfChar;
						Destroy(trnfSkillEff.gameObject, 3.0f);
					}
				}
                break;
		}
	}

	/// <summary>
	/// Hit moment of a normal attack: if the target is within AttackRange + ReviseRange + 1.0, a
	/// Damage message is sent; if it is farther, the summon chases it again; if there is no target,
	/// the attack stops.
	/// </summary>
	public override void AttackHandler()
	{
		if(m_trgtMon != null && m_trgtMon.tag == "Monster")
		{
            CMonster monster = m_trgtMon.GetComponent<CMonster>();

            if(monster != null)
            {
		        // The +1.0 slack is wider than Update's +0.5; with AttackRange 2 and ReviseRange
		        // 1, a target up to 4 units away still takes the hit.
		        if(Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_heroVO.AttackRange + monster.ReviseRange + 1.0f)
		        {
				    bool bCritical = false;

                    float fRatio = 1.0f;
                    // The summon deals 10 percent more to a CMonster of type (own type + 2) mod 5;
                    // type 1 against type 3 sends 1.1 × AttackPoint.
                    if((m_heroVO.AttributeType + 2) % 5 == monster.Monster.AttributeType)
                    {
                        fRatio = 1.1f;
                    }
				    Transform trnfAttackedPos = monster.trnfChar.Find("pos_damage");
					
        		    Transform trnfAttackedEffect;
				    if(bCritical)
				    {
						m_trgtMon.SendMessage("Damaged", new Damage(m_heroVO.AttackPoint * 2.0f * fRatio , false));
						trnfAttackedEffect = Instantiate(m_heroVO.CriticalEffect, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
					    Destroy(trnfAttackedEffect.gameObject, 1.0f);
						PlaySoundHandler(60);
                        Camera.main.SendMessage("OnShakeCamera");
						if(m_trgtMon != null)
						{
							Transform m_trnfText = Instantiate(m_trnfCrtTxtPrf, monster.trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
							TweenPosition ts = m_trnfText.GetComponent<TweenPosition>();
							ts.from = monster.trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
							ts.to = monster.trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
							Destroy(m_trnfText.gameObject, 1.0f);
						}
				    }
				    else 
				    {
						// The Damage message carries the raw attack value; the monster's defence
						// is applied by the receiver.
						m_trgtMon.SendMessage("Damaged", new Damage(m_heroVO.AttackPoint * fRatio, false));
					    if(m_heroVO.AttackedEffect != null) 
					    {
						    trnfAttackedEffect = Instantiate(m_heroVO.AttackedEffect, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
						    Destroy(trnfAttackedEffect.gameObject, 1.0f);
					    }
				    }
                }
                else 
                {
                    // A target that has moved out of range is chased again with the normal attack
                    // range.
                    AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
                }
            }
            else
            {
                // CFreeMonster targets get the same range rule, without the attribute bonus.
                CFreeMonster freeMon = m_trgtMon.GetComponent<CFreeMonster>();

		        if(Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_heroVO.AttackRange + freeMon.ReviseRange + 1.0f)
		        {
				    bool bCritical = false;

				    Transform trnfAttackedPos = freeMon.trnfChar.Find("pos_damage");
					
        		    Transform trnfAttackedEffect;
				    if(bCritical)
				    {
						m_trgtMon.SendMessage("Damaged", new Damage(m_heroVO.AttackPoint * 2.0f, false));
						trnfAttackedEffect = Instantiate(m_heroVO.CriticalEffect, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
					    Destroy(trnfAttackedEffect.gameObject, 1.0f);
						PlaySoundHandler(60);
                        Camera.main.SendMessage("OnShakeCamera");
						if(m_trgtMon != null)
						{
							Transform m_trnfText = Instantiate(m_trnfCrtTxtPrf, freeMon.trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
							TweenPosition ts = m_trnfText.GetComponent<TweenPosition>();
							ts.from = freeMon.trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
							ts.to = freeMon.trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
							Destroy(m_trnfText.gameObject, 1.0f);
						}
				    }
				    else 
				    {
						m_trgtMon.SendMessage("Damaged", new Damage(m_heroVO.AttackPoint, false));
					    if(m_heroVO.AttackedEffect != null) 
					    {
						    trnfAttackedEffect = Instantiate(m_heroVO.AttackedEffect, trnfAttackedPos.position, trnfAttackedPos.rotation) as Transform;
						    Destroy(trnfAttackedEffect.gameObject, 1.0f);
					    }
				    }
                }
                else 
                {
                    AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
                }
            }
		}
		else 
		{
			Debug.Log("Stop Attack AttackHandler ");
			// A lost target only clears the attack flag and effect here; Update resets IsAttack on
			// its idle frames.
			m_bAttack = false;
			if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
		}
	}
	
	/// <summary>
	/// Handles the end of an animation clip by name; "dmg" and "skill" are acted on and any other
	/// name is ignored.
	/// </summary>
	public override void AnimationEndHandler(string sAni)
	{
		Debug.Log("AnimationEndHandler :: Start : " + Time.time);

		switch(sAni)
		{
			// The hit-reaction animation has ended, so the damage flag is cleared.
			case "dmg":
				m_bDamage = false;
				m_animator.SetBool("IsDamage", m_bDamage);
				break;
			case "skill":
                // Ending the skill frees SelectedSkillIndex, which lets PlayAutoSkill choose the
                // next skill.
                m_heroVO.SelectedSkillIndex = -1;
				m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
				m_bSkill = false ;
				
                // After a skill the summon adopts the player's TargetMonster2, from the object
                // named "Player" or, failing that, "FreePlayer".
                if(GameObject.Find("Player") != null)
                {
                    TargetMonster = GameObject.Find("Player").GetComponent<CPlayer>().TargetMonster2;
                }
                else 
                {
                    TargetMonster = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>().TargetMonster2;
                }
				break;
		}
	}

	/// <summary>
	/// Removes the HP bar; LateUpdate's null check then skips it.
	/// </summary>
	public void FinishTimeout() 
	{
        if(m_trnfHpBar != null)
        {
            Destroy(m_trnfHpBar.gameObject);
        }
	}
}
