/*
 * Drives a dropped pickup (gold, fragment or key). It waits on the ground for a short random
 * delay, then flies to the player and is collected on contact. Start picks a pickup sound from the
 * object's name and finds the Player-tagged object. Update starts the DeleteCoin coroutine after
 * 0.8 s, and that coroutine turns on homing movement. OnTriggerEnter accepts the pickup only while
 * homing, reports it to the player, plays the sound and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class CGoldController : MonoBehaviour {

	private Transform			m_trnfDthEffPrf;
	/// <summary>
	/// Set inside DeleteCoin before its first yield, so Update starts the coroutine only once.
	/// </summary>
	private bool				m_bStart = false;
			
	private float				m_fTime;
	private CPlayer				m_player;
	private AudioClip			m_auSnd;
	
	// variable for gold animation
	private GameObject			m_gmObj;
	private float				m_fInitSpeed = 25f;
	private float				m_fA = 1f;
	private bool				m_bMove;
	private float				m_fAccTm;

	private int					m_nCnt;

	////////////////////////////////////////////////
	// public variable
	////////////////////////////////////////////////
	public int Count {
		get{ return m_nCnt;}
		set{ this.m_nCnt = value;}
	}
	
	// Use this for initialization
	void Start () {

		AssetBundle abEffects001 = CGameProxy.Instance.GetAssetBundle ("Effects001.unity3d");
		AssetBundle abSounds001 = CGameProxy.Instance.GetAssetBundle ("Sounds001.unity3d");

		switch (transform.name) {
			case "SmallGold":{
				m_auSnd = abSounds001.Load ("001_dg_goldget_003", typeof(AudioClip)) as AudioClip;
			}
			break;
			case "LargeGold":{
				m_auSnd = abSounds001.Load ("001_dg_goldget_003", typeof(AudioClip)) as AudioClip;
			}
			break;
			case "MagicFrag":{
				m_auSnd = abSounds001.Load ("001_dg_jeweldrop_001", typeof(AudioClip)) as AudioClip;
			}
			break;
			case "GoldKey":{
				m_auSnd = abSounds001.Load ("001_dg_keydrop_001", typeof(AudioClip)) as AudioClip;
			}
			break;

			case "SilverKey":{
				m_auSnd = abSounds001.Load ("001_dg_keydrop_001", typeof(AudioClip)) as AudioClip;
			}
			break;

			case "BronzeKey":{
				m_auSnd = abSounds001.Load ("001_dg_keydrop_001", typeof(AudioClip)) as AudioClip;
			}
			break;
		}

		m_gmObj = GameObject.FindWithTag ("Player");
	}
	
	// Update is called once per frame
	void Update () {
		m_fTime += Time.deltaTime;

		if( m_bStart == false && m_fTime >= 0.8f){
			StartCoroutine( "DeleteCoin");
		}

		if( m_bMove == true){
			m_fAccTm += Time.deltaTime;
			// The speed compounds with elapsed homing time. With frames of 0.02 s, m_fA goes 1 →
			// 25.02 → 25 + 25.02*0.04 ≈ 26.0, and it grows ever faster once m_fAccTm passes 1.
			m_fA = m_fInitSpeed + m_fA * m_fAccTm;

			Vector3 vPos = m_gmObj.transform.position;
			// Aims 1.5 units above the player's pivot and moves along the normalized direction, so
			// only m_fA sets the speed.
			transform.position += ( new Vector3(vPos.x , vPos.y + 1.5f, vPos.z) - transform.position).normalized * m_fA * Time.deltaTime;
		}
	}

	IEnumerator DeleteCoin() {

		m_bStart = true;
		float fRnd = Random.Range( 0.4f, 0.45f);
		yield return new WaitForSeconds( fRnd);

		m_bMove = true;

		// Physics stops pushing the pickup and the collider becomes a trigger, so moving the
		// transform directly works and OnTriggerEnter fires on contact.
		transform.rigidbody.isKinematic = true;
		transform.GetComponent<BoxCollider>().isTrigger = true;
		
		transform.GetChild(0).GetChild(0).gameObject.SetActive( true);

	}

	void OnTriggerEnter(Collider other) {
		if ( other.transform.root.tag == "Player" && m_bMove == true) {	// caution!! --> "Layer" --> "Tag"
			// The payload is "name:count", for example "SmallGold:50".
			m_gmObj.SendMessage( "DiaplayReceiveItemEffect", transform.name + ":" + m_nCnt);
			
			// Cleared first so a second trigger during the 1 s destroy delay is ignored.
			m_bMove = false;
			m_gmObj.audio.PlayOneShot( m_auSnd);

			// meshrenderer de-activate
			transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
			
			// destroy coin
			Destroy( this.gameObject, 1f);
		}
	}
}
