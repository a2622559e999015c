/*
 * Pairs a scene GameObject with a CSkillVO as one value.
 */
using UnityEngine;

/// <summary>
/// Copying this struct copies both references, not the objects.
/// </summary>
public struct SkillAttackObject{
	public GameObject gmObject;
	public CSkillVO skillVO;
	public SkillAttackObject(GameObject gmObj, CSkillVO sklVO) {
		this.gmObject = gmObj;
		this.skillVO = sklVO;
	}
}
