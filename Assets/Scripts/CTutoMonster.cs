/*
 * Drives one monster: Start builds its model, HP bar and prefab set from the CMonsterVO, then each
 * Update finds the object named "Player" with a forward raycast, chases and attacks it, leashes it
 * back to its spawn point and, for type "B", rotates through timed skills. Hits arrive through
 * Damaged, FeverDamage and DamagedRange, which lower health, flash the model red, push the monster
 * back and start damage-over-time, debuff or stop coroutines that share counters and effect
 * transforms. The overridden handlers deal damage and clear skill state, and DeadProcess tears
 * everything down once. The Monster property must be set before Start runs, because Start reads
 * m_mon at once.
 */
using UnityEngine;
using System.Collections;

public class CTutoMonster : CCharacter {
	#region Field

	
	
	const int				BOSS_MON_NOTI_DIST = 30;
	
	
	Transform 				m_trnfDmgPrf;
	float 					m_fSkillTm;
	
	Transform 				m_trnfHpBar;
	Transform 				m_trnfHpBarBoss;
	
	Transform				m_trnfTarget;
	
	Transform				m_trnfNotiPrf;
	Transform				m_trnfDthEffPrf;
	Transform				m_trnfDngrZnPrf;
	
	Transform               m_trnfCrPrf;
	
	Transform				m_trnfJwlPrf;
	
	Transform				m_trnfSGdPrf;
	Transform				m_trnfLGdPrf;
	Transform				m_trnfMgPrf;
	Transform				m_trnfGdKyPrf;
	Transform				m_trnfSvKyPrf;
	Transform				m_trnfBrKyPrf;
	
	Transform				m_trnfTxtPrf;
	Transform				m_trnfTxt;
	
	/// <summary>
	/// Write-only switch for m_bStop, which freezes facing, chasing, pushback and boss skill timing
	/// while true.
	/// </summary>
	public bool IsStop
	{
		set { m_bStop = value; }
	}
	
	Animator				m_animator;
	
	bool					m_bMove;
	bool					m_bAttack;
	
	bool					m_bDead;
	
	bool					m_bDamage;
	
	bool					m_bLook;
	
	/// <summary>
	/// Passed once to the animator's IsReady parameter in Start and never changed here.
	/// </summary>
	bool					m_bReady = true;
	
	Transform				m_trnfNoti;
	
	Transform				m_trnfTrs;		//@ 보물
	
	Transform				m_trnfDropNPrf;		//@ rpmfx_item_normal
	
	/// <summary>
	/// Half the model collider's depth, scaled by the monster's Scale, added to every range check
	/// in this class so distances count roughly from the model's edge. Example: size.z 2 and Scale
	/// 1.5 give 2 * 1.5 / 2 = 1.5. Before Start creates the model it returns 1.
	/// </summary>
	public float ReviseRange
	{
		get
		{
			if( m_trnfChar == null )
				return 1.0f;			
			
			return m_trnfChar.GetComponent<BoxCollider>().size.z * m_mon.Scale / 2.0f;
		}
	}
	
	int						m_nSklIdx;					//@ 보스 스킬 인덱스
	
	CTutoPlayer				m_player;
	CMonsterVO				m_mon;
	
	Transform				m_trnfChar;
	
	int						m_nSkill;	//@ 보스 스킬
	
	Transform				m_trnfAtkEff;
	
	public Transform trnfChar
	{
		get { return m_trnfChar; }
	}
	
	/// <summary>
	/// Set when Update picks a boss skill target; while true a type "B" monster stops turning
	/// toward its target. It is cleared when the skill animation ends, on RevivePlayer, or when the
	/// last stop effect expires.
	/// </summary>
	bool					m_bMvSt;
	
	Color					m_colorOld;
	/// <summary>
	/// Shader saved before the red hit flash so RestoreShader can put it back.
	/// </summary>
	Shader					m_shaderOld;
	Texture					m_textureOld;
	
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

	#endregion
	
	#region Member function
	
	/// <summary>
	/// Needs m_mon already assigned and scene objects named "Player" and "UI Root". It instantiates
	/// the character model as a child, loads effect and sound prefabs from asset bundles held by
	/// CGameProxy and from Resources, builds the HP bar, and records the spawn point last.
	/// </summary>
	void Start()
	{
		m_trnfTarget = GameObject.Find("Player").transform;
		m_player = m_trnfTarget.GetComponent<CTutoPlayer>();
		
		CGameProxy instance = CGameProxy.Instance;
		// A SOUND setting of "N" disables this object's AudioSource.
		if( instance.SOUND == "N" ) 
		{
			audio.enabled = false;
		}		
		
		//@ Character를 생성한다.
		m_trnfChar = Instantiate(m_mon.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localPosition = new Vector3( 0, 0, 0 );
		
		int nMonLayer = LayerMask.NameToLayer("Monster");
		m_trnfChar.gameObject.layer = nMonLayer;
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		
		// Scale goes on this root uniformly, so the child model grows with it; ReviseRange and the
		// pushback in Damaged both depend on that scale being m_mon.Scale.
		transform.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
		
		m_animator = m_trnfChar.gameObject.GetComponent<Animator>();
		
		// These hashes are compared with the current state's nameHash at the end of Update to
		// choose the animator speed.
		nAtkState = Animator.StringToHash("Base Layer.Attack01");
		nMvState =  Animator.StringToHash("Base Layer.Run");
		
		m_animator.SetBool( "IsReady", m_bReady );
		
		Object prfMonItem;
		
		AssetBundle effectAB = instance.GetAssetBundle( "Effects001.unity3d" );
		
		prfMonItem = effectAB.Load( "rpmfx_item_normal" , typeof( Transform ) );
		m_trnfDropNPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_item_special" , typeof( Transform ) );
		m_trnfDropSPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_hit_critical" , typeof( Transform ) );
		m_trnfCrPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "DmgText" , typeof( Transform ) );
		m_trnfTxtPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_treasure_buff" , typeof( Transform ) );
		m_trnfFvr = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_treasure_stun" , typeof( Transform ) );
		m_trnfStn = prfMonItem as Transform;
		
		prfMonItem = Resources.Load( "SmallGold" , typeof( Transform ) );
		m_trnfSGdPrf = prfMonItem as Transform;
		
		prfMonItem = Resources.Load( "LargeGold" , typeof( Transform ) );
		m_trnfLGdPrf = prfMonItem as Transform;
		
		prfMonItem = Resources.Load( "MagicFrag" , typeof( Transform ) );
		m_trnfMgPrf = prfMonItem as Transform;
		
		prfMonItem = Resources.Load( "GoldKey" , typeof( Transform ) );
		m_trnfGdKyPrf = prfMonItem as Transform;
		
		prfMonItem = Resources.Load( "SilverKey" , typeof( Transform ) );
		m_trnfSvKyPrf = prfMonItem as Transform;
		
		prfMonItem = Resources.Load( "BronzeKey" , typeof( Transform ) );
		m_trnfBrKyPrf = prfMonItem as Transform;
		
		
		// A type "X" bar sits at the root position; every other type floats 0.5 above the model's
		// pos_top node with the same 49.96 degree X tilt used for the notice and damage labels.
		// LateUpdate then keeps the bar over the monster's x and z but leaves its height alone.
		if( m_mon.Type == "X" )
		{
			prfMonItem = effectAB.Load( "HpBarRed" , typeof( Transform ) );
			m_trnfHpBar = Instantiate( prfMonItem, transform.position, Quaternion.identity ) as Transform;
		}
		else
		{
			prfMonItem = effectAB.Load( "HpBarRed" , typeof( Transform ) );
			m_trnfHpBar = Instantiate( prfMonItem, new Vector3( transform.position.x, m_trnfChar.Find( "pos_top" ).position.y + 0.5f, transform.position.z), Quaternion.identity ) as Transform;
			m_trnfHpBar.localEulerAngles = new Vector3( 49.96f, 0, 0 );
		}
		
		UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		uiSldHp.value = m_mon.CurrentHealthRatio;
		
		m_trnfRoot = GameObject.Find("UI Root").transform;
		
		
		// The collider is forced to height 2 centred at y 1; only y changes, so the depth that
		// ReviseRange reads is kept.
		BoxCollider box = m_trnfChar.GetComponent<BoxCollider>();
		box.size = new Vector3( box.size.x, 2, box.size.z );
		box.center = new Vector3( box.center.x, 1, box.center.z );
		
		// Type "X" gets the treasure force effect, a hidden HP bar and a trigger collider. Update
		// also skips all movement for this type, and HelpMe ignores it.
		if( m_mon.Type == "X" )
		{
			prfMonItem = effectAB.Load( "rpmfx_treasure_force" , typeof( Transform ) );
			m_trnfTrs = Instantiate( prfMonItem, transform.position, transform.rotation ) as Transform;
			
			m_trnfHpBar.gameObject.SetActive( false );
			
			m_trnfChar.GetComponent< BoxCollider >().isTrigger = true;
		}
		
		prfMonItem = effectAB.Load( "DmgMonster" , typeof( Transform ) );
		m_trnfDmgPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "Noti" , typeof( Transform ) );
		m_trnfNotiPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_mon_dead" , typeof( Transform ) );
		m_trnfDthEffPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_magic_coordinate" , typeof( Transform ) );
		m_trnfDngrZnPrf = prfMonItem as Transform;
		
