/*
 * Holds the free-play player's scene references, sound clips, state flags and status counters,
 * plus the properties other scripts use to read or change that state. Awake fills three hero slots
 * from the CGameProxy singleton. The AutoPlay flag itself is stored on that proxy rather than on
 * this object. Setting IsStop starts a follow-up coroutine that depends on AutoPlay. Setting
 * TargetMonster swaps the on-screen selection marker and passes the new target on to the active
 * summon.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public partial class CFreePlayer : CCharacter
{
	private const int N_SMN_TIME = 20;            // 소환시간 20초.
    private const float STOP_GAP = 0.0f;        // 적을 잡아도 멈추지 않는다.
	
	[SerializeField]
    Transform m_trnfRunEffPrf;
	[SerializeField]
	Transform m_trnfTargetPointerPrf;
	[SerializeField]
    Transform m_trnfMonSelPrf;
	[SerializeField]
    Transform m_trnfHpBarPrf;
	[SerializeField]
	UIButton m_uiImgBtnSkill;
    Camera camUI;
    
	
	List<Transform> m_charImgList = new List<Transform>();
	List<Transform> m_charSkillList = new List<Transform>();
	
	Transform m_trnfCurHero;
    Transform m_trnfRunEff;
	Transform m_trnfTargetPointer;
	Transform m_trnfMonSel;
    Transform m_trnfCharEff;

    // sounds.
    Transform m_trnfChgEffPrf;
    [SerializeField]
    AudioClip m_auCharChg;
    [SerializeField]
    AudioClip m_auReviv;
    [SerializeField]
    AudioClip m_auCrt;
    [SerializeField]
    AudioClip m_auLvlUp;
    [SerializeField]
    AudioClip m_auHrry;
    [SerializeField]
    AudioClip m_auHpDn;
    [SerializeField]
    AudioClip m_auGetGold;
    [SerializeField]
    AudioClip m_auPrtOpen;
    [SerializeField]
    AudioClip m_auWarn;
    [SerializeField]
    AudioClip m_auActive;
    [SerializeField]
    AudioClip m_auSmmn;         // 소환수 소환.
    [SerializeField]
    AudioClip m_auDrpJwl;       // 보석 획득.
    [SerializeField]
    AudioClip m_auDrpKey;
    [SerializeField]
    AudioClip m_auMon;          // 몬스터 죽을때 소리.

    List<AudioClip> m_lstAc;

	[SerializeField]
	Transform m_trnfDmgPrf;
	[SerializeField]
	Transform m_trnfHealPrf;
	[SerializeField]
	Transform m_trnfTxtPrf;
	[SerializeField]
	Transform m_trnfChar;
    Transform m_trnfUIRoot;


	Transform m_trnfCrtPrf;
	Transform m_trnfOnePrf;
	Transform m_trnfCrtTxtPrf;
	Transform m_trnfDebffEff;

	/// <summary>
	/// Three slots, one per use index 0 to 2. Awake fills them in that order.
	/// </summary>
	CHeroVO[] m_arrHero = new CHeroVO[3];
	
	public bool IsFinish2
	{
		get
		{
			return m_bFinish;
		}
	}
	
    public bool IsDead
    {
        get
        {
            return m_bDead;
        }
    }

	/// <summary>
	/// Write-only. Any assignment, true or false alike, starts a new coroutine by name: GoNext when
	/// AutoPlay is on, otherwise IsFinish. Assigning twice starts two coroutines.
	/// </summary>
	public bool IsStop
	{
		set
		{
			m_bStop = value;
			if(AutoPlay)
			{
				StartCoroutine("GoNext");
			}
			else
			{
				StartCoroutine("IsFinish");
			}
		}
	}

	public bool IsFever
	{
		get
		{
			return m_bFever;
		}
	}

	private bool m_bReady 		= true;
	private bool bFirst			= true;
	
	private bool m_bMove		= false;
	private bool m_bAttack		= false;
	private bool m_bDead		= false;
	private bool m_bDamage		= false;
	private bool m_bFinish		= false;		// WAVE 완료, 다음 WAVE로 넘어가기 위해 필요한 변수.
	private bool m_bStop		= true;
	
	private float m_fInRatio	= 1.0f;    
	private float m_fOutRaio 	= 0.3f;
	private float m_fMaxFOV  	= 57.0f;
    private float m_fMinFOV  	= 40.0f;

	private int m_nAtkState;			// 공격시 상태.
	private int m_nMvState;				// 이동시 상태.

	private bool m_bNoDmg;				// 피해를 받지 않을 것인지 판단.
	
	bool m_bStart					= true;
	CHeroVO m_hero;
	public CHeroVO Hero
	{
		get
		{
			return m_hero;
		}
	}

    /// <summary>
    /// Reads and writes CGameProxy.Instance.Auto, so the value is shared through the proxy. The
    /// setter also shows or hides the Panel/Auto/Auto_FX child of m_trnfUIRoot, so m_trnfUIRoot
    /// must already be assigned and contain that path.
    /// </summary>
    public bool AutoPlay
    {
        get
        {
             return CGameProxy.Instance.Auto;
        }
        set
        {
            CGameProxy.Instance.Auto = value;
            m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(CGameProxy.Instance.Auto);
        }
    }

    /// <summary>
    /// Declared with new, so it hides CCharacter's Awake instead of overriding it. The base version
    /// is not called from here.
    /// </summary>
    new void Awake()
    {
		m_arrHero[0] = CGameProxy.Instance.GetHeroByUseIndex(0);
        m_arrHero[1] = CGameProxy.Instance.GetHeroByUseIndex(1);
		m_arrHero[2] = CGameProxy.Instance.GetHeroByUseIndex(2);
	}
	
	/// <summary>
	/// CharFreeScene에서 참조, 호출.
	/// </summary>
    public float Hp
    {
        // Reads straight from m_hero, which must be assigned before this is read.
        get
        {
			return m_hero.CurrentHealthPoint;
        }
    }

    public float Ap
    {
        get
        {
			return m_hero.AttackPoint;
        }
    }
	
    public bool IsMove
    {
        get
        {
            return m_bMove;
        }
        set
        {
            m_bMove = value;
        }
    }

    public bool IsAttack
    {
        get
        {
            return m_bAttack;
        }
        // Setting false destroys the current attack effect if one exists. The field is not
        // cleared, but Unity's null comparison treats a destroyed object as null once it is gone.
        set
        {
            m_bAttack = value;
            if(!m_bAttack)
            {
                if(m_trnfAtkEff != null)
                    Destroy(m_trnfAtkEff.gameObject);
            }
        }
    }

    Animator m_animator;

	Transform m_trnfHpBar;
	/// <summary>
	/// Searches m_trnfChar for the pos_top child on every read. It returns null when that child is
	/// missing.
	/// </summary>
	public Transform TopPosition
	{
		get
		{
			return m_trnfChar.Find("pos_top");
		}
	}
	GameObject m_trgtMon;
	/// <summary>
	/// Prefers the normal target and falls back to m_trgtSkMon when there is none, so the result
	/// can still be null.
	/// </summary>
	public GameObject TargetMonster2
	{
		get
		{
			if(m_trgtMon == null) return m_trgtSkMon;
			return m_trgtMon;
		}
	}
	public GameObject TargetMonster
	{
		get
		{
			return m_trgtMon;
		}
		// The value must be non-null, because its position is read to place the marker. Each
		// assignment destroys any previous marker and creates a new one one unit above the target.
		// If a summon is active, it is given the same target.
		set
		{
			m_trgtMon = value;
			if(m_trnfMonSel != null)
			{
				Destroy(m_trnfMonSel.gameObject);
			}
			m_trnfMonSel = Instantiate(m_trnfMonSelPrf, 
						new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1, m_trgtMon.transform.position.z),
						Quaternion.identity) as Transform;
			Debug.Log("CHANGE CHANGE CHANGE CHANGE");
			if (m_smmn != null)
			{
				m_smmn.TargetMonster = m_trgtMon;
			}


		}
	}
	/// <summary>
	/// A second target slot. TargetMonster2 falls back to it when m_trgtMon is empty.
	/// </summary>
	GameObject m_trgtSkMon;
	GameObject m_trgtSkMon2;

	Vector3 m_v3TargetPoint;

	
	Transform m_trnfEff;
	
	NavMeshAgent m_navMeshAgent;

    Transform m_trnfSkillButton;

	[SerializeField]    // 오른쪽 버튼.
	Transform m_trnfAtkBtn;

    int m_nGold;
    int m_nJewel;
    int m_nGdKey;
    int m_nSvKey;
    int m_nBrKey;

	CFreeStageController m_stgCtrl;

    /// <summary>
    /// Starts at zero.
    /// </summary>
    int m_nTFingerCnt = 0;

    // 줌인, 줌아웃 전환.
    bool m_bZoomIn;
    bool m_bZoomOut;
    bool m_bTouchZoom;
    UILabel m_lblTimer;
    UILabel m_lblGold;
    Transform m_trnfDanger;
    Transform m_trnfChg;
    Transform m_trnfFever;

	AssetBundle m_bundleEffs;
	AssetBundle m_bundleSnds;

	/// <summary>
	/// Kept apart from the instance in m_trnfFvrEff, which is the object placed in the scene.
	/// </summary>
	Transform m_trnfFvrEffPrf;
	Transform m_trnfFvrEff;
	Transform m_trnfMinus;
	UIButton m_uiOnButton;
	Transform m_trnfActPrf;
	bool m_bFever;
	UIToggle m_uiToggle;

	UISprite m_uiSprtCrt;
	UILabel m_uiLblDropGold;
	UILabel m_uiLblDropJewel;
	UILabel m_uiLblDropGdKey;
	UILabel m_uiLblDropSvKey;
	UILabel m_uiLblDropBrKey;

	Transform m_trnfTxt;
	bool m_bSkill;
	CSummon m_smmn;
	float m_fIdleTime;
	int m_nDv;

	Transform m_trnfPosn;
	Transform m_trnfBld;
	Transform m_trnfFire;
	Transform m_trnfStun;
	Transform m_trnfIce;
	Transform m_trnfPanic;
	Transform m_trnfElcStk;

	/// <summary>
	/// One counter per status effect. The four counters begin at zero.
	/// </summary>
	int m_nStunCnt;
	int m_nIceCnt;
	int m_nPanicCnt;
	int m_nEShkCnt;

	/// <summary>
	/// Separate timers for the attack, defense and attack-speed debuffs, each paired with the
	/// effect transform declared below it.
	/// </summary>
	int m_nDebufAtkTm;
	int m_nDebufDefTm;
	int m_nDebufAtkSpdTm;
	Transform m_trnfDebufAtk;
	Transform m_trnfDebufDef;
	Transform m_trnfDebufAtkSpd;

	Transform m_trnfAtkEff;
	EventDelegate m_evtDlgt;
	
	bool m_bSetDir = false;

	Transform m_trnfActEff;

	/// <summary>
	/// Two separate lists, one for hit objects and one for shaders. Both start empty.
	/// </summary>
	List<GameObject> m_gmObjHit = new List<GameObject>();
	List<Shader> m_gmObjHitSd = new List<Shader>();
}
