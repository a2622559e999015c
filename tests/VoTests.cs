// The value-object rules the jobs rest on (battle stats, enchant, sell, active item, post box,
// achievements), checked against values worked out by hand from the formulas in the VO files.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

public class VoTests
{
	public VoTests()
	{
		// the VOs format and parse dates with the current culture
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}

	/// <summary>atk 120 in 2 hits, def 50, hp 1000, move 4, attack speed 1, critical 0.1; attack increase 0 (no random factor).</summary>
	static CCharacterVO Char(int nMaxEnch)
	{
		return new CCharacterVO(1, "Knight", "c01_knight", "c01", "W", 1, nMaxEnch, 120f, 2, 1f, 3f, 0.1f, 50f, 0f, 1000f, 4f, 0);
	}

	/// <summary>A hero: its constructor asks CGameProxy.Instance for the active item's cooldown and the max level.</summary>
	static CHeroVO Hero(int nLvl, int nEnch, int nMaxEnch, int nRSt = 0, int nGSt = 0, int nYSt = 0)
	{
		if (CGameProxy.Instance == null) new GameObject("GameController").AddComponent<CGameProxy>();
		CGameProxy gp = CGameProxy.Instance;
		if (gp.GetActiveItem(1) == null) gp.ActiveItemList.Add(new CActiveItemVO(0, 0f, new CGameItemVO("A", 1, "Rage", "", 0.1f, 10, 60, 0, "", "", 0)));
		FieldInfo fi = typeof(CGameProxy).GetField("m_lvlMngr", BindingFlags.Instance | BindingFlags.NonPublic);
		if (fi.GetValue(gp) == null) fi.SetValue(gp, new CLevelManager());
		return new CHeroVO(1, "Knight", 0, 0, nLvl, 100, 0, nEnch, 0, nRSt, nGSt, nYSt, 1, Char(nMaxEnch));
	}

	// EL = Lvl (Ench 0) or Lvl + 2*Ench + 0.5; f = 0.7 + 0.3*EL
	// AttackPoint = (120*f + red stone)/2; DefencePoint = 50*f + green stone; red/green stone by %10: 1→42, 2→79, 3→135
	// HealthPoint = 1000*EL*f*(50 + 8*3)/(8*3*EL + 50*f); MoveSpeed = 4*(1 + (YSt%10)*0.03)
	[Theory]
	[InlineData(10, 0, 0, 0, 0, 10f, 222f, 185f, 6442.353f, 4f)]         // f = 3.7: HP = 37000*74/425
	[InlineData(10, 2, 0, 0, 0, 14.5f, 303f, 252.5f, 9023.564f, 4f)]     // EL = 14.5, f = 5.05: HP = 73225*74/600.5
	[InlineData(10, 0, 2, 13, 4, 10f, 261.5f, 320f, 6442.353f, 4.48f)]   // (444+79)/2; 185+135; 4*1.12
	public void HeroStatsGrowWithLevelEnchantAndStones(int nLvl, int nEnch, int nRSt, int nGSt, int nYSt,
		float fEL, float fAtk, float fDef, float fHp, float fMv)
	{
		CHeroVO hero = Hero(nLvl, nEnch, 3, nRSt, nGSt, nYSt);
		Assert.Equal(fEL, hero.EnchantLevel, 0.001f);
		Assert.Equal(fAtk, hero.AttackPoint, 0.01f);
		Assert.Equal(fDef, hero.DefencePoint, 0.01f);
		Assert.Equal(fHp, hero.HealthPoint, 0.01f);
		Assert.Equal(fMv, hero.MoveSpeed, 0.001f);
	}

	[Fact]
	public void HeroBuffsAddToTheBaseStats()
	{
		CHeroVO hero = Hero(1, 0, 3);
		hero.BuffAttack = 0.2f; hero.ActiveAttack = 0.1f; hero.DebuffAttack = 0.1f;
		hero.BuffDefence = 0.5f;
		hero.BuffAttackSpeed = 0.25f;
		hero.ActiveCritical = 0.05f;
		Assert.Equal(72f, hero.AttackPoint, 0.01f);        // 60*(1 + 0.2 + 0.1 - 0.1)
		Assert.Equal(75f, hero.DefencePoint, 0.01f);       // 50*(1 + 0.5)
		Assert.Equal(1.25f, hero.AttackSpeed, 0.001f);     // 1*(1 + 0.25)
		Assert.Equal(0.15f, hero.CriticalRatio, 0.001f);   // 0.1 + 0.05
		hero.Reset();
		Assert.Equal(60f, hero.AttackPoint, 0.01f);        // buffs and actives cleared
		Assert.Equal(50f, hero.DefencePoint, 0.01f);
	}

