/*
 * Runs a jewel-combining screen. It shows the count of item 10000 and nine items 10011–10033. A
 * button press asks CGameProxy to combine, and a progress fill animates while the answer is
 * awaited. The screen then shows success or failure and re-enables the button after a delay.
 * m_nSelStoneCd acts as a busy lock, nonzero from a valid press until SetEnableButton clears it.
 * m_sRslt stays empty until MakeStoneHandler fills it. Start must run first, because it caches the
 * UI roots and clips and subscribes to proxy events that OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class CJewelController : MonoBehaviour
{

    private int m_nScene;

    private Transform m_trnfRoot;
    private Transform m_trnfTopUI;

    /// <summary>
    /// Holds 10000 plus the pressed button's two-digit suffix, or 0 when idle. While it is nonzero,
    /// StartMakeStone ignores presses.
    /// </summary>
    private int m_nSelStoneCd = 0;
    private int m_nRsltStoneCd = 0;
    /// <summary>
    /// Empty means no answer yet and "E" means the answer was for another item. "N" is failure, and
    /// any other nonempty value is shown as success.
    /// </summary>
    private string m_sRslt = string.Empty;

    private AudioClip m_auJwlStart;
    private AudioClip m_auJwlSuccess;
    private AudioClip m_auJwlFailure;

    void Start()
    {
        // With the AudioSource disabled, the later PlayOneShot calls give no sound.
        if (CGameProxy.Instance.SOUND == "N")
        {
            audio.enabled = false;
        }

        m_trnfRoot = GameObject.Find("UI Root").transform;

        m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");

        AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");

        m_auJwlStart = bundle.Load("001_main_gemmixing_001", typeof(AudioClip)) as AudioClip;
        m_auJwlSuccess = bundle.Load("001_main_gemmixsucess_001", typeof(AudioClip)) as AudioClip;
        m_auJwlFailure = bundle.Load("001_main_gemmixfail_001", typeof(AudioClip)) as AudioClip;

        CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
        CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;

        // Called once directly so the top bar is filled before the first resource event arrives.
        UpdateResourceHandler();

        UpdateStons();
    }

    void OnDestroy()
    {
        if (CGameProxy.Instance != null)
        {
            CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
            CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PrevScene();
        }
    }

    /// <summary>
    /// 1 is start, 2 is success and 3 is failure. Any other value plays nothing.
    /// </summary>
    void PlaySound(int nSnd)
    {
        switch (nSnd)
        {
            case 1:
                audio.PlayOneShot(m_auJwlStart);
                break;
            case 2:
                audio.PlayOneShot(m_auJwlSuccess);
                break;
            case 3:
                audio.PlayOneShot(m_auJwlFailure);
                break;
        }
    }

    /// <summary>
    /// Only m_nScene 0 is handled; other values make Escape do nothing.
    /// </summary>
    public void PrevScene()
    {
        switch (m_nScene)
        {
            case 0:
                GoBack();
                break;
        }
    }

    public void GoBack()
    {
        CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
    }

    private void UpdateStons()
    {
        Transform trnfPanel = m_trnfRoot.Find("PanelJwlComp");
        Transform trnfPanelBg = trnfPanel.Find("PanelBg/JewelBg");
        
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
        UILabel lblCount = trnfPanelBg.Find("Jwl00/Cnt").GetComponent<UILabel>();

        int nCount = 0;
        if(itemVO != null)
        {
            nCount = itemVO.Count;
        }

        // The base item 10000 is shown against 100, the amount StartMakeStone requires for codes
        // whose last digit isn't 1 or 2.
        lblCount.text = "(" + nCount.ToString("#,##0") + " / 100)";

        for(int i = 0; i < 9; i ++)
        {
            // Maps i to row and column digits. For example, i=0 gives 11, i=4 gives (1+1)*10+2=22
            // and i=8 gives 33, so items 10011 to 10033 fill a 3x3 grid.
            int nCd = ((i / 3) + 1) * 10 + ((i % 3) + 1);
            int nItemCd = 10000 + nCd;
            
            int nMax = 0;

            itemVO = CGameProxy.Instance.GetItemVO(nItemCd);
            if(itemVO != null)
            {
                nMax = itemVO.Count;
            }

            // Columns 1 and 2 show a "/ 5" requirement, matching the nMax of 5 in StartMakeStone.
            // Column 3 shows only the count.
            switch(i % 3)
            {
                case 0:
                    trnfPanelBg.Find("Jwl" + nCd + "/Cnt").GetComponent<UILabel>().text = "(" + nMax.ToString("#,##0") + " / 5)";
                    break;
                case 1:
                    trnfPanelBg.Find("Jwl" + nCd + "/Cnt").GetComponent<UILabel>().text = "(" + nMax.ToString("#,##0") + " / 5)";
                    break;
                case 2:
                    trnfPanelBg.Find("Jwl" + nCd + "/Cnt").GetComponent<UILabel>().text = "(" + nMax.ToString("#,##0") + ")";
                    break;
            }
        }
    }

    public void StartMakeStone()
    {
        Debug.Log(UIButton.current.name);
        if(m_nSelStoneCd > 0)
        {
            return;
        }

        // Takes the last two characters of the button name. For example, "Jwl12" gives 12, so the
        // code is 10012. The name must end in two digits or int.Parse throws.
        m_nSelStoneCd = 10000 + int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 2));

        int nCount = 0;
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelStoneCd);
        if(itemVO != null)
        {
            nCount = itemVO.Count;
        }

        // Required count: 5 when the code ends in 1 or 2, otherwise 100. For example, 10012 needs
        // 5 and 10013 needs 100.
        int nMax = 100;
        switch(m_nSelStoneCd % 10)
        {
            case 1:
                nMax = 5;
                break;
            case 2:
                nMax = 5;
                break;
        }

        if(nCount < nMax)
        {
            Alert("Not enough Crystals.");
            // Clears the lock so another press can try again.
            m_nSelStoneCd = 0;
            return;
        }

        UIButton.current.isEnabled = false;

        // Subscribed before MakeStone so an immediate callback is still caught. MakeStoneHandler
        // unsubscribes itself after one result.
        CGameProxy.Instance.MakeStoneFinish += MakeStoneHandler;

        CGameProxy.Instance.MakeStone(m_nSelStoneCd);

        // The button transform is passed so the coroutine can find its Progress child and later
        // re-enable the same button.
        StartCoroutine("StartProgress", UIButton.current.transform);
    }

    public void MakeStoneHandler(string sRslt, int nItemCd, int nRsltItemCd)
    {
        CGameProxy.Instance.MakeStoneFinish -= MakeStoneHandler;

        // A result for another code is marked "E", so StartProgress skips the result display and
        // only re-enables the button.
        if(nItemCd != m_nSelStoneCd)
        {
            Alert("ERROR");
            m_sRslt = "E";
            return;
        }

        m_nRsltStoneCd = nRsltItemCd;
        m_sRslt = sRslt;
    }

    private IEnumerator StartProgress(Transform trnf)
    {
        Transform trnfPgrs = trnf.Find("Progress");
        trnfPgrs.gameObject.SetActive(true);

        UISprite uiSprt = trnfPgrs.GetComponent<UISprite>();
        uiSprt.fillAmount = 0f;

        PlaySound(1);

        while(true)
        {
            // Each step waits 0.02 s and adds 0.04, so the fill takes at least 25 steps, about 0.5
            // s, even if the answer arrives sooner.
            yield return new WaitForSeconds(0.2f / 10f);
            uiSprt.fillAmount += 0.04f;
            if(uiSprt.fillAmount >= 1f)
            {
                break;
            }
        }

        // Checks once per frame until MakeStoneHandler sets a result.
        while(m_sRslt == string.Empty)
        {
            yield return null;
        }

        trnfPgrs.gameObject.SetActive(false);
        if(m_sRslt == "E")
        {
            StartCoroutine("SetEnableButton", trnf);
            yield break;
        }
        DisplayMakeStoneResult();
    }

    private void DisplayMakeStoneResult()
    {
        // For example, 10012 gives "12", which matches node names such as "Jwl12". The arrow node
        // joins both codes, as in "Arr1222".
        string sCd = (m_nSelStoneCd - 10000).ToString("0#");
        string sRsltCd = (m_nRsltStoneCd - 10000).ToString("0#");

        Transform trnfSel = m_trnfRoot.Find("PanelJwlComp/PanelBg/JewelBg/Jwl" + sCd);
        Transform trnfRslt = m_trnfRoot.Find("PanelJwlComp/PanelBg/JewelBg/Jwl" + sRsltCd);

        Debug.Log("PanelJwlComp/PanelBg/JewelBg/Jwl" + sCd);
        Debug.Log("PanelJwlComp/PanelBg/JewelBg/Jwl" + sRsltCd);

        // On failure only the selected jewel is marked. On success the arrow between the two
        // jewels and the result jewel's highlights are shown.
        if(m_sRslt == "N")
        {
            PlaySound(3);
            trnfSel.Find("Failure").gameObject.SetActive(true);
        }
        else
        {
            PlaySound(2);
            trnfSel.parent.Find("Arr" + sCd + sRsltCd).gameObject.SetActive(true);

            trnfRslt.Find("Circle").gameObject.SetActive(true);
            trnfRslt.Find("Success").gameObject.SetActive(true);
        }

        // Redraws the counts, since the combination changed the stock.
        UpdateStons();

        StartCoroutine("SetEnableButton", trnfSel);
    }

    private IEnumerator SetEnableButton(Transform trnf)
    {
        // The lock stays set during this delay, so presses are refused until the fields are reset
        // below.
        yield return new WaitForSeconds(0.8f);

        trnf.GetComponent<UIButton>().isEnabled = true;

        m_nSelStoneCd = 0;
        m_nRsltStoneCd = 0;
        m_sRslt = string.Empty;
    }

    /// <summary>
    /// Works on the tween that raised the current callback, hiding it and rewinding it so it plays
    /// from the start when shown again.
    /// </summary>
    public void ResetTweener()
    {
        UITweener.current.gameObject.SetActive(false);
        UITweener.current.ResetToBeginning();
        UITweener.current.enabled = true;
    }

    /// <summary>
    /// Reuses one panel, so a new alert overwrites any message still shown.
    /// </summary>
    public void Alert(string sMsg)
    {
        Debug.Log("Alert : " + sMsg);

        Transform trnfPanel = m_trnfRoot.Find("PanelAlert");
        trnfPanel.gameObject.SetActive(true);

        UILabel lblMsg = trnfPanel.Find("Bg/Sprite/Label").GetComponent<UILabel>();

        lblMsg.text = sMsg;
    }

    public void CloseAlert()
    {
        Transform trnfPanel = m_trnfRoot.Find("PanelAlert");
        trnfPanel.gameObject.SetActive(false);
    }

    public void UpdateResourceHandler()
    {
        // Wing shows current/max plus the WingSec text, while gold and diamonds use digit
        // grouping.
        m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
        m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;

        m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
        m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
    }

    public void UpdateMessageHandler(string sCnts)
    {
        m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
        m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
    }

    public void GoShopWing()
    {
        // Each shop call passes "jewel" to CGameProxy.
        CGameProxy.Instance.GoShopWing("jewel");
    }

    public void GoShopGold()
    {
        CGameProxy.Instance.GoShopGold("jewel");
    }

    public void GoShopDiamond()
    {
        CGameProxy.Instance.GoShopDiamond("jewel");
    }
}
