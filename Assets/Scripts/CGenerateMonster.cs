/*
 * Spawns a group of monsters once when something whose root is tagged "Player" enters this
 * trigger. Start loads the spawn effect, sound and monster prefab; MonsterList must be set before
 * the trigger fires. Each spawn gets its CMonsterVO, a short-lived effect and a shifted position,
 * then the player is notified and the spawner destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGenerateMonster : MonoBehaviour {

	private CPlayer				m_player;

	private Transform			m_trnfEff;
	private AudioClip			m_au;

	private Transform			m_trnfMonPrf;

	// monster List
	private List< CMonsterVO>	m_monList;

	// asset bundle of character
	private AssetBundle			m_bundle;

	public List< CMonsterVO> MonsterList {
		set { this.m_monList = value; }
	}
	
	// Use this for initialization
	void Start () {

		m_player = GameObject.Find ("Player").GetComponent<CPlayer> ();

		m_trnfEff = CGameProxy.Instance.GetAssetBundle ("Effects001.unity3d").Load ("rpmfx_buff01_red", typeof(Transform)) as Transform;
		m_au = CGameProxy.Instance.GetAssetBundle ("Sounds001.unity3d").Load ("effect_01_regen", typeof(AudioClip)) as AudioClip;

		m_bundle = CGameProxy.Instance.GetAssetBundle ("Characters001.unity3d");

		// Monster
		m_trnfMonPrf = Resources.Load ("Monster", typeof(Transform)) as Transform;
	}

	void OnTriggerEnter(Collider other) {

		if ( other.transform.root.tag == "Player") {	// caution!! --> "Layer" --> "Tag"


			// monster generate
			
			
			// collider disable
			this.GetComponent <BoxCollider>().enabled = false;
			
			for( int i=0; i < m_monList.Count; i++){
				
				// offset
				this.transform.Translate(Vector3.right * 3f, Space.Self);
				
				// each monster infomation
				CMonsterVO mVO = m_monList[ i];
				mVO.Position = this.transform.position;
				mVO.Rotation = new Vector3( 0f, 180f, 0f);

				// Spawn height is fixed at 2.8, whatever the spawner's y is.
				Transform trnfMon = Instantiate( m_trnfMonPrf, new Vector3( this.transform.position.x, 2.8f ,this.transform.position.z), Quaternion.identity) as Transform;
				CMonster monster = trnfMon.GetComponent< CMonster>();
				monster.Monster = mVO;

				// monster effect
				Transform trnfEffObj = Instantiate( m_trnfEff, trnfMon.position, Quaternion.identity) as Transform;
				// The effect object is removed 2 seconds after it appears.
				Destroy( trnfEffObj.gameObject, 2f);

			}
			
			AudioSource.PlayClipAtPoint( m_au, this.transform.position);

			// send message to controller
			m_player.NotifyGeneratedMonster();

			Destroy( this.gameObject);
		}
	}



}
