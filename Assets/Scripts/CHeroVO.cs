using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-hero state on top of a shared CCharacterVO: level, experience, enchant, stones, equipment,
/// buffs and current health.
/// </summary>
public class CHeroVO
{
	float fMult = 1f;
	private List<int> m_SkillSeqList = new List<int>();


	public CHeroVO(int nHeroNo, string sHeroNm, int nAccExpr, int nUseIdx, int nLvl, int nTotExpr, int nCurExpr, int nEnch, int nAccEnchPt, int nRSt, int nGSt, int nYSt, int nAct, CCharacterVO charVO)
	{
		this.m_nHeroNo = nHeroNo;
		this.m_sHeroNm = sHeroNm;
		this.m_nAccExpr = nAccExpr;
		this.m_nUseIdx = nUseIdx;
		this.m_nCurLvl = this.m_nLvl = nLvl;
		this.m_nTotExpr = nTotExpr;
		this.m_nCurExpr = nCurExpr;
		this.m_nEnch = nEnch;
		this.m_nAccEnchPt = nAccEnchPt;
		this.m_nRSt = nRSt;
		this.m_nGSt = nGSt;
		this.m_nYSt = nYSt;
		this.m_nAct = nAct;
		this.m_charVO = charVO;
		// The old ratio and level start equal to the current ones, so the first comparison shows
		// no change. If m_nTotExpr is 0 the ratio is float infinity or NaN, not an exception.
		this.m_fOldExpRatio = CurrentExperienceRatio;
		this.m_nOldLvl = this.m_nLvl;

		// HealthPoint reads m_charVO, m_nCurLvl and m_nEnch, so it must follow their assignment.
		// Equipment is still null here; setting EquipmentHp later refills health again.
		this.m_fCurHthPt = HealthPoint;
		// Needs m_nAct set first. The running cool time and the full cooldown both start at the
		// item's cooldown.
		this.m_fActClTm = this.m_fActClDwTm = CGameProxy.Instance.GetActiveItem(m_nAct).CooldownTime;
		// SkillList comes from m_charVO, so this must follow its assignment.
		this.ResetSkillSeqence();

		this.m_nMaxLvl = CGameProxy.Instance.GetMaxLevel();
	}


	private long m_lnAcntNo;
	private int m_nHeroNo;
	private string m_sHeroNm;
	private int m_nAccExpr;
	private int m_nUseIdx;
	private int m_nLvl;
	private int m_nTotExpr;
	private int m_nCurExpr;
	private int m_nEnch;
	private int m_nAccEnchPt;
	private int m_nMaxLvl;
	private int m_nCurLvl;
	private int m_nRSt;
	private int m_nGSt;
	private int m_nYSt;
	private int m_nAct;
	private int m_nOldLvl;
	private CCharacterVO m_charVO;


	public int AttributeType
	{
		get
		{
			return m_charVO.attributeType;
		}
	}

	// VO Getter, Setter
	//
	public long AccountNo { get { return m_lnAcntNo; } set { m_lnAcntNo = value; } }

	// 멀티 모드에서 공용으로 사용
	// 현재는 체력만 더블 해준다.
	// 서로 공격 상황일때는 낮은쪽이 타격을 많이 입을 수밖에 없다.
	// 그래서 체력을 증가 시켜 어느 한쪽이 강제적인 우세를 주지 않도록 한다.
	// 리스폰시 현재 체력을 가득 채운다.
	//
	public float Multiple { set { fMult = value; m_fCurHthPt = HealthPoint; } }

	public CEquipmentVO EquipmentAp { get { return m_eqmtAp; } set { m_eqmtAp = value; } }

	public CEquipmentVO EquipmentDp { get { return m_eqmtDp; } set { m_eqmtDp = value; } }

	/// <summary>
	/// Changing HP equipment refills current health to the new maximum, so any damage taken is
	/// discarded.
	/// </summary>
	public CEquipmentVO EquipmentHp { get { return m_eqmtHp; } set { m_eqmtHp = value; m_fCurHthPt = HealthPoint; } }

	public List<int> SkillSeqList { get { return m_SkillSeqList; } }


	/**
	 *	캐릭터의 레벨 차이 값
	 **/
	public int LevelDiff { get { return m_nLvlDiff; } set { m_nLvlDiff = value; } }


	/**
	 * 	캐릭터의 공격력 디버프
	 **/
	public float DebuffAttack
	{
		get{ return m_fDebuffAtk; }
		set{ m_fDebuffAtk = value; }
	}

	/**
	 *	캐릭터의 방어력 디버프
	 **/
	public float DebuffDefense
	{
		get{ return m_fDebuffDef; }
		set{ m_fDebuffDef = value; }
	}

	/**
	 *	캐릭터의 공격속도 디버프
	 **/
	public float DebuffAttackSpeed
	{
		get{ return m_fDebuffAtkSpd; }
		set{ m_fDebuffAtkSpd = value; }
	}

	/**
	 * 	캐릭터의 방어력 버프 + 디버프
	 **/
	public float TotalBuffDefence
	{
		get
		{
			// A fraction used as (1 + total) in DefencePoint. For example, a buff of 0.2 and a
			// debuff of 0.1 give a multiplier of 1.1.
			if( m_eqmtDp != null )
				return m_fBuffDef + m_fPssItmDef + m_fActDef - m_fDebuffDef + m_eqmtDp.GetValue("def");
			else
				return m_fBuffDef + m_fPssItmDef + m_fActDef - m_fDebuffDef;
		}
	}

