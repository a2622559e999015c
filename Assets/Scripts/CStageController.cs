/*
 * Builds one dungeon stage when the scene starts and runs the camera sequence that reveals a boss.
 * Start reads the selected dungeon and current stage index from CGameProxy. It then enables
 * obstacle children, spawns traps and ordinary monsters, opens warps, sets area music on the first
 * stage and hands the stage data to the Player. DisplayBossMonster later spawns the "B" and "D"
 * monsters and switches to boss music. SetCamera starts a chain, StartSetCamera then ResetCamera
 * then ResetCameraFinish, which shares state through m_mon and m_evtDlgt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CStageController : MonoBehaviour {

    private CDungeonVO m_dgnVO;
    private CStageVO m_stgVO;
    /// <summary>
    /// Effect prefab loaded once in Start and instantiated over monsters during ResetCamera.
    /// </summary>
    private Transform m_trnfEff;
    private bool m_bBoss;
    private bool m_bFus;
    private bool m_bBossDead;
    /// <summary>
    /// Monster prefab shared by Start and DisplayBossMonster; each instance gets its CMonsterVO
    /// assigned after spawning.
    /// </summary>
    private Transform m_trnfMonPrf;
    /// <summary>
    /// Set in StartSetCamera and read by ResetCamera and ResetCameraFinish, so SetCamera must run
    /// before either.
    /// </summary>
    private CMonster m_mon;
    /// <summary>
    /// Kept so ResetCameraFinish can remove the same delegate it added; otherwise the handler would
    /// stay on the shared tween and fire again on later tweens.
    /// </summary>
    private EventDelegate m_evtDlgt;
    
	// Use this for initialization
	void Start () {
        m_trnfEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d").Load("rpmfx_buff01_red", typeof(Transform)) as Transform;

        m_dgnVO = CGameProxy.Instance.GetSelectedDungeon();
        Debug.Log("CStageController :: " + m_dgnVO.DungeonCode + " :: " + m_dgnVO.StageList.Count + " :: " + CGameProxy.Instance.CurrentStageIndex);
        // The stage is indexed directly, so CurrentStageIndex must be within StageList.
        m_stgVO = m_dgnVO.StageList[CGameProxy.Instance.CurrentStageIndex];
        
        m_trnfMonPrf = Resources.Load("Monster", typeof(Transform)) as Transform;

        for (int i = 0; i < m_stgVO.ObstacleList.Count; i++)
        {
            // Obstacle entries are child names under this transform; a missing name makes Find
            // return null and throws here.
            transform.Find(m_stgVO.ObstacleList[i]).gameObject.SetActive(true);
        }
        AssetBundle bnd1 = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        for (int i = 0; i < m_stgVO.TrapList.Count; i++)
        {
            CTrapVO trapVO = m_stgVO.TrapList[i];

            // Traps take their position at creation; rotation and scale are applied afterwards.
            Transform trap = Instantiate(bnd1.Load("Trap", typeof(Transform)), trapVO.Position, Quaternion.identity) as Transform;
            trap.name = "Trap";

            trap.eulerAngles = trapVO.Rotation;
            trap.localScale = trapVO.Scale;

            CGenerateMonster generator = trap.GetComponent<CGenerateMonster>();
            generator.MonsterList = trapVO.MonsterList;
        }
    
        for (int i = 0; i < m_stgVO.MonsterList.Count; i++)
        {
            CMonsterVO monVO = m_stgVO.MonsterList[i];
            // Boss-type monsters are held back here and spawned later by DisplayBossMonster.
            if (monVO.Type == "B" || monVO.Type == "D")
                continue;
            Transform mon = Instantiate(m_trnfMonPrf, monVO.Position, Quaternion.identity) as Transform;
            CMonster monCom = mon.GetComponent<CMonster>();
            monCom.Monster = monVO;
            
        }
        // An empty FromWarp means the stage has no entry warp to show.
        if (m_stgVO.FromWarp != string.Empty)
        {
            Transform trnfFrom = transform.Find(m_stgVO.FromWarp);
            trnfFrom.gameObject.SetActive(true);
        }
            

        AssetBundle bnd2 = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        if (m_stgVO.ToWarp != string.Empty)
        { 
            Transform trnfTo = transform.Find(m_stgVO.ToWarp);
            trnfTo.gameObject.GetComponent<BoxCollider>().enabled = true;

        }
        // Music is only set on the first stage; the clip name appends the area code, so area code
        // 1 gives "001_dg_generalroom_001".
        if(CGameProxy.Instance.CurrentStageIndex == 0)
        {
            GameObject.Find("GameController").audio.clip = bnd2.Load("001_dg_generalroom_00" + CGameProxy.Instance.CurrentAreaCode, typeof(AudioClip)) as AudioClip;
            if(CGameProxy.Instance.BGM=="Y")
                GameObject.Find("GameController").audio.Play();
        }

        GameObject objPlyr = GameObject.Find("Player");
        // SendMessage calls Init on the Player's components with this stage's data.
        objPlyr.SendMessage("Init", m_stgVO);
	}

    public void DisplayBossMonster()
    {
        Debug.Log("DisplayBossMonster : " + CGameProxy.Instance.CurrentStageIndex);

       
        // Re-reads the stage by the current index, so the boss list comes from whichever stage is
        // current now.
        m_stgVO = m_dgnVO.StageList[CGameProxy.Instance.CurrentStageIndex];

        for (int i = 0; i < m_stgVO.MonsterList.Count; i++)
        {
            CMonsterVO monVO = m_stgVO.MonsterList[i];
            if (monVO.Type != "B" && monVO.Type != "D")
                continue;

            AssetBundle chrBnd = CGameProxy.Instance.GetAssetBundle("Characters001.unity3d");

            Transform mon = Instantiate(m_trnfMonPrf, monVO.Position, Quaternion.identity) as Transform;
            CMonster monCom = mon.GetComponent<CMonster>();
            monCom.Monster = monVO;
        }
        AssetBundle bnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        
        GameObject.Find("GameController").audio.clip = bnd.Load("001_dg_bossroom_001", typeof(AudioClip)) as AudioClip;
        if(CGameProxy.Instance.BGM == "Y")
            GameObject.Find("GameController").audio.Play();
    }

    public bool IsBoss { get { return m_bBoss; } set { m_bBoss = value; } }
    public bool IsBossDead { get { return m_bBossDead; } set { m_bBossDead = value; } }
    public string ToWarp { get { return m_stgVO.ToWarp; } }

    /// <summary>
    /// trnfMon must have a parent carrying CMonster, because StartSetCamera reads it from there.
    /// </summary>
    public void SetCamera(Transform trnfMon)
    {
        StartCoroutine(StartSetCamera(trnfMon));
    }

    private IEnumerator StartSetCamera(Transform trnfMon)
    {
        Camera.main.GetComponent<CameraSmooth>().Focus = true;

        yield return new WaitForSeconds(0.5f);
            
        CameraSmooth cs = Camera.main.GetComponent<CameraSmooth>();
        TweenPosition twPos = Camera.main.transform.GetComponent<TweenPosition>();
        twPos.duration = 0.5f;
        twPos.from = Camera.main.transform.position;
        // Target keeps the camera's initial offset and adds the monster's x and z, e.g. iniPos
        // (0,10,-8) with a monster at (3,0,5) gives (3,10,-3).
        twPos.to = cs.iniPos + new Vector3(trnfMon.transform.position.x, 0, trnfMon.transform.position.z);
        twPos.enabled = true;

            
         Camera.main.fieldOfView = 50;

         m_mon = trnfMon.parent.GetComponent<CMonster>();
         // ResetCamera starts right away, in parallel with the 0.5 s tween rather than after it.
         StartCoroutine(ResetCamera(trnfMon));
    }

    private IEnumerator ResetCamera(Transform trnfMon)
    {
        Transform trnfEff = Instantiate(m_trnfEff, trnfMon.position, Quaternion.identity) as Transform;

        // Effect is sized by the monster's Scale and removed after 3 seconds.
        trnfEff.localScale = new Vector3(m_mon.Monster.Scale, m_mon.Monster.Scale, m_mon.Monster.Scale);
                Destroy(trnfEff.gameObject, 3);
        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        foreach (GameObject mon in gmObjsMons)
        {
            CMonster monster = mon.GetComponent<CMonster>();
            // Type "D" monsters get the same effect so they show up alongside the focused monster.
            if (monster.type == "D"){
                Transform trnfEff2 = Instantiate(m_trnfEff, mon.transform.position, Quaternion.identity) as Transform;
                trnfEff2.localScale = new Vector3(monster.Monster.Scale, monster.Monster.Scale, monster.Monster.Scale);
                Destroy(trnfEff2.gameObject, 3);
            }
        }
        yield return new WaitForSeconds(0.2f);

        CPlayer player = GameObject.FindWithTag("Player").GetComponent<CPlayer>();
        player.DisplayWarning(m_mon.Monster.CharacterVO.characterName);
        // Holds on the monster for 2 seconds while the warning shows before returning the camera.
        yield return new WaitForSeconds(2f);
            CameraSmooth cs = Camera.main.GetComponent<CameraSmooth>();
            GameObject gmObj = GameObject.Find("Player");
            TweenPosition twPos = Camera.main.transform.GetComponent<TweenPosition>();
            twPos.eventReceiver = gameObject;
            m_evtDlgt = new EventDelegate(ResetCameraFinish);
            // The finish callback fires ResetCameraFinish once the return tween ends.
            twPos.AddOnFinished(m_evtDlgt);
            twPos.duration = 0.5f;
            twPos.from = Camera.main.transform.position;
            // The return target sits 4 units further along z than the player.
            twPos.to = cs.iniPos + new Vector3(gmObj.transform.position.x, 0, gmObj.transform.position.z + 4);
            // Rewinds the tween so it replays from the new from value instead of staying at its
            // finished state.
            twPos.ResetToBeginning();
            twPos.enabled = true;

        
    }


    /// <summary>
    /// Ends the sequence by clearing camera focus and unfreezing the focused monster, every "D"
    /// monster and the player.
    /// </summary>
    private void ResetCameraFinish()
    {
        TweenPosition twPos = Camera.main.transform.GetComponent<TweenPosition>();
        twPos.RemoveOnFinished(m_evtDlgt);
        Camera.main.GetComponent<CameraSmooth>().Focus = false;
        m_mon.IsStop = false;

        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        foreach (GameObject mon in gmObjsMons)
        {
            CMonster monster = mon.GetComponent<CMonster>();
            if (monster.type == "D")
                monster.IsStop = false;
        }       


        GameObject.Find("Player").GetComponent<CPlayer>().IsStop = false;

        Camera.main.GetComponent<CameraSmooth>().SetInitPos();
    }
}
