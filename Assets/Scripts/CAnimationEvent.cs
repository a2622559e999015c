/*
 * Receives animation event calls on a model and forwards each one to the CCharacter component on
 * its parent. Start picks the component type from the first three letters of the parent's name,
 * trying a second type where one prefix covers two kinds.
 */
using UnityEngine;

public class CAnimationEvent : MonoBehaviour {
	private CCharacter m_charc;

	void Start () {
		if (transform.parent.gameObject.name.Substring (0, 3) == "Pla") {
			m_charc = transform.parent.gameObject.GetComponent<CPlayer>();
			if (m_charc == null) m_charc = transform.parent.gameObject.GetComponent<CTutoPlayer>();
		}
		else if (transform.parent.gameObject.name.Substring (0, 3) == "Mon") {
			m_charc = transform.parent.gameObject.GetComponent<CMonster>();
		}
		else if (transform.parent.gameObject.name.Substring (0, 3) == "PVP") {
			m_charc = transform.parent.gameObject.GetComponent<CPVPPlayer>();
			if (m_charc == null) m_charc = transform.parent.gameObject.GetComponent<CPVPEnemy>();
		}
		else if (transform.parent.gameObject.name.Substring (0, 3) == "Fre") {
			m_charc = transform.parent.gameObject.GetComponent<CFreePlayer>();
			if (m_charc == null) m_charc = transform.parent.gameObject.GetComponent<CFreeMonster>();
		}
		else if (transform.parent.gameObject.name.Substring (0, 3) == "Tut") {
			m_charc = transform.parent.gameObject.GetComponent<CTutoMonster>();
		}
		else {
			m_charc = transform.parent.gameObject.GetComponent<CSummon>();
		}
	}

	/// <summary>
	/// Each forwarder checks for null, so events that arrive before Start, or on a parent with no
	/// matching component, are ignored.
	/// </summary>
	public void OnPlaySound(int nSnd){
		if (m_charc != null) {
			m_charc.PlaySoundHandler (nSnd);
		}
	}

	public void OnAnimationEnd(string sAni){
		if (m_charc != null) {
			m_charc.AnimationEndHandler(sAni);
		}
	}

	public void OnSkillAttack(){
		if (m_charc != null) {
			m_charc.SkillAttackHandler ();
		}
	}

	public void OnAnimationEffect(int nEff){
		if (m_charc != null) {
			m_charc.AnimationEffectHandler (nEff);
		}
	}

	public void OnAttack(){
		if (m_charc != null) {
			m_charc.AttackHandler();
		}
	}
}