	/**
	 *	캐릭터의 공격력 버프
	 **/
	public float TotalBuffAttack 
	{ 
		get	
		{
			if( m_eqmtAp != null )
				return m_fBuffAtk + m_fPssItmAtk + m_fActAtk - m_fDebuffAtk + m_eqmtAp.GetValue("atk");
			else
				return m_fBuffAtk + m_fPssItmAtk + m_fActAtk - m_fDebuffAtk;
		} 
	}

	/**
	 *	캐릭터의 공격속도 버프
	 **/
	public float TotalBuffAttackSpeed 
	{ 
		get
		{
			// Attack speed takes its equipment bonus from the attack equipment.
			if( m_eqmtAp != null )
				return m_fBuffAtkSpd + m_fActAtkSpd - m_fDebuffAtkSpd + m_eqmtAp.GetValue("atkspd");
			else
				return m_fBuffAtkSpd + m_fActAtkSpd - m_fDebuffAtkSpd;
		}
	}

	/**
	 *	캐릭터의 공격속도 버프
	 **/
	public float BuffAttackSpeed
	{
		get{ return m_fBuffAtkSpd; }
		set{ m_fBuffAtkSpd = value; }
	}

	/**
	 *	캐릭터의 이동속도 버프 + 디버프
	 **/
	public float TotalBuffMoveSpeed
	{
		get
		{
			// Move speed has no debuff term, and its equipment bonus comes from the defence
			// equipment.
			if( m_eqmtDp != null )
				return m_fBuffMvSpd + m_fSklMvSpd + this.BuffYellowStone + m_fPssItmMvSpd + m_eqmtDp.GetValue("mvspd");
			else
				return m_fBuffMvSpd + m_fSklMvSpd + this.BuffYellowStone + m_fPssItmMvSpd;
		}
	}

	/**
	 *	캐릭터의 액티브 공격력 버프
	 **/
	public float ActiveAttack { set { m_fActAtk = value; } }

	/**
	 *	캐릭터의 액티브 방어력 버프
	 **/
	public float ActiveDefence { set { m_fActDef = value; } }

	/**
	 *	캐릭터의 액티브 공격속도 버프
	 **/
	public float ActiveAttackSpeed { set { m_fActAtkSpd = value; } }

	/**
	 *	캐릭터의 액티브 치명타 버프
	 **/
	public float ActiveCritical { set { m_fActCrt = value; } }

	/**
	 *	캐릭터의 패시브 공격력 버프
	 **/
	public float PassiveAttack { set { m_fPssItmAtk = value; } }

	/**
	 *	캐릭터의 패시브 방어력 버프
	 **/
	public float PassiveDefence { set { m_fPssItmDef = value; } }

	/**
	 *	캐릭터의 패시브 이동속도 버프
	 **/
	public float PassiveMoveSpeed { set { m_fPssItmMvSpd = value; } }


	public float BuffRedStone
	{
		get
		{
			// Only the last digit counts. For example, 13 gives 3, which gives 135. Digits other
			// than 1 to 3 give 0.
			switch( m_nRSt%10 )
			{
			case 1:	return 42f;
			case 2:	return 79f;
			case 3:	return 135f;
			}
			return 0f;
		}
	}

	public float BuffGreenStone
	{
		get
		{
			switch( m_nGSt%10 )
			{
			case 1:	return 42f;
			case 2:	return 79f;
			case 3:	return 135f;
			}
			return 0f;
		}
	}

	public float BuffYellowStone
	{
		get
		{
			// Added to the move speed fraction. For example, 3 gives 0.09 and 9 gives 0.27.
			return (m_nYSt % 10) * 0.03f;
		}
	}

	/**
	 *	캐릭터 판매 가격
	 **/
	public int SellPrice
	{
		get
		{
			// For example, MaxEnchant 3 gives 100 × 4 = 400. MaxEnchant 0 gives Pow 0.5, which the
			// cast truncates to 0.
			return 100 * (int)Mathf.Pow( 2f, MaxEnchant-1 );
		}
	}

	/**
	 *	캐릭터의 이동속도 버프
	 **/
	public float BuffMoveSpeed { set { m_fBuffMvSpd = value; } }

	/**
	 *	캐릭터의 스킬 이동속도 버프
	 **/
	public float SkillMoveSpeed { set { m_fSklMvSpd = value; } }


	private float m_fBuffDef;
	private float m_fBuffAtk;
	private float m_fBuffAtkSpd;
	private float m_fBuffMvSpd;
	private float m_fSklMvSpd;
	private float m_fBuffCrt;

	private float m_fDebuffAtk;
	private float m_fDebuffAtkSpd;
	private float m_fDebuffDef;

	private float m_fPssItmAtk;
	private float m_fPssItmDef;
	private float m_fPssItmMvSpd;

	private float m_fActAtk;
	private float m_fActDef;
	private float m_fActAtkSpd;
	private float m_fActCrt;

	private bool m_bNew;

	private int m_nExpr;
	private float m_fOldExpRatio;
	private int m_nOldAccExpr;

