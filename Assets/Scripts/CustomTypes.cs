/*
 * Two value structs carry hit data. SkillDamage holds a skill number, its CSkillVO and target and
 * player flags; Damage holds an amount and a player flag.
 */
using UnityEngine;

public struct SkillDamage
{
    public int skillNo;
    public CSkillVO skillVO;
    public bool isTarget;
    public bool isPlayer;

    public SkillDamage(int nSk, CSkillVO sklVO, bool bTar, bool bPlayer)
    {
        skillNo = nSk;
        skillVO = sklVO;
        isTarget = bTar;
        isPlayer = bPlayer;
    }
}

public struct Damage {
    public float damage;

    public bool isPlayer;

    public Damage(float fDmg, bool bPlayer)
    {
        damage = fDmg;

        isPlayer = bPlayer;
    }
}
