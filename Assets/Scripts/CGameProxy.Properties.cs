/*
 * Holds the shared game state for a Unity scene object that is found and cached as a singleton
 * through Instance. It declares the completion and update events subscribers attach to, the
 * account-backed read-through properties, and the lists, counters and timers that hold session
 * data. Many getters read straight through m_acntVO, so that object must be assigned before they
 * are used. Team and deck lookups pick an inner array using ActiveTeam or m_nCurPvpArea. OnDestroy
 * first unloads each entry recorded in m_verList, then clears and nulls the collections and the
 * cached instance.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

using LitJson;

public partial class CGameProxy : MonoBehaviour
{
	public const float COOL_TIME_CHG_CHAR = 30;

    /// <summary>
    /// Static, so these three-entry arrays, each entry 30, are shared by every instance; OnDestroy
    /// does not touch them, so their values outlive the component.
    /// </summary>
    public static float[] coolTimes = { 30, 30, 30 };
    public static float[] healthCoolTimes = { 30, 30, 30 };

	/// <summary>
	/// Backing cache for Instance; OnDestroy resets it to null, so the next Instance read searches
	/// the scene again.
	/// </summary>
	static CGameProxy instance = null;
	public static CGameProxy Instance {
		get {
			// Lazy lookup: the scene is searched only while the cache is null. If no CGameProxy
			// exists, the as-cast yields null and null is returned, so the search repeats on every
			// later read until one is found.
			if( instance == null ) {
				instance = FindObjectOfType( typeof( CGameProxy ) ) as CGameProxy;
			}
			return instance;
		}
	}

	/// <summary>
	/// Standard C# events: each stays null until a handler is added, so any code raising one must
	/// check for null first.
	/// </summary>
	public event DungeonFinishDelegate DungeonFinish;
	public event DungeonAllFinishDelegate DungeonAllFinished;
	public event SaveGameFinishDelegate SaveGameFinished;
	public event ExchangeHeroesFinishDelegate ExchangeHeroesFinish;
	public event EnchantHeroFinishDelegate EnchantHeroFinish;
	public event SummonHeroFinishDelegate SummonHeroFinish;
	public event ComposeHeroFinishDelegate ComposeHeroFinish;
	public event UpdateResourceDelegate UpdateResource;
	public event SellHeroFinishDelegate SellHeroFinish;
	public event MakeStoneFinishDelegate MakeStoneFinish;
	public event BuyGoldFinishDelegate BuyGoldFinish;
	public event BuyDiamondFinishDelegate BuyDiamondFinish;
	public event BuyMagicFinishDelegate BuyMagicFinish;
	public event BuyWingFinishDelegate BuyWingFinish;
	public event BuyExtendFinishDelegate BuyExtendFinish;
	public event EquipJewelFinishDelegate EquipJewelFinish;
	public event SellJewelFinishDelegate SellJewelFinish;
	public event RulerOfDungeonFinishDelegate RulerOfDungeonFinish;
	public event UpdateMessageDelegate UpdateMessage;
	public event ActiveItemFinishDelegate ActiveItemFinish;
	public event UseActiveItemFinishDelegate UseActiveItemFinish;
	public event GetRulerInfoFinishDelegate GetRulerInfoFinish;
	public event UpdatePostBoxDelegate UpdatePostBox;
	public event GetPostBoxListFinishDelegate GetPostBoxListFinish;
	public event GetCharacterListFinishDelegate GetCharacterListFinish;
	public event GetCharacterSkillListFinishDelegate GetCharacterSkillListFinish;
	public event ContinuePlayFinishDelegate ContinuePlayFinish;
	public event ChangeNicknameFinishDelegate ChangeNicknameFinish;
	public event SaveFeverAreaFinishDelegate SaveFeverAreaFinish;
	public event GetFeverFirstRankerFinishDelegate GetFeverFirstRankerFinish;
	public event SPointFinishDelegate SPointFinish;
	public event AddSPointFinishDelegate AddSPointFinish;
	public event GetAccountAchieveListFinishDelegate GetAccountAchieveListFinish;
	public event GetAccountAchieveRewardsCountFinishDelegate GetAccountAchieveRewardsCountFinish;
	public event ReceiveAccountAchieveRewardsFinishDelegate ReceiveAccountAchieveRewardsFinish;
	public event GetDefenseTop3RankerFinishDelegate GetDefenseTop3RankerFinish;
	public event SaveDefenseAreaFinishDelegate SaveDefenseAreaFinish;
	public event GetRankingListFinishDelegate GetRankingListFinish;
	public event FinishDelegate Finish;
	public event TutorialFinishDelegate TutorialFinish;
	public event UseGoodsUpdateDelegate UseGoodsUpdate;
	public event FriendInfoFinishDelegate FriendInfoFinish;
	public event SelectEquipmentFinishDelegate SelectEquipmentFinish;
	public event AddFriendFinishDelegate AddFriendFinish;
	public event DelFriendFinishDelegate DelFriendFinish;
	public event GetFriendsListFinishDelegate GetFriendsListFinish;
	public event GetFriendsListByNicknameFinishDelegate GetFriendsListByNicknameFinish;
	public event GetPvpInfoFinishDelegate GetPvpInfoFinish;
	public event GetPvpHeroListFinishDelegate GetPvpHeroListFinish;
	public event GetPvpRewardsListFinishDelegate GetPvpRewardsListFinish;
	public event GetPvpRankingListFinishDelegate GetPvpRankingListFinish;
	public event RemovePvpDeckFinishDelegate RemovePvpDeckFinish;
	public event ChangePvpDeckFinishDelegate ChangePvpDeckFinish;
	public event StartPvpFinishDelegate StartPvpFinish;
	public event SavePvpResultFinishDelegate SavePvpResultFinish;
	public event SupportHeroFinishDelegate SupportHeroFinish;
	public event SummonFriendHeroFinishDelegate SummonFriendHeroFinish;
	public event GetSceneInfoFinishDelegate GetSceneInfoFinish;
	public event GetFreeBattleInfoFinishDelegate GetFreeBattleInfoFinish;
	public event SaveFreePlayFinishDelegate SaveFreePlayFinish;
	public event SelectKeyRewardFinishDelegate SelectKeyRewardFinish;
	public event UpgradeActiveSkillFinishDelegate UpgradeActiveSkillFinish;
	public event UpdMissionFinishDelegate UpdMissionFinish;
	public event UpdGuideFinishDelegate UpdGuideFinish;
	public event GetAchieveDailyListFinishDelegate GetAchieveDailyListFinish;
	public event ReceiveAchieveDailyRewardFinishDelegate ReceiveAchieveDailyRewardFinish;
	public event EnterFreeBattleFinishDelegate EnterFreeBattleFinish;

	/// <summary>
	/// Each entry packs a name and a version number separated by the character U+0002; OnDestroy
	/// splits it and parses the second part with int.Parse.
	/// </summary>
	List<string> m_verList = new List<string>();
	
	/// <summary>
	/// May be null, which is why OnDestroy checks it before clearing.
	/// </summary>
	Dictionary<string, AssetBundleRef> m_dictAssetBundleRefs;

	/// <summary>
	/// Source for many read-through properties below (ClearAreaCode, Missions, Gold-related values
	/// and others); each of them throws NullReferenceException while this is null, including after
	/// OnDestroy.
	/// </summary>
	CAccountVO m_acntVO;
	
	List< CAreaVO > m_areaList = new List< CAreaVO >();
	public List< CAreaVO > AreaAllList {
		get { return m_areaList; }
	}

	List< CMonsterVO > m_monList = new List< CMonsterVO >();

	List< CHeroVO > m_heroList = new List< CHeroVO >();
	public List< CHeroVO > HeroList {
		get { return m_heroList; }
	}
	
	/// <summary>
	/// Six team slots whose inner arrays start null; TeamList indexes by m_acntVO.ActiveTeam, so
	/// that value must be 0 to 5 and the chosen slot must have been filled.
	/// </summary>
	CHeroVO[][] m_teamList = new CHeroVO[ 6 ][];
	public CHeroVO[] TeamList {
		get { return m_teamList[ m_acntVO.ActiveTeam ]; }
	}

	public CHeroVO[][] TeamAllList {
		get { return m_teamList; }
	}

	/// <summary>
	/// Five deck slots selected by m_nCurPvpArea, which defaults to 0; PvpDeck reads and replaces
	/// whichever slot that index points at, so the index must stay within 0 to 4.
	/// </summary>
	CHeroVO[][] m_deckList = new CHeroVO[ 5 ][];
	int m_nCurPvpArea;
	public CHeroVO[] PvpDeck {
		get { return m_deckList[ m_nCurPvpArea ]; }
		set { m_deckList[ m_nCurPvpArea ] = value; }
	}

	public CHeroVO[][] PvpDeckList {
		get { return m_deckList; }
	}
	
	int m_nStgIdx;
	public int CurrentStageIndex {
		get { return m_nStgIdx; }
		set { m_nStgIdx = value; }
	}

	int m_nCurHeroIdx;
	public int CurrentHeroIndex {
		get { return m_nCurHeroIdx; }
		set { m_nCurHeroIdx = value; }
	}

	bool m_bAuto;
	public bool Auto {
		get { return m_bAuto; }
		set { m_bAuto = value; }
	}

	/// <summary>
	/// With CurrentHeroIndex defaulting to 0, these defaults of 1 and 2 give three distinct
	/// starting positions.
	/// </summary>
	int m_n2ndHeroIdx = 1;
	public int SecondHeroIndex {
		get { return m_n2ndHeroIdx; }
		set { m_n2ndHeroIdx = value; }
	}

	int m_n3rdHeroIdx = 2;
	public int ThirdHeroIndex {
		get { return m_n3rdHeroIdx; }
		set { m_n3rdHeroIdx = value; }
	}

	int m_nDirHeroIdx = -1;
	public int DirHeroIndex {
		get { return m_nDirHeroIdx; }
		set { m_nDirHeroIdx = value; }
	}

	int m_nHeroNo;

	string m_sUseMers = string.Empty;
	public string UseMercenaryList {
		get { return m_sUseMers; }
		set { m_sUseMers = value; }
	}

	string m_sMerHeroes = string.Empty;
	public string UseMercenaryHeroList {
		get { return m_sMerHeroes; }
		set { m_sMerHeroes = value; }
	}

	public string NextStage {
		// Looks up the selected dungeon's stage list by CurrentStageIndex; an index past the end
		// of StageList throws instead of returning a name.
		get { return GetSelectedDungeon().StageList[ CurrentStageIndex ].SceneName; }
	}

	/// <summary>
	/// Starts at -1 and has no setter in this class's properties, so only code inside CGameProxy
	/// can change it.
	/// </summary>
	int m_nAreaCd = -1;
	public int CurrentAreaCode {
		get { return m_nAreaCd; }
	}

	int m_nDgnCd = -1;
	public int CurrentDungeonCode {
		get { return m_nDgnCd; }
	}

	public int ClearAreaCode {
		get { return m_acntVO.ClearAreaCode; }
	}

	public int ClearDungeonCode {
		get { return m_acntVO.ClearDungeonCode; }
	}

	public int CurrentAreaNum {
		get { return m_acntVO.CurrentAreaNum; }
	}

	public bool IsNewDungeon {
		get { return m_acntVO.IsNewDungeon; }
	}

	/// <summary>
	/// Separate from IsNewDungeon, which reads the account object; this flag is held locally.
	/// </summary>
	bool m_bNewDgn;
	public bool IsNewClearDungeon {
		get { return m_bNewDgn; }
	}

	List< CDropItemVO > m_dropItemList = new List< CDropItemVO >();
	public List< CDropItemVO > DropItemList {
		get { return m_dropItemList; }
	}

	List< CItemVO > m_invenList = new List< CItemVO >();
	public List< CItemVO > InvenList {
		get { return m_invenList; }
	}

	List< CGoodsVO > m_gdsList = new List< CGoodsVO >();
	public List< CGoodsVO > GoodsList {
		get { return m_gdsList; }
	}

	CDropItemVO m_drpAnthItem;
	public CDropItemVO OtherRewardsitem {
		get { return m_drpAnthItem; }
		set { m_drpAnthItem = value; }
	}

	List< CMessageVO > m_msgList = new List< CMessageVO >();
	/// <summary>
	/// Integer kept alongside m_msgList; nothing here ties its range to the list's count.
	/// </summary>
	int m_nMsgIdx;

	List< CActiveItemVO > m_actList = new List< CActiveItemVO >();
	public List< CActiveItemVO > ActiveItemList {
		get { return m_actList; }
	}
	
	List< CGameItemVO > m_pssList = new List< CGameItemVO >();
	public List< CGameItemVO > PassiveItemList {
		get { return m_pssList; }
	}
	
	List< CGameItemVO > m_fvrPssList = new List< CGameItemVO >();
	public List< CGameItemVO > FeverPassiveItemList {
		get { return m_fvrPssList; }
	}

	List< CGameItemVO > m_defPssList = new List< CGameItemVO >();
	public List< CGameItemVO > DefensePassiveItemList {
		get { return m_defPssList; }
	}

	List< CGameItemVO > m_pvpList = new List< CGameItemVO >();
	public List< CGameItemVO > PvpPassiveItemList {
		get { return m_pvpList; }
	}
	
	List< CGameItemVO > m_freePssList = new List< CGameItemVO >();
	public List< CGameItemVO > FreePassiveItemList {
		get { return m_freePssList; }
	}

	List< CPostItemVO > m_postList = new List< CPostItemVO >();
	public List< CPostItemVO > PostItemList {
		get { return m_postList; }
	}

	bool m_bNewPost;

	public int PostNo {
		get { return m_acntVO.PostNo; }
		set { m_acntVO.PostNo = value; }
	}

	List< CCharacterVO > m_charList = new List< CCharacterVO >();
	public List< CCharacterVO > CharcList {
		get { return m_charList; }
	}
	
	List< int > m_fvrDropList = new List< int >();
	public List< int > FeverDropItem {
		get { return m_fvrDropList; }
	}

	List< string > m_fvr1stList = new List< string >();
	public List< string > FeverRanker {
		get { return m_fvr1stList; }
	}

	List< int > m_defDropList = new List< int >();
	public List< int > DefenseDropItem {
		get { return m_defDropList; }
	}

	List< CLimitClearVO > m_lmtClrList = new List< CLimitClearVO >();

	int m_nFvrCd;
	int m_nDefCd;

	SolnoNex.Game m_mobblo;
	public SolnoNex.Game Mobblo {
		get { return m_mobblo; }
	}

	/// <summary>
	/// Loading and UI state: a label, two file counters, a flag, a timer, two WWW requests and a
	/// panel transform.
	/// </summary>
	UILabel m_lbl;
	int m_nDownFiles;
	int m_nDowndFiles;
	bool m_bDown;
	float m_fSec;
	WWW m_www;
	WWW m_profImg;
	Transform m_trnfPanel;
	bool m_bRe;
	bool m_bEnOv;
	int nPoolSec = 1;

	CAccountVO m_acntFrndVO;
	public CAccountVO FriendAccount {
		get { return m_acntFrndVO; }
		set { m_acntFrndVO = value; }
	}
	
	/// <summary>
	/// Three null slots at start; the setter swaps the whole array, so a caller may supply a
	/// different length.
	/// </summary>
	CHeroVO[] m_arrFrndHero = new CHeroVO[ 3 ];
	public CHeroVO[] FriendHeroList {
		get { return m_arrFrndHero; }
		set { m_arrFrndHero = value; }
	}

	CHeroVO[] m_arrExPvp = new CHeroVO[ 3 ];
	public CHeroVO[] ExPvpDeck {
		get { return m_arrExPvp; }
		set { m_arrExPvp = value; }
	}

	/// <summary>
	/// Defaults to true, unlike the other boolean flags in this class.
	/// </summary>
	bool m_bExPvp = true;
	public bool IsExPvp {
		get { return m_bExPvp; }
		set { m_bExPvp = value; }
	}

	string m_sVstUsrId = string.Empty;
	public string VisitedUserId {
		get { return m_sVstUsrId; }
		set { m_sVstUsrId = value; }
	}

	List< CHeroVO > m_mercList = new List< CHeroVO >();
	public List< CHeroVO > MercenaryList {
		get { return m_mercList; }
	}

	int m_nSelectedMercenaryIndex = -1;
	public int SelectedMercenaryIndex {
		get { return m_nSelectedMercenaryIndex; }
		set { m_nSelectedMercenaryIndex = value; }
	}

	bool m_bUseMercenary = false;
	public bool IsUseMercenary {
		get { return m_bUseMercenary; }
		set { m_bUseMercenary = value; }
	}

	public CHeroVO SummonHeroVO {
		// Indexes m_mercList with SelectedMercenaryIndex, which starts at -1; reading this before
		// a valid index is set throws ArgumentOutOfRangeException.
		get { return m_mercList[ m_nSelectedMercenaryIndex ]; }
	}

	float m_fSmnTime = 0f;
	public float SummonTime {
		get { return m_fSmnTime; }
		set { m_fSmnTime = value; }
	}

	/// <summary>
	/// Tick count that CurrentDateTime measures elapsed time from.
	/// </summary>
	long m_lnStTicks;
	/// <summary>
	/// Private, so other classes cannot construct this component with new.
	/// </summary>
	private CGameProxy()
	{
	}

	/// <summary>
	/// Unity calls this when the component is destroyed. The unload loop runs first because it
	/// reads m_verList, which is nulled afterwards; after this, list properties return null and
	/// account-backed properties throw.
	/// </summary>
	void OnDestroy() {
		Debug.Log( "CGameProxy :: OnDestroyOnDestroyOnDestroy" );

		for( int i = 0; i < m_verList.Count; i++ ) {
			// Entry "abc" + U+0002 + "3" splits into "abc" and "3"; an entry without the separator
			// makes index 1 throw, and a non-numeric second part makes int.Parse throw.
			string[] _sVers = m_verList[ i ].Split( '\u0002' );
			Unload( "http://asset.dl.example/live/allstars/100/" + _sVers[ 0 ], int.Parse( _sVers[ 1 ] ), true );
		}

		if( m_dictAssetBundleRefs != null ) {
			m_dictAssetBundleRefs.Clear();
			m_dictAssetBundleRefs = null;
		}

		m_verList.Clear();
		m_verList = null;
		m_areaList.Clear();
		m_areaList = null;
		m_monList.Clear();
		m_monList = null;
		m_heroList.Clear();
		m_heroList = null;
		m_acntVO = null;
		m_teamList = null;
		m_dropItemList.Clear();
		m_dropItemList = null;
		m_invenList.Clear();
		m_invenList = null;
		m_gdsList.Clear();
		m_gdsList = null;
		m_msgList.Clear();
		m_msgList = null;
		m_actList.Clear();
		m_actList = null;
		m_pssList.Clear();
		m_pssList = null;
		m_charList.Clear();
		m_charList = null;
		m_postList.Clear();
		m_postList = null;
		m_prevList.Clear();
		m_prevList = null;
		m_fvrDropList.Clear();
		m_fvrDropList = null;
		m_fvr1stList.Clear();
		m_fvr1stList = null;

		// The JSON friend lists may never have been set, so they are null-checked, unlike the
		// lists created at declaration.
		if( m_json != null ) {
			m_json.Clear();
			m_json = null;
		}

		if( m_noGmFrnds != null ) {
			m_noGmFrnds.Clear();
			m_noGmFrnds = null;
		}

		if( m_gmFrnds != null ) {
			m_gmFrnds.Clear();
			m_gmFrnds = null;
		}

		m_defPssList.Clear();
		m_defPssList = null;
		m_defDropList.Clear();
		m_defDropList = null;
		m_lmtClrList.Clear();
		m_lmtClrList = null;
		m_pvpList.Clear();
		m_pvpList = null;
		m_freePssList.Clear();
		m_freePssList = null;
		m_mercList.Clear();
		m_mercList = null;
		m_attdRewdList.Clear();
		m_attdRewdList = null;
		m_lvlMngr = null;
		m_acntLvlMngr = null;
		instance = null;
	}

	/// <summary>
	/// Starts at -1 before any value is assigned.
	/// </summary>
	long m_TrnNo = -1;
	public long TrnNo {
		get { return m_TrnNo; }
		set { m_TrnNo = value; }
	}

	bool m_bLvlUp;
	public bool IsLevelUp {
		get { return m_bLvlUp; }
		set { m_bLvlUp = value; }
	}

	List< CAchieveDyVO > m_achvDyList = new List< CAchieveDyVO >();
	public List< CAchieveDyVO > AchievDailyList {
		get { return m_achvDyList; }
	}

	int m_nAttdCnt;
	public int AttendCount {
		get { return m_nAttdCnt; }
		set { m_nAttdCnt = value; }
	}

	List< CAttendRewardVO > m_attdRewdList = new List< CAttendRewardVO >();
	public List< CAttendRewardVO > AttendRewardList {
		get { return m_attdRewdList; }
	}

	public string[] Missions {
		get { return m_acntVO.Missions; }
	}

	public string[] Guides {
		get { return m_acntVO.Guides; }
	}

	public int SceneNo {
		get { return m_acntVO.SceneNo; }
	}

	public Vector3 LastPosition {
		get { return m_acntVO.LastPosition; }
	}

	public string BGM {
		get { return m_acntVO.BGM; }
	}

	public string SOUND {
		get { return m_acntVO.SOUND; }
	}

	public string Tutorial {
		get { return m_acntVO.Tutorial; }
	}
	
	CSceneVO m_sceneVO;
	public CSceneVO SceneVO {
		get { return m_sceneVO; }
	}

	int m_nInitGold = 0;
	public int InitGold {
		get { return m_nInitGold; }
		set { m_nInitGold = value; }
	}
	
	int m_nGold2;
	public int TermGold {
		get { return m_nGold2; }
		set { m_nGold2 = value; }
	}

	int m_nJewel2;
	public int TermJewel {
		get { return m_nJewel2; }
		set { m_nJewel2 = value; }
	}

	int m_nTuto = 0;
	public int Tuto {
		get { return m_nTuto; }
		set { m_nTuto = value; }
	}

	List< CHeroVO > m_TutoHeroList = new List< CHeroVO >();

    public CAccountLevelVO AccountLevelVO {
		get { return m_acntVO.AccountLevelVO; }
	}

	public int MercUseCount {
		get { return m_acntVO.MercUseCount; }
	}

	public int MapCharacterPos {
		get { return m_acntVO.MapCharacterPos; }
	}

    CLevelManager m_lvlMngr;
	CLevelManager m_acntLvlMngr;
    public CLevelManager AccountLevelManager {
        get { return m_acntLvlMngr; }
    }

    public int AccExperience {//계정 경험치
        get { return m_acntVO.AccExperience; }
    }
	
	int m_nTeamPop = -1;
	public int TeamPopupNo {
		get { return m_nTeamPop; }
		set { m_nTeamPop = value; }
	}
	
	int m_nScn = -1;
	public int Scene {
		get { return m_nScn; }
		set { m_nScn = value; }
	}
	
	List< Transform > m_scnList = new List< Transform >();
	public List< Transform > SceneList {
		get { return m_scnList; }
	}

	float m_fCurTime = -1f;
	/// <summary>
	/// Returns m_fPlayTime, not the m_fCurTime field declared above it.
	/// </summary>
	public float PlayTime {
		get { return m_fPlayTime; }
	}

	float m_fAccPlayTime;

	bool m_bStart;
	public bool IsStart {
		get { return m_bStart; }
		set { m_bStart = value; }
	}

	/// <summary>
	/// The setter always calls SaveGameResult, even when the value is unchanged. The field is
	/// written first so the save sees the new result.
	/// </summary>
	bool m_bWin;
	public bool IsWin {
		get { return m_bWin; }
		set {
			m_bWin = value;
			SaveGameResult();
		}
	}

    int m_nFireCnt;
	public int FireCount {
		get { return m_nFireCnt; }
		set { m_nFireCnt = value; }
    }

    int m_nFireDmg;
	public int FireDamage {
		get { return m_nFireDmg; }
		set { m_nFireDmg = value; }
    }

    int m_nPosnCnt;
	public int PoisonCount {
		get { return m_nPosnCnt; }
		set { m_nPosnCnt = value; }
    }

    int m_nPosnDmg;
	public int PoisonDamage {
		get { return m_nPosnDmg; }
		set { m_nPosnDmg = value; }
    }

    int m_nBldCnt;
	public int BloodCount {
		get { return m_nBldCnt; }
		set { m_nBldCnt = value; }
	}

    int m_nBldDmg;
	public int BloodDamage {
		get { return m_nBldDmg; }
		set { m_nBldDmg = value; }
	}

    int m_nSlotCnt;
	public int SlotCount {
		get { return m_nSlotCnt; }
	}

    string m_sUsrId;

    int m_nWing;
	public int CurrentWing {
		get { return m_nWing; }
	}	
    
    float m_nWingSec;
	public string WingSec {
		// Positive seconds become mm:ss, for example 125.7 gives 125.7/60 = 2 minutes and 125 % 60
		// = 5 seconds, shown as "02:05". Zero or less gives "Max ".
		get { return m_nWingSec <= 0f ? "Max " : ((int)(m_nWingSec / 60)).ToString("0#") + ":" + ((int)m_nWingSec % 60).ToString("0#"); }
	}
	
	int m_nMaxWing = 5;
	public int MaxWing {
		get { return m_nMaxWing; }
	}

    bool m_bChkWing;
    DateTime m_dtCur;
	/// <summary>
	/// Returns m_dtCur plus the real seconds since m_lnStTicks (ticks are 100 ns, so dividing by
	/// 10,000,000 gives seconds). The m_fCurTime terms cancel out: with m_dtCur at 12:00:00 and 90
	/// s elapsed, the result is 12:01:30.
	/// </summary>
	public DateTime CurrentDateTime {
		get {
			float _fTmp = (DateTime.Now.Ticks - m_lnStTicks) / 10000000f - m_fCurTime;
			return m_dtCur.AddSeconds( m_fCurTime + _fTmp );
		}
	}

    AssetBundle m_bndlLoading;

	LitJson.JsonData m_noGmFrnds;
	public LitJson.JsonData NoGameFriendsList {
		get { return m_noGmFrnds; }
	}

	LitJson.JsonData m_gmFrnds;
	public LitJson.JsonData GameFriendsList {
		get { return m_gmFrnds; }
	}

	int m_nMonCnt;
	public int MonsterDeadCount {
		get { return m_nMonCnt; }
		set { m_nMonCnt = value; }
	}

	int m_nCrtCnt;
	public int CriticalCount {
		get { return m_nCrtCnt; }
		// Only the upper bound is enforced: values above 50 are stored as 50, so
		// CriticalCountRatio never exceeds 1.
		set {
			m_nCrtCnt = value;
			
			if( m_nCrtCnt > 50 ) {
				m_nCrtCnt = 50;
			}
		}
	}
	
	/// <summary>
	/// Count over the cap of 50, for example 25 gives 0.5.
	/// </summary>
	public float CriticalCountRatio {
		get { return m_nCrtCnt / 50f; }
	}

	long lnNow;
	long lnUntil;

	int nOldMyAreaCd;
	int nOldMyDgnCd;
	int nCurMyAreaCd;
	int nCurMyDgnCd;
	
	List< CUseGoodsVO > m_useList = new List< CUseGoodsVO >();
	public List< CUseGoodsVO > UseGoodsList {
		get { return m_useList; }
	}

	int m_nShopIdx = 1;
	public int ShopIndex {
		get { return m_nShopIdx; }
		set { m_nShopIdx = value; }
	}
	
	public int MaxTeam {
		get { return m_acntVO.MaxTeam; }
	}

	public int MaxSlot {
		get { return m_acntVO.MaxSlot; }
	}
	
    float m_fIncExpr = 1f;//획득 경험치!
    public float IncExpr {
        get { return m_fIncExpr; }
    }

    /// <summary>
    /// String flag holding "N" until set otherwise.
    /// </summary>
    string m_sAchv30Yn = "N";//30분 업적 보상받았는지 유무
    public string Achieve30Yn {
        get { return m_sAchv30Yn; }
        set { m_sAchv30Yn = value; }
    }

	int m_nGold = 0;
	public int Gold {
		get { return m_nGold; }
		set { m_nGold = value; }
	}
	
	int m_nJewel = 0;
	public int Jewel {
		get { return m_nJewel; }
		set { m_nJewel = value; }
	}

	/// <summary>
	/// Public fields with no logic, readable and writable by any class.
	/// </summary>
	public int TempGold;
	public int TempJewel;
	public int TempGdKey;
	public int TempSvKey;
	public int TempBrKey;
	
	int m_nGdKey = 0;
	public int GoldKey {
		get { return m_nGdKey; }
		set { m_nGdKey = value; }
    }
    
	int m_nSvKey = 0;
	public int SilverKey {
		get { return m_nSvKey; }
		set { m_nSvKey = value; }
	}

	int m_nBrKey = 0;
	public int BronzeKey {
		get { return m_nBrKey; }
		set { m_nBrKey = value; }
	}
    
    /// <summary>
    /// Separate copies of the three key counts, alongside GoldKey, SilverKey and BronzeKey.
    /// </summary>
    int m_nGdKey2;
    public int TermGoldKey {
        get { return m_nGdKey2; }
        set { m_nGdKey2 = value; }
    }

    int m_nSvKey2;
    public int TermSilverKey {
        get { return m_nSvKey2; }
        set { m_nSvKey2 = value; }
    }

    int m_nBrKey2;
    public int TermBronzeKey {
        get { return m_nBrKey2; }
        set { m_nBrKey2 = value; }
	}

	int m_nTmAtk;//공격요청기간(초)
	public int TimeAttack {
		get { return m_nTmAtk; }
	}

	float m_fPlayTime;
	public string PlayRemainTime {
		// A zero limit means no time limit, so an empty string is returned.
		get {
			if( m_nTmAtk == 0 ) {
				return string.Empty;
			}
			
			// Remaining time is m_nTmAtk minus m_fPlayTime, for example 180 - 65.25 = 114.75 gives
			// 1 minute and 114 % 60 = 54 seconds.
			int _nMin = (int)((m_nTmAtk - m_fPlayTime) / 60);
			int _nSec = (int)(m_nTmAtk - m_fPlayTime) % 60;
			// Two-digit fraction of the remaining time: 1 - 0.25 = 0.75 gives "75", so the text is
			// "01:54 75". A whole-number play time gives 1.00, shown as "00".
			float _fTmp = 1f - (m_fPlayTime - (int)m_fPlayTime);

			if( m_nTmAtk > m_fPlayTime ) {
				// Reading this getter also updates TimeProgress, for example 1 - 65.25/180 ≈ 0.64.
				// TimeProgress only changes when this string is read.
				m_fTmPer = 1f - m_fPlayTime / m_nTmAtk;
				return _nMin.ToString( "0#" ) + ":" + _nSec.ToString( "0#" ) + " " + _fTmp.ToString( "0.00" ).Split( '.' )[ 1 ];
			} else {
				m_fTmPer = 0;
				return "00:00 00";
			}
		}
	}
	
	public string PlayTimeString {
		get {
			// Shows elapsed time instead of remaining time, and like PlayRemainTime returns empty
			// when there is no limit.
			if( m_nTmAtk == 0 ) {
				return string.Empty;
			}
			
			int _nMin = (int)(m_fPlayTime / 60);
			int _nSec = (int)m_fPlayTime % 60;
			// Fraction of elapsed play time: 65.25 gives "01:05 25"; once the limit is reached,
			// the fraction is shown as "00".
			float _fTmp = m_fPlayTime - Mathf.Floor( m_fPlayTime );
			
			if( m_nTmAtk > m_fPlayTime ) {
				return _nMin.ToString( "0#" ) + ":" + _nSec.ToString( "0#" ) + " " + _fTmp.ToString( "0.00" ).Split( '.' )[ 1 ];
			} else {
				return _nMin.ToString( "0#" ) + ":" + _nSec.ToString( "0#" ) + " 00";
			}
		}
	}

	/// <summary>
	/// Starts at 1, meaning full time left, until PlayRemainTime first recomputes it.
	/// </summary>
	float m_fTmPer = 1f;
	public float TimeProgress {
		get { return m_fTmPer; }
	}

	public long AccountNo
	{
		get { return m_acntVO.AccountNo; }
	}

	string m_sKey = string.Empty;
	string m_sNick = string.Empty;
	string m_sPrfImg = string.Empty;
	
	LitJson.JsonData m_json;
	public int ActiveTeam {
		get { return m_acntVO.ActiveTeam; }
	}
	
	public int SummonPoint {
		get { return m_acntVO.SummonPoint; }
	}
	
	public int CurrentGold {
		get { return m_acntVO.Gold; }
	}

	float m_fTick;
	
	float m_nOldTick;

	int m_nItemCd;
	
	List< string > m_prevList = new List<string>();
	/// <summary>
	/// Stack of scene names managed through PreviousSceneName.
	/// </summary>
	public List< string > PreviousList {
		get { return m_prevList; }
	}

	public string PreviousSceneName {
		// The getter pops: it removes and returns the last pushed name, so each read changes the
		// list. After setting "A" then "B", reads return "B", then "A", then an empty string once
		// the list is empty.
		get {
			if( m_prevList.Count > 0 ) {
				string _sScn = m_prevList[ m_prevList.Count - 1 ];
				m_prevList.RemoveAt( m_prevList.Count - 1 );
				Debug.Log( "PreviousSceneName : " + _sScn );
				return _sScn;
			}

			return string.Empty;
		}
		// The setter pushes onto the end of the list instead of replacing a value.
		set { m_prevList.Add( value ); }
	}
	
	CAreaVO m_areaTutorailVO;
}