	private int m_nLvlDiff;
	private float m_fCurHthPt;

	private CEquipmentVO m_eqmtAp;
	private CEquipmentVO m_eqmtDp;
	private CEquipmentVO m_eqmtHp;


	public bool IsNew
	{
		get
		{
			return m_bNew;
		}
		set
		{
			m_bNew = value;
		}
	}

	public int OldAccExperience
	{
		get
		{
			return m_nOldAccExpr;
		}
	}

	public int MaxLevel
	{
		get
		{
			return m_nMaxLvl;
		}
	}

	public int EnchantPoint
	{
		get
		{
			return m_nAccEnchPt;
		}
	}

	public int ActiveItemCode
	{
		get{ return m_nAct; }
	}

	public CCharacterVO Character
	{
		get{ return m_charVO; }
	}

	/**
	 *	캐릭터의 번호
	 **/
	public int HeroNo
	{
		get{ return m_nHeroNo; }
	}

	/**
	 *	캐릭터의 이름
	 **/
	public string HeroName
	{
		get{ return m_charVO.characterName; }
	}

	/**
	 *	캐릭터의 모델명
	 **/
	public string ModelName
	{
		get { return m_charVO.modelName; }
	}

	/**
	 *	캐릭터가 획득한 경험치
	 **/
	public int Experience
	{
		get
		{
			return m_nExpr;
		}
		set
		{
			m_nExpr = value;
			// Only the current level follows gained experience. m_nLvl changes only through the
			// constructor or Update.
			m_nCurLvl = CGameProxy.Instance.GetLevel(m_nAccExpr + m_nExpr);
		}
	}

	/**
	 *	캐릭터의 현재 레벨
	 **/
	public int CurrentLevel
	{
		get
		{
			return m_nCurLvl;
		}
	}

	/**
	 * 	캐릭터의 현재 레벨 총경험치
	 **/
	public int LevelTotalExperience
	{
		get
		{
			return m_nTotExpr;
		}
	}
	
	/**
	 *	캐릭터의 누적 경험치
	 **/
	public int TotalExperience
	{
		get
		{
			return m_nAccExpr;
		}
	}

	/**
	 *	같은 캐릭터 필터링후 우선 정렬
	 **/
	public ulong CampareExperience
	{
		get
		{
			// Sort key with experience weighted first, then max enchant, enchant and character
			// number. For example, 5, 3, 1 and 7 give 50000 + 3000 + 200 + 7 = 53207. The sum is
			// formed in int before the cast, so it wraps once m_nAccExpr × 10000 leaves int range.
			return (ulong)(( m_nAccExpr * 10000 ) + ( m_charVO.maxEnchant * 1000 ) + ( (m_nEnch + 1) * 100 ) + m_charVO.CharacterNo );
		}
	}

	/**
	 *	캐릭터의 전투 유발 점수(높은 순으로 추천 캐릭터 산정)
	 **/
	public double CampareGrade
	{
		get
		{
			// For example, max enchant 3, enchant 1, level 10 and character 7 give 30000 + 2000 +
			// 1000 + 7 = 33007. This uses m_nLvl, not the current level.
			return ( ( ( m_charVO.maxEnchant * 10000 ) + ( (m_nEnch + 1) * 1000 ) + (m_nLvl * 100) + m_charVO.CharacterNo ) );
		}
	}


	/**
	 *	캐릭터의 현재 레벨 경험치
	 **/
	public int CurrentExperience
	{
		get
		{
			// For example, accumulated 1500 minus m_nCurExpr 1200 gives 300. With m_nTotExpr 500
			// the ratio below is 0.6.
			return m_nAccExpr - m_nCurExpr;
		}
	}

	/**
	 *	캐릭터의 현재 레벨 경험치 비율
	 **/
	public float CurrentExperienceRatio
	{
		get
		{
			return ( (float)( m_nAccExpr - m_nCurExpr ) )/( (float)(m_nTotExpr) );
		}
	}

	/**
	 *	캐릭터의 경험치 비율
	 **/
	public float OldExperienceRatio
	{
		get
		{
			return m_fOldExpRatio;
		}
	}

	/**
	 * 	캐릭터의 최대 강화값
	 **/
	public int MaxEnchant
	{
		get{ return m_charVO.maxEnchant; }
	}

	/**
	 * 	캐릭터의 현재 강화값 포인트
	 **/
	public int Enchant
	{
		get{ return m_nEnch; }
	}

	/**
	 *	캐릭터의 레벨
	 **/
	public int Level
	{
		get
		{
			return m_nLvl;
		}
	}

	/**
	 * 	이전 캐릭터의 레벨
	 **/
	public int OldLevel
	{
		get{ return m_nOldLvl; }
	}

	public float BuffDefence
	{
		get { return m_fBuffDef; }
		set { m_fBuffDef = value; }
	}

	public float BuffAttack
	{
		get { return m_fBuffAtk; }
		set { m_fBuffAtk = value; }
	}

	public float BuffCritical
	{
		get { return m_fBuffCrt; }
		set { m_fBuffCrt = value; }
	}

	/**
	 * 	캐릭터의 프리팹
	 **/
	public Transform CharacterPrefab
	{
		get{ return m_charVO.CharacterPrefab; }
	}