	// Success chance of an offering: d = offering's max enchant - target's (7); bonus points by the same d
	[Theory]
	[InlineData(7, 1.0f, 10)]
	[InlineData(6, 0.5f, 5)]
	[InlineData(5, 0.25f, 3)]
	[InlineData(4, 0.1f, 1)]
	[InlineData(3, 0.03f, 0)]
	[InlineData(2, 0.01f, 0)]
	[InlineData(1, 0.002f, 0)]
	public void EnchantChanceAndBonusFallWithTheOfferingsGrade(int nOfferMaxEnch, float fPer, int nBonus)
	{
		CHeroVO hero = Hero(10, 0, 7);
		Assert.Equal(fPer, hero.GetEnchPer(nOfferMaxEnch));
		Assert.Equal(nBonus, hero.GetEnchBonus(nOfferMaxEnch));
	}

	[Fact]
	public void EnchantCostAndSellPriceFollowTheGrade()
	{
		CHeroVO hero = Hero(10, 2, 3);
		Assert.Equal(3100, hero.GetEnchGold());    // 1000 + MaxEnchant*(250*Enchant + 200) = 1000 + 3*700
		Assert.Equal(400, hero.SellPrice);         // 100*2^(MaxEnchant-1)
	}

	// f = 0.7 + 0.3*Lvl; AttackPoint = 120*f*AtkRatio/2*(1 + buff); DefencePoint = 50*f*DefRatio*(1 + buff)
	// HealthPoint = 1000*Lvl*f*74/(24*Lvl + 50*f)*HthRatio; MoveSpeed = 4*ratio, ratio "D" 0.6, "B" 0.5..0.6, other 0.8..1.2
	[Theory]
	[InlineData(1, 1f, 1f, 1f, "N", 0f, 60f, 50f, 1000f, 3.2f, 4.8f)]
	[InlineData(5, 1.5f, 2f, 0.5f, "D", 0f, 198f, 220f, 1769.565f, 2.4f, 2.4f)]     // f = 2.2: HP = 11000*74/230*0.5
	[InlineData(5, 1.5f, 2f, 0.5f, "B", 0.5f, 297f, 330f, 1769.565f, 2f, 2.4f)]     // 198*1.5; 220*1.5
	public void MonsterStatsGrowWithLevelAndRatios(int nLvl, float fAtkR, float fDefR, float fHthR, string sTyp, float fBuff,
		float fAtk, float fDef, float fHp, float fMvMin, float fMvMax)
	{
		CMonsterVO mon = new CMonsterVO(100114, 10, nLvl, sTyp, 1f, 5, 9, fAtkR, fDefR, fHthR, Char(3), false);
		mon.BuffAttack = fBuff; mon.BuffDefence = fBuff;
		Assert.Equal(fAtk, mon.AttackPoint, 0.01f);
		Assert.Equal(fDef, mon.DefencePoint, 0.01f);
		Assert.Equal(fHp, mon.HealthPoint, 0.01f);
		Assert.InRange(mon.MoveSpeed, fMvMin - 0.001f, fMvMax + 0.001f);
		mon.Reset();
		Assert.Equal(fAtk / (1 + fBuff), mon.AttackPoint, 0.01f);
	}

