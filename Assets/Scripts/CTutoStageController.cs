/*
 * Runs a numbered tutorial as a linear sequence of steps. Each call to ProcessTutorial increments
 * the step counter and runs that step's action, such as showing a message, spawning monsters,
 * moving the player or playing the completion sound. Steps advance from CTutoUIController, which
 * also reads Step back to time its continue button, or from world taps caught in Update, some of
 * which count only at certain steps. Start caches the UI controller, player, prefabs and clips the
 * steps use, so it must run before any step.
 */
using UnityEngine;
using System.Collections;

public class CTutoStageController : MonoBehaviour {

	/// <summary>
	/// CTutoUIController reads this to treat step 13 differently.
	/// </summary>
	public int Step
	{
		get { return m_nStep; }
	}

	void Start () {
		
		m_uiCtrl = GameObject.Find("UI Root").GetComponent<CTutoUIController>();
		
		m_player = GameObject.FindWithTag("Player").GetComponent<CTutoPlayer>();
		
		m_trnfMonPrf = Resources.Load("TutoMonster", typeof(Transform)) as Transform;
		
		m_trnfEffPrf = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d").Load("rpmfx_buff01_red", typeof(Transform)) as Transform;
		
		AssetBundle assetBundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		
		m_auCmpl = assetBundle.Load("001_tutorial_complite_001", typeof(AudioClip)) as AudioClip;
		
		GameObject.Find("GameController").audio.clip = assetBundle.Load("001_tutorial_bg_001", typeof(AudioClip)) as AudioClip;
		GameObject.Find("GameController").audio.Play();
	}

