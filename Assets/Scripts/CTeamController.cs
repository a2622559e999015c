/*
 * Runs the team-management scene: three 3D slots for the active team, a scrollable grid of owned
 * heroes, and a stack of modal panels for the selected hero (popup, profile, enchant, fusion,
 * jewels, stone making, active item, equipment forging, selling, help). The panels share the
 * selected hero in m_heroVO and a scene code in m_nScene, which Update and ProcessBack read to
 * decide which input is live and what the back key closes. Game actions go through CGameProxy: the
 * caller hooks a handler to a Finish event and sends the request, and the handler unhooks itself
 * before it redraws. Panels open and close by activating transforms found by path under "UI Root",
 * so the hierarchy names here must match the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CTeamController : MonoBehaviour
{
    //// 내가 추가한 변수
    int m_nScene;
    /// <summary>
    /// Number of enchant material slots (H1 to H3) that UpdateEnchant fills. It is also one term in
    /// the size of the exclusion array built by SetArrayExceptHeroNo.
    /// </summary>
    int m_nMaxEnchTarget = 3;
    /// <summary>
    /// HeroNo of the hero shown in the popup, or -1 when none. ClosePopup and RefreshAll reset it.
    /// </summary>
    int m_nSelHeroNo = -1;
    /// <summary>
    /// Team slot index (0 to 2) passed to ExchangeHeroes. WithDraw passes -1 to take the hero out
    /// of the team instead of placing it.
    /// </summary>
    int m_nRegNo = -1;
    /// <summary>
    /// Skip-once flag shared by SetSortHandler and UpdateEnchant. Whichever of them runs first
    /// clears it without sorting, and later calls of both sort.
    /// </summary>
    bool m_bFirst = true;
    bool m_bFirst2 = true;

    //// 내가 추가한 변수
    int m_nSelCompHeroNo = -1;

    #pragma warning disable 0219
    Transform m_trnfRoot;
    Transform m_trnfTopUI;
    /// <summary>
    /// Rows of grid cells that Refresh fills; multiplied by the grid's maxPerLine to get the cell
    /// count.
    /// </summary>
    int m_nTeamMaxLine = 6;
    Transform m_trnfGrid;
    UIReuseGrid m_grid;
    Transform m_trnfWindow;
    Transform m_trnfPopup;
    /// <summary>
    /// Stone-making result from MakeStoneHandler. It is empty while nothing is pending, "E" on a
    /// code mismatch and "N" on failure, and any other value shows success. CloseMakeStone will not
    /// close while it is non-empty, and SetEnableButton empties it.
    /// </summary>
    string m_sRslt = string.Empty;
    /// <summary>
    /// The three 3D team slot transforms found in Start. Team models are spawned at and parented
    /// under them.
    /// </summary>
    Transform[] m_arrPos;
    /// <summary>
    /// Model currently spawned in each team slot, kept so RefreshTeamInfo can destroy the old one
    /// before placing the new one.
    /// </summary>
    Transform[] m_arrTrnf;
    /// <summary>
    /// Hero count when the grid was last built. UpdateTeam rebuilds the grid only when the live
    /// count differs.
    /// </summary>
    int m_prevHeroCount;

    bool m_bActFirst = true;
    /// <summary>
    /// Lock flags (0 or 1) for the three gear slots. SelectLock sets them from the toggles and
    /// SelectEquipment joins them as "a:b:c".
    /// </summary>
    int[] m_nArrPrtct = new int[3];

    Transform m_trnEnchPanelView;
    Transform m_trnfEnchPrf;
    Transform m_trnfEnchFailPrf;
    Transform m_trnfEnchGrid;
    UIReuseGrid m_enchGrid;
    UILabel m_uiLblSucPer;
    /// <summary>
    /// Enchant materials chosen so far, at most three. A chosen item is removed from m_enchGrid
    /// while held here and is put back on deselect or on closing the panel.
    /// </summary>
    List<IReuseCellData> m_enchCellDataList;
    Transform m_trnfCompRslt;
    /// <summary>
    /// Set by a press on a team model and required by the release, so only a press and a release
    /// that both land on a model open the popup.
    /// </summary>
    bool m_isMouseDown;
    Transform m_trnfSel;
    Animator m_ani;
    /// <summary>
    /// Call counter that makes SetSortHandler2 ignore its first two calls.
    /// </summary>
    int m_nFirst3 = 0;
    /// <summary>
    /// Gold cost worked out by UpdateEnchant and checked by EnchantHero.
    /// </summary>
    int m_nEnchGold = 0;
    int m_nCompGold = 0;
    /// <summary>
    /// The hero shown in the popup. Every panel reads it and UpdateHero redraws from it.
    /// </summary>
    CHeroVO m_heroVO;

    AudioClip m_auStart;
    AudioClip m_auSmmnResult;
    AudioClip m_auEnchTrue;
    AudioClip m_auEnchFalse;
    AudioClip m_auSell;
    AudioClip m_auJwlStart;
    AudioClip m_auJwlSuccess;
    AudioClip m_auJwlFailure;
    AudioClip m_auEquip;
    AudioClip m_auLock;
    AudioClip m_auEqmt;

    /// <summary>
    /// Star sprite that Update blinks while the enchant panel is open; null stops the blinking.
    /// </summary>
    UISprite m_uiSprtEnchStar = null;
    /// <summary>
    /// Seconds added up while a star blinks; DisplayStar uses only the whole seconds.
    /// </summary>
    float m_fSec = 0.0f;
    /// <summary>
    /// HeroNos that may not be offered as enchant material, rebuilt by SetArrayExceptHeroNo.
    /// </summary>
    int[] nArrExceptHeroNo;
    Transform m_trnfShwPrf;
    Transform m_trnfInstPrf;
    Transform m_trnfItemPrf;
    bool m_bDrag = false;

    int m_nTeamRow = 0;

    AssetBundle m_bundleTuto;
    int m_nOldScene;

    /// <summary>
    /// Set when an alert opens after the character camera was switched off, so CloseAlert switches
    /// it back on.
    /// </summary>
    bool m_bRecvyCam;
    /// <summary>
    /// Code of the stone being made. While it is non-zero StartMakeStone ignores clicks, until
    /// SetEnableButton clears it.
    /// </summary>
    int m_nSelStoneCd;
    int m_nRsltStoneCd;
    /// <summary>
    /// Active item code toggled in the active item panel, compared with the hero's code when the
    /// panel closes.
    /// </summary>
    int m_nSelActItem;

    /// <summary>
    /// Help paging: m_nMaxPg pages, the current page m_nCurPg, and the help set m_nHelpDv (0
    /// enchant, 1 fusion, 2 active item, 3 equipment).
    /// </summary>
    int m_nMaxPg;
    int m_nCurPg;
    int m_nHelpDv;
    #pragma warning restore 0219

    /// <summary>
    /// Caches UI transforms and grid components before Start runs. The scene must contain "UI Root"
    /// with these child paths: a missing one returns null and the next call on it throws.
    /// </summary>
    void Awake()
    {
        this.m_trnfRoot = GameObject.Find("UI Root").transform;
        this.m_trnfTopUI = this.m_trnfRoot.Find("PanelTopUI/TopUI");
        // Bundle that ChangeHelpBackgroundImage and ChangeHelpForegroundText load the help atlases
        // from.
        this.m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");

        this.m_trnfItemPrf = Resources.Load("Item", typeof(Transform)) as Transform;

        this.m_trnfGrid = this.m_trnfRoot.Find("PanelView/Grid");
        this.m_grid = this.m_trnfGrid.GetComponent<UIReuseGrid>();
        // The reuse grid creates its cells as TeamCell. The enchant grid below uses the same cell
        // type, and the two differ only in the click delegate put into each cell's data.
        this.m_grid.m_CellType = typeof(TeamCell);

        this.m_trnfCompRslt = this.m_trnfRoot.Find("PanelCompResult");

        // For Popup(정보창)
        this.m_trnfPopup = this.m_trnfRoot.Find("PanelBg/Popup");

        // For Window(모험,아레나,대장장이)
        this.m_trnfWindow = this.m_trnfRoot.Find("PanelWindow");

        // For Enchant
        this.m_uiLblSucPer = this.m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/Ench/SucPer").GetComponent<UILabel>();
        this.m_trnEnchPanelView = this.m_trnfRoot.Find("PanelEnch/PanelView");
        this.m_trnfEnchGrid = this.m_trnfRoot.Find("PanelEnch/PanelView/Grid");
        this.m_enchGrid = this.m_trnfEnchGrid.GetComponent<UIReuseGrid>();
        this.m_enchGrid.m_CellType = typeof(TeamCell);
        this.m_enchCellDataList = new List<IReuseCellData>();
    }

	/// <summary>
	/// Builds the first view: team models, clips, effect prefabs, proxy event hooks, the sorted
	/// hero grid, and then a jump straight into a hero's popup when another scene asked for one.
	/// </summary>
	private void Start()
    {
        // 인게임 배경음량 off일 경우
        if (CGameProxy.Instance.SOUND == "N") {
            // Disables the whole AudioSource, so PlaySound and the jewel clips in StartProgress
            // and DisplayMakeStoneResult make no sound either.
            base.audio.enabled = false;
        }

        this.m_arrPos = new Transform[3];
        // Slot positions 0 to 2. RefreshTeamInfo spawns the team models at these.
        this.m_arrPos[0] = GameObject.Find("Pos1").transform;
        this.m_arrPos[1] = GameObject.Find("Pos2").transform;
        this.m_arrPos[2] = GameObject.Find("Pos3").transform;

        this.m_trnfShwPrf = Resources.Load("CharShadow", typeof(Transform)) as Transform;

        // 최초 진입 시 팀 선택
        this.m_trnfWindow.Find("Team" + (CGameProxy.Instance.ActiveTeam + 1)).GetComponent<UIToggle>().value = true;

        this.m_arrTrnf = new Transform[3];

        // Must run after m_arrPos and m_arrTrnf exist, since it reads both.
        this.RefreshTeamInfo();

        this.m_trnfWindow.Find("Count/Label").GetComponent<UILabel>().text = string.Format("My Heroes {0}/{1}", CGameProxy.Instance.HeroList.Count, CGameProxy.Instance.MaxSlot);

        this.m_bFirst2 = false;

        AssetBundle bndSound = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        // The clips are loaded once here and played later by code through PlaySound, or directly
        // for the jewel ones.
        this.m_auStart = bndSound.Load("001_main_progress_001", typeof(AudioClip)) as AudioClip;
        this.m_auSmmnResult = bndSound.Load("001_main_summon_001", typeof(AudioClip)) as AudioClip;
        this.m_auEnchTrue = bndSound.Load("001_main_buildupsuccess_001", typeof(AudioClip)) as AudioClip;
        this.m_auEnchFalse = bndSound.Load("001_main_buildupfail_001", typeof(AudioClip)) as AudioClip;
        this.m_auSell = bndSound.Load("001_main_sell_001", typeof(AudioClip)) as AudioClip;
        this.m_auLock = bndSound.Load("001_main_itemlock_001", typeof(AudioClip)) as AudioClip;
        this.m_auEqmt = bndSound.Load("001_main_itemproduction_001", typeof(AudioClip)) as AudioClip;
        this.m_auJwlStart = bndSound.Load("001_main_gemmixing_001", typeof(AudioClip)) as AudioClip;
        this.m_auJwlSuccess = bndSound.Load("001_main_gemmixsucess_001", typeof(AudioClip)) as AudioClip;
        this.m_auJwlFailure = bndSound.Load("001_main_gemmixfail_001", typeof(AudioClip)) as AudioClip;
        this.m_auEquip = bndSound.Load("001_main_gemequip_001", typeof(AudioClip)) as AudioClip;

        AssetBundle bndEfft = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        this.m_trnfEnchPrf = bndEfft.Load("enchant_FX", typeof(Transform)) as Transform;
        this.m_trnfEnchFailPrf = bndEfft.Load("enchant_fail_FX", typeof(Transform)) as Transform;
        this.m_trnfInstPrf = bndEfft.Load("ItemInstall_fx", typeof(Transform)) as Transform;

        // Each hook added here is removed in OnDestroy. The direct call paints the resource bar at
        // once instead of waiting for an UpdateResource event.
        CGameProxy.Instance.UpdateResource += this.UpdateResourceHandler;
        CGameProxy.Instance.UpdateMessage += this.UpdateMessageHandler;
        CGameProxy.Instance.UpdatePostBox += this.UpdatePostBoxHandler;
        this.UpdateResourceHandler();

        // SetHeroList fills the grid in HeroList order. The sort then reorders both the list and
        // the grid by whichever sort toggle is on.
        this.SetHeroList();
        if (this.m_trnfRoot.Find("PanelWindow/ToggleExpr").GetComponent<UIToggle>().value) {
            this.SortByExperience(this.m_grid);
        } else {
            this.SortByGrade(this.m_grid);
        }

        // DirHeroIndex 0 or more means another scene asked to open a team member's popup. It
        // indexes TeamList and is reset to -1 so that entering the scene again does not reopen it.
        if (CGameProxy.Instance.DirHeroIndex > -1) {
            CHeroVO vo = CGameProxy.Instance.TeamList[CGameProxy.Instance.DirHeroIndex];
            CGameProxy.Instance.DirHeroIndex = -1;
            this.m_nSelHeroNo = vo.HeroNo;
            this.OpenHeroPopup(true);

            // TeamPopupNo 1 continues into enchanting, only if the hero can still gain a star, and
            // 2 continues into equipment. It is cleared afterwards in the same way as
            // DirHeroIndex.
            if (CGameProxy.Instance.TeamPopupNo == 1) {
                if (vo.MaxEnchant > vo.Enchant) {
                    this.OpenEnchant();
                }
            } else if (CGameProxy.Instance.TeamPopupNo == 2) {
                // 장비창 열기
                this.OpenEquipment();
            }
            CGameProxy.Instance.TeamPopupNo = -1;
        }

        // Paints the post box badge from the current flag rather than waiting for an UpdatePostBox
        // event.
        this.UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
    }

    /// <summary>
    /// Rebuilds the main grid from HeroList. Each hero gets one TeamCellData holding its list index
    /// and a delegate to OnClickHandler, and all cells are refreshed together at the end.
    /// </summary>
    private void SetHeroList()
    {
        //1. 보유한 주인공(SpriteAnimation) 에 대한 정보를 셋팅
        this.m_prevHeroCount = CGameProxy.Instance.HeroList.Count;
        // Old cells are cleared only when some exist. m_prevHeroCount is taken first so that
        // UpdateTeam can later tell whether the hero count changed.
        if (this.m_trnfGrid.childCount != 0) {
            this.m_grid.ClearItem(false);
        }

        for (int i = 0; i < this.m_prevHeroCount; i++) {
            CHeroVO heroVO = CGameProxy.Instance.HeroList[i];

            TeamCellData data = new TeamCellData();
            data.Index = i;
            data.heroVO = heroVO;
            data.sEventClickMethod = new EventDelegate(this, "OnClickHandler");
            this.m_grid.AddItem(data, false);
        }

        this.m_grid.UpdateAllCellData();

        // Shows the shop button only while 8 or fewer heroes are owned: 8 shows it and 9 hides it.
        if (m_prevHeroCount <= 8) {
            m_trnfWindow.Find("ButtonGoShop").gameObject.SetActive(true);
        } else {
            m_trnfWindow.Find("ButtonGoShop").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes the three handlers hooked in Start. The null check covers teardown where the proxy
    /// instance is already gone.
    /// </summary>
    void OnDestroy()
    {
        if (CGameProxy.Instance != null) {
            CGameProxy.Instance.UpdatePostBox -= this.UpdatePostBoxHandler;
            CGameProxy.Instance.UpdateMessage -= this.UpdateMessageHandler;
            CGameProxy.Instance.UpdateResource -= this.UpdateResourceHandler;
        }
    }

    /// <summary>
    /// Runs every frame. It advances the enchant star blink, takes taps on team models in scene 0,
    /// drag-rotates the popup model in scene 1, and in any scene sends Escape to ProcessBack.
    /// </summary>
    void Update()
    {
        if (this.m_uiSprtEnchStar != null) {
            this.m_fSec += Time.deltaTime;
            this.DisplayStar();
        }

        if (this.m_nScene == 0) {
            // Release half of a tap. The popup opens only when the release ray hits a "Character"
            // collider within 100 units, no NGUI widget is hovered, and the press also began on a
            // model.
            if (Input.GetMouseButtonUp(0)) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 100)) {
                    if (UICamera.hoveredObject != null) {
                        this.m_isMouseDown = false;
                        // A hovered NGUI widget means the tap belongs to the UI, so the pending
                        // press is dropped.
                        return;
                    }

                    if (hit.collider.tag == "Character" && this.m_isMouseDown) {
                        this.m_isMouseDown = false;
                        this.m_trnfSel = hit.collider.transform;

                        // RefreshTeamInfo names team models "ModelName:HeroNo", so field 1 is the
                        // hero number; for example, "Model:42" gives 42. The popup opens in team
                        // mode.
                        this.m_nSelHeroNo = int.Parse(this.m_trnfSel.name.Split(':')[1]);
                        // 캐릭터 창
                        this.OpenHeroPopup(true);
                    }
                }

                this.m_isMouseDown = false;
            }
            // 마우스를 클릭 할 때
            else if (Input.GetMouseButtonDown(0)) {
                // Press half: only a press that hits a "Character" collider while no widget is
                // hovered arms m_isMouseDown for the release above.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 100)) {
                    if (UICamera.hoveredObject != null) {
                        return;
                    }

                    if (hit.collider.tag == "Character") {
                        this.m_isMouseDown = true;
                    }
                }
            }
        }

        if (this.m_nScene == 1) {
            // 팀 로테이션
            if (Input.touchCount > 0) {
                // Rotation follows the first touch only. The popup model is the single child of
                // "Charc" under "Charc Camera", placed there by OpenHeroPopup.
                Transform trnfChar = GameObject.Find("Charc Camera").transform.Find("Charc").GetChild(0);
                if (Input.touches[0].phase == TouchPhase.Began) {
                    // The drag arms only if the touch begins on a "Character" collider seen
                    // through the character camera.
                    Ray ray = GameObject.Find("Charc Camera").camera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit, 100)) {
                        if (hit.collider.tag == "Character") {
                            this.m_bDrag = true;
                        }
                    }
                } else if (Input.touches[0].phase == TouchPhase.Moved) {
                    if (this.m_bDrag && Input.touches[0].deltaTime > 0) {
                        // Turn amount is horizontal pixels per second divided by 100, and it is
                        // subtracted from the y angle, so its sign sets the direction. For
                        // example, 20 px in 0.02 s gives 20 / 0.02 / 100 = 10 degrees. The
                        // deltaTime > 0 check above keeps this from dividing by zero.
                        float fDir = Input.touches[0].deltaPosition.x / Input.touches[0].deltaTime / 100;
                        if (Input.touches[0].deltaPosition.x < 0) {
                            trnfChar.localEulerAngles = new Vector3(trnfChar.localEulerAngles.x, trnfChar.localEulerAngles.y - fDir, trnfChar.localEulerAngles.z);
                        } else {
                            trnfChar.localEulerAngles = new Vector3(trnfChar.localEulerAngles.x, trnfChar.localEulerAngles.y - fDir, trnfChar.localEulerAngles.z);
                        }
                    }
                }
            }

            // Releasing button 0 ends the drag, so the next Moved phase does nothing until a new
            // touch begins on the model.
            if (Input.GetMouseButtonUp(0)) {
                this.m_bDrag = false;
            }
        }

        // 뒤로 가기
        if (Input.GetKeyDown(KeyCode.Escape)) {
            this.ProcessBack();
        }
    }

    /// <summary>
    /// Plays a clip by code: 1 m_auStart, 2 m_auSmmnResult, 3 m_auEnchTrue, 4 m_auEnchFalse, 5
    /// m_auSell, 6 m_auEquip, 7 m_auLock and 8 m_auEqmt. Any other code plays nothing.
    /// </summary>
    private void PlaySound(int nSnd)
    {
        switch (nSnd) {
            case 1:
                base.audio.PlayOneShot(this.m_auStart);
                break;
            case 2:
                base.audio.PlayOneShot(this.m_auSmmnResult);
                break;
            case 3:
                base.audio.PlayOneShot(this.m_auEnchTrue);
                break;
            case 4:
                base.audio.PlayOneShot(this.m_auEnchFalse);
                break;
            case 5:
                base.audio.PlayOneShot(this.m_auSell);
                break;
            case 6:
                base.audio.PlayOneShot(this.m_auEquip);
                break;
            case 7:
                base.audio.PlayOneShot(this.m_auLock);
                break;
            case 8:
                base.audio.PlayOneShot(this.m_auEqmt);
                break;
        }
    }

    /// <summary>
    /// Blinks the star once per second from the whole seconds of m_fSec: even seconds show
    /// "ico_star" and odd seconds "ico_star_bg". For example, 2.4 s gives 2 (filled) and 3.1 s
    /// gives 3 (empty). The name check avoids reassigning the sprite on every frame.
    /// </summary>
    private void DisplayStar()
    {
        if ((((int)this.m_fSec) % 2) == 0) {
            if (this.m_uiSprtEnchStar.spriteName != "ico_star") {
                this.m_uiSprtEnchStar.spriteName = "ico_star";
            }
        } else {
            if (this.m_uiSprtEnchStar.spriteName != "ico_star_bg") {
                this.m_uiSprtEnchStar.spriteName = "ico_star_bg";
            }
        }
    }

    public void SetSortHandler()
    {
        // Only the toggle that turns on sorts. When one toggle turns off and another turns on, the
        // off event returns here, so the grid is sorted once.
        if (!UIToggle.current.value) {
            return;
        }

        // The first call is skipped because Start has already sorted by the toggle state.
        if (!this.m_bFirst) {
            if (UIToggle.current.name == "ToggleExpr") {
                this.SortByExperience(this.m_grid);
            } else {
                this.SortByGrade(this.m_grid);
            }
        }

        this.m_bFirst = false;
    }

    /// <summary>
    /// Sorts HeroList and the grid with the same comparison, made descending by the -1, so the two
    /// orders stay matched. For example, experiences 50, 200 and 120 become 200, 120, 50.
    /// </summary>
    private void SortByExperience(UIReuseGrid uiGrid)
    {
        CGameProxy.Instance.HeroList.Sort(delegate(CHeroVO x, CHeroVO y) { return -1 * x.CampareExperience.CompareTo(y.CampareExperience); });
        uiGrid.SortList(delegate(IReuseCellData x, IReuseCellData y) { return -1 * ((x as TeamCellData).heroVO.CampareExperience.CompareTo((y as TeamCellData).heroVO.CampareExperience)); });
    }

    /// <summary>
    /// Same as SortByExperience, but it orders both the list and the grid by CampareGrade, highest
    /// first.
    /// </summary>
    private void SortByGrade(UIReuseGrid uiGrid)
    {
        CGameProxy.Instance.HeroList.Sort(delegate(CHeroVO x, CHeroVO y) { return -1 * x.CampareGrade.CompareTo(y.CampareGrade); });
        uiGrid.SortList(delegate(IReuseCellData x, IReuseCellData y) { return -1 * ((x as TeamCellData).heroVO.CampareGrade.CompareTo((y as TeamCellData).heroVO.CampareGrade)); });
    }

    /// <summary>
    /// Fills the active item tooltip from the hero's ActiveItemCode and shows it;
    /// CloseActiveItemTooltip hides it again.
    /// </summary>
    public void DisplayActiveItemTooltip()
    {
        Transform trnfToolTip = this.m_trnfRoot.Find("PanelBg/Bg/Frame/Active/Tooltip");
        CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem(this.m_heroVO.ActiveItemCode);
        trnfToolTip.Find("Label1").GetComponent<UILabel>().text = activeItemVO.ItemName;
        trnfToolTip.Find("Label2").GetComponent<UILabel>().text = activeItemVO.Description;
        trnfToolTip.gameObject.SetActive(true);
    }

    public void DisplayEquipmentTooltip()
    {
        // The last character of the trigger's name picks the slot: 1 attack gear, 2 defence gear,
        // 3 HP gear. For example, "Eqmt2" opens the defence tooltip, and an empty slot leaves its
        // tooltip hidden.
        int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1));
        Transform trnfToolTip = this.m_trnfRoot.Find("PanelBg/Bg/Frame/Eqmt" + nIdx + "/Tooltip");
        switch (nIdx) {
            case 1:
                if (this.m_heroVO.EquipmentAp != null) {
                    trnfToolTip.Find("Label1").GetComponent<UILabel>().text = this.m_heroVO.EquipmentAp.EquipmentName;
                    trnfToolTip.Find("Label2").GetComponent<UILabel>().text = string.Format("Pow +{0}", this.m_heroVO.EquipmentAp.EquipmentValue);
                    // LegendCode 0 means the gear has no legend line. Otherwise LegendValue is
                    // shown as a percentage, so 0.25 reads "+25%".
                    if (this.m_heroVO.EquipmentAp.LegendCode == 0) {
                        trnfToolTip.Find("Label3").GetComponent<UILabel>().text = string.Empty;
                    } else {
                        trnfToolTip.Find("Label3").GetComponent<UILabel>().text = this.m_heroVO.EquipmentAp.LegendName + " +" + (this.m_heroVO.EquipmentAp.LegendValue * 100) + "%";
                    }
                    trnfToolTip.gameObject.SetActive(true);
                }
                break;
            case 2:
                if (this.m_heroVO.EquipmentDp != null) {
                    trnfToolTip.Find("Label1").GetComponent<UILabel>().text = this.m_heroVO.EquipmentDp.EquipmentName;
                    trnfToolTip.Find("Label2").GetComponent<UILabel>().text = string.Format("Def +{0}", this.m_heroVO.EquipmentDp.EquipmentValue);
                    if (this.m_heroVO.EquipmentDp.LegendCode == 0) {
                        trnfToolTip.Find("Label3").GetComponent<UILabel>().text = string.Empty;
                    } else {
                        trnfToolTip.Find("Label3").GetComponent<UILabel>().text = this.m_heroVO.EquipmentDp.LegendName + " +" + (this.m_heroVO.EquipmentDp.LegendValue * 100) + "%";
                    }
                    trnfToolTip.gameObject.SetActive(true);
                }
                break;
            case 3:
                if (this.m_heroVO.EquipmentHp != null) {
                    trnfToolTip.Find("Label1").GetComponent<UILabel>().text = this.m_heroVO.EquipmentHp.EquipmentName;
                    trnfToolTip.Find("Label2").GetComponent<UILabel>().text = string.Format("HP +{0}", this.m_heroVO.EquipmentHp.EquipmentValue);
                    if (this.m_heroVO.EquipmentHp.LegendCode == 0) {
                        trnfToolTip.Find("Label3").GetComponent<UILabel>().text = string.Empty;
                    } else {
                        trnfToolTip.Find("Label3").GetComponent<UILabel>().text = this.m_heroVO.EquipmentHp.LegendName + " +" + (this.m_heroVO.EquipmentHp.LegendValue * 100) + "%";
                    }
                    trnfToolTip.gameObject.SetActive(true);
                }
                break;
        }
    }

    public void CloseEquipmentTooltip()
    {
        // The trigger sits on the tooltip itself, so clicking the tooltip hides it.
        UIEventTrigger.current.gameObject.SetActive(false);
    }

    public void OnClickHandler()
    {
        // The hero number is the third ':'-separated field of the cell name, as in the
        // "007:Item:42" names built elsewhere in this class. The popup opens in grid mode, so its
        // buttons follow IsParty for the active team.
        this.m_nSelHeroNo = int.Parse(UIEventTrigger.current.name.Split(':')[2]);
        this.OpenHeroPopup(false);
    }

    /// <summary>
    /// 캐릭터 창 띄우기
    /// </summary>
    private void OpenHeroPopup(bool bTeam)
    {
        // 내가 추가한 코드
        this.m_nScene = 1;
        // The scene code is already 1 here, so Update switches from team taps to drag rotation
        // while the popup panel is shown.
        this.m_trnfPopup.parent.gameObject.SetActive(true);

        // 팀 안에 있나 or 밖에 있나
        if (bTeam) {
            // From a team slot the hero is known to be in the team, so only Reorder and Withdraw
            // show. From the grid, membership in the active team chooses between that pair and
            // Parti.
            this.m_trnfPopup.Find("Parti").gameObject.SetActive(false);
            this.m_trnfPopup.Find("Reorder").gameObject.SetActive(true);
            this.m_trnfPopup.Find("Withdraw").gameObject.SetActive(true);
        } else {
            if (this.IsParty(CGameProxy.Instance.ActiveTeam, this.m_nSelHeroNo)) {
                this.m_trnfPopup.Find("Parti").gameObject.SetActive(false);
                this.m_trnfPopup.Find("Reorder").gameObject.SetActive(true);
                this.m_trnfPopup.Find("Withdraw").gameObject.SetActive(true);
            } else {
                this.m_trnfPopup.Find("Parti").gameObject.SetActive(true);
                this.m_trnfPopup.Find("Reorder").gameObject.SetActive(false);
                this.m_trnfPopup.Find("Withdraw").gameObject.SetActive(false);
            }
        }

        // Init runs before any of the hero's values are read. Clearing IsNew removes the "New"
        // mark that DisplayHero draws on the hero's card.
        this.m_heroVO = CGameProxy.Instance.GetHeroByHeroNo(this.m_nSelHeroNo);
        this.m_heroVO.Init();
        this.m_heroVO.IsNew = false;

        GameObject.Find("Charc Camera").camera.enabled = true;

        UIButton uiBtnEnch = this.m_trnfRoot.Find("PanelBg/Bg/ButtonEnch").GetComponent<UIButton>();
        UISprite uiSprtBg = uiBtnEnch.transform.Find("Background").GetComponent<UISprite>();
        UILabel uiLblBg = uiBtnEnch.transform.Find("Label").GetComponent<UILabel>();
        // The enchant button is drawn fully opaque while a star can still be gained, and at alpha
        // 0.498 once Enchant reaches MaxEnchant. Only its look changes; OpenEnchant checks the
        // limit again itself.
        if (this.m_heroVO.MaxEnchant > this.m_heroVO.Enchant) {
            uiSprtBg.color = uiLblBg.color = uiBtnEnch.defaultColor = new Color(1, 1, 1, 1);
        } else {
            uiSprtBg.color = uiLblBg.color = uiBtnEnch.defaultColor = new Color(1, 1, 1, 0.498f);
        }

        UIButton uiBtnComp = this.m_trnfRoot.Find("PanelBg/Bg/ButtonComp").GetComponent<UIButton>();
        UISprite uiSprtBg2 = uiBtnComp.transform.Find("Background").GetComponent<UISprite>();
        UILabel uiLblBg2 = uiBtnComp.transform.Find("Label").GetComponent<UILabel>();
        // Fusion looks available under the same three conditions that OpenCompose checks: fully
        // enchanted, level 30 or more, and MaxEnchant below 7.
        if (this.m_heroVO.MaxEnchant == this.m_heroVO.Enchant && this.m_heroVO.Level >= 30 && this.m_heroVO.MaxEnchant < 7) {
            uiSprtBg2.color = uiLblBg2.color = uiBtnComp.defaultColor = new Color(1, 1, 1, 1);
        } else {
            uiSprtBg2.color = uiLblBg2.color = uiBtnComp.defaultColor = new Color(1, 1, 1, 0.498f);
        }

        Transform trnfChar = GameObject.Find("Charc Camera").transform.Find("Charc");
        // The model becomes the only child of "Charc". ClosePopup, WithDraw and
        // DisplaySelectButton destroy GetChild(0), so exactly one model must be there at a time.
        Transform trnfCharc = UnityEngine.Object.Instantiate(this.m_heroVO.CharacterPrefab, trnfChar.position, trnfChar.rotation) as Transform;
        trnfCharc.parent = trnfChar;
        trnfCharc.localPosition = new Vector3(0.53f, 0, 0);

        BoxCollider collider = trnfCharc.GetComponent<BoxCollider>();
        // Widens the model's box collider to 3 on x and z. This is the collider that the drag
        // raycast in Update hits.
        collider.size = new Vector3(3, collider.size.y, 3);

        Transform trnfHero = this.m_trnfPopup.parent.Find("Bg/Hero");

        // 툴팁 감추기
        trnfHero.parent.Find("Frame/Eqmt1/Tooltip").gameObject.SetActive(false);
        trnfHero.parent.Find("Frame/Eqmt2/Tooltip").gameObject.SetActive(false);
        trnfHero.parent.Find("Frame/Eqmt3/Tooltip").gameObject.SetActive(false);

        // 영웅 캐릭터 이름 목록
        trnfHero.Find("Nm").GetComponent<UILabel>().text = string.Format(" [E59909]Lv{0}[-] {1}", this.m_heroVO.Level, this.m_heroVO.HeroName);
        trnfHero.Find("Nm/Attr").GetComponent<UISprite>().spriteName = string.Format("attr_{0}", this.m_heroVO.Character.attributeType);

        // 영웅 캐릭터 보더
        for (int i = 0; i < 7; i++) {
            // Shows MaxEnchant of the seven stars and fills one per gained enchant. For example,
            // MaxEnchant 5 with Enchant 2 shows two filled and three empty, and stars 6 and 7 stay
            // hidden.
            Transform trnfStar = trnfHero.Find("S" + (i + 1).ToString());
            if (i < this.m_heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
                if (i < this.m_heroVO.Enchant) {
                    trnfStar.GetComponent<UISprite>().spriteName = "ico_star";
                } else {
                    trnfStar.GetComponent<UISprite>().spriteName = "ico_star_bg";
                }

                if (i == 0) {
                    UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
                    // The first star's anchor moves left by 0.17 for each star after the first;
                    // five stars give (5 - 1) * -0.17 = -0.68.
                    anchor.relativeOffset.x = (this.m_heroVO.MaxEnchant - 1) * -0.17f;
                }
            } else {
                trnfStar.gameObject.SetActive(false);
            }
        }

        // 튜닝 작업
        // 요거 안해주면 팝업창이 제대로 작동안한다!!!!!!!!!!!!!!!!!!!!!!!!!
        TweenAlpha alpha = trnfHero.GetComponent<TweenAlpha>();
        // Rewinding and re-enabling the fade makes it play from the start each time the popup
        // opens.
        alpha.ResetToBeginning();
        alpha.enabled = true;

        // Sprite names come from codes: "active" plus the active item code. Gear uses "ap", "dp"
        // or "hp" plus the gear code, "apld", "dpld" or "hpld" when the gear has a legend code,
        // and a "_slot" sprite when the slot is empty.
        trnfHero.parent.Find("Frame/Active/Sprite").GetComponent<UISprite>().spriteName = "active" + this.m_heroVO.ActiveItemCode;

        if (this.m_heroVO.EquipmentAp == null) {
            trnfHero.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "sword_slot";
        } else if (this.m_heroVO.EquipmentAp.LegendCode == 0) {
            trnfHero.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + this.m_heroVO.EquipmentAp.EquipmentCode;
        } else {
            trnfHero.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + this.m_heroVO.EquipmentAp.EquipmentCode;
        }

        if (this.m_heroVO.EquipmentDp == null) {
            trnfHero.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "shield_slot";
        } else if (this.m_heroVO.EquipmentDp.LegendCode == 0) {
            trnfHero.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + this.m_heroVO.EquipmentDp.EquipmentCode;
        } else {
            trnfHero.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + this.m_heroVO.EquipmentDp.EquipmentCode;
        }

        if (this.m_heroVO.EquipmentHp == null) {
            trnfHero.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "armor_slot";
        } else if (this.m_heroVO.EquipmentHp.LegendCode == 0) {
            trnfHero.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + this.m_heroVO.EquipmentHp.EquipmentCode;
        } else {
            trnfHero.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + this.m_heroVO.EquipmentHp.EquipmentCode;
        }
    }

    /// <summary>
    /// 캐릭터 창 닫기
    /// </summary>
    public void ClosePopup()
    {
        // Hides the popup panel; the 3D model under "Charc" is removed separately below.
        this.m_trnfPopup.parent.gameObject.SetActive(false);

        // Hides the swap buttons that DisplaySelectButton may have shown on the three team slots.
        for (int i = 0; i < 3; i++) {
            Transform trnfObj = this.m_trnfWindow.Find("Charc" + (i + 1));
            trnfObj.Find("Button").gameObject.SetActive(false);
        }

        Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
        // DestroyImmediate removes the popup model at once, so "Charc" has no child before
        // anything else is spawned there.
        UnityEngine.Object.DestroyImmediate(trnfParent.GetChild(0).gameObject);
        this.m_nSelHeroNo = -1;
        // Back to scene 0, then a full team redraw that resorts the grid and rebuilds it if the
        // hero count changed, for example after a sale.
        this.m_nScene = 0;
        Debug.Log("******************************************");
        this.UpdateTeam();
    }

    /// <summary>
    /// 자세한 프로필 보기
    /// </summary>
    public void OpenHeroDetailInfo()
    {
        // Scene 7. The character camera stays off while the profile is open, and
        // CloseHeroDetailInfo turns it back on.
        this.m_nScene = 7;
        GameObject.Find("Charc Camera").camera.enabled = false;

        // 캐릭터
        Transform trnfBg = this.m_trnfRoot.Find("PanelInfo/Bg");
        // The profile card is drawn with DisplayHero, so it shows the same badges and stars as a
        // grid cell.
        this.DisplayHero(trnfBg.Find("Item/Charc"), this.m_heroVO);

        // 이름
        trnfBg.Find("Nm").GetComponent<UILabel>().text = this.m_heroVO.HeroName;

        // 속성
        trnfBg.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + this.m_heroVO.Character.attributeType;

        // 레벨
        trnfBg.Find("Lvl").GetComponent<UILabel>().text = "[E59909]Lv" + this.m_heroVO.Level + "[-]";

        // 경험치
        UISlider uiSlider = trnfBg.Find("Progress Bar").GetComponent<UISlider>();
        // A ratio of 0 hides the bar entirely (alpha 0) but still writes the value. The label
        // shows up to two decimals, so 0.4567 reads "45.67%".
        if (this.m_heroVO.CurrentExperienceRatio > 0) {
            uiSlider.alpha = 1;
            uiSlider.value = this.m_heroVO.CurrentExperienceRatio;
        } else {
            uiSlider.alpha = 0;
            uiSlider.value = this.m_heroVO.CurrentExperienceRatio;
        }
        uiSlider.transform.Find("Label").GetComponent<UILabel>().text = (this.m_heroVO.CurrentExperienceRatio * 100).ToString("0.##") + "%";

        // 체력
        int nHpEqmt = (this.m_heroVO.EquipmentHp != null) ? this.m_heroVO.EquipmentHp.EquipmentValue : 0;
        // Each stat shows the value without gear, then the gear value plus the hero's increment in
        // orange brackets. For example, HP 1200 with 200 from gear and an increment of 50 reads
        // "1,000(+250)".
        trnfBg.Find("Hp/Label").GetComponent<UILabel>().text = (this.m_heroVO.InfoHealthPoint - nHpEqmt).ToString("###,##0") + "[E59909](+" + (int)(nHpEqmt + this.m_heroVO.InfoHealthPointInc) + ")[-]";

        // 힘
        int nApEqmt = (this.m_heroVO.EquipmentAp != null) ? this.m_heroVO.EquipmentAp.EquipmentValue : 0;
        // The same split for attack, where gear is 0 when no attack gear is worn.
        trnfBg.Find("Ap/Label").GetComponent<UILabel>().text = (this.m_heroVO.OriginAttackPoint - nApEqmt).ToString("###,##0") + "[E59909](+" + (int)(nApEqmt + this.m_heroVO.InfoOriginAttackPointInc) + ")[-]";

        // 방어력
        int nDpEqmt = (this.m_heroVO.EquipmentDp != null) ? this.m_heroVO.EquipmentDp.EquipmentValue : 0;
        // The same split for defence.
        trnfBg.Find("Dp/Label").GetComponent<UILabel>().text = (this.m_heroVO.OriginDefencePoint - nDpEqmt).ToString("###,##0") + "[E59909](+" + (int)(nDpEqmt + this.m_heroVO.InfoOriginDefencePointInc) + ")[-]";

        // 영웅 고유자산
        for (int i = 0; i < 3; i++) {
            // Up to three skill rows. Rows past SkillList.Count are hidden, and the first skill
            // starts selected with its arrow and description shown.
            Transform trnfSkill = trnfBg.Find("Skill" + (i + 1));
            if (i < this.m_heroVO.SkillList.Count) {
                trnfSkill.gameObject.SetActive(true);
                trnfSkill.Find("Skill").GetComponent<UISprite>().spriteName = this.m_heroVO.SkillList[i].skillImage;
                trnfSkill.Find("Label").GetComponent<UILabel>().text = this.m_heroVO.SkillList[i].skillName;

                if (i == 0) {
                    trnfSkill.Find("Arr").gameObject.SetActive(true);
                    trnfBg.Find("Des/Label").GetComponent<UILabel>().text = this.m_heroVO.SkillList[i].Description;
                } else {
                    trnfSkill.Find("Arr").gameObject.SetActive(false);
                }
            } else {
                trnfSkill.gameObject.SetActive(false);
            }
        }

        Transform trnfPanel = this.m_trnfRoot.Find("PanelInfo");
        trnfPanel.gameObject.SetActive(true);

        TweenScale scale = trnfPanel.GetComponent<TweenScale>();
        // Forward scale and alpha tweens play the opening; CloseHeroDetailInfo plays the same
        // tweens in reverse.
        scale.PlayForward();
        scale.enabled = true;

        TweenAlpha alpha = trnfPanel.GetComponent<TweenAlpha>();
        alpha.PlayForward();
        alpha.enabled = true;
    }

	/// <summary>
	/// 고유자산 클릭
	/// </summary>
	public void ClickSkill()
	{
        // Trigger names are "SkillN", and Substring(5) drops "Skill", so "Skill2" gives index 1.
        // Only that row keeps its arrow, and its description replaces the text.
        int nIdx = int.Parse(UIEventTrigger.current.name.Substring(5)) - 1;
        Transform trnfBg = this.m_trnfRoot.Find("PanelInfo/Bg");

        for (int i = 0; i < this.m_heroVO.SkillList.Count; i++) {
            Transform trnfSkill = trnfBg.Find("Skill" + (i + 1));
            if (i == nIdx) {
                trnfSkill.Find("Arr").gameObject.SetActive(true);
                trnfBg.Find("Des/Label").GetComponent<UILabel>().text = this.m_heroVO.SkillList[i].Description;
            } else {
                trnfSkill.Find("Arr").gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// 캐릭터 프로필 닫기
	/// </summary>
	public void CloseHeroDetailInfo()
    {
        Transform trnfPanel = this.m_trnfRoot.Find("PanelInfo");
        // Back to scene 1 with the camera on, so drag rotation works again.
        this.m_nScene = 1;
        GameObject.Find("Charc Camera").camera.enabled = true;

        TweenScale scale = trnfPanel.GetComponent<TweenScale>();
        scale.PlayReverse();
        scale.enabled = true;

        TweenAlpha alpha = trnfPanel.GetComponent<TweenAlpha>();
        alpha.PlayReverse();
        alpha.enabled = true;

        // The panel stays active for 0.5 s so the reverse tweens can play, then StartClosePanel
        // deactivates it.
        this.StartCoroutine("StartClosePanel", trnfPanel);
    }

//팀 탈퇴
    public void WithDraw()
    {
        // Takes the hero out of the active team: the popup closes, the exchange request is sent
        // with slot -1, and the model and team view are refreshed.
        this.m_trnfPopup.parent.gameObject.SetActive(false);

        // RefreshAll is hooked before ExchangeHeroes is called, so it is in place however soon the
        // finish event is raised. RefreshAll unhooks itself.
        CGameProxy.Instance.ExchangeHeroesFinish += this.RefreshAll;

        this.m_nRegNo = -1;
        Debug.Log("ExchangeHeroes :: " + this.m_nSelHeroNo + "::" + this.m_nRegNo);
        CGameProxy.Instance.ExchangeHeroes(this.m_nSelHeroNo, this.m_nRegNo);

        // 내가 추가한 코드
        for (int i = 0; i < 3; i++) {
            Transform trnfObj = this.m_trnfWindow.Find("Charc" + (i + 1));
            trnfObj.Find("Button").gameObject.SetActive(false);
        }

        Transform trnfCharc = GameObject.Find("Charc Camera").transform.Find("Charc");
        // The popup model is destroyed and the team redrawn right away; RefreshAll redraws once
        // more when the exchange finishes.
        UnityEngine.Object.DestroyImmediate(trnfCharc.GetChild(0).gameObject);
        Debug.Log("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
        this.UpdateTeam();
    }

    /// <summary>
    /// Starts joining or reordering: closes the popup and its model, then shows a swap button on
    /// each team slot except the one the selected hero already holds. If the hero is not in the
    /// team, nSelIdx stays -1 and all three buttons show.
    /// </summary>
    public void DisplaySelectButton()
    {
        Debug.Log("in DisplaySelectButton");
        //// 내가 추가한 코드
        this.UpdateTeam();

        this.m_trnfPopup.parent.gameObject.SetActive(false);
        Debug.Log("kkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkk");
        Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
        UnityEngine.Object.DestroyImmediate(trnfParent.GetChild(0).gameObject);

        int nSelIdx = -1;
        CHeroVO[] arrheroVO = CGameProxy.Instance.TeamList;
        for (int i = 0; i < 3; i++) {
            if (arrheroVO[i] != null) {
                if (arrheroVO[i].HeroNo == this.m_nSelHeroNo) {
                    nSelIdx = i;
                    break;
                }
            }
        }

        for (int i = 0; i < 3; i++) {
            Transform trnfObj = this.m_trnfWindow.Find("Charc" + (i + 1));
            if (nSelIdx != i) {
                trnfObj.Find("Button").gameObject.SetActive(true);
            } else {
                trnfObj.Find("Button").gameObject.SetActive(false);
            }
        }
    }

    public void ExchangeHeroes()
    {
        Debug.Log("ExchangeHeroes :: " + UIButton.current.transform.parent.name);
        // The pressed swap button sits under "CharcN", so removing "Charc" and subtracting 1 gives
        // the slot; for example, "Charc3" gives 2.
        this.m_nRegNo = int.Parse(UIButton.current.transform.parent.name.Replace("Charc", string.Empty)) - 1;
        CGameProxy.Instance.ExchangeHeroesFinish += this.RefreshAll;
        Debug.Log("ExchangeHeroes :: " + this.m_nSelHeroNo + "::" + this.m_nRegNo);
        // RefreshAll was hooked just above, before the request, as in WithDraw; the buttons are
        // then hidden until another DisplaySelectButton.
        CGameProxy.Instance.ExchangeHeroes(this.m_nSelHeroNo, this.m_nRegNo);

        // 내가 추가한 코드
        for (int i = 0; i < 3; i++) {
            Transform trnfObj = this.m_trnfWindow.Find("Charc" + (i + 1));
            trnfObj.Find("Button").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when an exchange finishes and after a team change. It selects the active team's toggle,
    /// respawns the three models, resorts, and returns to scene 0 with no selection.
    /// </summary>
    public void RefreshAll()
    {
        Debug.Log("RefreshAllRefreshAllRefreshAll");
        // Unhooking a handler that is not hooked does nothing, so ChangeTeamRight and
        // ChangeTeamLeft can call this without having hooked it.
        CGameProxy.Instance.ExchangeHeroesFinish -= this.RefreshAll;

        this.m_trnfWindow.Find("Team" + (CGameProxy.Instance.ActiveTeam + 1)).GetComponent<UIToggle>().value = true;
        this.RefreshTeamInfo();

        if (this.m_trnfRoot.Find("PanelWindow/ToggleExpr").GetComponent<UIToggle>().value) {
            this.SortByExperience(this.m_grid);
        } else {
            this.SortByGrade(this.m_grid);
        }

        this.m_nSelHeroNo = -1;
        this.m_nRegNo = -1;
        this.m_nScene = 0;
    }

    /// <summary>
    /// For each of the three slots it destroys the old model. If TeamList has a hero there, it
    /// spawns the hero's prefab at the slot, named "ModelName:HeroNo" for the tap handler and
    /// turned 180 degrees on y.
    /// </summary>
    private void RefreshTeamInfo()
    {
        for (int i = 0; i < 3; i++) {
            if (this.m_arrTrnf[i] != null) {
                UnityEngine.Object.DestroyImmediate(this.m_arrTrnf[i].gameObject);
            }

            if (CGameProxy.Instance.TeamList[i] != null) {
                this.m_arrTrnf[i] = UnityEngine.Object.Instantiate(CGameProxy.Instance.TeamList[i].CharacterPrefab, this.m_arrPos[i].position, this.m_arrPos[i].rotation) as Transform;
                this.m_arrTrnf[i].name = CGameProxy.Instance.TeamList[i].ModelName + ":" + CGameProxy.Instance.TeamList[i].HeroNo;
                this.m_arrTrnf[i].parent = this.m_arrPos[i];
                this.m_arrTrnf[i].localEulerAngles = new Vector3(0, 180, 0);
                this.DisplayTeamMember(i, CGameProxy.Instance.TeamList[i].Level, CGameProxy.Instance.TeamList[i].HeroName, CGameProxy.Instance.TeamList[i].Enchant, CGameProxy.Instance.TeamList[i].MaxEnchant);
            } else {
                // An empty slot is drawn with level 0, which DisplayTeamMember treats as blank.
                this.DisplayTeamMember(i, 0, string.Empty, 0, 0);
            }
        }
    }

    private void UpdateTeam()
    {
        Debug.Log("UpdateTeamUpdateTeamUpdateTeam");
        this.RefreshTeamInfo();

        if (this.m_trnfRoot.Find("PanelWindow/ToggleExpr").GetComponent<UIToggle>().value) {
            this.SortByExperience(this.m_grid);
        } else {
            this.SortByGrade(this.m_grid);
        }

        // The grid is rebuilt only when the hero count changed since SetHeroList; otherwise the
        // sort above reorders the existing cells.
        if (this.m_prevHeroCount != CGameProxy.Instance.HeroList.Count) {
            this.SetHeroList();
        }

        // Shows owned heroes against MaxSlot, for example "My Heroes 12/40".
        this.m_trnfWindow.Find("Count/Label").GetComponent<UILabel>().text = string.Format("My Heroes {0}/{1}", CGameProxy.Instance.HeroList.Count, CGameProxy.Instance.MaxSlot);
    }

    /// <summary>
    /// 캐릭터 배치 함수
    /// </summary>
    /// <param name="trnfCharc">Trnf charc.</param>
    /// <param name="heroVO">Hero vo.</param>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
    {
        // Every depth here is an offset from the parent sprite's depth, so the card stacks above
        // its cell: portrait +1, level +2, badges +3 and +4, frame +19, stars +20 to +26.
        int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

        UISprite uiCharc = trnfCharc.GetComponent<UISprite>();
        // The atlas is chosen from the first three characters of ImageName, so "abc_01" loads
        // "UICharacterabc". An ImageName shorter than three characters makes Substring throw.
        uiCharc.atlas = Resources.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiCharc.spriteName = heroVO.ImageName;
        uiCharc.depth = nDepth + 1;

        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel uiLvl = trnfCharc.Find("Lv").GetComponent<UILabel>();
        uiLvl.text = "Lv" + heroVO.Level;
        uiLvl.depth = nDepth + 2;

        Transform trnfType1 = trnfCharc.Find("Num1");
        Transform trnfType2 = trnfCharc.Find("Num2");
        trnfType1.gameObject.SetActive(false);
        trnfType2.gameObject.SetActive(false);

        // The hero gets the team badge if it is in any of the three teams.
        bool bParty = false;
        for (int i = 0; i < 3; i++) {
            if (this.IsParty(i, heroVO.HeroNo)) {
                bParty = true;
                break;
            }
        }

        if (bParty) {
            // 팀 마스터
            trnfType1.gameObject.SetActive(true);
            trnfType1.GetComponent<UISprite>().spriteName = "team_adventure";
            trnfType1.GetComponent<UISprite>().depth = nDepth + 3;
        }

        // The arena badge takes the second badge spot when the team badge uses the first, and the
        // first spot otherwise.
        if (this.IsPvpDeck(heroVO.HeroNo)) {
            // 투기장 팀
            Transform trnfType = null;
            if (bParty) {
                trnfType = trnfType2;
            } else {
                trnfType = trnfType1;
            }

            trnfType.gameObject.SetActive(true);
            trnfType.GetComponent<UISprite>().spriteName = "team_pvp";
            trnfType.GetComponent<UISprite>().depth = nDepth + 4;
        }

        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfCharc.Find("S" + (i + 1));
            if (i < heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                uiSprt.depth = nDepth + (20 + i);
                if (i < heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
    }

    /// <summary>
    /// 팀 상태 변경
    /// </summary>
    /// <param name="nIdx">N index.</param>
    /// <param name="nLvl">N lvl.</param>
    /// <param name="sHeroNm">S hero nm.</param>
    /// <param name="nEnch">N ench.</param>
    /// <param name="nMaxEnch">N max ench.</param>
    private void DisplayTeamMember(int nIdx, int nLvl, string sHeroNm, int nEnch, int nMaxEnch)
    {
        // Labels one team slot under "CharcN", with N one above nIdx.
        Transform trnfTeamMember = this.m_trnfWindow.Find("Charc" + (nIdx + 1));

        trnfTeamMember.Find("Button").gameObject.SetActive(false);

        // All stars are hidden and the first star's anchor is moved by -0.29 per extra star before
        // the right ones are shown again. For example, nMaxEnch 4 gives -0.87, and an empty slot
        // (0) gives +0.29.
        for (int i = 0; i < 7; i++) {
            Transform trnfEnch = trnfTeamMember.Find("S" + (i + 1));
            trnfEnch.gameObject.SetActive(false);
            if (i == 0) {
                UIAnchor anchor = trnfEnch.GetComponent<UIAnchor>();
                anchor.relativeOffset.x = (nMaxEnch - 1) * -0.29f;
            }
        }

        // nLvl 0 marks an empty slot. Restarting the fade makes a changed member animate as well.
        if (nLvl > 0) {
            //튜닝 - 캐릭이 변경될때도 이펙트 나오도록 수정
            TweenAlpha alpha = trnfTeamMember.GetComponent<TweenAlpha>();
            alpha.ResetToBeginning();
            alpha.enabled = true;

            trnfTeamMember.Find("Lvl").GetComponent<UILabel>().text = "Lv" + nLvl;
            trnfTeamMember.Find("Nm").GetComponent<UILabel>().text = sHeroNm;

            // Shows nMaxEnch stars, the first nEnch of them filled.
            for (int i = 0; i < nMaxEnch; i++) {
                Transform trnfEnch = trnfTeamMember.Find("S" + (i + 1));
                trnfEnch.gameObject.SetActive(true);

                UISprite uiSprtEnch = trnfEnch.GetComponent<UISprite>();
                if (i < nEnch) {
                    uiSprtEnch.spriteName = "ico_star";
                } else {
                    uiSprtEnch.spriteName = "ico_star_bg";
                }
            }
        } else {
            trnfTeamMember.Find("Lvl").GetComponent<UILabel>().text = string.Empty;
            trnfTeamMember.Find("Nm").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// True when team nTeamNo holds the hero in any of its first three entries; null entries are
    /// empty slots.
    /// </summary>
    public bool IsParty(int nTeamNo, int nHeroNo)
    {
        CHeroVO[] arrHeroVO = CGameProxy.Instance.GetTeamList(nTeamNo);
        for (int i = 0; i < 3; i++) {
            if (arrHeroVO[i] != null && arrHeroVO[i].HeroNo == nHeroNo) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans every arena deck (a jagged array). The flag breaks out of both loops at the first
    /// match.
    /// </summary>
    public bool IsPvpDeck(int nHeroNo)
    {
        bool bDeck = false;
        for (int i = 0; i < CGameProxy.Instance.PvpDeckList.Length; i++) {
            for (int j = 0; j < CGameProxy.Instance.PvpDeckList[i].Length; j++) {
                if (CGameProxy.Instance.PvpDeckList[i][j] != null && CGameProxy.Instance.PvpDeckList[i][j].HeroNo == nHeroNo) {
                    bDeck = true;
                    break;
                }
            }

            if (bDeck) {
                break;
            }
        }
        return bDeck;
    }

    /// <summary>
    /// 팀 버튼 오른쪽버튼 누르기
    /// </summary>
    public void ChangeTeamRight()
    {
        // Moves the active team forward: 0 to 1, 1 to 2, and 2 wraps to 0. RefreshAll then redraws
        // it.
        int nTeamNo = CGameProxy.Instance.ActiveTeam;
        nTeamNo++;

        if (nTeamNo > 2) {
            nTeamNo = 0;
        }

        CGameProxy.Instance.UpdActiveTeam(nTeamNo);

        this.RefreshAll();
    }

    /// <summary>
    /// 팀 버튼 왼쪽버튼누르기
    /// </summary>
    public void ChangeTeamLeft()
    {
        // Moves the active team back: 2 to 1, 1 to 0, and 0 wraps to 2.
        int nTeamNo = CGameProxy.Instance.ActiveTeam;
        nTeamNo--;

        if (nTeamNo < 0) {
            nTeamNo = 2;
        }

        CGameProxy.Instance.UpdActiveTeam(nTeamNo);

        this.RefreshAll();
    }

    public void GoBack()
    {
		// Scene 99 matches no back-key case, so Escape does nothing while the previous scene
		// loads.
		this.m_nScene = 99;
        CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}

    /// <summary>
    /// 인챈트 창 열기
    /// </summary>
    public void OpenEnchant()
    {
        // The camera is switched off first. On the early return, m_bRecvyCam makes CloseAlert
        // switch it back on.
        GameObject.Find("Charc Camera").camera.enabled = false;

        if (this.m_heroVO.MaxEnchant == this.m_heroVO.Enchant) {
            this.m_bRecvyCam = true;
            this.Alert("Maximum Upgrade Reached.");
            return;
        }

        // Scene 2. The gold cost starts at 0 until materials are chosen.
        this.m_nScene = 2;
        this.m_nEnchGold = 0;
        Transform trnfPnl = this.m_trnfRoot.Find("PanelEnch");
        trnfPnl.gameObject.SetActive(true);

        // 인챈할 영웅뷰 표시
        trnfPnl.Find("PanelBg/HeroBg/EnchHero").GetComponent<UISprite>().depth = 10;
        // Draws the hero being enchanted into the panel's own card: atlas from the first three
        // characters of ImageName, level label, and star row.
        Transform trnfMatC = trnfPnl.Find("PanelBg/HeroBg/EnchHero/Charc");
        UISprite uiEnchC = trnfMatC.GetComponent<UISprite>();
        uiEnchC.atlas = Resources.Load("UICharacter" + this.m_heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiEnchC.spriteName = this.m_heroVO.ImageName;
        trnfMatC.Find("Lv").GetComponent<UILabel>().text = "Lv" + this.m_heroVO.Level;
        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfMatC.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                if (i < this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        // 슬롯 배치
        trnfPnl.Find("ToggleExpr").GetComponent<UIToggle>().value = true;
        // The material grid lists each hero not in the exclusion array built from the current
        // materials. Index keeps each hero's position in HeroList.
        if (this.m_trnfEnchGrid.childCount != 0) {
            this.m_enchGrid.ClearItem(false);
        }

        this.SetArrayExceptHeroNo(this.m_trnEnchPanelView);
        for (int i = 0; i < CGameProxy.Instance.HeroList.Count; i++) {
            CHeroVO heroVO = CGameProxy.Instance.HeroList[i];
            if (Array.IndexOf(this.nArrExceptHeroNo, heroVO.HeroNo) > -1) {
                continue;
            }

            TeamCellData data = new TeamCellData();
            data.Index = i;
            data.heroVO = heroVO;
            data.sEventClickMethod = new EventDelegate(this, "OnEnchMatClickHandler");
            this.m_enchGrid.AddItem(data, false);
        }
        this.m_enchGrid.UpdateAllCellData();

        // 인챈
        Transform trnfBg = this.m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg");
        Transform trnfEnch = trnfBg.Find("Ench");
        // In the "Ench" row, stars up to and including index Enchant are filled, and the one at
        // index Enchant is the star being tried, which Update blinks. For example, Enchant 2 of 5
        // fills the first three stars and blinks the third.
        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfEnch.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                if (i == this.m_heroVO.Enchant) {
                    this.m_uiSprtEnchStar = uiSprt;
                }

                if (i <= this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        // With no materials the chance reads "0%", followed by the hero's EnchantPoint bonus in
        // brackets.
        this.m_uiLblSucPer.text = "0% (+" + this.m_heroVO.EnchantPoint + "%)";
    }

    /// <summary>
    /// 인챈트 창 닫기
    /// </summary>
    public void CloseEnchant()
    {
        // The exclusion array is rebuilt while the held materials are still in the list.
        this.SetArrayExceptHeroNo(this.m_trnEnchPanelView);
        Transform trnfPnl = this.m_trnfRoot.Find("PanelEnch");
        trnfPnl.gameObject.SetActive(false);
        GameObject.Find("Charc Camera").camera.enabled = true;

        // Materials still held go back into the grid and the list is emptied, so the next
        // OpenEnchant starts with none chosen.
        foreach (TeamCellData his in this.m_enchCellDataList) {
            this.m_enchGrid.AddItem(his, false);
        }
        this.m_enchCellDataList.Clear();

        this.UpdateHero();
        // Clearing the star stops the blink in Update; scene 1 returns input to the popup.
        this.m_uiSprtEnchStar = null;
        this.m_nScene = 1;
    }

    /// <summary>
    /// Redraws the popup parts that the panels can change (active item, stars, gear slots, button
    /// looks) without respawning the model.
    /// </summary>
    private void UpdateHero()
    {
        Transform trnf = m_trnfPopup.parent.Find("Bg/Hero");

        trnf.parent.Find("Frame/Active/Sprite").GetComponent<UISprite>().spriteName = "active" + this.m_heroVO.ActiveItemCode;
        for (int i = 0; i < 7; i++) {
            Transform trnfStar = trnf.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
                UISprite uiSprt = trnfStar.GetComponent<UISprite>();
                if (i < this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfStar.gameObject.SetActive(false);
            }
        }

        // 툴팁 감추기
        trnf.parent.Find("Frame/Eqmt1/Tooltip").gameObject.SetActive(false);
        trnf.parent.Find("Frame/Eqmt2/Tooltip").gameObject.SetActive(false);
        trnf.parent.Find("Frame/Eqmt3/Tooltip").gameObject.SetActive(false);

        if (this.m_heroVO.EquipmentAp == null) {
            trnf.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "sword_slot";
        } else if (this.m_heroVO.EquipmentAp.LegendCode == 0) {
            trnf.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + this.m_heroVO.EquipmentAp.EquipmentCode;
        } else {
            trnf.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + this.m_heroVO.EquipmentAp.EquipmentCode;
        }

        if (this.m_heroVO.EquipmentDp == null) {
            trnf.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "shield_slot";
        } else if (this.m_heroVO.EquipmentDp.LegendCode == 0) {
            trnf.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + this.m_heroVO.EquipmentDp.EquipmentCode;
        } else {
            trnf.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + this.m_heroVO.EquipmentDp.EquipmentCode;
        }

        if (this.m_heroVO.EquipmentHp == null) {
            trnf.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "armor_slot";
        } else if (this.m_heroVO.EquipmentHp.LegendCode == 0) {
            trnf.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + this.m_heroVO.EquipmentHp.EquipmentCode;
        } else {
            trnf.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + this.m_heroVO.EquipmentHp.EquipmentCode;
        }

        UIButton uiBtnEnch = this.m_trnfRoot.Find("PanelBg/Bg/ButtonEnch").GetComponent<UIButton>();
        UISprite uiSprtBg = uiBtnEnch.transform.Find("Background").GetComponent<UISprite>();
        UILabel uiLblBg = uiBtnEnch.transform.Find("Label").GetComponent<UILabel>();
        if (this.m_heroVO.MaxEnchant > this.m_heroVO.Enchant) {
            uiSprtBg.color = uiLblBg.color = uiBtnEnch.defaultColor = new Color(1, 1, 1, 1);
        } else {
            uiSprtBg.color = uiLblBg.color = uiBtnEnch.defaultColor = new Color(1, 1, 1, 0.498f);
        }

        UIButton uiBtnComp = this.m_trnfRoot.Find("PanelBg/Bg/ButtonComp").GetComponent<UIButton>();
        UISprite uiSprtBg2 = uiBtnComp.transform.Find("Background").GetComponent<UISprite>();
        UILabel uiLblBg2 = uiBtnComp.transform.Find("Label").GetComponent<UILabel>();
        if (this.m_heroVO.MaxEnchant == this.m_heroVO.Enchant && this.m_heroVO.Level >= 30 && this.m_heroVO.MaxEnchant < 7) {
            uiSprtBg2.color = uiLblBg2.color = uiBtnComp.defaultColor = new Color(1, 1, 1, 1);
        } else {
            uiSprtBg2.color = uiLblBg2.color = uiBtnComp.defaultColor = new Color(1, 1, 1, 0.498f);
        }

        Debug.Log("UpdateHero");
    }

    /// <summary>
    /// Redraws the enchant panel from m_enchCellDataList: the three material slots, the success
    /// chance, the gold cost, and both star rows.
    /// </summary>
    private void UpdateEnchant(bool bDel)
    {
        this.m_nEnchGold = 0;

        int nEnchBn = 0;
        Transform trnfC = this.m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg");
        float fPower = 1f;
        int nCnt = 0;
        // Each of the m_nMaxEnchTarget slots is emptied, then filled again when a material exists
        // for it.
        for (int i = 0; i < this.m_nMaxEnchTarget; i++) {
            Transform trnfTarget = trnfC.Find("H" + (i + 1));
            for (int j = 0; j < trnfTarget.childCount; j++) {
                UnityEngine.Object.DestroyImmediate(trnfTarget.GetChild(j).gameObject);
            }

            // Slot i is filled when at least i + 1 materials are held.
            if (this.m_enchCellDataList.Count >= i + 1) {
                // 인챈
                CHeroVO heroVO = (this.m_enchCellDataList[i] as TeamCellData).heroVO;
                Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfItemPrf, new Vector3(-57f, 57f, 0), Quaternion.identity) as Transform;
                trnf.parent = trnfTarget;
                trnf.localScale = Vector3.one;
                UISprite uiSprt = trnf.GetComponent<UISprite>();
                uiSprt.depth = 23;
                // The item is named by its slot index so that OnEnchDelMatClickHandler can parse
                // which material was clicked.
                uiSprt.name = i.ToString();
                uiSprt.SetAnchor(trnfTarget.gameObject, 0, 0, 0, 0);
                uiSprt.MakePixelPerfect();
                // After MakePixelPerfect sets the native size, the card is shrunk to 0.6927 of it
                // to fit the slot.
                trnf.localScale = new Vector3(0.6927f, 0.6927f, 1f);
                uiSprt.transform.Find("Charc").GetComponent<UISprite>().depth = 24;
                this.DisplayHero(uiSprt.transform.Find("Charc"), heroVO);

                EventDelegate.Add(trnf.GetComponent<UIEventTrigger>().onClick, this.OnEnchDelMatClickHandler);

                nEnchBn += this.m_heroVO.GetEnchBonus(heroVO.MaxEnchant);
                // Each material gives a chance p from GetEnchPer, and the total is 1 minus the
                // product of (1 - p). For example, two materials at 0.3 give 1 - 0.7 * 0.7 = 0.51,
                // shown as "51%". nEnchBn is only logged.
                fPower *= 1 - this.m_heroVO.GetEnchPer(heroVO.MaxEnchant);
                nCnt++;
            }
        }

        Debug.Log("ENCHANT BONUS POINT : " + nEnchBn);

        this.m_uiLblSucPer.text = ((1 - fPower) * 100).ToString("#0.#") + "% (+" + this.m_heroVO.EnchantPoint + "%)";

        //필요 골드량
        this.m_nEnchGold = (int)(Mathf.Ceil(this.m_heroVO.GetEnchGold() * 2 * (1 - (Mathf.Pow(0.5f, nCnt)))));
        // The cost above is GetEnchGold * 2 * (1 - 0.5^n), rounded up. n = 0 costs 0, 1 costs one
        // base, 2 costs 1.5 bases and 3 costs 1.75 bases; a base of 1000 with two materials costs
        // 1500.
        UILabel uiLblGold = this.m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/Gold/Label").GetComponent<UILabel>();
        uiLblGold.text = this.m_nEnchGold.ToString("###,##0");

        // 영웅별 별갯수
        Transform trnfC2 = this.m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/EnchHero/Charc");
        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfC2.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                if (i < this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        Transform trnfBg = this.m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg");
        Transform trnfEnch = trnfBg.Find("Ench");
        // The blinking star is cleared and chosen again as the star at index Enchant, which moves
        // after a successful enchant.
        this.m_uiSprtEnchStar = null;
        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfEnch.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                if (i == this.m_heroVO.Enchant) {
                    this.m_uiSprtEnchStar = uiSprt;
                }

                if (i <= this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        // While m_bFirst is still set, the material grid is not resorted. Later calls sort it by
        // the enchant panel's toggle.
        if (!this.m_bFirst) {
            if (this.m_trnfRoot.Find("PanelEnch/ToggleExpr").GetComponent<UIToggle>().value) {
                this.SortByExperience(this.m_enchGrid);
            } else {
                this.SortByGrade(this.m_enchGrid);
            }
        }

        this.m_bFirst = false;
    }

    /// <summary>
    /// Collects the HeroNos that may not be used as material: the hero itself, the members of all
    /// three teams, arena deck members, and materials already held.
    /// </summary>
    private void SetArrayExceptHeroNo(Transform trnTargetObj)
    {
        int j = 0;
        int k = 1;
        int nTeamTotalCount = 3;
        int nSupportHeroTotalCount = nTeamTotalCount * 3;
        // The array starts with 1 + 3 * 3 + m_nMaxEnchTarget + 15 = 28 slots. It is cut to the j
        // entries written, and duplicates, such as a hero in both a team and a deck, are removed.
        this.nArrExceptHeroNo = new int[k + nSupportHeroTotalCount + this.m_nMaxEnchTarget + 15];

        nArrExceptHeroNo[j] = this.m_heroVO.HeroNo;
        j++;

        for (int i = 0; i < nTeamTotalCount; i++) {
            CHeroVO[] heroVO = CGameProxy.Instance.GetTeamList(i);
            for (int l = 0; l < heroVO.Length; l++) {
                if (heroVO[l] != null) {
                    nArrExceptHeroNo[j] = heroVO[l].HeroNo;
                    j++;
                }
            }
        }

        for (int i = 0; i < CGameProxy.Instance.PvpDeckList.Length; i++) {
            for (int l = 0; l < CGameProxy.Instance.PvpDeckList[i].Length; ++l) {
                if (CGameProxy.Instance.PvpDeckList[i][l] != null) {
                    this.nArrExceptHeroNo[j] = CGameProxy.Instance.PvpDeckList[i][l].HeroNo;
                    j++;
                }
            }
        }

        // 인챈에 쓰려고 가져간 영웅들..
        foreach (TeamCellData his in this.m_enchCellDataList) {
            nArrExceptHeroNo[j] = his.heroVO.HeroNo;
            j++;
        }

        Array.Resize(ref nArrExceptHeroNo, j);
        nArrExceptHeroNo = nArrExceptHeroNo.Distinct().ToArray();
    }

    public void SetSortHandler2()
    {
        // The post-increment compares 0 and then 1 against 2, so the first two calls return and
        // sorting starts with the third.
        if (this.m_nFirst3++ < 2) {
            return;
        }

        if (UIToggle.current.name == "ToggleExpr") {
            this.SortByExperience(this.m_enchGrid);
        } else {
            this.SortByGrade(this.m_enchGrid);
        }
    }

    private void OnEnchDelMatClickHandler()
    {
        // The clicked item's name is its slot index, and an index past the held count is ignored.
        // The material goes back to the grid, and UpdateEnchant renames the remaining slots, so
        // later materials move down.
        int nIdx = int.Parse(UIEventTrigger.current.name);
        if (this.m_enchCellDataList.Count < nIdx + 1) {
            return;
        }
        this.m_enchGrid.AddItem(this.m_enchCellDataList[nIdx], true);
        this.m_enchCellDataList.RemoveAt(nIdx);
        this.UpdateEnchant(false);
    }

    private void OnEnchMatClickHandler()
    {
        // At most three materials can be held; further clicks do nothing.
        if (this.m_enchCellDataList.Count >= 3) {
            return;
        }

        string[] arr = UIEventTrigger.current.name.Split(':');

        int nHeroNo = int.Parse(arr[2]);
        // The first field of the cell name is the cell index used to fetch its data. The data then
        // moves from the grid into the held list.
        IReuseCellData data = this.m_enchGrid.GetCellData(int.Parse(arr[0]));
        this.m_enchCellDataList.Add(data);
        this.m_enchGrid.RemoveItem(data, true);
        this.UpdateEnchant(false);
    }

    /// <summary>
    /// Searches direct children only and returns the first one with exactly that name, or null.
    /// </summary>
    private Transform GetChildByName(Transform trnfParent, string sNm)
    {
        for (int i = 0; i < trnfParent.childCount; i++) {
            Transform trnf = trnfParent.GetChild(i);
            if (trnf.name == sNm) {
                return trnf;
            }
        }

        return null;
    }

    /// <summary>
    /// Renames and redraws the existing children of the enchant grid in order, skipping the
    /// selected hero, team members and held materials. It neither creates nor removes children.
    /// </summary>
    private void Refresh2()
    {
        Debug.Log("알수없음 : Refresh2");
        Transform trnfParent = this.m_trnfRoot.Find("PanelEnch/PanelView/Grid");
        int nGridCnt = 0;
        for (int i = 0; i < CGameProxy.Instance.HeroList.Count; ++i) {
            if (CGameProxy.Instance.HeroList[i].HeroNo == this.m_nSelHeroNo) {
                continue;
            }

            bool bParty = false;
            for (int j = 0; j < 3; ++j) {
                if (this.IsParty(j, CGameProxy.Instance.HeroList[i].HeroNo)) {
                    bParty = true;
                    break;
                }
            }

            if (bParty) {
                continue;
            }

            bool bCheck = false;
            foreach (TeamCellData origitem in this.m_enchCellDataList) {
                if (CGameProxy.Instance.HeroList[i].HeroNo == origitem.heroVO.HeroNo) {
                    bCheck = true;
                    break;
                }
            }

            if (bCheck) {
                continue;
            }

            UISprite uiSprt = trnfParent.GetChild(nGridCnt).GetComponent<UISprite>();
            uiSprt.depth = 1;
            // Names follow "index:Item:HeroNo" with a three-digit index, so HeroList index 7 and
            // hero 42 give "007:Item:42".
            uiSprt.name = i.ToString("00#") + ":Item:" + CGameProxy.Instance.HeroList[i].HeroNo;

            this.DisplayHero(uiSprt.transform.Find("Charc"), CGameProxy.Instance.HeroList[i]);

            nGridCnt++;
        }

        trnfParent.GetComponent<UIGrid>().Reposition();
    }

    public void EnchantHero()
    {
        // Checks in order: enough gold, more than three heroes owned, a star still to gain, at
        // least one material. The first failure shows its alert and stops.
        if (CGameProxy.Instance.CurrentGold < this.m_nEnchGold) {
            this.Alert("Not enough Golds.");
            return;
        }

        if (CGameProxy.Instance.HeroList.Count <= 3) {
            this.Alert("4 or more heroes should remain\nin the inventory to start the hero upgrade.");
            return;
        }

        if (this.m_heroVO.Enchant == this.m_heroVO.MaxEnchant) {
            this.Alert("Maximum Upgrade Reached.");
            return;
        }

        // Material hero numbers are joined with ':', so heroes 12, 34 and 56 give "12:34:56".
        string sHeroNo = string.Empty;
        foreach (TeamCellData his in this.m_enchCellDataList) {
            if (sHeroNo == string.Empty) {
                sHeroNo = his.heroVO.HeroNo.ToString();
            } else {
                sHeroNo = sHeroNo + ":" + his.heroVO.HeroNo;
            }
        }

        if (sHeroNo.Trim() == string.Empty) {
            this.Alert("Please choose your offerings.");
            return;
        }

        // Scene 99 blocks the back key while the request runs. The result panel shows at once, and
        // EnchantHeroHandler fills in the outcome.
        this.m_nScene = 99;
        CGameProxy.Instance.EnchantHeroFinish += this.EnchantHeroHandler;
        Debug.Log("EnchantHero : " + this.m_heroVO.HeroNo + ":" + sHeroNo);
        CGameProxy.Instance.EnchantHero(this.m_heroVO.HeroNo, sHeroNo);
        Transform trnfEnchPnl = this.m_trnfRoot.Find("PanelEnchResult");
        trnfEnchPnl.gameObject.SetActive(true);

        this.PlaySound(1);
    }

    public void EnchantHeroHandler(int nRslt, int nHeroNo)
    {
        Debug.Log("EnchantHeroHandler : " + nRslt + ":" + nHeroNo);
        // Unhooks first, so a later enchant hooks a fresh handler; the result then plays in a
        // coroutine while the "Eff" fade restarts.
        CGameProxy.Instance.EnchantHeroFinish -= this.EnchantHeroHandler;
        this.StartCoroutine(this.DisplayEnchantResult(nRslt, nHeroNo));

        TweenAlpha alpha = this.m_trnfRoot.Find("PanelEnchResult/Eff").GetComponent<TweenAlpha>();
        alpha.ResetToBeginning();
        alpha.enabled = true;
    }

    public IEnumerator DisplayEnchantResult(int nRslt, int nHeroNo)
    {
        // Waits 1.5 s before showing the outcome. nRslt 1 plays the success sound and effect, and
        // any other value plays the failure ones.
        yield return new WaitForSeconds(1.5f);

        Transform trnfBg = this.m_trnfRoot.Find("PanelEnchResult/Bg");
        Transform trnfRslt = trnfBg.Find("Result");

        if (nRslt == 1) {
            this.PlaySound(3);

            Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfEnchPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            trnf.name = "effect";
            trnf.parent = trnfBg;
            // The effect is scaled to 640 on x and y and placed at local y -400 under the result
            // background.
            trnf.localScale = new Vector3(640, 640, 1);
            trnf.localPosition = new Vector3(0, -400, 0);
        } else {
            this.PlaySound(4);

            Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfEnchFailPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            trnf.name = "effect";
            trnf.parent = trnfBg;
            trnf.localScale = new Vector3(640, 640, 1);
            trnf.localPosition = new Vector3(0, -400, 0);
        }

        // 최초 인챈 재료는 베이스 영웅으로 옮겨짐
        this.m_enchCellDataList.Clear();

        // Moves the character camera into a close-up (size 1.8, shifted rect). CloseEnchantResult
        // restores size 2.5 and the wide rect.
        Camera cmr = GameObject.Find("Charc Camera").camera;
        cmr.enabled = true;
        cmr.orthographicSize = 1.8f;
        cmr.rect = new Rect(0, -0.06f, 1f, 1f);

        cmr.transform.Find("Charc").localPosition = new Vector3(0.0285604f, -0.85f, 3.343755f);
        cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0, 0, 0);
        // 튜닝을 위해 강화결과 나타나기 전에 영웅 캐릭터보여줘야 한다.
        // 안보여주면 영웅 바꼈을때 각도가 이상해까지는건 아닌데
        // 카메라 화격각?이 이상해진다.
        // 영웅 캐릭터 각도가 이상해 보이는 문제가 있다.

        Transform trnfHero = trnfRslt.Find("HeroBg");
        CHeroVO heroVO = CGameProxy.Instance.GetHeroByHeroNo(nHeroNo);
        trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv" + heroVO.Level + "[-] " + heroVO.HeroName;
        for (int i = 0; i < 7; i++) {
            Transform trnfStar = trnfHero.Find("S" + (i + 1));
            trnfStar.GetChild(0).gameObject.SetActive(false);

            if (i == 0) {
                UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
                // The first result star moves left by 0.073 per star after the first.
                anchor.relativeOffset.x = (heroVO.MaxEnchant - 1) * -0.073f;

            }

            if (i < heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
                UISprite uiSprt = trnfStar.GetComponent<UISprite>();
                if (i < heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfStar.gameObject.SetActive(false);
            }
        }

        trnfRslt.gameObject.SetActive(true);

        if (nRslt == 1) {
            yield return new WaitForSeconds(0.2f);
            // Enchant is already updated here, so "S" + Enchant is the newly gained star in the
            // 1-based names; going from 2 to 3 stars animates "S3/Sprite".
            Transform trnfStar = trnfHero.Find("S" + heroVO.Enchant + "/Sprite");
            TweenScale[] ts = trnfStar.GetComponents<TweenScale>();
            trnfStar.gameObject.SetActive(true);
            for (int i = 0; i < ts.Length; i++) {
                ts[i].ResetToBeginning();
                ts[i].enabled = true;
            }

            // On success the close collider and Sprite1 are enabled at once.
            trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = true;
            trnfRslt.Find("Sprite1").gameObject.SetActive(true);
        } else {
            // On failure the model turns to face forward and the camera's size tween plays;
            // TweenOrthSizeFinish then enables the close controls.
            cmr.transform.Find("Charc").localEulerAngles = new Vector3(0, 0, 0);
            TweenOrthoSize orthSize = cmr.transform.GetComponent<TweenOrthoSize>();
            orthSize.ResetToBeginning();
            orthSize.enabled = true;
        }

        // Redraws the enchant panel with no materials held, so the chance and cost return to zero.
        this.UpdateEnchant(false);
    }

    public void TweenOrthSizeFinish()
    {
        Debug.Log("알수없음 : TweenOrthSizeFinish");
        // Enables the same close collider and Sprite1 that the success branch enables directly.
        Transform trnfBg = this.m_trnfRoot.Find("PanelEnchResult/Bg");
        Transform trnfRslt = trnfBg.Find("Result");
        trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = true;
        trnfRslt.Find("Sprite1").gameObject.SetActive(true);
    }

    public void CloseEnchantResult()
    {
        Debug.Log("알수없음 : CloseEnchantResult");
        Transform trnf1 = this.m_trnfRoot.Find("PanelEnchResult/Bg/Result");
        // Turns off the close collider, hides the result, and destroys the "effect" object left by
        // DisplayEnchantResult.
        trnf1.Find("Sprite").GetComponent<BoxCollider>().enabled = false;
        trnf1.gameObject.SetActive(false);
        trnf1.Find("Sprite1").gameObject.SetActive(false);

        Transform trnf = this.m_trnfRoot.Find("PanelEnchResult/Bg/effect");
        if (trnf != null) {
            GameObject.Destroy(trnf.gameObject);
        }

        // Puts the character camera and "Charc" back to the popup framing: size 2.5, wide rect,
        // depth 3, facing -180, and the model at local x 0.53.
        Camera cmr = GameObject.Find("Charc Camera").camera;
        cmr.enabled = false;
        cmr.orthographicSize = 2.5f;
        cmr.rect = new Rect(-0.88f, -0.125f, 2f, 1f);
        this.m_trnfRoot.Find("PanelEnchResult").gameObject.SetActive(false);
        cmr.transform.Find("Charc").localPosition = new Vector3(0, 0, 3f);
        cmr.transform.Find("Charc").localEulerAngles = new Vector3(0, -180, 0);
        cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0.53f, 0, 0);

        UISprite uiSprite = trnf1.GetComponent<UISprite>();
        uiSprite.spriteName = "blank";

        // Back to scene 2, so the next back key closes the enchant panel.
        this.m_nScene = 2;
    }

    /// <summary>
    /// Shows a message on the shared alert panel. It saves the current scene and sets 99, so Escape
    /// does nothing until CloseAlert restores it. Only one level is saved: another Alert or
    /// OpenHelp before closing overwrites m_nOldScene.
    /// </summary>
    public void Alert(string sMsg)
    {
        Debug.Log("Alert : " + sMsg);
        Transform trnfPnl = this.m_trnfRoot.Find("PanelAlert");
        trnfPnl.gameObject.SetActive(true);
        UILabel uiLbl = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uiLbl.text = sMsg;

        this.m_nOldScene = this.m_nScene;
        this.m_nScene = 99;
    }

    public void CloseAlert()
    {
        Transform trnf = this.m_trnfRoot.Find("PanelAlert");
        trnf.gameObject.SetActive(false);
        // Switches the camera back on only if the code that opened the alert had switched it off,
        // then restores the scene.
        if (this.m_bRecvyCam) {
            GameObject.Find("Charc Camera").camera.enabled = true;
            this.m_bRecvyCam = false;
        }
        this.m_nScene = this.m_nOldScene;
    }

    public void OpenCompose()
    {
        GameObject.Find("Charc Camera").camera.enabled = false;

        // Checks in order: not tier 7, fully enchanted, level 30 or more. Each failure marks the
        // camera for recovery before alerting.
        if (this.m_heroVO.MaxEnchant == 7) {
            this.m_bRecvyCam = true;
            this.Alert("Tier 7 heroes cannot be fused.");
            return;
        }

        if (this.m_heroVO.MaxEnchant != this.m_heroVO.Enchant) {
            this.m_bRecvyCam = true;
            this.Alert("Only fully upgraded level 30\nheroes can be fused.");
            return;
        }

        if (this.m_heroVO.Level < 30) {
            this.m_bRecvyCam = true;
            this.Alert("Only fully upgraded level 30\nheroes can be fused.");
            return;
        }

        // Scene 3. No material is chosen and the cost is 0.
        this.m_nScene = 3;
        this.m_nCompGold = 0;
        this.m_nSelCompHeroNo = -1;

        Transform trnfBg = this.m_trnfRoot.Find("PanelComp/PanelBg/HeroBg");
        Transform trnfCH = trnfBg.Find("CompHeroBg");
        // Removes a card chosen in an earlier visit from the material slot.
        if (trnfCH.childCount == 1) {
            UnityEngine.Object.DestroyImmediate(trnfCH.GetChild(0).gameObject);
        }

        Transform trnfPnl = this.m_trnfRoot.Find("PanelComp");
        trnfPnl.gameObject.SetActive(true);

        // 합성할 영웅뷰 표시
        trnfPnl.Find("PanelBg/HeroBg/CompHero").GetComponent<UISprite>().depth = 10;
        Transform trnfMatC = trnfPnl.Find("PanelBg/HeroBg/CompHero/Charc");
        UISprite uiCompC = trnfMatC.GetComponent<UISprite>();
        uiCompC.atlas = Resources.Load("UICharacter" + this.m_heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiCompC.spriteName = this.m_heroVO.ImageName;
        trnfMatC.Find("Lv").GetComponent<UILabel>().text = "Lv" + this.m_heroVO.Level;
        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfMatC.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                if (i < this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        // 합성 가능한 영웅 목록
        Transform trnfGrid = this.m_trnfRoot.Find("PanelComp/PanelView/Grid");
        UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
        // Empties the candidate grid and resets its panel to clip offset -320.
        this.ClearGrid(trnfGrid, -320);

        // HeroList itself is resorted by experience, so the indexes written into the item names
        // below follow this order.
        CGameProxy.Instance.HeroList.Sort(delegate(CHeroVO x, CHeroVO y) { return -1 * x.CampareExperience.CompareTo(y.CampareExperience); });
        for (int i = 0; i < CGameProxy.Instance.HeroList.Count; i++) {
            if (CGameProxy.Instance.HeroList[i].HeroNo == this.m_nSelHeroNo) {
                continue;
            }

            bool bParty = false;
            for (int j = 0; j < 3; j++) {
                if (this.IsParty(j, CGameProxy.Instance.HeroList[i].HeroNo)) {
                    bParty = true;
                    break;
                }
            }

            if (bParty) {
                continue;
            }

            if (this.IsPvpDeck(CGameProxy.Instance.HeroList[i].HeroNo)) {
                continue;
            }

            if (CGameProxy.Instance.HeroList[i].HeroNo == this.m_nSelCompHeroNo) {
                continue;
            }

            // A candidate must not be in a team or an arena deck, must share the hero's
            // MaxEnchant, and must also be fully enchanted at level 30 or more.
            if (this.m_heroVO.MaxEnchant != CGameProxy.Instance.HeroList[i].MaxEnchant) {
                continue;
            }

            if (CGameProxy.Instance.HeroList[i].MaxEnchant != CGameProxy.Instance.HeroList[i].Enchant) {
                continue;
            }

            if (CGameProxy.Instance.HeroList[i].Level < 30) {
                continue;
            }

            Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfItemPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            uiGrid.AddChild(trnf);
            trnf.localScale = new Vector3(1f, 1f, 1f);

            UISprite uiSprt = trnf.GetComponent<UISprite>();
            uiSprt.depth = 1;
            // Cards are named "index:Item:HeroNo" so the click handlers can read the hero number
            // from field 2.
            uiSprt.name = i.ToString("00#") + ":Item:" + CGameProxy.Instance.HeroList[i].HeroNo;

            this.DisplayHero(uiSprt.transform.Find("Charc"), CGameProxy.Instance.HeroList[i]);

            EventDelegate.Add(trnf.GetComponent<UIEventTrigger>().onClick, this.OnCompMatClickHandler);
        }

        trnfGrid.GetComponent<UIGrid>().Reposition();
    }

    private void OnCompMatClickHandler()
    {
        Debug.Log("OnCompMatClickHandler : " + int.Parse(UIEventTrigger.current.name.Split(':')[2]));
        Transform trnfGrid = this.m_trnfRoot.Find("PanelComp/PanelView/Grid");
        UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

        Transform trnfCompHero = this.m_trnfRoot.Find("PanelComp/PanelBg/HeroBg/CompHeroBg");
        // Only one material at a time: a previous pick (a positive HeroNo) is taken out of the
        // slot and added back to the grid as a new card with its own click handler.
        if (this.m_nSelCompHeroNo > 0) {
            UnityEngine.Object.DestroyImmediate(trnfCompHero.GetChild(0).gameObject);
            CHeroVO heroVO = CGameProxy.Instance.GetHeroByHeroNo(this.m_nSelCompHeroNo);

            int nIdx = CGameProxy.Instance.GetHeroIndex(this.m_nSelCompHeroNo);
            Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfItemPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            uiGrid.AddChild(trnf);
            trnf.localScale = new Vector3(1f, 1f, 1f);

            UISprite uiSprt = trnf.GetComponent<UISprite>();
            uiSprt.depth = 1;
            uiSprt.name = nIdx.ToString("00#") + ":Item:" + heroVO.HeroNo;
            this.DisplayHero(uiSprt.transform.Find("Charc"), heroVO);

            EventDelegate.Add(trnf.GetComponent<UIEventTrigger>().onClick, this.OnCompMatClickHandler);
        }

        // The new pick is read from the clicked card's name, and that card is removed from the
        // grid by name before the grid repositions.
        this.m_nSelCompHeroNo = int.Parse(UIEventTrigger.current.name.Split(':')[2]);
        CHeroVO heroVO2 = CGameProxy.Instance.GetHeroByHeroNo(this.m_nSelCompHeroNo);

        Transform trnfSel = this.GetChildByName(trnfGrid, UIEventTrigger.current.name);
        if (trnfSel != null) {
            UnityEngine.Object.DestroyImmediate(trnfSel.gameObject);
        }

        uiGrid.Reposition();

        // The pick is drawn into the material slot at depth 22; clicking it runs
        // OnCompMatDelClickHandler.
        Transform trnfPanel = UnityEngine.Object.Instantiate(this.m_trnfItemPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        trnfPanel.parent = trnfCompHero;
        trnfPanel.localScale = new Vector3(1f, 1f, 1f);
        UISprite uiSprt2 = trnfPanel.GetComponent<UISprite>();
        uiSprt2.depth = 22;
        uiSprt2.SetAnchor(trnfCompHero.gameObject, 0, 0, 0, 0);
        uiSprt2.MakePixelPerfect();
        this.DisplayHero(uiSprt2.transform.Find("Charc"), heroVO2);

        EventDelegate.Add(trnfPanel.GetComponent<UIEventTrigger>().onClick, this.OnCompMatDelClickHandler);
        this.m_nCompGold = 0;
    }

    /// <summary>
    /// Returns the picked material to the grid as a new card, empties the slot and clears the pick.
    /// </summary>
    private void OnCompMatDelClickHandler()
    {
        Debug.Log("OnCompMatDelClickHandler Start");
        Transform trnfGrid = this.m_trnfRoot.Find("PanelComp/PanelView/Grid");
        UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
        Transform trnfCompHero = this.m_trnfRoot.Find("PanelComp/PanelBg/HeroBg/CompHeroBg");

        UnityEngine.Object.DestroyImmediate(trnfCompHero.GetChild(0).gameObject);
        CHeroVO heroVO = CGameProxy.Instance.GetHeroByHeroNo(this.m_nSelCompHeroNo);

        int nIdx = CGameProxy.Instance.GetHeroIndex(this.m_nSelCompHeroNo);
        Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfItemPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        uiGrid.AddChild(trnf);
        trnf.localScale = new Vector3(1f, 1f, 1f);

        UISprite uiSprt = trnf.GetComponent<UISprite>();
        uiSprt.depth = 1;
        uiSprt.name = nIdx.ToString("00#") + ":Item:" + heroVO.HeroNo;
        this.DisplayHero(uiSprt.transform.Find("Charc"), heroVO);

        EventDelegate.Add(trnf.GetComponent<UIEventTrigger>().onClick, this.OnCompMatClickHandler);

        this.m_nSelCompHeroNo = -1;
        this.m_nCompGold = 0;
        Debug.Log("OnCompMatDelClickHandler End");
    }

    public void ConfirmComposeHero()
    {
        // Checks in order: a material is picked, it is not the hero itself, and more than three
        // heroes are owned.
        if (this.m_nSelCompHeroNo < 0) {
            this.Alert("Please choose the hero to fuse.");
            return;
        }

        if (this.m_heroVO.HeroNo == this.m_nSelCompHeroNo) {
            this.Alert("Please choose the hero to fuse.");
            return;
        }

        if (CGameProxy.Instance.HeroList.Count <= 3) {
            this.Alert("4 or more heroes should remain\nin the inventory to do the fusion.");
            return;
        }

        // The confirm text warns when the hero is in any team or arena deck.
        bool bParty = false;
        for (int i = 0; i < 3; i++) {
            if (this.IsParty(i, this.m_heroVO.HeroNo)) {
                bParty = true;
                break;
            }
        }

        if (this.IsPvpDeck(this.m_heroVO.HeroNo)) {
            bParty = true;
        }

        // Reuses the alert panel: the single Button230 is hidden and the Yes/No pair is shown,
        // wired to ComposeHero and CloseConfirmComposeHero. Those wirings are removed on close so
        // that later plain alerts do not run them.
        Transform trnf = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        UILabel uiLbl = trnf.Find("Label").GetComponent<UILabel>();
        if (bParty) {
            uiLbl.text = "This hero is in a team or Arena. Do you still want to continue?";
        } else {
            uiLbl.text = "Proceed to the fusion?";
        }

        trnf.Find("Button230").gameObject.SetActive(false);
        trnf.Find("ButtonNo").gameObject.SetActive(true);
        UIButton uiBtn = trnf.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, this.CloseConfirmComposeHero);

        trnf.Find("ButtonYes").gameObject.SetActive(true);
        uiBtn = trnf.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, this.ComposeHero);

        trnf.parent.parent.gameObject.SetActive(true);
        // Scene 11, so the back key closes only this confirm.
        this.m_nScene = 11;
    }

    /// <summary>
    /// Puts the shared alert panel back to its one-button form and unwires the Yes/No handlers
    /// added by ConfirmComposeHero, then returns to scene 3.
    /// </summary>
    public void CloseConfirmComposeHero()
    {
        Transform trnf = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        trnf.Find("Button230").gameObject.SetActive(true);
        trnf.Find("ButtonNo").gameObject.SetActive(false);
        trnf.Find("ButtonYes").gameObject.SetActive(false);
        trnf.parent.parent.gameObject.SetActive(false);
        UIButton uiBtn = trnf.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, this.CloseConfirmComposeHero);
        uiBtn = trnf.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, this.ComposeHero);

        this.m_nScene = 3;
    }

    public void ComposeHero()
    {
        // Scene 99 blocks the back key; the handler is hooked before the request, and the result
        // panel shows at once.
        this.m_nScene = 99;
        CGameProxy.Instance.ComposeHeroFinish += this.ComposeHeroHandler;
        CGameProxy.Instance.ComposeHero(this.m_heroVO.HeroNo, this.m_nSelCompHeroNo);

        this.m_trnfCompRslt.gameObject.SetActive(true);
        this.PlaySound(1);
    }

    public void ComposeHeroHandler(CHeroVO heroVO)
    {
        CGameProxy.Instance.ComposeHeroFinish -= this.ComposeHeroHandler;
        // CloseConfirmComposeHero sets scene 3, so the scene is set back to 99 after it to keep
        // the back key blocked during the result.
        this.CloseConfirmComposeHero();
        this.m_nScene = 99;

        this.StartCoroutine(this.DisplayComposeHeroResult(heroVO));
    }

    private IEnumerator DisplayComposeHeroResult(CHeroVO heroVO)
    {
        heroVO.Init();

        // Init runs on the resulting hero before the 1 s wait, and the result then shows in the
        // close-up framing used for enchant results.
        yield return new WaitForSeconds(1f);
        this.PlaySound(2);

        Transform trnfBg = this.m_trnfCompRslt.Find("Bg");
        Transform trnfRslt = trnfBg.Find("Result");
        trnfRslt.gameObject.SetActive(true);

        Camera cmr = GameObject.Find("Charc Camera").camera;
        cmr.enabled = true;
        cmr.orthographicSize = 1.8f;
        cmr.rect = new Rect(0, -0.06f, 1f, 1f);

        Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfParent.localPosition = new Vector3(0.0285604f, -0.85f, 3.343755f);

        cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0, 0, 0);

        // Destroy removes the old model only at the end of the frame. The resulting hero's model
        // is parented under "Charc" next to it.
        UnityEngine.Object.Destroy(trnfParent.GetChild(0).gameObject);
        Transform trnfCharc = UnityEngine.Object.Instantiate(heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
        trnfCharc.parent = trnfParent;

        Transform trnfHero = this.m_trnfCompRslt.Find("Bg/Result/HeroBg");
        trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv" + heroVO.Level + "[-] " + heroVO.HeroName;
        // Shows MaxEnchant stars of the new hero, with the first star moved left by 0.073 per star
        // after the first.
        for (int i = 0; i < 7; i++) {
            Transform trnfStar = trnfHero.Find("S" + (i + 1));
            if (i == 0) {
                UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
                anchor.relativeOffset.x = (heroVO.MaxEnchant - 1) * -0.073f;
            }

            if (i < heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
            } else {
                trnfStar.gameObject.SetActive(false);
            }
        }

        Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfEnchPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        trnf.name = "effect";
        trnf.parent = trnfBg;
        trnf.localScale = new Vector3(640, 640, 1);
        trnf.localPosition = new Vector3(0, -400, 0);

        trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = true;
        trnfRslt.Find("Sprite1").gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the fusion result, removes its effect, restores the popup camera framing, closes the
    /// fusion and popup panels, and finishes with ClosePopup, which redraws the team and grid.
    /// </summary>
    public void CloseComposeResult()
    {
        Debug.Log("알수없음 : CloseComposeResult");
        Transform trnf1 = this.m_trnfRoot.Find("PanelCompResult/Bg/Result");
        trnf1.gameObject.SetActive(false);
        trnf1.Find("Sprite").GetComponent<BoxCollider>().enabled = false;
        trnf1.Find("Sprite1").gameObject.SetActive(false);

        Transform trnf = this.m_trnfRoot.Find("PanelCompResult/Bg/effect");
        if (trnf != null) {
            GameObject.Destroy(trnf.gameObject);
        }

        Camera cmr = GameObject.Find("Charc Camera").camera;
        cmr.enabled = false;
        cmr.orthographicSize = 2.5f;
        cmr.rect = new Rect(-0.88f, -0.125f, 2f, 1f);
        cmr.transform.Find("Charc").localPosition = new Vector3(0, 0, 3f);
        cmr.transform.Find("Charc").localEulerAngles = new Vector3(0, -180, 0);
        cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0.53f, 0, 0);
        this.m_trnfCompRslt.gameObject.SetActive(false);
        Transform parentTransform = this.m_trnfRoot.Find("PanelComp");
        parentTransform.gameObject.SetActive(false);
        Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
        UnityEngine.Object.Destroy(trnfParent.GetChild(0).gameObject);
        this.m_trnfPopup.parent.gameObject.SetActive(false);
        Debug.Log("111111111111111111111111111111111111111");
        this.ClosePopup();
    }

    public void CloseCompose()
    {
        // The candidate grid is emptied on close and rebuilt on the next OpenCompose.
        Transform trnfGrid = this.m_trnfRoot.Find("PanelComp/PanelView/Grid");
        this.ClearGrid(trnfGrid, -320);

        Transform trnfPnl = this.m_trnfRoot.Find("PanelComp");
        trnfPnl.gameObject.SetActive(false);
        GameObject.Find("Charc Camera").camera.enabled = true;
        Debug.Log("CloseComp");
        UpdateHero();
        this.m_nScene = 1;
    }

    /// <summary>
    /// Back key by scene: 0 team view, 1 popup, 2 enchant, 3 fusion, 4 jewels, 5 stone making, 6
    /// active item, 7 profile, 8 sell confirm, 9 equipment, 11 fusion confirm, 90 help. Scene 99
    /// and any other code match no case, so Escape does nothing.
    /// </summary>
    private void ProcessBack()
    {
        switch (this.m_nScene) {
            case 0:
                //대기
                this.GoBack();
                break;
            case 1:
                //캐릭터
                this.ClosePopup();
                break;
            case 2:
                //인챈
                this.CloseEnchant();
                break;
            case 3:
                //합성
                this.CloseCompose();
                break;
            case 4:
                //보석
                this.CloseJewel();
                break;
            case 5:
                //보석합성
                this.CloseMakeStone();
                break;
            case 6:
                //액티브
                this.CloseActiveItem();
                break;
            case 7:
                //프로필
                this.CloseHeroDetailInfo();
                break;
            case 8:
                //영웅판매
                this.CloseConfirmSellHero();
                break;
            case 9:
                //장비
                this.CloseEquipment();
                break;
            case 11:
                //영웅합성확인
                this.CloseConfirmComposeHero();
                break;
            case 90:
                //튜터리얼
                this.CloseHelp();
                break;
        }
    }

    public void ConfirmSellHero()
    {
        // The confirm text warns when the hero is in any team or arena deck.
        bool bParty = false;
        for (int i = 0; i < 3; i++) {
            if (this.IsParty(i, this.m_heroVO.HeroNo)) {
                bParty = true;
                break;
            }
        }
        if (this.IsPvpDeck(this.m_heroVO.HeroNo)) {
            bParty = true;
        }

        // With three heroes or fewer the sale is refused; the camera is switched off and marked
        // for recovery by CloseAlert.
        if (CGameProxy.Instance.HeroList.Count <= 3) {
            GameObject.Find("Charc Camera").camera.enabled = false;
            this.m_bRecvyCam = true;
            this.Alert("The last 3 heroes cannot be sold.");
            return;
        }

        Transform trnf = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        UILabel uiLbl = trnf.Find("Label").GetComponent<UILabel>();
        if (bParty) {
            // The price is grouped with commas, so 1500 reads "1,500".
            uiLbl.text = string.Format("The hero is in a team or Arena.\nDo you still want to sell {0} for\n{1} Golds?", this.m_heroVO.HeroName, this.m_heroVO.SellPrice.ToString("#,###"));
        } else {
            uiLbl.text = string.Format("Sell the hero {0}\nfor {1} Golds?", this.m_heroVO.HeroName, this.m_heroVO.SellPrice.ToString("#,###"));
        }

        // Same Yes/No reuse of the alert panel as ConfirmComposeHero, wired to SellHero and
        // CloseConfirmSellHero.
        trnf.Find("Button230").gameObject.SetActive(false);
        trnf.Find("ButtonNo").gameObject.SetActive(true);
        UIButton uiBtn = trnf.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, this.CloseConfirmSellHero);

        trnf.Find("ButtonYes").gameObject.SetActive(true);
        uiBtn = trnf.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, this.SellHero);

        trnf.parent.parent.gameObject.SetActive(true);
        GameObject.Find("Charc Camera").camera.enabled = false;
        this.m_nScene = 8;
    }

    /// <summary>
    /// Restores the one-button alert panel, unwires the sale handlers, switches the camera back on
    /// and returns to scene 1.
    /// </summary>
    public void CloseConfirmSellHero()
    {
        Transform trnf = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        trnf.Find("Button230").gameObject.SetActive(true);
        trnf.Find("ButtonNo").gameObject.SetActive(false);
        trnf.Find("ButtonYes").gameObject.SetActive(false);
        trnf.parent.parent.gameObject.SetActive(false);
        UIButton uiBtn = trnf.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, this.CloseConfirmSellHero);
        uiBtn = trnf.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, this.SellHero);

        GameObject.Find("Charc Camera").camera.enabled = true;
        this.m_nScene = 1;
    }

    public void SellHero()
    {
        // Closing the confirm first turns the camera on and sets scene 1; the handler is then
        // hooked before the request.
        this.CloseConfirmSellHero();

        CGameProxy.Instance.SellHeroFinish += this.SellHeroHandler;
        CGameProxy.Instance.SellHero(this.m_heroVO.HeroNo);
    }

    public void SellHeroHandler(int nGold)
    {
        // Order of scene changes: 0 here, then Alert saves 0 and sets 99, CloseHeroDetailInfo sets
        // 1, and ClosePopup sets 0. The sold message stays open while the scene code is 0, and
        // CloseAlert later restores the saved 0.
        GameObject.Find("Charc Camera").camera.enabled = false;
        CGameProxy.Instance.SellHeroFinish -= this.SellHeroHandler;

        this.PlaySound(5);

        this.m_nScene = 0;
        this.Alert(string.Format("The hero is sold for {0} Golds.", nGold));
        this.CloseHeroDetailInfo();
        this.ClosePopup();
    }

    /// <summary>
    /// Shows the hero's three socketed stones. A stone code minus 10000 names the sprite, so 10021
    /// gives "jwl_21"; 0 or less shows "jwl_blank".
    /// </summary>
    private void UpdateHeroJewel()
    {
        Transform trnfBg = this.m_trnfRoot.Find("PanelJwl/PanelBg/HeroBg");
        string sJwl = string.Empty;

        if (this.m_heroVO.RedStone > 0) {
            sJwl = "jwl_" + (this.m_heroVO.RedStone - 10000);
        } else {
            sJwl = "jwl_blank";
        }
        trnfBg.Find("J1/Jwl").GetComponent<UISprite>().spriteName = sJwl;

        if (this.m_heroVO.GreenStone > 0) {
            sJwl = "jwl_" + (this.m_heroVO.GreenStone - 10000);
        } else {
            sJwl = "jwl_blank";
        }
        trnfBg.Find("J2/Jwl").GetComponent<UISprite>().spriteName = sJwl;

        if (this.m_heroVO.YellowStone > 0) {
            sJwl = "jwl_" + (this.m_heroVO.YellowStone - 10000);
        } else {
            sJwl = "jwl_blank";
        }
        trnfBg.Find("J3/Jwl").GetComponent<UISprite>().spriteName = sJwl;
    }

    private void UpdateJewelList()
    {
        Transform trnfPnl = this.m_trnfRoot.Find("PanelJwl");
        Transform trnfGrid = this.m_trnfRoot.Find("PanelJwl/PanelView/Grid");
        UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
        uiGrid.Reposition();

        // Item 10000's count goes to the JwCnt label, and 0 is shown when the item is missing.
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
        if (itemVO != null) {
            trnfPnl.Find("PanelBg/Sprite/JwCnt").GetComponent<UILabel>().text = itemVO.Count.ToString("#,##0");
        } else {
            trnfPnl.Find("PanelBg/Sprite/JwCnt").GetComponent<UILabel>().text = "0";
        }

        for (int i = 0; i < trnfGrid.childCount; i++) {
            Transform trnf = trnfGrid.GetChild(i);
            UILabel uiLbl = trnf.Find("J1/Label").GetComponent<UILabel>();
            // Each grid child's name ends in two digits that give the item code, so "Jwl21" reads
            // item 10021.
            int nItemCd = 10000 + int.Parse(trnf.name.Substring(trnf.name.Length - 2));
            CItemVO itemVO2 = CGameProxy.Instance.GetItemVO(nItemCd);
            if (itemVO2 == null) {
                uiLbl.text = "0";
            } else {
                //튜닝 - 원본은 NumberPoor
                uiLbl.text = itemVO2.Count.ToString("#,##0");
            }
        }
    }


    public void OpenJewel()
    {
        GameObject.Find("Charc Camera").camera.enabled = false;
        // Scene 4 is set before the lock check, so if the alert below fires, CloseAlert restores
        // scene 4 even though the jewel panel never opened.
        this.m_nScene = 4;

        // 105 splits into region 105 / 100 = 1 for GetArea and dungeon 105 % 100 = 5 for the
        // message. The panel opens only when CurrentAreaNum is 105 or more.
        int tmpAreaNum = 105;
        CAreaVO areaVoTmp = CGameProxy.Instance.GetArea(tmpAreaNum / 100);
        int tmpLimitNo = tmpAreaNum % 100;

        //영역타입이 가능 레벨보다 낮을경우 제약을 둔다.
        if (CGameProxy.Instance.CurrentAreaNum < tmpAreaNum) {
            this.m_bRecvyCam = true;
            this.Alert(string.Format("Usable after finishing\nthe dungeon {1} in region {0}.", areaVoTmp.AreaName, tmpLimitNo));
            return;
        }

        this.UpdateHeroJewel();

        Transform trnfPnl = this.m_trnfRoot.Find("PanelJwl");
        trnfPnl.gameObject.SetActive(true);

        GameObject.Find("Charc Camera").camera.enabled = false;

        trnfPnl.Find("PanelBg/HeroBg/EnchHero").GetComponent<UISprite>().depth = 10;
        // Draws the hero's card in the jewel panel the same way OpenEnchant does.
        Transform trnfMatC = trnfPnl.Find("PanelBg/HeroBg/EnchHero/Charc");
        UISprite uiEnchC = trnfMatC.GetComponent<UISprite>();
        uiEnchC.atlas = Resources.Load("UICharacter" + this.m_heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiEnchC.spriteName = this.m_heroVO.ImageName;
        trnfMatC.Find("Lv").GetComponent<UILabel>().text = "Lv" + this.m_heroVO.Level;
        for (int i = 0; i < 7; i++) {
            Transform trnfObj = trnfMatC.Find("S" + (i + 1));
            if (i < this.m_heroVO.MaxEnchant) {
                trnfObj.gameObject.SetActive(true);
                UISprite uiSprt = trnfObj.GetComponent<UISprite>();
                if (i < this.m_heroVO.Enchant) {
                    uiSprt.spriteName = "ico_star";
                } else {
                    uiSprt.spriteName = "ico_star_bg";
                }
            } else {
                trnfObj.gameObject.SetActive(false);
            }
        }

        this.UpdateJewelList();
    }

    public void CloseJewel()
    {
        Transform trnfGrid = this.m_trnfRoot.Find("PanelJwl/PanelView/Grid");

        // The grid needs no clearing here, since UpdateJewelList only relabels its fixed children.
        Transform parentTransform = this.m_trnfRoot.Find("PanelJwl");
        parentTransform.gameObject.SetActive(false);
        GameObject.Find("Charc Camera").camera.enabled = true;
        Debug.Log("CloseJewel");
        UpdateHero();
        this.m_nScene = 1;
    }

    public void SellJewel()
    {
        Debug.Log(UIButton.current.transform.parent.name);
        // The button's parent name ends in two digits that give the item code, as in
        // UpdateJewelList. A missing item or a count of 0 shows an alert instead of sending the
        // sale.
        int nItemCd = 10000 + int.Parse(UIButton.current.transform.parent.name.Substring(UIButton.current.transform.parent.name.Length - 2));
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(nItemCd);
        if (itemVO == null || itemVO.Count == 0) {
            this.Alert("There are no Crystals in possession.");
        } else {
            CGameProxy.Instance.SellJewelFinish += this.SellJewelHandler;
            CGameProxy.Instance.SellJewel(nItemCd);
        }
    }

    private void SellJewelHandler(string sItemNm, int nGold)
    {
        // After a sale the counts are redrawn and the item name and gold are shown, for example "X
        // sold for 1,200 Golds.".
        CGameProxy.Instance.SellJewelFinish -= this.SellJewelHandler;

        this.PlaySound(5);
        this.UpdateJewelList();
        this.Alert(string.Format("{0} sold for {1} Golds.", sItemNm, nGold.ToString("#,##0")));
    }

    public void EquipJewel()
    {
        Debug.Log(UIButton.current.transform.parent.name);
        // Same code lookup as SellJewel; the equip request names the popup hero.
        int nItemCd = 10000 + int.Parse(UIButton.current.transform.parent.name.Substring(UIButton.current.transform.parent.name.Length - 2));
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(nItemCd);
        if (itemVO == null || itemVO.Count == 0) {
            this.Alert("There are no Crystals in possession.");
        } else {
            CGameProxy.Instance.EquipJewelFinish += this.EquipJewelHandler;
            CGameProxy.Instance.EquipJewel(this.m_heroVO.HeroNo, nItemCd);
        }
    }

    public void EquipJewelHandler()
    {
        // Redraws both the hero's stones and the counts after equipping.
        CGameProxy.Instance.EquipJewelFinish -= this.EquipJewelHandler;

        this.PlaySound(6);
        this.UpdateHeroJewel();
        this.UpdateJewelList();
    }

    private void UpdateStons()
    {
        Transform trnfPnl = this.m_trnfRoot.Find("PanelJwlComp");
        Transform trnfBg = trnfPnl.Find("PanelBg/JewelBg");

        // Item 10000 is shown against 100, the same count StartMakeStone requires for a code
        // ending in 0.
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
        UILabel uiLbl = trnfBg.Find("Jwl00/Cnt").GetComponent<UILabel>();
        int nCnt = 0;
        if (itemVO != null) {
            nCnt = itemVO.Count;
        }

        uiLbl.text = "(" + nCnt.ToString("#,##0") + " / 100)";

        for (int i = 0; i < 9; i++) {
            // Maps i = 0..8 to two-digit codes by row and column: (i / 3 + 1) * 10 + (i % 3 + 1),
            // so 0 gives 11, 2 gives 13, 3 gives 21 and 8 gives 33. Columns 1 and 2 show a "/ 5"
            // need, and column 3 shows only its count.
            int nTmp = (i / 3 + 1) * 10 + (i % 3 + 1);
            int nItemCd = 10000 + nTmp;
            int nCnt2 = 0;
            CItemVO itemVO2 = CGameProxy.Instance.GetItemVO(nItemCd);
            if (itemVO2 != null) {
                nCnt2 = itemVO2.Count;
            }

            switch (i % 3) {
                case 0:
                    trnfBg.Find("Jwl" + nTmp + "/Cnt").GetComponent<UILabel>().text = "(" + nCnt2.ToString("#,##0") + " / 5)";
                    break;
                case 1:
                    trnfBg.Find("Jwl" + nTmp + "/Cnt").GetComponent<UILabel>().text = "(" + nCnt2.ToString("#,##0") + " / 5)";
                    break;
                case 2:
                    trnfBg.Find("Jwl" + nTmp + "/Cnt").GetComponent<UILabel>().text = "(" + nCnt2.ToString("#,##0") + ")";
                    break;
            }
        }
    }

    public void OpenMakeStone()
    {
        // Scene 5 with no stone pending. The jewel panel is swapped for the making panel.
        this.m_nScene = 5;
        this.m_nSelStoneCd = 0;
        this.m_nRsltStoneCd = 0;
        this.m_sRslt = string.Empty;

        Transform trnfPnl = this.m_trnfRoot.Find("PanelJwl");
        trnfPnl.gameObject.SetActive(false);

        Transform trnfPnl2 = this.m_trnfRoot.Find("PanelJwlComp");
        trnfPnl2.gameObject.SetActive(true);

        this.UpdateStons();
    }

    public void CloseMakeStone()
    {
        // A pending or just-shown result blocks closing until SetEnableButton clears m_sRslt.
        if (this.m_sRslt != string.Empty) {
            return;
        }

        Transform trnfPnl = this.m_trnfRoot.Find("PanelJwlComp");
        trnfPnl.gameObject.SetActive(false);
        trnfPnl = this.m_trnfRoot.Find("PanelJwl");
        trnfPnl.gameObject.SetActive(true);
        this.m_nScene = 4;
        this.UpdateJewelList();
    }

    public void StartMakeStone()
    {
        Debug.Log(UIButton.current.name);
        // A stone already in progress blocks new clicks.
        if (this.m_nSelStoneCd > 0) {
            return;
        }

        // The button name ends in two digits that give the code, so "Jwl12" gives 10012.
        this.m_nSelStoneCd = 10000 + int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 2));

        int nCnt = 0;
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(this.m_nSelStoneCd);
        if (itemVO != null) {
            nCnt = itemVO.Count;
        }

        int nMaxCnt = 100;
        // A code ending in 1 or 2 needs 5 of that item; any other code, such as 10000 or one
        // ending in 3, keeps the default of 100.
        switch (this.m_nSelStoneCd % 10) {
            case 1:
                nMaxCnt = 5;
                break;
            case 2:
                nMaxCnt = 5;
                break;
        }

        if (nCnt < nMaxCnt) {
            this.Alert("Not enough Crystals.");
            this.m_nSelStoneCd = 0;
            return;
        }

        // The button stays disabled until SetEnableButton. The handler is hooked before the
        // request, and the progress bar starts at the same time.
        UIButton.current.isEnabled = false;
        CGameProxy.Instance.MakeStoneFinish += this.MakeStoneHandler;
        CGameProxy.Instance.MakeStone(this.m_nSelStoneCd);

        this.StartCoroutine("StartProgress", UIButton.current.transform);
    }

    public void MakeStoneHandler(string sRslt, int nItemCd, int nRsltItemCd)
    {
        CGameProxy.Instance.MakeStoneFinish -= this.MakeStoneHandler;

        // A reply for a code other than the pending one shows "ERROR" and sets "E", which
        // StartProgress turns into re-enabling the button without a result.
        if (nItemCd != this.m_nSelStoneCd) {
            this.Alert("ERROR");
            this.m_sRslt = "E";
            return;
        }

        this.m_nRsltStoneCd = nRsltItemCd;
        this.m_sRslt = sRslt;
    }

    /// <summary>
    /// Starts the progress.
    /// </summary>
    /// <returns>The progress.</returns>
    /// <param name="trnf">Trnf.</param>
    private IEnumerator StartProgress(Transform trnf)
    {
        // Fills the button's progress sprite by 0.04 every 0.02 s, so it is full after at least 25
        // steps (about 0.5 s). It keeps looping until MakeStoneHandler has set a result.
        Transform trnfPgrs = trnf.Find("Progress");
        trnfPgrs.gameObject.SetActive(true);
        UISprite uiSprt = trnfPgrs.GetComponent<UISprite>();
        uiSprt.fillAmount = 0;

        base.audio.PlayOneShot(this.m_auJwlStart);

        while (true) {
            yield return new WaitForSeconds(0.02f);
            uiSprt.fillAmount += 0.04f;
            if (uiSprt.fillAmount >= 1f && this.m_sRslt != string.Empty) {
                break;
            }
        }

        trnfPgrs.gameObject.SetActive(false);
        // "E" skips the result display and goes straight to re-enabling the button.
        if (this.m_sRslt == "E") {
            this.StartCoroutine("SetEnableButton", trnf);
            yield break;
        }
        this.DisplayMakeStoneResult();
    }

    private void DisplayMakeStoneResult()
    {
        // Codes minus 10000 are padded to two digits, so 10012 gives "12", and find the selected
        // and result jewels by name.
        string sSelNo = (this.m_nSelStoneCd - 10000).ToString("0#");
        string sRsltNo = (this.m_nRsltStoneCd - 10000).ToString("0#");
        Transform trnfSel = this.m_trnfRoot.Find("PanelJwlComp/PanelBg/JewelBg/Jwl" + sSelNo);
        Transform trnfRslt = this.m_trnfRoot.Find("PanelJwlComp/PanelBg/JewelBg/Jwl" + sRsltNo);
        Debug.Log("PanelJwlComp/PanelBg/JewelBg/Jwl" + sSelNo);
        Debug.Log("PanelJwlComp/PanelBg/JewelBg/Jwl" + sRsltNo);

        // "N" marks failure on the selected jewel. Any other result shows the arrow named by both
        // codes, such as "Arr1112", and the success marks on the result jewel.
        if (this.m_sRslt == "N") {
            base.audio.PlayOneShot(this.m_auJwlFailure);
            trnfSel.Find("Failure").gameObject.SetActive(true);
        } else {
            base.audio.PlayOneShot(this.m_auJwlSuccess);
            trnfSel.parent.Find("Arr" + sSelNo + sRsltNo).gameObject.SetActive(true);
            trnfRslt.Find("Circle").gameObject.SetActive(true);
            trnfRslt.Find("Success").gameObject.SetActive(true);
        }

        this.UpdateStons();
        this.StartCoroutine("SetEnableButton", trnfSel);
    }

    private IEnumerator SetEnableButton(Transform trnf)
    {
        // After 0.8 s it re-enables the button and clears the pending code and result, which
        // unblocks both StartMakeStone and CloseMakeStone.
        yield return new WaitForSeconds(0.8f);
        trnf.GetComponent<UIButton>().isEnabled = true;

        this.m_nSelStoneCd = 0;
        this.m_nRsltStoneCd = 0;
        this.m_sRslt = string.Empty;
    }

    public void ResetTweener()
    {
        // Tween finish callback: hides the tweened object and rewinds its tween so it starts from
        // the beginning next time.
        UITweener.current.gameObject.SetActive(false);
        UITweener.current.ResetToBeginning();
        UITweener.current.enabled = true;
    }

    public void OpenActiveItem()
    {
        GameObject.Find("Charc Camera").camera.enabled = false;
        // Scene 6; the panel opens with forward scale and alpha tweens.
        this.m_nScene = 6;

        Transform trnfPnl = this.m_trnfRoot.Find("PanelActive");
        trnfPnl.gameObject.SetActive(true);

        TweenScale scale = trnfPnl.GetComponent<TweenScale>();
        scale.PlayForward();
        scale.enabled = true;

        TweenAlpha alpha = trnfPnl.GetComponent<TweenAlpha>();
        alpha.PlayForward();
        alpha.enabled = true;

        Transform trnfBg = trnfPnl.Find("Bg");

        // First pass over all active items: sets each slot's sprites from its code, found as
        // "ActiveItem" plus a two-digit code (3 gives "ActiveItem03"), and turns every toggle off.
        for (int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++) {
            CActiveItemVO itemVO = CGameProxy.Instance.ActiveItemList[i];
            Transform trnfObj = trnfBg.Find("ActiveItem" + itemVO.ItemCode.ToString("0#"));
            trnfObj.Find("Background").GetComponent<UISprite>().spriteName = "active" + itemVO.ItemCode;
            trnfObj.GetComponent<UIToggle>().enabled = true;
            UIButton uiBtn = trnfObj.GetComponent<UIButton>();
            uiBtn.normalSprite = "active" + itemVO.ItemCode;
            uiBtn.hoverSprite = "active" + itemVO.ItemCode;
            uiBtn.pressedSprite = "active" + itemVO.ItemCode;
            trnfObj.GetComponent<UIToggle>().value = false;
        }

        for (int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++) {
            CActiveItemVO itemVO = CGameProxy.Instance.ActiveItemList[i];
            Transform trnfObj = trnfBg.Find("ActiveItem" + itemVO.ItemCode.ToString("0#"));
            // LimitNo 0 means no lock. Otherwise the item is locked while CurrentAreaNum is below
            // LimitNo, and the lock label splits it, so 203 reads "2-3".
            if (itemVO.LimitNo == 0) {
                trnfObj.Find("Limit").gameObject.SetActive(false);
                trnfObj.GetComponent<UIToggle>().enabled = true;
                trnfObj.Find("Label").GetComponent<UILabel>().text = string.Format("Lv{0}", itemVO.Level);
            } else if (CGameProxy.Instance.CurrentAreaNum < itemVO.LimitNo) {
                trnfObj.Find("Limit").gameObject.SetActive(true);
                trnfObj.Find("Limit/Label").GetComponent<UILabel>().text = (itemVO.LimitNo / 100) + "-" + (itemVO.LimitNo % 100);
                trnfObj.GetComponent<UIToggle>().enabled = false;
            } else {
                trnfObj.Find("Limit").gameObject.SetActive(false);
                trnfObj.GetComponent<UIToggle>().enabled = true;
            }

            // Removing before adding keeps exactly one UpdateSelectedActiveItem wiring per toggle
            // across repeated opens.
            EventDelegate.Remove(trnfObj.GetComponent<UIToggle>().onChange, this.UpdateSelectedActiveItem);
            EventDelegate.Add(trnfObj.GetComponent<UIToggle>().onChange, this.UpdateSelectedActiveItem);
            // The hero's current item is preselected and remembered as the selection.
            if (itemVO.ItemCode == this.m_heroVO.ActiveItemCode) {
                this.m_nSelActItem = this.m_heroVO.ActiveItemCode;
                trnfObj.GetComponent<UIToggle>().value = true;
                Debug.Log(this.m_nSelActItem);
            }
        }
    }

    public void LimitActivItem()
    {
        // The parent's name ends in the two-digit item code. Its LimitNo splits into region
        // (LimitNo / 100) and dungeon (LimitNo % 100) for the alert.
        int nActvItem = int.Parse(UIEventTrigger.current.transform.parent.name.Substring(UIEventTrigger.current.transform.parent.name.Length - 2));
        CActiveItemVO itemVO = CGameProxy.Instance.GetActiveItem(nActvItem);
        int nMstLimitCd = itemVO.LimitNo / 100;
        int nMstLimitNum = itemVO.LimitNo % 100;
        CAreaVO areaVO = CGameProxy.Instance.GetArea(nMstLimitCd);
        this.Alert(string.Format("Usable after finishing\nthe dungeon {1}  in region {0}.", areaVO.AreaName, nMstLimitNum));
    }

    private void UpdateSelectedActiveItem()
    {
        // Only the toggle turning on updates the selection. The code comes from the last two
        // characters of its name, so "ActiveItem03" gives 3.
        if (UIToggle.current.value) {
            //튜닝
            this.m_nSelActItem = int.Parse(UIToggle.current.name.Substring(UIToggle.current.name.Length - 2));
            Debug.Log("Selected ActiveItem Code : " + this.m_nSelActItem);
            Transform trnf = this.m_trnfRoot.Find("PanelActive/Bg");
            CActiveItemVO itemVO = CGameProxy.Instance.GetActiveItem(this.m_nSelActItem);
            trnf.Find("Des/Nm").GetComponent<UILabel>().text = itemVO.ItemName;
            trnf.Find("Des/Label").GetComponent<UILabel>().text = itemVO.Description;
            if (itemVO.ItemCode == this.m_heroVO.ActiveItemCode) {
                trnf.Find("Des/Sprite").gameObject.SetActive(false);
            } else {
                trnf.Find("Des/Sprite").gameObject.SetActive(true);
                // Changing items costs MaxEnchant * (MaxEnchant + 1) / 2, so MaxEnchant 4 costs
                // 10. The cost line is hidden when the hero's current item is selected.
                trnf.Find("Des/Sprite/Label").GetComponent<UILabel>().text = ((this.m_heroVO.MaxEnchant * (this.m_heroVO.MaxEnchant + 1)) / 2).ToString("#,##0");
            }
        }
    }

    public void CloseActiveItemPopup()
    {
        Transform trnfPnl = this.m_trnfRoot.Find("PanelActive");

        // Plays the close tweens, switches the camera on, and deactivates the panel 0.5 s later
        // through StartClosePanel.
        TweenScale scale = trnfPnl.GetComponent<TweenScale>();
        scale.PlayReverse();
        scale.enabled = true;

        TweenAlpha alpha = trnfPnl.GetComponent<TweenAlpha>();
        alpha.PlayReverse();
        alpha.enabled = true;
        GameObject.Find("Charc Camera").camera.enabled = true;

        this.StartCoroutine("StartClosePanel", trnfPnl);
        UpdateHero();
        this.m_nScene = 1;
    }

    public void CloseActiveItem()
    {

        // A changed selection is charged the same M * (M + 1) / 2 shown in the panel, checked
        // against CurrentDiamond before the request. An unchanged selection just closes.
        if (this.m_heroVO.ActiveItemCode != this.m_nSelActItem) {
            int nGold = (this.m_heroVO.MaxEnchant * (this.m_heroVO.MaxEnchant + 1)) / 2;
            if (nGold > CGameProxy.Instance.CurrentDiamond) {
                this.Alert("Not enough Diamonds.");
                return;
            }

            CGameProxy.Instance.ActiveItemFinish += this.ActiveItemFinishHandler;
            CGameProxy.Instance.SetActiveItem(this.m_heroVO.HeroNo, this.m_nSelActItem, this.m_heroVO.MaxEnchant);
        } else {
            this.CloseActiveItemPopup();
        }
    }

    public void ActiveItemFinishHandler()
    {
        // Hides the panel at once, without the close tweens, and redraws the popup with the new
        // item.
        CGameProxy.Instance.ActiveItemFinish -= this.ActiveItemFinishHandler;
        Transform trnf = this.m_trnfRoot.Find("PanelActive");
        trnf.gameObject.SetActive(false);
        GameObject.Find("Charc Camera").camera.enabled = true;
        Debug.Log("CloseActiveItem");
        UpdateHero();
        this.m_nScene = 1;
    }

    public void OpenEquipment()
    {
        GameObject.Find("Charc Camera").camera.enabled = false;
        // Scene 9. The lock toggles, lock flags and lock cost label are reset before the gear is
        // drawn.
        this.m_nScene = 9;
        Transform trnfPnl = this.m_trnfRoot.Find("PanelEqmt");
        Transform trnfBg = trnfPnl.Find("Bg");

        trnfBg.Find("Dia/Label").GetComponent<UILabel>().text = "x0";
        trnfBg.Find("Eqmt1/Toggle").GetComponent<UIToggle>().value = false;
        trnfBg.Find("Eqmt2/Toggle").GetComponent<UIToggle>().value = false;
        trnfBg.Find("Eqmt3/Toggle").GetComponent<UIToggle>().value = false;

        for (int i = 0; i < this.m_nArrPrtct.Length; i++) {
            this.m_nArrPrtct[i] = 0;
        }

        this.DisplayHeroEquipment();

        trnfPnl.gameObject.SetActive(true);

        TweenScale scale = trnfPnl.GetComponent<TweenScale>();
        scale.PlayForward();
        scale.enabled = true;

        TweenAlpha alpha = trnfPnl.GetComponent<TweenAlpha>();
        alpha.PlayForward();
        alpha.enabled = true;
    }

    public void CloseEquipment()
    {
        // Back to scene 1; the panel closes with reverse tweens and deactivates after 0.5 s.
        this.m_nScene = 1;
        Transform trnfPnl = this.m_trnfRoot.Find("PanelEqmt");
        GameObject.Find("Charc Camera").camera.enabled = true;
        TweenScale scale = trnfPnl.GetComponent<TweenScale>();
        scale.PlayReverse();
        scale.enabled = true;

        TweenAlpha alpha = trnfPnl.GetComponent<TweenAlpha>();
        alpha.PlayReverse();
        alpha.enabled = true;
        UpdateHero();
        this.StartCoroutine("StartClosePanel", trnfPnl);
    }

    private void DisplayHeroEquipment()
    {
        Transform trnfPnl = this.m_trnfRoot.Find("PanelEqmt");
        Transform trnfBg = trnfPnl.Find("Bg");

        // ap
        if (this.m_heroVO.EquipmentAp == null) {
            trnfBg.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "big_sword_slot";
            trnfBg.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = "No Gears";
            trnfBg.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Empty;
            trnfBg.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
        } else {
            trnfBg.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = this.m_heroVO.EquipmentAp.EquipmentName;
            trnfBg.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Format("Pow +{0}", this.m_heroVO.EquipmentAp.EquipmentValue);
            if (this.m_heroVO.EquipmentAp.LegendCode == 0) {
                trnfBg.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + this.m_heroVO.EquipmentAp.EquipmentCode;
                trnfBg.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
            } else {
                trnfBg.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + this.m_heroVO.EquipmentAp.EquipmentCode;
                trnfBg.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = this.m_heroVO.EquipmentAp.LegendName + " +" + (this.m_heroVO.EquipmentAp.LegendValue * 100) + "%";
            }
        }

        // dp
        if (this.m_heroVO.EquipmentDp == null) {
            trnfBg.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "big_shield_slot";
            trnfBg.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = "No Gears";
            trnfBg.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Empty;
            trnfBg.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
        } else {
            trnfBg.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = this.m_heroVO.EquipmentDp.EquipmentName;
            trnfBg.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Format("Def +{0}", this.m_heroVO.EquipmentDp.EquipmentValue);
            if (this.m_heroVO.EquipmentDp.LegendCode == 0) {
                trnfBg.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + this.m_heroVO.EquipmentDp.EquipmentCode;
                trnfBg.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
            } else {
                trnfBg.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + this.m_heroVO.EquipmentDp.EquipmentCode;
                trnfBg.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = this.m_heroVO.EquipmentDp.LegendName + " +" + (this.m_heroVO.EquipmentDp.LegendValue * 100) + "%";
            }
        }
        // hp
        if (this.m_heroVO.EquipmentHp == null) {
            trnfBg.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "big_armor_slot";
            trnfBg.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = "No Gears";
            trnfBg.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Empty;
            trnfBg.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
        } else {
            trnfBg.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = this.m_heroVO.EquipmentHp.EquipmentName;
            trnfBg.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Format("HP +{0}", this.m_heroVO.EquipmentHp.EquipmentValue);
            if (this.m_heroVO.EquipmentHp.LegendCode == 0) {
                trnfBg.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + this.m_heroVO.EquipmentHp.EquipmentCode;
                trnfBg.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
            } else {
                trnfBg.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + this.m_heroVO.EquipmentHp.EquipmentCode;
                trnfBg.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = this.m_heroVO.EquipmentHp.LegendName + " +" + (this.m_heroVO.EquipmentHp.LegendValue * 100) + "%";
            }
        }

        // jewel
        int nJCnt = 0;
        // Item 10000's count is shown against AccountLevelVO.MaxMagicCount.
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
        if (itemVO != null) {
            nJCnt = itemVO.Count;
        }

        trnfBg.Find("Jwl/Label").GetComponent<UILabel>().text = nJCnt + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount;


        // Select Button
        int nBGold = (5 * this.m_heroVO.MaxEnchant * (this.m_heroVO.MaxEnchant - 1)) / 2 + 20;
        // Forge cost is 5 * M * (M - 1) / 2 + 20 for MaxEnchant M, so M = 3 gives 5 * 3 * 2 / 2 +
        // 20 = 35 and reads "x35 Forge".
        trnfBg.Find("ButtonSelect/Label").GetComponent<UILabel>().text = string.Format("x{0} Forge", nBGold);
    }

    /// <summary>
    /// 선택 버튼
    /// </summary>
    public void SelectEquipment()
    {
        string sProtect = string.Empty;
        int nGold = 0;
        // The same base as the Forge label. Locks are joined as "a:b:c", and each locked slot adds
        // five times the base to the gold cost; with M = 3 and one lock, nGold is 175.
        int nBaseGold = (5 * this.m_heroVO.MaxEnchant * (this.m_heroVO.MaxEnchant - 1)) / 2 + 20;
        for (int i = 0; i < this.m_nArrPrtct.Length; i++) {
            if (i == 0) {
                sProtect = this.m_nArrPrtct[i].ToString();
            } else {
                sProtect = sProtect + ":" + this.m_nArrPrtct[i].ToString();
            }

            if (this.m_nArrPrtct[i] == 1) {
                nGold += nBaseGold * 5;
            }
        }

        int nJCnt = 0;
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
        if (itemVO != null) {
            nJCnt = itemVO.Count;
        }

        // Item 10000's count must reach the base cost, and the gold is checked only when some slot
        // is locked.
        if (nJCnt < nBaseGold) {
            this.Alert("Not enough Crystals.");
            return;
        }

        if (nGold > 0 && CGameProxy.Instance.CurrentGold < nGold) {
            this.Alert("Not enough Golds.");
            return;
        }

        Transform trnfBg = this.m_trnfRoot.Find("PanelEqmt/Bg");
        // Both buttons stay disabled until DisplayEquipmentResult re-enables them 1.5 s after the
        // result.
        trnfBg.Find("ButtonSelect").GetComponent<UIButton>().isEnabled = false;
        trnfBg.Find("ButtonClose").GetComponent<UIButton>().isEnabled = false;

        CGameProxy.Instance.SelectEquipmentFinish += this.SelectEquipmentFinishHandler;
        CGameProxy.Instance.SelectEquipment(this.m_heroVO.HeroNo, sProtect);
    }

    public void SelectLock()
    {
        this.PlaySound(7);

        // The button's parent name ends in the slot digit 1 to 3. An empty slot cannot be locked,
        // so its toggle is turned back off.
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Substring(UIButton.current.transform.parent.name.Length - 1));
        Transform trnfPnl = this.m_trnfRoot.Find("PanelEqmt");
        Transform trnfBg = trnfPnl.Find("Bg");
        switch (nIdx) {
            case 1:
                if (this.m_heroVO.EquipmentAp == null) {
                    this.Alert("You have no gears equipped.");
                    UIToggle uiToggle = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
                    uiToggle.value = false;
                    return;
                }
                break;
            case 2:
                if (this.m_heroVO.EquipmentDp == null) {
                    this.Alert("You have no gears equipped.");
                    UIToggle uiToggle = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
                    uiToggle.value = false;
                    return;
                }
                break;
            case 3:
                if (this.m_heroVO.EquipmentHp == null) {
                    this.Alert("You have no gears equipped.");
                    UIToggle uiToggle = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
                    uiToggle.value = false;
                    return;
                }
                break;
        }

        int nBGold = (5 * this.m_heroVO.MaxEnchant * (this.m_heroVO.MaxEnchant - 1)) / 2 + 20;
        int nTGold = 0;

        // Lock flags are rebuilt from all three toggles, adding five times the base cost per lock.
        for (int i = 0; i < 3; i++) {
            UIToggle uiToggle = trnfBg.Find("Eqmt" + (i + 1) + "/Toggle").GetComponent<UIToggle>();
            if (uiToggle.value) {
                this.m_nArrPrtct[i] = 1;
                nTGold += nBGold * 5;
            } else {
                this.m_nArrPrtct[i] = 0;
            }
        }

        // All three locked is refused: the toggle just clicked is undone and its cost taken back,
        // so at most two stay locked.
        if (nTGold == nBGold * 5 * 3) {
            this.Alert("Only up to 2 gear parts can be locked.");
            UIToggle uiToggle = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
            uiToggle.value = false;
            this.m_nArrPrtct[nIdx - 1] = 0;
            nTGold -= nBGold * 5;
        }

        // The lock total, the same amount SelectEquipment checks against gold, is written to the
        // "Dia" label.
        trnfBg.Find("Dia/Label").GetComponent<UILabel>().text = "x" + nTGold;
    }

    private void SelectEquipmentFinishHandler()
    {
        CGameProxy.Instance.SelectEquipmentFinish -= this.SelectEquipmentFinishHandler;
        Transform trnfBg = this.m_trnfRoot.Find("PanelEqmt/Bg");

        this.PlaySound(8);

        for (int i = 0; i < this.m_nArrPrtct.Length; i++) {
            // An install effect plays on each unlocked slot and is destroyed after 3 s.
            if (this.m_nArrPrtct[i] == 0) {
                Transform trnfPanel = trnfBg.Find("Eqmt" + (i + 1));
                Transform trnf = UnityEngine.Object.Instantiate(this.m_trnfInstPrf, trnfPanel.position, Quaternion.identity) as Transform;
                trnf.parent = trnfPanel;
                trnf.localScale = new Vector3(180, 180, 180);
                UnityEngine.Object.Destroy(trnf.gameObject, 3f);
            }
        }

        this.StartCoroutine("DisplayEquipmentResult");
    }

    private IEnumerator DisplayEquipmentResult()
    {
        // Redraws the new gear 1.5 s later and re-enables both buttons.
        yield return new WaitForSeconds(1.5f);
        this.DisplayHeroEquipment();
        Transform trnfBg = this.m_trnfRoot.Find("PanelEqmt/Bg");
        trnfBg.Find("ButtonSelect").GetComponent<UIButton>().isEnabled = true;
        trnfBg.Find("ButtonClose").GetComponent<UIButton>().isEnabled = true;
    }

    public void OpenHelp()
    {
        Transform trnfPnl = this.m_trnfRoot.Find("PanelHelp");
        // The second ':'-separated field of the button name picks the help set and its page count.
        // An unknown field leaves the previous paging values in place.
        switch (UIButton.current.name.Split(':')[1]) {
            case "Ench":
                this.m_nMaxPg = 3;
                this.m_nCurPg = 1;
                this.m_nHelpDv = 0;
                break;
            case "Comp":
                this.m_nMaxPg = 2;
                this.m_nCurPg = 1;
                this.m_nHelpDv = 1;
                break;
            case "Act":
                this.m_nMaxPg = 1;
                this.m_nCurPg = 1;
                this.m_nHelpDv = 2;
                break;
            case "Eqmt":
                this.m_nMaxPg = 2;
                this.m_nCurPg = 1;
                this.m_nHelpDv = 3;
                break;
        }

        // Help always opens on page 1, so Left is hidden, and Right shows only when there is more
        // than one page.
        if (this.m_nCurPg == this.m_nMaxPg) {
            trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(false);
        } else {
            trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(true);
        }

        this.ProcessHelp();

        // Saves the scene and sets 90 so the back key closes the help; this shares m_nOldScene
        // with Alert.
        this.m_nOldScene = this.m_nScene;
        this.m_nScene = 90;
        trnfPnl.gameObject.SetActive(true);
    }

    private void ProcessHelp()
    {
        Transform trnfPnl = this.m_trnfRoot.Find("PanelHelp");
        // The page label reads "current/max", for example "2/3".
        trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>().text = this.m_nCurPg + "/" + this.m_nMaxPg;
        // Only page 1 sets a background, so later pages keep it, while the text sprite changes per
        // page; enchant page 2 uses "h_ench_txt2".
        if (this.m_nHelpDv == 0) {
            switch (this.m_nCurPg) {
                case 1:
                    this.ChangeHelpBackgroundImage("UIHelpEnch", "h_ench_bg1");
                    break;
            }
            this.ChangeHelpForegroundText("UIHelpEnch", "h_ench_txt" + this.m_nCurPg);
        } else if (this.m_nHelpDv == 1) {
            switch (this.m_nCurPg) {
                case 1:
                    this.ChangeHelpBackgroundImage("UIHelpComp", "h_comp_bg1");
                    break;
            }
            this.ChangeHelpForegroundText("UIHelpComp", "h_comp_txt" + this.m_nCurPg);
        } else if (this.m_nHelpDv == 2) {
            switch (this.m_nCurPg) {
                case 1:
                    this.ChangeHelpBackgroundImage("UIHelpEqmtAct", "h_act_bg1");
                    break;
            }
            this.ChangeHelpForegroundText("UIHelpEqmtAct", "h_act_txt" + this.m_nCurPg);
        } else if (this.m_nHelpDv == 3) {
            switch (this.m_nCurPg) {
                case 1:
                    this.ChangeHelpBackgroundImage("UIHelpEqmtAct", "h_eqmt_bg1");
                    break;
            }
            this.ChangeHelpForegroundText("UIHelpEqmtAct", "h_eqmt_txt" + this.m_nCurPg);
        }
    }

    /// <summary>
    /// 도움말 그림만 바꾸기
    /// </summary>
    /// <param name="sAtlasNm">S atlas nm.</param>
    /// <param name="sSprtNm">S sprt nm.</param>
    private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
    {
        // Loads the named atlas from the tutorial bundle and sets the help scene sprite.
        Transform trnfPnl = this.m_trnfRoot.Find("PanelHelp");
        UISprite uiSprt = trnfPnl.Find("Bg/Scn").GetComponent<UISprite>();
        uiSprt.atlas = this.m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        uiSprt.spriteName = sSprtNm;
    }

    /// <summary>
    /// 도움말 글만 바꾸기
    /// </summary>
    /// <param name="sAtlasNm">S atlas nm.</param>
    /// <param name="sSprtNm">S sprt nm.</param>
    private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
    {
        // Loads the named atlas from the tutorial bundle and sets the help text sprite drawn over
        // the scene.
        Transform trnfPnl = this.m_trnfRoot.Find("PanelHelp");
        UISprite uiSprt = trnfPnl.Find("Bg/Scn/Des").GetComponent<UISprite>();
        uiSprt.atlas = this.m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        uiSprt.spriteName = sSprtNm;
    }

    public void GoHelpPrev()
    {
        // Clamped at page 1. Left hides on page 1, and Right shows while pages remain.
        this.m_nCurPg--;
        if (this.m_nCurPg < 1) {
            this.m_nCurPg = 1;
        }

        if (this.m_nCurPg == 1) {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
        } else {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
        }

        if (this.m_nCurPg < this.m_nMaxPg) {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
        } else {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
        }

        this.ProcessHelp();
    }

    public void GoHelpNext()
    {
        // Clamped at the last page, with the same arrow rules as GoHelpPrev.
        this.m_nCurPg++;
        if (this.m_nCurPg > this.m_nMaxPg) {
            this.m_nCurPg = this.m_nMaxPg;
        }

        if (this.m_nCurPg == 1) {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
        } else {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
        }

        if (this.m_nCurPg < this.m_nMaxPg) {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
        } else {
            this.m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
        }

        this.ProcessHelp();
    }

    public void CloseHelp()
    {
        // Restores the scene saved by OpenHelp.
        Transform trnfPnl = this.m_trnfRoot.Find("PanelHelp");
        trnfPnl.gameObject.SetActive(false);
        this.m_nScene = this.m_nOldScene;
    }

    ////////////// CallbackReceiver //////////////
    public void UpdateResourceHandler()
    {
        // Writes wings as "current/max" plus the timer text, and gold and diamonds with comma
        // grouping, for example "12,345".
        this.m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
        this.m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
        this.m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
        this.m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
    }

    public void UpdateMessageHandler(string sCnts)
    {
        // Shows the message text on the message panel.
        this.m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
        this.m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
    }

    private void UpdatePostBoxHandler(bool bNew)
    {
        // Shows the post box "New" badge exactly when the flag is true.
        this.m_trnfRoot.Find("PanelTopUI/TopUI/Postbox/New").gameObject.SetActive(bNew);
    }

    /// <summary>
    /// 타운으로돌아가기
    /// </summary>
    public void GoHome()
    {
        // Scene 99 blocks the back key. Hiding "Charc" stops the model from drawing while "main"
        // loads.
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    public void GoShopWing()
    {
        // Same leave pattern; "team" is passed so the shop can tell which scene called it.
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);

        CGameProxy.Instance.GoShopWing("team");
    }

    public void GoShopGold()
    {
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);

        CGameProxy.Instance.GoShopGold("team");
    }

    public void GoShopDiamond()
    {
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);
        CGameProxy.Instance.GoShopDiamond("team");
    }

    public void GoShopExtend()
    {
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);
        CGameProxy.Instance.GoShopExtend("team");
    }

    public void GoPost()
    {
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);

        // Records "team" as the previous scene before loading "post", so GoBack there can return
        // here.
        CGameProxy.Instance.PreviousSceneName = "team";
        CGameProxy.Instance.ExeLoadLevelAsync("post");
    }

    public void GoShop()
    {
        this.m_nScene = 99;
        Transform trnfC = GameObject.Find("Charc Camera").transform.Find("Charc");
        trnfC.gameObject.SetActive(false);

        // Records "team" as the previous scene before loading "shop".
        CGameProxy.Instance.PreviousSceneName = "team";
        CGameProxy.Instance.ExeLoadLevelAsync("shop");
    }
    ////////////// CallbackReceiver //////////////

    private IEnumerator StartClosePanel(Transform trnfPnl)
    {
        // Waits the 0.5 s that the reverse tweens take, then deactivates the panel.
        yield return new WaitForSeconds(0.5f);
        trnfPnl.gameObject.SetActive(false);
    }

    private void ClearGrid(Transform tranfGrid, int nOffy)
    {
        // DestroyImmediate removes a child at once and the next one moves to index 0, so the count
        // is taken first and index 0 is destroyed that many times.
        int nChildCount = tranfGrid.childCount;
        for (int i = 0; i < nChildCount; i++) {
            UnityEngine.Object.DestroyImmediate(tranfGrid.GetChild(0).gameObject);
        }

        tranfGrid.GetComponent<UIGrid>().Reposition();
        tranfGrid.parent.GetComponent<UIPanel>().Refresh();
        // Puts the scroll panel back at the origin with clip offset (0, nOffy) so the emptied grid
        // shows from its top.
        tranfGrid.parent.position = new Vector3(0, 0, 0);
        tranfGrid.parent.GetComponent<UIPanel>().clipOffset = new Vector2(0, nOffy);
    }

    public void CloseActiveItemTooltip()
    {
        Debug.Log("액티브스킬 툴팁 감춤");
        // The trigger sits on the tooltip, so clicking it hides the tooltip.
        UIEventTrigger.current.gameObject.SetActive(false);
    }

#pragma warning disable 0219
    private void Refresh()
    {

        Debug.Log("in Refresh");
        UIGrid uiGrid = this.m_trnfGrid.GetComponent<UIGrid>();
        // Fills m_nTeamMaxLine * maxPerLine cells (6 * 4 = 24 with four per line), starting at
        // HeroList index m_nTeamRow * 4, so row 2 starts at 8. Cells past the end of HeroList keep
        // their old contents.
        int nMaxItemCnt = this.m_nTeamMaxLine * uiGrid.maxPerLine;
        int nIdx = this.m_nTeamRow * 4;
        for (int j = 0; j < nMaxItemCnt; j++) {

            if (nIdx < CGameProxy.Instance.HeroList.Count) {
                UISprite uiSprt = this.m_trnfGrid.GetChild(j).GetComponent<UISprite>();
                uiSprt.depth = 1;
                uiSprt.name = nIdx.ToString("00#") + ":Item:" + CGameProxy.Instance.HeroList[nIdx].HeroNo;
                this.DisplayHero(uiSprt.transform.Find("Charc"), CGameProxy.Instance.HeroList[nIdx]);
            }

            nIdx++;
        }

        this.m_trnfGrid.GetComponent<UIGrid>().Reposition();
    }
    #pragma warning restore 0219

    public IEnumerator PlayOneShot()
    {
        Debug.Log("in PlayOneShot");
        // Holds the selected model's "IsTouch" flag true for one frame, then false again.
        this.m_ani = this.m_trnfSel.GetComponent<Animator>();
        this.m_ani.SetBool("IsTouch", true);
        yield return null;
        this.m_ani.SetBool("IsTouch", false);
    }
}