	[Fact]
	public void DamageAndHealingStayWithinZeroAndFullHealth()
	{
		CHeroVO hero = Hero(1, 0, 3);                                  // HP 1000
		CMonsterVO mon = new CMonsterVO(100114, 10, 1, "N", 1f, 5, 9, 1f, 1f, 1f, Char(3), false);   // HP 1000
		hero.AddHealthPoint(-300f); mon.AddHealthPoint(-300f);
		Assert.Equal(700f, hero.CurrentHealthPoint, 0.01f); Assert.Equal(0.7f, mon.CurrentHealthRatio, 0.001f);
		hero.AddHealthPoint(500f); mon.AddHealthPoint(500f);
		Assert.Equal(1000f, hero.CurrentHealthPoint, 0.01f); Assert.Equal(1f, mon.CurrentHealthRatio, 0.001f);
		hero.AddHealthPoint(-5000f); mon.AddHealthPoint(-5000f);
		Assert.Equal(0f, hero.CurrentHealthRatio); Assert.Equal(0f, mon.CurrentHealthPoint);
	}

	// Value = 0.1 + 0.02*Lvl; Gold = ceil((n^3 + 10n^2 - Lvl + 1 - 10)/100)*100 with n = Lvl+1; Dia = ceil(Gold/1000)
	[Theory]
	[InlineData(0, 1, "Attack +{0}%", 0.1f, 100, 1, "Attack +10%")]                   // (1+10-0+1-10)/100 = 0.02 → 1
	[InlineData(2, 2, "{0}s of speed +{1}%", 0.14f, 200, 1, "10s of speed +14%")]     // (27+90-2+1-10)/100 = 1.06 → 2
	[InlineData(5, 9, "Invincible for {0}s", 0.2f, 600, 1, "Invincible for 10s")]     // (216+360-5+1-10)/100 = 5.62 → 6
	[InlineData(9, 7, "Revive", 0.28f, 2000, 2, "Revive")]                            // (1000+1000-9+1-10)/100 = 19.82 → 20
	public void ActiveItemValuePriceAndDescriptionFollowItsLevel(int nLvl, int nCd, string sDes, float fVal, int nGold, int nDia, string sText)
	{
		CActiveItemVO act = new CActiveItemVO(nLvl, 0.02f, new CGameItemVO("A", nCd, "item", "", 0.1f, 10, 60, 0, sDes, "", 0));
		Assert.Equal(fVal, act.Value, 0.0001f);
		Assert.Equal(nGold, act.Gold);
		Assert.Equal(nDia, act.Dia);
		Assert.Equal(sText, act.Description);
	}

	// CurrentCount = AchieveCount once CurrentCount >= the tier's accumulated count, else cur - (acc - tier)
	[Theory]
	[InlineData(25, 10, 30, 5)]       // 25 - (30 - 10)
	[InlineData(30, 10, 30, 10)]      // tier reached: capped at the tier's count
	public void AchievementProgressCountsWithinTheCurrentTier(int nCur, int nTier, int nAcc, int nShown)
	{
		CAchieveVO achv = new CAchieveVO(1, 2, nCur, "N", "Hunter", 5, nTier, "Defeat {0} monsters", 1, 100, nAcc);
		Assert.Equal(nShown, achv.CurrentCount);
		Assert.Equal("Defeat " + nTier + " monsters", achv.Contents);
		Assert.Equal("Clear the tutorial", new CAchieveVO(2, 1, 0, "N", "T", 1, 1, "Clear the tutorial", 1, 1, 1).Contents);
	}

	// GetRemainTime: days (+ hours), else hours (+ minutes), else minutes, else "< 1 Min"; "Left" appended; "" once expired
	[Theory]
	[InlineData(2, 3, 5, 0, "2D 3H Left")]
	[InlineData(2, 0, 5, 0, "2D Left")]
	[InlineData(0, 5, 30, 0, "5H 30M Left")]
	[InlineData(0, 5, 0, 20, "5H Left")]
	[InlineData(0, 0, 42, 10, "42M Left")]
	[InlineData(0, 0, 0, 30, "< 1 MinLeft")]
	[InlineData(0, 0, 0, -1, "")]
	public void PostTimeLeftIsShownInItsLargestUnits(int nD, int nH, int nM, int nS, string sLeft)
	{
		CPostItemVO post = new CPostItemVO(7, "GM", 1, 500, "Welcome", "", 86400, "Gold", "2024-01-10 12:00:00");
		DateTime dtNow = new DateTime(2024, 1, 10, 12, 0, 0) - new TimeSpan(nD, nH, nM, nS);
		Assert.Equal(sLeft, post.GetRemainTime(dtNow));
	}
}
