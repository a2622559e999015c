/*
 * Drives the free-play HUD and popups. Start caches panels and sound clips, and button handlers
 * pass attack and summon presses to CFreePlayer. OpenPauseMenu records whether two glow effects
 * were active, hides them, pauses music and sets Time.timeScale to 0; ContinueBattle restores all
 * of these, and Exit also resets the time scale. OpenFinishPopup fills in the run results, and it
 * shares the ticket number derived from the scene number with GoBattle, which enters the next
 * battle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFreeUIController : MonoBehaviour
{
    #region MEMBER VARIABLES

    private Transform m_panelBg;
    private Transform m_trnfAlert;
    private Transform m_trnfAlrt;
    private Transform m_trnfPause;

    private int m_nSeq = 1;
    private List<Transform> m_itemList = new List<Transform>();
    private CFreePlayer m_player;
    private bool m_bSuccess = false;

    private AssetBundle m_bundleSnds;
    private AudioClip m_auGraph;
    private AudioClip m_auItem;
    private AudioClip m_auLvlUp;
    private AudioClip m_auRank;
    private AudioClip m_auSelRewds;

    private UILabel[] m_arrUiLbl;

    private bool m_bCrt;
    private bool m_bSk;
    #endregion

    #region MONO_BACFHAVIOUR CALLBACKHANDLERS

    private void Start()
    {
        m_panelBg = transform.Find("PanelBg");
        // Two alert panels are cached from different paths; Alert and AlertClose use only the
        // root-level one, m_trnfAlrt.
        m_trnfAlert = transform.Find("GameTextPanel/PanelAlert");
        m_trnfAlrt = transform.Find("PanelAlert");
        m_trnfPause = transform.Find("GameTextPanel/Pause");

        // FreePlayer must already carry CFreePlayer here, because the component is added at
        // runtime and not placed in the scene.
        m_player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();

        m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");

        m_auGraph = m_bundleSnds.Load("001_dg_graph_002", typeof(AudioClip)) as AudioClip;
        m_auItem = m_bundleSnds.Load("001_dg_itemopen_001", typeof(AudioClip)) as AudioClip;
        m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
        m_auRank = m_bundleSnds.Load("001_dg_stamp_001", typeof(AudioClip)) as AudioClip;
        m_auSelRewds = m_bundleSnds.Load("001_dg_rewardselect_001", typeof(AudioClip)) as AudioClip;
    }
    
    void OnDestroy()
    {
        if (CGameProxy.Instance != null)
        {
        }
    }

    private void Update()
    {
    }
    #endregion

    public void Attack()
    {
        // The player is found by the "Player" tag here, while Summon looks it up by the
        // "FreePlayer" name.
        CFreePlayer player = GameObject.FindWithTag("Player").GetComponent<CFreePlayer>();
        player.Attack();

        Debug.Log("Attack");
    }
    /// <summary>
    /// The tweener that just finished is hidden, rewound and re-enabled, so it plays from the start
    /// the next time its object is activated.
    /// </summary>
    public void ResetTweener3()
    {
        UITweener.current.gameObject.SetActive(false);
        UITweener.current.ResetToBeginning();
        UITweener.current.enabled = true;
    }
    public void ResetTweener2()
    {
        Transform trnf = UITweener.current.transform;
        trnf.gameObject.SetActive(false);
        trnf.GetComponent<TweenPosition>().ResetToBeginning();
        trnf.GetComponent<TweenPosition>().enabled = true;
        trnf.GetComponent<TweenScale>().ResetToBeginning();
        trnf.GetComponent<TweenScale>().enabled = true;
    }
    public void ResetTweener4()
    {
        Transform trnf = UITweener.current.transform;
        trnf.gameObject.SetActive(false);
        // This relies on the object having at least two TweenScale components, and it resets both
        // by index.
        trnf.GetComponents<TweenScale>()[0].ResetToBeginning();
        trnf.GetComponents<TweenScale>()[0].enabled = true;
        trnf.GetComponents<TweenScale>()[1].ResetToBeginning();
        trnf.GetComponents<TweenScale>()[1].enabled = true;
        trnf.GetComponent<TweenAlpha>().ResetToBeginning();
        trnf.GetComponent<TweenAlpha>().enabled = true;
    }
    public void Summon()
    {
        CFreePlayer player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();
        player.Summon();
    }

    public void Pause()
    {

    }

    public void Continue()
    {
        // Time is resumed before the result panel's top and bottom bars play their slide-in in
        // reverse.
        Time.timeScale = 1.0f;
        Transform trnfResult = transform.Find("PanelFResult");

        Transform trnfTBg = trnfResult.Find("TopBg");
        Transform trnfBBg = trnfResult.Find("BottomBg");

        TweenPosition tpTBg = trnfTBg.GetComponent<TweenPosition>();
        tpTBg.PlayReverse();
        tpTBg.enabled = true;

        TweenPosition tpBBg = trnfBBg.GetComponent<TweenPosition>();
        tpBBg.PlayReverse();
        tpBBg.enabled = true;
    }

    public void QuitGame()
    {
        
    }

    public void OpenFinishPopup()
    {
        Transform trnf = transform.Find("GameTextPanel/PanelSuccess");
        
        Transform trnfResult = trnf.Find("ResultBox");
        trnfResult.Find("Gold").GetComponent<UILabel>().text = CGameProxy.Instance.Gold.ToString("#,##0");
        trnfResult.Find("Jewel").GetComponent<UILabel>().text = CGameProxy.Instance.Jewel.ToString("#,##0");
        trnfResult.Find("Time").GetComponent<UILabel>().text = CGameProxy.Instance.PlayTimeString;

        trnf.Find("Item1/Img/Label").GetComponent<UILabel>().text = string.Format("Gold Key {0}", CGameProxy.Instance.GoldKey.ToString("#,##0"));
        trnf.Find("Item2/Img/Label").GetComponent<UILabel>().text = string.Format("Silver Key {0}", CGameProxy.Instance.SilverKey.ToString("#,##0"));
        trnf.Find("Item3/Img/Label").GetComponent<UILabel>().text = string.Format("Bronze Key {0}", CGameProxy.Instance.BronzeKey.ToString("#,##0"));

        Transform trnfFTBtn = trnf.Find("ButtonBattle/Sprite");
        // Scene 5 gives (5-1)/3+1 = 2, so the button shows sprite "free_ticket2", and the ticket
        // item looked up below is 10202.
        int nFT = (CGameProxy.Instance.SceneVO.SceneNo - 1) / 3 + 1;
        trnfFTBtn.GetComponent<UISprite>().spriteName = "free_ticket" + nFT;

        int nHave = 0;
        // A missing ticket item counts as 0; the label then reads "0/10".
        CItemVO itemFT = CGameProxy.Instance.GetItemVO(10200 + nFT);
        if (itemFT != null)
        {
            nHave = itemFT.Count;
        }
        trnfFTBtn.Find("Label").GetComponent<UILabel>().text = nHave + "/10";

        m_panelBg.gameObject.SetActive(true);
        trnf.gameObject.SetActive(true);
    }

    public void GoBattle()
    {
        int nFT = (CGameProxy.Instance.SceneVO.SceneNo - 1) / 3 + 1;

        int nHave = 0;
        CItemVO itemFT = CGameProxy.Instance.GetItemVO(10200 + nFT);
        if (itemFT != null)
        {
            nHave = itemFT.Count;
        }

        // Without a ticket, the battle is blocked and only the alert is shown.
        if (nHave == 0)
        {
            Alert("Not enough Time Zone Tickets.");
            return;
        }

        Transform trnfLoading = transform.Find("Panel/Loading");
        UISprite sprt = trnfLoading.GetComponent<UISprite>();
        CGameProxy.Instance.SetLoadingSprite(sprt);
        trnfLoading.gameObject.SetActive(true);

        m_panelBg.gameObject.SetActive(false);
        transform.Find("GameTextPanel/PanelSuccess").gameObject.SetActive(false);

        // The second argument is the scene's position within its group of three; scene 5 gives
        // (5-1)%3+1 = 2.
        CGameProxy.Instance.EnterFreeBattle(nFT, (CGameProxy.Instance.SceneVO.SceneNo - 1) % 3 + 1);
    }

    public void GoMapArea()
    {
        CGameProxy.Instance.ResetHeroes();

        // The main track is only assigned here; the scene load that follows decides whether it
        // plays.
        GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;

        CGameProxy.Instance.ExeLoadLevelAsync("areamap");
    }

    public void Retry()
    {
        CGameProxy.Instance.ContiueFreeBattle(true);
    }

    public void GoMain()
    {
        GameObject.Find("GameController").audio.clip =
            CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;

        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    public void OpenPauseMenu()
    {
        m_panelBg.gameObject.SetActive(true);
        m_trnfPause.gameObject.SetActive(true);

        // The current state of both effects is saved before they are hidden, so ContinueBattle can
        // restore exactly what was showing.
        m_bCrt = transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.activeSelf;
        m_bSk = transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.activeSelf;

        if (m_bCrt) transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.SetActive(false);
        if (m_bSk) transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.SetActive(false);

        GameObject.Find("GameController").audio.Pause();
        // A time scale of 0 freezes time-scaled movement and timers until ContinueBattle or Exit
        // sets it back to 1.
        Time.timeScale = 0.0f;
    }

    public void ContinueBattle()
    {
        m_panelBg.gameObject.SetActive(false);
        m_trnfPause.gameObject.SetActive(false);

        transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.SetActive(m_bCrt);
        transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.SetActive(m_bSk);

        // Music restarts only when BGM is "Y", which matches the check used at scene start.
        if (CGameProxy.Instance.BGM == "Y") GameObject.Find("GameController").audio.Play();

        Time.timeScale = 1.0f;
    }

    public void Exit()
    {
        // The time scale must be reset here, because Exit can be reached from the pause menu,
        // where it is 0.
        Time.timeScale = 1.0f;

        GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;

        CGameProxy.Instance.ExeLoadLevelAsync("areamap");
    }

    private void Alert(string sMsg)
    {
        Debug.Log("Alert : " + sMsg);
        // The panel is activated before its label is set; the message is also written to the log.
        m_trnfAlrt.gameObject.SetActive(true);

        UILabel lbl = m_trnfAlrt.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        lbl.text = sMsg;
    }

    public void AlertClose()
    {
        m_trnfAlrt.gameObject.SetActive(false);
    }
}