		prfMonItem = effectAB.Load( "rpmfx_treasure_jewel" , typeof( Transform ) );
		m_trnfJwlPrf = prfMonItem as Transform;
		
		AssetBundle soundAB = instance.GetAssetBundle( "Sounds001.unity3d" );
		m_auItem = soundAB.Load( "001_main_itemget_001" , typeof( AudioClip ) ) as AudioClip;
		m_auTrBxEmpty = soundAB.Load( "001_dg_boxopen_002" , typeof( AudioClip ) ) as AudioClip;
		m_auTrBxJwl = soundAB.Load( "001_dg_boxopen_003" , typeof( AudioClip ) ) as AudioClip;
		
		// Spawn point: the leash distance in Update is measured from here, and GoInitPos returns
		// here.
		m_v3Init = transform.position;
		
		if( m_mon.Type != "X" )
			transform.LookAt( m_trnfTarget );
	}
	
	/// <summary>
	/// The four flags are pushed to the animator first, so changes made later in this frame reach
	/// it on the next Update. Movement logic runs only while the monster is not returning home, not
	/// dead, not type "X" and not stopped.
	/// </summary>
	void Update()
	{
		m_animator.SetBool("IsMove", m_bMove);
		m_animator.SetBool("IsAttack", m_bAttack);
		m_animator.SetBool("IsDead", m_bDead);
		m_animator.SetBool("IsDamage", m_bDamage);
		
		Vector3 v3Tmp;
		v3Tmp = transform.position;
		
		if( !m_bBack && !m_bDead )
		{	
			if( m_mon.Type != "X" && !m_bStop )
			{
			
				// A boss that has lined up a skill (m_bMvSt) keeps its current facing instead of
				// tracking the target.
				if( m_trnfTarget != null && ( m_mon.Type != "B" || !m_bMvSt ) )
					transform.LookAt( m_trnfTarget );
				
				
				if( m_trnfTarget != null )
				{
					// The ray starts 0.5 above the root and reaches AttackRange + 4 along the
					// facing. Any hit whose root is tagged "Player" wakes the monster once: it
					// starts moving, sets m_bLook and shows a notice icon for 1.5 s. Because
					// m_bLook stays true, later hits change nothing.
					Ray ray = new Ray( new Vector3( v3Tmp.x, v3Tmp.y + 0.5f, v3Tmp.z ), transform.forward );
					float m_fRng = m_mon.AttackRange + 4.0f;
					
					
					Debug.DrawRay( ray.origin, ray.direction * m_fRng, Color.red );
					
					
					RaycastHit[] hits = Physics.RaycastAll( ray, m_fRng );
					foreach( RaycastHit hit in hits )
					{
						if( hit.collider.transform.root.tag == "Player" )
						{
							if( !m_bLook )
							{
								m_bMove = true;
								m_bLook = true;
								
								m_trnfNoti = Instantiate( m_trnfNotiPrf, m_trnfChar.Find( "pos_top" ).position + Vector3.up * 1.5f, Quaternion.identity ) as Transform;
								m_trnfNoti.localEulerAngles = new Vector3( 49.96f, 0, 0 );
								
								Destroy( m_trnfNoti.gameObject, 1.5f );
							}
						}
					}
				}
				
				// Moves straight toward the target at MoveSpeed units per second, then refreshes
				// v3Tmp so the range checks below use the new position.
				if( m_bMove && m_trnfTarget != null )
				{
					//@ 이동
					transform.position += ( m_trnfTarget.position - v3Tmp ).normalized * m_mon.MoveSpeed * Time.deltaTime;
					v3Tmp = transform.position;
				}
				
				if( m_bLook && m_trnfTarget != null )
				{
					
					// Leash: at 18 or more units from m_v3Init the monster drops m_bLook and sets
					// m_bBack, which skips this whole block on later frames, and GoInitPos tweens
					// it home.
					float fCalDst = 18.0f;
					
					if( Vector3.Distance( transform.position , m_v3Init ) >= fCalDst )
					{
						Debug.Log( "GO BACK GO BACK GO BACK GO BACK" );
						m_bLook = false;
						m_bBack = true;
						transform.LookAt( m_v3Init );
						StartCoroutine( "GoInitPos" );
					}
					else
					{
						
						// If the hero outranges the monster, the reach becomes a third of the
						// hero's range plus ReviseRange. Example: monster range 1, hero range 6,
						// ReviseRange 1.5 give (6 + 1.5) / 3 = 2.5, so attacking starts within 2.5
						// + 1.5 = 4 units.
						float fAtkRng = m_mon.AttackRange;
						if( m_mon.AttackRange < m_player.Hero.AttackRange )
							fAtkRng = ( m_player.Hero.AttackRange + ReviseRange ) / 3.0f;
						
						if( Vector3.Distance(m_trnfTarget.position, v3Tmp) <= fAtkRng + ReviseRange )
						{
							// The monster attacks only while the player has health; otherwise it
							// stands still and its attack effect is removed.
							if( m_player.Hp > 0 )
							{
								m_bAttack = true;
							}
							else
							{
								m_bAttack = false;

								if( m_trnfAtkEff != null )
									Destroy( m_trnfAtkEff.gameObject );
							}
							
							m_bMove = false;
						}
						else if( m_fSkillTm < 3.0f && m_mon.SelectedSkillIndex == -1 )
						{
							// This branch runs when the target is out of reach, but only while no
							// boss skill is selected and the skill timer is under 3 s, so chasing
							// does not cut a skill wind-up short. Resuming the chase resets
							// m_fSkillTm to 0.
							if( m_trnfTarget != null )
								transform.LookAt( m_trnfTarget.transform.position );
							
							m_bMove = true;
							m_bAttack = false;
							
							if( m_trnfAtkEff != null )
								Destroy( m_trnfAtkEff.gameObject );	
							
							m_fSkillTm = 0;
						}
					}
				}
				
				
				// The notice icon follows the monster's x and z but keeps its own height.
				if( m_trnfNoti != null )
					m_trnfNoti.position = new Vector3( v3Tmp.x, m_trnfNoti.position.y, v3Tmp.z );
				
			}
		}
		
		// Runs for every living, unstopped type "B" monster. The skill timer grows only while it
		// is engaged, but cooldowns at the end of this block advance every frame.
		if( !m_bDead && m_mon.Type == "B" && !m_bStop )
		{
			int nSkillIdx = -1;
			
			if( m_bLook )
				m_fSkillTm += Time.deltaTime;
			
			// After 2 s of engaged time while attacking, the next skill in rotation is tried.
			// Example: with 3 skills, m_nSkill 0, 1, 2, 3 picks indices 0, 1, 2, 0.
			if( m_fSkillTm >= 2.0f && m_bAttack )
			{
				if( m_mon.SelectedSkillIndex == -1 )
				{
					nSkillIdx = m_nSkill++ % m_mon.SkillList.Count;
					
					// Vector3.zero in m_v3TrgtPos means no skill target is pending;
					// AnimationEndHandler resets it to zero when the "skill" animation ends.
					if( m_v3TrgtPos == Vector3.zero )
					{
					
						if( m_mon.GetSkillCoolTimeByIndex(nSkillIdx) >= m_mon.GetSkillCoolDownTimeByIndex(nSkillIdx) )
						{
							m_mon.SelectedSkillIndex = nSkillIdx;
							
							// SkillDamageObject "M" aims the skill at the target's current spot;
							// otherwise the monster's own position is used. The danger-zone marker
							// is sized SkillRange + ReviseRange on x and z and is removed after
							// 2.2 s.
							if( m_mon.SkillDamageObject == "M" )
								m_v3TrgtPos = m_trnfTarget.position;
							else
								m_v3TrgtPos = transform.position;
							
							Transform trnfDngr = Instantiate( m_trnfDngrZnPrf, m_v3TrgtPos, Quaternion.identity ) as Transform;
							trnfDngr.localScale = new Vector3( m_mon.SkillRange + ReviseRange , 1.0f, m_mon.SkillRange + ReviseRange );
							Destroy( trnfDngr.gameObject, 2.2f );
							
							m_bMvSt = true;
						}
						else
						{
							// When the cooldown is not ready the timer restarts. The next try
							// comes 2 s later with the following index, because m_nSkill has
							// already advanced.
							m_fSkillTm = 0;
						}
					
					}
				}
				
				// At 3 s the selected index goes to the animator's SkillIdx; AnimationEndHandler
				// sets it back to -1.
				if( m_fSkillTm >= 3 )
				{
					m_fSkillTm = 0;
					
					if( m_mon.SelectedSkillIndex > -1 )
						m_animator.SetInteger( "SkillIdx", m_mon.SelectedSkillIndex );
				}
			}
			
			m_mon.AddSkillCoolTime( Time.deltaTime );
		}
		
		// Attack plays at 1 + TotalBuffAttackSpeed (a 0.25 buff gives 1.25x) and run at 1 +
		// MoveSpeedRatio; any other state plays at normal speed.
		AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo( 0 );
		
		if( stateInfo.nameHash == nAtkState )
		{
			m_animator.speed = ( 1.0f + m_mon.TotalBuffAttackSpeed );
		}
		else if( stateInfo.nameHash == nMvState )
		{
			m_animator.speed = ( 1.0f + m_mon.MoveSpeedRatio );
		}
		else
		{
			m_animator.speed = 1.0f;
		}
	}
	
	/// <summary>
	/// Waits 0.1 s, then reuses this object's TweenPosition to glide from the current position to
	/// m_v3Init over 2 s, with GoInitPosFinish as the finish callback. The hit handlers stop this
	/// coroutine by name if the monster is struck on the way.
	/// </summary>
	IEnumerator GoInitPos()
	{
		transform.LookAt( m_v3Init );
		float fWTm = 0.1f;
		
		yield return new WaitForSeconds( fWTm );
		
		TweenPosition twPos = GetComponent<TweenPosition>();
		
		twPos.from = transform.position;
		twPos.to = m_v3Init;
		twPos.duration = 2.0f;
		
		EventDelegate.Add( twPos.onFinished, GoInitPosFinish );
		
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}
	
	/// <summary>
	/// Removes itself through UITweener.current so later tweens on the same component, such as the
	/// pushback in Damaged, do not call it again. Clearing m_bBack lets Update run again, but
	/// m_bLook stays false, so the monster must spot the player anew.
	/// </summary>
	void GoInitPosFinish()
	{
		Debug.Log( "GoInitPosFinish" );
		EventDelegate.Remove( UITweener.current.onFinished, GoInitPosFinish );
		
		if( m_bBack )
		{
			m_bBack = false;
			m_bMove = false;
		}
		
		transform.LookAt( m_trnfTarget );
	}
	
	/// <summary>
	/// Height is pinned: y below 2.8 or above 2.88 snaps to 2.8, so pushback and chasing cannot
	/// lift or sink the monster. Example: y 3.0 becomes 2.8, while 2.85 is kept. The HP bar and the
	/// status text then follow the new x and z.
	/// </summary>
	void LateUpdate()
	{
		Vector3 v3Tmp = transform.position;
		
		if( v3Tmp.y < 2.8 || v3Tmp.y > 2.88f )
			transform.position = new Vector3( v3Tmp.x, 2.8f, v3Tmp.z );
		
		if( m_trnfHpBar != null )
			m_trnfHpBar.transform.position = new Vector3( v3Tmp.x, m_trnfHpBar.position.y, v3Tmp.z );
		
		if( m_trnfTxt != null )
			m_trnfTxt.position = new Vector3( v3Tmp.x, m_trnfChar.Find( "pos_top" ).position.y + 1.0f, v3Tmp.z );
	}
	
	/// <summary>
	/// Depth-first search that includes trans itself and returns the first transform with a
	/// matching name, or null when none matches.
	/// </summary>
	Transform GetTransformByName( Transform trans, string sNm  )
	{
		Transform trnfFinded = null;
		
		if( trans.name == sNm )
		{
			return trans;
		}
		else
		{
			foreach( Transform child in trans )
			{
				trnfFinded = GetTransformByName( child, sNm );
				
				if( trnfFinded != null )
					return trnfFinded;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The number is written into the prefab's own label before Instantiate, so the clone carries
	/// it. The popup starts one unit above pos_top, tweens from 1 to 4 units above it and is
	/// destroyed after 0.8 s. Type "X" shows no numbers.
	/// </summary>
	void DamageEffect( float fDmg )
	{
		if( m_mon.Type != "X" )
		{
			UILabel uiLblDmg = m_trnfDmgPrf.Find( "Label" ).GetComponent<UILabel>();
			uiLblDmg.text = fDmg.ToString();
			
			Transform trnfEffDmg = Instantiate( m_trnfDmgPrf , m_trnfChar.Find( "pos_top" ).position + Vector3.up, Quaternion.identity ) as Transform;
			
			trnfEffDmg.position = new Vector3( m_trnfChar.position.x, m_trnfChar.Find( "pos_top" ).position.y + 1, m_trnfChar.position.z);
			trnfEffDmg.localEulerAngles = new Vector3( 49.96f, 0, 0 );
			
			TweenPosition twPos = trnfEffDmg.GetComponent<TweenPosition>();
			
			twPos.from = m_trnfChar.Find( "pos_top" ).position + Vector3.up * 1;
			twPos.to = m_trnfChar.Find( "pos_top" ).position + Vector3.up * 4;
			
			Destroy( trnfEffDmg.gameObject, 0.8f );		
		}
	}
	
	/// <summary>
	/// After 0.2 s the saved shader returns and _Color goes back to white. Hits close together each
	/// start one of these, and all of them restore the same saved shader.
	/// </summary>
	IEnumerator RestoreShader()
	{
		yield return new WaitForSeconds( 0.2f );
				
		SkinnedMeshRenderer skdRndr = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		skdRndr.material.shader = m_shaderOld;
		
		if( skdRndr.material.HasProperty( "_Color" ) ) 
			skdRndr.material.SetColor( "_Color", new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );

	}
	
	/// <summary>
	/// Counterpart of RestoreShader for m_textureOld.
	/// </summary>
	IEnumerator RestoreTexture()
	{
		yield return new WaitForSeconds( 0.2f );
				
		SkinnedMeshRenderer skdRndr = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		skdRndr.material.mainTexture = m_textureOld;

	}
	
	/// <summary>
	/// Applies damage without the target check used by Damaged. Defence cuts it by 500 / (500 +
	/// DefencePoint): fDmg 1000 against defence 500 gives 500, truncated to int. Damage of
	/// 1,000,000 or more is applied without a popup.
	/// </summary>
	void FeverDamage( float fDmg )
	{
		if( !m_bDead )
		{
			// Full health marks the first hit, so nearby monsters are called in through
			// UnderAttack.
			if( m_mon.HealthPoint == m_mon.CurrentHealthPoint )
			{
				UnderAttack( true );
			}
			
			int nDmg = (int)( fDmg * ( 500.0f / ( 500.0f + m_mon.DefencePoint ) ) );							
			m_mon.AddHealthPoint( -nDmg );
			
			if( fDmg < 1000000 )
				DamageEffect( nDmg );
			
			if( !m_bLook )
			{
				m_bLook = true;
				m_bMove = true;
				m_bBack = false;
				
				StopCoroutine( "GoInitPos" );
			}
			
			Transform trnfCritical = Instantiate( m_trnfCrPrf, m_trnfChar.Find( "pos_damage" ).position , m_trnfChar.Find( "pos_damage" ).rotation ) as Transform;
			Destroy( trnfCritical.gameObject, 1.0f );			
			
			UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			
			audio.PlayOneShot( m_player.Hero.AttackedSoundEffect);
			
			string sShNm = "Self-Illumin/Diffuse";
			
			SkinnedMeshRenderer skdRndr = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			// The current shader is saved only if it is not already the flash shader, so a second
			// hit inside the 0.2 s flash cannot overwrite the real shader.
			if( skdRndr.material.shader.name != sShNm )
				m_shaderOld = skdRndr.material.shader;
			
			skdRndr.material.shader = Shader.Find( sShNm );
			
			if( skdRndr.material.HasProperty( "_Color" ) ) 
				skdRndr.material.SetColor( "_Color", new Color( 1.0f, 0.0f, 0.0f, 1.0f ) );
			
			StartCoroutine( "RestoreShader" );			
			
			if( m_mon.CurrentHealthPoint > 0 )
			{
				uiSldHp.value = m_mon.CurrentHealthRatio;
				
				
				
				// Pushback distance: half the hero's range when the monster's range is shorter,
				// otherwise the hero's full range.
				float fAtkRng = m_mon.AttackRange;
				if( m_mon.AttackRange < m_player.Hero.AttackRange )
				{
					fAtkRng = ( m_player.Hero.AttackRange / 2.0f );
				}
				else
				{
					fAtkRng = ( m_player.Hero.AttackRange );
				}
				
				
				if( m_trnfTarget != null )
				{
					float fDst = Vector3.Distance(m_trnfTarget.position, transform.position);					
					
					// Positive values push the monster back and negative values pull it forward.
					// Example: fAtkRng 3 at distance 1.5 gives 3 + 0.3 - 1.5 = 1.8 back; at
					// distance 4 it gives -0.7, which moves it 0.7 forward. Changes of 0.4 or less
					// are ignored.
					float fMoveDist = fAtkRng + 0.3f - fDst;
					
					Debug.Log( "Damaged :: fMoveDist :: " + fMoveDist );
					
					if( Mathf.Abs( fMoveDist ) > 0.4f && !m_bStop )
					{
						transform.Translate( Vector3.back * fMoveDist , Space.Self );
					}
				}
			}
			else
			{
				// On death the player is told to stop attacking before DeadProcess runs.
				m_player.StopAttack();
				DeadProcess();
			}
		}
	}
	
	/// <summary>
	/// Resolves the attacking hero from the player or, when isPlayer is false, from the first
	/// object tagged "Summon". The damage is ignored unless the player's or that summon's
	/// TargetMonster is this object.
	/// </summary>
	void Damaged( Damage dmg )
	{
		if( !m_bDead )
		{
			CHeroVO oHro = null;
			CSummon oSmn = null;
			
			if( dmg.isPlayer )
			{
				oHro = m_player.Hero;
				
				if( m_trnfTarget == null )
					m_trnfTarget = m_player.transform;
			}
			else
			{
				GameObject gmObjSummon = GameObject.FindWithTag("Summon");				
				oSmn = gmObjSummon.GetComponent<CSummon>();
				oHro = oSmn.Hero;
			}
			
			if(	m_player.TargetMonster == this.gameObject || ( oSmn != null && oSmn.TargetMonster == this.gameObject ) )
			{
				// On the first hit from full health, a summon attacker becomes the target, and
				// nearby monsters are alerted with the matching attacker kind.
				if( m_mon.HealthPoint == m_mon.CurrentHealthPoint )
				{
					if( !dmg.isPlayer )
					{
						m_trnfTarget = oSmn.transform;
						
						UnderAttack( false );
					}
					else
					{
						UnderAttack( true );
					}
				}
				
				
				// The defence term is 8 * MaxEnchant * Level divided by itself plus DefencePoint,
				// so higher defence shrinks the damage. The result is rounded up with Mathf.Ceil
				// and then cast to int.
				int nDmg = (int)( Mathf.Ceil( dmg.damage * ( 8 * m_mon.MaxEnchant * m_mon.Level / ( 8 * m_mon.MaxEnchant * m_mon.Level + m_mon.DefencePoint ) ) ) );
				
				float fOrgHp = m_mon.CurrentHealthPoint; 				
				
				m_mon.AddHealthPoint( -nDmg );
				
				if( dmg.damage < 1000000 )
				{
					// On a killing blow the popup shows only the health that was left, not the
					// full damage.
					if( fOrgHp < nDmg )
						DamageEffect( (int)fOrgHp );
					else
						DamageEffect( nDmg );
				}
				
				if( !m_bLook )
				{
					m_bLook = true;
					m_bMove = true;
					m_bBack = false;
					
					StopCoroutine( "GoInitPos" );
				}
				
				UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				
				audio.PlayOneShot( oHro.AttackedSoundEffect);
				
				string sShNm = "Self-Illumin/Diffuse";
				
				SkinnedMeshRenderer skdRndr = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
				if( skdRndr.material.shader.name != sShNm )
					m_shaderOld = skdRndr.material.shader;
				
				skdRndr.material.shader = Shader.Find( sShNm );
				
				if( skdRndr.material.HasProperty( "_Color" ) ) 
					skdRndr.material.SetColor( "_Color", new Color( 1.0f, 0.0f, 0.0f, 1.0f ) );
				
				StartCoroutine( "RestoreShader" );				
				
				if( m_mon.CurrentHealthPoint > 0 )
				{
					uiSldHp.value = m_mon.CurrentHealthRatio;
					
					float fAtkRng = m_mon.AttackRange;
					// Unlike Update, the reduced range also applies when the two ranges are equal.
					if( m_mon.AttackRange <= oHro.AttackRange )
					{
						fAtkRng = ( oHro.AttackRange + ReviseRange ) / 3.0f;
						
						Debug.Log( "fRngfRngfRngfRngfRng 11111" );
					}
					else
					{
						fAtkRng = ( oHro.AttackRange + ReviseRange );
						
						Debug.Log( "fRngfRngfRngfRngfRng 2222222" );
					}
					
					if( m_trnfTarget != null )
					{
						float fDst = Vector3.Distance(m_trnfTarget.position, transform.position);					
						
						// Pushback happens only when the monster stands more than 0.4 inside
						// fAtkRng. It faces the target, then tweens backward by fMoveDist over 0.2
						// s.
						float fMoveDist = fAtkRng - fDst;
						
						if( fMoveDist > 0.4f && !m_bStop )
						{
							transform.LookAt( m_trnfTarget );
							TweenPosition twPos = transform.GetComponent< TweenPosition >();
							
							twPos.worldSpace = true;
							twPos.from = transform.position;
							// TransformPoint applies the root's uniform scale, so the local offset
							// is divided by Scale to move fMoveDist world units. Example: Scale 2
							// and fMoveDist 1 give a local 0.5 back, which is 1 unit in the world.
							twPos.to = transform.TransformPoint( Vector3.back * fMoveDist / m_mon.Scale );
							
							Debug.Log( fMoveDist + ":" + twPos.from + ":" + twPos.to );
							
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
	/// Ticks every 0.5 s while the monster lives, using m_nPosnDmg and m_nPosnCnt, which
	/// DamagedRange may refresh mid-run. When the ticks run out, it destroys the poison visual and
	/// ends. A killing tick calls DeadProcess and notifies the player.
	/// </summary>
	IEnumerator ProcessPoison()
	{
		while( true )
		{
			if( !m_bDead )
			{	
				if( m_nPosnCnt <= 0 )
				{
					Destroy( m_trnfPosn.gameObject );
					m_nPosnDmg = 0;
					
					break;
				}
				
				if( m_nPosnCnt-- > 0 )
				{
					m_mon.AddHealthPoint( -1 * m_nPosnDmg );
					
					DamageEffect( m_nPosnDmg );
					
					UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					
					if( m_mon.CurrentHealthPoint > 0 )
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
			
			yield return new WaitForSeconds( 0.5f );
		}
	}
	
	/// <summary>
	/// Same tick loop as ProcessPoison for bleeding, except that a missing HP bar is tolerated.
	/// </summary>
	IEnumerator ProcessBlood()
	{
		while( true )
		{
			if( !m_bDead )
			{
				if( m_nBldCnt <= 0 )
				{
					Destroy( m_trnfBld.gameObject );
					m_nBldDmg = 0;
					
					break;
				}
				
				if( m_nBldCnt-- > 0 )
				{
					m_mon.AddHealthPoint( -1 * m_nBldDmg );
					
					DamageEffect( m_nBldDmg );
					
					UISlider uiSliderHp = null;				
					if( m_trnfHpBar != null )
						uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					
					if( m_mon.CurrentHealthPoint > 0 )
					{
						if( uiSliderHp != null )
							uiSliderHp.value = m_mon.CurrentHealthRatio;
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
			
			yield return new WaitForSeconds( 0.5f );
		}
	}
	
	/// <summary>
	/// Same tick loop as ProcessBlood for burning.
	/// </summary>
	IEnumerator ProcessFire()
	{
		while( true )
		{
			if( !m_bDead )
			{
				if( m_nFireCnt <= 0 )
				{
					Destroy( m_trnfFire.gameObject );
					m_nFireDmg = 0;
					
					break;
				}
			
				if( m_nFireCnt-- > 0 )
				{
					m_mon.AddHealthPoint( -1 * m_nFireDmg );
					
					DamageEffect( m_nFireDmg );
					
					UISlider uiSliderHp = null;
					if( m_trnfHpBar != null )
						uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					
					if( m_mon.CurrentHealthPoint > 0 )
					{
						if( uiSliderHp != null )
							uiSliderHp.value = m_mon.CurrentHealthRatio;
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
			
			yield return new WaitForSeconds( 0.5f );
		}
	}
	
	/// <summary>
	/// Counts how many of the four stop effects still have a visual. Movement resumes only when
	/// this count is zero.
	/// </summary>
	int GetStunCount()
	{
		int nCnt = 0;
		
		if( m_trnfStun != null )
			nCnt ++;
		
		if( m_trnfIce != null )
			nCnt ++;
		
		if( m_trnfPanic != null )
			nCnt ++;
		
		if( m_trnfElcStk != null )
			nCnt ++;
		
		return nCnt;
	}
	
	/// <summary>
	/// Each stun hit increments m_nStunCnt and starts one of these. Example: stuns of 3 s and 5 s
	/// overlap, so the count goes 2, then 1 at 3 s with the monster still stopped, then 0 at 5 s,
	/// when the visual goes and, if no other stop effect remains, m_bStop clears.
	/// </summary>
	IEnumerator ProcessStun( int nSec )
	{
		yield return new WaitForSeconds( nSec );
		
		m_nStunCnt --;
		
		if( m_nStunCnt <= 0 )
		{
			if( m_trnfStun != null )
			{
				Destroy( m_trnfStun.gameObject );
				
				m_trnfStun = null;
			}
			
			if( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvSt = false;
				m_fSkillTm = 0;
			}
		}
		
		Debug.Log( "ProcessStun : " + m_bStop + ":" + m_bMvSt + ":" + m_fSkillTm );
	}
	
	/// <summary>
	/// Freeze version of ProcessStun, using m_nIceCnt and m_trnfIce.
	/// </summary>
	IEnumerator ProcessIce( int nSec )
	{
		yield return new WaitForSeconds( nSec );
		
		m_nIceCnt --;
		
		if( m_nIceCnt <= 0 )
		{
			if( m_trnfIce != null )
			{
				Destroy( m_trnfIce.gameObject );
				
				m_trnfIce = null;
			}
			
			if( GetStunCount() == 0 )
			{		
				m_bStop = false;
				m_bMvSt = false;
				m_fSkillTm = 0;
			}
		}
	}
	
	/// <summary>
	/// Fear version of ProcessStun, using m_nPanicCnt and m_trnfPanic.
	/// </summary>
	IEnumerator ProcessPanic( int nSec )
	{
		yield return new WaitForSeconds( nSec );
		
		m_nPanicCnt --;
		
		if( m_nPanicCnt <= 0 )
		{
			if( m_trnfPanic != null )
			{
				Destroy( m_trnfPanic.gameObject );
				
				m_trnfPanic = null;
			}
			
			if( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvSt = false;
				m_fSkillTm = 0;
			}
		}
	}
	
	/// <summary>
	/// Shock version of ProcessStun, using m_nEShkCnt and m_trnfElcStk.
	/// </summary>
	IEnumerator ProcessEShock( int nSec )
	{
		yield return new WaitForSeconds( nSec );
		
		m_nEShkCnt --;
		
		if( m_nEShkCnt <= 0 )
		{
			if( m_trnfElcStk != null )
			{
				Destroy( m_trnfElcStk.gameObject );
				
				m_trnfElcStk = null;
			}
			
			if( GetStunCount() == 0 )
			{
				m_bStop = false;
				m_bMvSt = false;
				m_fSkillTm = 0;
			}
		}
	}
	
	/// <summary>
	/// Damage per tick and ticks left for poison. DamagedRange writes them, ProcessPoison consumes
	/// them and DeadProcess zeroes them; the bleed and burn pairs below work the same way.
	/// </summary>
	int m_nPosnDmg;
	int m_nPosnCnt;
	Transform m_trnfPosn;
	
	int m_nBldDmg;
	int m_nBldCnt;
	
	int m_nFireDmg;
	int m_nFireCnt;
	
	Transform m_trnfBld;
	Transform m_trnfFire;
	Transform m_trnfStun;
	Transform m_trnfIce;
	Transform m_trnfPanic;
	Transform m_trnfElcStk;
	
	/// <summary>
	/// Active applications of each stop effect, incremented in DamagedRange and decremented by the
	/// matching Process coroutine.
	/// </summary>
	int m_nStunCnt;
	int m_nIceCnt;
	int m_nPanicCnt;
	int m_nEShkCnt;
	
	/// <summary>
	/// Durations in seconds, read by the StartDebuff coroutines when they begin waiting.
	/// </summary>
	int m_nDebufAtkTm;
	int m_nDebufDefTm;
	int m_nDebufAtkSpdTm;
	
	Transform m_trnfDebufAtk;
	Transform m_trnfDebufDef;	
	Transform m_trnfDebufAtkSpd;

	/// <summary>
	/// Clears the attack debuff after its duration. DamagedRange stops and restarts this coroutine,
	/// so the newest application always gets its full time.
	/// </summary>
	IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds( m_nDebufAtkTm );
		
		m_mon.DebuffAttack = 0;
	}
	
	IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds( m_nDebufDefTm );
		
		m_mon.DebuffDefense = 0;
	}
	
	IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds( m_nDebufAtkSpdTm );
		
		m_mon.DebuffAttackSpeed = 0;
	}
	
	/// <summary>
	/// Handles a skill hit from the player's or the summon's hero, with no targeting check. The
	/// order is: first-hit alert, hit effects at pos_damage, direct damage, then a status by
	/// skillType ("T" damage over time, "D" debuffs, "S" stops), the red flash, and finally the
	/// health bar update or death.
	/// </summary>
	void DamagedRange( SkillDamage skDmg )
	{
		if( !m_bDead )
		{
			CHeroVO oHro = null;
			
			if( skDmg.isPlayer )
			{
				oHro = m_player.Hero;
				
				if( m_trnfTarget == null )
					m_trnfTarget = m_player.transform;
			}
			else
			{
				GameObject gmObjSummon = GameObject.FindWithTag("Summon");				
				CSummon oSmn = gmObjSummon.GetComponent<CSummon>();
				oHro = oSmn.Hero;
			}
			
			if( m_mon.HealthPoint == m_mon.CurrentHealthPoint )
			{
				if( !skDmg.isPlayer )
				{
					m_trnfTarget = GameObject.FindWithTag("Summon").transform;
					
					UnderAttack( false );
				}
				else
				{
					UnderAttack( true );
				}
			}
			
			Transform trnfFlr = m_trnfChar.Find( "pos_damage" );
			float fRmDly = 2.0f;
			
			if( skDmg.isTarget && skDmg.skillVO.skillAttackedEffectPrefab != null )
			{
				Transform trnfEff = Instantiate( skDmg.skillVO.skillAttackedEffectPrefab, trnfFlr.position, trnfFlr.rotation ) as Transform;
				
				Destroy( trnfEff.gameObject, 3.0f );
			}
			
			if( skDmg.skillVO.skillGeneralAttackedEffectPrefab != null )
			{
				Transform trnfEff = Instantiate( skDmg.skillVO.skillGeneralAttackedEffectPrefab, trnfFlr.position, trnfFlr.rotation ) as Transform;
				
				Destroy( trnfEff.gameObject, fRmDly );
			}
			
			if( skDmg.skillVO.skillAttackPoint > 0 )
			{
			    audio.PlayOneShot(skDmg.skillVO.skillAttackedSoundEffect);
			
				// Scales the hero's total attack by the skill's multiplier and the same defence
				// term as Damaged, with a floor of 1 so a damaging skill always removes health.
				int nDmg = (int)( Mathf.Ceil( oHro.AttackTotalPoint * skDmg.skillVO.skillAttackPoint * ( 8 * m_mon.MaxEnchant * m_mon.Level / ( 8 * m_mon.MaxEnchant * m_mon.Level + m_mon.DefencePoint ) ) ) );
				
				if( nDmg == 0 )
					nDmg = 1;
				
				m_mon.AddHealthPoint( -nDmg );
				
				DamageEffect( nDmg );
			}
			
			if( skDmg.skillVO.skillType == "T" )
			{				 
				if( skDmg.skillVO.stat == "P" )
				{
					int nOldPsCnt = m_nPosnCnt;
					
					// Ticks come every 0.5 s. Example: effectTime 3 gives 6 ticks;
					// OriginAttackPoint 100 with incRatio 0.6 gives 60 / 6 = 10 damage per tick,
					// truncated.
					m_nPosnCnt = (int)( skDmg.skillVO.effectTime / 0.5f );
					m_nPosnDmg = (int)( oHro.OriginAttackPoint * skDmg.skillVO.incRatio / m_nPosnCnt );
					
					// A loop already running (count above zero) just picks up the new values, so
					// poison refreshes instead of stacking.
					if( nOldPsCnt == 0 )
						StartCoroutine( "ProcessPoison" );
					
					
					// The visual is created once and parented to the model, so it follows and
					// scales with it; ProcessPoison destroys it when the ticks run out.
					if( m_trnfPosn == null )
					{
						m_trnfPosn = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfPosn.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfPosn.parent = m_trnfChar;
					}
					
					TextEffect( "[FF3C00]Poison![-]" );
					
					Debug.Log( "(m_player.Hero.Stat == P)" );
				}
				else if( skDmg.skillVO.stat == "B" )
				{
					int nOldBdCnt = m_nBldCnt;					
					m_nBldCnt = (int)( skDmg.skillVO.effectTime / 0.5f );
					m_nBldDmg = (int)( oHro.OriginAttackPoint * skDmg.skillVO.incRatio / m_nBldCnt );					
					
					if( nOldBdCnt == 0 )
						StartCoroutine( "ProcessBlood" );
					
					if( m_trnfBld == null )
					{
						m_trnfBld = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfBld.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfBld.parent = m_trnfChar;
					}
					
					TextEffect( "[FF3C00]Bleed![-]" );
					
					Debug.Log( "(m_player.Hero.Stat == B)" );
				}
				else if( skDmg.skillVO.stat == "F" )
				{
					int nOldFrCnt = m_nFireCnt;					
					m_nFireCnt = (int)( skDmg.skillVO.effectTime / 0.5f );
					m_nFireDmg = (int)( oHro.OriginAttackPoint * skDmg.skillVO.incRatio / m_nFireCnt );
					
					if( nOldFrCnt == 0 )
						StartCoroutine( "ProcessFire" );
					
					if( m_trnfFire == null )
					{
						m_trnfFire = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfFire.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfFire.parent = m_trnfChar;
					}
					
					Debug.Log( "(m_player.Hero.Stat == F)" );
					
					TextEffect( "[FF3C00]Burn![-]" );
				}
			}
			else if( skDmg.skillVO.skillType == "D" )
			{
				// Each debuff writes the ratio into m_mon, shows a visual that is destroyed after
				// effectTime, and restarts its clearing timer.
				if( skDmg.skillVO.stat == "A" )
				{
					StopCoroutine( "StartDebuffAttack" );
					
					m_mon.DebuffAttack = skDmg.skillVO.incRatio;
					
					m_trnfDebufAtk = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufAtk.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
					m_trnfDebufAtk.parent = m_trnfChar;
					
					Destroy( m_trnfDebufAtk.gameObject, skDmg.skillVO.effectTime );
					
					TextEffect( "[FF3C00]Pow Down![-]" );
					
					m_nDebufAtkTm = skDmg.skillVO.effectTime;
					StartCoroutine( "StartDebuffAttack" );
				}
				else if( skDmg.skillVO.stat == "D" )
				{
					StopCoroutine( "StartDebuffDefense" );
					
					m_mon.DebuffDefense = skDmg.skillVO.incRatio;
					
					m_trnfDebufDef = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufDef.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
					m_trnfDebufDef.parent = m_trnfChar;
					
					Destroy( m_trnfDebufDef.gameObject, skDmg.skillVO.effectTime );
					
					TextEffect( "[FF3C00]Def Down![-]" );
					
					m_nDebufDefTm = skDmg.skillVO.effectTime;
					StartCoroutine( "StartDebuffDefense" );
				}
				else if( skDmg.skillVO.stat == "S" )
				{
					StopCoroutine( "StartDebuffAttackSpeed" );
					
					m_mon.DebuffAttackSpeed = skDmg.skillVO.incRatio;
					
					m_trnfDebufAtkSpd = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufAtkSpd.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					
					Destroy( m_trnfDebufAtkSpd.gameObject, skDmg.skillVO.effectTime );
					
					TextEffect( "[FF3C00]Atk Spd Down![-]" );
					
					m_nDebufAtkSpdTm = skDmg.skillVO.effectTime;
					StartCoroutine( "StartDebuffAttackSpeed" );
				}
			}
			else if( skDmg.skillVO.skillType == "S" )
			{
				// Every "S" skill stops the monster, whichever stat it carries. The move and
				// attack flags are cleared after the stat branch.
				m_bStop = true;
				
				if( skDmg.skillVO.stat == "S" )
				{
					Transform trnfTop = m_trnfChar.Find( "pos_top" );
					
					if( m_trnfStun == null )
					{
						m_trnfStun = Instantiate( skDmg.skillVO.DebuffEffect, new Vector3( trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z ), transform.rotation ) as Transform;
						m_trnfStun.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfStun.parent = trnfTop;
					}
					
					// Starts the timer with effectTime as whole seconds; the count increment keeps
					// overlapping stuns from ending early.
					StartCoroutine( "ProcessStun", skDmg.skillVO.effectTime );
					
					m_nStunCnt ++;
					
					TextEffect( "[FF3C00]Stunned![-]" );
				}
				else if( skDmg.skillVO.stat == "I" )
				{
					if( m_trnfIce == null )
					{
						m_trnfIce = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfIce.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfIce.parent = m_trnfChar;
					}
					
					StartCoroutine( "ProcessIce", skDmg.skillVO.effectTime );
					
					m_nIceCnt ++;
					
					TextEffect( "[FF3C00]Frozen![-]" );
				}
				else if( skDmg.skillVO.stat == "P" )
				{
					if( m_trnfPanic == null )
					{
						m_trnfPanic = Instantiate( skDmg.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfPanic.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfPanic.parent = m_trnfChar;
					}
					
					StartCoroutine( "ProcessPanic", skDmg.skillVO.effectTime );
					
					m_nPanicCnt ++;
					
					TextEffect( "[FF3C00]Fear![-]" );

				}
				else if( skDmg.skillVO.stat == "L" )
				{
					if( m_trnfElcStk == null )
					{
						m_trnfElcStk = Instantiate( skDmg.skillVO.DebuffEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
						m_trnfElcStk.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
						m_trnfElcStk.parent = m_trnfChar.Find( "pos_middle" );
					}
					
					StartCoroutine( "ProcessEShock", skDmg.skillVO.effectTime );
					
					m_nEShkCnt ++;
					TextEffect( "[FF3C00]Shock![-]" );
				}
				
				
				m_bMove = false;
				m_bAttack = false;
				
				if( m_trnfAtkEff != null )
					Destroy( m_trnfAtkEff.gameObject );

				m_bDead = false;
				m_bDamage = false;
			}
			
			// The hit wakes an idle monster, but it starts moving only if the skill did not just
			// stop it.
			if( !m_bLook )
			{
				m_bLook = true;
				
				if( !m_bStop )
					m_bMove = true;
			}
			
			// Same red flash as the other hit handlers, with the same guard that protects the
			// saved shader.
			string sShNm = "Self-Illumin/Diffuse";
			
			SkinnedMeshRenderer skdRndr = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if( skdRndr.material.shader.name != sShNm )
				m_shaderOld = skdRndr.material.shader;
			
			skdRndr.material.shader = Shader.Find( sShNm );
			
			if( skdRndr.material.HasProperty( "_Color" ) ) 
				skdRndr.material.SetColor( "_Color", new Color( 1.0f, 0.0f, 0.0f, 1.0f ) );
			
			
			StartCoroutine( "RestoreShader" );
			
			UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			
			if( m_mon.CurrentHealthPoint > 0 )
			{
				uiSldHp.value = m_mon.CurrentHealthRatio;
			}
			else
			{
				DeadProcess();
			}
		}
	}
	
	/// <summary>
	/// Only one status text exists at a time: the previous one is destroyed first. The label is
	/// configured on the prefab before cloning, the clone lives 3 s, and LateUpdate keeps it one
	/// unit above pos_top.
	/// </summary>
	void TextEffect( string sTxt )
	{
		if( m_trnfTxt != null )
			Destroy( m_trnfTxt.gameObject );
		
		UILabel uiLbl = m_trnfTxtPrf.Find( "Label" ).GetComponent<UILabel>();
		uiLbl.text = sTxt;
		
		uiLbl.effectStyle = UILabel.Effect.Outline;
		uiLbl.effectColor = new Color(255, 255, 255);
		uiLbl.effectDistance = new Vector2( 2, 2 );
		
		m_trnfTxt = Instantiate( m_trnfTxtPrf , m_trnfChar.Find( "pos_top" ).position, Quaternion.identity ) as Transform;
		
		m_trnfTxt.localEulerAngles = new Vector3( 49.96f, 0, 0 );
		m_trnfTxt.position = new Vector3( m_trnfChar.position.x, m_trnfChar.Find( "pos_top" ).position.y + 1, m_trnfChar.position.z);
		
		Destroy( m_trnfTxt.gameObject, 3.0f );
	}
	
	/// <summary>
	/// Guarded by m_bDead, which is set last, so the teardown runs once. The order is: zero the
	/// damage-over-time counters, stop every named coroutine, destroy status visuals, count the
	/// kill (or shake the camera for type "X"), play the death voice, then untag, empty and remove
	/// the HP bar, disable the collider and remove the minimap marker. The object itself is
	/// destroyed later by AnimationEndHandler.
	/// </summary>
	void DeadProcess()
	{
		if( !m_bDead )
		{
			//@ 디버프 초기화
			m_nPosnCnt = 0;
			m_nPosnDmg = 0;
			
			m_nBldCnt = 0;
			m_nBldDmg = 0;
			
			m_nFireCnt = 0;
			m_nFireDmg = 0;
			
			StopCoroutine( "ProcessBlood" );
			StopCoroutine( "ProcessPoison" );
			StopCoroutine( "ProcessFire" );
			
			StopCoroutine( "ProcessStun" );
			StopCoroutine( "ProcessIce" );
			StopCoroutine( "ProcessPanic" );
			StopCoroutine( "ProcessEShock" );
			
			StopCoroutine( "StartDebuffAttack" );
			StopCoroutine( "StartDebuffDefense" );
			StopCoroutine( "StartDebuffAttackSpeed" );
			
			if( m_trnfPosn != null )
				Destroy( m_trnfPosn.gameObject );
			
			if( m_trnfBld != null )
				Destroy( m_trnfBld.gameObject );
			
			if( m_trnfStun != null )
				Destroy( m_trnfStun.gameObject );
			
			if( m_trnfIce != null )
				Destroy( m_trnfIce.gameObject );
			
			if( m_trnfFire != null )
				Destroy( m_trnfFire.gameObject );
			
			if( m_trnfPanic != null )
				Destroy( m_trnfPanic.gameObject );
			
			if( m_trnfElcStk != null )
				Destroy( m_trnfElcStk.gameObject );
			
			if( m_trnfDebufAtk != null )
				Destroy( m_trnfDebufAtk.gameObject );
			
			if( m_trnfDebufDef != null )
				Destroy( m_trnfDebufDef.gameObject );
			
			if( m_trnfDebufAtkSpd != null )
				Destroy( m_trnfDebufAtkSpd.gameObject );
			
			//@ 디버프 초기화
			
			//@ 보스 throw, 일반 mob 카운트
			if( m_mon.Type != "X" )				
				CGameProxy.Instance.MonsterDeadCount ++;
			else
				Camera.main.SendMessage("OnShakeCamera");
			
			if( m_mon.Type != "X" )
				PlaySoundHandler(4);
			
			if( m_trnfNoti != null )
				Destroy( m_trnfNoti.gameObject );
			
			if( m_trnfAtkEff != null )
				Destroy( m_trnfAtkEff.gameObject );
			//@ 보스 throw, 일반 mob 카운트
			
			gameObject.tag = "Untagged";
			
			UISlider uiSldHp = null;
			
			if( m_trnfHpBar != null )
				uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			
			if( uiSldHp != null )
				uiSldHp.value = 0;

			m_trnfChar.gameObject.GetComponent< BoxCollider >().enabled = false;
			
			//@ 미니맵 몬스터 제거
			Transform trnfMap = transform.Find( "minimap_monster" );
			if( trnfMap != null )
				Destroy( trnfMap.gameObject );

			if( m_trnfHpBar != null )
				Destroy( m_trnfHpBar.gameObject );
			
			m_bDead = true;
		}
	}
	
	IEnumerator ResetTimeScale()
	{
		yield return new WaitForSeconds(1.0f);
		
		Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// Sends HelpMe to every object tagged "Monster" within 15 units, including this one; bPlayer
	/// tells each of them whether to target the player or the summon.
	/// </summary>
	void UnderAttack( bool bPlayer )
	{
		GameObject[] gmObjArr = GameObject.FindGameObjectsWithTag( "Monster" );
		
		float fRng = 15.0f;
		
		foreach( GameObject gObj in gmObjArr )
		{
			float fDst = Vector3.Distance( transform.position, gObj.transform.position );
			
			if( fDst <= fRng )
			{
				gObj.SendMessage( "HelpMe" , bPlayer );
			}
		}
	}
	
	/// <summary>
	/// Clears the target so Update stops chasing and attacking. The flags go to the animator at
	/// once instead of waiting for the next Update.
	/// </summary>
	public void StopAttack()
	{
		m_trnfTarget = null;
		m_bAttack = false;
		
		if( m_trnfAtkEff != null )
			Destroy( m_trnfAtkEff.gameObject );
		
		m_bMove = false;
		
		m_animator.SetBool("IsMove", m_bMove);
		m_animator.SetBool("IsAttack", m_bAttack);
	}
	
	/// <summary>
	/// Only living, idle monsters that are not type "X" respond; engaged ones keep their target.
	/// The notice icon appears one unit above pos_top for 3 s.
	/// </summary>
	public void HelpMe( bool bPlayer )
	{
		if( !m_bDead && !m_bLook && m_mon.Type != "X" )
		{
			m_bMove = true;
			m_bLook = true;
			
			if( bPlayer )
			{
				m_trnfTarget = GameObject.Find("Player").transform;
				m_player = m_trnfTarget.GetComponent<CTutoPlayer>();
			}
			else
			{
				m_trnfTarget = GameObject.FindWithTag("Summon").transform;
			}
			
			if( m_trnfChar != null )
			{
				m_trnfNoti = Instantiate( m_trnfNotiPrf, new Vector3( m_trnfChar.position.x, m_trnfChar.Find( "pos_top" ).position.y + 1.0f, m_trnfChar.position.z ), Quaternion.identity ) as Transform;		
				m_trnfNoti.localEulerAngles = new Vector3( 49.96f, 0, 0 );
				
				Destroy( m_trnfNoti.gameObject, 3.0f );
			}
		}
	}
	
	/// <summary>
	/// Codes: 0 is run, 1 is attack, 3 is the skill sound (only while a skill is selected) and 4 is
	/// the death voice used by DeadProcess; the other codes play nothing. Volume drops to 0.7 for
	/// codes 1 and 3 and is set back to 1.0 after every call.
	/// </summary>
	public override void PlaySoundHandler( int nSnd )
	{
		switch( nSnd )
		{
		case 0:
			audio.PlayOneShot(m_mon.RunSoundEffect);
			break;
		case 1:
			audio.volume = 0.7f;
			audio.PlayOneShot(m_mon.AttackSoundEffect);
			break;
		case 3:
			audio.volume = 0.7f;
			
			if( m_mon.SelectedSkillIndex > -1 )
				audio.PlayOneShot(m_mon.SkillSoundEffect);
			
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
	/// Allows one unit of slack beyond Update's attack reach (a 4-unit reach accepts hits up to 5),
	/// then sends "Damaged" with this GameObject to the target. A dead player ends the attack.
	/// </summary>
	public override void AttackHandler()
	{
		m_player = GameObject.Find("Player").GetComponent<CTutoPlayer>();
		
		if( m_trnfTarget != null )
		{
			float fAtkRng = m_mon.AttackRange;
			if( m_mon.AttackRange < m_player.Hero.AttackRange )
				fAtkRng = ( m_player.Hero.AttackRange + ReviseRange ) / 3.0f;
			
			if( Vector3.Distance(m_trnfTarget.position, transform.position) <= fAtkRng + ReviseRange + 1.0f )
			{
				if( m_mon.CurrentHealthPoint > 0 )
				{
					m_trnfTarget.SendMessage("Damaged",gameObject );
				}
			}
		}
		
		if( m_player.Hp <= 0 )
		{
			StopAttack();
		}
	}
	
	
	/// <summary>
	/// Does nothing unless Update selected a skill. Otherwise it restarts that skill's cooldown,
	/// shakes the camera, then branches on SkillType: "B" applies a timed buff, "H" heals, and "A",
	/// "T", "S" and "D" spawn effects and deal delayed hits through StartSkillAttack.
	/// </summary>
	public override void SkillAttackHandler()
	{
		if( m_mon.SelectedSkillIndex == -1 )
		{
			Debug.Log( "SkillAttackHandler :: no skill Selected" );
			return;
		}
		
		m_player = GameObject.Find("Player").GetComponent<CTutoPlayer>();
		
		Debug.Log( "SkillAttackHandler :: skill " );
		
		m_mon.ResetSkillCoolTime( m_mon.SelectedSkillIndex );
		
		Camera.main.SendMessage("OnShakeCamera");
		
		if( m_mon.SkillType == "B" )
		{
			Transform trnfCotEff = null;
			
			Debug.Log( "SkillAttackHandler :: Buff Start" );
			
			if( m_mon.Stat == "D" )
			{
				m_mon.BuffDefence = m_mon.IncRatio;
				
				trnfCotEff = Instantiate( m_mon.SkillEffect2, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
				trnfCotEff.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
				trnfCotEff.parent = m_trnfChar.Find( "pos_middle" );
				
				Destroy( trnfCotEff.gameObject, m_mon.EffectTime );
				
				Debug.Log( "##################### : " + Time.time );
			}
			else if( m_mon.Stat == "A" )
			{
				m_mon.BuffAttack = m_mon.IncRatio;
				
				trnfCotEff = Instantiate( m_mon.SkillEffect2, transform.position, transform.rotation ) as Transform;
				trnfCotEff.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
				trnfCotEff.parent = m_trnfChar;
				
				Destroy( trnfCotEff.gameObject, m_mon.EffectTime );
			}
			else if( m_mon.Stat == "S" )
			{
				m_mon.BuffAttackSpeed = m_mon.IncRatio;
				
				trnfCotEff = Instantiate( m_mon.SkillEffect2, transform.position, transform.rotation ) as Transform;
				trnfCotEff.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
				trnfCotEff.parent = m_trnfChar;
				
				Destroy( trnfCotEff.gameObject, m_mon.EffectTime );
			}
			else if( m_mon.Stat == "C" )
			{
				m_mon.BuffCritical = m_mon.IncRatio;
				
				trnfCotEff = Instantiate( m_mon.SkillEffect2, transform.position, transform.rotation ) as Transform;
				trnfCotEff.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
				trnfCotEff.parent = m_trnfChar;
				
				Destroy( trnfCotEff.gameObject, m_mon.EffectTime );

			}
			
			// RemoveBuff is scheduled only when one of the four stat letters matched.
			if( trnfCotEff != null )
			{
				StartCoroutine( RemoveBuff( m_mon.Stat, m_mon.EffectTime ));
			}
		}
		else if( m_mon.SkillType == "H" )
		{
			if( m_mon.CurrentHealthPoint > 0 )
			{
				Transform trnfHeal = Instantiate( m_mon.SkillEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
				trnfHeal.parent = m_trnfChar.Find( "pos_middle" );
				
				// Heals a share of maximum health. Example: HealthPoint 1000 and skillAttack 0.2
				// restore 200.
				m_mon.AddHealthPoint( m_mon.HealthPoint * m_mon.CharacterVO.skillAttack );
				
				Destroy( trnfHeal.gameObject, m_mon.EffectTime );
				
				UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				uiSldHp.value = m_mon.CurrentHealthRatio;
			}
		}
		else if( m_mon.SkillType == "A" || m_mon.SkillType == "T" || m_mon.SkillType == "S"  || m_mon.SkillType == "D" )
		{
			// Uses the position stored when the skill was chosen, so a target that leaves the
			// danger zone before the hits land escapes them.
			Vector3 v3Trg = m_v3TrgtPos;
			
			if( m_mon.SkillEffect2 != null )
			{
				Transform trnfSkEff = Instantiate( m_mon.SkillEffect2, transform.position, transform.rotation ) as Transform;
				
				trnfSkEff.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
								
				Destroy( trnfSkEff.gameObject, 3.0f );
			}
			
			if( m_mon.SkillProjectileEffect != null )
			{
				Transform trnfPrjt = Instantiate( m_mon.SkillProjectileEffect, m_trnfChar.transform.Find( "pos_bullet" ).position, transform.rotation ) as Transform;
				
				trnfPrjt.rigidbody.AddForce( transform.forward * 50.0f );
				
				Destroy( trnfPrjt.gameObject, 1.0f );
			}
			
			StartCoroutine( "StartSkillAttack" , v3Trg);
		}
	}
	
	/// <summary>
	/// Reads the selected skill, waits SkillDelay, then lands SkillCount hits spaced SkillDuration
	/// apart. Example: count 3 and duration 0.5 hit at the delay, 0.5 s later and 1.0 s later. Each
	/// hit needs the target within skillRange + ReviseRange of v3 and the monster still alive.
	/// </summary>
	IEnumerator StartSkillAttack( Vector3 v3 )
	{
		CSkillVO oSkillVO = m_mon.SkillList[ m_mon.SelectedSkillIndex ];
		
		yield return new WaitForSeconds( oSkillVO.SkillDelay );
		
		for( int i = 0; i < oSkillVO.SkillCount; i ++ )
		{		
			if( Vector3.Distance( v3, m_trnfTarget.position ) <= oSkillVO.skillRange + ReviseRange )
			{
				if( m_mon.CurrentHealthPoint > 0 )
				{
					SkillAttackObject  skAtkObj = new SkillAttackObject( gameObject, oSkillVO );
					
					m_trnfTarget.SendMessage("SkillDamaged", skAtkObj );
					
					if( m_player.Hp <= 0 )
					{
						StopAttack();
					}
				}
			}
			
			// When the player is the target, a summon standing inside the zone is hit too.
			if( m_trnfTarget == m_player.transform )
			{
				GameObject gmObjSmn = GameObject.FindWithTag("Summon");
				
				if( gmObjSmn != null &&  Vector3.Distance( v3, gmObjSmn.transform.position ) <= m_mon.SkillRange + ReviseRange )
				{
					if( m_mon.CurrentHealthPoint > 0 )
					{
						SkillAttackObject  skAtkObj = new SkillAttackObject( gameObject, oSkillVO );
						
						gmObjSmn.transform.SendMessage("SkillDamaged", skAtkObj );
					}
				}
			}
			
			yield return new WaitForSeconds( oSkillVO.SkillDuration );
		}
	}
	
	/// <summary>
	/// After nTm seconds, zeroes the buff named by the stat letter; any other letter changes
	/// nothing.
	/// </summary>
	IEnumerator RemoveBuff( string sDv, int nTm)
	{
		yield return new WaitForSeconds( nTm );
		
		Debug.Log( "RemoveBuff :: " );
		
		if( sDv == "D" )
		{
			m_mon.BuffDefence = 0;
		}
		else if( sDv == "A" )
		{
			m_mon.BuffAttack = 0;
		}
		else if( sDv == "S" )
		{
			m_mon.BuffAttackSpeed = 0;
		}
		else if( sDv == "C" )
		{
			m_mon.BuffCritical = 0;
		}

	}
	
	/// <summary>
	/// "dmg" clears the damage flag; "skill" resets the selected index, the stored target position
	/// and m_bMvSt so the boss can choose again; "dead" spawns the death effect and removes the
	/// object after 0.2 s; "box_dead" removes the treasure effect and the object after 1.5 s.
	/// </summary>
	public override void AnimationEndHandler( string sAni )
	{
		if( sAni == "dmg" )
		{
			m_bDamage = false;
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else if( sAni == "skill" )
		{
			Debug.Log( "AnimationEndHandler :: skill " );
			
			m_mon.SelectedSkillIndex = -1;
			m_animator.SetInteger( "SkillIdx", m_mon.SelectedSkillIndex );
			
			m_v3TrgtPos = Vector3.zero;
			m_bMvSt = false;
		}
		else if( sAni == "dead" )
		{
			Transform trnfEff = Instantiate( m_trnfDthEffPrf, transform.position, transform.rotation ) as Transform;
			Destroy( trnfEff.gameObject, 1.5f );
			Destroy( gameObject, 0.2f );
		}
		else if( sAni == "box_dead" )
		{
			Destroy( m_trnfTrs.gameObject );
			Destroy( gameObject, 1.5f );
		}

	}
	
	/// <summary>
	/// Ignored once the monster is dead or untagged. Code 1 spawns the attack effect, kept in
	/// m_trnfAtkEff so the chase and stop paths can remove it early, then turns toward the target
	/// and fires any projectile with a force of 100. Code 2 spawns the selected skill's effect on
	/// the model for 3 s.
	/// </summary>
	public override void AnimationEffectHandler( int nEff )
	{
		Transform trnfChrTmp = null;
		
		if( m_bDead || transform.tag != "Monster" )
			return;
		
		if( nEff == 1 )
		{
			m_trnfAtkEff = Instantiate( m_mon.AttackEffect, transform.position, transform.rotation ) as Transform;
			m_trnfAtkEff.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
			Destroy( m_trnfAtkEff.gameObject, 1.2f );
			
			if( m_trnfTarget != null )
			{
				transform.LookAt( m_trnfTarget.transform.position );
				
				
				if( m_mon.Projectile != null )
				{
					Transform trnfPrjt = Instantiate( m_mon.Projectile, m_trnfChar.transform.Find( "pos_bullet" ).position, transform.rotation ) as Transform;
					
					CProjectile cProjectile = trnfPrjt.GetComponent<CProjectile>();
					
					// The projectile is not parented to the scaled root, so a boss stretches its
					// collider height by Scale by hand.
					if( m_mon.Type == "B" )
					{
						BoxCollider bdBox = trnfPrjt.GetComponent<BoxCollider>();
						
						bdBox.size = new Vector3( bdBox.size.x , bdBox.size.y * m_mon.Scale, bdBox.size.z );
					}
					
					cProjectile.Shooter = "M";
					cProjectile.FreeMonster = transform.GetComponent<CFreeMonster>();
					
					trnfPrjt.rigidbody.AddForce( transform.forward * 100.0f );
				}
			}
		}
		else if( nEff == 2 )
		{
			if( m_mon.SelectedSkillIndex > -1 && m_mon.SkillEffect != null )
			{
				trnfChrTmp = Instantiate( m_mon.SkillEffect, transform.position, transform.rotation ) as Transform;
				trnfChrTmp.localScale = new Vector3( m_mon.Scale, m_mon.Scale, m_mon.Scale );
				trnfChrTmp.parent = m_trnfChar;
				
				Destroy( trnfChrTmp.gameObject, 3.0f );
			}
		}
	}
	
	/// <summary>
	/// Points the monster back at the "Player" object and clears the stop state, the skill facing
	/// and the skill timer; m_bLook is left as it was.
	/// </summary>
	void RevivePlayer()
	{
		m_trnfTarget = GameObject.Find( "Player" ).transform;		
		m_bStop = false;
		m_bMvSt = false;
		m_fSkillTm = 0;
	}
	
	#region data member
	
	/// <summary>
	/// Set by "S" skill hits and by IsStop; cleared by RevivePlayer or when the last stop effect
	/// ends.
	/// </summary>
	bool					m_bStop;
	
	int						nAtkState;
	int						nMvState;
	
	AudioClip				m_auItem;
	AudioClip				m_auTrBxEmpty;
	AudioClip				m_auTrBxJwl;
	
	Vector3					m_v3Init;								//@ Init Position
	/// <summary>
	/// Zero means no skill target is pending; Update sets it when a skill is chosen, and the
	/// "skill" animation end clears it.
	/// </summary>
	Vector3					m_v3TrgtPos = Vector3.zero;
	
	Transform				m_trnfFvr;
	Transform				m_trnfStn;
	
	Transform				m_trnfRoot;
	
	/// <summary>
	/// True while GoInitPos brings the monster home, which skips the movement part of Update;
	/// GoInitPosFinish or any hit clears it.
	/// </summary>
	bool					m_bBack;
	
	Transform				m_trnfDropSPrf;		//@ rpmfx_item_special
	
	CStageController		m_stgCtrl;
	
	#endregion
	#endregion
}
