// Stand-in for the game server: the commands of the area map (CAreaMap), the dungeon stages (CPlayer, CUIController) and the tutorial.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class Commands
{
	/// <summary>areaCd | dgnCd of the dungeon the account rules (of those, the one it won last), 0 | 0 when it rules none</summary>
	void GetRulerInfo()
	{
		string[] rec = T("records").Where("Acnt", m_lnAcntNo).Where(r => Ruler(r[1], r[2]) == r).OrderBy(r => r[4]).LastOrDefault();
		m_rows.Add(rec == null ? "0" : rec[1]);
		m_rows.Add(rec == null ? "0" : rec[2]);
	}

	/// <summary>acd, dcd → 0 | gold | ruler (acnt, nick, time, img, accExpr; 0 and empty when unoccupied) | nRows | MERC…</summary>
	void GetRulerOfDungeon()
	{
		Dungeon(Attr("acd"), Attr("dcd"));
		string[] rec = Ruler(Attr("acd"), Attr("dcd"));
		string[] acnt = rec == null ? null : T("accounts").Find("AccountNo", rec[0]);
		m_rows.Add("0");
		m_rows.Add(Acnt("Gold"));
		m_rows.Add(acnt == null ? Row(0, "", 0, "", 0) : Row(rec[0], T("accounts").Get(acnt, "Nickname"), rec[3], T("accounts").Get(acnt, "ProfileImage"), T("accounts").Get(acnt, "AccExperience")));
		AddList(Tickets() ? MercRows() : new List<string>(), false);
	}

	/// <summary>
	/// acd, dcd, picds (boost slots 1-5 ":", charged in gold) → areaCd | dgnCd | ACCT | the stage lists | nDrop | DROP… Z | nMerc | MERC…
	/// The wing is taken by the portal (UpdGamePlayPoint -1) after the reply.
	/// </summary>
	void GetDungeonStageList()
	{
		string sAreaCd = Attr("acd"), sDgnCd = Attr("dcd");
		Dungeon(sAreaCd, sDgnCd);
		m_state.UpdateWing();
		if (AcntInt("Wing") <= 0)
			throw new CommandError(-4, "Not enough Wings.");
		List<string[]> pss = GameItemRows("P").Select(r => r.Split(FIELD)).ToList();
		SpendGold(Attr("picds").Split(':', StringSplitOptions.RemoveEmptyEntries).Sum(s => int.Parse(pss[int.Parse(s) - 1][7])));
		SetAcnt("MapCharacterPos", int.Parse(sAreaCd) * 100 + int.Parse(sDgnCd));
		m_rows.Add(sAreaCd);
		m_rows.Add(sDgnCd);
		m_rows.Add(AcctRow());
		AddStageLists(sAreaCd, sDgnCd, true);
		AddList(Tickets() ? MercRows() : new List<string>(), false);
	}

	/// <summary>acd 0, dcd 1: the dungeon after the tutorial → nHeroRows | HERO… (the tutorial's heroes) | the stage lists | nDrop | DROP…</summary>
	void GetDungeonStageList2()
	{
		Dungeon(Attr("acd"), Attr("dcd"));
		AddList(HeroRows(T("heroes").Where("Acnt", 0)), false);
		AddStageLists(Attr("acd"), Attr("dcd"), false);
	}

	/// <summary>The tutorial is done → (nothing)</summary>
	void UpdTutorial() { SetAcnt("Tutorial", "Y"); }

	/// <summary>hno, icd: a hero of the account uses its active skill (free) → itemCd | ACCT</summary>
	void UseActiveItem()
	{
		if (T("heroes").Find("Acnt", m_lnAcntNo, "HeroNo", Attr("hno")) == null || T("gameitems").Find("Div", "A", "ItemCd", Attr("icd")) == null)
			throw new CommandError(-3, "no such hero or active skill");
		m_rows.Add(Attr("icd"));
		m_rows.Add(AcctRow());
	}

	/// <summary>
	/// acd, dcd, ptm, gd, yn, hros, expr, itm (crystals), dcnt (kills), fno/fhno (mercenary, -1 none), pss: the end of a dungeon →
	/// mercOwner (0 none) | scoreboard | recordYn | ACCT | nUpd | HEROUPD… | nNew | HERO… Z | nItem | ITEM…
	/// Scoreboard (back-quote separated): areaCd, dgnCd, time, gold, win Y/N, kills, "e:e:e", new ruler Y/N, crystals, hero at max level Y/N, account level up Y/N.
	/// </summary>
	void SaveGameResult()
	{
		string sAreaCd = Attr("acd"), sDgnCd = Attr("dcd");
		Dungeon(sAreaCd, sDgnCd);
		bool bWin = Attr("yn") == "Y";
		int nGold = bWin ? IntAttr("gd") : 0, nJwl = bWin ? IntAttr("itm") : 0;
		Table h = T("heroes");
		string[] arrHno = Attr("hros").Split(':'), arrExp = Attr("expr").Split(':');
		List<string[]> heroes = arrHno.Select(s => h.Find("Acnt", m_lnAcntNo, "HeroNo", s) ?? throw new CommandError(-3, "no such hero " + s)).ToList();
		int nMaxExpr = int.Parse(T("levels").Rows.Last()[2]), nMaxLvl = int.Parse(T("levels").Rows.Last()[0]);
		bool bMax = false;
		for (int i = 0; i < heroes.Count; i++)
		{
			int nOld = h.Int(heroes[i], "AccExpr");
			h.Set(heroes[i], "AccExpr", Math.Min(nMaxExpr, nOld + int.Parse(arrExp[i])));
			if (Level("levels", nOld)[0] < nMaxLvl && HeroLevel(heroes[i]) == nMaxLvl)
			{
				bMax = true;
				SendPost("Max Level", 10000, 100, h.Get(heroes[i], "HeroName") + " reached the max level.");
			}
		}
		string sAcntLvl = AcntLevelRow(m_acnt)[0];
		SetAcnt("AccExperience", AcntInt("AccExperience") + arrExp.Sum(int.Parse) / 3);
		string[] lvl = AcntLevelRow(m_acnt);
		bool bLvlUp = lvl[0] != sAcntLvl;
		if (bLvlUp && lvl[7] != "20002")
			SendPost("Level Up", int.Parse(lvl[7]), int.Parse(lvl[8]), "Account level " + lvl[0] + " reward");
		AddGold(nGold);
		int nAdd = Math.Min(nJwl, int.Parse(lvl[6]) - Have(10000));
		if (nAdd > 0)
			AddItem(10000, nAdd);
		bool bRecord = false, bRuler = false;
		SetAcnt("IsNewDungeon", "N");
		if (bWin)
		{
			bool bWasRuler = Ruler(sAreaCd, sDgnCd)?[0] == m_lnAcntNo.ToString();
			string[] rec = T("records").Find("Acnt", m_lnAcntNo, "AreaCd", sAreaCd, "DgnCd", sDgnCd);
			if (rec == null || double.Parse(Attr("ptm"), CultureInfo.InvariantCulture) < double.Parse(rec[3], CultureInfo.InvariantCulture))
			{
				rec = rec ?? T("records").Add(m_lnAcntNo, sAreaCd, sDgnCd, "", "");
				T("records").Set(rec, "Time", Attr("ptm"));
				T("records").Set(rec, "LastUpd", Now());
				bRecord = true;
			}
			bRuler = !bWasRuler && Ruler(sAreaCd, sDgnCd)[0] == m_lnAcntNo.ToString();
			List<string[]> dgns = T("dungeons").Where("AreaCd", sAreaCd);
			int nNum = int.Parse(sAreaCd) * 100 + (dgns.Last()[1] == sDgnCd ? 15 : int.Parse(sDgnCd));
			if (nNum > AcntInt("CurrentAreaNum"))
			{
				SetAcnt("IsNewDungeon", "Y");
				SetAcnt("CurrentAreaNum", nNum);
				SetAcnt("ClearAreaCode", sAreaCd);
				SetAcnt("ClearDungeonCode", sDgnCd);
			}
		}
		string[] owner = Attr("fno") == "-1" ? null : T("accounts").Find("AccountNo", Attr("fno"));
		if (owner != null)
		{
			SetAcnt("MercUseCount", AcntInt("MercUseCount") + 1);
			T("accounts").Set(owner, "MercRentCount", int.Parse(T("accounts").Get(owner, "MercRentCount")) + 1);
		}
		m_rows.Add(owner == null ? "0" : Attr("fno"));
		m_rows.Add(string.Join("`", sAreaCd, sDgnCd, Attr("ptm"), nGold, bWin ? "Y" : "N", Attr("dcnt"), string.Join(":", arrExp), bRuler ? "Y" : "N", nJwl, bMax ? "Y" : "N", bLvlUp ? "Y" : "N"));
		m_rows.Add(bRecord ? "Y" : "N");
		m_rows.Add(AcctRow());
		AddList(heroes.Select(HeroUpdRow).ToList(), false);
		AddList(new List<string>(), true);
		AddList(ItemRows(), false);
	}

	/// <summary>
	/// icd, cnt, dia (0, or 10 diamonds of paid cash for a second card): the reward card picked → ACCT | nRows | HERO… Z | nItem | ITEM…
	/// icd 0 = gold, 1-9999 = a hero of that character, else an item; given as GiveItem does, to the post box when it does not fit.
	/// </summary>
	void ReceiveRewardsItem()
	{
		int nItemCd = IntAttr("icd"), nCnt = IntAttr("cnt"), nDia = IntAttr("dia");
		if (nDia > 0)
		{
			if (m_state.Cash < nDia)
				throw new CommandError(-2, "Not enough Diamonds.");
			m_state.Cash -= nDia;
		}
		List<string[]> heroes = new List<string[]>();
		int nCd = nItemCd > 0 && nItemCd < 10000 ? 40000 + nItemCd : nItemCd;
		if (GiveItem(nCd, nCnt, heroes) < 0)
			SendPost("Reward", nCd, nCnt, "The reward did not fit.");
		m_rows.Add(AcctRow());
		AddList(HeroRows(heroes), true);
		AddList(ItemRows(), false);
	}

	/// <summary>the dungeon's row, refusing (-3) an unknown one</summary>
	string[] Dungeon(string sAreaCd, string sDgnCd)
	{
		return T("dungeons").Find("AreaCd", sAreaCd, "DgnCd", sDgnCd) ?? throw new CommandError(-3, "no such dungeon");
	}

	/// <summary>the best (shortest) record of a dungeon, i.e. its ruler's; null when unoccupied</summary>
	string[] Ruler(string sAreaCd, string sDgnCd)
	{
		return T("records").Where("AreaCd", sAreaCd, "DgnCd", sDgnCd).OrderBy(r => double.Parse(r[3], CultureInfo.InvariantCulture)).FirstOrDefault();
	}

	/// <summary>a comrade ticket is left (MercUseCount below the account level's MaxUseCount)</summary>
	bool Tickets()
	{
		return AcntInt("MercUseCount") < int.Parse(AcntLevelRow(m_acnt)[3]);
	}

	/// <summary>
	/// nStage | STAGE… Z | nObs | OBS… Z | nMon | MONSTER… Z | nTrap | TRAPROW… Z | nPos | POSROW… Z | nDrop | DROP… (Z when bDropZ).
	/// A stage's first OBS, TRAP and POS row leads with its stage code; a trap's further monsters follow it as (monCd, count) rows.
	/// </summary>
	void AddStageLists(string sAreaCd, string sDgnCd, bool bDropZ)
	{
		object[] arrKey = { "AreaCd", sAreaCd, "DgnCd", sDgnCd };
		List<string[]> stgs = T("stages").Where(arrKey), poss = T("stagemons").Where(arrKey), traps = T("traps").Where(arrKey);
		AddList(stgs.Select(r => string.Join(FIELD, r.Skip(2))).ToList(), true);
		AddList(ByStage(T("obstacles").Where(arrKey), r => new[] { r[3] }), true);
		List<string> monCds = poss.Select(r => r[3]).Concat(traps.SelectMany(r => r[13].Split(',').Select(s => s.Split(':')[0]))).Distinct().ToList();
		// the client finds a hero card's character among the monsters (CGameProxy.GetCharacter): one row for each card
		IEnumerable<string[]> cards = T("drops").Where(arrKey).Where(r => int.Parse(r[2]) > 0 && int.Parse(r[2]) < 10000).Select(r => new[] { "0", "0", "1", "H", "1.0", "0", "0", "1", "1", "1", r[2] });
		AddList(MonsterRows(monCds.Select(s => T("monsters").Find("MonCd", s)).Concat(cards)), true);
		List<string> rows = new List<string>();
		string sStg = null;
		foreach (string[] tr in traps)
		{
			string[] arrMon = tr[13].Split(',');
			rows.Add((tr[2] != sStg ? tr[2] + FIELD : "") + string.Join(FIELD, tr.Skip(3).Take(10)) + FIELD + arrMon[0].Replace(':', FIELD));
			rows.AddRange(arrMon.Skip(1).Select(s => s.Replace(':', FIELD)));
			sStg = tr[2];
		}
		AddList(rows, true);
		int nSeq = 0;
		AddList(ByStage(poss, r => new[] { r[3], (++nSeq).ToString() }.Concat(r.Skip(4)).ToArray()), true);
		AddList(T("drops").Where(arrKey).Select(r => string.Join(FIELD, r.Skip(2))).ToList(), bDropZ);
	}

	/// <summary>rows of a table by stage (column 2): the first of each stage leads with the stage code</summary>
	static List<string> ByStage(List<string[]> src, Func<string[], string[]> cols)
	{
		return src.Select((r, i) => (i == 0 || src[i - 1][2] != r[2] ? r[2] + FIELD : "") + string.Join(FIELD, cols(r))).ToList();
	}
}
