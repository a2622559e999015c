/*
 * Runs the player's fighter for one arena round. Setting Hero builds the character model, nav
 * agent and HP bar. StartPlayGame then starts two coroutines: GoNext picks the nearest object
 * tagged "Monster" to chase and attack, and PlayAutoSkill tries skills every 0.5 to 1.5 s. Update
 * is a per-frame state machine over the flags m_bMove, m_bAttack, m_bSkill, m_bStop, m_bDead and
 * m_bFinish; it steers the NavMeshAgent and sets Animator parameters. Animation events deliver
 * hits to the opponent by SendMessage, while Damaged and SkillDamaged lower HP, apply debuffs and
 * let DamageProcess decide between backing off and losing the round. Hero must be set after Awake,
 * and Start must run before StartPlayGame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// PVP 플레이어 : the player's side of an arena round on the object "PVPPlayer" (tag "Player"), fighting by itself as
/// CPVPEnemy does on the other side against the object tagged "Monster". Its death loses the round (CPVPStage.AddGameResult(false)).
/// </summary>
public class CPVPPlayer : CCharacter {

	/// <summary>
	/// Every target check compares against this tag, so an object whose tag changes drops out of
	/// targeting on the next check.
	/// </summary>
	private const string STR_TARGET = "Monster";

	private Transform	m_trnfRoot;
	private UISlider	m_slider;
	private Transform	m_trnfChar;
	/// <summary>
	/// While true, the first PlayAutoSkill pass tries one random skill instead of all of them;
	/// Reset sets it back.
	/// </summary>
	private bool		m_bStart = true;

	/// <summary>
	/// m_bStop is held while any stun effect is active and freezes movement and attacks; m_bFinish
	/// and m_bDead end the state machine in Update; m_bNoDmg makes both hit handlers ignore
	/// incoming hits.
	/// </summary>
	private bool		m_bMove;
	private bool		m_bAttack;
	private bool		m_bDead;
	private bool		m_bDamage;
	private bool		m_bFinish;
	private bool		m_bSkill;
	private bool		m_bStop;
	private bool		m_bNoDmg;

	private CHeroVO		m_heroVO;
	private Animator	m_animator;
	private NavMeshAgent m_navMeshAgent;
	/// <summary>
	/// Hashes of the attack and run states, compared in Update to pick the animator speed.
	/// </summary>
	private int			m_nAtkState;
	private int			m_nMvState;

	/// <summary>
	/// m_trgtMon is the basic-attack target and m_trgtSkMon the skill target; AttackMonster fills
	/// one or the other by its type argument.
	/// </summary>
	private GameObject	m_trgtMon;
	private GameObject	m_trgtSkMon;

	private Transform	m_trnfHpBarPrf;
	private Transform	m_trnfHpBar;
	private Transform	m_trnfAtkEff;
	private Transform	m_trnfHealPrf;
	private Transform	m_trnfDmgPrf;
	private Transform	m_trnfCrtTxtPrf;
	private Transform	m_trnfRunEffPrf;
	private Transform	m_trnfRunEff;
	private Transform	m_trnfTxtPrf;
	private Transform	m_trnfTxt;
	/// <summary>
	/// Shader saved by RedFlash and put back by RestoreShader.
	/// </summary>
	private Shader		m_shaderOld;

	// 디버프 : 공격력/방어력/공격속도 저하 (A, D, S), 지속 피해 독/출혈/화상 (P, B, F), 행동 불능 스턴/동상/공포/전기충격 (S, I, P, L)
	private float[]		m_fArrDebufEnd = new float[3];
	/// <summary>
	/// Each slot is the position of the one-letter stat code in "ADS", "PBF" or "SIPL" found by
	/// Idx. The end-time array holds the Time.time at which a stat debuff lapses. Dot counts are
	/// the 0.5 s ticks left and the damage per tick. Stun counts are the stun hits of that kind
	/// still running.
	/// </summary>
	private Transform[]	m_trnfArrDebuf = new Transform[3];
	private int[]		m_nArrDotCnt = new int[3];
	private int[]		m_nArrDotDmg = new int[3];
	private Transform[]	m_trnfArrDot = new Transform[3];
	private int[]		m_nArrStunCnt = new int[4];
	private Transform[]	m_trnfArrStun = new Transform[4];

	public CHeroVO Hero
	{
		get { return m_heroVO; }
		set
		{
			// Only coroutines started by name can be stopped by name, which is why GoNext and
			// PlayAutoSkill are always started with strings. Neither is restarted here, so
			// StartPlayGame must follow.
			StopCoroutine ( "GoNext" );
			StopCoroutine ( "PlayAutoSkill" );

			m_heroVO = value;
			m_heroVO.SkillMoveSpeed = 0.3f;
			Init ();
		}
	}

	/// <summary>
	/// Extra reach added to the opponent's attack range in AttackDistance; the opponent's own
	/// ReviseRange is added separately.
	/// </summary>
	public float ReviseRange {
		get { return 2.0f; }
	}

	public Transform TransformChar
	{
		get { return m_trnfChar; }
	}

	/// <summary>
	/// Rebuilds the fighter for m_heroVO. Only the dot arrays are cleared here, not the stat or
	/// stun debuff state.
	/// </summary>
	void Init()
	{
		System.Array.Clear ( m_nArrDotCnt, 0, 3 );
		System.Array.Clear ( m_nArrDotDmg, 0, 3 );

		// DamageProcess sets the tag to "Untagged" on death, and AnimationEffectHandler refuses to
		// act unless it is "Player", so a new hero restores it.
		gameObject.tag = "Player";

		// A previous model is destroyed so that two models are never left under this object.
		if ( m_trnfChar != null )
			Destroy ( m_trnfChar.gameObject );

		m_trnfChar = Instantiate ( m_heroVO.CharacterPrefab, transform.position, transform.rotation ) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localEulerAngles = Vector3.zero;
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		// Puts the model on the "Summon" layer.
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer ( "Summon" );

		m_animator = m_trnfChar.GetComponent<Animator>();
		m_nAtkState = Animator.StringToHash ( "Base Layer.Attack01" );
		m_nMvState = Animator.StringToHash ( "Base Layer.Run" );

		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.5f;
		m_navMeshAgent.speed = m_heroVO.MoveSpeed;

		// Stretches the collider to a height of 3 centered at 1.5, so it spans from 0 to 3 above
		// the root.
		BoxCollider bc = m_trnfChar.GetComponent<BoxCollider>();
		bc.size = new Vector3 ( bc.size.x, 3.0f, bc.size.z );
		bc.center = new Vector3 ( bc.center.x, 1.5f, bc.center.z );

		// 상대(CPVPEnemy)의 맞은편
		transform.localPosition = new Vector3 ( 0.0f, 2.8f, -7.254421f );
		transform.localEulerAngles = Vector3.zero;

		// The HP bar is created once, 0.5 above the model's "pos_top" point, and reused by later
		// Init calls. LateUpdate only moves it in x and z, so its height stays where it was
		// created.
		if ( m_trnfHpBar == null ) {
			m_trnfHpBar = Instantiate ( m_trnfHpBarPrf,
				new Vector3 ( transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z ),
				Quaternion.identity ) as Transform;
		}

		UISlider slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
		slider.value = m_heroVO.CurrentHealthRatio;
		slider.alpha = 1.0f;
		m_trnfHpBar.gameObject.SetActive ( true );
	}

	/// <summary>
	/// Prefabs come from the "Effects001.unity3d" bundle held by CGameProxy; Init and the hit
	/// handlers need them, so Hero may only be set after Awake.
	/// </summary>
	void Awake()
	{
		AssetBundle bundleEffs = CGameProxy.Instance.GetAssetBundle ( "Effects001.unity3d" );
		m_trnfHpBarPrf = bundleEffs.Load ( "HpBarGreen", typeof(Transform) ) as Transform;
		m_trnfCrtTxtPrf = bundleEffs.Load ( "TxtCritical", typeof(Transform) ) as Transform;
		m_trnfRunEffPrf = bundleEffs.Load ( "rpmfx_run", typeof(Transform) ) as Transform;
		m_trnfTxtPrf = bundleEffs.Load ( "DmgText", typeof(Transform) ) as Transform;
		m_trnfHealPrf = bundleEffs.Load ( "DmgHeal", typeof(Transform) ) as Transform;
		m_trnfDmgPrf = bundleEffs.Load ( "DmgPlayer", typeof(Transform) ) as Transform;
	}

	/// <summary>
	/// With SOUND "N" the AudioSource is disabled. m_trnfRoot, found by name, is used by
	/// StartPlayGame, Update and UseActiveItem.
	/// </summary>
	void Start()
	{
		if ( CGameProxy.Instance.SOUND == "N" ) {
			audio.enabled = false;
		}
		m_trnfRoot = GameObject.Find ( "UI Root" ).transform;
	}

	/// <summary>라운드 시작</summary>
	public void StartPlayGame()
	{
		// m_slider is the in-game panel bar mirrored with the floating HP bar. Reset,
		// DamageProcess and the heals write to it, so this must run before any damage arrives.
		StartCoroutine ( "GoNext" );
		StartCoroutine ( "PlayAutoSkill" );
		m_slider = m_trnfRoot.Find ( "PanelInGame/Progress Bar 1" ).GetComponent<UISlider>();
	}

	void Update()
	{
		if ( m_heroVO == null )
			return;

		// While active, Update splits on whether the agent is moving (speed above 0.1) or
		// standing.
		Vector3 v3Pos = transform.position;
		if ( m_bDead == false && m_bFinish == false && m_bStop == false ) {
			bool bSkTrgt = m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET;
			bool bTrgt = m_trgtMon != null && m_trgtMon.tag == STR_TARGET;

			if ( m_navMeshAgent.velocity.magnitude > 0.1f ) {
				// On the first moving frame a running attack is cancelled, and the run effect is
				// spawned or moved in front of the fighter.
				if ( m_bMove == false ) {
					CancelAttack();
					m_bDamage = false;
					if ( m_trnfRunEff == null )
						m_trnfRunEff = Instantiate ( m_trnfRunEffPrf, v3Pos + transform.forward, Quaternion.identity ) as Transform;
					else
						m_trnfRunEff.position = v3Pos + transform.forward;
				}
				m_bMove = true;

				// Chasing a skill target: keep following until within SkillRange plus the
				// opponent's ReviseRange, then stop so the standing branch can cast.
				if ( bSkTrgt ) {
					if ( m_heroVO.SelectedSkillIndex > -1 ) {
						float fRng = m_heroVO.SkillRange + m_trgtSkMon.GetComponent<CPVPEnemy>().ReviseRange;
						if ( Vector3.Distance ( m_trgtSkMon.transform.position, v3Pos ) > fRng ) {
							m_navMeshAgent.SetDestination ( m_trgtSkMon.transform.position );
							m_navMeshAgent.stoppingDistance = fRng;
							CancelAttack();
						}
						else {
							m_navMeshAgent.Stop ( true );
						}
					}
				}
				else if ( bTrgt ) {
					// Chasing a basic target: while a skill is being cast the agent stops instead
					// of re-routing.
					float fRng = AttackDistance ( m_trgtMon );
					if ( Vector3.Distance ( m_trgtMon.transform.position, v3Pos ) > fRng ) {
						if ( m_bSkill == false ) {
							m_navMeshAgent.SetDestination ( m_trgtMon.transform.position );
							m_navMeshAgent.stoppingDistance = fRng;
						}
						else {
							m_navMeshAgent.Stop ( true );
						}
						CancelAttack();
					}
					else {
						m_navMeshAgent.Stop ( true );
					}
				}

				m_bDamage = false;
				m_animator.SetBool ( "IsMove", m_bMove );
				m_animator.SetBool ( "IsDamage", m_bDamage );
			}
			else {
				// The run effect is removed on the first frame after moving stops.
				if ( m_bMove == true && m_trnfRunEff != null )
					Destroy ( m_trnfRunEff.gameObject );

				if ( bSkTrgt ) {
					if ( m_heroVO.SelectedSkillIndex > -1 ) {
						// One unit of slack beyond the stopping distance, so an agent that halts
						// slightly short still counts as in range.
						if ( Vector3.Distance ( m_trgtSkMon.transform.position, v3Pos ) <= m_heroVO.SkillRange + m_trgtSkMon.GetComponent<CPVPEnemy>().ReviseRange + 1.0f ) {
							transform.LookAt ( m_trgtSkMon.transform.position );
							m_animator.SetInteger ( "SkillIdx", m_heroVO.SelectedSkillIndex );
							m_bSkill = true;
							m_navMeshAgent.Stop ( true );
						}
					}
					else {
						// With no skill selected, the skill target becomes the basic-attack
						// target.
						m_trgtMon = m_trgtSkMon;
						m_trgtSkMon = null;
						m_bSkill = false;
					}
				}
				else if ( bTrgt ) {
					float fRng = AttackDistance ( m_trgtMon );
					if ( Vector3.Distance ( m_trgtMon.transform.position, v3Pos ) <= fRng + 1.0f ) {
						// The attack animation is started once; later frames in range only keep
						// the agent still.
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
						CancelAttack();
						m_navMeshAgent.SetDestination ( m_trgtMon.transform.position );
						m_navMeshAgent.stoppingDistance = fRng;
					}
				}
				else if ( m_heroVO.SelectedSkillIndex > -1 ) {
					if ( m_bSkill == false ) {
						m_bMove = false;
						m_animator.SetBool ( "IsMove", m_bMove );
						m_animator.SetInteger ( "SkillIdx", m_heroVO.SelectedSkillIndex );
						m_bSkill = true;
						m_navMeshAgent.Stop ( true );
					}
				}
				else {
					CancelAttack();
					// Just stopped with nothing to do: GoNext picks the next opponent, or calls
					// Finish if none is left.
					if ( m_bMove == true )
						StartCoroutine ( "GoNext" );
					m_bMove = false;
					m_animator.SetBool ( "IsMove", m_bMove );
				}
			}
		}
		else {
			m_navMeshAgent.Stop ( true );
		}

		// Cooldowns advance every frame, even while stunned, finished or dead.
		m_heroVO.AddSkillCoolTime ( Time.deltaTime );
		m_heroVO.AddActiveItemCoolTime ( Time.deltaTime );

		CPVPUIController pvpUiCtrl = m_trnfRoot.GetComponent<CPVPUIController>();
		for ( int nIdx = 0; nIdx < m_heroVO.SkillList.Count; nIdx++ ) {
			// The button mask shows the share of cooldown still left. For example, 3 s elapsed of
			// a 10 s cooldown gives 0.3 and shows 0.7; at or past 1.0 it shows 0.
			float fCool = m_heroVO.GetSkillCoolTimeByIndex ( nIdx ) / m_heroVO.GetSkillCoolDownTimeByIndex ( nIdx );
			pvpUiCtrl.SetPlayerSkillState ( nIdx, fCool >= 1.0f ? 0.0f : 1.0f - fCool, true );
		}

		// 액티브 아이템 버튼 쿨타임
		Transform trnfAct = m_trnfRoot.Find ( "PanelInGame/ActiveItem" );
		UIButton btnAct = trnfAct.GetComponent<UIButton>();
		// The button is only updated while disabled, which UseActiveItem does. With a cooldown of
		// 20 and a cool time of 7.4, the label reads 20 - 7 = 13 and the mask fill is 1 - 7.4/20 =
		// 0.63; at 20 or more the button is enabled again.
		if ( btnAct.isEnabled == false ) {
			bool bReady = m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime;
			btnAct.isEnabled = bReady;
			trnfAct.Find ( "Label" ).GetComponent<UILabel>().text = bReady ? string.Empty : ( m_heroVO.ActiveItemCooldownTime - Mathf.Floor ( m_heroVO.ActiveItemCoolTime ) ).ToString();
			trnfAct.Find ( "BackgroundOff" ).GetComponent<UISprite>().fillAmount = bReady ? 0.0f : 1.0f - m_heroVO.ActiveItemCoolTime / m_heroVO.ActiveItemCooldownTime;
		}

		AnimatorStateInfo asi = m_animator.GetCurrentAnimatorStateInfo ( 0 );
		// The attack animation plays at 1 plus the attack-speed buff (a buff of 0.2 gives 1.2),
		// running at 1 plus the move-speed buff, and every other state at 1.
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

	public void LateUpdate()
	{
		// Runs after Update's movement, so the HP bar, run effect and status text follow the
		// fighter in x and z but keep their own height.
		Vector3 v3Pos = transform.position;

		if ( m_trnfHpBar != null ) {
			m_trnfHpBar.position = new Vector3 ( v3Pos.x, m_trnfHpBar.position.y, v3Pos.z );
			m_trnfHpBar.localEulerAngles = Facing();
		}

		if ( m_trnfRunEff != null )
			m_trnfRunEff.position = new Vector3 ( v3Pos.x, m_trnfRunEff.position.y, v3Pos.z );

		if ( m_trnfTxt != null ) {
			m_trnfTxt.position = new Vector3 ( v3Pos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3Pos.z );
			m_trnfTxt.localEulerAngles = Facing();
		}
	}

	// 글자/게이지가 카메라를 향하는 각도
	private Vector3 Facing()
	{
		// Looks up "Main Camera" by name on each call. If its Camera component is enabled the
		// rotation is zero, otherwise the text is turned -90 degrees about y.
		return GameObject.Find ( "Main Camera" ).GetComponent<Camera>().enabled ? Vector3.zero : new Vector3 ( 0.0f, -90.0f, 0.0f );
	}

	// 상대에게 공격이 닿는 거리 (사정거리가 짧은 쪽이 다가간다)
	private float AttackDistance ( GameObject gmObj )
	{
		// Worked example: opponent range 6 and own range 3 give (6 + 2) / 3 ≈ 2.67 plus the
		// opponent's ReviseRange. With own range 9 the reach stays at 8 plus the opponent's
		// ReviseRange.
		CPVPEnemy mon = gmObj.GetComponent<CPVPEnemy>();
		float fAR = mon.Hero.AttackRange + ReviseRange;
		if ( m_heroVO.AttackRange <= mon.Hero.AttackRange )
			fAR *= 1.0f/3.0f;
		return fAR + mon.ReviseRange;
	}

	// 한 글자 코드 sCd 의 sSet 안 위치 (-1 : 없음)
	private static int Idx ( string sSet, string sCd )
	{
		// Only one-character codes match, so null or multi-letter codes give -1 instead of a
		// substring hit. Idx("SIPL", "P") is 2.
		return sCd != null && sCd.Length == 1 ? sSet.IndexOf ( sCd ) : -1;
	}

	private void CancelAttack()
	{
		m_bAttack = false;
		if ( m_trnfAtkEff != null )
			Destroy ( m_trnfAtkEff.gameObject );
		m_animator.SetBool ( "IsAttack", m_bAttack );
	}

	/// <summary>
	/// "A" sets the basic target and any other type sets the skill target.
	/// </summary>
	private void AttackMonster ( string sTyp, GameObject gmObj, float fRng )
	{
		if ( sTyp == "A" )
			m_trgtMon = gmObj;
		else
			m_trgtSkMon = gmObj;

		// The in-range test includes the opponent's ReviseRange, but the stopping distance set
		// when chasing does not. Update's +1 slack covers the gap.
		if ( Vector3.Distance ( gmObj.transform.position, transform.position ) <= fRng + gmObj.GetComponent<CPVPEnemy>().ReviseRange ) {
			m_navMeshAgent.Stop ( true );
			transform.LookAt ( gmObj.transform.position );
			m_bMove = false;
			m_animator.SetBool ( "IsMove", m_bMove );
		}
		else {
			m_navMeshAgent.SetDestination ( gmObj.transform.position );
			m_navMeshAgent.stoppingDistance = fRng;
		}
	}

	IEnumerator PlayAutoSkill()
	{
		while ( true ) {
			// A random 0.5 to 1.5 s between passes.
			yield return new WaitForSeconds ( Random.Range ( 0.5f, 1.5f ) );

			if ( m_bDead == false && m_bFinish == false && m_bStop == false ) {
				if ( m_bStart == true ) {
					m_bStart = false;
					// The integer Random.Range excludes its upper bound, so the index runs from 0
					// to Count - 1.
					UseAutoSkill ( Random.Range ( 0, m_heroVO.SkillList.Count ) );
				}
				else {
					// UseAutoSkill returns at once after a skill is selected, so each pass selects
					// at most the first usable skill in list order.
					for ( int nIdx = 0; nIdx < m_heroVO.SkillList.Count; nIdx++ )
						UseAutoSkill ( nIdx );
				}
			}
		}
	}

	private void UseAutoSkill ( int nIdx )
	{
		if ( m_heroVO.SelectedSkillIndex != -1 )
			return;

		// Clears any leftover skill selection in the animator before a new one is chosen.
		m_animator.SetInteger ( "SkillIdx", -1 );
		m_bSkill = false;

		// 회복 후 HP가 최대치를 넘으면 쓰지 않는다.
		if ( m_heroVO.SkillList[nIdx].skillType == "H"
			&& m_heroVO.CurrentHealthPoint + m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint > m_heroVO.HealthPoint )
			return;

		// The index is set before the checks and put back to -1 when a check fails. A heal skill
		// is skipped when it would overflow: max 1000, current 800 and ratio 0.3 give 1100 > 1000.
		m_heroVO.SelectedSkillIndex = nIdx;
		if ( m_heroVO.SkillCoolTime < m_heroVO.SkillCoolDownTime ) {
			m_heroVO.SelectedSkillIndex = -1;
		}
		else if ( m_heroVO.SkillType == "B" || m_heroVO.SkillType == "H" ) {
			// Heal skills, and buffs on D, A, S or C, drop both targets and stop the agent so
			// Update's targetless branch casts them. A buff on any other stat is deselected.
			if ( m_heroVO.SkillType == "H" || Idx ( "DASC", m_heroVO.Stat ) > -1 ) {
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop ( true );
			}
			else {
				m_heroVO.SelectedSkillIndex = -1;
			}
		}
		else if ( m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" ) {
			// Offensive skills go at the current basic target if it is still tagged, else at the
			// nearest one. With no target at all, GoNext is started, and it ends the round through
			// Finish.
			GameObject gmObj = ( m_trgtMon == null || m_trgtMon.tag != STR_TARGET ) ? GetMinDistMonster() : m_trgtMon;
			if ( gmObj != null ) {
				CancelAttack();
				AttackMonster ( "S", gmObj, m_heroVO.SkillRange );
			}
			else {
				m_heroVO.SelectedSkillIndex = -1;
				StartCoroutine ( "GoNext" );
			}
		}
	}

	private GameObject GetMinDistMonster()
	{
		GameObject monMon = null;
		float fDist = 10000000.0f;
		foreach ( GameObject mon in GameObject.FindGameObjectsWithTag ( STR_TARGET ) ) {
			float fMonDist = Vector3.Distance ( transform.position, mon.transform.position );
			// With <= ties go to the later object in the array; the result is null when no object
			// carries the tag.
			if ( fMonDist <= fDist ) {
				monMon = mon;
				fDist = fMonDist;
			}
		}
		return monMon;
	}

	/// <summary>
	/// Keeps one status text at a time, destroying the previous one.
	/// </summary>
	private void TextEffect ( string sTxt )
	{
		if ( m_trnfTxt != null )
			Destroy ( m_trnfTxt.gameObject );

		// The label is written on the prefab before it is instantiated, so each copy shows this
		// text and the prefab keeps it for later copies.
		UILabel lbl = m_trnfTxtPrf.Find ( "Label" ).GetComponent<UILabel>();
		lbl.text = sTxt;
		lbl.effectStyle = UILabel.Effect.Outline;
		lbl.effectColor = new Color ( 255.0f, 255.0f, 255.0f );
		lbl.effectDistance = new Vector2 ( 2.0f, 2.0f );

		m_trnfTxt = Instantiate ( m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity ) as Transform;
		m_trnfTxt.position = new Vector3 ( m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z );
		// Removed after 3 s; LateUpdate keeps it 1 above the head until then.
		Destroy ( m_trnfTxt.gameObject, 3.0f );
	}

	// 회복/데미지 숫자가 떠오르는 효과
	private void NumberEffect ( Transform trnfPrf, float fNum )
	{
		// The number is written on the prefab before it is instantiated. The copy is tweened from
		// 0.5 to 4.5 above "pos_top" and removed after 1.6 s.
		trnfPrf.Find ( "Label" ).GetComponent<UILabel>().text = fNum.ToString();

		Transform trnfTop = m_trnfChar.Find ( "pos_top" );
		Transform trnf = Instantiate ( trnfPrf, trnfTop.position, Quaternion.identity ) as Transform;
		trnf.localEulerAngles = Facing();
		trnf.position = new Vector3 ( m_trnfChar.position.x, trnfTop.position.y + 0.5f, m_trnfChar.position.z );
		TweenPosition tweenPos = trnf.GetComponent<TweenPosition>();
		tweenPos.from = trnfTop.position + Vector3.up * 0.5f;
		tweenPos.to = trnfTop.position + Vector3.up * 4.5f;
		Destroy ( trnf.gameObject, 1.6f );
	}

	/// <summary>공격 중지 : the opponent died ("StopAttack" from CPVPEnemy)</summary>
	public void StopAttack()
	{
		m_trgtMon = null;
		m_trgtSkMon = null;
		CancelAttack();

		// Only a living, unfinished fighter with no skill selected looks for a new target.
		if ( m_bFinish == false && m_bDead == false && m_heroVO.SelectedSkillIndex == -1 )
			StartCoroutine ( "GoNext" );
	}

	/// <summary>피격 : a basic attack of the opponent (its GameObject), sent by CPVPEnemy or its projectile</summary>
	public void Damaged ( GameObject gmObjMon )
	{
		if ( gmObjMon.tag != STR_TARGET || m_bNoDmg )
			return;

		CPVPEnemy mon = gmObjMon.GetComponent<CPVPEnemy>();
		float fDmg = mon.Hero.AttackPoint;

		// Random.Range(1, 100) on floats includes both ends. A crit ratio of 0.25 crits on rolls
		// at or below 25, about 24 in 99. A crit doubles damage and knocks back 8 units, or 5 if 8
		// has no path.
		if ( Random.Range ( 1.0f, 100.0f ) <= mon.Hero.CriticalRatio * 100.0f ) {
			fDmg *= 2;

			Destroy ( ( Instantiate ( m_heroVO.CriticalEffect, transform.position, transform.rotation ) as Transform ).gameObject, 1.0f );
			Camera.main.SendMessage ( "OnShakeCamera" );

			Transform trnfTop = m_trnfChar.Find ( "pos_top" );
			Transform trnfTxt = Instantiate ( m_trnfCrtTxtPrf, trnfTop.position, Quaternion.identity ) as Transform;
			trnfTxt.localEulerAngles = Facing();
			TweenPosition tweenPos = trnfTxt.GetComponent<TweenPosition>();
			tweenPos.from = trnfTop.position + Vector3.up * 0.4f;
			tweenPos.to = trnfTop.position + Vector3.up * 4.0f;
			Destroy ( trnfTxt.gameObject, 1.0f );

			KnockBack ( 8.0f, 5.0f );
		}
		else {
			if ( mon.Hero.AttackedEffect != null ) {
				Transform trnfDamage = m_trnfChar.Find ( "pos_damage" );
				Destroy ( ( Instantiate ( mon.Hero.AttackedEffect, trnfDamage.position, trnfDamage.rotation ) as Transform ).gameObject, 1.0f );
			}
			// The integer Random.Range(0, 10) gives 0 to 9, so a normal hit knocks back 2 units
			// one time in ten.
			if ( Random.Range ( 0, 10 ) < 1 )
				KnockBack ( 2.0f );
		}

		// Damage is ceil(attack × DefenceRate). When (attacker attribute + 2) % 5 equals own
		// attribute, it is raised by 10% and truncated. For example, attacker 4 gives 6 % 5 = 1,
		// so a type-1 defender takes 55 → 60.
		int nDef = (int)Mathf.Ceil ( fDmg * DefenceRate() );
		if ( ( ( mon.Hero.AttributeType + 2 ) % 5 ) == m_heroVO.AttributeType )
			nDef = (int)(nDef * 1.1f);
		if ( mon.Hero.AttackedSoundEffect != null )
			audio.PlayOneShot ( mon.Hero.AttackedSoundEffect );
		m_heroVO.AddHealthPoint ( -nDef );

		NumberEffect ( m_trnfDmgPrf, nDef );
		RedFlash();
		DamageProcess();
	}

	// 받는 피해 비율 (강화와 방어력)
	private float DefenceRate()
	{
		// With MaxEnchant 5, EnchantLevel 3 and DefencePoint 40, the enchant term is 120 and the
		// rate is 120/160 = 0.75 of the damage taken.
		float fEnch = 8 * m_heroVO.MaxEnchant * m_heroVO.EnchantLevel;
		return fEnch / ( fEnch + m_heroVO.DefencePoint );
	}

	// 뒤로 밀려나기 : the first of the distances the NavMesh allows
	private void KnockBack ( params float[] arrDist )
	{
		// Tries each distance in order and tweens back 0.3 s to the first point with a complete
		// NavMesh path. If none has one, the tween is not enabled and the fighter does not move.
		TweenPosition tp = GetComponent<TweenPosition>();
		tp.from = transform.position;
		foreach ( float fDist in arrDist ) {
			NavMeshPath mp = new NavMeshPath();
			Vector3 v3Bk = transform.TransformPoint ( Vector3.back * fDist );
			m_navMeshAgent.CalculatePath ( v3Bk, mp );
			if ( mp.status == NavMeshPathStatus.PathComplete ) {
				tp.to = v3Bk;
				tp.duration = 0.3f;
				tp.ResetToBeginning();
				tp.enabled = true;
				return;
			}
		}
	}

	// 붉게 빛나고 0.2초 후 원상 복귀
	private void RedFlash()
	{
		SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		// The shader is saved only when not already flashing, so a second hit within 0.2 s does
		// not store the flash shader as the original. Every call starts another RestoreShader.
		if ( renderer.material.shader.name != "Self-Illumin/Diffuse" )
			m_shaderOld = renderer.material.shader;

		renderer.material.shader = Shader.Find ( "Self-Illumin/Diffuse" );
		if ( renderer.material.HasProperty ( "_Color" ) == true )
			renderer.material.SetColor ( "_Color", new Color ( 1.0f, 0.0f, 0.0f, 1.0f ) );

		StartCoroutine ( "RestoreShader" );
	}

	IEnumerator RestoreShader()
	{
		yield return new WaitForSeconds ( 0.2f );

		SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		renderer.material.shader = m_shaderOld;
		if ( renderer.material.HasProperty ( "_Color" ) == true )
			renderer.material.SetColor ( "_Color", new Color ( 1.0f, 1.0f, 1.0f, 1.0f ) );
	}

	public void Reset()
	{
		// Clears targets and flags and refreshes both bars for a new round. Debuffs and coroutines
		// are left as they are, and m_slider must already be set by StartPlayGame.
		m_trgtMon = null;
		m_trgtSkMon = null;

		m_bDead = false;
		m_bMove = false;
		m_bAttack = false;
		m_bDamage = false;
		m_bFinish = false;
		m_bStop = false;
		m_bStart = true;
		m_bSkill = false;
		m_bNoDmg = false;

		if ( m_trnfHpBar != null ) {
			UISlider slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();
			m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
			slider.alpha = 1.0f;
		}
	}

	/// <summary>상대가 없다 : the round is won</summary>
	public void Finish()
	{
		// Ends this side's round: ceremony, debuffs cleared and the agent stopped. PlayAutoSkill
		// is stopped, and nothing here restarts GoNext.
		m_bFinish = true;
		m_animator.SetBool ( "IsFinish", m_bFinish );

		StartCoroutine ( "SummonCeremony" );
		RemoveDebuff();
		m_navMeshAgent.Stop ( true );
		StopCoroutine ( "PlayAutoSkill" );
	}

	// 승리 세리머니 : 카메라 바라보기
	IEnumerator SummonCeremony()
	{
		yield return new WaitForSeconds ( 0.2f );

		// Turns to face the camera horizontally, keeping its own height.
		transform.LookAt ( new Vector3 ( Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z ) );
	}

	private void RemoveDebuff()
	{
		// These three coroutines are always started by name, so stopping by name ends every
		// running instance. Stat debuffs are zeroed through SetDebuff, and m_bStop is released.
		StopCoroutine ( "ProcessDot" );
		StopCoroutine ( "ProcessStun" );
		StopCoroutine ( "EndDebuff" );

		System.Array.Clear ( m_nArrDotCnt, 0, 3 );
		System.Array.Clear ( m_nArrDotDmg, 0, 3 );
		System.Array.Clear ( m_nArrStunCnt, 0, 4 );
		foreach ( Transform[] arr in new Transform[][] { m_trnfArrDebuf, m_trnfArrDot, m_trnfArrStun } ) {
			for ( int i = 0; i < arr.Length; i++ ) {
				if ( arr[i] != null )
					Destroy ( arr[i].gameObject );
				arr[i] = null;
			}
		}

		m_bStop = false;
		for ( int i = 0; i < 3; i++ )
			SetDebuff ( i, 0.0f );
	}

	private void SetDebuff ( int nSt, float fVal )
	{
		// Cases 0 to 2 follow the order of "ADS" used by SkillDamaged.
		switch ( nSt ) {
		case 0: m_heroVO.DebuffAttack = fVal; break;
		case 1: m_heroVO.DebuffDefense = fVal; break;
		case 2: m_heroVO.DebuffAttackSpeed = fVal; break;
		}
	}

	private void DamageProcess()
	{
		// Runs once more after death at most; the m_bDead guard makes later hits do nothing.
		if ( m_bDead == true )
			return;

		UISlider slider = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>();

		if ( m_heroVO.CurrentHealthPoint <= 0 ) {
			// Untagging makes both fighters' tag checks drop this object.
			gameObject.tag = "Untagged";

			RemoveDebuff();
			StopCoroutine ( "StartSkillAttack" );

			m_slider.value = slider.value = 0.0f;
			slider.alpha = 0.0f;
			m_trnfHpBar.gameObject.SetActive ( false );

			PlaySoundHandler ( 4 );

			m_bDead = true;
			m_animator.SetBool ( "IsDead", m_bDead );

			// Tells the first object tagged "Monster" to stop attacking, then reports the lost
			// round to CPVPStage.
			GameObject.FindWithTag ( STR_TARGET ).SendMessage ( "StopAttack" );

			m_navMeshAgent.Stop ( true );
			if ( m_trnfRunEff != null )
				Destroy ( m_trnfRunEff.gameObject );
			StopCoroutine ( "PlayAutoSkill" );

			GameObject.Find ( "Stage" ).GetComponent<CPVPStage>().AddGameResult ( false );
		}
		else {
			m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;

			// 너무 가까우면 물러난다.
			GameObject gmObjMon = GameObject.FindWithTag ( STR_TARGET );
			if ( gmObjMon != null ) {
				Transform trnfMon = gmObjMon.transform;
				// fS is how far inside the reach the opponent stands. With AttackDistance 5,
				// ReviseRange 2 and a distance of 1, fS is 2. After LookAt, "back" points away
				// from the opponent, so the fighter steps back 2 over 0.2 s; gaps of 0.4 or less
				// are ignored, and no step is taken while stunned.
				float fS = AttackDistance ( gmObjMon ) - gmObjMon.GetComponent<CPVPEnemy>().ReviseRange - Vector3.Distance ( trnfMon.position, transform.position );

				if ( fS > 0.4f && m_bStop == false ) {
					transform.LookAt ( trnfMon );
					TweenPosition tp = GetComponent<TweenPosition>();
					tp.from = transform.position;
					tp.to = transform.TransformPoint ( Vector3.back * fS );
					tp.duration = 0.2f;
					tp.ResetToBeginning();
					tp.enabled = true;
				}
			}
		}
	}

	/// <summary>스킬 피격 : a skill of the opponent, with its debuff</summary>
	public void SkillDamaged ( SkillAttackObject sklAtkObj )
	{
		if ( sklAtkObj.gmObject.tag != STR_TARGET || m_bNoDmg )
			return;

		CPVPEnemy mon = sklAtkObj.gmObject.GetComponent<CPVPEnemy>();
		CSkillVO skill = sklAtkObj.skillVO;
		Transform trnfDmg = m_trnfChar.Find ( "pos_damage" );

		if ( skill.skillAttackedEffectPrefab != null )
			Destroy ( ( Instantiate ( skill.skillAttackedEffectPrefab, trnfDmg.position, trnfDmg.rotation ) as Transform ).gameObject, 3.0f );
		if ( skill.skillGeneralAttackedEffectPrefab != null )
			Destroy ( ( Instantiate ( skill.skillGeneralAttackedEffectPrefab, trnfDmg.position, trnfDmg.rotation ) as Transform ).gameObject, 2.0f );

		// At least 1 damage: ceil(total attack × skill ratio × DefenceRate), then the same 10%
		// attribute bonus as Damaged.
		int nDmg = Mathf.Max ( 1, (int)Mathf.Ceil ( mon.Hero.AttackTotalPoint * skill.skillAttackPoint * DefenceRate() ) );
		if ( ( ( mon.Hero.AttributeType + 2 ) % 5 ) == m_heroVO.AttributeType )
			nDmg = (int)(nDmg * 1.1f);

		audio.PlayOneShot ( mon.Hero.SkillAttackedSoundEffect );
		m_heroVO.AddHealthPoint ( -nDmg );
		NumberEffect ( m_trnfDmgPrf, nDmg );
		DamageProcess();
		// A fatal skill applies no debuff.
		if ( m_bDead == true )
			return;

		if ( skill.skillType == "D" && Idx ( "ADS", skill.stat ) > -1 ) {
			// 능력치 저하
			int nSt = Idx ( "ADS", skill.stat );
			// A stat debuff sets the ratio and the end time. A second hit of the same stat pushes
			// the end time later, so the first EndDebuff wakes too early and leaves the debuff in
			// place.
			SetDebuff ( nSt, skill.incRatio );
			m_trnfArrDebuf[nSt] = Instantiate ( skill.DebuffEffect, transform.position, transform.rotation ) as Transform;
			m_trnfArrDebuf[nSt].parent = m_trnfChar;
			Destroy ( m_trnfArrDebuf[nSt].gameObject, skill.effectTime );
			TextEffect ( new string[] { "[FF3C00]Pow Down![-]", "[FF3C00]Def Down![-]", "[FF3C00]Atk Spd Down![-]" }[nSt] );
			m_fArrDebufEnd[nSt] = Time.time + skill.effectTime;
			StartCoroutine ( "EndDebuff", nSt );
		}
		else if ( skill.skillType == "T" && Idx ( "PBF", skill.stat ) > -1 ) {
			// 독, 출혈, 화상 : 0.5초마다 피해
			int nDt = Idx ( "PBF", skill.stat );
			// Ticks are effectTime / 0.5, so 3 s gives 6. Damage per tick is ceil(total attack ×
			// incRatio / ticks), so 200 × 0.6 / 6 = 20. A new hit resets both, and a new
			// ProcessDot starts only when none is counting.
			int nOld = m_nArrDotCnt[nDt];
			m_nArrDotCnt[nDt] = (int)(skill.effectTime / 0.5f);
			m_nArrDotDmg[nDt] = (int)Mathf.Ceil ( mon.Hero.AttackTotalPoint * skill.incRatio / m_nArrDotCnt[nDt] );
			if ( nOld == 0 )
				StartCoroutine ( "ProcessDot", nDt );
			// A destroyed Unity object compares equal to null, so the effect is made again after
			// ProcessDot destroyed it.
			if ( m_trnfArrDot[nDt] == null ) {
				m_trnfArrDot[nDt] = Instantiate ( skill.DebuffEffect, transform.position, transform.rotation ) as Transform;
				m_trnfArrDot[nDt].parent = m_trnfChar;
			}
			TextEffect ( new string[] { "[FF3C00]Poison![-]", "[FF3C00]Bleed![-]", "[FF3C00]Burn![-]" }[nDt] );
		}
		else if ( skill.skillType == "S" ) {
			// 스턴, 동상, 공포, 전기충격 : 행동 불능
			m_bStop = true;
			// Any "S" skill sets m_bStop, but effect, count and timer only follow for a known
			// code. The stun effect sits 0.5 above the head, the shock effect at "pos_middle", and
			// the others at the feet.
			int nSt = Idx ( "SIPL", skill.stat );
			if ( nSt > -1 ) {
				if ( m_trnfArrStun[nSt] == null ) {
					Transform trnfPos = nSt == 3 ? m_trnfChar.Find ( "pos_middle" ) : m_trnfChar;
					Vector3 v3 = nSt == 0 ? m_trnfChar.Find ( "pos_top" ).position + Vector3.up * 0.5f : ( nSt == 3 ? trnfPos.position : transform.position );
					m_trnfArrStun[nSt] = Instantiate ( skill.DebuffEffect, v3, transform.rotation ) as Transform;
					m_trnfArrStun[nSt].parent = trnfPos;
				}
				// Each hit adds one count and its own ProcessStun timer.
				m_nArrStunCnt[nSt]++;
				StartCoroutine ( "ProcessStun", skill );
				TextEffect ( new string[] { "[FF3C00]Stunned![-]", "[FF3C00]Frozen![-]", "[FF3C00]Fear![-]", "[FF3C00]Shock![-]" }[nSt] );
			}

			m_navMeshAgent.Stop ( true );
			m_bMove = false;
			CancelAttack();
			m_bDamage = false;
			m_animator.SetBool ( "IsMove", m_bMove );
			m_animator.SetBool ( "IsDamage", m_bDamage );
		}

		RedFlash();
	}

	IEnumerator EndDebuff ( int nSt )
	{
		// Waits until the stored end time and clears the stat only if no later hit has moved that
		// time; the 0.01 allows for timing error.
		yield return new WaitForSeconds ( m_fArrDebufEnd[nSt] - Time.time );

		if ( Time.time >= m_fArrDebufEnd[nSt] - 0.01f )
			SetDebuff ( nSt, 0.0f );
	}

	IEnumerator ProcessDot ( int nDt )
	{
		// Counts are checked before the decrement, so a tick lands only while one remains. After
		// the last tick the effect is removed and the damage cleared.
		while ( m_nArrDotCnt[nDt] > 0 ) {
			yield return new WaitForSeconds ( 0.5f );

			if ( m_nArrDotCnt[nDt]-- > 0 ) {
				m_heroVO.AddHealthPoint ( -1 * m_nArrDotDmg[nDt] );
				NumberEffect ( m_trnfDmgPrf, m_nArrDotDmg[nDt] );
				DamageProcess();
			}
		}

		if ( m_trnfArrDot[nDt] != null )
			DestroyImmediate ( m_trnfArrDot[nDt].gameObject );
		m_nArrDotDmg[nDt] = 0;
	}

	IEnumerator ProcessStun ( CSkillVO skill )
	{
		// Each stun hit waits its own effectTime.
		m_bMove = false;
		m_animator.SetBool ( "IsMove", m_bMove );

		yield return new WaitForSeconds ( skill.effectTime );

		int nSt = Idx ( "SIPL", skill.stat );
		// The effect goes only when the last overlapping hit of that kind ends, and m_bStop is
		// released only when every stun slot is empty.
		if ( --m_nArrStunCnt[nSt] <= 0 && m_trnfArrStun[nSt] != null ) {
			DestroyImmediate ( m_trnfArrStun[nSt].gameObject );
			m_trnfArrStun[nSt] = null;
		}
		if ( System.Array.TrueForAll ( m_trnfArrStun, t => t == null ) )
			m_bStop = false;

		StartCoroutine ( "GoNext" );
	}

	IEnumerator GoNext()
	{
		// Waits a short moment before deciding.
		yield return new WaitForSeconds ( 0.01f );

		// Still stunned: stay idle. With a skill selected, nothing happens, because Update and the
		// animation events drive the skill.
		if ( m_bStop == true ) {
			m_bMove = false;
			CancelAttack();
			m_bDamage = false;
			m_animator.SetBool ( "IsMove", m_bMove );
			m_animator.SetBool ( "IsDamage", m_bDamage );
		}
		else if ( m_heroVO.SelectedSkillIndex == -1 ) {
			GameObject gmObj = null;
			// A pending skill target is taken first, else the nearest opponent. With none left the
			// round is won.
			if ( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET ) {
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
			}
			else {
				gmObj = GetMinDistMonster();
			}

			if ( gmObj != null )
				AttackMonster ( "A", gmObj, m_heroVO.AttackRange );
			else
				Finish();
		}
	}

	/// <summary>액티브 아이템 사용 : the "PanelInGame/ActiveItem" button (CPVPUIController.UseActiveItem)</summary>
	public void UseActiveItem()
	{
		// Refused while dead, finished, stunned or on cooldown. Zeroing the cool time and
		// disabling the button lets Update's cooldown display re-enable it.
		if ( m_heroVO == null || m_bDead || m_bFinish || m_bStop || m_heroVO.ActiveItemCoolTime < m_heroVO.ActiveItemCooldownTime )
			return;

		CActiveItemVO actItemVO = CGameProxy.Instance.GetActiveItem ( m_heroVO.ActiveItemCode );
		m_heroVO.ActiveItemCoolTime = 0;
		m_trnfRoot.Find ( "PanelInGame/ActiveItem" ).GetComponent<UIButton>().isEnabled = false;

		// Cancels any skill and both targets so the item's effect takes over; GoNext at the end
		// picks a target again.
		m_heroVO.SelectedSkillIndex = -1;
		m_animator.SetInteger ( "SkillIdx", m_heroVO.SelectedSkillIndex );
		m_bSkill = false;
		m_trgtMon = null;
		m_trgtSkMon = null;
		m_navMeshAgent.Stop ( true );

		Transform trnfMid = m_trnfChar.Find ( "pos_middle" );
		Transform trnfEff = Instantiate ( actItemVO.ActiveEffect, trnfMid.position, transform.rotation ) as Transform;
		trnfEff.parent = trnfMid;
		// The effect object lives at least 3 s, or SkillTime if longer.
		Destroy ( trnfEff.gameObject, Mathf.Max ( 3, actItemVO.SkillTime ) );

		switch ( actItemVO.Effect ) {
		case "H":
			float fHp = m_heroVO.HealthPoint * actItemVO.Value;
			m_heroVO.AddHealthPoint ( fHp );
			NumberEffect ( m_trnfHealPrf, (int)fHp );
			m_slider.value = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>().value = m_heroVO.CurrentHealthRatio;
			break;
		case "A": m_heroVO.ActiveAttack = actItemVO.Value; break;
		case "D": m_heroVO.ActiveDefence = actItemVO.Value; break;
		case "P": m_heroVO.ActiveAttackSpeed = actItemVO.Value; break;
		case "C": m_heroVO.ActiveCritical = actItemVO.Value; break;
		// A huge cool time makes every skill count as ready.
		case "I": m_heroVO.AddSkillCoolTime ( 1000000 ); break;
		case "U": RemoveDebuff(); break;
		case "M": m_bNoDmg = true; break;
		}
		// Only the timed effects A, D, P, C and M are undone after SkillTime by ResetActiveItem.
		if ( Idx ( "ADPCM", actItemVO.Effect ) > -1 )
			StartCoroutine ( "ResetActiveItem", actItemVO.SkillTime );

		string[] arrTxt = { "HP Recovery!", "Pow Up!", "Def Up!", "Atk Spd Up!", "Crit Up!", "Reset Skill CD!", "Reset Tag CD!", "Remove Debuffs!", "Invincible!" };
		// The text follows ActiveItemCode from 1 to 9; other codes show none.
		if ( m_heroVO.ActiveItemCode >= 1 && m_heroVO.ActiveItemCode <= arrTxt.Length )
			TextEffect ( "[00EA37]" + arrTxt[m_heroVO.ActiveItemCode - 1] + "[-]" );

		StartCoroutine ( "GoNext" );
	}

	IEnumerator ResetActiveItem ( int nSec )
	{
		// After SkillTime the hero's active bonuses are reset and invincibility ends.
		yield return new WaitForSeconds ( nSec );

		m_heroVO.ResetActive();
		m_bNoDmg = false;
	}

	/// <summary>스킬 공격 발동 (animation event OnSkillAttack)</summary>
	public override void SkillAttackHandler()
	{
		// Fires when the skill animation reaches its hit frame, restarting the cooldown before the
		// skill takes effect.
		if ( m_heroVO.SelectedSkillIndex == -1 )
			return;

		m_heroVO.ResetSkillCoolTime ( m_heroVO.SelectedSkillIndex );
		m_heroVO.UseSkill ( m_heroVO.SelectedSkillIndex );

		Camera.main.SendMessage ( "OnShakeCamera" );

		if ( m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" ) {
			// SkillEffect2Position 1 uses the "pos_middle" points. For 0 or 1 with a skill target,
			// the strike point is the target; otherwise it is the fighter's own position.
			bool bMid = m_heroVO.SkillEffect2Position == 1;
			Vector3 v3Position = bMid ? m_trnfChar.Find ( "pos_middle" ).position : transform.position;
			Vector3 v3Middle = v3Position;
			if ( m_trgtSkMon != null && m_heroVO.SkillEffect2Position <= 1 )
				v3Middle = bMid ? m_trgtSkMon.GetComponent<CPVPEnemy>().TransformChar.Find ( "pos_middle" ).position : m_trgtSkMon.transform.position;

			string sObj = m_heroVO.SkillEffect2Object;
			// Effect object "P" spawns at the caster and "M" at the strike point.
			if ( m_heroVO.SkillEffect2 != null && ( sObj == "P" || sObj == "M" ) )
				Destroy ( ( Instantiate ( m_heroVO.SkillEffect2, sObj == "P" ? v3Position : v3Middle, transform.rotation ) as Transform ).gameObject, 3.0f );

			if ( m_heroVO.SkillProjectileEffect != null ) {
				Transform trnfPrjEff = Instantiate ( m_heroVO.SkillProjectileEffect, m_trnfChar.Find ( "pos_bullet" ).position, transform.rotation ) as Transform;
				trnfPrjEff.rigidbody.AddForce ( transform.forward * 50.0f );
				Destroy ( trnfPrjEff.gameObject, 1.0f );
			}

			StartCoroutine ( "StartSkillAttack", v3Middle );
		}
		else if ( m_heroVO.SkillType == "B" && Idx ( "DASC", m_heroVO.Stat ) > -1 ) {
			// 버프
			Transform trnfEff = null;
			// The defense buff effect sits at "pos_middle", and the others at the feet. RemoveBuff
			// zeroes the buff after EffectTime.
			if ( m_heroVO.Stat == "D" ) {
				m_heroVO.BuffDefence = m_heroVO.IncRatio;
				trnfEff = Instantiate ( m_heroVO.SkillEffect2, m_trnfChar.Find ( "pos_middle" ).position, transform.rotation ) as Transform;
				trnfEff.parent = m_trnfChar.Find ( "pos_middle" );
			}
			else {
				if ( m_heroVO.Stat == "A" )
					m_heroVO.BuffAttack = m_heroVO.IncRatio;
				else if ( m_heroVO.Stat == "S" )
					m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
				else
					m_heroVO.BuffCritical = m_heroVO.IncRatio;
				trnfEff = Instantiate ( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
				trnfEff.parent = m_trnfChar;
			}
			Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );
			TextEffect ( "[00EA37]" + new string[] { "Def Up!", "Pow Up!", "Atk Spd Up!", "Crit Up!" }[Idx ( "DASC", m_heroVO.Stat )] + "[-]" );

			StartCoroutine ( RemoveBuff ( m_heroVO.Stat, m_heroVO.EffectTime ) );
		}
		else if ( m_heroVO.SkillType == "H" && m_heroVO.CurrentHealthPoint > 0 ) {
			// 체력 회복
			Transform trnfEff = Instantiate ( m_heroVO.SkillEffect, transform.position, transform.rotation ) as Transform;
			trnfEff.parent = m_trnfChar;
			Destroy ( trnfEff.gameObject, m_heroVO.EffectTime );

			// The heal is max HP × the character's skillAttack, shown as a truncated number.
			float fHeal = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
			m_heroVO.AddHealthPoint ( fHeal );
			NumberEffect ( m_trnfHealPrf, (int)fHeal );

			m_slider.value = m_trnfHpBar.Find ( "Progress Bar" ).GetComponent<UISlider>().value = m_heroVO.CurrentHealthRatio;
			TextEffect ( "[00EA37]HP Recovery![-]" );
		}
	}

	// 스킬 범위 안의 상대에게 피해 (스킬의 횟수만큼)
	IEnumerator StartSkillAttack ( Vector3 v3 )
	{
		// Code before the first yield runs inside StartCoroutine, so the skill is read while it is
		// still selected, before the "skill" animation end clears it.
		CSkillVO skill = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
		yield return new WaitForSeconds ( skill.SkillDelay );

		// SkillCount waves, SkillDuration apart.
		for ( int nIdx = 0; nIdx < skill.SkillCount; nIdx++ ) {
			foreach ( GameObject mon in GameObject.FindGameObjectsWithTag ( STR_TARGET ) ) {
				float fDist = 0.0f;
				// "M" measures from the current skill target, or from the fighter if it is gone,
				// and "P" from the fighter. Any other value leaves the distance at 0, so every
				// opponent is hit.
				if ( skill.skillDamageObject == "M" ) {
					v3 = m_trgtSkMon == null ? transform.position : m_trgtSkMon.transform.position;
					fDist = Vector3.Distance ( v3, mon.transform.position );
				}
				else if ( skill.skillDamageObject == "P" ) {
					fDist = Vector3.Distance ( transform.position, mon.transform.position );
				}

				// Hit radius is damage range plus the opponent's ReviseRange plus 0.5.
				if ( fDist <= skill.skillDamageRange + mon.GetComponent<CPVPEnemy>().ReviseRange + 0.5f )
					mon.SendMessage ( "SkillDamaged", new SkillAttackObject ( gameObject, skill ) );
			}

			yield return new WaitForSeconds ( skill.SkillDuration );
		}
	}

	IEnumerator RemoveBuff ( string sDv, int nTm )
	{
		// Zeroes only the buff named by sDv after nTm seconds.
		yield return new WaitForSeconds ( nTm );

		switch ( sDv ) {
		case "D": m_heroVO.BuffDefence = 0.0f; break;
		case "A": m_heroVO.BuffAttack = 0.0f; break;
		case "S": m_heroVO.BuffAttackSpeed = 0.0f; break;
		case "C": m_heroVO.BuffCritical = 0.0f; break;
		}
	}

	public override void PlaySoundHandler ( int nSnd )
	{
		switch ( nSnd ) {
		case 0: // RunSoundEffect
			audio.PlayOneShot ( m_heroVO.RunSoundEffect );
			break;
		case 1: // AttackSoundEffect
			// Attack and skill sounds use 0.7 volume and play only with a valid target or a
			// selected skill. Volume returns to 1 after every call.
			audio.volume = 0.7f;
			if ( m_trgtMon != null && m_trgtMon.tag == STR_TARGET )
				audio.PlayOneShot ( m_heroVO.AttackSoundEffect );
			break;
		case 2: // AttackedSoundEffect
			audio.PlayOneShot ( m_heroVO.AttackedSoundEffect );
			break;
		case 3: // SkillSoundEffect
			audio.volume = 0.7f;
			if ( m_heroVO.SelectedSkillIndex > -1 )
				audio.PlayOneShot ( m_heroVO.SkillSoundEffect );
			break;
		case 4: // DeathVoice
			audio.PlayOneShot ( m_heroVO.DeathVoice );
			break;
		}

		audio.volume = 1.0f;
	}

	// 이펙트 발동 : 1 공격 (원거리면 발사체), 2 스킬 시전
	public override void AnimationEffectHandler ( int nEff )
	{
		// Ignored once dead or untagged.
		if ( m_bDead == true || tag != "Player" )
			return;

		// Attack effects fire only while standing or already attacking, and never after the round
		// is won.
		if ( nEff == 1 && ( m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack == true ) && m_bFinish == false ) {
			if ( m_trgtMon != null )
				transform.LookAt ( m_trgtMon.transform.position );

			m_trnfAtkEff = Instantiate ( m_heroVO.AttackEffect, transform.position, transform.rotation ) as Transform;
			Transform aeEffChild = m_trnfAtkEff.GetChild(0);
			if ( aeEffChild != null ) {
				NcAttachPrefab nc = aeEffChild.GetComponent<NcAttachPrefab>();
				if ( nc != null )
					nc.m_fPrefabSpeed = m_heroVO.AttackSpeed;
			}
			m_trnfAtkEff.parent = m_trnfChar;
			Destroy ( m_trnfAtkEff.gameObject, 2.0f );

			// Ranged heroes launch their projectile with this object as shooter. With no target
			// the effect is removed and GoNext looks for the next opponent.
			if ( m_trgtMon != null ) {
				if ( m_heroVO.Projectile != null ) {
					Transform trnfPj = Instantiate ( m_heroVO.Projectile, m_trnfChar.Find ( "pos_bullet" ).position, transform.rotation ) as Transform;
					CProjectile proj = trnfPj.GetComponent<CProjectile>();
					proj.Shooter = "V";
					proj.PVP = 1;
					proj.ShootGameObject = gameObject;
					trnfPj.rigidbody.AddForce ( transform.forward * 100.0f );
				}
			}
			else {
				Destroy ( m_trnfAtkEff.gameObject );
				StartCoroutine ( "GoNext" );
			}
		}
		else if ( nEff == 2 && m_heroVO.SelectedSkillIndex > -1 ) {
			if ( m_trnfAtkEff != null )
				Destroy ( m_trnfAtkEff.gameObject );
			if ( m_heroVO.SkillEffect != null ) {
				Transform trnfEff = Instantiate ( m_heroVO.SkillEffect, transform.position, transform.rotation ) as Transform;
				trnfEff.parent = m_trnfChar;
				Destroy ( trnfEff.gameObject, 3.0f );
			}
		}
	}

	// 공격을 적을 향하여 시도 (animation event OnAttack)
	public override void AttackHandler()
	{
		if ( m_trgtMon != null && m_trgtMon.tag == STR_TARGET ) {
			// Same +1 slack as Update. Out of reach, the fighter goes after the target again
			// instead of hitting.
			if ( Vector3.Distance ( transform.position, m_trgtMon.transform.position ) <= AttackDistance ( m_trgtMon ) + 1.0f )
				m_trgtMon.SendMessage ( "Damaged", gameObject );
			else
				AttackMonster ( "A", m_trgtMon, m_heroVO.AttackRange );
		}
		else {
			// With no valid target the attack flag is cleared without updating the animator.
			m_bAttack = false;
			if ( m_trnfAtkEff != null )
				Destroy ( m_trnfAtkEff.gameObject );
		}
	}

	public override void AnimationEndHandler ( string sAni )
	{
		switch ( sAni ) {
		case "dmg":
			m_bDamage = false;
			m_animator.SetBool ( "IsDamage", m_bDamage );
			break;
		case "skill":
			// At the end of the skill animation the selection is cleared. The fighter then goes
			// after a pending skill target, or StopAttack picks the next opponent.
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
			// The bar is hidden again when the death animation ends.
			m_trnfHpBar.gameObject.SetActive ( false );
			break;
		}
	}
}
