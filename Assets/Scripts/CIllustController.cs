/*
 * Runs the character collection screen. Awake finds the UI and sets up a reusable grid. Start
 * subscribes to CGameProxy resource, message and postbox events and loads the character list,
 * requesting it from the proxy when it is still empty. Clicking a grid cell calls SelectCharacter,
 * which asks for that character's skills. The handler then spawns the 3D model under Pos1, fills
 * PanelCharacter and turns on the main camera. m_nScene is 0 on the list, 1 on the character panel
 * and 99 once a scene change is under way, and Escape and touch rotation act on it.
 */
using UnityEngine;

public class CIllustController : MonoBehaviour {
	
	private Transform 			m_trnfTopUI;
	private Transform 			m_trnfRoot;
	private Transform			m_trnfGrid;
	
	private Transform			m_trnfItemPrf;
	private UIReuseGrid			m_grid;
	
	private int					m_nAreaIdx;
	private int					m_nSelIdx;
	
	//////////////////////////////////////////////
	// asset
	//////////////////////////////////////////////
	// character
	private AssetBundle			m_bundle;
	private UIAtlas 			m_uiAtlas;

	/// <summary>
	/// Nothing sets it to 99 except a method that starts loading another scene, after which
	/// PrevScene and the drag rotation stop responding.
	/// </summary>
	private int					m_nScene;
	
	private float				m_fStartPosX;
	private bool				m_bMoveRight;
	private bool				m_bMoveLeft;

	/// <summary>
	/// Becomes true only when a touch begins on a collider tagged Character, and false on mouse
	/// button 0 release.
	/// </summary>
	private bool				m_bDrag;

	private CCharacterVO		m_charcVO;

	void Awake () {
		m_trnfRoot = GameObject.Find ("UI Root").transform;
		m_trnfTopUI = m_trnfRoot.Find ("PanelWindow/TopUI");
		
		m_trnfGrid = m_trnfRoot.Find ("PanelView/Grid");
		m_grid = m_trnfGrid.GetComponent<UIReuseGrid> ();
		// The grid builds its cells as CollectionsCell and fills them from the CollectionsCellData
		// passed in DisplayCharacterList.
		m_grid.m_CellType = typeof(CollectionsCell);
		
		m_uiAtlas = Resources.Load ("UICharacter001", typeof(UIAtlas)) as UIAtlas;
	}
	
	// Use this for initialization
	void Start () {
		
		CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
		CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;
		
		UpdateResourceHandler ();
		GetCharacterList ();
		
		UpdatePostBoxHandler (CGameProxy.Instance.IsNewPost);
	}

	void OnDestroy(){

		// Skips unsubscribing if no proxy instance exists while this object is destroyed.
		if (CGameProxy.Instance != null) {
			CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown (KeyCode.Escape)) {
			PrevScene ();
		}

		if (m_nScene == 1) {

			if(Input.touchCount > 0){ 
				// The shown model is Pos1's second child, as placed by
				// GetCharacterSkillListFinishHandler, and it is looked up again on every frame
				// that has a touch.
				Transform trnfChrc = GameObject.Find( "Pos1").transform.GetChild( 1);
				
				if(Input.touches[0].phase == TouchPhase.Began){
					Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit hitInfo;
					// Casts up to 100 units, and only a hit on a Character-tagged collider starts
					// a drag.
					if(Physics.Raycast(ray, out hitInfo, 100f)) {
						if( hitInfo.collider.tag == "Character"){
							m_bDrag = true;
						}
					}
				}else if(Input.touches[0].phase == TouchPhase.Moved){
					
					if( m_bDrag == false) { return;}

					// Skips frames with zero touch time, which would otherwise divide by zero.
					if( Input.touches[0].deltaTime > 0){
						// v is horizontal swipe speed in pixels per second divided by 100. A move
						// of 10 px in 0.02 s gives v = 5, so yaw drops 5 degrees. A -10 px move
						// gives v = -5, so yaw rises 5 degrees.
						float v = (Input.touches[0].deltaPosition.x/Input.touches[0].deltaTime)/100f;

						if( Input.touches[0].deltaPosition.x < 0){
							
							trnfChrc.localEulerAngles = new Vector3( trnfChrc.localEulerAngles.x, trnfChrc.localEulerAngles.y - v, trnfChrc.localEulerAngles.z);
							
						} else {
							
							trnfChrc.localEulerAngles = new Vector3( trnfChrc.localEulerAngles.x, trnfChrc.localEulerAngles.y - v, trnfChrc.localEulerAngles.z);
							
						}
					}
				}
			}
			
			if (Input.GetMouseButtonUp (0)) {
				m_bDrag = false;
			}
		}
	}