	void Update () {
	
		// Only a left-button release that is not over an NGUI widget counts as a world tap, and
		// the ray reaches at most 100 units.
		if (Input.GetMouseButtonUp(0)) {
			if (UICamera.hoveredObject != null) {
				return;
			}
			
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 100f)) {
				// Arrow1 taps advance at any step, but DisplayArrow shows it only from step 4
				// until step 5 hides it, so the tap normally takes step 4 to 5, which walks the
				// player.
				if (hit.collider.transform.parent.name == "Arrow1") {
					ProcessTutorial();
				}
				else if (hit.collider.transform.parent.name == "Arrow2") {
					Debug.Log("hit.collider.transform.parent.name : " + m_nStep);
					// DisplayPortal shows Arrow2 at step 24; tapping it then runs step 25, which
					// walks the player to the portal.
					if (m_nStep == 24) {
						ProcessTutorial();
					}
				}
				else if (hit.collider.transform.parent.tag == "Monster") {
					// Monster taps count only at step 7, after the first monster has spawned; step
					// 8 hides its arrow and attacks.
					if (m_nStep == 7) {
						ProcessTutorial();
					}
				}
				Debug.Log("hit.collider.name : " + hit.collider.name);
			}
		}
	}
	
	/// <summary>
	/// The counter is incremented before the switch, so the first call runs case 1 and step 0 has
	/// no action; calls past step 26 change only the counter.
	/// </summary>
	public void ProcessTutorial()
	{
		m_nStep++;
		switch (m_nStep) {
		case 1:
			m_uiCtrl.DisplayMessage("[6A3409]Hi there! I am Batty, your game guide. Welcome to the world of [E50000]FLYFF All Stars[-]!");
			break;
		case 2:
			m_uiCtrl.DisplayMessage("[6A3409]I will teach you the [E50000]basics[-]. Please follow my instructions!");
			break;
		case 3:
			m_uiCtrl.DisplayMessage("[6A3409]Shall we [E50000]move[-] first? Tap the place you want to move to.");
			break;
		case 4:
			m_uiCtrl.DisplayTopMessage("Tap the place indicated.", true);
			DisplayArrow();
			break;
		case 5:
			DisplayArrow();
			m_player.MoveTo(new Vector3(68.12373f, 2.8f, 44.08268f));
			break;
		case 6:
			m_uiCtrl.DisplayMessage("[6A3409]A monster! [E50000]Tap[-] it to attack. Try it now!");
			break;
		case 7:
			GenerateMonster(100114, new Vector3(71.05872f, 2.8f, 52.18506f));
			m_uiCtrl.DisplayTopMessage("Tap the monster to attack.", true);
			DisplayArrow();
			break;
		case 8:
			DisplayArrow();
			m_player.AttackMonster();
			break;
		case 9:
			FinishMission();
			break;
		case 10:
			m_uiCtrl.DisplayMessage("[6A3409]Tap the [E50000]normal attack button[-] below to target the nearest monster and attack it. Try it now.");
			break;
		case 11:
			m_uiCtrl.DisplayTopMessage("Tap the normal attack button to attack the monsters.", true);
			
			GenerateMonsters();
			
			m_uiCtrl.DisplayAttack();
			break;
		case 12:
			// StartAttack advances to step 13 on its own after three seconds.
			StartCoroutine("StartAttack");
			break;
		case 13:
			// Time.timeScale is 0 here, so DisplayMessage shows this message's button at once.
			m_uiCtrl.DisplayTopMessage(string.Empty, false);
			m_uiCtrl.DisplayMessage("[6A3409]Oh no, there are too many of them. Let's use the hero's powerful [E50000]skill[-].");
			break;
		case 14:
			m_uiCtrl.DisplayUseSkill();
			m_uiCtrl.DisplayTopMessage("Tap the skill button.", true);
			break;
		case 15:
			// Ends the time freeze that StartAttack began.
			UseSkill();
			break;
		case 16:
			FinishMission();
			break;
		case 17:
			m_uiCtrl.DisplayMessage("[6A3409]Great job! If the control is too difficult, just tap the big [E50000]easy button[-] at the bottom of the screen.");
			m_uiCtrl.DisplayOnButton(true);
			break;
		case 18:
			m_uiCtrl.DisplayOnButton(false);
			m_uiCtrl.DisplayMessage("[6A3409]The combat training is over. Shall we revise the basics one more time?");
			break;
		case 19:
			m_uiCtrl.DisplayOnButton(false);
			m_uiCtrl.DisplayMessage("[E50000]Tag[-] [6A3409]with other heroes so the wounded hero can heal over time.");
			break;
		case 20:
			m_uiCtrl.DisplayTopMessage("Tap to tag with another hero.", true);
			m_uiCtrl.DisplayHeroes();
			break;
		case 21:
			m_player.ChangeCharacterHandler();
			break;
		case 22:
			FinishMission();
			break;
		case 23:
			m_uiCtrl.DisplayMessage("[6A3409]Well Done! It's the time to get real now. Let's get into that [E50000]portal[-].");
			break;
		case 24:
			m_uiCtrl.DisplayPortal();
			m_uiCtrl.DisplayTopMessage("Enter the portal,", true);
			break;
		case 25:
			m_player.MoveTo(new Vector3(79.52661f, 2.8f, 71.44942f));
			break;
		case 26:
			CGameProxy.Instance.GetDungeonStageList2(0, 1);
			break;
		}
	}
	
	/// <summary>
	/// Arrow1 goes on at step 4 and off at 5; Arrow3 goes on at 7 and off at 8; other steps leave
	/// the arrows alone.
	/// </summary>
	void DisplayArrow()
	{
		if (m_nStep == 4) {
			GameObject.Find ("Stage").transform.Find("Arrow1").gameObject.SetActive(true);
		}
		else if (m_nStep == 5) {
			GameObject.Find ("Stage").transform.Find ("Arrow1").gameObject.SetActive (false);
		}
		else if (m_nStep == 7) {
			GameObject.Find ("Stage").transform.Find ("Arrow3").gameObject.SetActive (true);
		}
		else if (m_nStep == 8) {
			GameObject.Find ("Stage").transform.Find ("Arrow3").gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// Used at steps 9, 16 and 22 to show the complete banner and play the clip once through the
	/// main camera's AudioSource.
	/// </summary>
	public void FinishMission()
	{
		m_uiCtrl.FinishMission();
		
		Camera.main.audio.PlayOneShot(m_auCmpl);
	}
	
	/// <summary>
	/// Takes a clone of the monster data for nMonCd and gives it position v3. It then puts a spawn
	/// effect there, removed after three seconds, and binds the data to a new tutorial monster
	/// instance.
	/// </summary>
	void GenerateMonster(int nMonCd, Vector3 v3) {
		CMonsterVO monsterVO = CGameProxy.Instance.GetMonster(nMonCd).Clone();
		monsterVO.Position = v3;
		
		Transform trnfEff = Instantiate(m_trnfEffPrf, monsterVO.Position, Quaternion.identity) as Transform;
		Destroy(trnfEff.gameObject, 3.0f);
		
		Transform trnfMonster = Instantiate(m_trnfMonPrf, monsterVO.Position, Quaternion.identity) as Transform;
		
		CTutoMonster tutoMonster = trnfMonster.GetComponent<CTutoMonster>();
		tutoMonster.Monster = monsterVO;
	}
	/// <summary>
	/// Spawns the four monsters for step 11, three of which share one code.
	/// </summary>
	void GenerateMonsters() {
		GenerateMonster(100115, new Vector3(77.1033f, 2.8f, 65.84565f));
		GenerateMonster(100116, new Vector3(75.84139f, 2.8f, 70.44402f));
		GenerateMonster(100116, new Vector3(79.10152f, 2.8f, 69.81888f));
		GenerateMonster(100116, new Vector3(81.43213f, 2.8f, 67.3773f));
	}
	
	IEnumerator StartAttack() {
		m_player.AttackMonster();
		
		// WaitForSeconds counts scaled time, so time must not be frozen before this wait ends.
		yield return new WaitForSeconds(3);
		
		// Pauses the fight until UseSkill restores normal time at step 15.
		Time.timeScale = 0;
		
		ProcessTutorial();
	}
	
	public void UseSkill() {
		Time.timeScale = 1.0f;
		
		m_player.UseSkillHandler();
	}
	
	int m_nStep;
	
	CTutoUIController m_uiCtrl;
	
	CTutoPlayer m_player;
	
	Transform m_trnfMonPrf;
	
	Transform m_trnfEffPrf;
	
	AudioClip m_auCmpl;
}
