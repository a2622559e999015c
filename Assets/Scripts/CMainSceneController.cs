/*
 * Loads the scene prefab at the index CGameProxy.Instance.Scene when the component starts.
 * ChangeScene destroys every "Character"-tagged object and the "UI Root" object, unloads unused
 * assets, then loads again from the current index. The "Stage" object's Main Camera is active only
 * when that index is 0. The other public methods pass callbacks on to CGameProxy or to the UI
 * Root's CMainController.
 */
using UnityEngine;

public class CMainSceneController : MonoBehaviour 
{
	// Use this for initialization
	// ▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒ Method ▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒
	void Start () 
	{
		SetScene();
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	/// <summary>
	/// 게임GameScene 게임로드
	/// </summary>
	private void SetScene()
	{
        Debug.Log(GameObject.Find("Stage") + ":" + Camera.main);
        // Index 0 keeps the Stage camera on, and any other index turns it off.
        if(CGameProxy.Instance.Scene == 0)
            GameObject.Find("Stage").transform.Find("Main Camera").gameObject.SetActive(true);
        else
            GameObject.Find("Stage").transform.Find("Main Camera").gameObject.SetActive(false);
		
		// The prefab is placed at the origin, and the index must be within SceneList's range.
		Object.Instantiate (CGameProxy.Instance.SceneList[CGameProxy.Instance.Scene], new Vector3(0, 0, 0), Quaternion.identity);
	}
	
    // ▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒ Event ▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒▓▒
	public void ChangeScene()
	{
		GameObject[] characters = GameObject.FindGameObjectsWithTag ("Character");
		for (int i=0; i<characters.Length; i++) {
			Object.Destroy(characters[i].gameObject);
		}

		Object.Destroy (GameObject.FindWithTag("UI Root").gameObject);
		System.GC.Collect ();
		Resources.UnloadUnusedAssets();
		// Object.Destroy removes objects at the end of the frame, so the new scene is created
		// while the old characters and UI Root still exist.
		SetScene ();
	}
	
    // 팀전환 트윈 종료이벤트
    public void ChangeTeamTweenFinish()
    {
        GameObject.FindWithTag("UI Root").GetComponent<CMainController>().ChangeTeamTweenFinish();
    }

    // 온라인
    #region method-mobblo-logout-handler
    /// <summary>
    /// mobblo 로그아웃 핸들러
    /// </summary>
    public void MobbloLogoutHandler(string sResult)
    {
		CGameProxy.Instance.ReStartAfterLogout ();
    }
    #endregion

    #region method-mobblo-hide-handler
    public void MobbloHide(string sKey)
    {
        CGameProxy.Instance.Mobblo.Params("key", sKey);
    }
    #endregion

    #region method-upd-gameuser-nickname-handler
    /// <summary>
    /// 게임 유저 닉네임 갱신 핸들러
    /// </summary>
    public void UpdGameUserNickNameHandler(string sResult)
    {
        Debug.Log("UpdGameUserNickNameHandler : " + sResult);
    }
    #endregion
}