	public void PrevScene() {

		// Any other value, such as 99 during a pending load, makes Escape do nothing.
		switch (m_nScene) {

		case 0:
			this.GoBack ();
			break;
		
		case 1:
			this.CloseCharacterInfo ();
			break;
		}
	}

	public void GoBack() {

		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync( CGameProxy.Instance.PreviousSceneName);
	}

	private void GetCharacterList()
	{
		// Subscribes before making the request so the finish event reaches the handler, which
		// unsubscribes itself and then draws the list.
		if (CGameProxy.Instance.CharcList.Count == 0) {
			CGameProxy.Instance.GetCharacterListFinish += GetCharacterListFinishHandler;
			CGameProxy.Instance.GetCharacterList ();
		} else {
			this.DisplayCharacterList ();
		}
	}

	private void DisplayCharacterList()
	{
		int cellCount = m_trnfGrid.childCount;
		for (int idx=0; idx < CGameProxy.Instance.CharcList.Count; idx++) {

			CCharacterVO charcVO = CGameProxy.Instance.CharcList[idx];
			
			CollectionsCellData data = new CollectionsCellData ();
			data.Index = idx;
			data.charcVO = charcVO;
			data.m_uiAtlas = m_uiAtlas;
			// Each cell's click calls SelectCharacter by name, and the cell index is recovered
			// later from the clicked object's name.
			data.sEventClickMethod = new EventDelegate (this, "SelectCharacter");
			m_grid.AddItem (data, false);
		}
		// Cells are refreshed once after every item has been added.
		m_grid.UpdateAllCellData ();
	}

	private void GetCharacterListFinishHandler ()
	{
		CGameProxy.Instance.GetCharacterListFinish -= GetCharacterListFinishHandler;

		this.DisplayCharacterList ();
	}

	private void SelectCharacter()
	{
		// The clicked object's name must start with the list index before ':'. "3:..." selects
		// CharcList[3], and a name without a numeric prefix makes int.Parse throw.
		int nIdx = int.Parse (UIEventTrigger.current.name.Split (':') [0]);
		
		CCharacterVO charcVO = CGameProxy.Instance.CharcList [nIdx];

		// Set before the skills arrive, so Escape while waiting runs CloseCharacterInfo.
		m_nScene = 1;

		CGameProxy.Instance.GetCharacterSkillListFinish += GetCharacterSkillListFinishHandler;
		CGameProxy.Instance.GetCharacterSkillList (charcVO.CharacterNo);
	}