	public List<CSkillVO> SkillList
	{
		get{ return m_charVO.SkillList; }
	}

	/**
	 *	캐릭터의 레벨에 따른 레벨에 붙는 강화값에 의해서 계산되는 공격력
	 *  장비 장착에 따라 변경
	 **/
	public float OriginAttackPoint
	{
		get
		{
			// 장비 증가분 + 스톤 증가분
			float	val = m_charVO.attackPoint * (0.7f + 0.3f * EnchantLevel) + this.BuffRedStone + (m_eqmtAp != null ? m_eqmtAp.EquipmentValue : 0);
			return val;
		}
	}
	/**
	 * 장비에 의한 공격력 증가분
	 * 
	 * */
	public float InfoOriginAttackPointInc
	{
		get
		{
			// 장비 증가분 + 스톤 증가분
			float	val = m_charVO.attackPoint * (0.7f + 0.3f * EnchantLevel) + this.BuffRedStone + (m_eqmtAp != null ? m_eqmtAp.EquipmentValue : 0);

			if( m_eqmtAp != null )
				return val * m_eqmtAp.GetValue("atk");
			else
				return 0f;
		}
	}
	// 공격증가율 기대값 수식
	// N 정규화 표준분포의 난수값. 약 99.7%의 확률로 -3 < N < 3 이내의 값을 가진다.
	// Z 공격증가율을 100으로 나눈 분산값
	// 공격증가율 기대값 = Z×N/3
	public float AttackIncRatio
	{
		get
		{
			// Every read draws a new random value, so AttackTotalPoint, AttackPoint and
			// SkillAttack differ between calls. For example, a ratio of 0.3 with N = 1.5 gives
			// 0.15.
			double nervalue = NormalDistributionConfidenceCalculator.NormInv(NormalDistributionConfidenceCalculator.GetRandom());
			return (float)((double)m_charVO.AttackIncRatio * nervalue / 3.0);
		}
	}
	public float AttackTotalPoint
	{
		get
		{
			float	val = this.OriginAttackPoint;

			return val * (1f + this.AttackIncRatio);
		}
	}

	/**
	 *	캐릭터의 레벨에 따른 레벨에 붙는 강화값에 의해서 계산되는 공격력
	 **/
	public float AttackPoint { get {
			// 버프 증가분 + 레벨 공식에 의한 증가분
			float	val = OriginAttackPoint/m_charVO.attackCount;
			val = val * (1f + TotalBuffAttack );

			return val * (1f + this.AttackIncRatio);
		}
	}

	/**
	 *	레벨에 따른 강화레벨의 포인트 만큼 증가된 레벨값
	 **/
	public float EnchantLevel
	{
		get
		{
			// For example, level 10 with enchant 2 gives 10 + 4.5 = 14.5. Enchant 0 skips the 0.5
			// bonus and stays at 10.
			if( m_nEnch == 0 ) return m_nCurLvl;
			else
			return m_nCurLvl + ( ( 2 * m_nEnch ) + 0.5f );
		}
	}

	/**
	 *	캐릭터의 레벨에 따른 레벨에 붙는 강화값에 의해서 계산되는 방어력
	 **/
	public float OriginDefencePoint
	{
		get
		{
			// 장비 증가분 + 스톤 증가분
			float	val = m_charVO.defencePoint * (0.7f + 0.3f * EnchantLevel) + this.BuffGreenStone + (m_eqmtDp != null ? m_eqmtDp.EquipmentValue : 0);
			return val;
		}
	}

	/**
	 * 장비에 의한 방어력 증가분
	 * 
	 * */
	public float InfoOriginDefencePointInc
	{
		get
		{
			// 장비 증가분 + 스톤 증가분
			float	val = m_charVO.defencePoint * (0.7f + 0.3f * EnchantLevel) + this.BuffGreenStone + (m_eqmtDp != null ? m_eqmtDp.EquipmentValue : 0);
			
			if( m_eqmtDp != null )
				return val * m_eqmtDp.GetValue("def");
			else
				return 0f;
		}
	}
	/**
	 *	캐릭터의 레벨에 따른 레벨에 붙는 강화값에 의해서 계산되는 방어력
	 **/
	public float DefencePoint  { get {
			return OriginDefencePoint * (1f + TotalBuffDefence );
		}
	}

	/**
	 *	캐릭터의 레벨에 따른 레벨에 붙는 강화값에 의해서 계산되는 체력
	 **/
	public float HealthPoint
	{
		get
		{
			// 체력 = 캐릭터 체력×EL×(0.7+0.3xEL)×(캐릭터 방어력+8x캐릭터 최대강화값)÷(8x캐릭터 최대강화값×EL+캐릭터 방어력×(0.7+0.3xEL))
			float	val = m_charVO.healthPoint*EnchantLevel * (0.7f + 0.3f * EnchantLevel) * ( m_charVO.defencePoint + 8f * m_charVO.maxEnchant )
					  / ( 8f * m_charVO.maxEnchant * EnchantLevel + m_charVO.defencePoint * (0.7f + 0.3f * EnchantLevel) );
			if( m_eqmtHp != null )
				val = val * ( 1f+m_eqmtHp.GetValue("hp") );
			val += ( m_eqmtHp != null ? m_eqmtHp.EquipmentValue : 0 );

			return val * fMult;
		}
	}

