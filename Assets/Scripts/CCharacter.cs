using UnityEngine;

/// <summary>
/// Every handler is an empty virtual, so subclasses override only the events they use.
/// </summary>
public class CCharacter : MonoBehaviour {

	/// <summary>
	/// 사운드 출력핸들러
	/// </summary>
	public virtual void PlaySoundHandler(int nSnd){}
	
	/// <summary>
	/// 애니메이션종료핸들러
	/// </summary>
	public virtual void AnimationEndHandler(string sAni){}
	
	/// <summary>
	/// Skill애니메이션종료핸들러
	/// </summary>
	public virtual void SkillAttackHandler(){}
	
	/// <summary>
	/// 애니메이션이펙트핸들러
	/// </summary>
	public virtual void AnimationEffectHandler(int nEff){}

	/// <summary>
	/// 공격핸들러
	/// </summary>
	public virtual void AttackHandler(){}

}
