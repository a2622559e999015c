/*
 * Drives the area map scene: a world map that slides to the selected area, a board of dungeon
 * slots for that area with their unlock state, and popups for dungeon entry, the area arena, free
 * battle, key-reward boxes, and help and tutorial pages. Almost all data comes from the CGameProxy
 * singleton. Start subscribes to its completion events, and most popups open in two steps: a
 * request call here, then a FinishHandler that fills and shows the panel when the proxy answers.
 * The integer m_nScene records which popup is in front so that Escape, through PrevScene, closes
 * the right one. Alert, help and hero info save it in m_nOldScene and restore it when they close.
 * UI nodes are found by path strings under the root transform on each use, so the hierarchy names
 * are part of how this code works.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Linq;
using System.Security.Cryptography;

public class CAreaMap : MonoBehaviour
{
	/// <summary>
	/// Update counts loading time only while this is false.
	/// </summary>
	private bool m_bLoadingDungeon = false;
	/// <summary>
	/// Seconds the loading panel has been visible. Once this passes m_fLoadingPlayLimitSec (3 s),
	/// Update pauses the background music.
	/// </summary>
	private float m_fLoadingPlaySec = 0f;
	private float m_fLoadingPlayLimitSec = 3f;
	
	private float m_nFstFingerPosX = 0f;
	private float m_nSelItemPosX = 0f;
	private float m_nNowFingerPosX = 0;
	
	private float m_nMoveSpeed = 40f;
	private float m_nLimitMoveDistance = 80f;
	private Vector4 m_v4GridClipping;
	
	private int m_nInitDungeonCd = 1;
	
	private int nClearMaxAreaCd = 0;
	private int nClearMaxDgnCd = 0;
	
	private int nMaxAreaCnt = 5;
	private int nMaxDungeonCnt = 15;
	
	private Transform m_trnfTopUI;
	private Transform m_trnfRoot;
	private Transform m_trnfGrid;
	private Transform m_trnfCmr;
	
	private Transform m_trnfRsltPrf;
	
	private AudioClip m_auEnterDg;
	private AudioClip m_auPss;
	private AudioClip m_auKeyRewd;
	
	/// <summary>
	/// Dungeon code (1 to 15) within the selected area, taken from the tapped slot's name. Dungeon
	/// requests send it together with m_nSelAreaIdx + 1.
	/// </summary>
	private int m_nDgnCd = 0;
	
	/// <summary>
	/// Front-most UI state read by PrevScene: 0 map, 1 dungeon popup, 3 free battle, 5 arena, 6
	/// hero info, 7 team prompt, 8 key box, 90 help. The values 99 (alert or scene change) and 100
	/// (free battle loading) match no case, so Escape does nothing while they are set.
	/// </summary>
	private int m_nScene = 0;
	private string m_selectHeroInfo;
	/// <summary>
	/// Zero-based index into AreaAllList and into the three position tables. The area code is this
	/// value plus one.
	/// </summary>
	private int m_nSelAreaIdx = 0;
	
	private AssetBundle m_bundleMap;

	/// <summary>
	/// Team leader model placed on the dungeon slot that matches m_nPosA and m_nPosD.
	/// DisplayAreaInfo recreates it on every redraw.
	/// </summary>
	private Transform m_trnfChar;
	private Animator m_animator;
	
	/// <summary>
	/// Area and dungeon codes decoded in Start from MapCharacterPos; for example, 307 gives area 3,
	/// dungeon 7.
	/// </summary>
	private int m_nPosA = 1;
	private int m_nPosD = 1;

	private Transform m_trnfItemPrf;
	
	private Transform m_trnfPvpRewdPrf;
	private Transform m_trnfPvpRankPrf;
	
	private Transform m_trnfPvp;
	
	private Transform m_trnfPvpGrid;
	private UIReuseGrid m_pvpGrid;
	/// <summary>
	/// Arena list cells taken out of the reuse grid because their heroes sit in deck slots 0 to 2.
	/// They are kept here so they can be put back when a slot is emptied or replaced.
	/// </summary>
	private IReuseCellData[] m_pvpEquipHero = new IReuseCellData[3];
	
	/// <summary>
	/// Deck slot from the latest change or remove reply. UpdateHeroPvpApp uses it to index
	/// m_pvpEquipHero.
	/// </summary>
	private int m_nDeckIdx;
	
	private AssetBundle m_bundleTuto;
	
	private Transform m_trnfChrShdwPrf;
	
	/// <summary>
	/// Gold total of the selected boost items in either the dungeon popup or the free battle panel.
	/// Both panels reset and rebuild it, and every toggle checks it against CurrentGold.
	/// </summary>
	private int m_nPssItemGold = 0;
	
	/// <summary>
	/// Value of m_nScene saved by Alert, OpenHeroInfo and OpenHelp, and restored when each of them
	/// closes.
	/// </summary>
	private int m_nOldScene;
	private int m_nPvpPssItemGold;
	
	/// <summary>
	/// Help pager state: page count, current page, and which help set ProcessHelp draws (0 arena, 1
	/// dungeon, 2 field).
	/// </summary>
	private int m_nMaxPg;
	private int m_nCurPg;
	private int m_nHelpDv;
	/// <summary>
	/// Tutorial step. ProcessTutorial adds one before its switch, so the first call runs step 1.
	/// </summary>
	private int m_nTutoStep;
	
	private bool m_bEnter = true;
	
	/// <summary>
	/// World map point for each area. The PanelWorld tween moves to (-x - 360, y + 640), so area
	/// index 0 at (332, 716) slides the map to (-692, 1356).
	/// </summary>
	private Vector2[] m_v2ArrMapPos = new Vector2[] {
		new Vector2(332, 716),
		new Vector2(448, 96),
		new Vector2(1101, 332),
		new Vector2(1868, 8),
		new Vector2(2179, 783)
	};
	
	/// <summary>
	/// Local position of the DungeonBg sprite for each area, applied whenever that area's board is
	/// drawn.
	/// </summary>
	private Vector2[] m_v2ArrMapBg = new Vector2[] {
		new Vector2(0, -100.42f),
		new Vector2(10.35f, -110.85f),
		new Vector2(12, -125),
		new Vector2(21, -117),
		new Vector2(24, -84)
	};
	
	/// <summary>
	/// Relative anchor offsets for dungeon slots D01 to D15, one row of 15 per area. Row i, column
	/// j places slot D(j+1) of area index i.
	/// </summary>
	private Vector2[][] m_v2ArrDgnPos = new Vector2[][] {
		new Vector2[]{
			new Vector2(-0.082f, -0.285f),
			new Vector2(0.089f, -0.317f),
			new Vector2(0.222f, -0.261f),
			new Vector2(0.3585f, -0.216f),
			new Vector2(0.403f, -0.143f),
			new Vector2(0.236f, -0.098f),
			new Vector2(0.057f, -0.08f),
			new Vector2(-0.104f, -0.109f),
			new Vector2(-0.2626f, -0.1555f),
			new Vector2(-0.3585f, -0.078f),
			new Vector2(-0.33f, 0.012f),
			new Vector2(-0.133f, 0.036f),
			new Vector2(0.0864f, 0.032f),
			new Vector2(0.138f, 0.1055f),
			new Vector2(-0.05f, 0.157f)
		},
		new Vector2[]{
			new Vector2(-0.2961f, -0.261f),
			new Vector2(-0.097f, -0.288f),
			new Vector2(0.088f, -0.299f),
			new Vector2(0.26f, -0.2624f),
			new Vector2(0.3294f, -0.183f),
			new Vector2(0.3078f, -0.107f),
			new Vector2(0.14f, -0.104f),
			new Vector2(0.006f, -0.159f),
			new Vector2(-0.18f, -0.1484f),
			new Vector2(-0.3294f, -0.106f),
			new Vector2(-0.316f, -0.0196f),
			new Vector2(-0.165f, -0.018f),
			new Vector2(-0.02f, 0.0088f),
			new Vector2(0.048f, 0.079f),
			new Vector2(-0.146f, 0.12f)
		},
		new Vector2[]{
			new Vector2(0.332f, -0.175f),
			new Vector2(0.222f, -0.2305f),
			new Vector2(0.064f, -0.2305f),
			new Vector2(-0.083f, -0.2055f),
			new Vector2(-0.233f, -0.179f),
			new Vector2(-0.293f, -0.114f),
			new Vector2(-0.132f, -0.076f),
			new Vector2(0.017f, -0.095f),
			new Vector2(0.158f, -0.06f),
			new Vector2(0.124f, 0.03f),
			new Vector2(-0.03f, 0.0235f),
			new Vector2(-0.201f, 0.0515f),
			new Vector2(-0.352f, 0.107f),
			new Vector2(-0.187f, 0.1625f),
			new Vector2(-0.014f, 0.1625f)
		},
		new Vector2[]{
			new Vector2(-0.3832f, -0.298f),
			new Vector2(-0.219f, -0.27f),
			new Vector2(-0.049f, -0.255f),
			new Vector2(0.129f, -0.215f),
			new Vector2(0.02f, -0.141f),
			new Vector2(-0.169f, -0.154f),
			new Vector2(-0.3485f, -0.128f),
			new Vector2(-0.309f, -0.0195f),
			new Vector2(-0.117f, -0.028f),
			new Vector2(0.067f, -0.04f),
			new Vector2(0.319f, -0.094f),
			new Vector2(0.325f, 0.0125f),
			new Vector2(0.176f, 0.055f),
			new Vector2(0.006f, 0.082f),
			new Vector2(-0.158f, 0.1085f)
		},
		new Vector2[]{
			new Vector2(-0.398f, -0.2985f),
			new Vector2(-0.246f, -0.352f),
			new Vector2(-0.076f, -0.319f),
			new Vector2(0.064f, -0.255f),
			new Vector2(0.232f, -0.235f),
			new Vector2(0.369f, -0.18f),
			new Vector2(0.3252f, -0.07f),
			new Vector2(0.13f, -0.1085f),
			new Vector2(-0.057f, -0.1665f),
			new Vector2(-0.264f, -0.199f),
			new Vector2(-0.351f, -0.109f),
			new Vector2(-0.143f, -0.052f),
			new Vector2(0.1f, -0.018f),
			new Vector2(0.054f, 0.097f),
			new Vector2(0.139f, 0.1789f)
		}
	};
	
    /// <summary>
    /// Caches scene nodes and prefabs before Start runs, and syncs the background music with the
    /// BGM setting: "N" stops it; otherwise it is started if it is not already playing.
    /// </summary>
    void Awake()
    {
        m_trnfRoot = transform;
		
		m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");
		m_trnfGrid = m_trnfRoot.Find("Camera/AreaPanel/Grid");
		m_trnfCmr = m_trnfRoot.Find("Camera");
		
		m_trnfPvp = m_trnfRoot.Find("PanelPvp");
		m_trnfPvpGrid = m_trnfPvp.Find("Bg/Sprite/TabSprite2/Panel/Grid");
		// The arena hero list is a reuse grid that builds PvPCell views for PvPCellData entries.
		m_pvpGrid = m_trnfPvpGrid.GetComponent<UIReuseGrid>();
		m_pvpGrid.m_CellType = typeof(PvPCell);
		
		m_trnfItemPrf = Resources.Load("Item", typeof(Transform)) as Transform;
		
		m_trnfPvpRewdPrf = Resources.Load("PvpRewardItem", typeof(Transform)) as Transform;
		m_trnfPvpRankPrf = Resources.Load("PvpRankItem", typeof(Transform)) as Transform;
		
		m_trnfChrShdwPrf = Resources.Load("CharShadow", typeof(Transform)) as Transform;
		
		// Atlas bundle for the world map and the area boards. DisplayAreaInfo loads the UIMapNN
		// atlases from it.
		m_bundleMap = CGameProxy.Instance.GetAssetBundle("AreaMap.unity3d");
		
		if ( CGameProxy.Instance.BGM == "N" ) {
			GameObject.Find("GameController").audio.Stop();
		} else if ( !GameObject.Find("GameController").audio.isPlaying ) {
			GameObject.Find("GameController").audio.Play();
		}
    }

	/// <summary>
	/// Loads bundle assets, subscribes to proxy events, then draws the current state. The
	/// subscriptions come before the first UpdateResourceHandler and GameProxyCall calls, so
	/// replies to the requests made here reach their handlers.
	/// </summary>
	void Start()
	{
		UISprite sprtWorld = m_trnfRoot.Find("PanelWorld/Sprite").GetComponent<UISprite>();
		sprtWorld.atlas = (m_bundleMap.Load("UIWorldMap", typeof(UIAtlas)) as UIAtlas);
		sprtWorld.spriteName = "worldmap";
		
		AssetBundle bundleEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		
		m_trnfRsltPrf = (bundleEff.Load("free_treasure_box_FX", typeof(Transform)) as Transform);
		
		AssetBundle bundleSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		
		m_auEnterDg = (bundleSnd.Load("001_main_enterdg_001", typeof(AudioClip)) as AudioClip);
		m_auPss = (bundleSnd.Load("001_main_passive_001", typeof(AudioClip)) as AudioClip);
		m_auKeyRewd = (bundleSnd.Load("001_main_keyopenbox_001", typeof(AudioClip)) as AudioClip);
		
		m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");
		
        //연동처리
        CGameProxy.Instance.UpdateResource += new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
		// Each += here has a matching -= in OnDestroy, because the handlers touch scene objects
		// that are destroyed along with this component.
		CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
		CGameProxy.Instance.UpdatePostBox += new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);
		//PVP
		CGameProxy.Instance.GetPvpInfoFinish += new CGameProxy.GetPvpInfoFinishDelegate(GetPvpInfoFinishHandler);
        CGameProxy.Instance.GetPvpHeroListFinish += new CGameProxy.GetPvpHeroListFinishDelegate(GetPvpHeroListFinishHandler);
		CGameProxy.Instance.GetPvpRewardsListFinish += new CGameProxy.GetPvpRewardsListFinishDelegate(GetPvpRewardsListFinishHandler);
		CGameProxy.Instance.GetPvpRankingListFinish += new CGameProxy.GetPvpRankingListFinishDelegate(GetPvpRankingListFinishHandler);
		CGameProxy.Instance.RemovePvpDeckFinish += new CGameProxy.RemovePvpDeckFinishDelegate(RemovePvpDeckFinishHandler);
		CGameProxy.Instance.ChangePvpDeckFinish += new CGameProxy.ChangePvpDeckFinishDelegate(ChangePvpDeckFinishHandler);
		//튜토리얼
		CGameProxy.Instance.UpdGuideFinish += new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);
		//던전
		CGameProxy.Instance.GetRulerInfoFinish += new CGameProxy.GetRulerInfoFinishDelegate(GetRulerInfoFinishHandler);
		//자유전투
		CGameProxy.Instance.GetFreeBattleInfoFinish += new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
		//키보상
		CGameProxy.Instance.SelectKeyRewardFinish += new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);
		//동기화
		UpdateResourceHandler();
		
		m_nPosA = CGameProxy.Instance.MapCharacterPos / 100;
		m_nPosD = CGameProxy.Instance.MapCharacterPos % 100;
				
		// Starts the map slide and the ruler request. The area board itself is drawn when the
		// slide finishes.
		GameProxyCall();
		
		// While guide flag 2 is "N", the tutorial runs. OpenDungeonPopup sends UpdGuide(2) the
		// first time the popup opens under that flag.
		if ( CGameProxy.Instance.Guides[2] == "N" ) {
			OpenGuide();
		}
		
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
	
	/// <summary>
	/// Detaches the handlers Start attached. Removing a newly built delegate works because
	/// delegates to the same method on the same object compare equal. The null check covers
	/// teardown after the proxy instance is gone.
	/// </summary>
	void OnDestroy()
	{
		if ( CGameProxy.Instance != null ) {
			CGameProxy.Instance.SelectKeyRewardFinish -= new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);
			CGameProxy.Instance.GetFreeBattleInfoFinish -= new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
			CGameProxy.Instance.GetRulerInfoFinish -= new CGameProxy.GetRulerInfoFinishDelegate(GetRulerInfoFinishHandler);
			CGameProxy.Instance.UpdGuideFinish -= new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);
			CGameProxy.Instance.ChangePvpDeckFinish -= new CGameProxy.ChangePvpDeckFinishDelegate(ChangePvpDeckFinishHandler);
			CGameProxy.Instance.RemovePvpDeckFinish -= new CGameProxy.RemovePvpDeckFinishDelegate(RemovePvpDeckFinishHandler);
			CGameProxy.Instance.GetPvpRankingListFinish -= new CGameProxy.GetPvpRankingListFinishDelegate(GetPvpRankingListFinishHandler);
			CGameProxy.Instance.GetPvpRewardsListFinish -= new CGameProxy.GetPvpRewardsListFinishDelegate(GetPvpRewardsListFinishHandler);
			CGameProxy.Instance.GetPvpHeroListFinish -= new CGameProxy.GetPvpHeroListFinishDelegate(GetPvpHeroListFinishHandler);
			CGameProxy.Instance.GetPvpInfoFinish -= new CGameProxy.GetPvpInfoFinishDelegate(GetPvpInfoFinishHandler);
			CGameProxy.Instance.UpdatePostBox -= new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);
			CGameProxy.Instance.UpdateMessage -= new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
			CGameProxy.Instance.UpdateResource -= new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
		}
	}
	
	#region World
	
	/// <summary>
	/// Rebuilds the board for m_nSelAreaIdx: header, arrow buttons, background atlas, arena and
	/// free-battle gates, each dungeon slot's lock state and tap handler, and the leader model. It
	/// then fades the board in.
	/// </summary>
	public void DisplayAreaInfo()
	{
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
		
		Transform trnfHeadr = m_trnfRoot.Find("Header/AreaName");
		UILabel lblAreaNm = trnfHeadr.Find("Label").GetComponent<UILabel>();
		
		lblAreaNm.text = areaVO.AreaName;
		
		// The header shows m_nSelAreaIdx + 3 of its seven stars, and S1's x offset is -0.043 *
		// (index + 2). For area index 0 that means 3 stars, with S1 at -0.086.
		for ( int i = 0; i < 7; i++ ) {
			Transform trnfStr = trnfHeadr.Find("S" + (i + 1));
			
			if ( i == 0 ) {
				UIAnchor uiAnc = trnfStr.GetComponent<UIAnchor>();
				uiAnc.relativeOffset = new Vector2(-0.043f * (m_nSelAreaIdx + 2), -0.79f);
			}
			
			if ( i < m_nSelAreaIdx + 3 ) {
				trnfStr.gameObject.SetActive(true);
			} else {
				trnfStr.gameObject.SetActive(false);
			}
		}
		
		trnfHeadr.Find("Sprite/Label").GetComponent<UILabel>().text = string.Format("Region {0}", areaVO.AreaCode);
		
		// The left arrow is hidden for area code 1, and the right arrow for the last area in the
		// list.
		if ( areaVO.AreaCode == 1 ) {
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(true);
		}
		
		if ( CGameProxy.Instance.AreaAllList[CGameProxy.Instance.AreaAllList.Count - 1].AreaCode == areaVO.AreaCode ) {
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(true);
		}
			
		UISprite sprtBg = m_trnfRoot.Find("PanelWindow/DungeonBg").GetComponent<UISprite>();
		// Atlas and sprite names use two-digit numbers; for example, index 0 gives UIMap01 and
		// Area01.
		sprtBg.atlas = (m_bundleMap.Load("UIMap" + (m_nSelAreaIdx + 1).ToString("0#"), typeof(UIAtlas)) as UIAtlas);
		sprtBg.spriteName = "Area" + (m_nSelAreaIdx + 1).ToString("0#");
		
		sprtBg.transform.localPosition = new Vector3(m_v2ArrMapBg[m_nSelAreaIdx].x, m_v2ArrMapBg[m_nSelAreaIdx].y, 0);
		
		// The previous leader model is destroyed at once, so only the one created below exists
		// afterwards.
		if ( m_trnfChar != null ) {
			DestroyImmediate(m_trnfChar.gameObject);
		}
		
		// Gates from an earlier draw are named "pvp" and "free" so they can be found and removed
		// here before new ones are made.
		Transform trnfPvpTmpl1 = sprtBg.transform.Find("pvp");
		
		if ( trnfPvpTmpl1 != null ) {
			Destroy(trnfPvpTmpl1.gameObject);
		}
		
		Transform trnfPfbTmpl2 = sprtBg.transform.Find("free");
		
		if ( trnfPfbTmpl2 != null ) {
			Destroy(trnfPfbTmpl2.gameObject);
		}
		
#region Area Level Gate
		// Gate prefabs pvp_NN and free_NN are loaded per area, parented to the board, scaled and
		// anchored to it.
		Transform trnfTmp1 = Instantiate(Resources.Load("pvp_" + (m_nSelAreaIdx + 1).ToString("0#"), typeof(Transform)), sprtBg.transform.position, Quaternion.identity) as Transform;
		trnfTmp1.name = "pvp";
		trnfTmp1.parent = sprtBg.transform;
		trnfTmp1.localScale = new Vector3(640, 640, 640);
		trnfTmp1.GetComponent<UIAnchor>().container = sprtBg.transform.gameObject;
		
		Transform trnfTmp2 = Instantiate(Resources.Load("free_" + (m_nSelAreaIdx + 1).ToString("0#"), typeof(Transform)), sprtBg.transform.position, Quaternion.identity) as Transform;
		trnfTmp2.name = "free";
		trnfTmp2.parent = sprtBg.transform;
		trnfTmp2.localScale = new Vector3(640, 640, 640);
		trnfTmp2.GetComponent<UIAnchor>().container = sprtBg.transform.gameObject;
		
		// Area index 0 gates are always clickable and keep the prefab's lock look. Later areas
		// unlock once CurrentAreaNum reaches index*100 + 15; for example, area index 2 needs 215,
		// which is dungeon 15 of area code 2 in the area*100 + dungeon scheme used below.
		if ( m_nSelAreaIdx == 0 ) {
			EventDelegate.Add(trnfTmp1.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(OpenAreaPvp));
			EventDelegate.Add(trnfTmp2.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(OpenFreeBattle));
		} else if ( CGameProxy.Instance.CurrentAreaNum >= m_nSelAreaIdx * 100 + 15 ) {
			EventDelegate.Add(trnfTmp1.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(OpenAreaPvp));
			EventDelegate.Add(trnfTmp2.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(OpenFreeBattle));
			
			trnfTmp1.Find("lock").gameObject.SetActive(false);
			trnfTmp1.Find("ff_fx_01").gameObject.SetActive(true);
			trnfTmp1.Find("ff_fx_02").gameObject.SetActive(true);
			
			trnfTmp2.Find("lock").gameObject.SetActive(false);
			trnfTmp2.Find("ff_fx_01").gameObject.SetActive(true);
			trnfTmp2.Find("ff_fx_02").gameObject.SetActive(true);
		} else {
			trnfTmp1.Find("lock").gameObject.SetActive(true);
			trnfTmp1.Find("ff_fx_01").gameObject.SetActive(false);
			trnfTmp1.Find("ff_fx_02").gameObject.SetActive(false);
			
			trnfTmp2.Find("lock").gameObject.SetActive(true);
			trnfTmp2.Find("ff_fx_01").gameObject.SetActive(false);
			trnfTmp2.Find("ff_fx_02").gameObject.SetActive(false);
		}
#endregion
		
		// Slots D01 onward are reused across redraws, so the tap handler is removed first and
		// added back only for open slots. Without the removal, a slot could fire twice or stay
		// tappable after it locks.
		for ( int i = 0; i < areaVO.DungeonList.Count; i++ ) {
			Transform trnfDgn = sprtBg.transform.Find("D" + (i + 1).ToString("0#"));
			
			UIEventTrigger uiEvt = trnfDgn.GetComponent<UIEventTrigger>();
			EventDelegate.Remove(uiEvt.onClick, new EventDelegate.Callback(SelectDungeonHandler));
			
			UIAnchor uiAnc = trnfDgn.GetComponent<UIAnchor>();
			uiAnc.relativeOffset = new Vector2(m_v2ArrDgnPos[m_nSelAreaIdx][i].x, m_v2ArrDgnPos[m_nSelAreaIdx][i].y);
			
			// The dungeon code combines area and dungeon, so it can be compared with
			// CurrentAreaNum; for example, area 2 dungeon 5 gives 205.
			int nDgnCd = areaVO.AreaCode * 100 + areaVO.DungeonList[i].DungeonCode;
			
			// A slot at or below CurrentAreaNum is open and has no "new" badge.
			if ( CGameProxy.Instance.CurrentAreaNum >= nDgnCd ) {
				trnfDgn.GetComponent<UISprite>().spriteName = "blank";
				
				trnfDgn.Find("NewImg").gameObject.SetActive(false);
				trnfDgn.Find("Sprite").gameObject.SetActive(false);
				
				EventDelegate.Add(uiEvt.onClick, new EventDelegate.Callback(SelectDungeonHandler));
			} else if ( i == 0 ) {
				if ( CGameProxy.Instance.CurrentAreaNum == 0 && m_nSelAreaIdx == 0 ) {
					// 시작 던전
					trnfDgn.GetComponent<UISprite>().spriteName = "blank";
					
					trnfDgn.Find("NewImg").gameObject.SetActive(true);
					
					EventDelegate.Add(uiEvt.onClick, new EventDelegate.Callback(SelectDungeonHandler));
				} else if ( m_nSelAreaIdx > 0 && CGameProxy.Instance.CurrentAreaNum == m_nSelAreaIdx * 100 + 15 ) {
					// 시작 던전
					trnfDgn.GetComponent<UISprite>().spriteName = "blank";
					
					trnfDgn.Find("NewImg").gameObject.SetActive(true);
					
					EventDelegate.Add(uiEvt.onClick, new EventDelegate.Callback(SelectDungeonHandler));
				} else {
					trnfDgn.GetComponent<UISprite>().spriteName = "button_lock";
					
					trnfDgn.Find("NewImg").gameObject.SetActive(false);
					trnfDgn.Find("Sprite").gameObject.SetActive(false);
				}
			} else if ( nDgnCd == CGameProxy.Instance.CurrentAreaNum + 1 ) {
				trnfDgn.GetComponent<UISprite>().spriteName = "blank";
				
				trnfDgn.Find("NewImg").gameObject.SetActive(true);
				
				EventDelegate.Add(uiEvt.onClick, new EventDelegate.Callback(SelectDungeonHandler));
			} else {
				trnfDgn.GetComponent<UISprite>().spriteName = "button_lock";
				
				trnfDgn.Find("NewImg").gameObject.SetActive(false);
				trnfDgn.Find("Sprite").gameObject.SetActive(false);
			}
			
			// The leader is spawned only on an open ("blank") slot that matches the saved map
			// position, and only if team slot 0 has a hero. It stays inactive until
			// FinishDungeonBgAlpha shows it.
			if ( m_nPosA == m_nSelAreaIdx + 1 && trnfDgn.GetComponent<UISprite>().spriteName == "blank" && m_nPosD == areaVO.DungeonList[i].DungeonCode && CGameProxy.Instance.TeamList[0]!=null) {
				m_trnfChar = Instantiate(CGameProxy.Instance.TeamList[0].CharacterPrefab, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
				m_trnfChar.gameObject.SetActive(false);
				
				m_trnfChar.parent = trnfDgn;
				m_trnfChar.localScale = new Vector3(70, 70, 70);
				m_trnfChar.localEulerAngles = new Vector3(0, 180, 0);
				m_trnfChar.localPosition = new Vector3(0, 0, -100);
				
				m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
			}
		}
		
		sprtBg.transform.gameObject.SetActive(true);
		
		// Each redraw restarts a 0.5 s fade from transparent to opaque.
		TweenAlpha twAlpha = sprtBg.transform.GetComponent<TweenAlpha>();
		twAlpha.duration = 0.5f;
		twAlpha.from = 0;
		twAlpha.to = 1;
		twAlpha.ResetToBeginning();
		twAlpha.enabled = true;
		
		// One-time notice: the flag is cleared after showing, so later redraws skip it.
		if ( CGameProxy.Instance.Achieve30Yn == "Y" ) {
			Alert("Congratulation!\n\nThe max level reward has been\nsent to your mail box.");
			
			CGameProxy.Instance.Achieve30Yn = "N";
		}
	}
	
	/// <summary>
	/// Shows the hidden leader, starts its move animation and turns it toward the next slot.
	/// </summary>
	public void FinishDungeonBgAlpha()
	{
		if ( m_trnfChar != null ) {
			m_trnfChar.gameObject.SetActive(true);
			
			Animator animChar = m_trnfChar.GetComponent<Animator>();
			animChar.SetBool("IsMove", true);
			
			Transform trnfP = m_trnfChar.parent;
			
			// Reads the slot number from the last two characters of the parent's name, so "D07"
			// gives 7. Slot 15 has no next slot, so it keeps its initial facing.
			int nSelDgnCd = int.Parse(trnfP.name.Substring(trnfP.name.Length - 2));
			
			if ( nSelDgnCd < 15 ) {
				
				Transform trnfDngBg = m_trnfRoot.Find("PanelWindow/DungeonBg");
				
				Transform trnfTrgP = trnfDngBg.Find("D" + (nSelDgnCd + 1).ToString("0#"));
				
					float w = trnfTrgP.localPosition.x - trnfP.localPosition.x;
					float h = trnfTrgP.localPosition.y - trnfP.localPosition.y;
				
				// The yaw is 90 - atan2(h, w) in degrees. A target straight to the right gives 90,
				// straight up gives 0, and straight to the left gives -90.
				m_trnfChar.localEulerAngles = new Vector3(0, 90 - Mathf.Atan2(h, w) * (180 / Mathf.PI), 0);
			}
		}
	}
	
	/// <summary>
	/// Tap handler for an open slot. It reads the dungeon code from the tapped object's name ("D12"
	/// gives 12) and opens the popup.
	/// </summary>
	private void SelectDungeonHandler()
	{
		var trnfSelDgn = UIEventTrigger.current.GetComponent<UISprite>();
		
		if ( trnfSelDgn.spriteName == "DungeonLockSlot" ) {
			return;
		}
		
		m_nDgnCd = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 2));
		
		OpenDungeonPopup();
	}
		
	/// <summary>
	/// Tutorial path that opens dungeon 1 of the selected area without a tap.
	/// </summary>
	public void SelectDungeonInGuide()
	{
		m_nDgnCd = 1;
		
		OpenDungeonPopup();
	}
	
	/// <summary>
	/// Moves to the next area, wrapping from the last index back to 0, hides the board and slides
	/// the world map. The DisplayAreaInfo callback that SetDungeonInfo put on this same tween is
	/// still attached, so the board redraws when the slide ends.
	/// </summary>
	public void GoNextArea()
	{
		m_nSelAreaIdx++;
		
		if ( m_nSelAreaIdx >= CGameProxy.Instance.AreaAllList.Count ) {
			m_nSelAreaIdx = 0;
		}
		
		m_trnfRoot.Find("PanelWindow/DungeonBg").gameObject.SetActive(false);
		
		if ( m_nSelAreaIdx == CGameProxy.Instance.AreaAllList.Count - 1 ) {
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(true);
		}
		
		TweenPosition twPos = m_trnfRoot.Find("PanelWorld").GetComponent<TweenPosition>();
		twPos.duration = 0.5f;
		twPos.from = new Vector3(twPos.transform.localPosition.x, twPos.transform.localPosition.y, twPos.transform.localPosition.z);
		twPos.to = new Vector3(m_v2ArrMapPos[m_nSelAreaIdx].x * -1 - 360, m_v2ArrMapPos[m_nSelAreaIdx].y + 640);
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}
	
	/// <summary>
	/// Mirror of GoNextArea: it wraps from below 0 to the last index and updates the left arrow
	/// instead of the right one.
	/// </summary>
	public void GoPrevArea()
	{
		m_nSelAreaIdx--;
		
		if ( m_nSelAreaIdx < 0 ) {
			m_nSelAreaIdx = CGameProxy.Instance.AreaAllList.Count - 1;
		}
		
		if ( m_nSelAreaIdx == 0 ) {
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(true);
		}
		
		m_trnfRoot.Find("PanelWindow/DungeonBg").gameObject.SetActive(false);
		
		TweenPosition twPos = m_trnfRoot.Find("PanelWorld").GetComponent<TweenPosition>();
		twPos.duration = 0.5f;
		twPos.from = new Vector3(twPos.transform.localPosition.x, twPos.transform.localPosition.y, twPos.transform.localPosition.z);
		twPos.to = new Vector3(m_v2ArrMapPos[m_nSelAreaIdx].x * -1 - 360, m_v2ArrMapPos[m_nSelAreaIdx].y + 640);
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}
	
	/// <summary>
	/// Requests ruler data. The reply arrives in GetRulerInfoFinishHandler.
	/// </summary>
	private void GetRulerInfo()
	{
		CGameProxy.Instance.GetRulerInfo();
	}
	
	/// <summary>
	/// Moves the "Sprite" marker from the old dungeon slot to the new one. The old marker is hidden
	/// whenever nOldAreaCd &gt; 0, but the new one is shown only when its area is the one on
	/// screen. A code of 0 skips its step.
	/// </summary>
	private void GetRulerInfoFinishHandler(int nOldAreaCd, int nOldDgnCd, int nAreaCd, int nDgnCd)
	{
		UISprite sprtBg = m_trnfRoot.Find("PanelWindow/DungeonBg").GetComponent<UISprite>();
		sprtBg.transform.localPosition = new Vector3(m_v2ArrMapBg[m_nSelAreaIdx].x, m_v2ArrMapBg[m_nSelAreaIdx].y, 0);
		
		Debug.Log("GetRulerInfoFinishHandler" + sprtBg.transform.localPosition);
		
		if ( nOldAreaCd > 0 ) {
			Transform trnfDgn = sprtBg.transform.Find("D" + nOldDgnCd.ToString("0#"));
			
			trnfDgn.Find("Sprite").gameObject.SetActive(false);
		}
		
		if ( nAreaCd > 0 && m_nSelAreaIdx == nAreaCd - 1 ) {
			Transform trnfDgn = sprtBg.transform.Find("D" + nDgnCd.ToString("0#"));
			
			trnfDgn.Find("Sprite").gameObject.SetActive(true);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Escape acts as back. The loading timer runs only while Panel/Loading is active; GoFreeBattle
	/// is what shows that panel.
	/// </summary>
	private void Update()
	{
		if ( Input.GetKeyDown(KeyCode.Escape) ) {
			PrevScene();
		}
		
		if ( !m_bLoadingDungeon && m_trnfRoot.Find("Panel/Loading").gameObject.activeSelf ) {
			m_fLoadingPlaySec += Time.deltaTime;
		}
		
		// Once the time is over the limit, the pause is repeated every frame.
		if ( m_fLoadingPlaySec > m_fLoadingPlayLimitSec ) {
			GameObject.Find("GameController").audio.Pause();
		}
	}

	private void GameProxyCall()
	{
		SetDungeonInfo(CGameProxy.Instance.AreaAllList);
	}
	
	/// <summary>
	/// Turns the alert panel into a yes/no prompt: Button230 is hidden, No closes the prompt and
	/// Yes goes to the team scene. Scene 7 lets Escape close it.
	/// </summary>
	public void ConfirmTeam()
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		
		UILabel lblMsg = trnfSpr.Find("Label").GetComponent<UILabel>();
		lblMsg.text = "Please form a team to enter the dungeon. Would you like to do it now?";
		
		trnfSpr.Find("Button230").gameObject.SetActive(false);
		
		trnfSpr.Find("ButtonNo").gameObject.SetActive(true);
		
		UIButton uiBtNo = trnfSpr.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiBtNo.onClick, new EventDelegate.Callback(CloseConfirmTeam));
		
		trnfSpr.Find("ButtonYes").gameObject.SetActive(true);
		
		UIButton uiBtYes = trnfSpr.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiBtYes.onClick, new EventDelegate.Callback(GoTeam));
		
		trnfSpr.parent.parent.gameObject.SetActive(true);
		
		m_nScene = 7;
	}
	
	/// <summary>
	/// Restores the plain alert layout and removes both handlers so that a later Alert's buttons
	/// don't carry them, then sets the scene back to 0.
	/// </summary>
	public void CloseConfirmTeam()
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		
		trnfSpr.Find("Button230").gameObject.SetActive(true);
		
		trnfSpr.Find("ButtonNo").gameObject.SetActive(false);
		trnfSpr.Find("ButtonYes").gameObject.SetActive(false);
		
		trnfSpr.parent.parent.gameObject.SetActive(false);
		
		UIButton uiBtNo = trnfSpr.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtNo.onClick, new EventDelegate.Callback(CloseConfirmTeam));
		
		UIButton uiBtYes = trnfSpr.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtYes.onClick, new EventDelegate.Callback(GoTeam));
		
		m_nScene = 0;
	}
	
	/// <summary>
	/// Fills the dungeon popup for m_nSelAreaIdx and m_nDgnCd. The ruler details and mercenaries
	/// are filled later by GetRulerOfDungeonHandler, which is also what shows the panel.
	/// </summary>
	public void OpenDungeonPopup()
	{
		// All three team slots must be filled; any empty slot sends the player to the team prompt
		// instead.
		for ( int i = 0; i < 3; i++ ) {
			if ( CGameProxy.Instance.TeamList[i] == null ) {
				ConfirmTeam();
				return;
			}
		}
		
		m_nScene = 1;
		
		// The handler is subscribed before the request so the reply is caught. It unsubscribes
		// itself, so each opening receives one reply.
		CGameProxy.Instance.RulerOfDungeonFinish += new CGameProxy.RulerOfDungeonFinishDelegate(GetRulerOfDungeonHandler);
		CGameProxy.Instance.GetRulerOfDungeon(m_nSelAreaIdx + 1, m_nDgnCd);
		
		CAreaVO areaVO = CGameProxy.Instance.GetArea(m_nSelAreaIdx + 1);
		CDungeonVO dgnVO = areaVO.GetDungeon(m_nDgnCd);
		
		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo");
		Transform trnfSpr = trnfPnl.Find("Bg/Sprite");
		
		UILabel lblName = trnfSpr.Find("DgnName").GetComponent<UILabel>();
		lblName.text = dgnVO.DungeonName;
		
		UILabel lblItemDes = trnfSpr.Find("ItemDes").GetComponent<UILabel>();
		lblItemDes.text = "Select the boost items.";
		
		// boss monster
		string sBossInfo = dgnVO.GetBossMonster();

		// The boss entry is ':'-separated. Field 0 is the sprite name, and field 2 is parsed as an
		// int.
		string[] sArrBossInfo = sBossInfo.Split(new char[]{':'});

		Transform trnfBoss = trnfSpr.Find("Boss/Charc");
		DisplayMonster(trnfBoss, sArrBossInfo[0], int.Parse(sArrBossInfo[2]));

		// 일반 몬스터
		Transform trnfGrd = trnfSpr.Find("Panel/Grid");
		UIGrid uiGrd = trnfGrd.GetComponent<UIGrid>();

		UIPanel uiPlPnl = trnfSpr.Find("Panel").GetComponent<UIPanel>();
		
		// Resets the scroll panel's position and clip offset so that an earlier scroll does not
		// carry over.
		uiPlPnl.transform.localPosition = new Vector3(-39f, 157f, 0f);

		uiPlPnl.clipOffset = new Vector2(0f, 0f);

		List<string> lstMst = dgnVO.GetMonsterList();

		// All ten monster slots are hidden first; the next loop shows only the slots it uses.
		for ( int i = 0; i < 10; i++ ) {

			Transform trnfMst = trnfGrd.Find("M" + (i + 1).ToString("0#"));

			trnfMst.gameObject.SetActive(false);

		}

		// h counts the distinct monsters shown, and an entry whose name (field 0) appeared earlier
		// in the list is skipped. So [A, B, A, C] fills M01=A, M02=B, M03=C. Only the first ten
		// list entries are read.
		int h = 0;

		for ( int i = 0; i < 10; i++ ) {
			
			Transform trnfMst = trnfGrd.Find("M" + (h + 1).ToString("0#"));

			if ( i < lstMst.Count ) {

				string[] sArr = lstMst[i].Split(new char[]{':'});

				bool bExist = false;

				for ( int j = 0; j < i; j++ ) {
					string[] sDst = lstMst[j].Split(new char[]{':'});

					if ( sDst[0] == sArr[0] ) {
						bExist = true;
						break;
					}	
				}

				if ( !bExist ) {
					trnfMst.gameObject.SetActive(true);
				
					Transform trnfMst2 = trnfMst.Find("Charc");
					DisplayMonster(trnfMst2, sArr[0], int.Parse(sArr[2]));
				
					h++;
				}
			}

		}
		
		Transform trnf = trnfSpr.Find("TimeAttack/TmAtk");

		// Converts seconds to mm:ss; for example, 125 gives 02:05.
		trnf.GetComponent<UILabel>().text = (dgnVO.TimeAttack / 60).ToString("0#") + ":" + (dgnVO.TimeAttack % 60).ToString("0#");
		
		// If the saved boost selection costs more than the current gold, every selection is
		// cleared before the panel shows it.
		int nGold = 0;
		for ( int i = 0; i < 5; i++ ) {
			if ( CGameProxy.Instance.PassiveItemList[i].IsUse ) {
				nGold += CGameProxy.Instance.PassiveItemList[i].Price;
			}
		}

		// Gold Check
		if (CGameProxy.Instance.CurrentGold < nGold)
		{
			for (int i = 0; i < 5; i++)
			{
				CGameProxy.Instance.PassiveItemList[i].IsUse = false;
			}
		}

		// Rebuilt from the selections left after the gold check. TogglePassiveItem adjusts it from
		// here on.
		m_nPssItemGold = 0;
		
		for ( int i = 0; i < 5; i++ ) {
			Transform trnfPss = trnfSpr.Find("PassiveItem" + (i + 1));
			
			// With the "###,###" format, a price of 0 renders as an empty string.
			trnfPss.Find("Sprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PassiveItemList[i].Price.ToString("###,###");
			
			if ( CGameProxy.Instance.PassiveItemList[i].IsUse ) {
				trnfPss.Find("Check").gameObject.SetActive(true);
				
				m_nPssItemGold += CGameProxy.Instance.PassiveItemList[i].Price;
			} else {
				trnfPss.Find("Check").gameObject.SetActive(false);
			}
		}
				
		if ( CGameProxy.Instance.PassiveItemList[4].IsUse ) {
			Transform trnfp = trnfSpr.Find("TimeAttack/ItemTm");

			// Shows item 5's bonus time as mm:ss; for example, a Value of 90 gives (+01:30).
			trnfp.GetComponent<UILabel>().text = "(+" + ((int)(CGameProxy.Instance.PassiveItemList[4].Value / 60f)).ToString("0#") + ":" + (CGameProxy.Instance.PassiveItemList[4].Value % 60f).ToString("0#") + ")";
		} else {
			Transform trnfp = trnfSpr.Find("TimeAttack/ItemTm");

			trnfp.GetComponent<UILabel>().text = "(00:00)";
		}

		Transform trnfItemPrice = trnfSpr.Find("ItemPrice/Price");
		
		trnfItemPrice.GetComponent<UILabel>().text = m_nPssItemGold.ToString("#,##0");

		#region Guides
		// Under guide flag "N", the click hint is shown and UpdGuide(2) is sent. Otherwise the
		// hint is hidden.
		if ( CGameProxy.Instance.Guides[2] == "N" ) {
			Transform trnfPnlDgn = trnfSpr.Find("Click");
			
			trnfPnlDgn.gameObject.SetActive(true);
			CGameProxy.Instance.UpdGuide(2);
		} else {
			Transform trnfPnlDgn = trnfSpr.Find("Click");
			trnfPnlDgn.gameObject.SetActive(false);
		}
		#endregion
	}
	
	/// <summary>
	/// Toggles boost item N from a trigger whose name ends in N, so "PassiveItem3" gives index 2.
	/// Deselecting subtracts the price. Selecting is refused with an alert when the running total
	/// plus the price exceeds CurrentGold; for example, gold 500 with a total of 300 refuses a
	/// price of 250.
	/// </summary>
	public void TogglePassiveItem()
	{
		Debug.Log(UIEventTrigger.current.name);
		
		Transform trnfSpr = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite");
		
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		
		PlaySound(2);
		
		Transform trnfPss = trnfSpr.Find("PassiveItem" + (nIdx + 1));
		
		if ( CGameProxy.Instance.PassiveItemList[nIdx].IsUse ) {
			CGameProxy.Instance.PassiveItemList[nIdx].IsUse = false;
			
			trnfPss.Find("Check").gameObject.SetActive(false);
			
			m_nPssItemGold -= CGameProxy.Instance.PassiveItemList[nIdx].Price;
			trnfSpr.Find("ItemPrice/Price").GetComponent<UILabel>().text = m_nPssItemGold.ToString("#,##0");
			
			if ( nIdx == 4 ) {
				trnfSpr.Find("TimeAttack/ItemTm").GetComponent<UILabel>().text = "(00:00)";
			}
		} else {
			if ( CGameProxy.Instance.CurrentGold < m_nPssItemGold + CGameProxy.Instance.PassiveItemList[nIdx].Price ) {
				Debug.Log(CGameProxy.Instance.Gold + ":" + (m_nPssItemGold + CGameProxy.Instance.PassiveItemList[nIdx].Price));
				
				Alert("Not enough Golds.");
				
				return;
			}
			
			CGameProxy.Instance.PassiveItemList[nIdx].IsUse = true;
			
			trnfPss.Find("Check").gameObject.SetActive(true);
			m_nPssItemGold += CGameProxy.Instance.PassiveItemList[nIdx].Price;
			trnfSpr.Find("ItemPrice/Price").GetComponent<UILabel>().text = m_nPssItemGold.ToString("#,##0");
			
			if ( nIdx == 4 ) {
				trnfSpr.Find("TimeAttack/ItemTm").GetComponent<UILabel>().text = "(+01:00)";
			}
		}
		
		trnfSpr.Find("ItemDes").GetComponent<UILabel>().text = CGameProxy.Instance.PassiveItemList[nIdx].Description;
	}
	
	/// <summary>
	/// Shows a message and sets m_nScene to 99, so Escape is ignored until CloseAlert restores the
	/// saved value.
	/// </summary>
	public void Alert(string sMsg)
	{
		Debug.Log("Alert : " + sMsg);
		
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(true);
		
		UILabel lblMsg = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lblMsg.text = sMsg;
		
		m_nOldScene = m_nScene;
		m_nScene = 99;
	}
	
	/// <summary>
	/// Restores the state saved by Alert and moves the leader model back to its slot position (0,
	/// 0, -100).
	/// </summary>
	public void CloseAlert()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(false);

		m_nScene = m_nOldScene;
		
		if ( m_trnfChar != null ) {
			m_trnfChar.localPosition = new Vector3(0, 0, -100);
		}
	}
	
	/// <summary>
	/// Picks the atlas from the first three characters of the monster name (UICharacter plus that
	/// prefix) and uses the full name as the sprite.
	/// </summary>
	private void DisplayMonster(Transform tranfBoss, string sMonNm, int nEnchMax)
	{
		UISprite charImg = tranfBoss.GetComponent<UISprite>();
		charImg.atlas = (Resources.Load("UICharacter" + sMonNm.Substring(0, 3), typeof(UIAtlas)) as UIAtlas);
		charImg.spriteName = sMonNm;
	}
	
	/// <summary>
	/// Account number of the dungeon's ruler from the last reply; GoRulerVisit visits it. A value
	/// of 0 or less shows the unoccupied layout.
	/// </summary>
	private long m_lnRulerNo;
	
	/// <summary>
	/// Second step of the dungeon popup. It shows the ruler (level from experience, play time) or
	/// an unoccupied placeholder, hides the challenge button when there is no ruler or the ruler is
	/// the player, loads the profile picture, fills the mercenaries and plays the open tweens.
	/// </summary>
	public void GetRulerOfDungeonHandler(long lnRulerNo, string sNickname, float dTm, string sImg, int nExpr)
	{
		CGameProxy.Instance.RulerOfDungeonFinish -= new CGameProxy.RulerOfDungeonFinishDelegate(GetRulerOfDungeonHandler);
		
		m_lnRulerNo = lnRulerNo;
		
		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite");

		Transform trnf1 = trnfPnl.Find("ROD");
		
		if ( lnRulerNo > 0 ) {
			trnf1.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel(nExpr)) + sNickname;

			// Play time is shown as mm:ss followed by two digits of fraction; for example, 75.38
			// gives 01:15 38.
			trnf1.Find("PlayTime").GetComponent<UILabel>().text = ((int)dTm / 60).ToString("0#") + ":" + ((int)dTm % 60).ToString("0#") + " " + (dTm - (int)dTm).ToString("N2").Split(new char[]{'.'})[1];

			// 본인 소유의 영토면 도전버튼 안보임
			if (lnRulerNo == CGameProxy.Instance.AccountNo)
			{
				trnf1.Find("Button").gameObject.SetActive(false);
			}
			else
			{
				trnf1.Find("Button").gameObject.SetActive(true);
			}
		} else {
			trnf1.Find("Nickname").GetComponent<UILabel>().text = "Unoccupied Dungeon";

			trnf1.Find("PlayTime").GetComponent<UILabel>().text = "00:00 00";
			
			trnf1.Find("Button").gameObject.SetActive(false);
		}

		// An empty image string keeps the default picture; otherwise the picture loads into the
		// texture asynchronously.
		if ( sImg == string.Empty ) {
			trnf1.Find("Texture").gameObject.SetActive(false);
			trnf1.Find("Image").gameObject.SetActive(true);
		} else {
			trnf1.Find("Texture").gameObject.SetActive(true);
			trnf1.Find("Image").gameObject.SetActive(false);
	
			UITexture uiTutr = trnf1.Find("Texture").GetComponent<UITexture>();
			StartCoroutine(LoadImage(uiTutr, sImg));
		}

		// Mercenary 0 is preselected into SelHero, and the grid lists the others, indices 1 to
		// Count - 1.
		Transform trnfGrid2 = trnfPnl.Find("PanelMerc/Grid");
		UIGrid uiGrid2 = trnfGrid2.GetComponent<UIGrid>();
			
		// 용병 기본 선택
		
		if ( CGameProxy.Instance.MercenaryList.Count > 0 ) {
			CGameProxy.Instance.SelectedMercenaryIndex = 0;
			Transform trnfSelHer = trnfPnl.Find("SelHero");
			trnfSelHer.gameObject.SetActive(true);
			
			DisplayHero(trnfSelHer.Find("Charc"), CGameProxy.Instance.MercenaryList[0], false);
			
			trnfPnl.Find("SelHero").gameObject.SetActive(true);
			trnfPnl.Find("NoHero").gameObject.SetActive(false);
		} else {
			CGameProxy.Instance.SelectedMercenaryIndex = -1;
			
			trnfPnl.Find("SelHero").gameObject.SetActive(false);
			trnfPnl.Find("NoHero").gameObject.SetActive(true);
		}

		// Existing grid rows are reused in order, and extra rows are made from the Item prefab at
		// 0.66 scale. Row names "M:NN" carry the mercenary index that SelectMercenary reads back.
		int nMrcSlotCnt = trnfGrid2.childCount;
		
		int nIdx = 0;

		for ( int i = 1; i < CGameProxy.Instance.MercenaryList.Count; i++ ) {
			Transform trnfPst = null;

			if ( nIdx < nMrcSlotCnt ) {
				trnfPst = trnfGrid2.GetChild(nIdx++);
			} else {
				trnfPst = Instantiate(m_trnfItemPrf, trnfGrid2.position, Quaternion.identity) as Transform;
				trnfPst.parent = trnfGrid2;
				trnfPst.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}
			
			trnfPst.name = "M:" + i.ToString("0#");
			
			Transform trnfCharc = trnfPst.Find("Charc");
			
			DisplayHero(trnfCharc, CGameProxy.Instance.MercenaryList[i], false);

			UIEventTrigger uiEvtHro = trnfPst.GetComponent<UIEventTrigger>();
			// Removing and then adding keeps exactly one handler on reused rows.
			EventDelegate.Remove(uiEvtHro.onClick, new EventDelegate.Callback(SelectMercenary));
			EventDelegate.Add(uiEvtHro.onClick, new EventDelegate.Callback(SelectMercenary));
		}
		
		// Surplus rows are destroyed from the end. With 3 rows and 2 mercenaries, one is listed
		// and 2 rows are removed. With no mercenaries, Max(..., 0) makes all 3 go.
		if ( nMrcSlotCnt > CGameProxy.Instance.MercenaryList.Count - 1 ) {
			int nDck1 = nMrcSlotCnt - Mathf.Max(CGameProxy.Instance.MercenaryList.Count - 1, 0);

			for ( int i = 0; i < nDck1; i++ ) {
				Transform trnfMtp = trnfGrid2.GetChild(nMrcSlotCnt - (i + 1));

				// DestroyImmediate is used so the grid already sees the rows gone when Reposition
				// runs just after.
				DestroyImmediate(trnfMtp.gameObject);
			}
		}

		uiGrid2.Reposition();
			
		Transform trnfDgnInfo = m_trnfRoot.Find("PanelDgnInfo");
		
		TweenScale twScl = trnfDgnInfo.GetComponent<TweenScale>();
		twScl.PlayForward();
		twScl.enabled = true;
		
		TweenAlpha twAlpha = trnfDgnInfo.GetComponent<TweenAlpha>();
		twAlpha.PlayForward();
		twAlpha.enabled = true;
		
		trnfDgnInfo.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Reads the index from a row name such as "M:03", records it as the selected mercenary and
	/// redraws.
	/// </summary>
	public void SelectMercenary()
	{
		int nIdx = int.Parse(UIEventTrigger.current.name.Split(new char[]{':'})[1]);
		CGameProxy.Instance.SelectedMercenaryIndex = nIdx;

		UpdateMercenary();
	}
	
	/// <summary>
	/// Relists every mercenary except the selected one into the existing rows, in order. It creates
	/// no rows, so it depends on the Count - 1 rows that GetRulerOfDungeonHandler built.
	/// </summary>
	private void UpdateMercenary()
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite");
		Transform trnfGrid2 = trnfSpr.Find("PanelMerc/Grid");
		UIGrid uiGrid2 = trnfGrid2.GetComponent<UIGrid>();
		
		int nMrcSlotCnt = trnfGrid2.childCount;
		
		int nIdx = 0;
		
		for ( int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++ ) {
			if ( i == CGameProxy.Instance.SelectedMercenaryIndex ) {
				continue;
			}
			Transform trnfPst = null;
			
			trnfPst = trnfGrid2.GetChild(nIdx++);
			
			trnfPst.name = "M:" + i.ToString("0#");
			
			Transform trnfCharc = trnfPst.Find("Charc");
			
			DisplayHero(trnfCharc, CGameProxy.Instance.MercenaryList[i], false);
		}
		
		Transform trnfSelHer = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite/SelHero");
		trnfSelHer.gameObject.SetActive(true);
		DisplayHero(trnfSelHer.Find("Charc"), CGameProxy.Instance.SummonHeroVO, false);
	}
	
	/// <summary>
	/// Caches pictures in the temporary cache folder under the URL's last path segment
	/// (".../x/pic.png" gives pic.png). It tries the cached file first. On error it downloads the
	/// URL, writes the bytes to that file and reloads from disk. A failed download leaves the
	/// texture unchanged.
	/// </summary>
	private IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split(new char[]{'/'});
		
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
		
		yield return bmp;
		
		if ( bmp.error != null ) {
			bmp = new WWW(sUrl);
			
			yield return bmp;
			
			if ( bmp.error != null ) {
				yield break;
			}
			
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1], bmp.bytes);
			
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
			
			yield return bmp;
		} 
		
		uiTexure.mainTexture = bmp.texture;
	}
	
	/// <summary>
	/// Refreshes the ruler markers, clears the boost total and the scene, and reverses the open
	/// tweens. StartClosePanel deactivates the panel 0.5 s later.
	/// </summary>
	public void CloseDungeonPopup()
	{
		GetRulerInfo();
		
		m_nPssItemGold = 0;
		m_nScene = 0;
		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo");
		
		TweenScale twScl = trnfPnl.GetComponent<TweenScale>();
		twScl.PlayReverse();
		twScl.enabled = true;
		
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;
		
		StartCoroutine("StartClosePanel", trnfPnl);
	}
	
	/// <summary>
	/// The delay gives the reverse tweens time to play before the panel is switched off.
	/// </summary>
	private IEnumerator StartClosePanel(Transform trnfPnl)
	{
		yield return new WaitForSeconds(0.5f);
		
		trnfPnl.gameObject.SetActive(false);
	}
	
	// Selected Dungeon Series
	public void EnterDungeon()
	{
		// A wing count of 0 blocks entry with an alert.
		if ( CGameProxy.Instance.CurrentWing == 0 ) {
			Alert("Not enough Wings.");
			return;
		}
		
		int nCnt = 0;
		
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		
		if ( itemVO != null ) {
			nCnt = itemVO.Count;
		}
		
		Transform trnfTmp = m_trnfRoot.Find("PanelDgnInfo");
		trnfTmp.gameObject.SetActive(false);
		
		GoDungeon();
	}
	
	/// <summary>
	/// Selects the saved area and dungeon, falling back to index 0 and dungeon 1 for negative
	/// codes. It slides the world map there with DisplayAreaInfo as the finish callback, then
	/// requests ruler info.
	/// </summary>
	public void SetDungeonInfo(List<CAreaVO> areaList)
	{
		m_nSelAreaIdx = CGameProxy.Instance.CurrentAreaCode - 1;
		m_nDgnCd = CGameProxy.Instance.CurrentDungeonCode;
		
		if ( CGameProxy.Instance.CurrentAreaCode < 0 ) {
			m_nSelAreaIdx = 0;
		}
		
		if ( CGameProxy.Instance.CurrentDungeonCode < 0 ) {
			m_nDgnCd = 1;
		}
		
		Debug.Log("SetDungeonInfo : " + m_nSelAreaIdx + ":" + m_nDgnCd);
		
		TweenPosition twPos = m_trnfRoot.Find("PanelWorld").GetComponent<TweenPosition>();
		twPos.duration = 0.5f;
		twPos.from = new Vector3(twPos.transform.localPosition.x, twPos.transform.localPosition.y, twPos.transform.localPosition.z);
		twPos.to = new Vector3(m_v2ArrMapPos[m_nSelAreaIdx].x * -1 - 360, m_v2ArrMapPos[m_nSelAreaIdx].y + 640);
		twPos.SetOnFinished(new EventDelegate.Callback(DisplayAreaInfo));
		twPos.ResetToBeginning();
		twPos.enabled = true;
		
		GetRulerInfo();
	}
	
	private void DungeonClose()
	{
	}
	
	/// <summary>
	/// Springs the camera's AreaPanel toward the given position at the given strength.
	/// </summary>
	private void SpringPanel_Effect(Vector3 m_vMovePosition, float m_nMoveSpeed)
	{
		SpringPanel.Begin(m_trnfCmr.Find("AreaPanel").gameObject, m_vMovePosition, m_nMoveSpeed);
	}
	
	#region Scene Event
	
	/// <summary>
	/// Back handling keyed on m_nScene. Case 0 leaves for the main scene and sets 99 so a second
	/// press does nothing; the other codes close their popup. Values 99 and 100 fall through
	/// unchanged.
	/// </summary>
	public void PrevScene()
	{
		switch ( m_nScene ) {
			case 0 :
				m_nScene = 99;
				CGameProxy.Instance.ExeLoadLevelAsync("main");
				break;
			case 1 :
				CloseDungeonPopup();
				break;
			case 3 :
				CloseFreeBattle();
				break;
			case 5 :
				CloseAreaPvp();
				break;
			case 6 :
				CloseHeroInfo();
				break;
			case 7 :
				CloseConfirmTeam();
				break;
			case 8 :
				CloseKeyReward();
				break;
			case 90 :
				CloseHelp();
				break;
		}
	}
	
	/// <summary>
	/// Scene changes record "areamap" as the previous scene and set 99 so Escape is ignored while
	/// loading.
	/// </summary>
	public void GoTeam()
	{	
		m_nScene = 99;
		
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}
	
	public void GoShop()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("shop");
	}
	
	public void GoPost()
	{	
		m_nScene = 99;
		
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	#endregion
	
	#region Dungeon
	
	/// <summary>
	/// Shows PanelConfirm with the message; CloseConfirm hides it again.
	/// </summary>
	private void Confirm(string sMsg)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelConfirm");
		trnfPnl.gameObject.SetActive(true);
		
		UILabel lblMsg = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lblMsg.text = sMsg;
	}
	
	/// <summary>
	/// Plays the enter sound, blocks Escape and asks the proxy for the stage list of the selected
	/// dungeon.
	/// </summary>
	public void GoDungeon()
	{
		CloseConfirm();
		
		PlaySound(1);
		
		m_nScene = 99;
		
		CGameProxy.Instance.GetDungeonStageList(m_nSelAreaIdx + 1, m_nDgnCd, true);
	}
	
	/// <summary>
	/// Sound codes are 1 enter dungeon, 2 boost toggle and 3 key box. Nothing plays unless SOUND is
	/// "Y".
	/// </summary>
	private void PlaySound(int nSnd)
	{
		if ( CGameProxy.Instance.SOUND == "Y" ) {
			switch ( nSnd ) {
				case 1 : 
					audio.PlayOneShot(m_auEnterDg);
					break;
				case 2 :
					audio.PlayOneShot(m_auPss);
					break;
				case 3 :
					audio.PlayOneShot(m_auKeyRewd);
					break;
			}
		}
	}
	
	/// <summary>
	/// Also clears the boost gold total.
	/// </summary>
	public void CloseConfirm()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelConfirm");
		trnfPnl.gameObject.SetActive(false);

		m_nPssItemGold = 0;
	}
	
	#endregion
	
	#region Ruler Visit
	/// <summary>
	/// Visits the current dungeon's ruler by account number.
	/// </summary>
	public void GoRulerVisit()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.VisitedUserId = m_lnRulerNo.ToString();
		
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	#endregion
	
	/// <summary>
	/// Tween finish callback. It deactivates the tween's object and rewinds the tween, so it plays
	/// again from the start the next time the object is activated.
	/// </summary>
	public void ResetTweener()
	{
		UITweener twCurr = UITweener.current;
		
		twCurr.gameObject.SetActive(false);
		twCurr.ResetToBeginning();
		twCurr.enabled = true;
	}

	/// <summary>
	/// Requests arena info; the panel opens in GetPvpInfoFinishHandler. The title is set right away
	/// from the area name.
	/// </summary>
	public void OpenAreaPvp()
	{
		CGameProxy.Instance.GetPvpInfo(m_nSelAreaIdx + 1);
		
		Transform trnfPnl = m_trnfPvp.Find("Bg/Sprite");
		trnfPnl.Find("PvpTitle").GetComponent<UILabel>().text = string.Format("{0} Arena", CGameProxy.Instance.AreaAllList[m_nSelAreaIdx].AreaName);
	}
	
	/// <summary>
	/// Takes the tab index from the button name's last character, so "TabButton3" gives 2.
	/// </summary>
	public void SelectTab()
	{
		int nIdx = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 1)) - 1;
		
		SelectTabByIndex(nIdx);
	}
		
	/// <summary>
	/// Hides the other three tab pages and requests data for the chosen tab. Each reply handler
	/// activates its own page.
	/// </summary>
	public void SelectTabByIndex(int nIdx)
	{
		DisplayArrow(false);
		
		Transform trnfSpr = m_trnfPvp.Find("Bg/Sprite");
				
		switch ( nIdx ) {
			case 0 :
				trnfSpr.Find("TabSprite2").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite3").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite4").gameObject.SetActive(false);
				
				CGameProxy.Instance.GetPvpInfo(m_nSelAreaIdx + 1);
				break;
			case 1 :
				trnfSpr.Find("TabSprite1").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite3").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite4").gameObject.SetActive(false);
				CGameProxy.Instance.GetPvpHeroList(m_nSelAreaIdx + 1);
				
				// The tier limit grows with the area: index 0 allows ★3 and index 2 allows ★5.
				trnfSpr.Find("TabSprite2/Label").GetComponent<UILabel>().text = string.Format("Only [FFC422]★{0}[-] or lower tier heroes can participate.", (m_nSelAreaIdx + 3));
				break;
            case 2:
            	trnfSpr.Find("TabSprite1").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite2").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite4").gameObject.SetActive(false);
                
                CGameProxy.Instance.GetPvpRankingList(m_nSelAreaIdx + 1);
                break;
            case 3:
            	trnfSpr.Find("TabSprite1").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite2").gameObject.SetActive(false);
				trnfSpr.Find("TabSprite3").gameObject.SetActive(false);
				CGameProxy.Instance.GetPvpRewardsList(m_nSelAreaIdx + 1);
                break;
		}
	}
	
	/// <summary>
	/// Tapping an empty deck slot jumps to the hero list tab.
	/// </summary>
	public void SelectEmptyHero()
	{
		Transform trnfTmp1 = m_trnfPvp.Find("Bg/Sprite");
		trnfTmp1.Find("TabButton2").GetComponent<UIToggle>().value = true;
		
		SelectTabByIndex(1);
	}
		
	/// <summary>
	/// Opens the arena panel with the player's stats and deck, unless the server time falls inside
	/// the Sunday maintenance window.
	/// </summary>
	private void GetPvpInfoFinishHandler()
	{
		if ( CGameProxy.Instance.CurrentDateTime.DayOfWeek == System.DayOfWeek.Sunday ) {
			// 정기 점검 서버 오픈일
			
			string sNow = CGameProxy.Instance.CurrentDateTime.ToString("yyyy-MM-dd HH:mm:ss");
			// The window is compared as text. This works because "yyyy-MM-dd HH:mm:ss" sorts
			// lexically in time order. Both bounds are exclusive.
			string sMaintStart = CGameProxy.Instance.CurrentDateTime.ToString("yyyy-MM-dd") + " 17:30:00";
			string sMaintEnd = CGameProxy.Instance.CurrentDateTime.ToString("yyyy-MM-dd") + " 18:30:00";
			
			if ( sNow.CompareTo(sMaintStart) > 0 && sNow.CompareTo(sMaintEnd) < 0 ) {
				Alert("Arena is closed every Sunday between 17:30 and 18:30 due to maintenance.");
				
				return;
			}
		}
		
		m_trnfPvp.gameObject.SetActive(true);
		
		TweenScale twScl = m_trnfPvp.GetComponent<TweenScale>();
		twScl.PlayForward();
		twScl.enabled = true;
		
		TweenAlpha twAlpha = m_trnfPvp.GetComponent<TweenAlpha>();
		twAlpha.PlayForward();
		twAlpha.enabled = true;
		
		m_nScene = 5;
		
		m_nPvpPssItemGold = 0;
		
		Transform trnfSpr = m_trnfRoot.Find("PanelPvp/Bg/Sprite");
		
		// Each deck slot shows either a hero with a tap handler (removed then added to avoid
		// duplicates) or an empty placeholder.
		for ( int i = 0; i < 3; i++ ) {
			if ( CGameProxy.Instance.PvpDeck[i] == null ) {
				trnfSpr.Find("Team/EmptyHero" + (i + 1)).gameObject.SetActive(true);
				trnfSpr.Find("Team/Hero" + (i + 1)).gameObject.SetActive(false);
			} else {
				trnfSpr.Find("Team/EmptyHero" + (i + 1)).gameObject.SetActive(false);
			
				Transform trnfHero = trnfSpr.Find("Team/Hero" + (i + 1));
				DisplayHero(trnfHero.Find("Charc"), CGameProxy.Instance.PvpDeck[i], false);
				trnfHero.gameObject.SetActive(true);
				
				UIEventTrigger uiEvtHro = trnfHero.GetComponent<UIEventTrigger>();
				EventDelegate.Remove(uiEvtHro.onClick, new EventDelegate.Callback(SelectDeckHeroHandler));
				EventDelegate.Add(uiEvtHro.onClick, new EventDelegate.Callback(SelectDeckHeroHandler));
			}
		}
		
		CPvpAccountVO pvpAccount = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx].PvpAccountVO;
		
		Transform trnfTmp1 = trnfSpr.Find("TabSprite1");
				
		trnfTmp1.Find("LabelLarge1").GetComponent<UILabel>().text = string.Format("{0}", pvpAccount.Score.ToString("#,##0"));
		trnfTmp1.Find("LabelLarge2").GetComponent<UILabel>().text = string.Format("{0}", pvpAccount.Win.ToString("#,##0"));
		trnfTmp1.Find("LabelLarge3").GetComponent<UILabel>().text = string.Format("{0}", pvpAccount.Total.ToString("#,##0"));
		trnfTmp1.Find("LabelLarge4").GetComponent<UILabel>().text = string.Format("{0}", pvpAccount.ConsWin.ToString("#,##0"));
		
		trnfTmp1.Find("PvpLvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + pvpAccount.PvpLevel;
		
		// A ranking of 0 is shown as dashes for both rank and percent.
		if ( pvpAccount.Ranking == 0 ) {
			trnfTmp1.Find("LabelLarge5").GetComponent<UILabel>().text = string.Format("{0}", "--");
			trnfTmp1.Find("LabelLarge6").GetComponent<UILabel>().text = "(--%)";
		} else {
			trnfTmp1.Find("LabelLarge5").GetComponent<UILabel>().text = string.Format("{0}", pvpAccount.Ranking.ToString("#,##0"));
			trnfTmp1.Find("LabelLarge6").GetComponent<UILabel>().text = "(" + pvpAccount.Per.ToString("#0.#") + "%)";
		}
		
		trnfTmp1.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = pvpAccount.CurrentAppCount + " / 10";
		trnfTmp1.Find("Sprite/LabelLarge2").GetComponent<UILabel>().text = pvpAccount.RemainTime;
		
		trnfTmp1.Find("PassiveItem/PassiveExplain/Label").GetComponent<UILabel>().text = "Choose the boost items.";
		
		// Rebuilds the boost total in list order and drops any item whose price would push it past
		// current gold. For example, with gold 300 and selected prices 200, 200 and 50, the first
		// and third are kept, for a total of 250.
		for ( int i = 0; i < CGameProxy.Instance.PvpPassiveItemList.Count; i++ ) {
			Transform trnfPss = trnfTmp1.Find("PassiveItem/Passive" + (i + 1));
			
			trnfPss.Find("Sprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PvpPassiveItemList[i].Price.ToString("#,##0");
			
			Debug.Log("CGameProxy.Instance.PvpPassiveItemList[i].IsUse : " + i + ":" + CGameProxy.Instance.PvpPassiveItemList[i].IsUse);
			
			if ( CGameProxy.Instance.PvpPassiveItemList[i].IsUse ) {
				trnfPss.Find("Check").gameObject.SetActive(true);
				
				m_nPvpPssItemGold += CGameProxy.Instance.PvpPassiveItemList[i].Price;
				trnfTmp1.Find("PassiveItem/PassiveExplain/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PvpPassiveItemList[i].Description;
                
                if (m_nPvpPssItemGold > CGameProxy.Instance.CurrentGold)
                {
                    CGameProxy.Instance.PvpPassiveItemList[i].IsUse = false;

                    trnfPss.Find("Check").gameObject.SetActive(false);

                    m_nPvpPssItemGold -= CGameProxy.Instance.PvpPassiveItemList[i].Price;
                    trnfTmp1.Find("PassiveItem/PassiveExplain/Label").GetComponent<UILabel>().text = "Choose the boost items.";
                }
			} else {
				trnfPss.Find("Check").gameObject.SetActive(false);
			}
		}
		
		trnfTmp1.gameObject.SetActive(true);
		
		// Loads the area's hero list, which SelectHeroHandler and GetHeroIndex search.
		m_heroList = CGameProxy.Instance.GetPvpHeroListByAreaCd(m_nSelAreaIdx + 1);
	}
	
	/// <summary>
	/// Same selection rule as TogglePassiveItem, applied to m_nPvpPssItemGold for triggers named
	/// "PassiveN".
	/// </summary>
	public void TogglePvpPassiveItem()
	{
		Debug.Log(UIEventTrigger.current.name);
		
		PlaySound(2);
		
		Transform trnfPnl = m_trnfRoot.Find("PanelPvp/Bg/Sprite/TabSprite1");
		Transform trnfSpr = trnfPnl.Find("PassiveItem");
		
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		
		Transform trnfPss = trnfSpr.Find("Passive" + (nIdx + 1));
		
		if ( CGameProxy.Instance.PvpPassiveItemList[nIdx].IsUse ) {
			CGameProxy.Instance.PvpPassiveItemList[nIdx].IsUse = false;
			trnfPss.Find("Check").gameObject.SetActive(false);
			
			m_nPvpPssItemGold -= CGameProxy.Instance.PvpPassiveItemList[nIdx].Price;
		} else {			
			if ( CGameProxy.Instance.CurrentGold < m_nPvpPssItemGold + CGameProxy.Instance.PvpPassiveItemList[nIdx].Price ) {
				Debug.Log(CGameProxy.Instance.Gold + ":" + (m_nPvpPssItemGold + CGameProxy.Instance.PvpPassiveItemList[nIdx].Price));
				
				Alert("Not enough Golds.");
				
				return;
			}
			
			CGameProxy.Instance.PvpPassiveItemList[nIdx].IsUse = true;
			
			trnfPss.Find("Check").gameObject.SetActive(true);
			
			m_nPvpPssItemGold += CGameProxy.Instance.PvpPassiveItemList[nIdx].Price;
		}
		
		trnfSpr.Find("PassiveExplain/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PvpPassiveItemList[nIdx].Description;
	}
	
	private void UpdatePvpHeroList()
	{
		
	}
	
	/// <summary>
	/// Heroes in the arena list. Each hero list reply replaces it, and CloseAreaPvp clears it.
	/// </summary>
	private List<CHeroVO> m_heroList;
	
	/// <summary>
	/// Sorts heroes by CampareGrade in descending order and rebuilds the reuse grid. Heroes already
	/// in the deck are kept out of the list by storing their cells in m_pvpEquipHero, indexed by
	/// slot.
	/// </summary>
	private void GetPvpHeroListFinishHandler(List<CHeroVO> list)
	{
		m_heroList = list;
		Debug.Log("list count : " + list.Count);
		Transform trnfSpr = m_trnfPvp.Find("Bg/Sprite");
		Transform trnfTmp1 = trnfSpr.Find("TabSprite2");
		
		trnfTmp1.gameObject.SetActive(true);
		
		list.Sort( delegate(CHeroVO x, CHeroVO y){
			return -1 * x.CampareGrade.CompareTo(y.CampareGrade);
		});
		
		// The grid is initialised once; later replies only clear it.
		if ( !m_pvpGrid.IsInit() ) {
            m_pvpGrid.InitData(null);
		}
		
		if ( m_trnfPvpGrid.childCount != 0 ) {
			m_pvpGrid.ClearItem(false);
		}
		
		for ( int i = 0, c = list.Count; i < c; i++ ) {
			CHeroVO heroVO1 = list[i];
			
			PvPCellData pvpCellData = new PvPCellData();
			pvpCellData.Index = i;
			pvpCellData.heroVO = heroVO1;
			// A tap on the cell calls SelectHeroHandler by name.
			pvpCellData.onClickHero = new EventDelegate(this, "SelectHeroHandler");
			
			m_pvpGrid.AddItem(pvpCellData, false);
			
			// Each deck hero's cell is added and then removed, so m_pvpEquipHero holds a cell that
			// UpdateHeroPvpApp can add back later.
			for ( int j = 0; j < 3; j++ ) {
				CHeroVO selectedHeroVO = CGameProxy.Instance.PvpDeck[j];
				
				if ( selectedHeroVO != null && selectedHeroVO.HeroNo == list[i].HeroNo) {
					m_pvpEquipHero[j] = pvpCellData;
					m_pvpGrid.RemoveItem(pvpCellData, false);
					break;
				}
			}
		}
		m_pvpGrid.UpdateAllCellData();
	}

	/// <summary>
	/// Takes the deck slot from the trigger's last character, so "Hero2" gives 1.
	/// </summary>
	public void SelectDeckHeroHandler()
	{
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		
		OpenHeroInfo(CGameProxy.Instance.PvpDeck[nIdx]);
	}
	
	/// <summary>
	/// Cell names are ':'-separated, with the hero number in field 2. The matched hero loses its
	/// new flag and badge, then its info panel opens.
	/// </summary>
	public void SelectHeroHandler()
	{
        m_selectHeroInfo = UIEventTrigger.current.name;
        
		int nHeroNo = int.Parse(m_selectHeroInfo.Split(new char[]{':'})[2]);
		
		foreach ( CHeroVO heroVO in m_heroList ) {
			if ( heroVO.HeroNo == nHeroNo ) {
				heroVO.IsNew = false;
				
				UIEventTrigger.current.transform.Find("Charc/New").gameObject.SetActive(false);
				
				OpenHeroInfo(heroVO);
				
				break;
			}
		}
	}
	
	/// <summary>
	/// First field: hero shown in the info panel and target of deck changes and removals. Second
	/// field: hero that a deck change replaces, 0 when the slot was empty.
	/// </summary>
	int m_nSelectedHeroNo = 0;
	int m_nDelHeroNo = 0;
	
	/// <summary>
	/// Info panel for one hero. It sets scene 6 after saving the previous state.
	/// </summary>
	public void OpenHeroInfo(CHeroVO heroVO)
	{
		m_nOldScene = m_nScene;
		m_nScene = 6;
		
		DisplayArrow(false);
		m_nSelectedHeroNo = heroVO.HeroNo;
		
		Debug.Log("OpenHeroInfo : " + heroVO.HeroNo);
		
		Transform trnfSpr = m_trnfPvp.Find("PanelHeroInfo/Bg");
		DisplayHero(trnfSpr.Find("Item/Charc"), heroVO, true);

		trnfSpr.Find("Nm").GetComponent<UILabel>().text = heroVO.HeroName;

		trnfSpr.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + heroVO.Character.attributeType;
		trnfSpr.Find("Lvl").GetComponent<UILabel>().text = "[E59909]Lv" + heroVO.Level + "[-]";
		
		UISlider uiSldExp = trnfSpr.Find("Progress Bar").GetComponent<UISlider>();

		// The bar is hidden when the ratio is 0. The label shows a percent; for example, 0.4567
		// gives 45.67%.
		if ( heroVO.CurrentExperienceRatio > 0 ) {
			uiSldExp.alpha = 1;
			uiSldExp.value = heroVO.CurrentExperienceRatio;
		} else {
			uiSldExp.alpha = 0;
			uiSldExp.value = heroVO.CurrentExperienceRatio;
		}
		
		uiSldExp.transform.Find("Label").GetComponent<UILabel>().text = (heroVO.CurrentExperienceRatio * 100).ToString("0.##") + "%";
		
		// The base value excludes the equipment bonus, and the bracket shows equipment plus
		// increment. HP 1200 with 200 from gear and an increment of 50 reads 1,000(+250).
		int nHealPnt = (heroVO.EquipmentHp == null ? 0 : heroVO.EquipmentHp.EquipmentValue);
		trnfSpr.Find("Hp/Label").GetComponent<UILabel>().text = (heroVO.InfoHealthPoint - nHealPnt).ToString("###,##0") + "[E59909](+" + (int)(nHealPnt + heroVO.InfoHealthPointInc) + ")[-]";
		
		int nAtkPnt = (heroVO.EquipmentAp == null ? 0 : heroVO.EquipmentAp.EquipmentValue);
		trnfSpr.Find("Ap/Label").GetComponent<UILabel>().text = (heroVO.OriginAttackPoint - nAtkPnt).ToString("###,##0") + "[E59909](+" + (int)(nAtkPnt + heroVO.InfoOriginAttackPointInc) + ")[-]";
		
		int nDefPnt = (heroVO.EquipmentDp == null ? 0 : heroVO.EquipmentDp.EquipmentValue);
		trnfSpr.Find("Dp/Label").GetComponent<UILabel>().text = (heroVO.OriginDefencePoint - nDefPnt).ToString("###,##0") + "[E59909](+" + (int)(nDefPnt + heroVO.InfoOriginDefencePointInc) + ")[-]";
		
		DisplayHeroEquipment(heroVO);
		
		// 덱 장착여부
		bool bAppYn = false;
		
		// Deck membership decides whether the Exit (remove) or App (add) button is shown.
		for ( int i = 0; i < CGameProxy.Instance.PvpDeck.Length; i++ ) {
			if ( CGameProxy.Instance.PvpDeck[i] != null && CGameProxy.Instance.PvpDeck[i].HeroNo == heroVO.HeroNo ) {
				bAppYn = true;
				break;
			}
		}
		
		if ( bAppYn ) {
			trnfSpr.Find("ButtonApp").gameObject.SetActive(false);
			trnfSpr.Find("ButtonExit").gameObject.SetActive(true);
		} else {
			trnfSpr.Find("ButtonApp").gameObject.SetActive(true);
			trnfSpr.Find("ButtonExit").gameObject.SetActive(false);
		}
		
		m_trnfPvp.Find("PanelHeroInfo").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Each of the three gear slots (attack, defence, HP) shows an empty slot, a normal icon, or a
	/// legend icon with its percent when the legend code is not 0. A LegendValue of 0.15 reads
	/// +15%.
	/// </summary>
	private void DisplayHeroEquipment(CHeroVO heroVO)
	{
		Transform trnfSpr = m_trnfPvp.Find("PanelHeroInfo/Bg");
		
		Debug.Log("heroVO.EquipmentAp : " + heroVO.EquipmentAp);
		
		if ( heroVO.EquipmentAp == null ) {
			trnfSpr.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "big_sword_slot";
			trnfSpr.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = "No Gears";
			
			trnfSpr.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfSpr.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
		} else {
			trnfSpr.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentAp.EquipmentName;
			trnfSpr.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Format("Pow +{0}", heroVO.EquipmentAp.EquipmentValue);
			
			if ( heroVO.EquipmentAp.LegendCode == 0 ) {
                trnfSpr.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + heroVO.EquipmentAp.EquipmentCode;
				trnfSpr.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
			} else {
				trnfSpr.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + heroVO.EquipmentAp.EquipmentCode;
				trnfSpr.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentAp.LegendName + " +" + heroVO.EquipmentAp.LegendValue * 100 + "%";
			}
		}
		
		if ( heroVO.EquipmentDp == null ) {
			trnfSpr.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "big_shield_slot";
			trnfSpr.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = "No Gears";
			
			trnfSpr.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfSpr.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
		} else {
			trnfSpr.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentDp.EquipmentName;
			trnfSpr.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Format("Def +{0}", heroVO.EquipmentDp.EquipmentValue);
			
			if ( heroVO.EquipmentDp.LegendCode == 0 ) {
				trnfSpr.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + heroVO.EquipmentDp.EquipmentCode;
				trnfSpr.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
			} else {
				trnfSpr.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + heroVO.EquipmentDp.EquipmentCode;
				trnfSpr.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentDp.LegendName + " +" + heroVO.EquipmentDp.LegendValue * 100 + "%";
			}
		}
		
		if ( heroVO.EquipmentHp == null ) {
			trnfSpr.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "big_armor_slot";
			trnfSpr.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = "No Gears";
			
			trnfSpr.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfSpr.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
		} else {
			trnfSpr.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentHp.EquipmentName;
			trnfSpr.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Format("HP +{0}", heroVO.EquipmentHp.EquipmentValue);
			
			if ( heroVO.EquipmentHp.LegendCode == 0 ) {
				trnfSpr.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + heroVO.EquipmentHp.EquipmentCode;
				trnfSpr.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
			} else {
				trnfSpr.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + heroVO.EquipmentHp.EquipmentCode;
				trnfSpr.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentHp.LegendName + " +" + heroVO.EquipmentHp.LegendValue * 100 + "%";
			}
		}
		
	}
	
	/// <summary>
	/// Restores the state saved by OpenHeroInfo.
	/// </summary>
	public void CloseHeroInfo()
	{
		m_nScene = m_nOldScene;
		
		m_trnfPvp.Find("PanelHeroInfo").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Fills the ranking tab, reusing rows and adding new ones from the prefab. Row names
	/// "NNNNN:PvpRankItem:account" let GoVisit read the account from field 2. The player's own row
	/// shows a marker instead of the visit button, and surplus rows are destroyed.
	/// </summary>
	public void GetPvpRankingListFinishHandler(List<CPvpRankVO> list)
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelPvp/Bg/Sprite");
		
		Transform trnfTm1 = trnfSpr.Find("TabSprite3");
		
		trnfTm1.gameObject.SetActive(true);
		
		Transform trnfGrid = trnfTm1.Find("Panel/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		
		int nDbgCnt = trnfGrid.childCount;
		
		for ( int i = 0; i < list.Count; i++ ) {
			CPvpRankVO pvpRank = list[i];

			Transform trnPra = null;

			if ( i < nDbgCnt ) {
				trnPra = trnfGrid.GetChild(i);
			} else {
				trnPra = Instantiate(m_trnfPvpRankPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnPra.parent = trnfGrid;
				trnPra.localScale = new Vector3(1, 1, 1);
			}
			
			// "0000#" pads the index to five digits, so 3 gives 00003.
			trnPra.name = i.ToString("0000#") + ":PvpRankItem:" + pvpRank.AccountNo;
			
			trnPra.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}", pvpRank.Ranking);
            
            string sImgs = pvpRank.ProfileImage;
            
            // A "null" string is handled the same as an empty one.
            if ( sImgs == string.Empty || sImgs == "null" ) {
                trnPra.Find("Profile/Fr/Img").gameObject.SetActive(true);
                trnPra.Find("Profile/Fr/Texture").gameObject.SetActive(false);
            } else {
                trnPra.Find("Profile/Fr/Img").gameObject.SetActive(false);
                trnPra.Find("Profile/Fr/Texture").gameObject.SetActive(true);
    
                StartCoroutine(LoadImage(trnPra.Find("Profile/Fr/Texture").GetComponent<UITexture>(), sImgs));
            }

            Debug.Log("sImgsImgsImgv : " + sImgs);
            
			trnPra.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ", pvpRank.Level) + pvpRank.Nickname;
			
			trnPra.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + pvpRank.PvpRankLevel;
			
			trnPra.Find("Score").GetComponent<UILabel>().text = string.Format("{0}", pvpRank.RankScore.ToString("#,##0"));
			
			if ( pvpRank.AccountNo == CGameProxy.Instance.AccountNo ) {
				trnPra.Find("My").gameObject.SetActive(true);
				trnPra.Find("Button").gameObject.SetActive(false);
			} else {
				trnPra.Find("My").gameObject.SetActive(false);
				trnPra.Find("Button").gameObject.SetActive(true);
				
				UIButton uiBtn = trnPra.Find("Button").GetComponent<UIButton>();
				EventDelegate.Remove(uiBtn.onClick, new EventDelegate.Callback(GoVisit));
				EventDelegate.Add(uiBtn.onClick, new EventDelegate.Callback(GoVisit));
			}
		}
		
		if ( nDbgCnt > list.Count ) {
			int nDck1 = nDbgCnt - list.Count;

			for ( int i = 0; i < nDck1; i++ ) {
				Transform trnfPst = trnfGrid.GetChild(nDbgCnt - (i + 1));

				DestroyImmediate(trnfPst.gameObject);
			}
		}

		uiGrid.Reposition();
	}
	
	/// <summary>
	/// The button's parent is a ranking row, and field 2 of its name is the account to visit.
	/// </summary>
	public void GoVisit()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.VisitedUserId = UIButton.current.transform.parent.name.Split(new char[]{':'})[2];
		
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	/// <summary>
	/// Each reward row is an array of strings: field 0 is the range kind, fields 2 and 3 the
	/// bounds, field 4 the title. Kind "0" is a rank range, shown as one number when the bounds
	/// match (1 and 1 read 1). Any other kind is a percent range (10 and 20 read 10% ~ 20%).
	/// </summary>
	private void GetPvpRewardsListFinishHandler(List<string[]> list)
	{
		Transform trnfSpr = m_trnfRoot.Find("PanelPvp/Bg/Sprite");
		
		Transform trnfTm1 = trnfSpr.Find("TabSprite4");
		
		trnfTm1.gameObject.SetActive(true);
		
		Transform trnfGrid = trnfTm1.Find("Panel/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		
		int nDbgCnt = trnfGrid.childCount;
		
		for ( int i = 0; i < list.Count; i++ ) {
			string[] reward = list[i];

			Transform trnRwd = null;

			if ( i < nDbgCnt ) {
				trnRwd = trnfGrid.GetChild(i);
			} else {
				trnRwd = Instantiate(m_trnfPvpRewdPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnRwd.parent = trnfGrid;
				trnRwd.localScale = new Vector3(1, 1, 1);
			}
			
			trnRwd.name = i.ToString("0000#") + ":PvpRewardItem";
			
			if ( reward[0] == "0" ) {
				if ( reward[2] == reward[3] ) {
					trnRwd.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}", reward[2]);
				} else {
					trnRwd.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}", reward[2]) + " ~ " + string.Format("{0}", reward[3]);
				}
			} else {
				trnRwd.Find("Ranking").GetComponent<UILabel>().text = reward[2] + "% ~ " + reward[3] + "%";
			}
			
			trnRwd.Find("RewardTitle").GetComponent<UILabel>().text = reward[4];
		}
		
		if ( nDbgCnt > list.Count ) {
			int nDck1 = nDbgCnt - list.Count;

			for ( int i = 0; i < nDck1; i++ ) {
				Transform trnfPst = trnfGrid.GetChild(nDbgCnt - (i + 1));

				DestroyImmediate(trnfPst.gameObject);
			}
		}

		uiGrid.Reposition();
	}
	
	/// <summary>
	/// Puts m_nSelectedHeroNo into the deck slot named by the trigger's last character, and
	/// remembers the hero being replaced for ChangePvpDeckFinishHandler.
	/// </summary>
	public void AppPvpHero()
	{
		int nDeckIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		
        DisplayArrow(false);
        
        if ( CGameProxy.Instance.PvpDeck[nDeckIdx] == null ) {
            m_nDelHeroNo = 0;
        } else {
		    m_nDelHeroNo = CGameProxy.Instance.PvpDeck[nDeckIdx].HeroNo;
        }
		
		CGameProxy.Instance.ChangePvpDeck(m_nSelAreaIdx + 1, nDeckIdx, m_nSelectedHeroNo);
	}
	
	/// <summary>
	/// Removes the selected hero; RemovePvpDeckFinishHandler handles the reply.
	/// </summary>
	public void RemovePvpDeck()
	{
		CGameProxy.Instance.RemovePvpDeck(m_nSelAreaIdx + 1, m_nSelectedHeroNo);
	}
	
	/// <summary>
	/// Shows the three slot arrows and closes the info panel. The other deck actions hide the
	/// arrows again through DisplayArrow(false).
	/// </summary>
	public void ChangePvpDeck()
	{
		Debug.Log("ChangePvpDeck : " + m_nSelectedHeroNo);
		DisplayArrow(true);
		CloseHeroInfo();
	}
	
	public void DisplayArrow(bool bShow)
	{
		Transform trnfSpr = m_trnfPvp.Find("Bg/Sprite/Team");
		trnfSpr.Find("Arrow1").gameObject.SetActive(bShow);
		trnfSpr.Find("Arrow2").gameObject.SetActive(bShow);
		trnfSpr.Find("Arrow3").gameObject.SetActive(bShow);
	}
	
	/// <summary>
	/// Empties the slot on screen and, through m_nDeckIdx, returns the hero's stored cell to the
	/// list.
	/// </summary>
	private void RemovePvpDeckFinishHandler(int nDeckIdx)
	{
		m_nDeckIdx = nDeckIdx;
		
        Debug.Log("RemovePvpDeckFinishHandler : " + nDeckIdx);
        
		Transform trnfSpr = m_trnfPvp.Find("Bg/Sprite");
		
		trnfSpr.Find("Team/EmptyHero" + (nDeckIdx + 1)).gameObject.SetActive(true);
		trnfSpr.Find("Team/Hero" + (nDeckIdx + 1)).gameObject.SetActive(false);
		
		CloseHeroInfo();
		
		UpdateHeroPvpApp(m_nSelectedHeroNo, false);
	}
	
	/// <summary>
	/// Moves a hero between the list and m_pvpEquipHero[m_nDeckIdx]. True takes its cell out of the
	/// grid into the slot; false adds the slot's cell back and clears the slot. The list is then
	/// resorted by grade. Nothing happens while the hero tab is hidden, because the next hero list
	/// reply rebuilds everything from the deck.
	/// </summary>
	private void UpdateHeroPvpApp(int nHeroNo, bool bShow)
	{
		Transform trnfPst = m_trnfPvp.Find("Bg/Sprite/TabSprite2");
		
		if ( !trnfPst.gameObject.activeSelf ) {
			return;
		}
		
        if (bShow)
        {
            IReuseCellData pvpCellData1 = m_pvpGrid.getPvpCellDataByHeroNo(nHeroNo);
            m_pvpEquipHero[m_nDeckIdx] = pvpCellData1;
            m_pvpGrid.RemoveItem(pvpCellData1, false);
        }
        else
        {
            m_pvpGrid.AddItem(m_pvpEquipHero[m_nDeckIdx], false);
            m_pvpEquipHero[m_nDeckIdx] = null;
        }

        m_pvpGrid.SortList(delegate (IReuseCellData x, IReuseCellData y) {
            return -1 * (x as PvPCellData).heroVO.CampareGrade.CompareTo((y as PvPCellData).heroVO.CampareGrade);
        });
        m_pvpGrid.UpdateAllCellData();
	}
	
	/// <summary>
	/// Linear search in m_heroList; returns -1 when the hero is absent.
	/// </summary>
	private int GetHeroIndex(int nHeroNo)
	{
        Debug.Log("GetHeroIndex : " + m_heroList.Count + ":" + nHeroNo);
		for ( int i = 0; i < m_heroList.Count; i++ ) {
			if ( m_heroList[i].HeroNo == nHeroNo ) {
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Shows the new hero in the slot, returns the replaced hero's cell, then stores the new hero's
	/// cell. The order matters because both steps use the same m_pvpEquipHero[m_nDeckIdx] entry.
	/// </summary>
	private void ChangePvpDeckFinishHandler(int nDeckIdx)
	{
		m_nDeckIdx = nDeckIdx;
		
		Debug.Log("ChangePvpDeckFinishHandler 인덱스 : " + nDeckIdx);
		
		Transform trnfSpr = m_trnfPvp.Find("Bg/Sprite");
		trnfSpr.Find("Team/EmptyHero" + (nDeckIdx + 1)).gameObject.SetActive(false);
		
		Transform trnfTmp1 = trnfSpr.Find("Team/Hero" + (nDeckIdx + 1));
		DisplayHero(trnfTmp1.Find("Charc"), CGameProxy.Instance.PvpDeck[nDeckIdx], false);
		trnfTmp1.gameObject.SetActive(true);
		
		UIEventTrigger uiEvtHro = trnfTmp1.GetComponent<UIEventTrigger>();
		EventDelegate.Remove(uiEvtHro.onClick, new EventDelegate.Callback(SelectDeckHeroHandler));
		EventDelegate.Add(uiEvtHro.onClick, new EventDelegate.Callback(SelectDeckHeroHandler));
        
		if ( m_nDelHeroNo > 0 ) {
			UpdateHeroPvpApp(m_nDelHeroNo, false);
		}
        
		UpdateHeroPvpApp(m_nSelectedHeroNo, true);
	}
	
	/// <summary>
	/// Resets to the first tab, hides the arrows and the other tab pages, drops the hero list, and
	/// deactivates the panel after the reverse tweens.
	/// </summary>
	public void CloseAreaPvp()
	{
		m_nScene = 0;
		
		Transform trnfTmp1 = m_trnfPvp.Find("Bg/Sprite");
		
		trnfTmp1.Find("TabButton1").GetComponent<UIToggle>().value = true;
		DisplayArrow(false);
		
		TweenScale twScl = m_trnfPvp.GetComponent<TweenScale>();
		twScl.PlayReverse();
		twScl.enabled = true;
		
		TweenAlpha twAlpha = m_trnfPvp.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;
		
		trnfTmp1.Find("TabSprite2").gameObject.SetActive(false);
		trnfTmp1.Find("TabSprite3").gameObject.SetActive(false);
		trnfTmp1.Find("TabSprite4").gameObject.SetActive(false);
		
		if ( m_heroList != null ) {
			m_heroList.Clear();
			m_heroList = null;
		}
		
		StartCoroutine("StartClosePanel", m_trnfPvp);
	}
	
	/// <summary>
	/// Draws a hero card layered on its parent sprite's depth: portrait +1, level +2, arena badge
	/// +3, frame +19, stars +20 to +26. With MaxEnchant 5 and Enchant 3, S1 to S3 are filled, S4
	/// and S5 empty, and S6 and S7 hidden. When bStt is true, the badge shows for heroes in any
	/// arena deck.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO, bool bStt)
	{
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		
		UISprite sprtCharc = trnfCharc.GetComponent<UISprite>();
		// The atlas name comes from the first three characters of ImageName.
		sprtCharc.atlas = (Resources.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas);
		sprtCharc.spriteName = heroVO.ImageName;
		sprtCharc.depth = nDepth + 1;
        
		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
		
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		
		UILabel lblLv = trnfCharc.Find("Lv").GetComponent<UILabel>();
		lblLv.text = "Lv" + heroVO.Level;
		lblLv.depth = nDepth + 2;
		
		Transform trnfTmp1 = trnfCharc.Find("Num1");
		
		trnfTmp1.gameObject.SetActive(false);
                
		if ( bStt && IsPvpDeck(heroVO.HeroNo) ) {
			trnfTmp1.gameObject.SetActive(true);
			
            trnfTmp1.GetComponent<UISprite>().spriteName = "team_pvp";
            trnfTmp1.GetComponent<UISprite>().depth = nDepth + 3;
		}
		
		for ( int i = 0; i < 7; i++ ) {
			Transform trnfStr = trnfCharc.Find("S" + (i + 1));
			
			if ( i < heroVO.MaxEnchant ) {
				trnfStr.gameObject.SetActive(true);
				UISprite uiStr = trnfStr.GetComponent<UISprite>();
				uiStr.depth = nDepth + (20 + i);
				
				if ( i < heroVO.Enchant ) {
					uiStr.spriteName = "ico_star";
				} else {
					uiStr.spriteName = "ico_star_bg";
				}
			} else {
				trnfStr.gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = (nDepth + 19);
	}
	
	/// <summary>
	/// Returns true when the hero appears in any slot of any area's deck.
	/// </summary>
	public bool IsPvpDeck(int nHeroNo)
	{
		bool bAppYn = false;
		
		for ( int i = 0; i < CGameProxy.Instance.PvpDeckList.Length; i++ ) {
			for ( int j = 0; j < CGameProxy.Instance.PvpDeckList[i].Length; j++ ) {
				if ( CGameProxy.Instance.PvpDeckList[i][j] != null && CGameProxy.Instance.PvpDeckList[i][j].HeroNo == nHeroNo ) {
					bAppYn = true;
					break;
				}
			}
			
			if ( bAppYn ) {
				break;
			}
		}
		
		return bAppYn;
	}
	
	/// <summary>
	/// Requires three deck heroes, plus either entries left or some diamonds. It then pauses the
	/// music and loads the area's arena scene; for example, index 1 gives a02_pvp.
	/// </summary>
	public void GoPVP()
	{
		for ( int i = 0; i < 3; i++ ) {
			if ( CGameProxy.Instance.PvpDeck[i] == null ) {
				Alert("Please form your Arena team.");
				return;
			}
		}
		
		if (CGameProxy.Instance.AreaAllList[m_nSelAreaIdx].PvpAccountVO.CurrentAppCount == 0 && CGameProxy.Instance.CurrentDiamond == 0) {
			Alert("Not enough Diamonds.");
			
			return;
		}
		
		GameObject.Find("GameController").audio.Pause();
		
		m_nScene = 99;
		
		CGameProxy.Instance.IsExPvp = false;
		
		CGameProxy.Instance.ExeLoadLevelAsync("a" + (m_nSelAreaIdx + 1).ToString("0#") + "_pvp");
	}
	#region Guide
	
	/// <summary>
	/// Picks the help set from field 1 of the button name (Pvp, Dgn or Fld) and starts at page 1.
	/// An unknown name keeps the previous set and page.
	/// </summary>
	public void OpenHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		
		switch ( UIButton.current.name.Split(new char[]{':'})[1] ) {
			case "Pvp" :
				m_nMaxPg = 3;
				m_nCurPg = 1;
				m_nHelpDv = 0;
				break;
			case "Dgn" :
				m_nMaxPg = 3;
				m_nCurPg = 1;
				m_nHelpDv = 1;
				break;
			case "Fld" :
				m_nMaxPg = 3;
				m_nCurPg = 1;
				m_nHelpDv = 2;
				break;
		}
		
		if ( m_nCurPg == m_nMaxPg ) {
			trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(false);
		} else {
			trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(true);
		}
		
		ProcessHelp();
		
		m_nOldScene = m_nScene;
		m_nScene = 90;
		trnfPnl.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Sets the page label to "cur/max". The background is set only on page 1 and stays for later
	/// pages; the foreground text changes per page, so arena page 2 uses h_pvp_txt2.
	/// </summary>
	private void ProcessHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		UILabel uiLblPg = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		
		uiLblPg.text = m_nCurPg + "/" + m_nMaxPg;
		
		if ( m_nHelpDv == 0 ) {
			switch ( m_nCurPg ) {
				case 1 :
					ChangeHelpBackgroundImage("UIHelpPvp", "h_pvp_bg1");
					break;
				default :
					break;
			}
			
			ChangeHelpForegroundText("UIHelpPvp", "h_pvp_txt" + m_nCurPg);
		} else if ( m_nHelpDv == 1 ) {
			switch ( m_nCurPg ) {
				case 1 :
					ChangeHelpBackgroundImage("UIHelpDgn", "h_dgn_bg1");
					break;
				default :
					break;
			}
			
			ChangeHelpForegroundText("UIHelpDgn", "h_dgn_txt" + m_nCurPg);
		} else if ( m_nHelpDv == 2 ) {
			switch ( m_nCurPg ) {
				case 1 :
					ChangeHelpBackgroundImage("UIHelpField", "h_field_bg1");
					break;
				default :
					break;
			}
			
			ChangeHelpForegroundText("UIHelpField", "h_field_txt" + m_nCurPg);
		}
	}
	
	/// <summary>
	/// Both help atlases come from the tutorial bundle loaded in Start.
	/// </summary>
	private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		UISprite sprtScn = trnfPnl.Find("Bg/Scn").GetComponent<UISprite>();
		sprtScn.atlas = (m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas);
		sprtScn.spriteName = sSprtNm;
	}
	
	private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		UISprite sprtScn = trnfPnl.Find("Bg/Scn/Des").GetComponent<UISprite>();
		sprtScn.atlas = (m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas);
		sprtScn.spriteName = sSprtNm;
	}
	
	/// <summary>
	/// Clamps the page to the range 1 to m_nMaxPg, sets the arrows for the ends, then redraws.
	/// </summary>
	public void GoHelpPrev()
	{
		m_nCurPg--;
		
		if ( m_nCurPg < 1 ) {
			m_nCurPg = 1;
		}
		
		if ( m_nCurPg == 1 ) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if ( m_nCurPg < m_nMaxPg ) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}
	
	public void GoHelpNext()
	{
		m_nCurPg++;
		
		if ( m_nCurPg > m_nMaxPg ) {
			m_nCurPg = m_nMaxPg;
		}
		
		if ( m_nCurPg == 1 ) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if ( m_nCurPg < m_nMaxPg ) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}
	
	public void CloseHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		trnfPnl.gameObject.SetActive(false);
		
		m_nScene = m_nOldScene;
	}
	
	/// <summary>
	/// Starts the tutorial; each GoNextStep call advances it one step.
	/// </summary>
	private void OpenGuide()
	{
		m_nTutoStep = 0;
		ProcessTutorial();
	}
	
	private void UpdGuideFinishHandler()
	{
	}
	
	/// <summary>
	/// Steps 1 and 2 show messages. Step 3 shows the pulsing click hint on the first dungeon slot
	/// (the same offset as slot D01 in row 0). Step 4 hides the hint and opens dungeon 1's popup.
	/// </summary>
	private void ProcessTutorial()
	{
		m_nTutoStep++;
		
		switch ( m_nTutoStep ) {
			case 1 : 
				DisplayMessage("[6A3409]Welcome to the world map of FLYFF All Stars. Each [E50000]region[-] consists of many dungeons that progressively get difficult.");
				break;
			case 2 :
				DisplayMessage("[6A3409]It won't be easy but if you remember the basics and you will make it through. Now, let's [E50000]enter[-] a dungeon.");
				break;
			case 3 :
				TurnOnButton(true, -0.082f, -0.285f);
				break;
			case 4 :
				TurnOnButton(false, -0.082f, -0.285f);
				SelectDungeonInGuide();
				break;
		}
	}
	
	private IEnumerator StartDisplayMessage(float fSec, string sMsg)
	{
		yield return new WaitForSeconds(fSec);
		
		DisplayMessage(sMsg);
	}
	
	/// <summary>
	/// The next button appears 2 s after a message is shown.
	/// </summary>
	private IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds(2f);
		
		m_trnfRoot.Find("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Hides the next button, shows the text, and starts the delayed button reveal.
	/// </summary>
	public void DisplayMessage(string sStr)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutoGirl");
		
		trnfPnl.Find("Text/Label").GetComponent<UILabel>().text = sStr;
		trnfPnl.Find("Text/Button").gameObject.SetActive(false);
		
		trnfPnl.gameObject.SetActive(true);
		
		StartCoroutine("StartShowButton");
	}
	
	/// <summary>
	/// Places the click hint by relative anchor offset and toggles its parent. When turned on, it
	/// pulses in scale between 0.9 and 1.1 over 0.9 s.
	/// </summary>
	private void TurnOnButton(bool bOn, float xOffset, float yOffset)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelWindow");
		
		Transform trnfClk = trnfPnl.Find("Click/Click");
		UIAnchor uiAnc = trnfClk.GetComponent<UIAnchor>();
		uiAnc.relativeOffset = new Vector2(xOffset, yOffset);
		
		trnfClk.parent.gameObject.SetActive(bOn);
		
		if ( bOn ) {
			TweenScale twSc = trnfClk.GetComponent<TweenScale>();
			twSc.from = new Vector3(0.9f, 0.9f, 0.9f);
			twSc.to = new Vector3(1.1f, 1.1f, 1.1f);
			twSc.duration = 0.9f;
			twSc.enabled = true;
		}
	}
	
	public void GoNextStep()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTutoGirl");
		trnfPnl.gameObject.SetActive(false);
		trnfPnl.Find("Text/Label").GetComponent<UILabel>().text = string.Empty;
		
		ProcessTutorial();
	}

	#endregion

	#region Free Battle
		
	/// <summary>
	/// Any empty team slot sends the player to the team prompt. Otherwise scene 3 is set, and the
	/// panel opens when GetFreeBattleInfoFinishHandler gets the reply.
	/// </summary>
	public void OpenFreeBattle()
	{
		bool bTeamYn = false;
		
		for ( int i = 0; i < CGameProxy.Instance.TeamList.Length; i++ ) {
			if ( CGameProxy.Instance.TeamList[i] == null ) {
				bTeamYn = true;
				break;
			}
		}
		
		if ( bTeamYn ) {
			ConfirmTeam();
			return;
		}
		
		m_nScene = 3;
		
		CGameProxy.Instance.GetFreeBattleInfo(m_nSelAreaIdx + 1);
	}
	
	/// <summary>
	/// Fills the free battle panel: location and difficulty icon, boost items with the same gold
	/// reset as the dungeon popup, all mercenaries, key counts, ticket count, and the last chosen
	/// difficulty toggle.
	/// </summary>
	private void GetFreeBattleInfoFinishHandler(int nDiflty)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelField");
		
		Transform trnfMse1 = trnfPnl.Find("Bg/MainSprite");
		
		Transform trnfSpr1 = trnfMse1.Find("SubBG1");
		
		trnfSpr1.Find("LocationSprite/LocationLabel").GetComponent<UILabel>().text = CGameProxy.Instance.SceneVO.Name;
		
		// The icon number (1 to 3) is SceneNo mod 3, with 0 mapped to 3; scene 7 gives 1 and scene
		// 9 gives 3.
		int nLvl = CGameProxy.Instance.SceneVO.SceneNo % 3;
		
		if ( nLvl == 0 ) {
			nLvl = 3;
		}
		
		trnfSpr1.Find("LocationSprite/LevelIconSprite").GetComponent<UISprite>().spriteName = "free_difficulty_" + nLvl;
		
		int nCkTm = 0;
		
		for ( int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++ ) {
			if ( CGameProxy.Instance.FreePassiveItemList[i].IsUse ) {
				nCkTm += CGameProxy.Instance.FreePassiveItemList[i].Price;
			}
		}

		// Gold Check
		if (CGameProxy.Instance.CurrentGold < nCkTm)
		{
			for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
			{
				CGameProxy.Instance.FreePassiveItemList[i].IsUse = false;
			}
		}

		Transform trnfPss = trnfSpr1.Find("PassiveItemSprite");
		
		m_nPssItemGold = 0;
		
		for ( int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++ ) {
			Transform trnfPss1 = trnfPss.Find("Passive" + (i + 1));
			
			trnfPss1.Find("GoldSprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[i].Price.ToString("###,###");
			
			if ( CGameProxy.Instance.FreePassiveItemList[i].IsUse ) {
				trnfPss1.Find("Check").gameObject.SetActive(true);
				
				m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[i].Price;
			} else {
				trnfPss1.Find("Check").gameObject.SetActive(false);
			}
		}
		
		Transform trnfMse2 = trnfMse1.Find("SubBG2");
		
		// Every mercenary is listed here, with none preselected and left out, so surplus rows are
		// counted against Count rather than Count - 1.
		Transform trnfGrid1 = trnfMse2.Find("PanelMerc/Grid");
		UIGrid uiGrid1 = trnfGrid1.GetComponent<UIGrid>();
		
		// 용병 선택
		int nMrcSlotCnt = trnfGrid1.childCount;
		
		for ( int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++ ) {
			Transform trnfPst = null;
			
			if ( i < nMrcSlotCnt ) {
				trnfPst = trnfGrid1.GetChild(i);
			} else {
				trnfPst = Instantiate(m_trnfItemPrf, trnfGrid1.position, Quaternion.identity) as Transform;
				trnfPst.parent = trnfGrid1;
				trnfPst.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}
			
			trnfPst.name = "M:" + i.ToString("0#");
			
			Transform trnfCharc = trnfPst.Find("Charc");
			DisplayHero(trnfCharc, CGameProxy.Instance.MercenaryList[i]);
		}
		
		if ( nMrcSlotCnt > CGameProxy.Instance.MercenaryList.Count ) {
			int nDck1 = nMrcSlotCnt - CGameProxy.Instance.MercenaryList.Count;

			for ( int i = 0; i < nDck1; i++ ) {
				Transform trnfPst = trnfGrid1.GetChild(nMrcSlotCnt - (i + 1));

				DestroyImmediate(trnfPst.gameObject);
			}
		}

		uiGrid1.Reposition();
		// 용병 선택 끝
		
		if ( CGameProxy.Instance.MercenaryList.Count > 0 ) {
			CGameProxy.Instance.SelectedMercenaryIndex = 0;
			
			trnfMse2.Find("NoHero").gameObject.SetActive(false);
		} else {
			trnfMse2.Find("NoHero").gameObject.SetActive(true);
		}
		
		int nCnt = 0;
		
		// The counts of items 10101, 10102 and 10103 go to the gold, silver and bronze key labels.
		// A missing item counts as 0.
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10101);
		
		if ( itemVO != null ) {
			nCnt = itemVO.Count;
		}
		
		Transform trnfMse3 = trnfMse1.Find("SubBG3");
		trnfMse3.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = nCnt.ToString("#,##0");
		
		int nCnt2 = 0;
		
		CItemVO itemVO2 = CGameProxy.Instance.GetItemVO(10102);
		
		if ( itemVO2 != null ) {
			nCnt2 = itemVO2.Count;
		}
		
		trnfMse3.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = nCnt2.ToString("#,##0");
		
		int nCnt3 = 0;
		
		CItemVO itemVO3 = CGameProxy.Instance.GetItemVO(10103);
		
		if ( itemVO3 != null ) {
			nCnt3 = itemVO3.Count;
		}
		
		trnfMse3.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = nCnt3.ToString("#,##0");
		
		Transform trnfMse4 = trnfMse1.Find("Button/OkButton/Sprite");
		// The ticket sprite and count use item 10200 + area code, so area code 2 uses 10202.
		trnfMse4.GetComponent<UISprite>().spriteName = "free_ticket" + (m_nSelAreaIdx + 1);
		
		int nCnt4 = 0;
		
		CItemVO itemVO4 = CGameProxy.Instance.GetItemVO(10200 + (m_nSelAreaIdx + 1));
		
		if ( itemVO4 != null ) {
			nCnt4 = itemVO4.Count;
		}
		
		trnfMse4.Find("Label").GetComponent<UILabel>().text = nCnt4 + "/10";
		
		Transform trnfMse5 = trnfMse1.Find("SubBG4");
		
		trnfPnl.gameObject.SetActive(true);
		
		trnfMse5.Find("Toggle" + nDiflty).GetComponent<UIToggle>().value = true;
		
		TweenScale twScl = trnfPnl.GetComponent<TweenScale>();
		twScl.PlayForward();
		twScl.enabled = true;
		
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayForward();
		twAlpha.enabled = true;
	}
	
	public void CloseFreeBattle()
	{
		m_nScene = 0;
		
		Transform trnfPnl = m_trnfRoot.Find("PanelField");
		
		TweenScale twScl = trnfPnl.GetComponent<TweenScale>();
		twScl.PlayReverse();
		twScl.enabled = true;
		
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;
		
		StartCoroutine("StartClosePanel", trnfPnl);
	}
	
	/// <summary>
	/// Two-argument DisplayHero: same card layout, but it never shows the arena badge.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
	{
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		
		UISprite sprtCharc = trnfCharc.GetComponent<UISprite>();
		sprtCharc.atlas = (Resources.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas);
         
		sprtCharc.spriteName = heroVO.ImageName;
		sprtCharc.depth = nDepth + 1;
        
		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
		
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		
		UILabel lblLv = trnfCharc.Find("Lv").GetComponent<UILabel>();
		lblLv.text = "Lv" + heroVO.Level;
		lblLv.depth = nDepth + 2;
		
		Transform trnfTmp1 = trnfCharc.Find("Num1");
		
		trnfTmp1.gameObject.SetActive(false);
        
		for ( int i = 0; i < 7; i++ ) {
			Transform trnfStr = trnfCharc.Find("S" + (i + 1));
			
			if ( i < heroVO.MaxEnchant ) {
				trnfStr.gameObject.SetActive(true);
				UISprite uiStr = trnfStr.GetComponent<UISprite>();
				uiStr.depth = nDepth + (20 + i);
				
				if ( i < heroVO.Enchant ) {
					uiStr.spriteName = "ico_star";
				} else {
					uiStr.spriteName = "ico_star_bg";
				}
			} else {
				trnfStr.gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = (nDepth + 19);
	}
	
	/// <summary>
	/// Same selection rule as TogglePassiveItem, applied to free battle items and m_nPssItemGold.
	/// </summary>
	public void ToggleFreePassiveItem()
	{
		
		Transform trnfSpr = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG1/PassiveItemSprite");
		
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		
		PlaySound(2);
		
		Transform trnfPss = trnfSpr.Find("Passive" + (nIdx + 1));
		
		if ( CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse ) {
			CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse = false;
			
			trnfPss.Find("Check").gameObject.SetActive(false);
			
			m_nPssItemGold -= CGameProxy.Instance.FreePassiveItemList[nIdx].Price;
		} else {
			if ( CGameProxy.Instance.CurrentGold < m_nPssItemGold + CGameProxy.Instance.FreePassiveItemList[nIdx].Price ) {
				Debug.Log(CGameProxy.Instance.Gold + ":" + (m_nPssItemGold + CGameProxy.Instance.FreePassiveItemList[nIdx].Price));
				
				Alert("Not enough Golds.");
				
				return;
			}
			
			CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse = true;
			
			trnfPss.Find("Check").gameObject.SetActive(true);
			m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[nIdx].Price;
		}
		
		trnfSpr.Find("PassiveExplain/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[nIdx].Description;
	}
	
	/// <summary>
	/// Requires at least one ticket of item 10200 + area code. It closes the panel, shows the
	/// loading sprite and sets scene 100 so Escape is ignored. It enters at difficulty 1 unless
	/// toggle 2 or 3 is on.
	/// </summary>
	public void GoFreeBattle()
	{
		int nCnt4 = 0;
		
		CItemVO itemVO4 = CGameProxy.Instance.GetItemVO(10200 + (m_nSelAreaIdx + 1));
		
		if ( itemVO4 != null ) {
			nCnt4 = itemVO4.Count;
		}
		
		if ( nCnt4 == 0 ) {
			Alert("Not enough Time Zone Tickets.");
			return;
		}
		
		CloseFreeBattle();
		
		Transform trnfPnl = m_trnfRoot.Find("Panel/Loading");
		UISprite sprtLoad = trnfPnl.GetComponent<UISprite>();
		
		CGameProxy.Instance.SetLoadingSprite(sprtLoad);
		
		trnfPnl.gameObject.SetActive(true);
		
		m_nScene = 100;
		
		Transform trnfPnl1 = m_trnfRoot.Find("PanelField");
		
		Transform trnfMse1 = trnfPnl1.Find("Bg/MainSprite");
		
		Transform trnfMse5 = trnfMse1.Find("SubBG4");
		
		int nDif = 1;
		
		if ( trnfMse5.Find("Toggle2").GetComponent<UIToggle>().value ) {
			nDif = 2;
		} else if ( trnfMse5.Find("Toggle3").GetComponent<UIToggle>().value ) {
			nDif = 3;
		}
		
		CGameProxy.Instance.EnterFreeBattle(m_nSelAreaIdx + 1, nDif);
	}
	
	/// <summary>
	/// Key item code chosen in SelectKeyReward, reused by ReSelectKeyReward and the reward handler.
	/// </summary>
	private int m_nSelKeyItemCd;
	
	/// <summary>
	/// Takes the key code from field 1 of the button name, so "Key:10102" gives 10102, and requires
	/// at least one key. The buttons stay hidden until the box animation ends, and scene 8 marks
	/// the box popup.
	/// </summary>
	public void SelectKeyReward()
	{
		m_nSelKeyItemCd = int.Parse(UIButton.current.name.Split(new char[]{':'})[1]);
		
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		
		if ( itemVO == null || itemVO.Count == 0 ) {
			Alert("Not enough Keys.");
			return;
		}
		
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		trnfPnl.Find("Bg/ReButton").gameObject.SetActive(false);
		trnfPnl.Find("Bg/CloseButton").gameObject.SetActive(false);
		
		m_nScene = 8;
		
		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}
	
    /// <summary>
    /// Repeats the last key choice, with the same key check.
    /// </summary>
    public void ReSelectKeyReward()
    {
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		
		if ( itemVO == null || itemVO.Count == 0 ) {
			Alert("Not enough Keys.");
			return;
		}
        
        Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		trnfPnl.Find("Bg/ReButton").gameObject.SetActive(false);
		trnfPnl.Find("Bg/CloseButton").gameObject.SetActive(false);
        
		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
    }
	
	/// <summary>
	/// The reply is ignored unless the scene is 8, so a reply arriving after the box closed does
	/// not reopen it. It shows either a hero (every star slot up to maxEnchant drawn empty) or an
	/// item for codes 0 (gold), 10000 and 20001 (diamond). It then refreshes the key counts and
	/// starts StartOpenBox.
	/// </summary>
	private void SelectKeyRewardFinishHandler(int nSelItemCd, int nItemCnt, CHeroVO heroVO)
	{
		Debug.Log("SelectKeyRewardFinishHandler : " + m_nScene);
		
		if ( m_nScene != 8 ) {
			return;
		}
		
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		Transform trnfInr = trnfPnl.Find("Bg");
		Transform trnfItm1 = trnfInr.Find("Item1");
		
		trnfItm1.localScale = new Vector3(0.1f, 0.1f, 0f);
		trnfItm1.localPosition = new Vector3(0, 64, 0);
		
		Transform trnfHro1 = trnfItm1.Find("Hero");
		Transform trnfImg1 = trnfItm1.Find("Img");
		
		if ( heroVO != null ) {
			trnfImg1.gameObject.SetActive(false);
			trnfHro1.gameObject.SetActive(true);
			
			Debug.Log(heroVO.HeroNo + ":" + heroVO.Character.CharacterNo);
			
			UISprite sprtWinImg = trnfHro1.Find("Charc").transform.GetComponent<UISprite>();
			sprtWinImg.atlas = (Resources.Load("UICharacter" + heroVO.Character.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas);
			sprtWinImg.spriteName = heroVO.Character.imageName;
			
			for ( int i = 0; i < 7; i++ ) {
				Transform trnfStr = trnfHro1.Find("Charc/S" + (i + 1));
				
				if ( i < heroVO.Character.maxEnchant ) {
					trnfStr.gameObject.SetActive(true);
					
					trnfStr.GetComponent<UISprite>().spriteName = "ico_star_bg";
				} else {
					trnfStr.gameObject.SetActive(false);
				}
			}
		} else {
			trnfImg1.gameObject.SetActive(true);
			trnfHro1.gameObject.SetActive(false);
			
			UISprite sprItmImg = trnfImg1.GetComponent<UISprite>();
			
			UILabel lblItmNm = trnfImg1.Find("Label").GetComponent<UILabel>();
			
			switch ( nSelItemCd ) {
				case 0 :
					sprItmImg.spriteName = "gold";
					lblItmNm.text = "Gold " + nItemCnt;
					break;
				case 10000 :
					CItemVO jewelItemVO = CGameProxy.Instance.GetItemVO(nSelItemCd);

					sprItmImg.spriteName = "jewel";
					lblItmNm.text = jewelItemVO.ItemName + " " + nItemCnt;
					break;
				case 20001 :
					sprItmImg.spriteName = "diamond";
					lblItmNm.text = "Diamond " + nItemCnt;
					break;
			}
		}

		CItemVO itemVO = null;

		itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);

		UISprite sprtKeyImg = trnfInr.Find("KeyBg/KeyIcon").GetComponent<UISprite>();
		// The key icon suffix is the code mod 10100, so 10101 gives freein_key1 and 10103 gives
		// freein_key3.
		sprtKeyImg.spriteName = "freein_key" + (m_nSelKeyItemCd % 10100);

		trnfInr.Find("KeyBg/Cnt").GetComponent<UILabel>().text = (itemVO.Count).ToString("#,##0");
		trnfInr.Find("KeyBg/Text").GetComponent<UILabel>().text = string.Format("{0}", itemVO.ItemName);
		
		trnfInr.Find("BoxSprite").gameObject.SetActive(true);
		trnfInr.Find("BoxOpen").gameObject.SetActive(false);

		trnfPnl.gameObject.SetActive(true);
		
		StartCoroutine("StartOpenBox");
		
		Transform trnfKYMM1 = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG3");
		
		switch ( m_nSelKeyItemCd ) {
			case 10101 :
				trnfKYMM1.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = (itemVO.Count).ToString("#,##0");
				break;
			case 10102 :
				trnfKYMM1.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = (itemVO.Count).ToString("#,##0");
				break;
			case 10103 :
				trnfKYMM1.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = (itemVO.Count).ToString("#,##0");
				break;
		}
	}
	
	/// <summary>
	/// After 1 s, if the scene is still 8, it swaps to the open box, spawns the effect (destroyed
	/// after 2 s), plays the item tweens and sound, and waits 0.8 s. The buttons come back in
	/// either case.
	/// </summary>
	private IEnumerator StartOpenBox()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		
		Transform trnfInr = trnfPnl.Find("Bg");
		
		Transform trnfItm1 = trnfInr.Find("Item1");

		trnfItm1.localPosition = new Vector3(0, 64, 0);
		
		yield return new WaitForSeconds(1);
		
		if ( m_nScene == 8 ) {
			trnfInr.Find("BoxSprite").gameObject.SetActive(false);
			trnfInr.Find("BoxOpen").gameObject.SetActive(true);
						
			Transform trnfTmp1 = Instantiate(m_trnfRsltPrf, trnfInr.position, Quaternion.identity) as Transform;
			trnfTmp1.parent = trnfInr;
			trnfTmp1.localScale = new Vector3(360, 360, 360);
			trnfTmp1.localPosition = new Vector3(0, 40, 0);
			
			Destroy(trnfTmp1.gameObject, 2f);
			
			TweenScale twScl = trnfItm1.GetComponent<TweenScale>();
			twScl.ResetToBeginning();
			twScl.enabled = true;
			
			TweenPosition twPos = trnfItm1.GetComponent<TweenPosition>();
			twPos.ResetToBeginning();
			twPos.enabled = true;
			
			PlaySound(3);
			
			yield return new WaitForSeconds(0.8f);
		}
		
		trnfInr.Find("ReButton").gameObject.SetActive(true);
		trnfInr.Find("CloseButton").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Closes only once the close button is visible, which happens after the box animation, and
	/// returns to scene 3.
	/// </summary>
	public void CloseKeyReward()
	{
		
		if ( m_trnfRoot.Find("PanelBoxReward/Bg/CloseButton").gameObject.activeSelf ) {
			m_nScene = 3;
			
			m_trnfRoot.Find("PanelBoxReward").gameObject.SetActive(false);
		}
	}

	#endregion
	
	#region Random Visit
	/// <summary>
	/// Leaves for the visit scene with an empty VisitedUserId.
	/// </summary>
	public void GoRandomVisit()
	{
		CGameProxy.Instance.VisitedUserId = string.Empty;
		
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	#endregion
	
	#region 동기
	/// <summary>
	/// Refreshes the top bar. While the arena is in front (scene 5), it also refreshes the arena's
	/// entry count and remaining time.
	/// </summary>
	public void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
		
        if ( m_nScene == 5 ) {
            CPvpAccountVO pvpAccount = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx].PvpAccountVO;

            Transform trnfPnl = m_trnfRoot.Find("PanelPvp/Bg/Sprite/TabSprite1");

            trnfPnl.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = pvpAccount.CurrentAppCount + " / 10";
            trnfPnl.Find("Sprite/LabelLarge2").GetComponent<UILabel>().text = pvpAccount.RemainTime;
        }
	}
	
	public void UpdateMessageHandler(string sCnts)
	{
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The postbox badge follows the new-mail flag.
	/// </summary>
	private void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}
	
	public void GoHome()
	{
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}

	public void GoShopWing()
	{
		CGameProxy.Instance.GoShopWing("areamap");
	}
	
	public void GoShopGold()
	{
		CGameProxy.Instance.GoShopGold("areamap");
	}
	
	public void GoShopDiamond()
	{
		CGameProxy.Instance.GoShopDiamond("areamap");
	}
	#endregion
}
