/*
 * Sets up the free-play scene. Awake spawns the UI root; Start loads the sector prefab, subscribes
 * to the scene-info and save events, and asks the proxy for scene info. When the info arrives, the
 * handler attaches CFreePlayer, places one sector per entry and chooses the background track.
 * PlayerDead and PlayerFinish both save the run, and the save event opens the finish popup.
 */
using UnityEngine;

public class CFreeStageController : MonoBehaviour
{
    #region MEMBER VARIABLES

    private Transform m_trnfSecPrf;
    private Transform m_trnfRoot;
    private CFreePlayer m_player;
    private CFreeUIController m_uiCtrl;
    private string m_sStt = string.Empty;
    #endregion

    #region MONO_BACFHAVIOUR CALLBACKHANDLERS

    private void Awake()
    {
        // The instance is renamed to "UI Root" so that it does not keep the "(Clone)" suffix that
        // Instantiate adds.
        m_trnfRoot = Instantiate(Resources.Load("UI Root Free", typeof(Transform)), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as Transform;
        m_trnfRoot.name = "UI Root";
    }

    private void Start ()
    {
        // The sector prefab is loaded before the scene-info request, because the finish handler
        // instantiates it.
        m_trnfSecPrf = Resources.Load("Sector", typeof(Transform)) as Transform;

        CGameProxy.Instance.GetSceneInfoFinish += GetSceneInfoFinishHandler;
        CGameProxy.Instance.SaveFreePlayFinish += SaveFreePlayFinishHandler;

        CGameProxy.Instance.GetSceneInfo();
    }

    void OnDestroy()
    {
        // The proxy is checked first because it may already be gone during teardown.
        if (CGameProxy.Instance != null)
        {
            CGameProxy.Instance.SaveFreePlayFinish -= SaveFreePlayFinishHandler;
            CGameProxy.Instance.GetSceneInfoFinish -= GetSceneInfoFinishHandler;
        }
    }

    private void Update () 
    {
		
	}

    #endregion

    #region PRIVATE FUNCTIONS

    private void GetSceneInfoFinishHandler()
    {
        CSceneVO sceneVO = CGameProxy.Instance.SceneVO;

        m_player = GameObject.Find("FreePlayer").AddComponent<CFreePlayer>();

        for (int i = 0; i < sceneVO.SectorList.Count; i++)
        {
            CSectorVO sectorVO = sceneVO.SectorList[i];
            Transform trnf = Instantiate(m_trnfSecPrf, sectorVO.CenterPosition, Quaternion.identity) as Transform;
            // Sectors are named with two-digit indices, such as "Sector:00" and "Sector:01".
            trnf.name = "Sector:" + i.ToString("00");
            trnf.GetComponent<CSectorController>().SectorVO = sectorVO;
        }

        m_uiCtrl = m_trnfRoot.GetComponent<CFreeUIController>();

        AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        // Scenes map to tracks in groups of three: scene 5 gives (5-1)/3+1 = 2, so the clip name
        // ends in "002".
        GameObject.Find("GameController").audio.clip =
            bundle.Load("001_dg_generalroom_00" + ((sceneVO.SceneNo - 1) / 3 + 1), typeof(AudioClip)) as AudioClip;

        // The track is assigned always but played only when BGM is "Y".
        if (CGameProxy.Instance.BGM == "Y") GameObject.Find("GameController").audio.Play();
    }

    public void PlayerDead()
    {
        CGameProxy.Instance.SaveFreePlay();
    }

    public void PlayerFinish()
    {
        CGameProxy.Instance.SaveFreePlay();
    }

    private void SaveFreePlayFinishHandler()
    {
        m_uiCtrl.OpenFinishPopup();
    }

    public void GoNext(string sStt)
    {
    }

    #endregion
}
