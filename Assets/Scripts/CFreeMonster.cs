/*
 * Runs one monster in a field stage. Start builds its model, health bar and effect prefabs from
 * the assigned CMonsterVO. Update then runs a per-frame state machine of noticing, chasing,
 * leashing home, range checks and, for type "B", timed skills, and writes the outcome into
 * Animator flags. Animation callbacks come back through the overridden handlers to land hits, fire
 * projectiles and end skills. Hits arrive at Damaged, DamagedRange and FeverDamage, which scale
 * damage by defence, flash the model, push it back and start timed effect coroutines. At zero
 * health DeadProcess stops every timer, drops rewards and notifies the parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every live stat stays in the CMonsterVO assigned through Monster, and Start reads it at once, so
/// a monster must be assigned before this component's first frame.
/// </summary>
public class CFreeMonster : CCharacter
{
    private const int BOSS_MON_NOTI_DIST = 30;

    private Transform m_trnfDmgPrf;
    /// <summary>
    /// Pushed once to the animator's IsReady parameter in Start; nothing in this class changes it
    /// afterwards.
    /// </summary>
    private bool m_bReady = true;
    /// <summary>
    /// Seconds built up toward a boss skill. Update tries to pick a skill at 2 s and starts its
    /// animation at 3 s, and the chase, cooldown and crowd-control paths reset it to 0.
    /// </summary>
    private float m_fSkillTm = 0.0f;
    private Transform m_trnfHpBar;
    private Transform m_trnfHpBarBoss;
    private Transform m_trnfTarget;
    private Transform m_trnfNotiPrf;
    private Transform m_trnfDthEffPrf;
    private Transform m_trnfDngrZnPrf;
    private Transform m_trnfCrPrf;
    private Transform m_trnfJwlPrf;
    private Transform m_trnfSGdPrf;
    private Transform m_trnfLGdPrf;
    private Transform m_trnfMgPrf;
    private Transform m_trnfGdKyPrf;
    private Transform m_trnfSvKyPrf;
    private Transform m_trnfBrKyPrf;
    private Transform m_trnfTxtPrf;
    /// <summary>
    /// The single status text on screen: TextEffect replaces it and LateUpdate keeps it over the
    /// body.
    /// </summary>
    private Transform m_trnfTxt;

    private Animator m_animator;
    private bool m_bMove = false;
    private bool m_bAttack = false;
    private bool m_bDead = false;
    private bool m_bDamage = false;
    /// <summary>
    /// Ground point a pending boss skill is aimed at. Vector3.zero doubles as the "none pending"
    /// marker: Update checks for it and AnimationEndHandler("skill") restores it.
    /// </summary>
    private Vector3 m_v3TrgtPos = Vector3.zero;
    /// <summary>
    /// True once the monster has noticed a foe. It gates chasing, the leash check and the boss
    /// skill timer, and only the leash clears it.
    /// </summary>
    private bool m_bLook = false;

    /// <summary>
    /// Latest notice marker. Update keeps it over the body and DeadProcess removes it early.
    /// </summary>
    private Transform m_trnfNoti;

    //treasure
    private Transform m_trnfTrs;
    private Transform m_trnfDropNPrf;
    private Transform m_trnfDropSPrf;

    private int m_nSklIdx = 0;
    private CFreePlayer m_player;
    private CMonsterVO m_mon;
    private Transform m_trnfChar;
    /// <summary>
    /// Ever-growing counter; its remainder by the skill count picks the next skill in turn.
    /// </summary>
    private int m_nSkill = 0;
    /// <summary>
    /// Latest basic-attack effect. It is destroyed early whenever the attack stops, so it does not
    /// linger after the monster idles or dies.
    /// </summary>
    private Transform m_trnfAtkEff;
    /// <summary>
    /// Set while a boss skill is being aimed, so the boss stops turning toward its target. The
    /// skill animation end clears it, and so does the expiry of the last crowd-control effect.
    /// </summary>
    private bool m_bMvStop = false;
    private Color m_colorOld;
    /// <summary>
    /// Shader in use before the red hit flash; RestoreShader puts it back.
    /// </summary>
    private Shader m_shaderOld;
    private Texture m_textureOld;
    /// <summary>
    /// Crowd-control freeze. While it is true, Update skips chasing, attacking and skills, and the
    /// damage methods skip knockback.
    /// </summary>
    private bool m_bStop = false;

    private AudioClip m_auItem;
    private AudioClip m_auTrBxEmpty;
    private AudioClip m_auTrBxJwl;
    /// <summary>
    /// Local position captured at the end of Start. The leash distance is measured from here, and
    /// GoInitPos tweens back to it.
    /// </summary>
    private Vector3 m_v3Init;
    private Transform m_trnfFvr;
    private Transform m_trnfStn;
    private Transform m_trnfRoot;
    private CStageController m_stgCtrl;

    /// <summary>
    /// Write-only switch that lets other components freeze or release this monster.
    /// </summary>
    public bool IsStop
    {
        set { m_bStop = value; }
    }
    /// <summary>
    /// Half the model's box depth in world units. Every range check adds it, so bigger models reach
    /// from their surface rather than their centre. For example, a box depth of 2 at scale 1.5
    /// gives 1.5. Before Start creates the model, it returns 1.
    /// </summary>
    public float ReviseRange
    {
        get
        {
            if (m_trnfChar == null)
                return 1;
            else
                return m_trnfChar.GetComponent<BoxCollider>().size.z * m_mon.Scale / 2.0f;
        }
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

    public CMonsterVO Monster
    {
        get { return m_mon; }
        // Assigning a value runs Init on it. Start then takes the prefab, scale and type from this
        // object.
        set
        {
            m_mon = value;
            m_mon.Init();
        }
    }

    public Transform TargetPlayer
    {
        get { return m_trnfTarget; }
    }

    public bool IsLook
    {
        get { return m_bLook; }
    }

    // Use this for initialization
    void Start()
    {
        // Start finds the player by object name. HelpMe, AttackHandler and RevivePlayer look it up
        // the same way later.
        m_trnfTarget = GameObject.Find("FreePlayer").transform;
        m_player = m_trnfTarget.GetComponent<CFreePlayer>();

        // A SOUND value of "N" mutes this monster's AudioSource for its whole life.
        if (CGameProxy.Instance.SOUND == "N")
            audio.enabled = false;

        // The model is spawned as a child at local origin, and uniform scale is applied to this
        // parent object, so the model and its collider scale with it.
        m_trnfChar = Instantiate(m_mon.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
        m_trnfChar.parent = transform;
        m_trnfChar.localPosition = new Vector3(0f, 0f, 0f);
        m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Monster");
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
        transform.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
        m_animator = m_trnfChar.gameObject.GetComponent<Animator>();
        // Hashes of the attack and run states are cached here; Update compares them against the
        // current state to choose the playback speed.
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
        m_nMvState = Animator.StringToHash("Base Layer.Run");

        m_animator.SetBool("IsReady", m_bReady);

        // The Effects001 bundle must already be loaded through CGameProxy. The prefabs taken from
        // it and from Resources are kept for hits, text, drops and death.
        AssetBundle bundle01 = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");

        m_trnfDropNPrf = bundle01.Load("rpmfx_item_normal", typeof(Transform)) as Transform;
        m_trnfDropSPrf = bundle01.Load("rpmfx_item_special", typeof(Transform)) as Transform;
        m_trnfCrPrf = bundle01.Load("rpmfx_hit_critical", typeof(Transform)) as Transform;
        m_trnfTxtPrf = bundle01.Load("DmgText", typeof(Transform)) as Transform;
        m_trnfFvr = bundle01.Load("rpmfx_treasure_buff", typeof(Transform)) as Transform;
        m_trnfStn = bundle01.Load("rpmfx_treasure_stun", typeof(Transform)) as Transform;

        m_trnfSGdPrf = Resources.Load("SmallGold", typeof(Transform)) as Transform;
        m_trnfLGdPrf = Resources.Load("LargeGold", typeof(Transform)) as Transform;
        m_trnfMgPrf = Resources.Load("MagicFrag", typeof(Transform)) as Transform;
        m_trnfGdKyPrf = Resources.Load("GoldKey", typeof(Transform)) as Transform;
        m_trnfSvKyPrf = Resources.Load("SilverKey", typeof(Transform)) as Transform;
        m_trnfBrKyPrf = Resources.Load("BronzeKey", typeof(Transform)) as Transform;
        // Type "X" puts its bar at body height and hides it further down. Every other type floats
        // the bar half a unit above pos_top, at the 49.96° tilt shared by all floating UI here.
        if (m_mon.Type == "X")
        {
            m_trnfHpBar = Instantiate(bundle01.Load("HpBarRed", typeof(Transform)), transform.position, Quaternion.identity) as Transform;
        }
        else
        {
            m_trnfHpBar = Instantiate(
                bundle01.Load("HpBarRed", typeof(Transform)),
                new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z),
                Quaternion.identity) as Transform;
            m_trnfHpBar.localEulerAngles = new Vector3(49.96f, 0.0f, 0.0f);
        }

        UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uiSliderHp.value = m_mon.CurrentHealthRatio;

        m_trnfRoot = GameObject.Find("UI Root").transform;

        // The collider is forced to height 2, centred at 1. Its width and depth keep the model's
        // values, which ReviseRange reads.
        BoxCollider boxColl = m_trnfChar.GetComponent<BoxCollider>();
        boxColl.size = new Vector3(boxColl.size.x, 2.0f, boxColl.size.z);
        boxColl.center = new Vector3(boxColl.center.x, 1.0f, boxColl.center.z);

        // Type "X" never moves or fights. It gets an extra effect object in m_trnfTrs, which
        // "box_dead" destroys, plus a hidden health bar and a trigger collider.
        if (m_mon.Type == "X")
        {
            m_trnfTrs = Instantiate(bundle01.Load("rpmfx_treasure_force", typeof(Transform)), transform.position, transform.rotation) as Transform;
            m_trnfHpBar.gameObject.SetActive(false);

            m_trnfChar.GetComponent<BoxCollider>().isTrigger = true;
        }

        m_trnfDmgPrf = bundle01.Load("DmgMonster", typeof(Transform)) as Transform;

        m_trnfNotiPrf = bundle01.Load("Noti", typeof(Transform)) as Transform;
        m_trnfDthEffPrf = bundle01.Load("rpmfx_mon_dead", typeof(Transform)) as Transform;
        m_trnfDngrZnPrf = bundle01.Load("rpmfx_magic_coordinate", typeof(Transform)) as Transform;
        m_trnfJwlPrf = bundle01.Load("rpmfx_treasure_jewel", typeof(Transform)) as Transform;

        AssetBundle bundle02 = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auItem = bundle02.Load("001_main_itemget_001", typeof(AudioClip)) as AudioClip;
        m_auTrBxEmpty = bundle02.Load("001_dg_boxopen_002", typeof(AudioClip)) as AudioClip;
        m_auTrBxJwl = bundle02.Load("001_dg_boxopen_003", typeof(AudioClip)) as AudioClip;
        // The leash anchor is taken only after the model and scale are in place.
        m_v3Init = transform.localPosition;

        // If the player is already dead or finished at spawn, the monster starts with no target.
        // It will not chase until HelpMe, Damaged, DamagedRange or RevivePlayer gives it one.
        if (m_mon.Type != "X")
        {
            if (m_player.IsDead || m_player.IsFinish2)
            {
                m_trnfTarget = null;
            }
            else
            {
                transform.LookAt(m_trnfTarget);
            }
        }
    }

    /// <summary>
    /// True while the leash tween carries the monster home. It blocks all chase and attack logic
    /// until GoInitPosFinish clears it or a new hit cancels the return.
    /// </summary>
    private bool m_bBack = false;
    // Update is called once per frame
    void Update()
    {
        // Flags set anywhere since the last frame reach the animator here, before this frame's
        // decisions. Animator transitions therefore trail a flag change by up to one frame.
        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", m_bAttack);
        m_animator.SetBool("IsDead", m_bDead);
        m_animator.SetBool("IsDamage", m_bDamage);

        Vector3 v3Body = transform.position;

        // Chase block: runs only for a living non-"X" monster that is neither heading home nor
        // frozen.
        if (!m_bBack && !m_bDead && m_mon.Type != "X" && !m_bStop)
        {
            if (m_trnfTarget != null)
            {
                // A boss aiming a skill keeps its facing toward the aim point instead of turning
                // after the target.
                if (m_mon.Type != "B" || !m_bMvStop)
                {
                    transform.LookAt(m_trnfTarget);
                }

                // Sight check: a ray from half a unit above the body along the facing, AttackRange
                // + 4 long, so range 2 sees 6 units ahead. A hit whose root is tagged Player
                // starts the chase once; the m_bLook guard stops further hits from spawning more
                // notice markers.
                Ray ray = new Ray(new Vector3(v3Body.x, v3Body.y + 0.5f, v3Body.z), transform.forward);
                float fDist = m_mon.AttackRange + 4.0f;
                Debug.DrawRay(ray.origin, ray.direction * fDist, Color.red);
                RaycastHit[] hits = Physics.RaycastAll(ray, fDist);
                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.transform.root.tag == "Player" && !m_bLook)
                    {
                        m_bMove = true;
                        m_bLook = true;
                        m_trnfNoti = Instantiate(
                            m_trnfNotiPrf,
                            m_trnfChar.Find("pos_top").position + Vector3.up * 1.5f,
                            Quaternion.identity) as Transform;
                        m_trnfNoti.localEulerAngles = new Vector3(49.96f, 0.0f, 0.0f);
                        Destroy(m_trnfNoti.gameObject, 1.5f);
                    }
                }
            }

            if (m_bMove && m_trnfTarget != null)
            {
                Vector3 v3Trgt = m_trnfTarget.position;
                // Steps straight toward the target at MoveSpeed units per second, with no pathing.
                // v3Body is refreshed so the range test below uses the new spot.
                transform.position = transform.position + (v3Trgt - v3Body).normalized * m_mon.MoveSpeed * Time.deltaTime;
                v3Body = transform.position;
            }
        }

        // Engage block: chooses between leashing home, attacking in place and resuming the chase.
        if (!m_bBack && !m_bDead && m_mon.Type != "X" && !m_bStop)
        {
            if (m_bLook && m_trnfTarget != null)
            {
                // Leash: at 30 or more local units from the spawn point the monster drops its
                // engagement and sets m_bBack. It starts GoInitPos by name, so a later hit can
                // stop it by the same name.
                float fDist = 30.0f;

                if (Vector3.Distance(transform.localPosition, m_v3Init) >= fDist)
                {
                    Debug.Log("GO BACK GO BACK GO BACK GO BACK");

                    m_bLook = false;
                    m_bBack = true;
                    transform.LookAt(m_v3Init);

                    //ready to go
                    StartCoroutine("GoInitPos");
                }
                else
                {
                    // When the hero outranges the monster, the monster's reach becomes a third of
                    // (hero range + ReviseRange). Hero range 6 and ReviseRange 1.5 give 2.5, and
                    // the test below then allows 2.5 + 1.5 = 4 units.
                    float fAtkRng = m_mon.AttackRange;
                    if (m_mon.AttackRange < m_player.Hero.AttackRange)
                    {
                        fAtkRng = (m_player.Hero.AttackRange + ReviseRange) * 1 / 3;

                    }

                    if (Vector3.Distance(m_trnfTarget.position, v3Body) <= fAtkRng + ReviseRange)
                    {
                        // In range, it attacks only while the player has HP. Otherwise it stands
                        // still and removes any lingering attack effect.
                        if (m_player.Hp > 0)
                        {
                            m_bAttack = true;
                        }
                        else
                        {
                            m_bAttack = false;
                            if (m_trnfAtkEff != null)
                                Destroy(m_trnfAtkEff.gameObject);
                        }

                        m_bMove = false;
                    }
                    else
                    {
                        // Out of range, it resumes chasing only when no boss skill is selected and
                        // the timer is under 3, so a boss mid-skill is not pulled away. The timer
                        // restarts here, so skill time only builds up while the boss stays in
                        // range.
                        if (m_fSkillTm < 3.0f && m_mon.SelectedSkillIndex == -1)
                        {
                            if (m_trnfTarget != null)
                            {
                                transform.LookAt(m_trnfTarget.transform.position);
                            }

                            m_bMove = true;
                            m_bAttack = false;
                            if (m_trnfAtkEff != null)
                                Destroy(m_trnfAtkEff.gameObject);
                            m_fSkillTm = 0.0f;
                        }
                    }
                }
            }
            // The notice marker follows the body across the ground but keeps its own height.
            if (m_trnfNoti != null)
            {
                m_trnfNoti.position = new Vector3(v3Body.x, m_trnfNoti.position.y, v3Body.z);
            }
        }

        // Boss skill block. The timer runs only while the boss is engaged, and a skill is chosen
        // only while the boss is in its attack state.
        if (!m_bDead && m_mon.Type == "B" && !m_bStop)
        {
            int nTmp = -1;
            if (m_bLook)
                m_fSkillTm += Time.deltaTime;

            if (m_fSkillTm >= 2.0f && m_bAttack)
            {
                if (m_mon.SelectedSkillIndex == -1)
                {
                    // Skills are tried in rotation: with three skills the tries go 0, 1, 2, 0 and
                    // so on. The counter advances even when the chosen skill is still cooling
                    // down.
                    nTmp = m_nSkill++ % m_mon.SkillList.Count;
                    if (m_v3TrgtPos == Vector3.zero)
                    {
                        // A ready skill is selected and aimed at the target's position or at the
                        // boss's own spot, depending on SkillDamageObject. A danger marker sized
                        // to damage range + ReviseRange shows for 2.2 s, and turning stops. A
                        // cooling skill resets the timer instead, so the next skill in the
                        // rotation is tried 2 s later.
                        if (m_mon.GetSkillCoolTimeByIndex(nTmp) >= m_mon.GetSkillCoolDownTimeByIndex(nTmp))
                        {
                            m_mon.SelectedSkillIndex = nTmp;

                            if (m_mon.SkillDamageObject == "M")
                            {
                                m_v3TrgtPos = m_trnfTarget.position;
                            }
                            else
                            {
                                m_v3TrgtPos = transform.position;
                            }

                            Transform trnfDngrZn = Instantiate(m_trnfDngrZnPrf, m_v3TrgtPos, Quaternion.identity) as Transform;
                            trnfDngrZn.localScale = new Vector3(m_mon.SkillDamageRange + ReviseRange, 1.0f, m_mon.SkillDamageRange + ReviseRange);
                            Destroy(trnfDngrZn.gameObject, 2.2f);

                            m_bMvStop = true;
                        }
                        else
                        {
                            m_fSkillTm = 0.0f;
                        }
                    }
                }

                // At timer 3, one second after selection, the selected index is written to the
                // animator's SkillIdx. AnimationEndHandler("skill") later clears the selection and
                // the aim point.
                if (m_fSkillTm >= 3.0f)
                {
                    m_fSkillTm = 0.0f;
                    if (m_mon.SelectedSkillIndex > -1)
                    {
                        m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
                    }
                }
            }
            // Cooldowns advance every frame the boss is alive and unfrozen, whether or not it is
            // engaged.
            m_mon.AddSkillCoolTime(Time.deltaTime);
        }

        // Playback speed follows buffs. The attack state plays at 1 + TotalBuffAttackSpeed (a buff
        // of 0.2 gives 1.2x), the run state at 1 + MoveSpeedRatio, and any other state at normal
        // speed.
        AnimatorStateInfo aniState = m_animator.GetCurrentAnimatorStateInfo(0);
        if (aniState.nameHash == m_nAtkState)
        {
            m_animator.speed = 1.0f + m_mon.TotalBuffAttackSpeed;
        }
        else if (aniState.nameHash == m_nMvState)
        {
            m_animator.speed = 1.0f + m_mon.MoveSpeedRatio;
        }
        else
        {
            m_animator.speed = 1.0f;
        }
    }

    /// <summary>
    /// Faces home and waits 0.1 s. It then drives the object's TweenPosition in local space from
    /// the current spot to the anchor over 2 s, with GoInitPosFinish registered for the end.
    /// </summary>
    IEnumerator GoInitPos()
    {
        transform.LookAt(m_v3Init);
        yield return new WaitForSeconds(0.1f);

        TweenPosition twPos = transform.GetComponent<TweenPosition>();
        twPos.worldSpace = false;
        twPos.from = transform.localPosition;
        twPos.to = m_v3Init;
        twPos.duration = 2.0f;
        EventDelegate.Add(twPos.onFinished, GoInitPosFinish);
        twPos.ResetToBeginning();
        twPos.enabled = true;
    }

    /// <summary>
    /// Removes itself from the finishing tweener so callbacks do not pile up across returns. It
    /// then clears the return and move flags and faces the target. m_bLook stays false, so the
    /// monster waits for sight, a hit or HelpMe.
    /// </summary>
    void GoInitPosFinish()
    {
        Debug.Log("GoInitPosFinish");
        EventDelegate.Remove(UITweener.current.onFinished, GoInitPosFinish);
        if (m_bBack)
        {
            m_bBack = false;
            m_bMove = false;
        }

        transform.LookAt(m_trnfTarget);
    }


    private int m_nAtkState;
    private int m_nMvState;
    /// <summary>
    /// Runs after movement and tweens each frame. A monster more than 30 local units off on x snaps
    /// back to the parent's origin, and the body is pinned at world height 2.8. The health bar and
    /// status text are then moved over the pinned body.
    /// </summary>
    void LateUpdate()
    {

        if (Mathf.Abs(transform.localPosition.x) > 30.0f)
        {
            transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }

        Vector3 v3Body = transform.position;
        transform.position = new Vector3(v3Body.x, 2.8f, v3Body.z);

        if (m_trnfHpBar != null)
        {
            m_trnfHpBar.transform.position = new Vector3(v3Body.x, m_trnfHpBar.position.y, v3Body.z);
        }

        if (m_trnfTxt != null)
        {
            m_trnfTxt.position = new Vector3(v3Body.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3Body.z);
        }
    }

    /// <summary>
    /// Depth-first search for the first transform with the given name. It checks the node itself,
    /// then each child subtree in order, and returns null when nothing matches.
    /// </summary>
    private Transform GetTransformByName(Transform trans, string sNm)
    {
        Transform trnfRtn = null;
        if (trans.name == sNm)
        {
            return trans;
        }
        else
        {
            foreach (Transform child in trans)
            {
                trnfRtn = GetTransformByName(child, sNm);
                if (trnfRtn != null)
                {
                    return trnfRtn;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Poison state: the effect object, the damage per 0.5 s tick and the ticks left; ProcessPoison
    /// consumes it. Bleed and burn below follow the same pattern with their own fields.
    /// </summary>
    private Transform m_trnfPosn;
    private int m_nPosnDmg = 0;
    private int m_nPosnCnt = 0;

    private Transform m_trnfBld;
    private int m_nBldDmg = 0;
    private int m_nBldCnt = 0;

    private Transform m_trnfFire;
    private int m_nFireDmg = 0;
    private int m_nFireCnt = 0;

    /// <summary>
    /// Crowd-control effect objects and per-kind counts of running timers. An effect object stays
    /// until its count falls to zero, and the freeze holds until every one of the four objects is
    /// gone.
    /// </summary>
    private Transform m_trnfStun;
    private Transform m_trnfIce;
    private Transform m_trnfPanic;
    private Transform m_trnfElcStk;
    private int m_nStunCnt = 0;
    private int m_nIceCnt = 0;
    private int m_nPanicCnt = 0;
    private int m_nEShkCnt = 0;

    /// <summary>
    /// Durations in seconds for the three stat debuffs. The matching StartDebuff coroutines read
    /// them when they start.
    /// </summary>
    private int m_nDebufAtkTm;
    private int m_nDebufDefTm;
    private int m_nDebufAtkSpdTm;

    private Transform m_trnfDebufAtk;
    private Transform m_trnfDebufDef;
    private Transform m_trnfDebufAtkSpd;

    /// <summary>
    /// The number is written into the prefab's own label before instancing, so the copy carries it.
    /// The copy is tweened from one to four units above pos_top and destroyed after 0.8 s. Type "X"
    /// shows no numbers.
    /// </summary>
    private void DamageEffect(float fDmg)
    {
        if (m_mon.Type != "X")
        {
            UILabel uiLabel = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
            uiLabel.text = fDmg.ToString();

            Transform fxTest = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
            fxTest.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
            fxTest.localEulerAngles = new Vector3(49.96f, 0.0f, 0.0f);

            TweenPosition twPos = fxTest.GetComponent<TweenPosition>();
            twPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 1.0f;
            twPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
            Destroy(fxTest.gameObject, 0.8f);
        }
    }

    /// <summary>
    /// Paired with the red flash in the damage methods. After 0.2 s it restores the shader saved in
    /// m_shaderOld and resets _Color to white.
    /// </summary>
    IEnumerator RestoreShader()
    {
        yield return new WaitForSeconds(0.2f);
        SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.shader = m_shaderOld;

        if (renderer.material.HasProperty("_Color"))
        {
            renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
        }
    }

    /// <summary>
    /// After 0.2 s, sets the model's main texture back to m_textureOld.
    /// </summary>
    IEnumerator RestoreTexture()
    {
        yield return new WaitForSeconds(0.2f);
        SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.mainTexture = m_textureOld;
    }

    /// <summary>
    /// Hit path whose defence scaling uses a fixed 500: 1000 damage against defence 500 costs 1000
    /// × 500 / 1000 = 500 HP. Unlike Damaged, it does not require this monster to be anyone's
    /// current target.
    /// </summary>
    void FeverDamage(float fDmg)
    {
        if (!m_bDead)
        {
            // Full health means this is the first hit, so nearby monsters are called to help.
            if (m_mon.HealthPoint == m_mon.CurrentHealthPoint)
            {
                UnderAttack(true);
            }

            int nDmg = (int)(fDmg * (500.0f / (500.0f + m_mon.DefencePoint)));

            m_mon.AddHealthPoint(-nDmg);
            // Amounts of a million or more still apply but show no floating number.
            if (fDmg < 1000000.0f)
                DamageEffect(nDmg);

            // A hit engages an idle monster and cancels a pending leash return.
            if (!m_bLook)
            {
                m_bLook = true;
                m_bMove = true;

                m_bBack = false;
                StopCoroutine("GoInitPos");
            }

            Transform fxTest = Instantiate(m_trnfCrPrf, m_trnfChar.Find("pos_damage").position, m_trnfChar.Find("pos_damage").rotation) as Transform;
            Destroy(fxTest.gameObject, 1.0f);

            UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            audio.PlayOneShot(m_player.Hero.AttackedSoundEffect);

            // Red flash. The current shader is saved only if it is not already the flash shader,
            // so a second hit within 0.2 s does not save the flash shader as the one to restore.
            string sShNm = "Self-Illumin/Diffuse";
            SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
            if (renderer.material.shader.name != "Self-Illumin/Diffuse")
                m_shaderOld = renderer.material.shader;

            renderer.material.shader = Shader.Find(sShNm);
            if (renderer.material.HasProperty("_Color"))
            {
                renderer.material.SetColor("_Color", new Color(1.0f, 0.0f, 0.0f, 1.0f));
            }
            StartCoroutine("RestoreShader");

            if (m_mon.CurrentHealthPoint > 0.0f)
            {
                uiSliderHp.value = m_mon.CurrentHealthRatio;

                // Knockback here aims to leave the monster 0.3 beyond the computed range. For
                // example, with hero range 4 against monster range 2, the range is 2; at distance
                // 1, fMoveDist is 1.3 and the monster moves 1.3 backwards. Differences of 0.4 or
                // less are ignored, and a negative value moves it forward.
                float fAtkRng = m_mon.AttackRange;
                if (m_mon.AttackRange < m_player.Hero.AttackRange)
                {
                    fAtkRng = m_player.Hero.AttackRange * 1 / 2;
                }
                else
                {
                    fAtkRng = m_player.Hero.AttackRange;
                }

                if (m_trnfTarget != null)
                {
                    float fDist = Vector3.Distance(m_trnfTarget.position, transform.position);

                    float fMoveDist = fAtkRng + 0.3f - fDist;

                    Debug.Log("Damaged :: fMoveDist :: " + fMoveDist);

                    if (Mathf.Abs(fMoveDist) > 0.4f && !m_bStop)
                    {
                        transform.Translate(Vector3.back * fMoveDist, UnityEngine.Space.Self);
                    }
                }
            }
            else
            {
                // A killing hit stops the player's attack before DeadProcess runs.
                m_player.StopAttack();
                DeadProcess();
            }
        }
    }

    /// <summary>
    /// Normal hit from the player or the summon; the Damage says which, and the summon is found by
    /// tag. The hit counts only when this monster is that attacker's TargetMonster, and otherwise
    /// it is ignored entirely.
    /// </summary>
    private void Damaged(Damage dmg)
    {
        if (!m_bDead)
        {
            CHeroVO hVO = null;
            CSummon smnDmg = null;
            // A player hit also gives a monster with no target the player as its target.
            if (dmg.isPlayer)
            {
                hVO = m_player.Hero;
                if (m_trnfTarget == null)
                {
                    m_trnfTarget = m_player.transform;
                }
            }
            else
            {
                smnDmg = GameObject.FindWithTag("Summon").GetComponent<CSummon>();
                hVO = smnDmg.Hero;
            }

            if (m_player.TargetMonster == gameObject || (smnDmg != null && smnDmg.TargetMonster == gameObject))
            {
                // On the first hit, a summon attacker becomes the target and nearby monsters are
                // called with false; a player attacker calls them with true.
                if (m_mon.HealthPoint == m_mon.CurrentHealthPoint)
                {
                    if (!dmg.isPlayer)
                    {
                        m_trnfTarget = smnDmg.transform;
                        UnderAttack(false);
                    }
                    else
                    {
                        UnderAttack(true);
                    }
                }

                // Defence scaling: damage × 8·MaxEnchant·Level / (8·MaxEnchant·Level + defence),
                // rounded up. A result of 0 is raised to 1, so every counted hit costs at least
                // one point.
                int nDmg = (int)Mathf.Ceil(dmg.damage * (8 * m_mon.MaxEnchant * m_mon.Level / (8 * m_mon.MaxEnchant * m_mon.Level + m_mon.DefencePoint)));
                if (nDmg == 0)
                {
                    nDmg = 1;
                }

                float fCurHp = m_mon.CurrentHealthPoint;
                m_mon.AddHealthPoint(-nDmg);

                // The floating number is capped at the HP that was left, so 45 damage against 30
                // remaining HP shows 30.
                if (dmg.damage < 1000000.0f)
                {
                    if (fCurHp < nDmg)
                    {
                        DamageEffect((int)fCurHp);
                    }
                    else
                    {
                        DamageEffect(nDmg);
                    }
                }


                if (!m_bLook)
                {
                    m_bLook = true;
                    m_bMove = true;

                    m_bBack = false;
                    StopCoroutine("GoInitPos");
                }

                UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                audio.PlayOneShot(hVO.AttackedSoundEffect);

                string sShNm = "Self-Illumin/Diffuse";
                SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
                if (renderer.material.shader.name != "Self-Illumin/Diffuse")
                    m_shaderOld = renderer.material.shader;

                renderer.material.shader = Shader.Find(sShNm);
                if (renderer.material.HasProperty("_Color"))
                {
                    renderer.material.SetColor("_Color", new Color(1.0f, 0.0f, 0.0f, 1.0f));
                }
                StartCoroutine("RestoreShader");

                if (m_mon.CurrentHealthPoint > 0.0f)
                {
                    uiSliderHp.value = m_mon.CurrentHealthRatio;

                    // Knockback range is a third of (hero range + ReviseRange) when the hero
                    // reaches at least as far as the monster. Otherwise it is the full hero range
                    // plus ReviseRange.
                    float fAtkRng = m_mon.AttackRange;
                    if (m_mon.AttackRange <= hVO.AttackRange)
                    {
                        fAtkRng = (hVO.AttackRange + ReviseRange) * 1 / 3;
                        Debug.Log("fRngfRngfRngfRngfRng 11111");
                    }
                    else
                    {
                        fAtkRng = hVO.AttackRange + ReviseRange;
                        Debug.Log("fRngfRngfRngfRngfRng 2222222");
                    }

                    if (m_trnfTarget != null)
                    {
                        float fDist = Vector3.Distance(m_trnfTarget.position, transform.position);

                        // Knockback triggers only when the target is closer than that range by
                        // more than 0.4. The monster faces the target and tweens backwards by the
                        // shortfall over 0.2 s. Dividing by Scale cancels the scale that
                        // TransformPoint applies: at scale 2, a shortfall of 1.0 becomes 0.5 local
                        // units, which is 1 world unit.
                        float fMoveDist = fAtkRng - fDist;

                        if (fMoveDist > 0.4f && !m_bStop)
                        {
                            transform.LookAt(m_trnfTarget);
                            TweenPosition twPos = transform.GetComponent<TweenPosition>();
                            twPos.worldSpace = true;
                            twPos.from = transform.position;

                            twPos.to = transform.TransformPoint(Vector3.back * fMoveDist / m_mon.Scale);

                            Debug.Log(fMoveDist + ":" + twPos.from + ":" + twPos.to);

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
    /// Ticks every 0.5 s, each tick using up one count and dealing m_nPosnDmg; at zero counts it
    /// removes the effect object and ends. A killing tick clears the counters, runs DeadProcess and
    /// notifies the player. DamagedRange refreshes the counts while this runs rather than starting
    /// a second loop.
    /// </summary>
    IEnumerator ProcessPoison()
    {
        while (true)
        {
            if (!m_bDead)
            {
                if (m_nPosnCnt <= 0)
                {
                    Destroy(m_trnfPosn.gameObject);
                    m_nPosnDmg = 0;
                    break;
                }

                if (m_nPosnCnt-- > 0)
                {
                    m_mon.AddHealthPoint(-1 * m_nPosnDmg);
                    DamageEffect(m_nPosnDmg);

                    UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    if (m_mon.CurrentHealthPoint > 0.0f)
                    {
                        uiSliderHp.value = m_mon.CurrentHealthRatio;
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
    /// The poison tick loop applied to bleed. A missing health bar is tolerated: HP still drops,
    /// but no slider is updated.
    /// </summary>
    IEnumerator ProcessBlood()
    {
        while (true)
        {
            if (!m_bDead)
            {
                if (m_nBldCnt <= 0)
                {
                    Destroy(m_trnfBld.gameObject);
                    m_nBldDmg = 0;
                    break;
                }

                if (m_nBldCnt-- > 0)
                {
                    m_mon.AddHealthPoint(-1 * m_nBldDmg);
                    DamageEffect(m_nBldDmg);

                    UISlider uiSliderHp = null;
                    if (m_trnfHpBar != null)
                    {
                        uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

                    }
                    if (m_mon.CurrentHealthPoint > 0.0f)
                    {
                        if (uiSliderHp != null)
                        {
                            uiSliderHp.value = m_mon.CurrentHealthRatio;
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
    /// The same 0.5 s tick loop for burn, with the same handling of a missing bar as bleed.
    /// </summary>
    IEnumerator ProcessFire()
    {
        while (true)
        {
            if (!m_bDead)
            {
                if (m_nFireCnt <= 0)
                {
                    Destroy(m_trnfFire.gameObject);
                    m_nFireDmg = 0;
                    break;
                }

                if (m_nFireCnt-- > 0)
                {
                    m_mon.AddHealthPoint(-1 * m_nFireDmg);
                    DamageEffect(m_nFireDmg);

                    UISlider uiSliderHp = null;
                    if (m_trnfHpBar != null)
                    {
                        uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

                    }

                    if (m_mon.CurrentHealthPoint > 0.0f)
                    {
                        if (uiSliderHp != null)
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
    /// Counts how many of the four crowd-control effect objects still exist. Zero is the signal
    /// that the freeze may end.
    /// </summary>
    private int GetStunCount()
    {
        int nRtn = 0;

        if (m_trnfStun != null)
            nRtn++;
        if (m_trnfIce != null)
            nRtn++;
        if (m_trnfPanic != null)
            nRtn++;
        if (m_trnfElcStk != null)
            nRtn++;

        return nRtn;
    }

    /// <summary>
    /// One timer per stun application. After nSec it lowers the count, and only the last expiring
    /// stun removes the effect. The freeze, turn lock and skill timer are released only if no other
    /// crowd-control object remains. For example, stuns of 3 s and 5 s keep the effect until the 5
    /// s timer ends.
    /// </summary>
    IEnumerator ProcessStun(int nSec)
    {
        yield return new WaitForSeconds(nSec);
        m_nStunCnt--;
        if (m_nStunCnt <= 0)
        {
            if (m_trnfStun != null)
            {
                Destroy(m_trnfStun.gameObject);
                m_trnfStun = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0.0f;
            }
        }
        Debug.Log("ProcessStun : " + m_bStop + ":" + m_bMvStop + ":" + m_fSkillTm);
    }

    /// <summary>
    /// Frozen-state timer with the same counting and release rule as ProcessStun.
    /// </summary>
    IEnumerator ProcessIce(int nSec)
    {
        yield return new WaitForSeconds(nSec);
        m_nIceCnt--;
        if (m_nIceCnt <= 0)
        {
            if (m_trnfIce != null)
            {
                Destroy(m_trnfIce.gameObject);
                m_trnfIce = null;
            }

            if (GetStunCount() == 0)
            {

                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0.0f;
            }
        }
    }

    /// <summary>
    /// Fear timer with the same counting and release rule as ProcessStun.
    /// </summary>
    IEnumerator ProcessPanic(int nSec)
    {
        yield return new WaitForSeconds(nSec);
        m_nPanicCnt--;
        if (m_nPanicCnt <= 0)
        {
            if (m_trnfPanic != null)
            {
                Destroy(m_trnfPanic.gameObject);
                m_trnfPanic = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0.0f;
            }
        }
    }

    /// <summary>
    /// Shock timer with the same counting and release rule as ProcessStun.
    /// </summary>
    IEnumerator ProcessEShock(int nSec)
    {
        yield return new WaitForSeconds(nSec);
        m_nEShkCnt--;
        if (m_nEShkCnt <= 0)
        {
            if (m_trnfElcStk != null)
            {
                Destroy(m_trnfElcStk.gameObject);
                m_trnfElcStk = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0.0f;
            }
        }
    }

    /// <summary>
    /// Each debuff timer waits the duration stored when the debuff was applied, then zeroes that
    /// debuff. DamagedRange stops the previous timer by name first, so a reapplication restarts the
    /// full duration.
    /// </summary>
    IEnumerator StartDebuffAttack()
    {
        yield return new WaitForSeconds(m_nDebufAtkTm);
        m_mon.DebuffAttack = 0.0f;
    }
    IEnumerator StartDebuffDefense()
    {
        yield return new WaitForSeconds(m_nDebufDefTm);
        m_mon.DebuffDefense = 0.0f;
    }
    IEnumerator StartDebuffAttackSpeed()
    {
        yield return new WaitForSeconds(m_nDebufAtkSpdTm);
        m_mon.DebuffAttackSpeed = 0.0f;
    }

    /// <summary>
    /// Skill hit, applied whether or not this monster is the attacker's target. The order is: the
    /// first-hit help call, hit effects, direct damage, then one status by skillType ("T" damage
    /// over time, "D" stat debuff, "S" crowd control). Engagement, the red flash and the health bar
    /// or death follow.
    /// </summary>
    private void DamagedRange(SkillDamage skDmg)
    {
        if (!m_bDead)
        {

            CHeroVO hVO = null;
            if (skDmg.isPlayer)
            {
                hVO = m_player.Hero;
                if (m_trnfTarget == null)
                {
                    m_trnfTarget = m_player.transform;
                }
            }
            else
            {
                hVO = GameObject.FindWithTag("Summon").GetComponent<CSummon>().Hero;
            }

            if (m_mon.HealthPoint == m_mon.CurrentHealthPoint)
            {
                if (!skDmg.isPlayer)
                {
                    m_trnfTarget = GameObject.FindWithTag("Summon").transform;
                    UnderAttack(false);
                }
                else
                {
                    UnderAttack(true);
                }
            }

            Transform trnfAdmgPoint = m_trnfChar.Find("pos_damage");

            float fDlayTm = 2.0f;
            // The targeted hit effect plays for 3 s only on the skill's main target. The general
            // hit effect plays on every monster struck, for 2 s.
            if (skDmg.isTarget && skDmg.skillVO.skillAttackedEffectPrefab != null)
            {
                Transform trnfEffSk1Atkd = Instantiate(
                    skDmg.skillVO.skillAttackedEffectPrefab,
                    trnfAdmgPoint.position,
                    trnfAdmgPoint.rotation) as Transform;
                Destroy(trnfEffSk1Atkd.gameObject, 3.0f);
            }

            if (skDmg.skillVO.skillGeneralAttackedEffectPrefab != null)
            {
                Transform trnfEffSk2Atkd = Instantiate(
                    skDmg.skillVO.skillGeneralAttackedEffectPrefab,
                    trnfAdmgPoint.position,
                    trnfAdmgPoint.rotation) as Transform;
                Destroy(trnfEffSk2Atkd.gameObject, fDlayTm);
            }


            if (skDmg.skillVO.skillAttackPoint > 0.0f)
            {
                audio.PlayOneShot(skDmg.skillVO.skillAttackedSoundEffect);

                // Skill damage is the hero's total attack times the skill's attack point. It is
                // scaled by the same defence ratio as Damaged, rounded up, and floored at 1.
                int nDmg = (int)
                Mathf.Ceil(
                (hVO.AttackTotalPoint * skDmg.skillVO.skillAttackPoint) *
                (8 * m_mon.MaxEnchant * m_mon.Level / (8 * m_mon.MaxEnchant * m_mon.Level + m_mon.DefencePoint)));

                if (nDmg == 0)
                {
                    nDmg = 1;
                }

                // Attribute advantage: when (hero attribute + 2) mod 5 equals the monster's
                // attribute, damage is multiplied by 1.1 and truncated. A hero of attribute 4
                // beats a monster of attribute 1, turning 50 into 55.
                if ((hVO.AttributeType + 2) % 5 == m_mon.AttributeType)
                {
                    nDmg = (int)(nDmg * 1.1f);
                }

                m_mon.AddHealthPoint(-nDmg);
                DamageEffect(nDmg);
            }

            if (skDmg.skillVO.skillType == "T")
            {
                if (skDmg.skillVO.stat == "P")
                {
                    // Reapplying poison resets the tick count to effectTime / 0.5, so 3 s gives 6
                    // ticks, and spreads OriginAttackPoint × incRatio across those ticks. A new
                    // ProcessPoison starts only when none was counting, and the effect object is
                    // spawned once and parented to the model.
                    int nPosTmp = m_nPosnCnt;
                    m_nPosnCnt = (int)(skDmg.skillVO.effectTime / 0.5);
                    m_nPosnDmg = (int)(hVO.OriginAttackPoint * skDmg.skillVO.incRatio / m_nPosnCnt);
                    if (nPosTmp == 0)
                    {
                        StartCoroutine("ProcessPoison");
                    }

                    if (m_trnfPosn == null)
                    {
                        m_trnfPosn = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPosn.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfPosn.parent = m_trnfChar;
                    }

                    TextEffect("[FF3C00]Poison![-]");
                    Debug.Log("(m_player.Hero.Stat == P)");
                }
                else if (skDmg.skillVO.stat == "B")
                {
                    // Bleed follows the poison rule with its own counters and loop.
                    int nBldmp = m_nBldCnt;
                    m_nBldCnt = (int)(skDmg.skillVO.effectTime / 0.5);
                    m_nBldDmg = (int)(hVO.OriginAttackPoint * skDmg.skillVO.incRatio / m_nBldCnt);
                    if (nBldmp == 0)
                    {
                        StartCoroutine("ProcessBlood");
                    }

                    if (m_trnfBld == null)
                    {
                        m_trnfBld = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfBld.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfBld.parent = m_trnfChar;
                    }

                    TextEffect("[FF3C00]Bleed![-]");
                    Debug.Log("(m_player.Hero.Stat == B)");
                }
                else if (skDmg.skillVO.stat == "F")
                {
                    // Burn follows the poison rule with its own counters and loop.
                    int nFireTmp = m_nFireCnt;
                    m_nFireCnt = (int)(skDmg.skillVO.effectTime / 0.5);
                    m_nFireDmg = (int)(hVO.OriginAttackPoint * skDmg.skillVO.incRatio / m_nFireCnt);
                    if (nFireTmp == 0)
                    {
                        StartCoroutine("ProcessFire");
                    }

                    if (m_trnfFire == null)
                    {
                        m_trnfFire = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfFire.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfFire.parent = m_trnfChar;
                    }
                    Debug.Log("(m_player.Hero.Stat == F)");

                    TextEffect("[FF3C00]Burn![-]");
                }
            }
            else if (skDmg.skillVO.skillType == "D")
            {
                if (skDmg.skillVO.stat == "A")
                {
                    // Attack debuff. The old expiry timer stops, and the new ratio replaces the
                    // old one instead of adding to it. A fresh effect lives for effectTime
                    // seconds, and a new timer clears the debuff afterwards. Defence and attack
                    // speed below work the same way.
                    StopCoroutine("StartDebuffAttack");
                    m_mon.DebuffAttack = skDmg.skillVO.incRatio;

                    m_trnfDebufAtk = Instantiate(
                        skDmg.skillVO.DebuffEffect,
                        transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    m_trnfDebufAtk.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtk.gameObject, skDmg.skillVO.effectTime);

                    TextEffect("[FF3C00]Pow Down![-]");
                    m_nDebufAtkTm = skDmg.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttack");
                }
                else if (skDmg.skillVO.stat == "D")
                {
                    StopCoroutine("StartDebuffDefense");
                    m_mon.DebuffDefense = skDmg.skillVO.incRatio;

                    m_trnfDebufDef = Instantiate(
                        skDmg.skillVO.DebuffEffect,
                        transform.position, transform.rotation) as Transform;
                    m_trnfDebufDef.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    m_trnfDebufDef.parent = m_trnfChar;
                    Destroy(m_trnfDebufDef.gameObject, skDmg.skillVO.effectTime);

                    TextEffect("[FF3C00]Def Down![-]");
                    m_nDebufDefTm = skDmg.skillVO.effectTime;
                    StartCoroutine("StartDebuffDefense");
                }
                else if (skDmg.skillVO.stat == "S")
                {
                    StopCoroutine("StartDebuffAttackSpeed");
                    m_mon.DebuffAttackSpeed = skDmg.skillVO.incRatio;

                    m_trnfDebufAtkSpd = Instantiate(
                        skDmg.skillVO.DebuffEffect,
                        transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtkSpd.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    m_trnfDebufAtkSpd.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtkSpd.gameObject, skDmg.skillVO.effectTime);

                    TextEffect("[FF3C00]Atk Spd Down![-]");
                    m_nDebufAtkSpdTm = skDmg.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttackSpeed");
                }
            }
            else if (skDmg.skillVO.skillType == "S")
            {
                // Every crowd-control skill freezes the monster, whatever its stat. Each kind adds
                // one timer and one count, and its effect object is spawned only if it is not
                // already present.
                m_bStop = true;

                if (skDmg.skillVO.stat == "S")
                {
                    Transform trnfPos_top = m_trnfChar.Find("pos_top");

                    if (m_trnfStun == null)
                    {
                        m_trnfStun = Instantiate(skDmg.skillVO.DebuffEffect,
                            new Vector3(trnfPos_top.position.x, trnfPos_top.position.y + 0.5f, trnfPos_top.position.z),
                            transform.rotation) as Transform;
                        m_trnfStun.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfStun.parent = trnfPos_top;
                    }
                    // The timer starts before the count rises, but its first step is a wait, so
                    // its decrement always comes after this increment.
                    StartCoroutine("ProcessStun", skDmg.skillVO.effectTime);
                    m_nStunCnt++;
                    TextEffect("[FF3C00]Stunned![-]");
                }
                else if (skDmg.skillVO.stat == "I")
                {
                    if (m_trnfIce == null)
                    {
                        m_trnfIce = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfIce.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfIce.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessIce", skDmg.skillVO.effectTime);
                    m_nIceCnt++;
                    TextEffect("[FF3C00]Frozen![-]");
                }
                else if (skDmg.skillVO.stat == "P")
                {

                    if (m_trnfPanic == null)
                    {
                        m_trnfPanic = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPanic.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfPanic.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessPanic", skDmg.skillVO.effectTime);
                    m_nPanicCnt++;
                    TextEffect("[FF3C00]Fear![-]");
                }
                else if (skDmg.skillVO.stat == "L")
                {
                    if (m_trnfElcStk == null)
                    {
                        m_trnfElcStk = Instantiate(skDmg.skillVO.DebuffEffect,
                            m_trnfChar.Find("pos_middle").position,
                            transform.rotation) as Transform;
                        m_trnfElcStk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                    }
                    StartCoroutine("ProcessEShock", skDmg.skillVO.effectTime);
                    m_nEShkCnt++;
                    TextEffect("[FF3C00]Shock![-]");
                }
                // A frozen monster drops movement, attack and any lingering attack effect at once.
                m_bMove = false;
                m_bAttack = false;

                if (m_trnfAtkEff != null)
                    Destroy(m_trnfAtkEff.gameObject);
                m_bDead = false;
                m_bDamage = false;
            }

            // An idle monster engages, but it starts moving only if this hit did not freeze it.
            if (!m_bLook)
            {
                m_bLook = true;
                if (!m_bStop)
                {
                    m_bMove = true;
                }
            }
            string sShNm = "Self-Illumin/Diffuse";
            SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
            if (renderer.material.shader.name != "Self-Illumin/Diffuse")
                m_shaderOld = renderer.material.shader;

            renderer.material.shader = Shader.Find(sShNm);
            if (renderer.material.HasProperty("_Color"))
            {
                renderer.material.SetColor("_Color", new Color(1.0f, 0.0f, 0.0f, 1.0f));
            }
            StartCoroutine("RestoreShader");

            // The health bar is read here without a null check, unlike the tick loops, so it must
            // still exist at this point.
            UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

            // A death here does not stop the player's attack, unlike in Damaged and FeverDamage.
            if (m_mon.CurrentHealthPoint > 0.0f)
            {
                uiSliderHp.value = m_mon.CurrentHealthRatio;
            }
            else
            {
                DeadProcess();
            }
        }

    }

    /// <summary>
    /// Only one status text exists at a time: the previous one is destroyed and the text is written
    /// into the prefab's label before instancing. The copy appears one unit above pos_top for 3 s,
    /// and LateUpdate keeps it over the body.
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
        uiLabel.effectColor = new Color(255.0f, 255.0f, 255.0f);
        uiLabel.effectDistance = new Vector2(2, 2);

        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.localEulerAngles = new Vector3(49.96f, 0.0f, 0.0f);
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);

        Destroy(m_trnfTxt.gameObject, 3.0f);
    }

    /// <summary>
    /// Runs once, guarded by m_bDead, which is set only at the very end. It first zeroes and stops
    /// every damage-over-time, crowd-control and debuff timer by name and destroys their effect
    /// objects, so none can tick on a dead monster.
    /// </summary>
    private void DeadProcess()
    {
        if (!m_bDead)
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

            if (m_trnfPosn != null)
            {
                Destroy(m_trnfPosn.gameObject);
            }
            if (m_trnfBld != null)
            {
                Destroy(m_trnfBld.gameObject);
            }
            if (m_trnfStun != null)
            {
                Destroy(m_trnfStun.gameObject);
            }
            if (m_trnfIce != null)
            {
                Destroy(m_trnfIce.gameObject);
            }
            if (m_trnfFire != null)
            {
                Destroy(m_trnfFire.gameObject);
            }
            if (m_trnfPanic != null)
            {
                Destroy(m_trnfPanic.gameObject);
            }
            if (m_trnfElcStk != null)
            {
                Destroy(m_trnfElcStk.gameObject);
            }
            if (m_trnfDebufAtk != null)
            {
                Destroy(m_trnfDebufAtk.gameObject);
            }
            if (m_trnfDebufDef != null)
            {
                Destroy(m_trnfDebufDef.gameObject);
            }
            if (m_trnfDebufAtkSpd != null)
            {
                Destroy(m_trnfDebufAtkSpd.gameObject);
            }

            // Only non-"X" deaths raise the kill count, play the death sound and roll a random
            // drop.
            if (m_mon.Type != "X")
            {
                CGameProxy.Instance.MonsterDeadCount++;
            }
            else
            {

            }

            // A 0.2 s tween pushes the body 2 world units backwards; dividing by Scale undoes the
            // scaling in TransformPoint.
            TweenPosition twPos = transform.GetComponent<TweenPosition>();
            twPos.worldSpace = true;
            twPos.from = transform.position;

            twPos.to = transform.TransformPoint(Vector3.back * 2.0f / m_mon.Scale);

            twPos.duration = 0.2f;

            twPos.ResetToBeginning();
            twPos.enabled = true;

            if (m_mon.Type != "X")
            {
                PlaySoundHandler(4);
            }

            if (m_trnfNoti != null)
            {
                Destroy(m_trnfNoti.gameObject);
            }

            if (m_trnfAtkEff != null)
            {
                Destroy(m_trnfAtkEff.gameObject);
            }
            // Dropping the Monster tag removes the body from UnderAttack's search and makes
            // AnimationEffectHandler ignore later attack events.
            gameObject.tag = "Untagged";

            if (m_mon.Type != "X")
            {
                GiveReward(m_mon.Type);
            }

            UISlider uiSldrHp = null;
            if (m_trnfHpBar != null)
            {
                uiSldrHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            }

            if (uiSldrHp != null)
                uiSldrHp.value = 0.0f;

            // Disabling the collider stops further hits and sight hits on the body. The object
            // itself is destroyed later by the "dead" or "box_dead" animation end.
            BoxCollider box = m_trnfChar.gameObject.GetComponent<BoxCollider>();
            box.enabled = false;

            Transform trnfMonMini = transform.Find("minimap_monster");
            if (trnfMonMini != null)
            {
                Destroy(trnfMonMini.gameObject);
            }
            if (m_trnfHpBar != null)
            {
                Destroy(m_trnfHpBar.gameObject);
            }

            m_bDead = true;
            // The parent is sent DecreaseMonster, so the monster is expected to live under a
            // parent that handles it.
            transform.parent.SendMessage("DecreaseMonster");
        }
    }


    /// <summary>
    /// Waits one second in scaled time, then sets Time.timeScale back to 1.
    /// </summary>
    IEnumerator ResetTimeScale()
    {
        yield return new WaitForSeconds(1.0f);
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Calls HelpMe on every object tagged Monster within 15 units, passing whether the attacker
    /// was the player. Dead monsters are left out because DeadProcess untags them.
    /// </summary>
    private void UnderAttack(bool bPlayer)
    {
        GameObject[] anes = GameObject.FindGameObjectsWithTag("Monster");

        float fCallDist = 15.0f;

        foreach (GameObject ane in anes)
        {
            float fDist = Vector3.Distance(transform.position, ane.transform.position);

            if (fDist <= fCallDist)
            {
                ane.SendMessage("HelpMe", bPlayer);
            }
        }
    }

    /// <summary>
    /// Drops the target and stops attack and movement. The flags go to the animator at once rather
    /// than waiting for Update, and the monster stays engaged but idle until something gives it a
    /// target again.
    /// </summary>
    public void StopAttack()
    {
        m_trnfTarget = null;
        m_bAttack = false;
        if (m_trnfAtkEff != null)
            Destroy(m_trnfAtkEff.gameObject);
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", m_bAttack);
    }

    /// <summary>
    /// An idle, living non-"X" monster engages. It chases the player found by name or the summon
    /// found by tag, and shows a notice marker for 3 s.
    /// </summary>
    public void HelpMe(bool bPlayer)
    {
        if (!m_bDead && !m_bLook && m_mon.Type != "X")
        {
            m_bMove = true;
            m_bLook = true;
            if (bPlayer)
            {
                m_trnfTarget = GameObject.Find("FreePlayer").transform;
                m_player = m_trnfTarget.GetComponent<CFreePlayer>();
            }
            else
            {
                m_trnfTarget = GameObject.FindWithTag("Summon").transform;
            }
            if (m_trnfChar != null)
            {
                m_trnfNoti = Instantiate(m_trnfNotiPrf,
                    new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z),
                    Quaternion.identity) as Transform;
                m_trnfNoti.localEulerAngles = new Vector3(49.96f, 0.0f, 0.0f);
                Destroy(m_trnfNoti.gameObject, 3.0f);
            }
        }
    }

    /// <summary>
    /// Case 1 plays the attack sound only when the target is tagged Player, and case 3 only while a
    /// skill is selected; cases 5 and 6 play nothing. Cases 1 and 3 set the volume to 0.7, and
    /// every call ends by setting it back to 1.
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
                if (m_trnfTarget != null && m_trnfTarget.tag == "Player")
                {
                    audio.PlayOneShot(m_mon.AttackSoundEffect);
                }
                break;
            case 3:
                audio.volume = 0.7f;
                if (m_mon.SelectedSkillIndex > -1)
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

        audio.volume = 1.0f;
    }

    /// <summary>
    /// Lands a basic attack. The target is sent "Damaged" with this object if it is within Update's
    /// reach plus one unit of slack and the monster still has HP. Whenever the player has no HP
    /// left, the attack ends.
    /// </summary>
    public override void AttackHandler()
    {
        m_player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();
        if (m_trnfTarget != null)
        {
            float fAtkRng = m_mon.AttackRange;

            if (m_mon.AttackRange < m_player.Hero.AttackRange)
            {
                fAtkRng = (m_player.Hero.AttackRange + ReviseRange) * 1 / 3;
            }

            if (Vector3.Distance(m_trnfTarget.position, transform.position) <= fAtkRng + ReviseRange + 1 && m_mon.CurrentHealthPoint > 0)
            {
                m_trnfTarget.SendMessage("Damaged", gameObject);
            }
        }

        if (m_player.Hp <= 0)
        { 
            StopAttack();
        }
    }

    /// <summary>
    /// Does nothing without a selected skill. Otherwise it restarts that skill's cooldown, shakes
    /// the camera and acts by SkillType. "B" applies a self buff of IncRatio that RemoveBuff clears
    /// after EffectTime, and "H" heals. "A", "T", "S" and "D" play effects and start
    /// StartSkillAttack at the aim point stored in Update.
    /// </summary>
    public override void SkillAttackHandler()
    {
        if (m_mon.SelectedSkillIndex == -1)
        {
            Debug.Log("SkillAttackHandler :: no skill Selected");
            return;
        }

        m_player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();

        Debug.Log("SkillAttackHandler :: skill ");
        m_mon.ResetSkillCoolTime(m_mon.SelectedSkillIndex);
        Camera.main.SendMessage("OnShakeCamera");
        if (m_mon.SkillType == "B")
        {
            Transform eff2 = null;
            Debug.Log("SkillAttackHandler :: Buff Start");
            // Each buff stat replaces its value rather than stacking. An unknown stat leaves eff2
            // null, so no removal timer starts.
            switch (m_mon.Stat)
            {
                case "D":
                    m_mon.BuffDefence = m_mon.IncRatio;
                    eff2 = Instantiate(m_mon.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                    eff2.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    eff2.parent = m_trnfChar.Find("pos_middle");
                    Destroy(eff2.gameObject, m_mon.EffectTime);
                    Debug.Log("##################### : " + Time.time);
                    break;
                case "A":
                    m_mon.BuffAttack = m_mon.IncRatio;
                    eff2 = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                    eff2.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    eff2.parent = m_trnfChar;
                    Destroy(eff2.gameObject, m_mon.EffectTime);
                    break;
                case "S":
                    m_mon.BuffAttackSpeed = m_mon.IncRatio;
                    eff2 = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                    eff2.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    eff2.parent = m_trnfChar;
                    Destroy(eff2.gameObject, m_mon.EffectTime);
                    break;
                case "C":
                    m_mon.BuffCritical = m_mon.IncRatio;
                    eff2 = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                    eff2.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    eff2.parent = m_trnfChar;
                    Destroy(eff2.gameObject, m_mon.EffectTime);
                    break;
            }

            if (eff2 != null)
            {
                StartCoroutine(RemoveBuff(m_mon.Stat, m_mon.EffectTime));
            }
        }
        else if (m_mon.SkillType == "H")
        {
            if (m_mon.CurrentHealthPoint > 0.0f)
            {
                Transform eff2 = Instantiate(m_mon.SkillEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                eff2.parent = m_trnfChar.Find("pos_middle");

                // The heal is max HP times the skill attack value: 1000 HP and 0.2 heals 200.
                m_mon.AddHealthPoint(m_mon.HealthPoint * m_mon.CharacterVO.skillAttack);

                Destroy(eff2.gameObject, m_mon.EffectTime);

                UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                uiSliderHp.value = m_mon.CurrentHealthRatio;
            }
        }
        else if (m_mon.SkillType == "A" || m_mon.SkillType == "T" || m_mon.SkillType == "S" || m_mon.SkillType == "D")
        {
            Vector3 v3Trgt = m_v3TrgtPos;

            if (m_mon.SkillEffect2 != null)
            {
                Transform eff2 = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                eff2.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                Destroy(eff2.gameObject, 3.0f);
            }
            if (m_mon.SkillProjectileEffect != null)
            {
                Transform fxPjtile = Instantiate(
                    m_mon.SkillProjectileEffect,
                    m_trnfChar.transform.Find("pos_bullet").position,
                    transform.rotation) as Transform;
                // The skill projectile is visual only: it gets a forward push of 50 and is
                // destroyed after 1 s. Damage comes from StartSkillAttack.
                fxPjtile.rigidbody.AddForce(transform.forward * 50.0f);
                Destroy(fxPjtile.gameObject, 1.0f);
            }
            StartCoroutine("StartSkillAttack", v3Trgt);
        }
    }

    /// <summary>
    /// Waits SkillDelay, then lands SkillCount hits spaced SkillDuration apart. Each hit reaches
    /// the target only if it stands within skillDamageRange + ReviseRange of the aim point captured
    /// when the skill was chosen, so leaving the marked zone avoids it. When the target is the
    /// player, a summon inside the zone is hit too.
    /// </summary>
    IEnumerator StartSkillAttack(Vector3 v3)
    {
        CSkillVO skillVO = m_mon.SkillList[m_mon.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);
        for (int i = 0; i < skillVO.SkillCount; i++)
        {
            if (Vector3.Distance(v3, m_trnfTarget.position) <= skillVO.skillDamageRange + ReviseRange && m_mon.CurrentHealthPoint > 0)
            {
                m_trnfTarget.SendMessage("SkillDamaged",
                    new SkillAttackObject(gameObject, skillVO));

                if (m_player.Hp <= 0)
                {
                    StopAttack();
                }
            }
            if (m_trnfTarget == m_player.transform)
            {
                GameObject gmObjSmn = GameObject.FindWithTag("Summon");
                if (gmObjSmn != null)
                {
                    if (UnityEngine.Vector3.Distance(v3, gmObjSmn.transform.position) <= m_mon.SkillDamageRange + ReviseRange && m_mon.CurrentHealthPoint > 0)
                    {
                        gmObjSmn.transform.SendMessage(
                           "SkillDamaged",
                           new SkillAttackObject(gameObject, skillVO));
                    }
                }
            }
            yield return new WaitForSeconds(skillVO.SkillDuration);
        }
    }

    /// <summary>
    /// After nTm seconds, zeroes the buff named by sDv on the monster.
    /// </summary>
    IEnumerator RemoveBuff(string sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);
        Debug.Log("RemoveBuff :: ");
        switch (sDv)
        {
            case "D":
                m_mon.BuffDefence = 0.0f;
                break;
            case "A":
                m_mon.BuffAttack = 0.0f;
                break;
            case "S":
                m_mon.BuffAttackSpeed = 0.0f;
                break;
            case "C":
                m_mon.BuffCritical = 0.0f;
                break;
        }

    }

    /// <summary>
    /// Receives the name of a finished animation. "dmg" clears the hurt flag, and "skill" clears
    /// the selected skill, aim point and turn lock so the boss can choose again. "dead" spawns the
    /// death effect and destroys the monster 0.2 s later; "box_dead" removes the m_trnfTrs object
    /// and destroys the monster after 1.5 s.
    /// </summary>
    public override void AnimationEndHandler(string sAni)
    {
        if (sAni == "dmg")
        {
            m_bDamage = false;
            m_animator.SetBool("IsDamage", m_bDamage);
        }
        else if (sAni == "skill")
        {
            Debug.Log("AnimationEndHandler :: skill ");
            m_mon.SelectedSkillIndex = -1;
            m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
            m_v3TrgtPos = Vector3.zero;
            m_bMvStop = false;
        }
        else if (sAni == "dead")
        {
            Transform fx_Dth = Instantiate(m_trnfDthEffPrf, transform.position, transform.rotation) as Transform;
            Destroy(fx_Dth.gameObject, 1.5f);

            Destroy(this.gameObject, 0.2f);
        }
        else if (sAni == "box_dead")
        {
            Destroy(m_trnfTrs.gameObject);

            Destroy(this.gameObject, 1.5f);
        }
    }

    /// <summary>
    /// Event 1 spawns the attack effect and, for monsters with a Projectile, a projectile that
    /// records this monster as its shooter. Event 2 spawns the skill cast effect, and event 3 gives
    /// the type "X" reward. Events 1 and 2 are ignored once the monster is dead or untagged.
    /// </summary>
    public override void AnimationEffectHandler(int nEff)
    {
        Transform trnfEff2 = null;
        switch (nEff)
        {
            case 1:
                if (m_bDead || tag != "Monster") return;
                m_trnfAtkEff = Instantiate(m_mon.AttackEffect, transform.position, transform.rotation) as Transform;
                m_trnfAtkEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                Destroy(m_trnfAtkEff.gameObject, 1.2f);

                if (m_trnfTarget != null)
                {
                    transform.LookAt(m_trnfTarget.transform.position);
                    if (m_mon.Projectile != null)
                    {
                        Transform trnfPjtile = Instantiate(
                            m_mon.Projectile,
                            m_trnfChar.transform.Find("pos_bullet").position,
                            transform.rotation) as Transform;
                        CProjectile projectile = trnfPjtile.GetComponent<CProjectile>();
                        if (m_mon.Type == "B")
                        {
                            BoxCollider boxPjtile = trnfPjtile.GetComponent<BoxCollider>();
                            // Boss projectiles get their collider height multiplied by the
                            // monster's scale, while width and depth stay as they are.
                            boxPjtile.size = new Vector3(boxPjtile.size.x, boxPjtile.size.y * m_mon.Scale, boxPjtile.size.z);
                        }
                        projectile.Shooter = "M";
                        projectile.FreeMonster = transform.GetComponent<CFreeMonster>();
                        trnfPjtile.rigidbody.AddForce(transform.forward * 100.0f);
                    }
                }
                break;
            case 2:
                if (m_mon.SelectedSkillIndex > -1)
                {
                    if (m_bDead || tag != "Monster") return;

                    if (m_mon.SkillEffect != null)
                    {
                        trnfEff2 = Instantiate(
                            m_mon.SkillEffect,
                            transform.position,
                            transform.rotation) as Transform;
                        trnfEff2.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        trnfEff2.parent = m_trnfChar;
                        Destroy(trnfEff2.gameObject, 3.0f);
                    }
                }
                break;
            case 3:
                GiveReward("X");
                break;
        }
    }

    /// <summary>
    /// The equipment gold bonus scales the count first. The result is split into piles of five,
    /// with the remainder in the last pile: 12 gold makes piles of 5, 5 and 2. Each pile is flung
    /// upward at random, and the next one follows 0.02 to 0.05 s later.
    /// </summary>
    IEnumerator StartGenerateGold(int nCnt)
    {
        int nTmpGold = nCnt;
        if (m_player.Hero.EquipmentHp != null)
        {
            nTmpGold = (int)(nCnt * (1 + m_player.Hero.EquipmentHp.GetValue("gold")));
        }
        int nSCnt = Mathf.CeilToInt(nTmpGold / 5.0f);

        for (int i = 0; i < nSCnt; i++)
        {
            Transform trnfGold = Instantiate(m_trnfSGdPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z), Quaternion.identity) as Transform;
            trnfGold.name = "SmallGold";
            if (nTmpGold >= 5)
            {
                trnfGold.GetComponent<CGoldController>().Count = 5;
            }
            else
            {
                trnfGold.GetComponent<CGoldController>().Count = nTmpGold;
            }
            nTmpGold -= 5;

            float fRndX = UnityEngine.Random.Range(-1.8f, 1.8f);
            float fRndY = UnityEngine.Random.Range(3.0f, 9.0f);
            float fRndZ = UnityEngine.Random.Range(-1.8f, 1.8f);
            trnfGold.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);

            float fRndTm = UnityEngine.Random.Range(0.02f, 0.05f);
            yield return new WaitForSeconds(fRndTm);
        }
    }

    /// <summary>
    /// Spawns one magic fragment per unit after the equipment bonus: 3 with a bonus value of 0.5
    /// gives 4, since 4.5 is truncated. Each is flung like the gold piles.
    /// </summary>
    IEnumerator StartGenerateMagic(int nCnt)
    {
        Transform trnfItemPrf = m_trnfMgPrf;
        string sTrnfNm = "MagicFrag";

        int nTmpMagic = nCnt;
        if (m_player.Hero.EquipmentHp != null)
        {
            nTmpMagic = (int)(nCnt * (1 + m_player.Hero.EquipmentHp.GetValue("jwl")));
        }

        for (int i = 0; i < nTmpMagic; i++)
        {
            Transform trnfItem = Instantiate(trnfItemPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z), Quaternion.identity) as Transform;
            trnfItem.name = sTrnfNm;
            trnfItem.GetComponent<CGoldController>().Count = 1;
            float fRndX = UnityEngine.Random.Range(-1.8f, 1.8f);
            float fRndY = UnityEngine.Random.Range(3.0f, 9.0f);
            float fRndZ = UnityEngine.Random.Range(-1.8f, 1.8f);
            trnfItem.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);

            float fRndTm = UnityEngine.Random.Range(0.02f, 0.05f);
            yield return new WaitForSeconds(fRndTm);
        }
    }

    /// <summary>
    /// Type "T" adds 20 to the time attack and shows bonus text instead of a drop. Any other type
    /// rolls a random drop; ItemCode -1 means nothing drops, and any real drop is credited to the
    /// player before anything appears.
    /// </summary>
    private void GiveReward(string sMonType)
    {
        if (sMonType == "T")
        {
            CGameProxy.Instance.AddTimeAttack(20);
            TextEffect("[FFF800]BONUS TIME![-]");
        }
        else
        {
            CSceneItemDropVO droppedItem = CGameProxy.Instance.SceneVO.GetRandomItemDrop(sMonType);
            if (droppedItem.ItemCode == -1)
            {
                return;
            }

            int nCount = droppedItem.GetRandomCount();

            m_player.ReceiveRewards(droppedItem.ItemCode, nCount, sMonType);

            // Type "X" shows the result in place: code 10000 plays the jewel effect, and any other
            // code plays the monster's Projectile prefab. Both are removed after 2 s.
            if (sMonType == "X")
            {
                Transform trnfGmTrs = null;
                if (droppedItem.ItemCode == 10000)
                {
                    trnfGmTrs = Instantiate(m_trnfJwlPrf, transform.position, transform.rotation) as Transform;
                    PlaySoundHandler(6);
                }
                else
                {
                    trnfGmTrs = Instantiate(m_mon.Projectile, transform.position, transform.rotation) as Transform;
                    PlaySoundHandler(4);
                }

                Destroy(trnfGmTrs.gameObject, 2.0f);
            }
            else
            {
                // Other types spawn physical pickups. Code 0 becomes gold piles and 10000 becomes
                // magic fragments; 10101, 10102 and 10103 become gold, silver and bronze keys, one
                // object per count.
                if (droppedItem.ItemCode == 0)
                {
                    StartCoroutine("StartGenerateGold", nCount);
                }
                else if (droppedItem.ItemCode == 10000)
                {
                    StartCoroutine("StartGenerateMagic", nCount);
                }
                else
                {
                    Transform trnfItemPrf = null;
                    string sTrnfNm = string.Empty;
                    if (droppedItem.ItemCode == 10101)
                    {
                        trnfItemPrf = m_trnfGdKyPrf;
                        sTrnfNm = "GoldKey";
                    }
                    else if (droppedItem.ItemCode == 10102)
                    {
                        trnfItemPrf = m_trnfSvKyPrf;
                        sTrnfNm = "SilverKey";
                    }
                    else if (droppedItem.ItemCode == 10103)
                    {
                        trnfItemPrf = m_trnfBrKyPrf;
                        sTrnfNm = "BronzeKey";
                    }

                    for (int i = 0; i < nCount; i++)
                    {
                        Transform trnfItem = Instantiate(trnfItemPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z), Quaternion.identity) as Transform;
                        trnfItem.name = sTrnfNm;
                        trnfItem.GetComponent<CGoldController>().Count = 1;

                        float fRndX = UnityEngine.Random.Range(-1.8f, 1.8f);
                        float fRndY = UnityEngine.Random.Range(3.0f, 9.0f);
                        float fRndZ = UnityEngine.Random.Range(-1.8f, 1.8f);

                        trnfItem.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Targets the player found by name again and lifts the freeze, turn lock and skill timer.
    /// </summary>
    private void RevivePlayer()
    {
        m_trnfTarget = GameObject.Find("FreePlayer").transform;
        m_bStop = false;
        m_bMvStop = false;
        m_fSkillTm = 0.0f;
    }
}