	/**
	 *	캐릭터의 레벨에 따른 레벨에 붙는 강화값에 의해서 계산되는 체력
	 **/
	public float InfoHealthPoint
	{
		get
		{
			// 체력 = 캐릭터 체력×EL×(0.7+0.3xEL)×(캐릭터 방어력+8x캐릭터 최대강화값)÷(8x캐릭터 최대강화값×EL+캐릭터 방어력×(0.7+0.3xEL))
			float	val = m_charVO.healthPoint*EnchantLevel * (0.7f + 0.3f * EnchantLevel) * ( m_charVO.defencePoint + 8f * m_charVO.maxEnchant )
				/ ( 8f * m_charVO.maxEnchant * EnchantLevel + m_charVO.defencePoint * (0.7f + 0.3f * EnchantLevel) );

			// Unlike HealthPoint, this leaves out the equipment ratio and fMult.
			val += ( m_eqmtHp != null ? m_eqmtHp.EquipmentValue : 0 );
			
			return val;
		}
	}
		
	/**
	 * 장비에 의한 체력 증가분
	 * 
	 * */
	public float InfoHealthPointInc
	{
		get
		{
			if( m_eqmtHp != null )
			{
				// 체력 = 캐릭터 체력×EL×(0.7+0.3xEL)×(캐릭터 방어력+8x캐릭터 최대강화값)÷(8x캐릭터 최대강화값×EL+캐릭터 방어력×(0.7+0.3xEL))
				float	val = m_charVO.healthPoint*EnchantLevel * (0.7f + 0.3f * EnchantLevel) * ( m_charVO.defencePoint + 8f * m_charVO.maxEnchant )
					/ ( 8f * m_charVO.maxEnchant * EnchantLevel + m_charVO.defencePoint * (0.7f + 0.3f * EnchantLevel) );
				
				return val * m_eqmtHp.GetValue("hp");
			}
			else
				return 0;
		}
	}

	/**
	 *	캐릭터의 공격 사거리
	 **/
	public float AttackRange
	{
		get
		{
			return m_charVO.attackRange;
		}
	}

	/**
	 *	캐릭터의 현재 체력
	 **/
	public float CurrentHealthPoint
	{
		get
		{
			return m_fCurHthPt;
		}
	}

	/**
	 *	캐릭터의 현재 체력 비율
	 **/
	public float CurrentHealthRatio
	{
		get
		{
			// Zero or negative health reports 0. A positive value over a HealthPoint of 0 would
			// give infinity.
			if( m_fCurHthPt > 0 )
				return m_fCurHthPt / HealthPoint;
			else
				return 0;
		}
	}

	/**
	 *	캐릭터의 이동속도
	 **/
	public float MoveSpeed
	{
		get
		{
			return m_charVO.moveSpeed * ( 1f + TotalBuffMoveSpeed );
		}
	}

	/**
	 *	캐릭터의 유즈 인덱스 ( 캐릭터 사용시 순서대로 목록 정렬에 사용 )
	 **/
	public int UseIndex
	{
		get
		{
			return m_nUseIdx;
		}
	}

	/**
	 * 	캐릭터가 선택한 스킬의 인덱스
	 **/
	public int SelectedSkillIndex
	{
		get{ return m_charVO.selectedSkillIndex; }
		set{ m_charVO.selectedSkillIndex = value; }
	}

	/**
	 * 	UI 이미지명
	 **/
	public string ImageName
	{
		get{ return m_charVO.imageName; }
	}

	/**
	 *	캐릭터의 스킬 사거리
	 **/
	public float SkillRange
	{
		get
		{
			return m_charVO.skillRange;
		}
	}

	/**
	 *	캐릭터의 현재 스테이지에서 사용한 액티브 아이템의 쿨타임
	 **/
	float m_fActClTm;
	public float ActiveItemCoolTime
	{
		get
		{
			return m_fActClTm;
		}
		set
		{
			m_fActClTm = value;
		}
	}

	/**
	 *	캐릭터가 보유중인 액티브 아이템의 쿨타임
	 **/
	private float m_fActClDwTm;
	public float ActiveItemCooldownTime
	{
		get
		{
			return m_fActClDwTm;
		}
	}

	/**
	 *	캐릭터의 스킬 쿨타임
	 **/
	public float SkillCoolDownTime
	{
		get
		{
			return m_charVO.skillCoolDownTime;
		}
	}

	/**
	 *	캐릭터의 스킬 쿨타임
	 **/
	public float SkillCoolTime
	{
		get
		{
			return m_charVO.skillCoolTime;
		}
	}

	/**
	 *	캐릭터의 공격 속도
	 **/
	public float AttackSpeed
	{
		get
		{
			return m_charVO.attackSpeed * ( 1f + TotalBuffAttackSpeed );
		}
	}


	/**
	 *	캐릭터의 스킬 데미지 범위
	 **/
	public float SkillDamageRange
	{
		get
		{
			return m_charVO.skillDamageRange;
		}
	}

	/**
	 *	캐릭터의 스킬계수 공격력
	 **/
	public float SkillAttack
	{
		get
		{
			return m_charVO.skillAttack * AttackTotalPoint;
		}
	}