	private void GetCharacterSkillListFinishHandler (CCharacterVO charcVO)
	{
		this.m_charcVO = charcVO;

		CGameProxy.Instance.GetCharacterSkillListFinish -= GetCharacterSkillListFinishHandler;

		Debug.Log( "GetCharacterSkillListFinishHandler : " + charcVO.characterName);

		Transform root = m_trnfRoot.Find( "PanelCharacter");
		
		// character
		Transform trnfPos = GameObject.Find( "Pos1").transform;
		// Removes the previously shown model while keeping Pos1's first child.
		if( trnfPos.childCount > 1){
			Destroy( trnfPos.GetChild( 1).gameObject);
		}
		
		Transform trnfChrc = Instantiate( charcVO.CharacterPrefab2, trnfPos.position, trnfPos.rotation) as Transform;
		trnfChrc.parent = trnfPos;
		
		Animator anim = trnfChrc.GetComponent<Animator> ();
		anim.SetBool( "IsReady", false);
		
		// character information
		BoxCollider collider = trnfChrc.GetComponent<BoxCollider> ();
		// Widens the collider to 3 on x and z, keeping its height, which enlarges the raycast
		// target used for dragging.
		collider.size = new Vector3 ( 3f, collider.size.y, 3f);
		
		Transform trnfBg = root.Find ("HeroBg");
		trnfBg.Find ("Nm").GetComponent<UILabel>().text = "     [E59909]Lv30[-] " + charcVO.characterName;
		trnfBg.Find ("Nm/Attr").GetComponent<UISprite>().spriteName = "attr_" + charcVO.attributeType;
		
		TweenAlpha ta = trnfBg.GetComponent<TweenAlpha> ();
		ta.ResetToBeginning ();
		ta.enabled = true;
		
		for (int i=0; i < 7; i++) {
			Transform trnfS = trnfBg.Find ( "S" + (i + 1));
			
			if( i == 0){
				UIAnchor anchor = trnfS.GetComponent<UIAnchor>();
				
				// Shifts the first star left by 0.043 for each star beyond one. A maxEnchant of 5
				// gives -0.172.
				anchor.relativeOffset.x = ( charcVO.maxEnchant-1) * ( -0.043f);
			}
			
			if( i < charcVO.maxEnchant){
				trnfS.gameObject.SetActive (true);
			}else{
				trnfS.gameObject.SetActive (false);
			}
		}

		// With L = 30 + 2*maxEnchant + 0.5 and F = 0.7 + 0.3*L, shown attack and defence are
		// base*F. For maxEnchant 5, L = 40.5 and F = 12.85, so an attack of 100 shows "1,285".
		root.Find ("Ap/Label").GetComponent<UILabel> ().text = (charcVO.attackPoint * ( 0.7f + 0.3f * ((float)30 + ( 2 * charcVO.maxEnchant + 0.5f) ))).ToString ("###,##0");
		root.Find ("Dp/Label").GetComponent<UILabel> ().text = (charcVO.defencePoint * ( 0.7f + 0.3f * ((float)30 + ( 2 * charcVO.maxEnchant + 0.5f) ))).ToString ("###,##0");
		// HP = hp*L*F*(dp + 8m) / (8m*L + dp*F), with m = maxEnchant. For hp 100, dp 100 and m 5,
		// that is 7,285,950 / 2905 ≈ 2508, shown "2,508".
		root.Find ("Hp/Label").GetComponent<UILabel> ().text = (charcVO.healthPoint * ((float)30 + ( 2 * charcVO.maxEnchant + 0.5f)) * ( 0.7f + 0.3f * ((float)30 + ( 2 * charcVO.maxEnchant + 0.5f) )) * ( charcVO.defencePoint + 8 * charcVO.maxEnchant)
		                                                         / ( 8 * charcVO.maxEnchant * ((float)30 + ( 2 * charcVO.maxEnchant + 0.5f)) + charcVO.defencePoint * ( 0.7f + 0.3f * ((float)30 + ( 2 * charcVO.maxEnchant + 0.5f) )))).ToString ("###,##0");
		
		// Fills up to three slots. The first skill starts selected with its arrow and description,
		// and unused slots are hidden.
		for (int i=0; i < 3; i++) {
			Transform trnfSkill = root.Find ("Skill" + (i+1));
			if( i < charcVO.SkillList.Count){
				trnfSkill.gameObject.SetActive( true);
				trnfSkill.Find ("Skill").GetComponent<UISprite> ().spriteName = charcVO.SkillList[i].skillImage;
				trnfSkill.Find ("Label").GetComponent<UILabel> ().text = charcVO.SkillList[i].skillName;

				if( i == 0){
					trnfSkill.Find ("Arr").gameObject.SetActive( true);
					root.Find ("Des/Label").GetComponent<UILabel>().text = charcVO.SkillList[i].Description;
				} else {
					trnfSkill.Find ("Arr").gameObject.SetActive( false);
				}
			}else{
				trnfSkill.gameObject.SetActive( false);
			}
		}
		
		root.gameObject.SetActive (true);

		// The 3D model is rendered only while this camera is on, and CloseCharacterInfo turns it
		// off again.
		Camera cmC = GameObject.Find ("Main Camera").camera;
		cmC.enabled = true;
	}

	public void CloseCharacterInfo(){
		
		m_trnfRoot.Find ("PanelCharacter").gameObject.SetActive (false);

		Camera cmC = GameObject.Find ("Main Camera").camera;
		cmC.enabled = false;

		Transform trnfPos = GameObject.Find( "Pos1").transform;
		if( trnfPos.childCount > 1){
			Destroy( trnfPos.GetChild( 1).gameObject);
		}

		m_nScene = 0;
	}

	public void ClickSkill()
	{
		// Button names are "Skill" plus a number, so "Skill2" gives index 1. Only the skills this
		// character has are updated.
		int skillNo = int.Parse (UIEventTrigger.current.name.Substring (5)) - 1;
		
		Transform objCharc = m_trnfRoot.Find ("PanelCharacter");
		for (int i=0; i < m_charcVO.SkillList.Count; i++) {
			Transform trnfSkill = objCharc.Find ("Skill" + (i+1));
			
			if( i == skillNo){
				trnfSkill.Find ("Arr").gameObject.SetActive( true);
				objCharc.Find ("Des/Label").GetComponent<UILabel>().text = m_charcVO.SkillList[i].Description;
			} else {
				trnfSkill.Find ("Arr").gameObject.SetActive( false);
			}
		}
	}

