// Stand-in for the game server: the commands of the team screen "team" (CTeamController) and the crystals screen "jewel" (CJewelController).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Commands
{
	/// <summary>offering's tier minus the hero's (0, −1 … −6) → the share of the success chance it brings and the points (%) it leaves after a failure (CHeroVO.GetEnchPer / GetEnchBonus)</summary>
	static readonly double[] ENCH_PER = { 1, 0.5, 0.25, 0.1, 0.03, 0.01, 0.002 };
	static readonly int[] ENCH_BONUS = { 10, 5, 3, 1, 0, 0, 0 };

	/// <summary>hno1 into slot rno (0-2) of the active team, trading places when it is already in it; rno -1 takes it out → nTeam | team, slot, heroNo…</summary>
	void ExchangeHeroes()
	{
		string[] hero = MyHero(Attr("hno1"));
		int nSlot = IntAttr("rno"), nTeam = AcntInt("ActiveTeam");
		Table t = T("teams");
		string[] cur = t.Find("Acnt", m_lnAcntNo, "Team", nTeam, "HeroNo", hero[1]);
		if (nSlot > 2)
			throw new CommandError(-3, "no such slot");
		if (nSlot < 0)
			t.Rows.Remove(cur);
		else
		{
			string[] dst = t.Find("Acnt", m_lnAcntNo, "Team", nTeam, "Slot", nSlot);
			if (dst != null && cur != null)
				t.Set(dst, "Slot", t.Get(cur, "Slot"));
			else if (dst != null)
				t.Rows.Remove(dst);
			if (cur != null)
				t.Set(cur, "Slot", nSlot);
			else
				t.Add(m_lnAcntNo, nTeam, nSlot, hero[1]);
		}
		AddList(t.Where("Acnt", m_lnAcntNo).Select(r => Row(r[1], r[2], r[3])).ToList(), false);
	}

	/// <summary>
	/// hno, mat "h:h:h": upgrades a hero with up to three offerings (gone either way) for Ceil(EnchGold × 2 × (1 − 0.5^n)) gold. Success by the chance
	/// the screen shows: 1 − Π(1 − share of each offering), plus the hero's points (%), which a failure raises by the offerings' bonus
	/// → result (1 success: what the screen reads; 0 failure) | heroNo | the offerings "h:h" | ACCT | HEROUPD
	/// </summary>
	void EnchantHero()
	{
		Table h = T("heroes");
		string[] hero = MyHero(Attr("hno"));
		int nMax = MaxEnch(hero), nEnch = h.Int(hero, "Ench");
		if (nEnch >= nMax)
			throw new CommandError(-4, "Maximum Upgrade Reached.");
		List<string[]> mats = Attr("mat").Split(':').Distinct().Select(MyHero).ToList();
		if (mats.Count > 3 || mats.Contains(hero))
			throw new CommandError(-3, "Please choose your offerings.");
		SpendGold((int)Math.Ceiling((1000 + nMax * (250 * nEnch + 200)) * 2 * (1 - Math.Pow(0.5, mats.Count))));
		double fFail = 1;
		int nBonus = 0;
		foreach (string[] mat in mats)
		{
			int nIdx = Math.Clamp(nMax - MaxEnch(mat), 0, 6);
			fFail *= 1 - ENCH_PER[nIdx];
			nBonus += ENCH_BONUS[nIdx];
			DropHero(mat);
		}
		bool bOk = Random.Shared.NextDouble() * 100 < (1 - fFail) * 100 + h.Int(hero, "AccEnchPt");
		h.Set(hero, "Ench", bOk ? nEnch + 1 : nEnch);
		h.Set(hero, "AccEnchPt", bOk ? 0 : h.Int(hero, "AccEnchPt") + nBonus);
		Add(bOk ? 1 : 0);
		Add(hero[1]);
		Add(string.Join(":", mats.Select(m => m[1])));
		m_rows.Add(AcctRow());
		m_rows.Add(HeroUpdRow(hero));
	}

	/// <summary>hno1, hno2: fuses two fully upgraded level-30 heroes of one tier into a new level-1 hero of a random character of the next tier → hno1 | hno2 | ACCT | nRows | HERO…</summary>
	void ComposeHero()
	{
		string[] h1 = MyHero(Attr("hno1")), h2 = MyHero(Attr("hno2"));
		int nMax = MaxEnch(h1);
		if (h1 == h2 || MaxEnch(h2) != nMax || !FullHero(h1) || !FullHero(h2))
			throw new CommandError(-4, "Only fully upgraded level 30\nheroes can be fused.");
		List<string[]> chars = T("characters").Where("Hero", "Y").Where(c => T("characters").Int(c, "MaxEnchant") == nMax + 1).ToList();
		if (chars.Count == 0)
			throw new CommandError(-4, "Tier 7 heroes cannot be fused.");
		DropHero(h1);
		DropHero(h2);
		List<string[]> heroes = SummonHeroes(1, chars);
		Add(h1[1]);
		Add(h2[1]);
		m_rows.Add(AcctRow());
		AddList(HeroRows(heroes), false);
	}

	/// <summary>hno: sells a hero for 100 × 2^(tier − 1) gold (CHeroVO.SellPrice); the last 3 heroes stay → heroNo | gold | ACCT</summary>
	void SellHero()
	{
		string[] hero = MyHero(Attr("hno"));
		if (T("heroes").Where("Acnt", m_lnAcntNo).Count <= 3)
			throw new CommandError(-4, "The last 3 heroes cannot be sold.");
		int nGold = 100 << (MaxEnch(hero) - 1);
		DropHero(hero);
		AddGold(nGold);
		Add(hero[1]);
		Add(nGold);
		m_rows.Add(AcctRow());
	}

	/// <summary>icd: sells one stone (100CG: C colour 1-3, G grade 1-3) for 100 × 5^(G − 1) gold → itemCd | gold | ACCT</summary>
	void SellJewel()
	{
		int nItemCd = StoneAttr();
		TakeItem(nItemCd, 1, "Not enough Crystals.");
		int nGold = 100 * (int)Math.Pow(5, nItemCd % 10 - 1);
		AddGold(nGold);
		Add(nItemCd);
		Add(nGold);
		m_rows.Add(AcctRow());
	}

	/// <summary>hno, icd: sets a stone in the hero's socket of its colour (RSt, GSt, YSt: the item code); the stone there before is gone → jewelCd | HEROUPD</summary>
	void EquipJewel()
	{
		string[] hero = MyHero(Attr("hno"));
		int nItemCd = StoneAttr();
		TakeItem(nItemCd, 1, "Not enough Crystals.");
		T("heroes").Set(hero, new[] { "RSt", "GSt", "YSt" }[nItemCd / 10 % 10 - 1], nItemCd);
		Add(nItemCd);
		m_rows.Add(HeroUpdRow(hero));
	}

	/// <summary>
	/// icd: 100 crystals (10000) make a grade-1 stone of a random colour; 5 stones of grade 1 or 2 make one of the next grade, or (3 times in 10) fail and are gone
	/// → "Y"/"N" | icd (both screens check it against the code they sent) | the made stone's code | nItem | ITEM…
	/// </summary>
	void MakeStone()
	{
		int nItemCd = IntAttr("icd");
		bool bCrystal = nItemCd == 10000;
		if (!bCrystal && (!IsStone(nItemCd) || nItemCd % 10 == 3))
			throw new CommandError(-3, "no such recipe");
		int nMadeCd = bCrystal ? 10001 + 10 * Random.Shared.Next(1, 4) : nItemCd + 1;
		TakeItem(nItemCd, bCrystal ? 100 : 5, "Not enough Crystals.");
		bool bOk = bCrystal || Random.Shared.Next(10) >= 3;
		if (bOk)
			AddItem(nMadeCd, 1);
		Add(bOk ? "Y" : "N");
		Add(nItemCd);
		Add(nMadeCd);
		AddList(ItemRows(), false);
	}

	/// <summary>
	/// hno, icd: changes a hero's active skill, once the diamond transaction 10200 + its tier was paid and delivered
	/// (AddUseDiaTran → portal UpdGameUserCash → UpdUseDiaTran, whose flag "1" makes the client send this) → itemCd | ACCT | HEROUPD
	/// </summary>
	void SetActiveItem()
	{
		string[] hero = MyHero(Attr("hno"));
		int nItemCd = IntAttr("icd");
		if (T("gameitems").Find("Div", "A", "ItemCd", nItemCd) == null)
			throw new CommandError(-3, "no such active skill");
		UsePaidTran(10200 + MaxEnch(hero), -5);
		T("heroes").Set(hero, "Act", nItemCd);
		Add(nItemCd);
		m_rows.Add(AcctRow());
		m_rows.Add(HeroUpdRow(hero));
	}

	/// <summary>
	/// hno, prtct "a:b:c" (1 = locked, at most two): forges new gear (gears.tsv, legends.tsv) for each part not locked, for (5 × tier × (tier − 1)) / 2 + 20
	/// crystals and 5 times that in gold for each lock → heroNo | ACCT | nEq | EQUIP… Z | nItem | ITEM…
	/// </summary>
	void SelectEquipment()
	{
		string[] hero = MyHero(Attr("hno"));
		string[] arrLock = Attr("prtct").Split(':');
		int nTier = MaxEnch(hero), nBase = 5 * nTier * (nTier - 1) / 2 + 20, nLocks = arrLock.Count(s => s == "1");
		if (arrLock.Length != 3 || nLocks > 2)
			throw new CommandError(-3, "Only up to 2 gear parts can be locked.");
		if (Have(10000) < nBase)
			throw new CommandError(-2, "Not enough Crystals.");
		SpendGold(nLocks * nBase * 5);
		AddItem(10000, -nBase);
		Table e = T("equips"), g = T("gears"), l = T("legends");
		for (int nCat = 1; nCat <= 3; nCat++)
		{
			if (arrLock[nCat - 1] == "1")
				continue;
			int nRnd = Random.Shared.Next(100);
			string[] gear = g.Find("CatCd", nCat, "Grade", nRnd < 60 ? 1 : nRnd < 90 ? 2 : 3);
			string[] lgd = Random.Shared.Next(5) == 0 ? l.Rows[Random.Shared.Next(l.Rows.Count)] : new[] { "0", "", "0" };
			string[] old = e.Find("HeroNo", hero[1], "CatCd", nCat);
			if (old != null)
				e.Rows.Remove(old);
			int nAt = e.Rows.FindLastIndex(r => r[0] == hero[1]);
			e.Rows.Insert(nAt < 0 ? e.Rows.Count : nAt + 1, new[] { hero[1], nCat.ToString(), g.Get(gear, "EqmtCd"), lgd[0],
				(Random.Shared.Next(g.Int(gear, "MinVal"), g.Int(gear, "MaxVal") + 1) * nTier).ToString(), lgd[2], g.Get(gear, "EqmtName"), g.Get(gear, "Grade"), lgd[1] });
		}
		Add(hero[1]);
		m_rows.Add(AcctRow());
		AddList(e.Where("HeroNo", hero[1]).Select(r => string.Join(FIELD, r)).ToList(), true);
		AddList(ItemRows(), false);
	}

	/// <summary>A hero of the account (-3 when it is none of its heroes).</summary>
	string[] MyHero(string sHeroNo)
	{
		return T("heroes").Find("Acnt", m_lnAcntNo, "HeroNo", sHeroNo) ?? throw new CommandError(-3, "no such hero");
	}

	/// <summary>the hero's tier: its character's MaxEnchant</summary>
	int MaxEnch(string[] hero) { return int.Parse(HeroChar(hero, "MaxEnchant")); }

	/// <summary>fully upgraded and level 30 or more: what fusion asks</summary>
	bool FullHero(string[] hero)
	{
		return T("heroes").Int(hero, "Ench") == MaxEnch(hero) && HeroLevel(hero) >= 30;
	}

	/// <summary>Takes a hero away with its places in the teams and arena decks and its gear.</summary>
	void DropHero(string[] hero)
	{
		T("heroes").Rows.Remove(hero);
		T("teams").Rows.RemoveAll(r => r[0] == hero[0] && r[3] == hero[1]);
		T("decks").Rows.RemoveAll(r => r[0] == hero[0] && r[3] == hero[1]);
		T("equips").Rows.RemoveAll(r => r[0] == hero[1]);
	}

	/// <summary>stones: 100CG, C colour 1 red, 2 green, 3 yellow; G grade 1-3</summary>
	static bool IsStone(int nItemCd)
	{
		return nItemCd / 100 == 100 && nItemCd / 10 % 10 is >= 1 and <= 3 && nItemCd % 10 is >= 1 and <= 3;
	}

	/// <summary>icd: a stone, refusing (-3) anything else</summary>
	int StoneAttr()
	{
		return IsStone(IntAttr("icd")) ? IntAttr("icd") : throw new CommandError(-3, "no such stone");
	}
}