	/**
	 *	캐릭터의 크리티컬 비율
	 **/
	public float CriticalRatio
	{
		get
		{
			if( m_eqmtAp != null )
				return m_charVO.criticalRatio + m_fActCrt + m_fBuffCrt + m_eqmtAp.GetValue("crt");
			else
				return m_charVO.criticalRatio + m_fActCrt + m_fBuffCrt;
		}
	}

	/**
	 *	캐릭터의 스킬 타입
	 **/
	public string SkillType
	{
		get
		{
			return m_charVO.skillType;
		}
	}

	/**
	 *	캐릭터의 상태이상 이펙트
	 **/
	public Transform DebuffEffect
	{
		get
		{
			return m_charVO.DebuffEffect;
		}
	}

	/**
	 *	캐릭터의 상태이상 타입
	 **/
	public string Stat
	{
		get
		{
			return m_charVO.stat;
		}
	}

	/**
	 *	지속시간
	 **/
	public int EffectTime
	{
		get
		{
			return m_charVO.effectTime;
		}
	}

	/**
	 *	증가비율
	 **/
	public float IncRatio
	{
		get
		{
			return m_charVO.incRatio;
		}
	}

	/**
	 *	캐릭터의 공격 이펙트
	 **/
	public Transform AttackEffect
	{
		get
		{
			return m_charVO.attackEffect;
		}
	}

	/**
	 *	캐릭터의  중거리 기본 공격시 발사체
	 **/
	public Transform Projectile
	{
		get
		{
			return m_charVO.projectile;
		}
	}

	/**
	 *	캐릭터의 스킬 이펙트
	 **/
	public Transform SkillEffect
	{
		get
		{
			return m_charVO.skillEffect;
		}
	}
	
	/**
	 *	캐릭터의  중거리 스킬 발사체
	 **/
	public Transform SkillProjectileEffect
	{
		get
		{
			return m_charVO.skillProjectileEffect;
		}
	}
		
	/**
	 *	캐릭터의 크리티컬 이펙트
	 **/
	public Transform CriticalEffect
	{
		get
		{
			return m_charVO.criticalEffect;
		}
	}

	/**
	 *	캐릭터의 피격 이펙트
	 **/
	public Transform AttackedEffect
	{
		get
		{
			return m_charVO.attackedEffect;
		}
	}

	/**
	 *	캐릭터의 스킬 공격시 일반 공격 적용 이펙트
	 **/
	public Transform SkillGeneralAttackedEffect
	{
		get
		{
			return m_charVO.skillGeneralAttackedEffect;
		}
	}

	/**
	 *	캐릭터의 스킬 피격 이펙트
	 **/
	public Transform SkillAttackedEffect
	{
		get
		{
			return m_charVO.skillAttackedEffect;
		}
	}

	public AudioClip RunSoundEffect
	{
		get
		{
			return m_charVO.runSoundEffect;
		}
	}

	public AudioClip AttackSoundEffect
	{
		get
		{
			return m_charVO.attackSoundEffect;
		}
	}

	public AudioClip DeathVoice
	{
		get
		{
			return m_charVO.deathVoice;
		}
	}

	public AudioClip TouchSoundEffect
	{
		get
		{
			return m_charVO.touchSoundEffect;
		}
	}

	public AudioClip AttackedSoundEffect
	{
		get
		{
			return m_charVO.attackedSoundEffect;
		}
	}

	public AudioClip SkillSoundEffect
	{
		get
		{
			return m_charVO.skillSoundEffect;
		}
	}
	
		
	/**
	 * 	스킬 추가 이펙트 적용 오브젝트명
	 **/
	public string SkillEffect2Object
	{
		get{ return m_charVO.skillEffect2Object; }
	}

	/**
	 * 	스킬 추가 이펙트 적용 위치
	 **/
	public int SkillEffect2Position
	{
		get{ return m_charVO.skillEffect2Position; }
	}

	/**
	 *	스킬 추가 이펙트
	 **/
	public Transform SkillEffect2
	{
		get{ return m_charVO.skillEffect2Prefab; }
	}

	/**
	 * 	스킬 데미지 적용 오브젝트명
	 **/
	public string SkillDamageObject
	{
		get{ return m_charVO.skillDamageObject; }
	}

	/**
	 *	캐릭터의 스킬 피격 효과음
	 **/
	public AudioClip SkillAttackedSoundEffect
	{
		get
		{
			return m_charVO.skillAttackedSoundEffect;
		}
	}
		
	/**
	 *	레드스톤의 강화 횟수
	 **/
	public int RedStone { get { return m_nRSt; } }

	/**
	 *	그린스톤의 강화 횟수
	 **/
	public int GreenStone { get { return m_nGSt; } }

	/**
	 *	옐로스톤의 강화 횟수
	 **/
	public int YellowStone { get { return m_nYSt; } }
	
	/**
	 * 	강화단계별 기본 점수 산출
	 **/
	public int BaseEnchPoint
	{
		get
		{
			// Max enchant outside 1 to 7 gives 0, leaving GetEnchPoint to accumulated points
			// alone.
			switch( MaxEnchant )
			{
			case 1:
				return 100;
			case 2:
				return 200;
			case 3:
				return 600;
			case 4:
				return 1800;
			case 5:
				return 3600;
			case 6:
				return 5400;
			case 7:
				return 10000;
			}
			return 0;
		}
	}



