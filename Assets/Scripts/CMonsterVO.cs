/*
 * Holds one monster's spawn data and live combat state, layering level, per-monster ratios and
 * buffs over a character record to derive attack, defence, health and speed. Most presentation
 * getters pass straight through to that character record, while current health, buffs and debuffs
 * are kept here. Each constructor copies its arguments, optionally initialises the character
 * record, fills current health to the derived maximum and rolls a move-speed ratio by monster
 * type. Clone builds a new instance from the same field values and the same character record;
 * Reset refills health and clears buffs, and Init performs deferred initialisation at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMonsterVO {

	// 몬스터 코드
	private int m_nMonCd;

	// 경험치
	private int m_nExpr;

	// 레벨
	private int m_nLvl;

	// 몬스터 타입
	private string m_sMonTyp;

	// 스케일
	private float m_fScale;

	// 획득 최소 골드
	private int m_nMinGd;

	// 획득 최대 골드
	private int m_nMaxGd;

	// 위치 벡터
	private Vector3	m_v3Pos;

	// 회전 벡터
	private Vector3 m_v3Rot;

	// 캐릭터 VO
	private CCharacterVO m_charVO;

	// 현재 체력
	private float m_fCurHthPt;

	// 공격력 비율
	private float m_fAtkRatio;

	// 방어력 비율
	private float m_fDefRatio;

	// 체력 비율
	private float m_fHthRatio;

	// 버프 방어력
	private float m_fBuffDef;

	// 버프 공격력
	private float m_fBuffAtk;

	// 버프 공격속도
	private float m_fBuffAtkSpd;

	// 버프 치명타 공격
	private float m_fBuffCrt;

	// 감소 버프 공격력
	private float m_fDebuffAtk;

	// 감소 버프 방어력
	private float m_fDebuffDef;

	// 감소 버프 공격속도
	private float m_fDebuffAtkSpd;

	// 이동 속도 비율
	private float m_fMvSpdRatio = 0.5f;

	// 선택된 스킬 Index
	private int m_nSelIdx;

	// 초기화 여부
	private bool m_bInit;

	// 생성자
	public CMonsterVO(int nMonCd, int nExpr, int nLvl, string sMonTyp, float fScale, int nMinGd, int nMaxGd, float fAtkRatio, float fDefRatio, float fHthRatio, CCharacterVO charVO) {
		m_nMonCd = nMonCd;
		m_nExpr = nExpr;
		m_nLvl = nLvl;
		m_sMonTyp = sMonTyp;
		m_fScale = fScale;
		m_nMinGd = nMinGd;
		m_nMaxGd = nMaxGd;
		m_fAtkRatio = fAtkRatio;
		m_fDefRatio = fDefRatio;
		m_fHthRatio = fHthRatio;
		m_charVO = charVO;
		m_bInit = true;

		// The character record is initialised before HealthPoint is read below, so starting health
		// is computed from the state Init leaves behind.
		m_charVO.Init();

		// Current health starts at the full derived maximum for this level and health ratio.
		m_fCurHthPt = this.HealthPoint;

		// The field's 0.5 default is always replaced here: type "B" rolls between 0.5 and 0.6,
		// type "D" is fixed at 0.6, and any other type rolls between 0.8 and 1.2; with a character
		// moveSpeed of 4, a "D" monster moves at 2.4.
		if (m_sMonTyp == "B") m_fMvSpdRatio = Random.Range(0.5f, 0.6f);
		else if (m_sMonTyp == "D") m_fMvSpdRatio = 0.6f;
		else m_fMvSpdRatio = Random.Range(0.8f, 1.2f);
	}

	// 생성자
	public CMonsterVO(int nMonCd, int nExpr, int nLvl, string sMonTyp, float fScale, int nMinGd, int nMaxGd, float fAtkRatio, float fDefRatio, float fHthRatio, CCharacterVO charVO, bool bInit) {
		m_nMonCd = nMonCd;
		m_nExpr = nExpr;
		m_nLvl = nLvl;
		m_sMonTyp = sMonTyp;
		m_fScale = fScale;
		m_nMinGd = nMinGd;
		m_nMaxGd = nMaxGd;
		m_fAtkRatio = fAtkRatio;
		m_fDefRatio = fDefRatio;
		m_fHthRatio = fHthRatio;
		m_charVO = charVO;
		m_bInit = bInit;

		// With bInit false the character record is left uninitialised until Init is called, but
		// current health is still computed below from its present values.
		if (m_bInit) m_charVO.Init();

		m_fCurHthPt = this.HealthPoint;

		if (m_sMonTyp == "B") m_fMvSpdRatio = Random.Range(0.5f, 0.6f);
		else if (m_sMonTyp == "D") m_fMvSpdRatio = 0.6f;
		else m_fMvSpdRatio = Random.Range(0.8f, 1.2f);
	}
    
    public int AttributeType
    {
        get
        {
            return m_charVO.attributeType;
        }
    }

	/// <summary>
	/// Kept only on this object, unlike SelectedSkillIndex, which reads and writes the character
	/// record.
	/// </summary>
	public int SelectIndex {
		get {
			return m_nSelIdx;
		}
		set {
			m_nSelIdx = value;
		}
	}

	public float BuffCritical {
		get {
			return m_fBuffCrt;
		}
		set {
			m_fBuffCrt = value;
		}
	}

	public float DebuffAttack {
		get {
			return m_fDebuffAtk;
		}
		set {
			m_fDebuffAtk = value;
		}
	}

	public float DebuffDefense {
		get {
			return m_fDebuffDef;
		}
		set {
			m_fDebuffDef = value;
		}
	}

	public float DebuffAttackSpeed {
		get {
			return m_fDebuffAtkSpd;
		}
		set {
			m_fDebuffAtkSpd = value;
		}
	}

	/// <summary>
	/// Adds only the critical buff; no debuff term lowers this value.
	/// </summary>
	public float CriticalRatio {
		get {
			return m_charVO.criticalRatio + m_fBuffCrt;
		}
	}

	public float MoveSpeedRatio {
		get {
			return m_fMvSpdRatio;
		}
	}

	public string ModelName {
		get {
			return m_charVO.modelName;
		}
	}

	public int MaxEnchant {
		get {
			return m_charVO.maxEnchant;
		}
	}

	/// <summary>
	/// Write-only; the value is read back only through TotalBuffAttackSpeed.
	/// </summary>
	public float BuffAttackSpeed {
		set {
			m_fBuffAtkSpd = value;
		}
	}

	public int Level {
		get {
			return m_nLvl;
		}
	}

	public float BuffAttack {	
		get {
			return m_fBuffAtk;
		}
		set {
			m_fBuffAtk = value;
		}
	}

	/// <summary>
	/// Each total is buff minus debuff, used as a fraction in a (1 + total) multiplier: a buff of
	/// 0.2 and a debuff of 0.1 scale a stat by 1.1.
	/// </summary>
	public float TotalBuffAttack {
		get {
			return m_fBuffAtk - m_fDebuffAtk;
		}
	}

	public float TotalBuffDefence {
		get {
			return m_fBuffDef - m_fDebuffDef;
		}
	}

	public float TotalBuffAttackSpeed {
		get {
			return m_fBuffAtkSpd - m_fDebuffAtkSpd;
		}
	}

	public float Scale {
		get {
			return m_fScale;
		}
	}

	// 캐릭터 VO
	public CCharacterVO CharacterVO {
		get {
			return m_charVO;
		}
	}
	
	// 캐릭터 번호
	public int CharacterNo {
		get {
			return m_charVO.CharacterNo;
		}
	}
	
	// 경험치
	public int Experience {
		get {
			return m_nExpr;
		}
	}
	
	// 드랍 골드
	public int DropGold {
		get {
			// Unity's integer Random.Range excludes its upper bound, so adding 1 makes the maximum
			// reachable: min 10 and max 20 yield 10 to 20 inclusive, rolled anew on every read.
			return Random.Range(m_nMinGd, m_nMaxGd + 1);
		}
	}

	// 스킬 쿨타임 추가
	public void AddSkillCoolTime(float fTm) {
		m_charVO.AddSkillCoolTime(fTm);
	}

	// 몬스터 코드
	public int MonsterCode {
		get {
			return m_nMonCd;
		}
	}

	// 위치
	public Vector3 Position {
		get {
			return m_v3Pos;
		}
		set {
			m_v3Pos = value;
		}
	}

	// 회전
	public Vector3 Rotation {
		get {
			return m_v3Rot;
		}
		set {
			m_v3Rot = value;
		}
	}

	// 스킬 리스트
	public List<CSkillVO> SkillList {
		get {
			return m_charVO.SkillList;
		}
	}

	// 캐릭터 프리팹
	public Transform CharacterPrefab {
		get {
			return m_charVO.CharacterPrefab;
		}
	}

	// 디버프 이펙트
	public Transform DebuffEffect {
		get {
			return m_charVO.DebuffEffect;
		}
	}

	// 본스킬 공격 범위
	public float SkillDamageRange {
		get {
			return m_charVO.skillDamageRange;
		}
	}

    public float AttackIncRatio
    {
        get
        {
            // Each read draws a new random value, so every access to this property, including the
            // ones inside other getters, gives a different result.
            float nor = (float)NormalDistributionConfidenceCalculator.NormInv(NormalDistributionConfidenceCalculator.GetRandom());
            
            // NormInv 결과값을 3으로 나누어 스케일을 줄여
            // 특정 % 값을 넘어가는 결과 값이 나오지 않게 한다.
            return (float)(m_charVO.AttackIncRatio * nor / 3);
        }
    }

	// 총 공격력
	public float AttackTotalPoint {
		get {
            // Level factor 0.7 + 0.3 × level gives 1.0 at level 1 and 2.2 at level 5; buffs are
            // not applied here.
            float attack = m_charVO.attackPoint * (0.7f + 0.3f * m_nLvl) * m_fAtkRatio;
            return attack * (1 + AttackIncRatio);
		}
	}

	// 한 번 공격력
	public float AttackPoint {
		get {
            // Per-hit attack splits the total over attackCount, then applies the attack buff total
            // and a second, independent AttackIncRatio draw: a total of 100 over 2 hits with a
            // buff total of 0.1 gives 55 before that random factor.
            float attack = AttackTotalPoint / m_charVO.attackCount;
            attack *= (1 + TotalBuffAttack); 
            return attack * (1 + AttackIncRatio);
        }
	}
    

	// 방어력
	public float DefencePoint {
		get {
			// Uses the same level factor as attack, times the defence ratio and (1 +
			// TotalBuffDefence), with no random term.
			float def = m_charVO.defencePoint * (0.7f + 0.3f * m_nLvl) * m_fDefRatio;
			def *= (1 + TotalBuffDefence);
			return def;
		}
	}

	// 체력
	public float HealthPoint {
		get {
			// Worked example: healthPoint 100, level 1, defencePoint 10, maxEnchant 5 gives 100 ×
			// 1 × 1.0 × (10 + 40) / (40 + 10) = 100, then scaled by the health ratio; buffs do not
			// affect it.
			float health = m_charVO.healthPoint * m_nLvl * (0.7f + 0.3f * m_nLvl) * (m_charVO.defencePoint + (8 * m_charVO.maxEnchant)) / (8 * m_charVO.maxEnchant * m_nLvl + m_charVO.defencePoint * (0.7f + 0.3f * m_nLvl));
			health *= m_fHthRatio;
			return health;
		}
	}

	// 공격 범위
	public float AttackRange {
		get {
			return m_charVO.attackRange;
		}
	}

	// 현재 체력
	public float CurrentHealthPoint {
		get {
			return m_fCurHthPt;
		}
	}

	// 현재 체력 비율
	public float CurrentHealthRatio {
		get {
			// Non-positive health gives 0; otherwise current over maximum, so 30 of 120 gives
			// 0.25.
			if (m_fCurHthPt <= 0) return 0f;
			return m_fCurHthPt / HealthPoint;
		}
	}

	// 이동 속도
	public float MoveSpeed {
		get {
			return m_charVO.moveSpeed * m_fMvSpdRatio;
		}
	}

	// 스킬 공격
	public float SkillAttack {
		get {
			// Based on AttackTotalPoint, so it carries one random draw but no attack buffs or
			// debuffs.
			return m_charVO.skillAttack * AttackTotalPoint;
		}
	}

	// 타입
	public string Type {
		get {
			return m_sMonTyp;
		}
	}

	// 선택된 스킬 Index
	public int SelectedSkillIndex {
		get {
			return m_charVO.selectedSkillIndex;
		}
		set {
			m_charVO.selectedSkillIndex = value;
		}
	}
	
	// SkillRange
	public float SkillRange {
		get {
			return m_charVO.skillRange;
		}
	}
	
	// SkillType
	public string SkillType {
		get {
			return m_charVO.skillType;
		}
	}
	
	// Stat
	public string Stat {
		get {
			return m_charVO.stat;
		}
	}

	// 버프 방어력
	public float BuffDefence {
		get {
			return m_fBuffDef;
		}
		set {
			m_fBuffDef = value;
		}
	}
	
	// EffectTime 
	public int EffectTime {
		get {
			return m_charVO.effectTime;
		}
	}

	// Increase Ratio
	public float IncRatio {
		get {
			return m_charVO.incRatio;
		}
	}
	 
	// Skill Damage Tag Name
	public string SkillDamageObject {
		get {
			return m_charVO.skillDamageObject;
		}
	}

	// 스킬 이펙트2
	public Transform SkillEffect2 {
		get {
			return m_charVO.skillEffect2Prefab;
		}
	}

	// 스킬 투사체 이펙트
	public Transform SkillProjectileEffect {
		get {
			return m_charVO.skillProjectileEffect;
		}
	}

	// 공격 이펙트
	public Transform AttackEffect {
		get {
			return m_charVO.attackEffect;
		}
	}
	
	// 스킬 이펙트
	public Transform SkillEffect {
		get {
			return m_charVO.skillEffect;
		}
	}
	
	// 투사체 프리팹
	public Transform Projectile {
		get {
			return m_charVO.projectile;
		}
	}
	
	// 공격 사운드 이펙트
	public AudioClip AttackSoundEffect {
		get {
			return m_charVO.attackSoundEffect;
		}
	}
	
	// 사망 사운드 이펙트
	public AudioClip DeathVoice {
		get {
			return m_charVO.deathVoice;
		}
	}
	
	// 스킬 사운드 이펙트
	public AudioClip SkillSoundEffect {
		get {
			return m_charVO.skillSoundEffect;
		}
	}
	
	// 이동 사운드 이펙트
	public AudioClip RunSoundEffect {
		get {
			return m_charVO.runSoundEffect;
		}
	}
	
	// 피격 사운드 이펙트
	public AudioClip AttackedSoundEffect {
		get {
			return m_charVO.attackedSoundEffect;
		}
	}
	
	// 스킬 일반 공격당하는 효과
	public Transform SkillGeneralAttackedEffect {
		get {
			return m_charVO.skillGeneralAttackedEffect;
		}
	}

	// 스킬 공격당하는 효과
	public Transform SkillAttackedEffect {
		get {
			return m_charVO.skillAttackedEffect;
		}
	}

	// 일반 공격당하는 효과
	public Transform AttackedEffect {
		get {
			return m_charVO.attackedEffect;
		}
	}

	// 마석 조각 수
	public int JewelPieceCount {
		get {
			// Rolls a fresh DropGold, independent of any gold already dropped, and truncates: a
			// roll of 23 gives 4 pieces.
			return (int)(this.DropGold / 5f);
		}
	}

	// 체력 더하기
	public void AddHealthPoint(float fPoint) {
		// Negative values apply damage; the result is clamped to the range 0 to HealthPoint, so 90
		// + 20 with a maximum of 100 gives 100, and 10 - 30 gives 0.
		m_fCurHthPt += fPoint;
		if (m_fCurHthPt > this.HealthPoint) m_fCurHthPt = this.HealthPoint;
		else if (m_fCurHthPt < 0) m_fCurHthPt = 0;
	}

	// 객체 얻기
	public CMonsterVO Clone() {
		// Goes through the first constructor, so the copy's character record is always
		// initialised, health is full, speed is re-rolled, and position, rotation, buffs and
		// SelectIndex are not carried over.
		return new CMonsterVO(m_nMonCd, m_nExpr, m_nLvl, m_sMonTyp, m_fScale, m_nMinGd, m_nMaxGd, m_fAtkRatio, m_fDefRatio, m_fHthRatio, m_charVO);
	}
	
	// 객체 얻기
	public CMonsterVO Clone(bool bInit) {
		// Passing false defers the character record's initialisation until Init is called on the
		// copy.
		return new CMonsterVO(m_nMonCd, m_nExpr, m_nLvl, m_sMonTyp, m_fScale, m_nMinGd, m_nMaxGd, m_fAtkRatio, m_fDefRatio, m_fHthRatio, m_charVO, bInit);
	}

	// 초기화
	public void Reset() {
		// Health is refilled only after the character record is reset, so the maximum comes from
		// its post-reset values; the selected skill index becomes -1, and position, rotation and
		// SelectIndex stay as they were.
		m_charVO.Reset();
		m_fCurHthPt = HealthPoint;
		m_charVO.selectedSkillIndex = -1;
		m_fBuffDef = 0;
		m_fBuffAtk = 0;
		m_fBuffAtkSpd = 0;
		m_fBuffCrt = 0;
		
		m_fDebuffAtk = 0;
		m_fDebuffAtkSpd = 0;
		m_fDebuffDef = 0;
	}

	public float GetSkillCoolTimeByIndex(int nIdx) {
		return m_charVO.GetSkillCoolTimeByIndex(nIdx);
	}
	public float GetSkillCoolDownTimeByIndex(int nIdx) {
		return m_charVO.GetSkillCoolDownTimeByIndex(nIdx);
	}
	public void ResetSkillCoolTime(int nIdx) {
		m_charVO.ResetSkillCoolTime(nIdx);
	}

	// 초기화 하기
	public void Init() {
		// The flag makes repeat calls no-ops; skills already initialised are skipped so each one's
		// Init runs at most once through this path.
		if (!m_bInit) {
			m_charVO.Init();
			m_bInit = true;

			foreach(CSkillVO skillVO in SkillList) {
				if (!skillVO.IsInit) {
					skillVO.Init();
				}
			}
		}
	}
}
