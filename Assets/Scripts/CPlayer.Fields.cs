/*
 * Sets up and holds the state of the player's party for a stage: three hero records, the hero in
 * play, movement, attack and damage flags, debuff counters, targeted monsters, camera values, HUD
 * handles, and effect and sound assets. Awake fills most of this in one pass. It takes three
 * heroes from the CGameProxy singleton, instantiates the HUD from Resources and finds the stage
 * controller. It then loads effect prefabs and audio clips by name from two asset bundles. Several
 * properties have side effects, such as starting coroutines, spawning or destroying effect
 * objects, or writing to the shared proxy, and those that touch the HUD or loaded prefabs need
 * Awake to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>
/// 플레이어를 플레이어답게 하라
/// 이 클레스는 플레이어다.
/// </summary>
public partial class CPlayer : CCharacter {
	
	private const int N_SMN_TIME = 20;
	private const float STOP_GAP = 0f;
	
	// PREFAB, 각종 이펙트, 캐릭터 역활별 프리팹 저장
	private Transform m_trnfRunEffPrf;
	private Transform m_trnfTargetPointerPrf;
	private Transform m_trnfMonSelPrf;
	private Transform m_trnfHpBarPrf;
	
	private UIButton m_uiImgBtnSkill;
	
	private Camera camUI;
	
	// LIST
	private List<Transform> m_charImgList = new List<Transform>();
	private List<Transform> m_charSkillList = new List<Transform>() ;

	private Transform m_trnfCurHero;   // 현재 카메라 타겟
	
	// LOCAL
	private Transform m_trnfRunEff;
	private Transform m_trnfTargetPointer;
	private Transform m_trnfMonSel;
	private Transform m_trnfCharEff;
	private Transform m_trnfChgEffPrf;
	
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
	private AudioClip m_auMon;
	
	private Transform m_trnfDmgPrf;
	private Transform m_trnfHealPrf;
	private Transform m_trnfTxtPrf;
	
	// 플레이어 캐릭터
	private Transform m_trnfChar;
	
	private CHeroVO m_hero;
	
	/// <summary>
	/// Three slots, one per Char1 to Char3 portrait that Awake collects; Awake assigns every slot.
	/// </summary>
	private CHeroVO[] m_arrHero = new CHeroVO[3];
  // 캐릭터 상태 검사
	private bool m_bReady = true;
	private bool bFirst = true;
	private bool m_bMove;
	private bool m_bAttack;
	private bool m_bDead;
  	private bool m_bDamage;
	private bool m_bFinish;
	
	private Animator m_animator;
	
	// Hp바 띄우기용
	private Transform m_trnfHpBar;
	
	// 몬스터 타겟팅용
	private GameObject m_trgtMon;
	private GameObject m_trgtSkMon;
	private GameObject m_trgtSkMon2;


	private Vector3 m_v3TargetPoint;
	// 공격 이펙트
	private Transform m_trnfEff;
	
	private NavMeshAgent m_navMeshAgent;
	
	private Transform m_trnfSkillButton;
		
	// 각 캐릭터마다 있는 배율
	private float m_fInRatio = 1f;
	private float m_fOutRaio = .3f;
	private float m_fMaxFOV = 50f;
	private float m_fMinFOV = 35f;
	private float m_fRmtFOV = 60f;
	
	private List<AudioClip> m_lstAc;
	
	// 게임 머니
	private int m_nGold;
	private int m_nJewel;
	
	// 게임 시작 처리 
	private bool m_bStart = true;
	
	// 타겟팅 시 카메라 줌인 줌아웃!
	private List<GameObject> m_gmObjHit = new List<GameObject>();
	private List<Shader> m_gmObjHitSd = new List<Shader>();
	private bool m_bZoomIn;
	private bool m_bZoomOut;
	
	private CStageController m_stgCtrl;
	
	private int m_nTFingerCnt;
	private bool m_bTouchZoom;
	
	private Transform m_trnfUIRoot;
	
	// resource를 로드한 애들 담을 변수
	private AssetBundle m_bundleEffs;
	private AssetBundle m_bundleSnds;
	
	private UILabel m_lblTimer;
	private UILabel m_lblGold;
	
	private Transform m_trnfDanger;
	private Transform m_trnfChg;
	
	private Transform m_trnfFever;
	private Transform m_trnfCrtPrf;
	private Transform m_trnfOnePrf;
	private Transform m_trnfCrtTxtPrf;
	private Transform m_trnfDebffEff;
	
	private bool m_bStop;
	/// <summary>
	/// Every assignment starts a new coroutine, even when the value is unchanged. It uses the
	/// string-name form of StartCoroutine, so these coroutines can be stopped by name, and AutoPlay
	/// at the moment of the set decides which one runs.
	/// </summary>
	public bool IsStop {
		set
		{
			m_bStop = value;
			if ( AutoPlay ) {
				StartCoroutine("GoNext");
			}
			else {
				StartCoroutine("IsFinish");
			}
		}
	}
	
	// 상태보고용 aState
	//0 normal // 1 over normal
	private int m_nAtkState;
	//0 stop // 1 move // 2 track
	private int m_nMvState;
	
	private bool m_bNoDmg;

	private bool m_bSkill;
		  
	// 드래그 공격 버튼
	private Transform m_trnfAtkBtn;
	
	// 피버 파티클
	private Transform m_trnfFvrEffPrf;
	private Transform m_trnfFvrEff;
	
	private Transform m_trnfMinus;
	
	private UIButton m_uiOnButton;
	
	// 발동 파티클
	private Transform m_trnfActPrf;
	
//  피버 무적
	private bool m_bFever;
	public bool IsFever {
		get {
			return m_bFever;
		}
	}
	private UIToggle m_uiToggle;
	
	private bool m_bZoomIn2;
	
	private UISprite m_uiSprtCrt;
	
	UILabel m_uiLblDropGold;
	UILabel m_uiLblDropJewel;
	
	// 피버용 디버깅 텍스트!
	private Transform m_trnfTxt;
	
	/// <summary>
	/// Returns the normal target when one is held and falls back to m_trgtSkMon otherwise, so it is
	/// still null when both are empty.
	/// </summary>
	public GameObject TargetMonster2 {
		get {
			if ( m_trgtMon == null ) {
				return m_trgtSkMon;
			}
			else {
				return m_trgtMon;
			}
		}
	}

	private int m_nDv;
	
	// 몬스터 타겟 오브젝트
	public GameObject TargetMonster {
		get {
			return m_trgtMon;
		}
		// The value must not be null, because its transform position is read to place the marker.
		// The old selection marker is destroyed before a new one is spawned one unit above the
		// target, so repeated sets replace the marker instead of stacking them. A summon, if
		// present, is retargeted to the same monster.
		set {
			m_trgtMon = value;
			if ( m_trnfMonSel != null ) {
				Destroy(m_trnfMonSel.gameObject);
			}
			m_trnfMonSel = Instantiate(m_trnfMonSelPrf, new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y+1f, m_trgtMon.transform.position.z), Quaternion.identity) as Transform;
			Debug.Log("CHANGE CHANGE CHANGE CHANGE");
			if ( m_smmn != null ) {
				m_smmn.TargetMonster = m_trgtMon;
			}
		}
	}
	
	private bool m_bDanger;
	
	// 큰대요요 AI
	private float m_fIdleTime;
	
	private Transform m_trnfPosn;
	private Transform m_trnfBld;
	private Transform m_trnfFire;
	private Transform m_trnfStun;
	private Transform m_trnfIce;
	private Transform m_trnfPanic;
	private Transform m_trnfElcStk;
	
	// 디버프 관련 카운트
	private int m_nStunCnt;
	private int m_nIceCnt;
	private int m_nPanicCnt;
	private int m_nEShkCnt;
	
	private int m_nDebufAtkTm;
	private int m_nDebufDefTm;
	private int m_nDebufAtkSpdTm;
	
	private Transform m_trnfDebufAtk;
	private Transform m_trnfDebufDef;
	private Transform m_trnfDebufAtkSpd;
	
	private CSummon m_smmn;
	
	private Transform m_trnfAtkEff;
	
	// Event Delegate
	private EventDelegate m_evtDlgt;
	
	// 공격 방향 셋.
	private bool m_bSetDir;
	
	private Transform m_trnfActEff;
	
	/// <summary>
	/// 히어로 VO Get方
	/// </summary>
	public CHeroVO Hero {
		get {
			return m_hero;
		}
	}
	
	/// <summary>
	/// 오토 플레이 관련
	/// </summary>
	public bool AutoPlay {
		// The flag lives in the CGameProxy singleton rather than in this component, so it outlasts
		// this player object and is shared with anything else reading the proxy.
		get { return CGameProxy.Instance.Auto; }
		set { 
			CGameProxy.Instance.Auto = value;
			// Needs m_trnfUIRoot from Awake. Shows or hides Auto_FX under the HUD to match the
			// stored flag.
			m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(CGameProxy.Instance.Auto);
		}
	}
	
	/// <summary>
	/// 현재 HP 
	/// </summary>
	public float Hp {
		get {
		// Reads through m_hero, so it throws until a hero record has been assigned to that field.
		return m_hero.CurrentHealthPoint;
		}
	}
	/// <summary>
	/// 현재 공격력
	/// </summary>
	public float Ap {
		get {
			return m_hero.AttackPoint;
		}
	}
	
	/// <summary>
	/// The is move.
	/// </summary>
	public bool IsMove {
		get {
			return m_bMove;
		}
		set{
			m_bMove = value;
		}
	}

	/// <summary>
	/// The is attack.
	/// </summary>
	public bool IsAttack {
		get {
			return m_bAttack;
		}
		set {
			m_bAttack = value;
	
			// Only clearing the flag removes the attack effect. The field keeps pointing at the
			// destroyed object, and once Unity finishes the destruction its overloaded null
			// comparison treats it as null, so later clears skip it.
			if( !m_bAttack && m_trnfAtkEff != null ) {
				Destroy(m_trnfAtkEff.gameObject);
			}
		}
	}
	
	public Transform TopPosition {
		get {
			// Searches by name on every read, needs m_trnfChar to be set, and returns null when
			// there is no direct child called pos_top.
			return m_trnfChar.Find("pos_top");
		}
	}
	
	
  	void Awake () {

		// 게임 프록시에서 히어로 리스트 더브이오 가져옴
		if ( CGameProxy.Instance.Tutorial == "Y" ) {
			m_arrHero[0] = CGameProxy.Instance.GetHeroByUseIndex(0);
			m_arrHero[1] = CGameProxy.Instance.GetHeroByUseIndex(1);
			m_arrHero[2] = CGameProxy.Instance.GetHeroByUseIndex(2);
		}
		else {
			m_arrHero[0] = CGameProxy.Instance.TutorialHeroList[0];
			m_arrHero[1] = CGameProxy.Instance.TutorialHeroList[1];
			m_arrHero[2] = CGameProxy.Instance.TutorialHeroList[2];
		}
		
		// UI Root 프리팹 로드하여 인스턴스
	    m_trnfUIRoot = Instantiate(Resources.Load("UI Root", typeof(Transform)), new Vector3(0, 0, 0), Quaternion.identity) as Transform;
		m_trnfUIRoot.name = "UI Root";
		// Reads slot 0, so it throws if the chosen source left that slot null.
		Debug.Log("StartStartStartStartStartStartStartStart : " + m_arrHero[0].CurrentHealthRatio);
		
		// When SOUND is "N", this object's AudioSource component is disabled, but the clips below
		// are still loaded.
		if ( CGameProxy.Instance.SOUND == "N" ) {
			audio.enabled = false;
		}
		// HUD UI 관련 변수 셋팅들
		camUI = m_trnfUIRoot.Find("Camera").GetComponent<Camera>();
		
		// 게임 스테이지 가져오기
		m_stgCtrl = GameObject.Find("Stage").GetComponent<CStageController>();
		
//		 번들 로드
		
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		
		// 공격 프리팹 로드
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
		m_trnfChgEffPrf = m_bundleEffs.Load("Ch_change_FX_00", typeof(Transform)) as Transform;
		
		// 캐릭터 이미지 트랜스폼을 탐색해 차일드로 가짐
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char1"));
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char2"));
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char3"));
		
		m_trnfMinus = m_trnfUIRoot.Find("Panel/ActiveItem/Price");
		// RateGage
        m_uiSprtCrt = m_trnfUIRoot.Find("Panel/GageCrt/Gage").GetComponent<UISprite>();

        // fillAmount is UISprite's 0 to 1 fill, so the critical gauge starts at the ratio
        // currently held by the proxy.
        m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

		// 오디오 소스 load
		m_auCharChg = m_bundleSnds.Load("effect_01_change", typeof(AudioClip)) as AudioClip;
		m_auReviv = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
		m_auCrt = m_bundleSnds.Load("001_dg_critical_001", typeof(AudioClip)) as AudioClip;
		m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
		m_auHrry = m_bundleSnds.Load("001_dg_hurryup_001", typeof(AudioClip)) as AudioClip;
		m_auHpDn = m_bundleSnds.Load("001_dg_hpdown_001", typeof(AudioClip)) as AudioClip;
		m_auGetGold = m_bundleSnds.Load("001_dg_goldget_003", typeof(AudioClip)) as AudioClip;
		m_auPrtOpen = m_bundleSnds.Load("001_dg_potalopen_001", typeof(AudioClip)) as AudioClip;
		m_auWarn = m_bundleSnds.Load("001_dg_warning_001", typeof(AudioClip)) as AudioClip;
		// Loads the same clip name as m_auReviv, so both fields hold the same sound.
		m_auActive = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
		m_auSmmn = m_bundleSnds.Load("001_dg_call_001", typeof(AudioClip)) as AudioClip;
		m_auMon = m_bundleSnds.Load("001_mon_beattack_001", typeof(AudioClip)) as AudioClip;
    }
}