	public CHeroVO Clone()
	{
		// The clone's level is the current level, and its stones are 0. Equipment references are
		// shared while m_charVO is cloned. The initializer runs after the constructor, so
		// EquipmentHp refills health with equipment included. Buffs, fMult, old values and gained
		// experience are not carried over.
		return new CHeroVO( this.m_nHeroNo, this.m_sHeroNm, this.m_nAccExpr, this.m_nUseIdx, this.m_nCurLvl, this.m_nTotExpr, this.m_nCurExpr,
		                   this.m_nEnch, this.m_nAccEnchPt, 0, 0, 0, this.m_nAct, this.m_charVO.Clone() ){ EquipmentAp=m_eqmtAp, EquipmentDp=m_eqmtDp, EquipmentHp=m_eqmtHp };
	}

	public void Update(int nHeroNo, string sHeroNm, int nAccExpr, int nUseIdx, int nLvl, int nTotExpr, int nCurExpr, int nEnch, int nAccEnchPt, int nRSt, int nGSt, int nYSt, int nAct)
	{
		// A different hero number is ignored without notice.
		if( this.m_nHeroNo == nHeroNo )
		{
			// The old values must be captured before the fields below overwrite them. Current
			// health is not recalculated here.
			m_fOldExpRatio = CurrentExperienceRatio;
			m_nOldLvl = this.m_nLvl;
			m_nOldAccExpr = this.m_nAccExpr;

			this.m_sHeroNm = sHeroNm;
			this.m_nAccExpr = nAccExpr;
			this.m_nUseIdx = nUseIdx;
			this.m_nCurLvl = this.m_nLvl = nLvl;
			this.m_nTotExpr = nTotExpr;
			this.m_nCurExpr = nCurExpr;
			this.m_nEnch = nEnch;
			this.m_nAccEnchPt = nAccEnchPt;
			this.m_nExpr = 0;
			this.m_nLvlDiff = 0;
			this.m_nRSt = nRSt;
			this.m_nGSt = nGSt;
			this.m_nYSt = nYSt;
			this.m_nAct = nAct;
		}
	}


	bool m_bInit;

	public void Init()
	{
		// Runs once per instance. Each skill is initialised only if it has not been already.
		if( !m_bInit )
		{
			m_charVO.Init();
			m_bInit = true;

			for( int i = 0; i < this.SkillList.Count; ++i )
			{
				CSkillVO sklVO = this.SkillList[i];
				
				if( !sklVO.IsInit )
					sklVO.Init();
			}
		}
	}


	public void AddActiveItemCoolTime( float fTm )
	{
		m_fActClTm += fTm;
	}

	public void AddHealthPoint( float fPoint )
	{
		m_fCurHthPt += fPoint;

		// Keeps current health within 0 to HealthPoint.
		if( m_fCurHthPt > HealthPoint )
			m_fCurHthPt = HealthPoint;
		else if( m_fCurHthPt < 0f )
			m_fCurHthPt = 0f;
	}

	public string GetSkillImageByIndex( int nIdx )
	{
		return m_charVO.GetSkillImageByIndex( nIdx );
	}

	public void ResetSkillCoolTime( int nIdx )
	{
		m_charVO.ResetSkillCoolTime( nIdx );
	}

	public void AddSkillCoolTime( float fTm )
	{
		m_charVO.AddSkillCoolTime( fTm );
	}

	public void AddSkillVO( CSkillVO skillVO )
	{
		m_charVO.AddSkillVO( skillVO );
	}

	public float GetSkillCoolTimeByIndex( int nIdx )
	{
		return m_charVO.GetSkillCoolTimeByIndex( nIdx );
	}

	public float GetSkillCoolDownTimeByIndex( int nIdx )
	{
		return m_charVO.GetSkillCoolDownTimeByIndex( nIdx );
	}

	public string GetStatByIndex( int nIdx )
	{
		return m_charVO.GetStatByIndex( nIdx );
	}

	public int GetEffectTimeByIndex( int nIdx )
	{
		return m_charVO.GetEffectTimeByIndex( nIdx );
	}

	public Transform GetSkillEffectByIndex( int nIdx )
	{
		return m_charVO.GetSkillEffectByIndex( nIdx );
	}

	public string GetSkillTypeByIndex( int nIdx )
	{
		return m_charVO.GetSkillTypeByIndex( nIdx );
	}


	public void Reset()
	{
		// Stones, equipment and fMult survive a reset. Buffs, debuffs, passives and actives are
		// cleared.
		this.m_charVO.Reset();
		this.m_nExpr = 0;
		this.m_nLvlDiff = 0;
		this.m_fCurHthPt = HealthPoint;
		Debug.Log( "Reset : " + m_fCurHthPt +":"+ HealthPoint );
		this.m_fActClTm = this.m_fActClDwTm = CGameProxy.Instance.GetActiveItem(m_nAct).CooldownTime;
		this.m_fBuffDef = 0f;
		this.m_fBuffAtk = 0f;
		this.m_fBuffAtkSpd = 0f;
		this.m_fBuffMvSpd = 0f;
		this.m_fSklMvSpd = 0f;
		this.m_fBuffCrt = 0f;
		this.m_fDebuffAtk = 0f;
		this.m_fDebuffAtkSpd = 0f;
		this.m_fDebuffDef = 0f;
		this.m_fPssItmAtk = 0f;
		this.m_fPssItmDef = 0f;
		this.m_fPssItmMvSpd = 0f;

		this.ResetActive();
		this.ResetSkillSeqence();
	}

