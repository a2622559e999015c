/*
 * Runs one enemy on the stage from the data object held in m_mon. Start builds the model, health
 * bar and effect prefabs. Update then drives a cycle each frame: a forward raycast notices the
 * player, after which the monster chases, attacks, walks home when it strays too far, and, for
 * type "B", picks and aims skills. Damage enters through Damaged, DamagedRange and FeverDamage,
 * which can lower health on m_mon, flash the mesh red, refresh the sliders and end in DeadProcess
 * at zero health. Status effects run as string-named coroutines that share counters and effect
 * transforms, and DeadProcess stops them. The override handlers at the end play sounds, land hits,
 * cast skills, open boxes and destroy the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SolnoNex;


/// <summary>
/// Every branch on m_mon.Type compares literal codes. "B" is the one that uses the shared boss
/// slider, "D" starts stopped like "B", and "X" never moves and skips damage numbers and gold.
/// </summary>
public class CMonster : CCharacter {
	private bool m_bReady = true;
	
	private Transform m_trnfDmgPrf;
	private Transform m_trnfNotiPrf;
	private Transform m_trnfDthEffPrf;
	private Transform m_trnfDngrZnPrf;
	private Transform m_trnfCrPrf;
	private Transform m_trnfJwlPrf;
	private Transform m_trnfSGdPrf;
	private Transform m_trnfLGdPrf;
	private Transform m_trnfTxtPrf;
	private Transform m_trnfTxt;
	
	/// <summary>
	/// Seconds counted toward the next type "B" skill. Update's skill block adds to it while
	/// m_bLook is set, and the chase branch, a failed cooldown check, reaching 3 and the end of any
	/// crowd-control effect reset it to 0.
	/// </summary>
	private float m_fSkillTm;
	
	
	private Transform m_trnfHpBar;
	private Transform m_trnfHpBarBoss;
	private Transform m_trnfTarget;
	/// <summary>
	/// Centre of the area of the skill being aimed. Vector3.zero means no skill is aimed, and
	/// Update only chooses a new skill while it is zero; StartSkillAttack and the "skill" animation
	/// end put it back to zero.
	/// </summary>
	private Vector3 m_v3TrgtPos = Vector3.zero;
	
	private const int BOSS_MON_NOTI_DIST = 30;
    private Animator m_animator;
    /// <summary>
    /// These four flags are copied into the animator parameters of the same names at the top of
    /// every Update.
    /// </summary>
    private bool m_bMove;
    private bool m_bAttack;
    private bool m_bDead;
    private bool m_bDamage;
    private Transform m_trnfNoti;
    /// <summary>
    /// Set once the monster has noticed a target, through the raycast, a hit or HelpMe. Chasing,
    /// attacking, skill timing and the leash check all depend on it, and HelpMe ignores monsters
    /// that already have it.
    /// </summary>
    private bool m_bLook;
	private Transform m_trnfTrs;
	private Transform m_trnfDropNPrf;
	private Transform m_trnfDropSPrf;
	
	private int m_nSklIdx = 0;
	private CPlayer m_player;
    private CMonsterVO m_mon;
    private Transform m_trnfChar;
    /// <summary>
    /// Running counter for choosing skills in turn; its remainder by the size of the skill list
    /// gives the next skill index.
    /// </summary>
    private int m_nSkill;
	private Transform m_trnfAtkEff;
    /// <summary>
    /// Set while a skill is being aimed. It keeps a type "B" monster from turning toward its
    /// target, so the marked area and its facing stay put until the skill animation ends.
    /// </summary>
    private bool m_bMvStop;
	private Color m_colorOld;
	private Shader m_shaderOld;
	private Texture m_textureOld;
	/// <summary>
	/// Freezes the movement and skill blocks of Update. Start sets it for types "B" and "D",
	/// stun-type skills set it, and it is cleared by IsStop, RevivePlayer or the last crowd-control
	/// timer to finish.
	/// </summary>
	private bool m_bStop;
	private AudioClip m_auItem;
	private AudioClip m_auTrBxEmpty;
	private AudioClip m_auTrBxJwl;
	/// <summary>
	/// Spawn position, recorded in Start. It is the leash origin for the return check and the
	/// target of GoInitPos.
	/// </summary>
	private Vector3 m_v3Init;
	/// <summary>
	/// True while the monster is tweening back to m_v3Init. Update skips all movement during that
	/// time, and any hit clears it.
	/// </summary>
	private bool m_bBack;
	private Transform m_trnfFvr;
	private Transform m_trnfStn;
	private Transform m_trnfRoot;
    private CStageController m_stgCtrl;
    /// <summary>
    /// Animator state hashes, compared with the current state at the end of Update to choose the
    /// playback speed.
    /// </summary>
    private int m_nAtkState;
    private int m_nMvState;
	
	/// <summary>
	/// Poison state: m_nPosnCnt counts the half-second ticks left and m_nPosnDmg is the damage of
	/// one tick. A count of 0 means ProcessPoison is not running, so DamagedRange only starts the
	/// coroutine in that case.
	/// </summary>
	private int m_nPosnDmg = 0;
	private int m_nPosnCnt= 0;
	private Transform m_trnfPosn;

	private int m_nBldDmg = 0;
	private int m_nBldCnt = 0;
	private int m_nFireDmg = 0;
	private int m_nFireCnt = 0;
	private Transform m_trnfBld;
	private Transform m_trnfFire;
	
	private Transform m_trnfStun;
	private Transform m_trnfIce;
	private Transform m_trnfPanic;
	private Transform m_trnfElcStk;
	/// <summary>
	/// Each crowd-control kind counts overlapping applications. An application increments the count
	/// and its timer decrements it, and the effect object is only removed when the count drops to
	/// zero.
	/// </summary>
	private int m_nStunCnt = 0;
	private int m_nIceCnt = 0;
	private int m_nPanicCnt = 0;
	private int m_nEShkCnt = 0;
	/// <summary>
	/// Durations in seconds that the debuff coroutines read when they start their wait.
	/// </summary>
	private int m_nDebufAtkTm = 0;
	private int m_nDebufDefTm = 0;
	private int m_nDebufAtkSpdTm = 0;
	private Transform m_trnfDebufAtk;
	private Transform m_trnfDebufDef;
	private Transform m_trnfDebufAtkSpd;

	public bool IsStop
	{
		set { m_bStop = value; }
	}
	
	/// <summary>
	/// Half the model collider's depth multiplied by the monster scale, added to every range check
	/// so that distances count from the monster's edge. For example, size.z 2 and Scale 1.5 give
	/// 1.5.
	/// </summary>
	public float ReviseRange
	{
		get { return m_trnfChar.GetComponent<BoxCollider>().size.z * m_mon.Scale / 2f; }
	}
	
	public Transform trnfChar
	{
		get { return m_trnfChar; }
	}
	
	public float Ap
	{
		get { return m_mon.AttackPoint; }
	}
	
	public float SkillAp
	{
		get { return m_mon.SkillAttack; }
	}
	
	public float DefensePoint
	{
		get { return m_mon.DefencePoint; }
	}
	
	public string type
	{
		get { return m_mon.Type; }
	}
	
	/// <summary>
	/// Must be set before Start runs, because Start and every later method read the data object
	/// directly.
	/// </summary>
	public CMonsterVO Monster
	{
		get { return m_mon; }
		set { m_mon = value; }
	}
	
	public Transform TargetPlayer
	{
		get { return m_trnfTarget; }
	}
	
	public bool IsLook
	{
		get { return m_bLook; }
	}


	/// <summary>
	/// Spawns the model under this object, loads effect, gold and sound prefabs, and sets up the
	/// health bars by type. The steps that read m_trnfChar, such as the pos_top lookup and collider
	/// resizing, have to follow its creation.
	/// </summary>
	void Start () {
		m_trnfTarget = GameObject.Find("Player").transform;
		
		m_player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		if ( CGameProxy.Instance.SOUND == "N" )
		{
			this.audio.enabled = false;	
		}
		
		// The model is a child instance placed on the "Monster" layer. Physics, colliders and the
		// named anchor points pos_top, pos_damage, pos_middle and pos_bullet are all looked up on
		// it later.
		m_trnfChar = Instantiate(m_mon.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
		m_trnfChar.parent = transform;
        m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Monster");
		
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		
		transform.eulerAngles = m_mon.Rotation;
		// The scale is uniform, which lets later code divide by m_mon.Scale to turn world
		// distances into local ones.
		transform.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
		
		m_animator = m_trnfChar.gameObject.GetComponent<Animator>();
 
		m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
		m_nMvState = Animator.StringToHash("Base Layer.Run");
		
		m_animator.SetBool("IsReady", m_bReady);
		
		AssetBundle abEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		
		m_trnfDropNPrf = abEff.Load("rpmfx_item_normal", typeof(Transform)) as Transform;
		m_trnfDropSPrf = abEff.Load("rpmfx_item_special", typeof(Transform)) as Transform;
		m_trnfCrPrf = abEff.Load("rpmfx_hit_critical", typeof(Transform)) as Transform;
		m_trnfTxtPrf = abEff.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfFvr = abEff.Load("rpmfx_treasure_buff", typeof(Transform)) as Transform;
		m_trnfStn = abEff.Load("rpmfx_treasure_stun", typeof(Transform)) as Transform;
			
		m_trnfSGdPrf = Resources.Load("SmallGold", typeof(Transform)) as Transform;
		m_trnfLGdPrf = Resources.Load("LargeGold", typeof(Transform)) as Transform;
		
		// Type "X" gets its bar at the root position; other types get it 0.5 above the model's
		// pos_top anchor. LateUpdate later moves only its x and z.
		if ( m_mon.Type == "X" )
		{
			m_trnfHpBar = Instantiate(abEff.Load("HpBarRed", typeof(Transform)), transform.position, Quaternion.identity) as Transform;
		}
		else
		{
			m_trnfHpBar = Instantiate(abEff.Load("HpBarRed", typeof(Transform)), new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
		}
		
		UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		uiSlider.value = m_mon.CurrentHealthRatio;
		// The bar starts hidden. Damaged and DamagedRange show it on the first hit that lands.
		m_trnfHpBar.gameObject.SetActive(false);
		
		m_trnfRoot = GameObject.Find("UI Root").transform;
		
		// Type "B" shares one slider under the UI Root, and every damage path writes to it as
		// well. All other types have their model collider forced to height 2 with centre 1, which
		// also changes the height of the ray targets.
		if ( m_mon.Type == "B" )
		{
			m_trnfHpBarBoss = m_trnfRoot.transform.Find("Panel/Boss");
			UISlider uiSlider2 = m_trnfHpBarBoss.GetComponent<UISlider>();
			uiSlider2.value = m_mon.CurrentHealthRatio;
		}
		else
		{
			BoxCollider coll = m_trnfChar.GetComponent<BoxCollider>();
			coll.size = new Vector3(coll.size.x, 2f, coll.size.z); 
			coll.center = new Vector3(coll.center.x, 1f, coll.center.z);
		}
		
		// Type "X" also gets a surrounding effect object, which is destroyed on "box_dead", and
		// its collider becomes a trigger.
		if ( m_mon.Type == "X" )
		{
			m_trnfTrs = Instantiate(abEff.Load("rpmfx_treasure_force", typeof(Transform)), transform.position, transform.rotation) as Transform;
			m_trnfHpBar.gameObject.SetActive(false);
			m_trnfChar.GetComponent<BoxCollider>().isTrigger = true;
		}
		
		m_trnfDmgPrf = abEff.Load("DmgMonster", typeof(Transform)) as Transform;
		m_trnfNotiPrf = abEff.Load("Noti", typeof(Transform)) as Transform;
		
		m_trnfDthEffPrf = abEff.Load("rpmfx_mon_dead", typeof(Transform)) as Transform;
		m_trnfDngrZnPrf = abEff.Load("rpmfx_magic_coordinate", typeof(Transform)) as Transform;
		m_trnfJwlPrf = abEff.Load("rpmfx_treasure_jewel", typeof(Transform)) as Transform;
		
		AssetBundle asSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auItem = asSnd.Load("001_main_itemget_001", typeof (AudioClip)) as AudioClip;
		m_auTrBxEmpty = asSnd.Load("001_dg_boxopen_002", typeof (AudioClip)) as AudioClip;
		m_auTrBxJwl = asSnd.Load("001_dg_boxopen_003", typeof (AudioClip)) as AudioClip;

		m_stgCtrl = GameObject.Find("Stage").GetComponent<CStageController>();
		
		// The spawn point is stored before the first LookAt so the leash and return logic have a
		// fixed origin.
		m_v3Init = transform.position;
		if ( m_mon.Type != "X" )
		{
			transform.LookAt(m_trnfTarget);
		}
		
		// Types "B" and "D" start frozen through m_bStop and stay idle until IsStop or
		// RevivePlayer releases them. Type "B" also makes the stage controller focus on its model.
		if ( m_mon.Type == "B" || m_mon.Type == "D" )
		{
			m_bStop = true;
			if ( m_mon.Type == "B" )
			{
				m_stgCtrl.SetCamera(m_trnfChar);
			}
		}
    }
	
	/// <summary>
	/// Per-frame decision loop. Its order matters: flags are pushed to the animator first, then the
	/// fever kill, detection, movement, attack or leash choice, boss skill timing and animator
	/// speed. Anything set here shows in the animator on the next frame.
	/// </summary>
	void Update () {
        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", m_bAttack);
        m_animator.SetBool("IsDead", m_bDead);
        m_animator.SetBool("IsDamage", m_bDamage);

        Vector3 v3P = transform.position;
		// While the player is in fever, any monster other than "B" or "D" within 11 units takes
		// 1000000 damage. FeverDamage ignores dead monsters, so repeating this every frame does no
		// harm, and the value hides the damage number because FeverDamage only shows numbers below
		// 1000000.
		if ( m_player.IsFever && m_mon.Type != "B" && m_mon.Type != "D" && Vector3.Distance(transform.position, m_trnfTarget.position) <= 11f ) 
		{
			FeverDamage(1000000);
		}
        if (!m_bBack && !m_bDead && m_mon.Type != "X" && !m_bStop)
        {
            if (m_trnfTarget != null)
            {
                // A type "B" monster stops turning while it aims a skill; other types keep facing
                // the target.
                if (m_mon.Type != "B" || !m_bMvStop)
				{
					transform.LookAt(m_trnfTarget);
				}

                #region MonsterLookLogic

                Ray ray = new Ray(new Vector3(v3P.x, v3P.y + 0.5f, v3P.z), transform.forward);
                // Detection reach along the facing direction. For example, an AttackRange of 3 in
                // area code 2 gives 3 + 4 + 2 = 9; types "B" and "D" use a fixed 30.
                float fDist = m_mon.AttackRange + 4f + CGameProxy.Instance.CurrentAreaCode;

				if ( m_mon.Type == "B" || m_mon.Type == "D" )
				{
					fDist = 30;
				}
                Debug.DrawRay(ray.origin, ray.direction * fDist, Color.red);

                RaycastHit[] hits = Physics.RaycastAll(ray, fDist);
                foreach (RaycastHit hit in hits)
                {
                    // Any hit whose root carries the Player tag starts the chase. Checking m_bLook
                    // inside the loop means the alert, the calls for help and the notice icon
                    // happen only once.
                    if (hit.collider.transform.root.tag == "Player" && !m_bLook)
                    {
                        m_bMove = true;
                        m_bLook = true;

						// The first sighting by a type "B" monster reveals the boss bar and ends
						// the player's fever. Both "B" and "D" then call AttackPlayer so every "B"
						// and "D" monster joins in.
						if ( m_mon.Type == "B" )
						{
							if ( !m_trnfHpBarBoss.gameObject.activeSelf )
							{
								m_trnfHpBarBoss.gameObject.SetActive(true);
								m_player.RemoveFever();
							}
								
							Debug.Log("AttackPlayerAttackPlayerAttackPlayerAttackPlayer : " + Time.time);
							AttackPlayer();
						}
						else if ( m_mon.Type == "D" )
						{
							m_player.RemoveFever();
							AttackPlayer();
						}
                        // The notice icon appears 1.5 above the head and lasts 1.5 s; the NotiMove
                        // block keeps it over the monster in x and z.
                        m_trnfNoti = Instantiate(m_trnfNotiPrf, m_trnfChar.Find("pos_top").position + ( Vector3.up * 1.5f ), Quaternion.identity) as Transform;
                        Destroy(m_trnfNoti.gameObject, 1.5f);
                    }
                }
                #endregion
            }

            if (m_bMove)
            {
                if (m_trnfTarget != null)
                {
					// Movement heads straight at the target with no pathing. Type "B" moves at 1.5
					// times MoveSpeed, and v3P is refreshed so the range checks below use the new
					// position.
					if ( m_mon.Type == "B" )
					{
                    	transform.position = transform.position + ((m_trnfTarget.position - v3P).normalized * m_mon.MoveSpeed * Time.deltaTime * 1.5f);
					}
					else
					{
                    	transform.position = transform.position + ((m_trnfTarget.position - v3P).normalized * m_mon.MoveSpeed * Time.deltaTime);
					}
                }
                v3P = transform.position;
            }

            #region RevivableMonsterBackLogic
            if (m_bLook && m_trnfTarget != null)
            {
                float fLimtD = 30f;
				if ( m_mon.Type == "B" ) // 보스
				{
					fLimtD = 30;
				}
                // The leash applies only to types other than "B" and "D". Once the monster is 30
                // or more from m_v3Init it drops its target, faces home and starts GoInitPos, and
                // m_bBack keeps Update from moving it meanwhile.
                if (Vector3.Distance(transform.position, m_v3Init) >= fLimtD && m_mon.Type != "B" && m_mon.Type != "D")
                {
					Debug.Log("GO BACK GO BACK GO BACK GO BACK");
                    m_bLook = false;

                    m_bBack = true;
                    transform.LookAt(m_v3Init);

                    StartCoroutine("GoInitPos");
                }
                else
                {
                    // A monster with a shorter reach than the hero closes in tighter. For example,
                    // range 2, hero range 9 and ReviseRange 1 give (9 + 1) / 3 ≈ 3.33, so it
                    // attacks once within 3.33 + 1 = 4.33 of the target.
                    float fRng = m_mon.AttackRange;
                    if (m_mon.AttackRange < m_player.Hero.AttackRange)
                    {
						fRng = (m_player.Hero.AttackRange + ReviseRange ) * 1f/3;
                    }

					if (Vector3.Distance(m_trnfTarget.position, v3P) <= fRng + ReviseRange)
                    {
                        // An attack starts only while the player is alive and the game proxy
                        // reports a started game; if the player is dead, the attack and its effect
                        // are cancelled instead.
                        if (m_player.Hp > 0)
                        {
							if ( CGameProxy.Instance.IsStart )
							{
                        		m_bAttack = true;
							}
                        }
                        else
                        {
                            m_bAttack = false;
                            if (m_trnfAtkEff != null)
                            {
                                Destroy(m_trnfAtkEff.gameObject);
                            }
                        }
                        m_bMove = false;
                    }
                    else if (m_fSkillTm < 3 && m_mon.SelectedSkillIndex == -1)
                    {
						if ( m_trnfTarget != null)
						{
                    		transform.LookAt(m_trnfTarget.transform.position);
						}
                        m_bMove = true;
                        m_bAttack = false;
                        if (m_trnfAtkEff != null)
                        {
                            Destroy(m_trnfAtkEff.gameObject);
                        }
						
                        m_fSkillTm = 0;
                    }
                }
            }
            #endregion
            #region NotiMove
            
            if (m_trnfNoti != null)
            {
                m_trnfNoti.position = new Vector3(v3P.x, m_trnfNoti.position.y, v3P.z);
            }
            #endregion
        }

        #region MonsterSkillLogic

        // Boss skill cycle. The timer must reach 2 while the boss is attacking; then the next
        // skill in turn is tried. If its cooldown is ready, a danger marker is placed and turning
        // locked; if not, the timer restarts. At 3 the selected index goes to the animator, which
        // plays the skill.
        if (!m_bDead && m_mon.Type == "B" && !m_bStop) // 보스
        {
            int nSkill = -1;
            if (m_bLook)
            {
                m_fSkillTm += Time.deltaTime;
            }
            if (m_fSkillTm >= 2 && m_bAttack)
            {
                if (m_mon.SelectedSkillIndex == -1)
                {
                    // Round-robin choice: with 3 skills, successive picks are 0, 1, 2, 0. The
                    // counter only advances while no skill is selected.
                    nSkill = m_nSkill++ % m_mon.SkillList.Count;
                    if (m_v3TrgtPos == Vector3.zero)
                    {
                        
                        if (m_mon.GetSkillCoolTimeByIndex(nSkill) >= m_mon.GetSkillCoolDownTimeByIndex(nSkill))
                        {
                            m_mon.SelectedSkillIndex = nSkill;
								
                            // Skills with damage object "M" are centred on the target's current
                            // position; any other value centres them on the boss. The marker is
                            // scaled to the damage radius plus ReviseRange and lasts 2.2 s.
                            if (m_mon.SkillDamageObject == "M")
                            {
                                m_v3TrgtPos = m_trnfTarget.position;
								
                            }
                            else
                            {
                                m_v3TrgtPos = transform.position;
								
                            }
							
                            Transform trnf = Instantiate(m_trnfDngrZnPrf, m_v3TrgtPos, Quaternion.identity) as Transform;
                            trnf.localScale = new Vector3(m_mon.SkillDamageRange + ReviseRange, 1f, m_mon.SkillDamageRange + ReviseRange);
                            Destroy(trnf.gameObject, 2.2f);
                            m_bMvStop = true;
                        }
                        else
                        {
                            m_fSkillTm = 0;
                        }
                    }
                }
                if (m_fSkillTm >= 3f)
                {
                    m_fSkillTm = 0;
                    if (m_mon.SelectedSkillIndex > -1)
                    {
                        m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
                    }
                }
            }

            // Cooldowns advance every frame for a living, unstopped boss, including frames where
            // no skill is being chosen.
            m_mon.AddSkillCoolTime(Time.deltaTime);
        }

        #endregion

        // Playback speed follows the state. Attack runs at 1 + TotalBuffAttackSpeed, so a 0.2 buff
        // gives 1.2; Run runs at 0.5 + MoveSpeedRatio; every other state runs at 1.
        AnimatorStateInfo animSt = m_animator.GetCurrentAnimatorStateInfo(0);
        if (animSt.nameHash == m_nAtkState)
        {
            m_animator.speed = 1f + m_mon.TotalBuffAttackSpeed;
        }
        else if (animSt.nameHash == m_nMvState)
        {
            m_animator.speed = 0.5f + m_mon.MoveSpeedRatio;
        }
        else
        {
            m_animator.speed = 1f;
        }
    }

	/// <summary>
	/// Wakes every object tagged "Monster" whose type is "D" or "B", including this one, through
	/// HelpMe aimed at the player. Monsters that are already looking ignore the call.
	/// </summary>
	private void AttackPlayer()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Monster");
		foreach( GameObject obj in objs )
		{
			CMonster mon = obj.GetComponent<CMonster>();
			if ( mon.type == "D" || mon.type == "B" )
			{
				Debug.Log("private void AttackPlayer()");
				obj.SendMessage("HelpMe", true);
			}
		}	
	}
	
	/// <summary>
	/// Used when the boss dies. Each type "D" monster gets DeadGuard with 100000 damage; after
	/// defence, FeverDamage turns that into 100000 × 500 / (500 + defence).
	/// </summary>
	private void DeadAll()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Monster");
		foreach( GameObject obj in objs )
		{
			CMonster mon = obj.GetComponent<CMonster>();
			if ( mon.type == "D" )
			{
				obj.SendMessage("DeadGuard", 100000f);
			}
		}	
	}
	
	/// <summary>
	/// After a 0.1 s pause, the TweenPosition on this object slides the monster from where it
	/// stands back to m_v3Init over 2 s. Damage calls stop this coroutine by name and clear
	/// m_bBack.
	/// </summary>
	private IEnumerator GoInitPos()
	{
		transform.LookAt(m_v3Init);
		yield return new WaitForSeconds(0.1f);
		
		TweenPosition twPos = transform.GetComponent<TweenPosition>();
		twPos.from = transform.position;
		twPos.to = m_v3Init;
        twPos.duration = 2;
		EventDelegate.Add(twPos.onFinished, GoInitPosFinish);
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}
	
	/// <summary>
	/// Removes itself from the tween's finish list so that later uses of the same TweenPosition,
	/// such as knockback or the death slide, do not call it again. Flags are only reset if the
	/// monster is still marked as returning.
	/// </summary>
	private void GoInitPosFinish()
	{
		Debug.Log("GoInitPosFinish");
		EventDelegate.Remove(UITweener.current.onFinished, GoInitPosFinish);
		if ( m_bBack )
		{
			m_bBack = false;
			m_bMove = false;
		}

		transform.LookAt(m_trnfTarget);
	}
	
	/// <summary>
	/// Pins the height after movement and tweens. Any y outside 2.8–2.88 is snapped to 2.8, so 3.0
	/// becomes 2.8 while 2.85 is left alone. The bar and status text then follow in x and z.
	/// </summary>
	void LateUpdate() {
        Vector3 v3P = transform.position;
		
		if ( v3P.y < 2.8 || v3P.y > 2.88 )
		{
			transform.position = new Vector3(v3P.x, 2.8f, v3P.z);
		}
		
        if (m_trnfHpBar != null)
        {
            m_trnfHpBar.transform.position = new Vector3(v3P.x, m_trnfHpBar.position.y, v3P.z);
        }

        if (m_trnfTxt != null)
        {
            m_trnfTxt.position = new Vector3(v3P.x, m_trnfChar.Find("pos_top").position.y + 1f, v3P.z);
        }
        
    }

	/// <summary>
	/// Depth-first search that returns the node itself when its name matches, otherwise the first
	/// matching descendant, or null when nothing matches.
	/// </summary>
	private Transform GetTransformByName(Transform trans, string sNm)
	{
		Transform trnf = null;
		if ( trans.name == sNm ) return trans;
		 
		foreach( Transform t in trans )
		{
			trnf = GetTransformByName(t, sNm);
			if ( trnf != null )
			{
				return trnf;	
			}
		}
		return null;
	}

	
	/// <summary>
	/// The number is written into the prefab's own label before cloning, so the clone carries it.
	/// The clone rises from 1 to 4 above pos_top and is gone after 0.8 s; type "X" shows no
	/// numbers.
	/// </summary>
	private void DamageEffect(float fDmg)
	{
		if ( m_mon.Type != "X" )
		{
        	m_trnfDmgPrf.Find("Label").GetComponent<UILabel>().text = fDmg.ToString();
			
	        Transform trnf = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
	        trnf.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
	        TweenPosition twPos = trnf.GetComponent<TweenPosition>();
	        twPos.from = m_trnfChar.Find("pos_top").position + ( Vector3.up * 1f );
	        twPos.to = m_trnfChar.Find("pos_top").position + ( Vector3.up * 4f );
			
	        Destroy(trnf.gameObject, 0.8f);
		}
	}
	
	/// <summary>
	/// Ends the red hit flash 0.2 s later by restoring the shader saved in m_shaderOld and a white
	/// tint. Hits that land during the flash do not overwrite m_shaderOld, because each damage path
	/// saves it only when the current shader is not the flash shader.
	/// </summary>
	private IEnumerator RestoreShader()
	{
		yield return new WaitForSeconds(0.2f);
        SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.shader = m_shaderOld;	
		if ( renderer.material.HasProperty("_Color") ) 
		{
			renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		}
	}

	
	private IEnumerator RestoreTexture()
	{
		yield return new WaitForSeconds(0.2f);
        SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.mainTexture = m_textureOld;	
	}

    /// <summary>
    /// Message target used by DeadAll. The kill is deferred 0.02 s through a named coroutine and
    /// then applied as fever damage.
    /// </summary>
    private void DeadGuard(float fDmg)
	{
		StartCoroutine("StartDeadGuard", fDmg);
	}
	
	private IEnumerator StartDeadGuard(float fDmg)
	{
		yield return new WaitForSeconds(0.02f);
		FeverDamage(fDmg);
	}
	
	/// <summary>
	/// Damage that ignores the Damaged targeting rule. A first hit at full health alerts neighbours
	/// as if by the player. Defence reduces it by 500 / (500 + defence): for example, 1000 damage
	/// against defence 500 deals 500. The number shown is the health before the hit, not the
	/// damage.
	/// </summary>
	private void FeverDamage(float fDmg)
	{
		if ( !m_bDead )
		{
			if ( m_mon.HealthPoint == m_mon.CurrentHealthPoint )
			{
				UnderAttack(true);
			}
		
			int nDamage = (int)(fDmg * (500f / (500f + m_mon.DefencePoint)));
			float fCight = m_mon.CurrentHealthPoint;
			m_mon.AddHealthPoint(-nDamage);
			
			if ( fDmg < 1000000 )
			{
				DamageEffect((int)fCight);
			}
			if ( !m_bLook )
			{
				m_bLook = true;
				m_bMove = true;
				m_bBack = false;
				
				StopCoroutine("GoInitPos");
				// Waking up this way also ends a boss's idle state for the bar and removes the
				// player's fever.
				if ( m_mon.Type == "B" && !m_trnfHpBarBoss.gameObject.activeSelf ) // 보스
				{
					m_trnfHpBarBoss.gameObject.SetActive(true);
					m_player.RemoveFever();
				}
			}
			
            Transform trnfCrt = Instantiate(m_trnfCrPrf, m_trnfChar.Find("pos_damage").position, m_trnfChar.Find("pos_damage").rotation) as Transform;
			Destroy(trnfCrt.gameObject, 1f);
			
			UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			audio.PlayOneShot(m_player.Hero.AttackedSoundEffect);
			
			string sShader = "Self-Illumin/Diffuse";

			SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if ( renderer.material.shader.name != "Self-Illumin/Diffuse" )
	        {
	            m_shaderOld = renderer.material.shader;
	        }
			renderer.material.shader = Shader.Find (sShader);
			
			if ( renderer.material.HasProperty("_Color") )								
			{
				renderer.material.SetColor("_Color", new Color(1f, 0, 0, 1f));
			}
			StartCoroutine("RestoreShader");
			if ( m_mon.CurrentHealthPoint > 0 )
			{
				uiSliderHp.value = m_mon.CurrentHealthRatio;
				if ( m_mon.Type == "B" ) // 보스
				{
					m_trnfHpBarBoss.GetComponent<UISlider>().value = uiSliderHp.value;
				}
				
				// Knockback target distance, half the hero's range or the full range. The push is
				// fRng + 0.3 − distance along the monster's own back axis: with fRng 3 at distance
				// 2 it moves 1.3 back, and a negative value pulls it forward. Gaps within 0.4 are
				// ignored.
				float fRng = m_mon.AttackRange;
				if ( m_mon.AttackRange < m_player.Hero.AttackRange )
				{
					fRng = m_player.Hero.AttackRange * 1f/2 ;
				}
				else
				{
					fRng = m_player.Hero.AttackRange;
				}
				if ( m_trnfTarget != null)
				{
	                float fDist = Vector3.Distance(m_trnfTarget.position, transform.position);
    	            float fMvDist = (fRng + 0.3f) - fDist;
	                Debug.Log("Damaged :: fMoveDist :: " + fMvDist);

					if ( Mathf.Abs(fMvDist) > 0.4f && !m_bStop )
					{
	                    transform.Translate((Vector3.back * fMvDist), Space.Self);
	            	}
				}
			}
			else
			{
				m_player.StopAttack();
	            DeadProcess();
			}
		}
	}
	
	/// <summary>
	/// Hits from the player (isPlayer) or the summon. Damage only applies while this object is the
	/// current target of the player or summon; otherwise the call does nothing.
	/// </summary>
	private void Damaged(Damage dmg)
	{
		
		if ( !m_bDead )
		{
			CHeroVO vo = null;
			CSummon smn = null;
			if ( dmg.isPlayer )
			{
				vo = m_player.Hero;
				if ( m_trnfTarget == null)
				{
					m_trnfTarget = m_player.transform;
				}
			}
			else
			{
				smn = GameObject.FindWithTag("Summon").GetComponent<CSummon>();
				vo = smn.Hero;
			}
			
			if ( m_player.TargetMonster == this.gameObject || ( smn != null && smn.TargetMonster == this.gameObject ) )
			{
				// A hit at full health alerts monsters within 15 units. A summon's hit also
				// retargets this monster onto the summon.
				if ( m_mon.HealthPoint == m_mon.CurrentHealthPoint )
				{ 
					if ( !dmg.isPlayer )
					{
						m_trnfTarget = smn.transform;
						UnderAttack(false);
					}
					else
					{
						UnderAttack(true);
					}
				}
			
				// Reduction uses k = 8 × MaxEnchant × Level against defence as k / (k + defence),
				// rounded up, and never goes below 1 so a hit always takes some health.
				int nDamage = (int)Mathf.Ceil(dmg.damage * (8 * m_mon.MaxEnchant * m_mon.Level / (8 * m_mon.MaxEnchant * m_mon.Level + m_mon.DefencePoint)));
				if ( nDamage == 0 )
				{
				    nDamage = 1;
				}
				float fCur = m_mon.CurrentHealthPoint;
				m_mon.AddHealthPoint(-nDamage);
				if ( !m_trnfHpBar.gameObject.activeSelf )
				{
					m_trnfHpBar.gameObject.SetActive( true );
				}
				
				if ( dmg.damage < 1000000)
				{
					// The number shown is capped at the health that was left: 12 health hit for 40
					// shows 12.
					if ( fCur < nDamage )
					{
						DamageEffect((int)fCur);
					}
					else
					{
						DamageEffect(nDamage);
					}
				}
				if ( !m_bLook )
				{
					m_bLook = true;
					m_bMove = true;
					m_bBack = false;
					
						StopCoroutine("GoInitPos");
						if ( m_mon.Type == "B"  && !m_trnfHpBarBoss.gameObject.activeSelf ) // 보스
						{
							m_trnfHpBarBoss.gameObject.SetActive(true);
							m_player.RemoveFever();
						}
				}
				
				UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				audio.PlayOneShot(vo.AttackedSoundEffect);
				
				string sShader = "Self-Illumin/Diffuse";
	
				SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
				if ( renderer.material.shader.name != "Self-Illumin/Diffuse" )
		        {
		            m_shaderOld = renderer.material.shader;
		        }
				renderer.material.shader = Shader.Find (sShader);
				
				if ( renderer.material.HasProperty("_Color") )								
				{
					renderer.material.SetColor("_Color", new Color(1f, 0, 0, 1f));
				}
				StartCoroutine("RestoreShader");
				if ( m_mon.CurrentHealthPoint > 0 )
				{
					uiSliderHp.value = m_mon.CurrentHealthRatio;
					
					if ( m_mon.Type == "B" ) // 보스
					{
						m_trnfHpBarBoss.GetComponent<UISlider>().value = uiSliderHp.value;
					}
					
					// Preferred spacing after the hit: (hero range + ReviseRange) / 3 when the
					// monster's reach is no longer than the hero's, otherwise hero range +
					// ReviseRange.
					float fRng = m_mon.AttackRange;
					if ( m_mon.AttackRange <= vo.AttackRange)
					{
						fRng = (vo.AttackRange + ReviseRange ) * 1f / 3;
						Debug.Log("fRngfRngfRngfRngfRng 11111");
					}
					else
					{
						fRng = vo.AttackRange + ReviseRange;
						Debug.Log("fRngfRngfRngfRngfRng 2222222");
					}
					
					if ( m_trnfTarget != null)
					{
	             	   float fDist = Vector3.Distance(m_trnfTarget.position, transform.position);
    	        	   float fMvDist = fRng - fDist;
						
					   // The monster is pushed back only when it stands more than 0.4 inside that
					   // spacing. TransformPoint applies the uniform scale, so dividing by Scale
					   // keeps the world distance equal to fMvDist: with Scale 2 and fMvDist 1,
					   // the local offset is 0.5.
					   if ( fMvDist > 0.4f && !m_bStop )
					   {
						   transform.LookAt(m_trnfTarget);
						   TweenPosition twPos = transform.GetComponent<TweenPosition>();

						   twPos.from = transform.position;
						   twPos.to = transform.TransformPoint(Vector3.back * fMvDist / m_mon.Scale);
						   Debug.Log(fMvDist + ":" + twPos.from + ":" + twPos.to);
						   twPos.duration = 0.2f;
						   twPos.ResetToBeginning();
						   twPos.enabled = true;
						}
					 }
				}
				else
				{
					m_player.StopAttack();
		            DeadProcess();
				}
			}
		}
	}
	
	/// <summary>
	/// Poison tick loop. Every 0.5 s it deals m_nPosnDmg and shows it, starting immediately. When
	/// the count is used up it removes the effect object and ends. A killing tick calls DeadProcess
	/// and notifies the player, and DamagedRange can overwrite the count and damage while the loop
	/// runs.
	/// </summary>
	private IEnumerator ProcessPoison()
	{
		while ( true )
		{
			if ( !m_bDead )
			{
				if ( m_nPosnCnt <= 0 )
				{
					Destroy(m_trnfPosn.gameObject);
					m_nPosnDmg = 0;
					break;
				}
				
				if ( m_nPosnCnt-- > 0 )
				{
		            m_mon.AddHealthPoint(-1 * m_nPosnDmg);

				    DamageEffect(m_nPosnDmg);

		            UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

					if ( m_mon.CurrentHealthPoint > 0 )
					{
		                uiSliderHp.value = m_mon.CurrentHealthRatio;

						if ( m_mon.Type == "B" ) // 보스
						{
							m_trnfHpBarBoss.GetComponent<UISlider>().value = uiSliderHp.value;
						}
					}
					else
					{
						m_nPosnCnt = 0;
						m_nPosnDmg = 0;
		                DeadProcess();
		                m_player.NotifyDead();
						break;
					}
				}
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Bleed tick loop, the same as the poison loop except that it checks for a missing health bar
	/// before updating the slider.
	/// </summary>
	private IEnumerator ProcessBlood()
	{
		while ( true )
		{
			if ( !m_bDead )
			{
				if ( m_nBldCnt <= 0 )
				{
					Destroy(m_trnfBld.gameObject);
					m_nBldDmg = 0;
					break;
				}
				
				if ( m_nBldCnt-- > 0 )
				{
		            m_mon.AddHealthPoint(-1 * m_nBldDmg);

					DamageEffect(m_nBldDmg);
		            UISlider uiSliderHp = null;
		            if ( m_trnfHpBar != null )
					{		
		            	uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					}
					
					if ( m_mon.CurrentHealthPoint > 0 )
					{
						if ( uiSliderHp != null )
						{
		                	uiSliderHp.value = m_mon.CurrentHealthRatio;
						}
						
						if ( m_mon.Type == "B" ) // 보스
						{
							m_trnfHpBarBoss.GetComponent<UISlider>().value = uiSliderHp.value;
						}
					}
					else
					{
						m_nBldCnt = 0;
						m_nBldDmg = 0;
		                DeadProcess();
		                m_player.NotifyDead();
						break;
					}
				}
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Burn tick loop, the same as poison except that it only updates the monster's own slider, not
	/// the boss slider.
	/// </summary>
	private IEnumerator ProcessFire()
	{
		while ( true )
		{
			if ( !m_bDead )
			{
				if ( m_nFireCnt <= 0 )
				{
					Destroy(m_trnfFire.gameObject);
					m_nFireDmg = 0;
					break;
				}
				
				if ( m_nFireCnt-- > 0 )
				{
		            m_mon.AddHealthPoint(-1 * m_nFireDmg);

					DamageEffect(m_nFireDmg);
		            UISlider uiSliderHp = null;
		            if ( m_trnfHpBar != null )
					{		
		            	uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					}
					
					if ( m_mon.CurrentHealthPoint > 0 )
					{
						if ( uiSliderHp != null )
						{
		                	uiSliderHp.value = m_mon.CurrentHealthRatio;
						}
					}
					else
					{
						m_nFireCnt = 0;
						m_nFireDmg = 0;
		                DeadProcess();
		                m_player.NotifyDead();
						break;
					}
				}
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Counts the crowd-control effect objects still present, from 0 to 4. Movement only resumes
	/// once this reaches 0.
	/// </summary>
	private int GetStunCount()
	{
		int nRtn = 0;
		
		if ( m_trnfStun != null ) nRtn++;
		if ( m_trnfIce != null ) nRtn++;
		if ( m_trnfPanic != null ) nRtn++;
		if ( m_trnfElcStk != null ) nRtn++;
		
		return nRtn;
	}
	
	/// <summary>
	/// Timer for one stun application. With stuns at t=0 and t=1 that each last 3 s, the count goes
	/// 2, then 1 at t=3, and only at t=4 is the effect destroyed; the monster moves again only if
	/// no ice, fear or shock object remains.
	/// </summary>
	private IEnumerator ProcessStun(int nSec)
	{
		yield return new WaitForSeconds(nSec);
		m_nStunCnt--;
		if ( m_nStunCnt <= 0 )
		{
			if ( m_trnfStun != null )
			{
				Destroy(m_trnfStun.gameObject);
				m_trnfStun = null;
			}
			
			if ( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvStop = false;
				m_fSkillTm = 0f;
			}
		}
		
		Debug.Log("ProcessStun : " + m_bStop + ":" + m_bMvStop + ":" + m_fSkillTm);
	}
	
	private IEnumerator ProcessIce(int nSec)
	{
		yield return new WaitForSeconds(nSec);
		m_nIceCnt--;
		if ( m_nIceCnt <= 0 )
		{
			if ( m_trnfIce != null )
			{
				Destroy(m_trnfIce.gameObject);
				m_trnfIce = null;
			}
			
			if ( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvStop = false;
				m_fSkillTm = 0f;
			}
		}
	}
	
	private IEnumerator ProcessPanic(int nSec)
	{
		yield return new WaitForSeconds(nSec);
		m_nPanicCnt--;
		if ( m_nPanicCnt <= 0 )
		{
			if ( m_trnfPanic != null )
			{
				Destroy(m_trnfPanic.gameObject);
				m_trnfPanic = null;
			}
			
			if ( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvStop = false;
				m_fSkillTm = 0f;
			}
		}
	}
	
	private IEnumerator ProcessEShock(int nSec)
	{
		yield return new WaitForSeconds(nSec);
		
		m_nEShkCnt--;
		if ( m_nEShkCnt <= 0 )
		{
			if ( m_trnfElcStk != null )
			{
				Destroy(m_trnfElcStk.gameObject);
				m_trnfElcStk = null;
			}
			
			if ( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvStop = false;
				m_fSkillTm = 0f;
			}
		}
	}
	
	/// <summary>
	/// Clears the attack debuff after m_nDebufAtkTm seconds. DamagedRange stops this coroutine by
	/// name before restarting it, so reapplying the debuff restarts the full duration.
	/// </summary>
	private IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds(m_nDebufAtkTm);
		
		m_mon.DebuffAttack = 0f;
	}
	
	private IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds(m_nDebufDefTm);
		
        m_mon.DebuffDefense = 0f;
	}
	
	private IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		
        m_mon.DebuffAttackSpeed = 0f;
	}
	
	/// <summary>
	/// Skill hits. Effects spawn at pos_damage, damage applies only when skillAttackPoint is
	/// positive, and the skill type then adds damage over time ("T"), a stat debuff ("D") or crowd
	/// control ("S"). Unlike Damaged, this does not require the monster to be the current target.
	/// </summary>
	private void DamagedRange(SkillDamage skDmg)
    {
		if ( !m_bDead )
		{
			CHeroVO vo;
			
			if ( skDmg.isPlayer )
			{
				vo = m_player.Hero;
				if ( m_trnfTarget == null)
				{
					m_trnfTarget = m_player.transform;
				}
			}
			else
			{
				vo = GameObject.FindWithTag("Summon").GetComponent<CSummon>().Hero;
			}
			
			if ( m_mon.HealthPoint == m_mon.CurrentHealthPoint )
			{
				if ( !skDmg.isPlayer )
				{
					m_trnfTarget = GameObject.FindWithTag("Summon").transform;
					UnderAttack(false);
				}
				else
				{
					UnderAttack(true);
				}
			}
	        
			Transform trnfAtk = m_trnfChar.Find("pos_damage");
			
			float fDest = 2f; // 일반 히트 이펙트 소멸 시간
			if ( skDmg.isTarget && skDmg.skillVO.skillAttackedEffectPrefab != null )
	        {
				Transform trnfAtkSp= Instantiate(skDmg.skillVO.skillAttackedEffectPrefab, trnfAtk.position, trnfAtk.rotation) as Transform;
	            Destroy(trnfAtkSp.gameObject, 3f);
			}
			
	        if (skDmg.skillVO.skillGeneralAttackedEffectPrefab != null)
	        {
				Transform trnfAtkGn = Instantiate(skDmg.skillVO.skillGeneralAttackedEffectPrefab, trnfAtk.position, trnfAtk.rotation) as Transform;
	            Destroy(trnfAtkGn.gameObject, fDest);
	        }

			if ( skDmg.skillVO.skillAttackPoint > 0 )
			{
	        	
        		audio.PlayOneShot(skDmg.skillVO.skillAttackedSoundEffect);
			
				// Same reduction as Damaged, applied to the hero's total attack multiplied by the
				// skill multiplier, with a minimum of 1.
				int nDamage = (int)Mathf.Ceil(vo.AttackTotalPoint * skDmg.skillVO.skillAttackPoint * (8 * m_mon.MaxEnchant * m_mon.Level / 
					(8 * m_mon.MaxEnchant * m_mon.Level + m_mon.DefencePoint)));
				if ( nDamage == 0 )
				{
				    nDamage = 1;
				}
				
				// Attribute bonus when (hero attribute + 2) mod 5 equals the monster's attribute.
				// For example, hero attribute 4 beats monster attribute 1, and 55 damage becomes
				// 60 after truncating 60.5.
				if ( (vo.AttributeType + 2)%5 == m_mon.AttributeType )
				{
					nDamage = (int)(nDamage * 1.1f);
				}
				
		        m_mon.AddHealthPoint(-nDamage);

			    DamageEffect(nDamage);

	        	if ( !m_trnfHpBar.gameObject.activeSelf )
	        	{
	            	m_trnfHpBar.gameObject.SetActive( true );
	        	}
			}
			
			if ( skDmg.skillVO.skillType == "T" )
			{
				if ( skDmg.skillVO.stat == "P" )
				{
					int nCnt = m_nPosnCnt;
					// Ticks are half-seconds: a 3 s effect gives 6 ticks, and a hero attack of 200
					// with incRatio 0.6 gives 200 × 0.6 / 6 = 20 per tick. Reapplying replaces
					// both values, and a new loop starts only if the previous count was 0.
					m_nPosnCnt = (int)(skDmg.skillVO.effectTime / 0.5);
					m_nPosnDmg = (int)(vo.OriginAttackPoint * skDmg.skillVO.incRatio / m_nPosnCnt);
					if ( nCnt == 0 )
					{
						StartCoroutine("ProcessPoison");
					}
					if ( m_trnfPosn == null )
					{
						m_trnfPosn = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
		                m_trnfPosn.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfPosn.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]Poison![-]");
					Debug.Log("(m_player.Hero.Stat == P)");
				}
				else if ( skDmg.skillVO.stat == "B" )
				{
					int nCnt = m_nBldCnt;
					m_nBldCnt = (int)(skDmg.skillVO.effectTime / 0.5);
					m_nBldDmg = (int)(vo.OriginAttackPoint * skDmg.skillVO.incRatio / m_nBldCnt);
					if ( nCnt == 0 )
					{
						StartCoroutine("ProcessBlood");
					}
					if ( m_trnfBld == null )
					{
						m_trnfBld = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
		                m_trnfBld.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfBld.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]Bleed![-]");
					Debug.Log("(m_player.Hero.Stat == B)");
				}
				else if ( skDmg.skillVO.stat == "F" )
				{
					int nCnt = m_nFireCnt;
					m_nFireCnt = (int)(skDmg.skillVO.effectTime / 0.5);
					m_nFireDmg = (int)(vo.OriginAttackPoint * skDmg.skillVO.incRatio / m_nFireCnt);
					if ( nCnt == 0 )
					{
						StartCoroutine("ProcessFire");
					}
					if ( m_trnfFire == null )
					{
						m_trnfFire = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
		                m_trnfFire.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfFire.parent = m_trnfChar;
					}
					Debug.Log("(m_player.Hero.Stat == F)");
					TextEffect("[FF3C00]Burn![-]");
				}
			}
			else if ( skDmg.skillVO.skillType == "D" ) // debuff
			{
				if ( skDmg.skillVO.stat == "A" )
				{
					// The old timer is stopped first so the new duration counts from now. Each
					// application spawns a new effect object, destroyed after effectTime.
					StopCoroutine("StartDebuffAttack");
					m_mon.DebuffAttack = skDmg.skillVO.incRatio;
					m_trnfDebufAtk = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					m_trnfDebufAtk.parent = m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, skDmg.skillVO.effectTime);
					TextEffect("[FF3C00]Pow Down![-]");
					
					m_nDebufAtkTm = skDmg.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				}
				else if ( skDmg.skillVO.stat == "D" )
				{
					StopCoroutine("StartDebuffDefense");
					m_mon.DebuffDefense = skDmg.skillVO.incRatio;
					m_trnfDebufDef = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufDef.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, skDmg.skillVO.effectTime);
					TextEffect("[FF3C00]Def Down![-]");
					
					m_nDebufDefTm = skDmg.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				}
				else if ( skDmg.skillVO.stat == "S" )
				{
					StopCoroutine("StartDebuffAttackSpeed");
					m_mon.DebuffAttackSpeed = skDmg.skillVO.incRatio;
					m_trnfDebufAtkSpd = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtkSpd.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, skDmg.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Spd Down![-]");
					
					m_nDebufAtkSpdTm = skDmg.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}
			else if ( skDmg.skillVO.skillType == "S" )
			{
				// Every crowd-control kind freezes the monster at once. Its effect object is
				// created only if none exists, and each application starts its own timer before
				// raising the count.
				m_bStop = true;
				if ( skDmg.skillVO.stat == "S" )
				{
					Transform trnfPos = m_trnfChar.Find("pos_top");
					if ( m_trnfStun == null )
					{
						m_trnfStun = Instantiate(skDmg.skillVO.DebuffEffect, new Vector3(trnfPos.position.x, trnfPos.position.y + 0.5f, trnfPos.position.z) , transform.rotation) as Transform;
		                m_trnfStun.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfStun.parent = trnfPos;
					}
					StartCoroutine("ProcessStun", skDmg.skillVO.effectTime);
					m_nStunCnt++;
					TextEffect("[FF3C00]Stunned![-]");
				}
				else if ( skDmg.skillVO.stat == "I" )
				{
					if ( m_trnfIce == null )
					{
						m_trnfIce = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
		                m_trnfIce.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfIce.parent = m_trnfChar;
					}
					StartCoroutine("ProcessIce", skDmg.skillVO.effectTime);
					m_nIceCnt++;
					TextEffect("[FF3C00]Frozen![-]");
				}
				else if ( skDmg.skillVO.stat == "P" )
				{
					if ( m_trnfPanic == null )
					{
						m_trnfPanic = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
		                m_trnfPanic.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfPanic.parent = m_trnfChar;
					}
					StartCoroutine("ProcessPanic", skDmg.skillVO.effectTime);
					m_nPanicCnt++;
					TextEffect("[FF3C00]Fear![-]");
				}
				else if ( skDmg.skillVO.stat == "L" )
				{
					Transform trnfPos = m_trnfChar.Find("pos_middle");
					if ( m_trnfElcStk == null )
					{
						m_trnfElcStk = Instantiate(skDmg.skillVO.DebuffEffect, trnfPos.position, transform.rotation) as Transform;
		                m_trnfElcStk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
					}
					StartCoroutine("ProcessEShock", skDmg.skillVO.effectTime);
					m_nEShkCnt++;
					TextEffect("[FF3C00]Shock![-]");
				}
				
				// Crowd control also cancels the current move and attack and removes the attack
				// effect.
				m_bMove = false;
				m_bAttack = false;
				if ( m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
				m_bDead = false;
				m_bDamage = false;
			}
			
			// A hit that wakes the monster only starts movement when it is not frozen. The boss
			// bar is shown, but fever is not removed on this path.
			if ( !m_bLook )
			{
				m_bLook = true;
				if ( !m_bStop )
				{
					m_bMove = true;
				}
				if ( m_mon.Type == "B" && !m_trnfHpBarBoss.gameObject.activeSelf ) // 보스
				{
					m_trnfHpBarBoss.gameObject.SetActive(true);
				}
			}
			
			string sShader = "Self-Illumin/Diffuse";
			
			SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if ( renderer.material.shader.name != "Self-Illumin/Diffuse" )
	        {
	            m_shaderOld = renderer.material.shader;
	        }
			renderer.material.shader = Shader.Find (sShader);
			if ( renderer.material.HasProperty("_Color") )								
			{
				renderer.material.SetColor("_Color", new Color(1f, 0, 0, 1f));
			}
			StartCoroutine("RestoreShader");
				
			UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
	        if (m_mon.CurrentHealthPoint > 0)
	        {
	            uiSliderHp.value = m_mon.CurrentHealthRatio;
				if ( m_mon.Type == "B" ) // 보스
				{
					m_trnfHpBarBoss.GetComponent<UISlider>().value = uiSliderHp.value;
				}
	        }
	        else
	        {
	            DeadProcess();
	        }
	    }
	}
	
	/// <summary>
	/// Only one status label exists at a time; the previous one is destroyed. The text, which
	/// carries NGUI colour markup, is written into the prefab label before cloning. The label sits
	/// 1 above pos_top, LateUpdate keeps it there, and it lasts 3 s.
	/// </summary>
	private void TextEffect(string sTxt)
	{
		
		if ( m_trnfTxt != null )
		{
			Destroy(m_trnfTxt.gameObject);
		}
		
		UILabel lbl = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		lbl.text = sTxt;
		lbl.effectStyle = UILabel.Effect.Outline;
		lbl.effectColor = new Color(255, 255, 255);
		lbl.effectDistance = new Vector2(2, 2);
		
        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
		
        Destroy(m_trnfTxt.gameObject, 3f);
	}

	/// <summary>
	/// Death runs once, guarded by m_bDead, which is set last. It stops every status coroutine and
	/// destroys its effects, slides the body back, counts the kill, plays the death voice, pays out
	/// gold and experience, and disables the collider.
	/// </summary>
	private void DeadProcess()
	{
		if ( !m_bDead )
		{
			m_nPosnCnt = 0;
			m_nPosnDmg = 0;
			
			m_nBldCnt = 0;
			m_nBldDmg = 0;
			
			m_nFireCnt = 0;
			m_nFireDmg = 0;
			
			StopCoroutine("ProcessBlood");
			StopCoroutine("ProcessPoison");
			StopCoroutine("ProcessFire");
			StopCoroutine("ProcessStun");
			StopCoroutine("ProcessIce");
			StopCoroutine("ProcessPanic");
			StopCoroutine("ProcessEShock");
			StopCoroutine("StartDebuffAttack");
			StopCoroutine("StartDebuffDefense");
			StopCoroutine("StartDebuffAttackSpeed");
			
			if ( m_trnfPosn != null )
			{
				Destroy(m_trnfPosn.gameObject);
			}
			
			if ( m_trnfBld != null )
			{
				Destroy(m_trnfBld.gameObject);
			}
			
			if ( m_trnfStun != null )
			{
				Destroy(m_trnfStun.gameObject);
			}
			
			if ( m_trnfIce != null )
			{
				Destroy(m_trnfIce.gameObject);
			}
			
			if ( m_trnfFire != null )
			{
				Destroy(m_trnfFire.gameObject);
			}
			
			if ( m_trnfPanic != null )
			{
				Destroy(m_trnfPanic.gameObject);
			}
			
			if ( m_trnfElcStk != null )
			{
				Destroy(m_trnfElcStk.gameObject);
			}
			
			if ( m_trnfDebufAtk != null )
			{
				Destroy(m_trnfDebufAtk.gameObject);
			}
			
			if ( m_trnfDebufDef != null )
			{
				Destroy(m_trnfDebufDef.gameObject);
			}
			
			if ( m_trnfDebufAtkSpd != null )
			{
				Destroy(m_trnfDebufAtkSpd.gameObject);
			}

			if ( m_mon.Type != "X" )
			{
				TweenPosition twPos = transform.GetComponent<TweenPosition>();
			
				twPos.from = transform.position;
				// Knockback of 2 world units over 0.2 s; dividing by Scale cancels the scaling
				// that TransformPoint applies.
				twPos.to = transform.TransformPoint(Vector3.back * 2 / m_mon.Scale);
	            twPos.duration = 0.2f;
				twPos.ResetToBeginning();
				twPos.enabled = true;
				
				CGameProxy.Instance.MonsterDeadCount++;
			}

			if ( m_mon.Type != "X" )
			{
				PlaySoundHandler(4);
			}
 
	        if (m_trnfNoti != null)
	        {
	            Destroy(m_trnfNoti.gameObject);
	        }
			
			if ( m_trnfAtkEff != null)
			{
				Destroy(m_trnfAtkEff.gameObject);
			}
			
			// Removing the tag takes the corpse out of every FindGameObjectsWithTag("Monster")
			// search and makes AnimationEffectHandler return early for attack and skill effects.
			gameObject.tag = "Untagged";
			
			if ( m_mon.Type != "X" )
			{
				int nC = m_mon.DropGold;
				m_player.ReceiveRewards(nC, m_mon.Experience);
				
				StartCoroutine("StartGenerateGold", nC);
			}
			UISlider uiSliderHp = null;
			
			if ( m_trnfHpBar != null )
			{
				uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			}
			
			if ( uiSliderHp != null )
			{
	        	uiSliderHp.value = 0;
			}
			
			// Boss death slows time to 0.2 and kills the "D" monsters. Since the waits use scaled
			// time, DeadGuard's 0.02 s takes 0.1 s of real time and ResetTimeScale's 0.5 s takes
			// 2.5 s.
			if ( m_mon.Type == "B" ) // 보스
			{
				m_stgCtrl.IsBossDead = true;
				GameObject.Find("GameController").audio.Pause();
				m_trnfHpBarBoss.GetComponent<UISlider>().value = uiSliderHp.value;
				m_trnfHpBarBoss.Find("Foreground").gameObject.SetActive(false);
				Time.timeScale = 0.2f; 
				DeadAll();
				StartCoroutine("ResetTimeScale");
			}
			
			m_trnfChar.gameObject.GetComponent<BoxCollider>().enabled = false;
			
			Transform trnfMin = transform.Find("minimap_monster");
			if ( trnfMin != null )
			{
				Destroy(trnfMin.gameObject);
			}
			
			if ( m_trnfHpBar != null )
			{
	            Destroy(m_trnfHpBar.gameObject);
			}
	        m_bDead = true;
		}
	}
	
	/// <summary>
	/// Splits the gold into coin objects of up to 5 each, after the equipment gold bonus. For
	/// example, 23 gold gives ceil(4.6) = 5 coins holding 5, 5, 5, 5 and 3; with a 0.1 bonus, 25
	/// gives five coins of 5. Each coin is thrown upward with a random velocity, 0.02–0.05 s apart.
	/// </summary>
	private IEnumerator StartGenerateGold(int nCnt)
	{
		int nTmpCnt = nCnt;

		if ( m_player.Hero.EquipmentHp != null )
		{
			nTmpCnt = (int)(nTmpCnt * (1f + m_player.Hero.EquipmentHp.GetValue("gold")) );
		}
		
		int nSCnt = Mathf.CeilToInt(nTmpCnt / 5f);
		
		for( int i = 0 ; i < nSCnt ; i++ )
		{	
			
	        Transform trnf = Instantiate(m_trnfSGdPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
			trnf.name = "SmallGold";
			if ( nTmpCnt >= 5 )
			{
				trnf.GetComponent<CGoldController>().Count = 5;
			}
			else
			{
				trnf.GetComponent<CGoldController>().Count = nTmpCnt;
			}
			
			nTmpCnt -= 5;
			
			float fRndX = Random.Range(-1.8f, 1.8f);
			float fRndY = Random.Range(3f, 9f);
			float fRndZ = Random.Range(-1.8f, 1.8f);
			trnf.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.VelocityChange);		
			
			float fRndTm = Random.Range(0.02f, 0.05f);
			yield return new WaitForSeconds(fRndTm);
		}
	}
	
	/// <summary>
	/// Restores normal time 0.5 scaled seconds after a boss death, and resumes the music only when
	/// the BGM setting is "Y".
	/// </summary>
	private IEnumerator ResetTimeScale()
	{
		yield return new WaitForSeconds(0.5f);
		Time.timeScale = 1f;
		if ( CGameProxy.Instance.BGM == "Y" )
		{
			GameObject.Find("GameController").audio.Play();
		}
	}

    #region HelpMe
    /// <summary>
    /// Alerts every monster tagged "Monster" within 15 units, including this one at distance 0, so
    /// nearby monsters join the fight against the player or the summon.
    /// </summary>
    private void UnderAttack(bool bPlayer)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Monster");
        float fRng = 15f;
        foreach (GameObject obj in objs)
        {
            float fDist = Vector3.Distance(transform.position, obj.transform.position);
            if (fDist <= fRng)
            {
                obj.SendMessage("HelpMe", bPlayer);
            }
        }
    }

    /// <summary>
    /// Dropping the target makes Update skip detection, chasing and attacking while m_bLook stays
    /// set. The animator gets the cleared flags at once instead of on the next Update.
    /// </summary>
    public void StopAttack()
    {
        m_trnfTarget = null;
        m_bAttack = false;
        if (m_trnfAtkEff != null)
        {
            Destroy(m_trnfAtkEff.gameObject);
        }
        m_bMove = false;

        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", m_bAttack);
    }
    
	/// <summary>
	/// Moves this monster's attention from the summon back to the player, but only when it was
	/// chasing something other than the player.
	/// </summary>
	public void StopSummonAttack()
	{
	        Debug.Log("StopSummonAttackStopSummonAttack 11111111111");
		if ( m_trnfTarget != null && m_trnfTarget != m_player.transform )
		{
	        Debug.Log("StopSummonAttackStopSummonAttack 22222222222222");

			m_trnfTarget = m_player.transform;
		
	        m_bAttack = false;
	        if (m_trnfAtkEff != null)
		    {
		            Destroy(m_trnfAtkEff.gameObject);
	        }
	        m_bMove = false;
	        m_animator.SetBool("IsMove", m_bMove);
		    m_animator.SetBool("IsAttack", m_bAttack);
		}
	}

    /// <summary>
    /// Response to UnderAttack or AttackPlayer. Only an idle monster other than type "X" reacts: it
    /// looks, moves, takes the player or summon as target, reveals a boss bar and shows a 3 s
    /// notice icon.
    /// </summary>
    public void HelpMe(bool bPlayer)
    {
		if ( !m_bLook && m_mon.Type != "X" )
		{
			m_bMove = true;
			m_bLook = true;
			
	        if (bPlayer)
	        {
	            m_trnfTarget = m_player.transform;
	        }
	        else
	        {
				m_trnfTarget = GameObject.FindWithTag("Summon").transform;
	        }

			if ( m_mon.Type == "B" && !m_trnfHpBarBoss.gameObject.activeSelf ) // 보스
			{
				m_trnfHpBarBoss.gameObject.SetActive(true);
				m_player.RemoveFever();
			}
	        m_trnfNoti = Instantiate(m_trnfNotiPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
	        Destroy(m_trnfNoti.gameObject, 3);
		}
    }
	#endregion

	/// <summary>
	/// Sound codes 0, 1, 3 and 4 play clips, while 5, 6 and any other code are silent. The attack
	/// sound only plays when the target is tagged "Player", and the volume always returns to 1.
	/// </summary>
	public override void PlaySoundHandler(int nSnd)
	{
		switch (nSnd)
		{
		case 0:
	        audio.PlayOneShot(m_mon.RunSoundEffect);
			break;
			
		case 1:
	        audio.volume = 0.7f;
			if ( m_trnfTarget != null && m_trnfTarget.tag == "Player" )
			{
	        	audio.PlayOneShot(m_mon.AttackSoundEffect);
			}
			break;
			
		case 3:
	        audio.volume = 0.7f;
			if ( m_mon.SelectedSkillIndex > -1 )
			{
	        	audio.PlayOneShot(m_mon.SkillSoundEffect);
			}
			break;
			
		case 4:
	        audio.PlayOneShot(m_mon.DeathVoice);
			break;
			
		case 5:
			break;
			
		case 6:
			break;
		}
		
		audio.volume = 1f;
	}

	/// <summary>
	/// The hit lands with 1 unit more tolerance than Update's attack check, so a target that drifts
	/// slightly during the swing still takes the hit. The monster's GameObject goes with the
	/// Damaged message.
	/// </summary>
	public override void AttackHandler()
	{
		m_player = GameObject.Find("Player").GetComponent<CPlayer>();
		if ( m_trnfTarget != null )
		{
			float fRng = m_mon.AttackRange;
			if ( m_mon.AttackRange < m_player.Hero.AttackRange )
			{
				fRng = (m_player.Hero.AttackRange + ReviseRange ) * 1f/3;
			}

			if (Vector3.Distance(m_trnfTarget.position, transform.position) <= fRng + ReviseRange + 1f && m_mon.CurrentHealthPoint > 0 )
			{
	        	m_trnfTarget.SendMessage("Damaged", this.gameObject);
			}
		}
		
		if ( m_player.Hp <= 0 )
		{
			StopAttack();
		}
	}

	/// <summary>
	/// Fires the selected skill. It resets that skill's cooldown, then applies a timed buff, heals
	/// the boss by HealthPoint × skillAttack (1000 × 0.2 = 200), or starts the delayed area hits.
	/// </summary>
	public override void SkillAttackHandler()
	{
		if ( m_mon.SelectedSkillIndex == -1 )
		{
	        Debug.Log("SkillAttackHandler :: no skill Selected");
			return;
		}
		m_player = GameObject.Find("Player").GetComponent<CPlayer>();
        Debug.Log("SkillAttackHandler :: skill ");
		
        m_mon.ResetSkillCoolTime(m_mon.SelectedSkillIndex);
        Camera.main.SendMessage("OnShakeCamera");
	
		if ( m_mon.SkillType == "B" ) // "Buff"
		{
			Transform trnfBff = null;
			
	        Debug.Log("SkillAttackHandler :: Buff Start");
			switch ( m_mon.Stat )
			{
			case "D":
				m_mon.BuffDefence = m_mon.IncRatio;
				trnfBff = Instantiate(m_mon.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
	            trnfBff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
				trnfBff.parent = m_trnfChar.Find("pos_middle");
				Destroy(trnfBff.gameObject, m_mon.EffectTime);
				Debug.Log("##################### : " + Time.time );
				break;
				
			case "A":
				m_mon.BuffAttack = m_mon.IncRatio;
				trnfBff = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
	            trnfBff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
				trnfBff.parent = m_trnfChar;
				Destroy(trnfBff.gameObject, m_mon.EffectTime);
				break;
				
			case "S":
				m_mon.BuffAttackSpeed = m_mon.IncRatio;
				trnfBff = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
	            trnfBff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
				trnfBff.parent = m_trnfChar;
				Destroy(trnfBff.gameObject, m_mon.EffectTime);
				break;
				
			case "C":
				m_mon.BuffCritical = m_mon.IncRatio;
				trnfBff = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
	            trnfBff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
				trnfBff.parent = m_trnfChar;
				Destroy(trnfBff.gameObject, m_mon.EffectTime);
				break;
			}
			
			if ( trnfBff != null )
			{
        		// The buff is cleared after EffectTime by RemoveBuff, and only when one of the
        		// four known stats created an effect.
        		StartCoroutine(RemoveBuff(m_mon.Stat, m_mon.EffectTime));
			}
		}
		else if ( m_mon.SkillType == "H" ) // heal
		{
			if ( m_mon.CurrentHealthPoint > 0 )
			{
		        Transform trnfBff = Instantiate(m_mon.SkillEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
				trnfBff.parent = m_trnfChar.Find("pos_middle");
				m_mon.AddHealthPoint(m_mon.HealthPoint * m_mon.CharacterVO.skillAttack);
			
				Destroy(trnfBff.gameObject, m_mon.EffectTime);

				UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		        uiSliderHp.value = m_mon.CurrentHealthRatio;

				if ( m_mon.Type == "B" ) // 보스
				{
					m_trnfHpBarBoss = m_trnfRoot.Find("Panel/Boss");
					UISlider uiSliderHp2 = m_trnfHpBarBoss.GetComponent<UISlider>();
					uiSliderHp2.value = m_mon.CurrentHealthRatio;
				}
			}
		}
		else if ( m_mon.SkillType == "A" || m_mon.SkillType == "T" || m_mon.SkillType == "S" || m_mon.SkillType == "D" )
		{
			
			Vector3 v3 = m_trnfTarget.position;
			if ( m_mon.SkillEffect2 != null)
			{
	        	Transform trnfAtk = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
	            trnfAtk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
	        	Destroy(trnfAtk.gameObject, 3);
			}
			
			if ( m_mon.SkillProjectileEffect != null)
			{
				Transform trnfPrjSp = Instantiate(m_mon.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
	
	            trnfPrjSp.rigidbody.AddForce(transform.forward * 50f);
				Destroy(trnfPrjSp.gameObject, 1f);
			}
			
			StartCoroutine("StartSkillAttack", v3);
		}
	}

	
	/// <summary>
	/// Waits SkillDelay, then lands SkillCount hits, one every SkillDuration. For "M" skills the
	/// centre is the target's current position each time, so the distance is 0 and every hit lands
	/// while the monster lives; self-centred skills need the target within the damage radius plus
	/// ReviseRange.
	/// </summary>
	private IEnumerator StartSkillAttack(Vector3 v3)
	{
		CSkillVO vo = m_mon.SkillList[m_mon.SelectedSkillIndex];
		
        Debug.Log("StartSkillAttackStartSkillAttackStartSkillAttack : " + vo.SkillDelay);
		yield return new WaitForSeconds(vo.SkillDelay);
		
		for ( int i = 0 ; i < vo.SkillCount; i++ )
		{ 
			if ( vo.skillDamageObject == "M" )
			{
				m_v3TrgtPos = m_trnfTarget.position;
				
			}
			else
			{
				m_v3TrgtPos = transform.position;
				
			}
			if ( Vector3.Distance(m_v3TrgtPos, m_trnfTarget.position) <= vo.skillDamageRange + ReviseRange && m_mon.CurrentHealthPoint > 0 )
			{
        		m_trnfTarget.SendMessage("SkillDamaged", new SkillAttackObject(this.gameObject, vo));
				if ( m_player.Hp <= 0 )
				{
					StopAttack();
				} 
			}
			// When the player is the target, a summon inside the same area is hit as well.
			if ( m_trnfTarget == m_player.transform )
			{
				GameObject gmObjSmn = GameObject.FindWithTag("Summon");
				if ( gmObjSmn != null )
				{
					if ( Vector3.Distance(m_v3TrgtPos, gmObjSmn.transform.position) <= m_mon.SkillDamageRange + ReviseRange && m_mon.CurrentHealthPoint > 0 )
					{
        				gmObjSmn.transform.SendMessage("SkillDamaged", new SkillAttackObject(this.gameObject, vo));
					} 
				}
			}
			yield return new WaitForSeconds(vo.SkillDuration);
		}
		m_v3TrgtPos = Vector3.zero;
	}
	
	private IEnumerator RemoveBuff(string sDv, int nTm)
	{
		yield return new WaitForSeconds(nTm);
        Debug.Log("RemoveBuff :: ");
		
		switch ( sDv )
		{
		case "D":
        	m_mon.BuffDefence = 0;
			break;
			
		case "A":
        	m_mon.BuffAttack = 0;
			break;
			
		case "S":
        	m_mon.BuffAttackSpeed = 0;
			break;
			
		case "C":
        	m_mon.BuffCritical = 0;
			break;
		}
	}
	
	/// <summary>
	/// "dead" spawns the death effect and destroys the object after 0.2 s except for type "B",
	/// whose body remains. "box_dead" removes the treasure aura made in Start, then the box.
	/// </summary>
	public override void AnimationEndHandler(string sAni)
	{
		switch (sAni)
		{
		case "dmg":
            m_bDamage = false;
            m_animator.SetBool("IsDamage", m_bDamage);
			break;
			
		case "skill":
            Debug.Log("AnimationEndHandler :: skill ");
			
			m_mon.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
			m_v3TrgtPos = Vector3.zero;
			m_bMvStop = false;
			break;
			
		case "dead":
            Transform trnf = Instantiate(m_trnfDthEffPrf, transform.position, transform.rotation) as Transform;
            Destroy(trnf.gameObject, 1.5f);
            if (m_mon.Type != "B")
            {
                Destroy(gameObject, 0.2f);
            }
			break;
			
		case "box_dead":
		
			Destroy(m_trnfTrs.gameObject);
            Destroy(gameObject, 1.5f);
			break;
		}
	}

	public override void AnimationEffectHandler(int nEff)
	{
		Transform trnf = null;
		
		switch (nEff)
		{
		// Normal attack visuals. The projectile is tagged with shooter "M" and this monster; for
		// type "B" its collider height is multiplied by the scale so it lines up with the larger
		// model.
		case 1: // @@ Normal Attack Effect
			if ( m_bDead || transform.tag != "Monster" ) return;
            m_trnfAtkEff = Instantiate(m_mon.AttackEffect, transform.position, transform.rotation) as Transform;
			m_trnfAtkEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
            Destroy(m_trnfAtkEff.gameObject, 1.2f);
			
			if ( m_trnfTarget != null )
			{
				transform.LookAt(m_trnfTarget.transform.position);
				if ( m_mon.Projectile != null )
				{
            		Transform trnfProj = Instantiate(m_mon.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
					CProjectile proj = trnfProj.GetComponent<CProjectile>();
					
					if ( m_mon.Type == "B" )
					{
						BoxCollider coll = trnfProj.GetComponent<BoxCollider>();
						coll.size = new Vector3(coll.size.x, coll.size.y * m_mon.Scale, coll.size.z);
					}
					proj.Shooter = "M";
					proj.Monster = transform.GetComponent<CMonster>();
            		trnfProj.rigidbody.AddForce(transform.forward * 100f);
				}
			}
			break;
			
		case 2: // @@ Monster Skill Effect
			if ( m_mon.SelectedSkillIndex > -1 )
			{
				if ( m_bDead || transform.tag != "Monster" ) return;
	            if (m_mon.SkillEffect != null)
	            {        
	                trnf = Instantiate(m_mon.SkillEffect, transform.position, transform.rotation) as Transform;
					trnf.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					trnf.parent = m_trnfChar;
	                Destroy(trnf.gameObject, 3f);
	            }
			}
			break;
			
		case 3:

			// Box roll. The dungeon is the current one when Tutorial is "Y" and otherwise the
			// tutorial area's first dungeon. BoxPerList holds rising thresholds: with 20, 50, 80,
			// 100, a roll of 1–20 stuns the player, 21–50 grants fever (or a reward if fever is
			// already on), and 51–100 gives a reward.
			CDungeonVO dngVO = null;
			if ( CGameProxy.Instance.Tutorial == "Y" )
			{
				dngVO = CGameProxy.Instance.GetCurrentDungeon();
			}
			else
			{
				dngVO = CGameProxy.Instance.TutorialArea.DungeonList[0];
			}
			
			int nChance = UnityEngine.Random.Range(1, 101);
			if ( nChance <= dngVO.BoxPerList[0] )
			{
				if ( m_player.IsFever )
				{
					m_player.RemoveFever();
				}
				PlaySoundHandler(5);
				m_player.AttackStun();
	            trnf = Instantiate(m_trnfStn, transform.position, transform.rotation) as Transform;
	            Destroy(trnf.gameObject, 2f);
				
			}
			else if ( nChance <= dngVO.BoxPerList[1] )
			{
				if ( m_player.IsFever )
				{
					GiveReward(dngVO);
				}
				else
				{
					PlaySoundHandler(5);
					m_player.Fever();
		            trnf = Instantiate(m_trnfFvr, transform.position, transform.rotation) as Transform;
		            Destroy(trnf.gameObject, 2f);
				}
				
			}
			else
			{
				GiveReward(dngVO);
			}
			
			break;
		}
	}
	
	/// <summary>
	/// Second roll weighted by threshold gaps: with 20, 50, 80, 100, jewels get 80 − 50 = 30 and
	/// gold gets 100 − 80 = 20, so a roll of 1–30 out of 50 gives jewels. The gold case spawns the
	/// monster's projectile prefab as its visual and plays the death voice.
	/// </summary>
	private void GiveReward(CDungeonVO dgnVO)
	{
		int nJwlPiecMinChance = dgnVO.BoxPerList[2] - dgnVO.BoxPerList[1];
		int nNmlRwdMinChance = dgnVO.BoxPerList[3] - dgnVO.BoxPerList[2];
		
		int nChance = UnityEngine.Random.Range(1, nJwlPiecMinChance + nNmlRwdMinChance + 1);
		Transform trnf = null;
		if ( nChance <= nJwlPiecMinChance )
		{
			int nCnt = m_mon.JewelPieceCount;
			m_player.ReceiveRewardsJewel(nCnt);
		
            trnf = Instantiate(m_trnfJwlPrf, transform.position, transform.rotation) as Transform;
			PlaySoundHandler(6);
		}
		else
		{
			int nC = m_mon.DropGold;
			m_player.ReceiveRewards(nC, 0);
            trnf = Instantiate(m_mon.Projectile, transform.position, transform.rotation) as Transform;
			PlaySoundHandler(4);
		}
        Destroy(trnf.gameObject, 2f);
	}

	/// <summary>
	/// Retargets the player and releases the freeze flags and skill timer; the crowd-control counts
	/// and effect objects are left as they are.
	/// </summary>
	private void RevivePlayer()
	{
		m_trnfTarget = GameObject.Find("Player").transform;
		m_bStop = false;
		m_bMvStop = false;
		m_fSkillTm = 0f;
	}
	
}
