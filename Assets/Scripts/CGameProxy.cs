/*
 * Drives the game's startup and server traffic from a single object that survives scene changes.
 * Start1 sets up the platform SDK and asks for the game environment. The SDK's callbacks then run
 * in a fixed chain: environment, store setup when needed, login, user info. Asset bundles are
 * cached and downloaded next, and tab-separated server replies fill the area, level, dungeon, item
 * and character lists. Update and several coroutines share the fields for timers, wing points,
 * messages and download progress, and StartGame moves play into the main scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using SolnoNex;

public partial class CGameProxy : MonoBehaviour {

	#region Mobblo Fields
	
	/// <summary>
	/// Reads the same account field as Diamond.
	/// </summary>
	public int CurrentDiamond
	{
		get { return m_acntVO.Diamond; }
	}

	public int Diamond
	{
		get { return m_acntVO.Diamond; }
	}

	public string Nickname
	{
		get { return m_acntVO.Nickname; }
	}

	/// <summary>
	/// The setter writes into the account data; DownloadProfileImage later takes the cache file
	/// name from the last '/' segment of this value.
	/// </summary>
	public string ProfileImage
	{
		get { return m_acntVO.ProfileImage; }
		set { m_acntVO.ProfileImage = value; }
	}

	#endregion Mobblo Fields

	#region Unity Framework Methods

	void Awake()
	{
		// Keeping this object alive across scene loads keeps the fields, coroutines and asset
		// bundle references that later scenes read.
		DontDestroyOnLoad(transform.gameObject);
		// The invariant culture makes the int.Parse and ParseExact calls on server text
		// independent of device locale.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

		// Six team slots and five deck slots are created here, each with room for three heroes;
		// the arrays start with null entries.
		m_teamList[0] = new CHeroVO[3];
		m_teamList[1] = new CHeroVO[3];
		m_teamList[2] = new CHeroVO[3];
		m_teamList[3] = new CHeroVO[3];
		m_teamList[4] = new CHeroVO[3];
		m_teamList[5] = new CHeroVO[3];

		m_deckList[0] = new CHeroVO[3];
		m_deckList[1] = new CHeroVO[3];
		m_deckList[2] = new CHeroVO[3];
		m_deckList[3] = new CHeroVO[3];
		m_deckList[4] = new CHeroVO[3];

		// -1 means no area or dungeon is chosen yet; OnGetDungeonAllList sets real codes.
		m_nAreaCd = -1;
		m_nDgnCd = -1;
	}

	void Start()
	{
		// Every later UI lookup that uses m_trnfPanel depends on this path under the tagged UI
		// Root.
		m_trnfPanel = GameObject.FindWithTag("UI Root").transform.Find("Camera/Anchor/Panel");

		// Starting the coroutine by name lets it be stopped by the same name.
		StartCoroutine("Start1");
	}

	public void ShowAllStars()
	{
		m_trnfPanel.Find("Sprite/Sprite2").gameObject.SetActive(true);
	}

	
	
	IEnumerator Start1()
	{
		yield return new WaitForSeconds(0.2f);

		m_trnfPanel.Find("Sprite/Sprite1").gameObject.SetActive(true);

		// -1 stops the screen from dimming or sleeping.
		Screen.sleepTimeout = -1;
		
		m_mobblo = Game.Instance;

		yield return new WaitForSeconds(1);

		m_lbl = m_trnfPanel.Find("Label").GetComponent<UILabel>();
		
		m_dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
		
		m_mobblo.Params("gcd", "YOUR_GAME_CODE");
		
		m_mobblo.InitSDK(false);
		
		{
			// The SDK reports results through the obj/method pair: "GameController" must match the
			// name of this object, and the method named here receives the reply string.
			m_mobblo.Params("obj", "GameController");
			m_mobblo.Params("method", "GetGameEnvironmentFinished");
			m_mobblo.GetGameEnvironment();
		}
	}

	/// <summary>
	/// The reply is JSON holding a data array whose first element has env_flag. Any value other
	/// than "LIVE" goes straight to StartInitialize. "LIVE" first calls SetGameEnvironment, whose
	/// callback continues the chain.
	/// </summary>
	public void GetGameEnvironmentFinished(string sRslt)
	{
		JsonData json = JsonMapper.ToObject<JsonData>(sRslt);
		string sResult = json["result"].ToString();
		JsonData jData = json["data"];
		string sEnv = jData[0]["env_flag"].ToString();

		if(sEnv != "LIVE")
		{
			StartInitialize();

			return;
		}

		m_mobblo.Params("obj", "GameController");
		m_mobblo.Params("method", "SetGameEnvironmentFinished");
		m_mobblo.Params("type", sEnv);
		
		m_mobblo.SetGameEnvironment();
	}

	public void SetGameEnvironmentFinished(string sRslt)
	{
		// If the store is already enabled, login starts at once. Otherwise the store object is
		// enabled and created, and the chain continues through InstallResult, then
		// RequestProduct_Finished, then StartInitialize.
		if(StoreKit.isEnable)
		{
			StartInitialize();
		}
		else
		{
			StoreKit.isEnable = true;
			StoreKit.m_Obj		= "GameController";
			StoreKit.GetInstance();
		}
	}

	void InstallResult(string sData)
	{
		Debug.Log("InstallResult");
		
		StoreKit kit = StoreKit.GetInstance();
		kit.handlerRequestProductFinished = RequestProduct_Finished;
		kit.RequestProduct(StoreKit.sArrProductIds);
	}

	void RequestProduct_Finished(string sPriceInfo)
	{
		Debug.Log("RequestProduct_Finished");
		
		// The price string is stored on StoreKit before login, so purchase screens can read it
		// later.
		StoreKit.m_priceInfo = sPriceInfo;
		
		StartInitialize();
	}

	#endregion Unity Framework Methods

	public void StartInitialize()
	{
		m_lbl.text = "Requesting Mobblo ID…";
		
		m_mobblo.Params("gcd",		"YOUR_GAME_CODE");
		m_mobblo.Params("obj",		"GameController");
		m_mobblo.Params("method",	"StartLogin");
		
		// The SDK replies to StartLogin with either an empty string or a comma-separated id and
		// key.
		m_mobblo.Initialize(false);
	}
	
	void GetGameUserInfoHandler(string sRslt)
	{
		m_json = JsonMapper.ToObject<JsonData>(sRslt);
		
		m_sNick		= m_json["data"][0]["nickname"].ToString();
		m_sPrfImg	= m_json["data"][0]["profile_image"].ToString();
		
		Initiate();
	}

	/// <summary>
	/// An empty id shows the login button; MobbloLogin sends the same StartLogin callback again. A
	/// non-empty reply is split on ','. The first part is accepted only when it is 32 characters
	/// long, and the second part is kept as the key.
	/// </summary>
	public void StartLogin(string sUsrId)
	{
		if(sUsrId == string.Empty)
		{
			m_lbl.text = "Please login.";
			m_trnfPanel.Find("MobbloButton").gameObject.SetActive(true);
		}
		else
		{
			string[] sArr = sUsrId.Split(',');
			
			if(sArr[0].Length == 32)
			{
				m_sUsrId = sArr[0];
				m_sKey = sArr[1];
				
				// The id and key are set as SDK params before the user-info request, so they go
				// out with it.
				m_mobblo.Params("muid", m_sUsrId);
				m_mobblo.Params("key", m_sKey);
				
				m_trnfPanel.Find("MobbloButton").gameObject.SetActive(false);
				
				m_lbl.text = "Requesting Mobblo data...";
				
				m_mobblo.Params("obj", 		"GameController");
				m_mobblo.Params("method",	"GetGameUserInfoHandler");
				
				m_mobblo.GetGameUserInfo();
			}
			else
			{
				Debug.Log("Login fail");
			}
		}
	}

	public void MobbloLogin()
	{				
		m_mobblo.Params("obj",		"GameController");
		m_mobblo.Params("method",	"StartLogin");
		
		m_mobblo.Login();
	}
	
	#region Update Unity Method
	void Update()
	{
		if(m_bDown)
		{
			UISlider uiSlider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();
			uiSlider.transform.gameObject.SetActive(true);

			if(m_www != null && m_nDownFiles >= 0)
			{
				// Shows the current file's progress as a percentage, for example progress 0.42
				// gives 42, next to downloaded/total counts that DownloadAssets and CheckVersion
				// fill in.
				m_lbl.text = string.Format("Communicating with the world...\n{0}% ({1}/{2})", (int)(m_www.progress * 100), m_nDowndFiles, m_nDownFiles);
				uiSlider.value = m_www.progress;
			}
		}

		{
			m_fSec += Time.deltaTime;

			if(GameObject.FindWithTag("UI Root") != null)
			{
				Transform trnfLoading = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");

				if(trnfLoading != null && trnfLoading.gameObject.activeSelf)
				{
					Transform trnfLbl = trnfLoading.Find("Label");

					if(trnfLbl != null)
					{
						StringBuilder sb = new StringBuilder();

						sb.Append("Please wait a moment.");

						// The dot count cycles from 0 to 4 with whole elapsed seconds: m_fSec 7.3
						// gives 7 % 5 = 2 dots.
						for(int nCt = 0; nCt < (int)m_fSec % 5; nCt++)
						{
							sb.Append(".");
						}

						trnfLbl.GetComponent<UILabel>().text = sb.ToString();
					}
				}

				if(m_bStart)
				{
					m_fPlayTime += Time.deltaTime;
				}
			}

			// m_fCurTime stays -1 until server time arrives, so this drift check runs only after
			// OnGetDungeonAllList or OnGetUseGoodsList has set the baseline.
			if(m_fCurTime > -1)
			{
				m_fCurTime += Time.deltaTime;

				// Wall-clock seconds since the baseline (ticks / 10^7) minus the summed frame
				// time. Frames stop while the app is paused, so a 400 s pause gives about 400
				// here. Above 300 s ReStart runs once, and m_bRe blocks repeats.
				float fSec = ((System.DateTime.Now.Ticks - m_lnStTicks) / 10000000.0F) - m_fCurTime;

				if(fSec > 300 && !m_bRe)
				{
					m_bRe = true;

					ReStart();
				}
			}

			if(m_bChkWing)
			{
				// Counts the wing timer down between the whole-second recomputes that CheckWing
				// does.
				m_nWingSec -= Time.deltaTime;
			}
		}

		m_fTick += Time.deltaTime;

		// ProcessTick runs once each time the whole-second part of m_fTick changes, that is, once
		// per second.
		if(m_nOldTick != (int)m_fTick)
		{
			ProcessTick();

			m_nOldTick = (int)m_fTick;
		}

		if(m_bUseMercenary)
		{
			m_fSmnTime += Time.deltaTime;
		}
		else
		{
			// The summon timer measures only continuous mercenary use; it restarts from zero
			// whenever the flag is off.
			m_fSmnTime = 0;
		}
	}

	void ProcessTick()
	{

	}
	#endregion Update Unity Method

	

	#region Asset Version Check Method
	
	/// <summary>
	/// Each m_verList entry is a name and a version joined by '\x0002'. This pass counts entries
	/// not yet in the cache into m_nDownFiles and yields one frame per entry so the progress label
	/// can redraw.
	/// </summary>
	IEnumerator CheckVersion()
	{
		m_lbl.text = string.Format("Checking the version... ({0}%)", 0);

		UISlider uiSlider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();	
		uiSlider.transform.gameObject.SetActive(true);
		
		for(int nCt = 0; nCt < m_verList.Count; nCt++)
		{
			string[]	sArr	= m_verList[nCt].Split('\x0002');
			string 		url		= "http://asset.dl.example/live/allstars/100/" + sArr[0];

			if(!Caching.IsVersionCached(url, int.Parse(sArr[1])))
			{
				m_nDownFiles++;
			}

			yield return null;
			
			// Integer percentage: the 3rd of 8 entries gives 300 / 8 = 37.
			m_lbl.text = string.Format("Checking the version... ({0}%)", ((nCt + 1) * 100 / m_verList.Count));
			
			uiSlider.value = ((nCt + 1) * 1.0F / m_verList.Count);
		}

		Debug.Log(m_lbl.text);

		uiSlider.transform.gameObject.SetActive(false);

		StartCoroutine(DownloadAssets());
	}

	IEnumerator DownloadAssets()
	{
		// Caching calls made before the cache is ready would not see cached bundles, so the loop
		// waits.
		while(!Caching.ready)
		{
			yield return null;
		}

		m_nDowndFiles = 0;
		
		UISlider uiSlider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();	
		uiSlider.transform.gameObject.SetActive(true);
		
		for(int nCt = 0; nCt < m_verList.Count; nCt++)
		{
			string[]	sArr	= m_verList[nCt].Split('\x0002');
			string 		sUrl	= "http://asset.dl.example/live/allstars/100/" + sArr[0];
			int			nVer	= int.Parse(sArr[1]);
			
			// m_bDown lets Update show download progress, but only while an uncached bundle is
			// loading; cached ones clear it again.
			m_bDown = true;

			if(Caching.IsVersionCached(sUrl, nVer))
			{
				m_bDown = false;
			}
			else
			{
				m_nDowndFiles++;
			}

			m_www = WWW.LoadFromCacheOrDownload(sUrl, nVer);		
			
			yield return m_www;
			
			// A failed download throws, which ends this coroutine; GetInitInfo and the rest of
			// startup then never run.
			if(m_www.error != null)
				throw new System.Exception("WWW download had an error: " + m_www.error);
			
			AssetBundleRef abRef = new AssetBundleRef(sUrl, nVer);

			abRef.assetBundle = m_www.assetBundle;
			
			// The key is the URL plus the version, for example ".../Loading.unity3d" with version
			// 3 becomes ".../Loading.unity3d3". A repeated name/version pair in m_verList would
			// make Add throw.
			m_dictAssetBundleRefs.Add(sUrl + nVer.ToString(), abRef);
			
			m_lbl.text = string.Format("Creating the world... ({0}%)", ((nCt + 1) * 100 / m_verList.Count));
			
			uiSlider.value = ((nCt + 1) * 1.0F / m_verList.Count);
		}

		yield return null;
		
		uiSlider.transform.gameObject.SetActive(false);
		
		m_lbl.text = "Checking the gears...";
		
		// The two UI root prefabs go into m_scnList in this order, Main and then Area.
		m_scnList.Add(Resources.Load("UI Root Main", typeof (Transform)) as Transform);
		
		yield return null;
		
		m_scnList.Add(Resources.Load("UI Root Area", typeof (Transform)) as Transform);

		GetInitInfo();

		m_bDown = false;
	}

	#endregion Asset Version Check Method

	void GetGameUserFriendHandler(string sRslt)
	{
		// The not-playing list finishes with code 2; the playing list in GetGameUserFriendHandler2
		// finishes with code 1.
		m_noGmFrnds = JsonMapper.ToObject<JsonData>(sRslt);
		
		Finish(2);
	}

	void GetGameUserFriendHandler2(string sRslt)
	{
		Debug.Log(sRslt);
		
		m_gmFrnds = JsonMapper.ToObject<JsonData>(sRslt);
		
		Finish(1);
	}

	public void GetNoGameFriendsList()
	{
		// The previous result is cleared before the new request, so stale entries are not read
		// while the reply is on its way.
		if(m_noGmFrnds != null)
		{
			m_noGmFrnds.Clear();
		}
		
		m_mobblo.Params("obj",		"GameController");
		m_mobblo.Params("method",	"GetGameUserFriendHandler");
		m_mobblo.Params("data",		"not_play");
		
		m_mobblo.GetGameUserFriend();
	}

	public void GetGameFriendsList()
	{		
		if(m_gmFrnds != null)
		{
			m_gmFrnds.Clear();
		}
		
		m_mobblo.Params("obj",		"GameController");
		m_mobblo.Params("method",	"GetGameUserFriendHandler2");
		m_mobblo.Params("data",		"play");
		
		m_mobblo.GetGameUserFriend();
	}

	void GetInitInfo()
	{
		Debug.Log("GetInitInfo :: ");
		GetAreaList();
	}

	/// <summary>
	/// The reply holds the wing maximum, the seconds remaining and the current points. lnNow and
	/// lnUntil are whole seconds since DateTime's epoch, so lnUntil - lnNow equals remain; remain 0
	/// makes them equal, and CheckWing then stops asking for updates.
	/// </summary>
	public void ReceiveWingHandler(string sRslt)
	{
		JsonData json = JsonMapper.ToObject<JsonData>(sRslt);

		m_nMaxWing		= int.Parse(json["data"][0]["point_max"].ToString());
		m_nWingSec		= int.Parse(json["data"][0]["remain"].ToString());
		m_nWing			= int.Parse(json["data"][0]["point"].ToString());
		 
		lnNow = System.DateTime.Now.Ticks/10000000;
		lnUntil = System.DateTime.Now.AddSeconds(m_nWingSec).Ticks/10000000;
	}

	public void ReceiveWingHandler2(string sRslt)
	{
		JsonData json = JsonMapper.ToObject<JsonData>(sRslt);

		m_nMaxWing		= int.Parse(json["data"][0]["point_max"].ToString());
		m_nWingSec		= int.Parse(json["data"][0]["remain"].ToString());
		m_nWing			= int.Parse(json["data"][0]["point"].ToString());
		 
		lnNow = System.DateTime.Now.Ticks/10000000;
		lnUntil = System.DateTime.Now.AddSeconds(m_nWingSec).Ticks/10000000;

		// Scene names starting with "a0" skip the resource display refresh. Substring(0, 2) needs
		// the loaded scene name to be at least two characters long.
		if(Application.loadedLevelName.Substring(0, 2) != "a0")
		{
			UpdateResource();
		}
	}

	public void StartCheckWing()
	{
		StartCoroutine("CheckWing");
	}

	/// <summary>
	/// Once a second, the remaining wing seconds are recomputed from the wall clock rather than
	/// summed frame time, so time spent paused is counted. After the deadline passes, points are
	/// requested again with ReceiveWingHandler2 as the callback, and the request repeats each
	/// second until that callback moves lnUntil forward.
	/// </summary>
	IEnumerator CheckWing()
	{
		m_bChkWing = true;
		
		while(true)
		{
			yield return new WaitForSeconds(1);
			
			m_nWingSec = lnUntil - System.DateTime.Now.Ticks/10000000;

			if(Application.loadedLevelName.Substring(0, 2) != "a0" && Application.loadedLevelName != "visit")
			{
				UpdateResource();
			}

			if(lnNow != lnUntil)
			{
				if(lnUntil < System.DateTime.Now.Ticks/10000000)
				{
					m_mobblo.Params("obj",	"GameController");
					m_mobblo.Params("method",	"ReceiveWingHandler2");
					
					m_mobblo.GetGamePlayPoint();
				}
			}
		}
	}
	
	#region Scene Inititalize Method

	public void StartGame()
	{
		// The Loading bundle is stored before any level load; GetAssetBundle looks bundles up by
		// name.
		m_bndlLoading = GetAssetBundle("Loading.unity3d");
		
		m_mobblo.Params("obj",		"GameController");
		m_mobblo.Params("method",	"ReceiveWingHandler");

		m_mobblo.GetGamePlayPoint();

		GameObject g = GameObject.Find("GameController");
		g.audio.clip = GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof (AudioClip)) as AudioClip;

		// Both coroutines are started by name; StartPoolingProcessHandler then runs the timed
		// message and post requests for the rest of the session.
		StartCoroutine("LoadLevelAsync", "main");
		StartCoroutine("StartPoolingProcessHandler");
	}

	IEnumerator LoadLevelAsync(string sNm)
	{
		// An indicator panel covers every transition. When main is already loaded and the target
		// is main or areamap, it stays up for 0.5 s before the in-scene switch.
		if(Application.loadedLevelName == "main" && (sNm == "main" || sNm == "areamap"))
		{
			Transform trnfIndc = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
			
			trnfIndc.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.5F);
		}
		else
		{
			if(Application.loadedLevelName != "main")
			{
				Transform trnfIndc = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
				
				trnfIndc.gameObject.SetActive(true);
			}
		}

		if(sNm == "main" || sNm == "areamap")
		{
			// m_nScn records which view of the main scene is active, 0 for main and 1 for areamap;
			// StartUseGoodsCheck reads it.
			switch (sNm)
			{
				case "main":
					m_nScn = 0;
				break;
				case "areamap":
					m_nScn = 1;
				break;
			}
			
			// Inside main, MainController switches views without reloading the scene; from any
			// other scene, main is loaded first.
			if(Application.loadedLevelName == "main")
			{
				GameObject go = GameObject.Find("MainController");
				CMainSceneController main = go.GetComponent<CMainSceneController>();
				
				main.ChangeScene();
			}
			else
			{
				AsyncOperation async = Application.LoadLevelAsync("main");
				
				yield return async;
				
				// After an async load, a GC pass and UnloadUnusedAssets free what the previous
				// scene left behind.
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			AsyncOperation async = Application.LoadLevelAsync(sNm);
			
			yield return async;
			
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}
	
	public void ExeLoadLevelAsync(string sNm)
	{
		StartCoroutine("LoadLevelAsync", sNm);
	}

	void DisplayErrorMessage(string sMsg)
	{
		UILabel uiLbl = GameObject.FindWithTag("UI Root").transform.Find("PanelNickname/ErrMsg").GetComponent<UILabel>();
		
		uiLbl.text = sMsg;
	}
	
	#endregion Scene Inititalize Method
	
	#region Server Method
	
	/// <summary>
	/// nPoolSec counts seconds. Every 300 s the message rotation is stopped and the message list is
	/// fetched again; every 120 s new posts are fetched. At 600 s both happen in the same step.
	/// </summary>
	IEnumerator StartPoolingProcessHandler()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);
			
			nPoolSec++;
			
			if(nPoolSec % 300 == 0)
			{
				StopCoroutine("ProcessMessage");
				GetMessageList();
			}
			
			if(nPoolSec % 120 == 0)
			{
				GetNewPost();
			}
		}
	}

	/// <summary>
	/// Every 10 s, outside "a0" scenes, the message at m_nMsgIdx is shown. A message with RollYn
	/// "N" is removed after it is shown; the others rotate. With 3 messages and index 2, a rotating
	/// one moves the index to 3, which wraps to 0; a one-shot one leaves a count of 2, and index 2
	/// also wraps to 0.
	/// </summary>
	IEnumerator ProcessMessage()
	{
		while(true)
		{
			yield return new WaitForSeconds(10);

			if(Application.loadedLevelName.Substring(0, 2) != "a0")
			{
				Debug.Log("ProcessMessage 1");
				
				if(m_msgList.Count > 0)
				{
					CMessageVO msgVO = m_msgList[m_nMsgIdx];

					Debug.Log("ProcessMessage 2 : " + m_nMsgIdx);
					
					UpdateMessage(msgVO.Contents);
					
					if(msgVO.RollYn == "N")
					{
						m_msgList.RemoveAt(m_nMsgIdx);
						
						if(m_nMsgIdx >= m_msgList.Count)
						{
							m_nMsgIdx = 0;
						}
					}
					else
					{
						m_nMsgIdx++;
						
						if(m_nMsgIdx >= m_msgList.Count)
						{
							m_nMsgIdx = 0;
						}
					}
				}
			}
		}
	}

	public WWW WWWProfileImage
	{
		get
		{
			return m_profImg;
		}
	}

	/// <summary>
	/// First tries the copy in temporaryCachePath, named after the last '/' segment of the URL. If
	/// that fails, WebClient.DownloadFile fetches the file synchronously into the cache, and the
	/// local copy is loaded again.
	/// </summary>
	IEnumerator DownloadProfileImage()
	{
		string[] sArrImg = m_acntVO.ProfileImage.Split('/');
		
		m_profImg = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
		
		yield return m_profImg;
		
		if(m_profImg.error != null)
		{
			System.Net.WebClient client = new System.Net.WebClient();

			client.DownloadFile(m_acntVO.ProfileImage, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

			m_profImg = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
			
			yield return m_profImg;
		}
	}

	public void GetAreaList()
	{
		m_lbl.text = "The world is emerging...";

		Debug.Log("GetAreaList");

		CHttpDelegate.Instance.GetAreaList(new CHttpDelegate.HttpSucessDelegate(OnGetAreaList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// Records are split on '\x0001' and fields on '\x0002', and the first record is "0" on
	/// success. Six sections follow in order: areas, levels, PvP items, free-pass items,
	/// limit-clear entries and account levels. Each is a count followed by that many rows.
	/// </summary>
	void OnGetAreaList(string sRslt)
	{
		string[] sArr = sRslt.Split('\x0001');
		int nIdx = 0;
		
		if(sArr[nIdx++] == "0")
		{
			int nCnt = int.Parse(sArr[nIdx++]);
			
			m_areaList.Clear();

			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');
				m_areaList.Add(MakeAreaVO(sRow));
			}
			
			// A section with count 0 still takes up one record, so it is skipped to keep nIdx on
			// the next count. The last section has no such skip.
			if(nCnt == 0)
			{
				nIdx++;
			}

			nCnt = int.Parse(sArr[nIdx++]);

			m_lvlMngr = new CLevelManager();

			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');
				m_lvlMngr.LevelList.Add(MakeLevelVO(sRow));
			}

			if(nCnt == 0)
			{
				nIdx++;
			}

			nCnt = int.Parse(sArr[nIdx++]);

			m_pvpList.Clear();

			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');
				m_pvpList.Add(MakeGameItemVO(sRow));
			}

			if(nCnt == 0)
			{
				nIdx++;
			}
			
			nCnt = int.Parse(sArr[nIdx++]);

			m_freePssList.Clear();

			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');
				m_freePssList.Add(MakeGameItemVO(sRow));
			}

			if(nCnt == 0)
			{
				nIdx++;
			}
			
			nCnt = int.Parse(sArr[nIdx++]);

			m_lmtClrList.Clear();

			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');
				m_lmtClrList.Add(MakeLimitClearVO(sRow));
			}

			if(nCnt == 0)
			{
				nIdx++;
			}
			
			nCnt = int.Parse(sArr[nIdx++]);
			
			m_acntLvlMngr = new CLevelManager();

			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');
				m_acntLvlMngr.LevelList.Add(MakeAccountLevelVO(sRow));
			}
			
			// Hero data is requested only after every section has parsed, continuing the startup
			// chain.
			GetHeroList();
		}
		else
		{
			// Error replies are logged with their first two fields, the code and what follows it.
			Debug.Log("OnAreaList :: Error :: " + sArr[0] + ":" + sArr[1]);
		}
	}

	public void GetDungeonAllList()
	{
		m_lbl.text = "Opening the dungeons...";

		CHttpDelegate.Instance.GetDungeonAllList(new CHttpDelegate.HttpSucessDelegate(OnGetDungeonAllList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	void OnGetDungeonAllList(string sRslt)
	{
		string[] sArr = sRslt.Split('\x0001');
		int nIdx = 0;

		Debug.Log("OnGetDungeonAllList : " + sArr[0]);
		
		if(sArr[nIdx++] == "0")
		{
			int nCnt = int.Parse(sArr[nIdx++]);
			
			int nAreaCd = 0;
			
			CAreaVO areaVO = null;
			CDungeonVO dgnVO = null;
			
			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');

				// Rows come in three widths. Ten fields start a new area: area code, eight dungeon
				// fields, and an image. The area's dungeon list is cleared first, so a reply
				// replaces earlier data. Nine fields add a dungeon to the current area, with its
				// image at index 8. Any other width adds another image to the last dungeon. The
				// order matters: an area row has to come before its dungeons.
				if(sRow.Length == 10)
				{
					nAreaCd	= int.Parse(sRow[0]);
					
					areaVO = GetArea(nAreaCd);
					areaVO.DungeonList.Clear();	// 던전 리스트 클리어
					
					string[] sArrDgnVO = new string[8];
					
					System.Array.Copy(sRow, 1, sArrDgnVO, 0, 8);
					
					dgnVO = MakeDungeonVO(sArrDgnVO);
					areaVO.DungeonList.Add(dgnVO);
					dgnVO.ImageList.Add(sRow[9]);
				}
				else
				{
					if(sRow.Length == 9)
					{
						dgnVO = MakeDungeonVO(sRow);
						areaVO.DungeonList.Add(dgnVO);
						dgnVO.ImageList.Add(sRow[8]);
					}
					else
					{
						dgnVO.ImageList.Add(sRow[0]);
					}
				}
			}

			// Area 0 means no position is saved yet, so play starts at area 1, dungeon 1.
			// Otherwise the saved position packs the area times 100 plus the dungeon: 305 gives
			// area 3, dungeon 5.
			if(m_acntVO.CurrentAreaNum == 0)
			{
				m_nAreaCd = 1;
				m_nDgnCd = 1;
			}
			else
			{
				m_nAreaCd = m_acntVO.MapCharacterPos / 100;
				m_nDgnCd = m_acntVO.MapCharacterPos % 100;
			}

			// The server time, the frame-time counter and the local tick baseline are reset
			// together; the drift check in Update compares the last two.
			m_dtCur	= System.DateTime.ParseExact(sArr[nIdx++], "yyyy-MM-dd HH:mm:ss", null);
			m_fCurTime = 0.0F;

			m_lnStTicks = System.DateTime.Now.Ticks;

			{
				nCnt = int.Parse(sArr[nIdx++]);
				
				m_useList.Clear();
				Debug.Log("OnGetDungeonAllList Use Item Count : " + nCnt);
				
				for(int nCt = 0; nCt < nCnt; nCt++)
				{
					string[] sRow = sArr[nIdx++].Split('\x0002');
					m_useList.Add(MakeUseGoodsVO(sRow));
				}

				// The goods check starts before the zero-count skip, which affects only parsing.
				StartCoroutine("StartUseGoodsCheck");

				if(nCnt == 0)
				{
					nIdx++;
				}
			}
			
			{
				nCnt = int.Parse(sArr[nIdx++]);
				m_charList.Clear();
				CCharacterVO charVO = null;
				
				for(int nCt = 0; nCt < nCnt; nCt++)
				{
					string[] sRow = sArr[nIdx++].Split('\x0002');

					charVO = MakeCharacterVO2(sRow);

					// Field 26 is the owned flag, where any nonzero value means owned, and field
					// 27 is the hero value.
					charVO.IsOwn = int.Parse(sRow[26]) == 0 ? false : true;
					charVO.Hero = int.Parse(sRow[27]);
					
					m_charList.Add(charVO);
				}
			}

			m_lbl.text = string.Empty;
			m_trnfPanel.Find("Image Button").gameObject.SetActive(true);
			
			UIEventTrigger uiETrgr = m_trnfPanel.Find("BG").GetComponent<UIEventTrigger>();
			
			// Startup ends here: the label is cleared, and a tap on the background calls
			// StartGame.
			EventDelegate.Add(uiETrgr.onClick, StartGame);

			return;
		}
		else
		{
			Debug.Log("OnGetDungeonList :: Error :: " + sArr[0]);
		}
	}

	/// <summary>
	/// Runs once a second over the active goods. Goods 35 sets the multiplier to 1.3 while active
	/// and to 1.0 once expired. An expired item in the main view (m_nScn 0) requests the list
	/// again, and this repeats each second until a reply arrives without that item.
	/// </summary>
	IEnumerator StartUseGoodsCheck()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);

			for(int nCt = 0; nCt < m_useList.Count;)
			{
				CUseGoodsVO useGdsVO = m_useList[nCt];

				System.TimeSpan ts = useGdsVO.EndDate - this.CurrentDateTime;

				if(ts.TotalSeconds <= 0)
				{
					if(useGdsVO.GoodsNo == 35)
					{
						m_fIncExpr = 1.0F;
					}

					if(Application.loadedLevelName == "main" && m_nScn == 0)
					{
						GetUseGoodsList();
					}
				}
				else
				{
					if(useGdsVO.GoodsNo == 35)
					{
						m_fIncExpr = 1.3F;
					}
				}

				nCt++;
			}
		}
	}

	public void GetUseGoodsList()
	{
		CHttpDelegate.Instance.GetUseGoodsList(new CHttpDelegate.HttpSucessDelegate(OnGetUseGoodsList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	void OnGetUseGoodsList(string sRslt)
	{
		string[] sArr = sRslt.Split('\x0001');
		int nIdx = 0;

		Debug.Log("OnGetUseGoodsList : " + sArr[0]);
		
		if(sArr[nIdx++] == "0")
		{
			// Refreshing the list also resets the server-time baseline used for the expiry checks.
			m_dtCur	= System.DateTime.ParseExact(sArr[nIdx++], "yyyy-MM-dd HH:mm:ss", null);
			m_fCurTime = 0.0F;

			m_lnStTicks = System.DateTime.Now.Ticks;

			int nCnt = int.Parse(sArr[nIdx++]);
			
			m_useList.Clear();
			// The multiplier is reset before the rebuild, so it is 1.3 only when goods 35 is still
			// in the new list.
			m_fIncExpr = 1.0F;
			
			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');

				CUseGoodsVO useGdsVO = MakeUseGoodsVO(sRow);

				m_useList.Add(useGdsVO);

				if(useGdsVO.GoodsNo == 35)
				{
					m_fIncExpr = 1.3F;
				}
			}
			
			UseGoodsUpdate();
		}
		else
		{
			Debug.Log("OnGetUseGoodsList :: Error :: " + sArr[0]);
		}
	}
	
	public void GetDungeonList(int nAreaCd)
	{
		CHttpDelegate.Instance.GetDungeonList(new CHttpDelegate.HttpSucessDelegate(OnGetDungeonList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd);
	}
	
	void OnGetDungeonList(string sRslt)
	{
		string[] sArr = sRslt.Split('\x0001');
		int nIdx = 0;
		
		if(sArr[nIdx++] == "0")
		{
			// The reply names the area. Rows with more than 4 fields are new dungeons, with the
			// image at index 8. Shorter rows are extra images for the previous dungeon.
			int nAreaCd = int.Parse(sArr[nIdx++]);
			int nCnt = int.Parse(sArr[nIdx++]);
			
			CAreaVO areaVO = GetArea(nAreaCd);
			
			CDungeonVO dgnVO = null;
			
			areaVO.DungeonList.Clear();	// 던전 리스트 클리어
			
			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');

				if(sRow.Length > 4)
				{
					dgnVO = MakeDungeonVO(sRow);
					areaVO.DungeonList.Add(dgnVO);
					dgnVO.ImageList.Add(sRow[8]);
				}
				else
				{
					dgnVO.ImageList.Add(sRow[0]);
				}
			}

			DungeonFinish(areaVO);
		}
		else
		{
			Debug.Log("OnGetDungeonList :: Error :: " + sArr[0]);
		}
	}

	public void GetDungeonTutorial()
	{
		Transform trnfLoading = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
		UISprite uiSt = trnfLoading.GetComponent<UISprite>();
		
		SetLoadingSprite(uiSt);
		
		trnfLoading.gameObject.SetActive(true);
		
		StartCoroutine("StartGetDungeonTutorial");
	}

	IEnumerator StartGetDungeonTutorial()
	{
		// The 1.5 s wait gives the loading sprite, just made visible, time to appear before the
		// request goes out.
		yield return new WaitForSeconds(1.5F);

		CHttpDelegate.Instance.GetDungeonTutorial(new CHttpDelegate.HttpSucessDelegate(OnGetDungeonTutorial), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	void OnGetDungeonTutorial(string sRslt)
	{
		string[] sArr = sRslt.Split('\x0001');
		int nIdx = 0;
		
		if(sArr[nIdx++] == "0")
		{
			Debug.Log("OnGetDungeonTutorial");

			m_TutoHeroList.Clear();

			int nCnt = int.Parse(sArr[nIdx++]);
			
			CHeroVO heroVO = null;
			
			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');

				// A row with more than 40 fields is a new hero. When field 39 is above 0, fields
				// 39 to 63 hold its first skill, 25 fields copied out. Shorter rows are further
				// skills for the previous hero and are added after Init has run.
				if(sRow.Length > 40)
				{
					heroVO = MakeHeroVO(sRow);
					m_TutoHeroList.Add(heroVO);

					if(int.Parse(sRow[39]) > 0)
					{
						string[] sRow2 = new string[25];

						System.Array.Copy(sRow, 39, sRow2, 0, 25);
						
						heroVO.SkillList.Add(MakeSkillVO(sRow2));
					}
					
					heroVO.Init();
				}
				else
				{
					heroVO.SkillList.Add(MakeSkillVO(sRow));
				}
			}
				
			nCnt = int.Parse(sArr[nIdx++]);
			Debug.Log("Monster Count : " + nCnt);

			m_monList.Clear();

			CMonsterVO monsterVO = null;
			
			for(int nCt = 0; nCt < nCnt; nCt++)
			{
				string[] sRow = sArr[nIdx++].Split('\x0002');

				// Monster rows use the same layout, but the new-row threshold is more than 39
				// fields and the embedded skill starts at field 36.
				if(sRow.Length > 39)
				{
					monsterVO = MakeMonsterVO(sRow);
					m_monList.Add(monsterVO);

					if(int.Parse(sRow[36]) > 0)
					{
						string[] sRow2 = new string[25];
						
						System.Array.Copy(sRow, 36, sRow2, 0, 25);
						
						monsterVO.SkillList.Add(MakeSkillVO(sRow2));
					}
				}
				else
				{
					monsterVO.SkillList.Add(MakeSkillVO(sRow));
				}
			}
			
			// The tutorial scene loads only after the hero and monster lists are both filled.
			ExeLoadLevelAsync("a03_tutorial");
		}
		else
		{
			Debug.Log("OnGetDungeonTutorial :: Error :: " + sArr[0]);
		}
	}

	public void GetDungeonStageList2(int nAreaCd, int nDgnCd)
	{
		// The stage index and the create count are reset before the coroutine fetches the stage
		// list for the given area and dungeon codes.
		m_nStgIdx = 0;
		
		Transform trnfLoading = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
		UISprite uiSt = trnfLoading.GetComponent<UISprite>();
		
		SetLoadingSprite(uiSt);
		
		trnfLoading.gameObject.SetActive(true);
		
		m_nCrtCnt = 0;
		
		StartCoroutine(GetDungeonStageList2Start(nAreaCd, nDgnCd));
	}
	#endregion Server Method
}