	public void LevelUp()
	{
		m_nLvlDiff++;
		// HealthPoint reads m_nCurLvl, not m_nLvlDiff, so the refill reaches the new maximum only
		// if Experience has already raised the current level.
		m_fCurHthPt = HealthPoint;
	}

	public void ResetSkillSeqence()
	{
		// The sequence holds the indices 0 to Count-1 in order.
		m_SkillSeqList.Clear();

		for( int i = 0; i < this.SkillList.Count; ++i )
		{
			m_SkillSeqList.Add( i );
		}
	}

	public void RechargeSkill( int nTh )
	{
		for( int i = 0; i < m_SkillSeqList.Count; ++i )
		{
			// Keeps each index at most once, appending it at the end.
			if( m_SkillSeqList[i] == nTh ) return;
		}

		m_SkillSeqList.Add( nTh );
	}

	public void UseSkill( int nTh )
	{
		for( int i = 0; i < m_SkillSeqList.Count; ++i )
		{
			// Removal while iterating forward relies on each index appearing only once, as
			// RechargeSkill and ResetSkillSeqence keep it.
			if( m_SkillSeqList[i] == nTh )
				m_SkillSeqList.RemoveAt( i );
		}
	}

	public void ResetActive()
	{
		m_fActAtk = 0f;
		m_fActDef = 0f;
		m_fActAtkSpd = 0f;
		m_fActCrt = 0f;
	}


	// 캐릭터 강화 포인트 산출에 사용함.
	//
	public float GetPsvPer( int nGrade )
	{
		// For example, max enchant 5 at grade 3 gives 1.1. A grade above the max enchant gives
		// less than 1.
		return ( 1 + ( MaxEnchant - nGrade ) * 0.05f );
	}

	// 캐릭터 강화 포인트 산출
	//
	public int GetEnchPoint( int nGrade )
	{
		// For example, max enchant 3 gives 600, and level 30 or above makes it 660. Adding 100
		// accumulated points × 0.3 gives 690. At grade 3 that is × 1 = 690, truncated.
		return (int)((((float)BaseEnchPoint * ( m_nLvl >= 30 ? 1.1f : 1f ) + m_nAccEnchPt * 0.3f ) * GetPsvPer( nGrade )));
	}

	// 캐릭터 강화 비용 산출
	//
	public int GetEnchGold()
	{
		// For example, max enchant 3 with enchant 2 gives 1000 + 3 × (500 + 200) = 3100.
		return 1000 + ( MaxEnchant * ( ( 250 * m_nEnch ) + 200 ) );
	}
	
	public float GetAttackByEnchant( int nEnch )
	{
		// For example, base 100 at level 11 with max enchant 3 gives 200 + 9 = 209 at nEnch 0.
		// Level 1 leaves only base × (1 + 0.03 × nEnch).
		float	atk = ( m_charVO.attackPoint * (1f + (m_nLvl-1) * 0.1f) + m_charVO.maxEnchant * 0.03f * Mathf.Pow((m_nLvl-1), 2) )
						* ( 1f + 0.03f * nEnch );
		
		return atk;
	}

	public float GetDefenceByEnchant( int nEnch )
	{
		float	def = ( m_charVO.defencePoint * (1f + (m_nLvl-1) * 0.1f) + m_charVO.maxEnchant * 0.03f * Mathf.Pow((m_nLvl-1), 2) )
						* ( 1f + 0.03f * nEnch );

		return def;
	}

	public float GetHealthByEnchant( int nEnch )
	{
		float	hlt = ( m_charVO.healthPoint * (1f + (m_nLvl-1) * 0.1f) + m_charVO.maxEnchant * 0.1f * Mathf.Pow((m_nLvl-1), 2) )
						* ( 1f + 0.03f * nEnch );

		return hlt;
	}

	public float GetEnchPer( int nMaxEnch )
	{
		// Equal or higher gives 1. Six or more grades below gives 0.002.
		int	nVal = nMaxEnch - m_charVO.maxEnchant;

		if( nVal >= 0 ) return 1.0f;
		else if( nVal == -1 ) return 0.5f;
		else if( nVal == -2 ) return 0.25f;
		else if( nVal == -3 ) return 0.1f;
		else if( nVal == -4 ) return 0.03f;
		else if( nVal == -5 ) return 0.01f;
		else return 0.002f;
	}

	public int GetEnchBonus( int nMaxEnch )
	{
		int	nVal = nMaxEnch - m_charVO.maxEnchant;

		if( nVal >= 0 ) return 10;
		else if( nVal == -1 ) return 5;
		else if( nVal == -2 ) return 3;
		else if( nVal == -3 ) return 1;
		else return 0;
	}


	// 현재 체력을 가득 채운다.
	//
	public void ResetHealth()
	{
		m_fCurHthPt = HealthPoint;
	}
};