	/// <summary>
	/// Styles a list cell with the character's sprite, stars and a level badge. Its parent must
	/// have a UISprite and a "Dim" child.
	/// </summary>
	private void DisplayCharacter(Transform trnfCharc, CCharacterVO charcVO) {
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		
		UISprite charc = trnfCharc.GetComponent<UISprite>();
		charc.atlas = m_uiAtlas;
		charc.spriteName = charcVO.imageName;
		
		trnfCharc.Find ("New").gameObject.SetActive (false);

		trnfCharc.Find ("Lv").GetComponent<UILabel> ().gameObject.SetActive (false);
		for (int i=0; i < 7; i++) {
			Transform trnfS = trnfCharc.Find ("S" + (i+1));
			
			if( i < charcVO.maxEnchant){
				trnfS.gameObject.SetActive (true);
				
				UISprite s = trnfS.GetComponent<UISprite>();
				s.spriteName = "ico_star";
			}else{
				trnfS.gameObject.SetActive (false);
			}
		}
		
		// Unowned characters get their cell dimmed and no badge. Owned ones show "lv50" at Hero
		// 50, "lv30" from 30 to 49, and no badge below 30.
		if ( charcVO.IsOwn == true) {
			trnfCharc.parent.Find ( "Dim").gameObject.SetActive ( false);
			if ( charcVO.Hero >= 30) {
				if(charcVO.Hero == 50){
					trnfCharc.Find ( "LvMx").GetComponent<UISprite> ().spriteName = "lv50";
				} else {
					trnfCharc.Find ( "LvMx").GetComponent<UISprite> ().spriteName = "lv30";
				}
				trnfCharc.Find ( "LvMx").gameObject.SetActive ( true);
			} else {
				trnfCharc.Find ( "LvMx").gameObject.SetActive ( false);
			}	
		} else {
			trnfCharc.parent.Find ( "Dim").gameObject.SetActive ( true);
			trnfCharc.Find ( "LvMx").gameObject.SetActive ( false);
		}
	}

	/// <summary>
	/// Shows PanelAlert with the given text until CloseAlert hides it.
	/// </summary>
	public void Alert( string sMsg) {

		Debug.Log( "Alert : " + sMsg);
		
		Transform trnfAlert = m_trnfRoot.Find( "PanelAlert");
		trnfAlert.gameObject.SetActive( true);
		
		UILabel lblMsg = trnfAlert.Find( "Bg/Sprite/Label").GetComponent< UILabel>();
		lblMsg.text = sMsg;
	}
	
	public void CloseAlert() {
		
		Transform trnfAlert = m_trnfRoot.Find( "PanelAlert");
		trnfAlert.gameObject.SetActive( false);
	}

	/////////////////////////
	///  From Callback Event
	/////////////////////////// 


	private void UpdateResourceHandler()
	{
		// Refreshes the top bar, with wing count as current/max plus its timer text and gold and
		// diamonds with thousands separators.
		m_trnfTopUI.Find ("Wing/Label").GetComponent<UILabel> ().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find ("Wing/Label2").GetComponent<UILabel> ().text = CGameProxy.Instance.WingSec;
		m_trnfTopUI.Find ("Gold/Label").GetComponent<UILabel> ().text = CGameProxy.Instance.CurrentGold.ToString ("###,##0");
		m_trnfTopUI.Find ("Diamond/Label").GetComponent<UILabel> ().text = CGameProxy.Instance.CurrentDiamond.ToString ("###,##0");
	}

	private void UpdateMessageHandler( string sCnts)
	{
		m_trnfRoot.Find ("PanelMessage/Message/Label").GetComponent<UILabel> ().text = sCnts;
		m_trnfRoot.Find ("PanelMessage/Message").gameObject.SetActive ( true);
	}

	private void UpdatePostBoxHandler(bool bNew) {
		
		m_trnfRoot.Find ("PanelWindow/TopUI/Postbox/New").gameObject.SetActive (bNew);
	}


	public void GoHome() {

		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync( "main");
	}
	
	public void GoPost() {
		m_nScene = 99;
		
		// save before scene
		CGameProxy.Instance.PreviousSceneName = "illu";

		CGameProxy.Instance.ExeLoadLevelAsync( "post");
	}

	public void GoShopWing() {

		m_nScene = 99;
		// Passes "illu", the same scene name GoPost stores, as this screen's name.
		CGameProxy.Instance.GoShopWing ( "illu");
	}
	
	public void GoShopGold() {

		m_nScene = 99;
		CGameProxy.Instance.GoShopGold ( "illu");
	}
	
	public void GoShopDiamond() {

		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond ( "illu");
	}

}
