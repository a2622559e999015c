// Stand-in for the game server: the commands of the free battle (CAreaMap's field gate, CFreeStageController) and the key boxes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class Commands
{
	/// <summary>
	/// sno (the account's last free scene), acd → difficulty of the scene shown (1-3; above 0: the area is open) | SCENE | nItem | ITEM… Z | nMerc | MERC…
	/// The scene is the account's last one when it lies in the area, else the area's first.
	/// </summary>
	void GetFreeBattleInfo()
	{
		int nArea = IntAttr("acd"), nScn = IntAttr("sno");
		if (T("areas").Find("AreaCd", nArea) == null)
			throw new CommandError(-3, "no such area");
		if ((nScn - 1) / 3 + 1 != nArea || nScn < 1)
			nScn = (nArea - 1) * 3 + 1;
		m_rows.Add(((nScn - 1) % 3 + 1).ToString());
		m_rows.Add(SceneRow(nScn));
		AddList(ItemRows(), true);
		AddList(MercRows(), false);
	}

	/// <summary>acd, dff: spends a Time Zone Ticket (item 10200+area) and keeps the scene as the account's → areaCd | diff</summary>
	void EnterFreeBattle()
	{
		int nArea = IntAttr("acd"), nDiff = IntAttr("dff");
		if (T("areas").Find("AreaCd", nArea) == null || nDiff < 1 || nDiff > 3)
			throw new CommandError(-3, "no such scene");
		TakeItem(10200 + nArea, 1, "Not enough Time Zone Tickets.");
		SetAcnt("SceneNo", (nArea - 1) * 3 + nDiff);
		m_rows.Add(nArea.ToString());
		m_rows.Add(nDiff.ToString());
	}

	/// <summary>
	/// sno, itms (free boost item codes ":", charged in gold) → flag | ACCT | SCENE | nSec | SECTOR… | nMon | SCENEMON… Z | nDrop | SCENEDROP…
	/// The scene is the one EnterFreeBattle kept (the client still holds the one GetFreeBattleInfo showed).
	/// </summary>
	void GetSceneInfo()
	{
		int nScn = AcntInt("SceneNo") > 0 ? AcntInt("SceneNo") : IntAttr("sno");
		string sRow = SceneRow(nScn);
		SpendGold(BoostGold("F"));
		m_rows.Add("1");
		m_rows.Add(AcctRow());
		m_rows.Add(sRow);
		AddList(T("sectors").Where("SceneNo", nScn).Select(r => string.Join(FIELD, r)).ToList(), false);
		List<string> mons = new List<string>();
		foreach (string[] sm in T("scenemons").Where("SceneNo", nScn))
		{
			List<string> rows = MonsterRows(T("monsters").Find("MonCd", sm[2]));
			rows[0] += FIELD + Row(sm[3], sm[1]);
			mons.AddRange(rows);
		}
		AddList(mons, true);
		AddList(T("scenedrops").Rows.Select(r => string.Join(FIELD, r)).ToList(), false);
	}

	/// <summary>
	/// sno, gd, mg (crystals), gk, sk, bk (keys), itms, merc (mercenaries used ":"), mhno, pt, mcnt: the take of one free battle → ACCT | nItem | ITEM…
	/// </summary>
	void SaveFreePlay()
	{
		AddGold(IntAttr("gd"));
		int[] arrCd = { 10000, 10101, 10102, 10103 };
		string[] arrAttr = { "mg", "gk", "sk", "bk" };
		for (int i = 0; i < arrCd.Length; i++)
		{
			if (IntAttr(arrAttr[i]) > 0)
				AddItem(arrCd[i], IntAttr(arrAttr[i]));
		}
		SetAcnt("MercUseCount", AcntInt("MercUseCount") + Attr("merc").Split(':', StringSplitOptions.RemoveEmptyEntries).Length);
		m_rows.Add(AcctRow());
		AddList(ItemRows(), false);
	}

	/// <summary>
	/// icd (a key 10101-10103): opens a key box, drawing a reward of keyrewards.tsv by its cumulative weight →
	/// itemCd | reward code (40000+CharNo for a hero: then the first row is that code too) | count | ACCT | nItem | ITEM… | (hero) nRows | HERO…
	/// </summary>
	void SelectKeyReward()
	{
		int nKey = IntAttr("icd");
		TakeItem(nKey, 1, "Not enough Keys.");
		List<string[]> rwds = T("keyrewards").Where("KeyItemCd", nKey);
		int nRnd = Random.Shared.Next(1, 10001);
		string[] rwd = rwds.FirstOrDefault(r => int.Parse(r[4]) >= nRnd) ?? rwds.Last();
		int nCd = int.Parse(rwd[1]), nCnt = Random.Shared.Next(int.Parse(rwd[2]), int.Parse(rwd[3]) + 1);
		string[] hero = null;
		if (nCd >= 40000)
		{
			hero = NewHero((nCd - 40000).ToString());
			nCnt = 1;
		}
		else if (nCd == 0)
			AddGold(nCnt);
		else
			AddItem(nCd, nCnt);
		m_rows.Add((hero != null ? nCd : nKey).ToString());
		m_rows.Add(nCd.ToString());
		m_rows.Add(nCnt.ToString());
		m_rows.Add(AcctRow());
		AddList(ItemRows(), false);
		if (hero != null)
			AddList(HeroRows(hero), false);
	}

	/// <summary>the gold of the boosts itms (item codes ":") of one kind of gameitems.tsv: "F" free battle, "V" arena</summary>
	int BoostGold(string sDiv)
	{
		return Attr("itms").Split(':', StringSplitOptions.RemoveEmptyEntries).Sum(s => T("gameitems").Int(T("gameitems").Find("Div", sDiv, "ItemCd", s), "Gold"));
	}

	/// <summary>SCENE (14 columns) of scenes.tsv</summary>
	string SceneRow(int nScn)
	{
		string[] scn = T("scenes").Find("SceneNo", nScn);
		if (scn == null)
			throw new CommandError(-3, "no such scene " + nScn);
		return string.Join(FIELD, scn);
	}

	/// <summary>MERC rows: the leader (team 0, slot 0) of every other player as a mercenary, HERO + owner accountNo on its main row.</summary>
	protected List<string> MercRows()
	{
		List<string> rows = new List<string>();
		foreach (string[] tm in T("teams").Where("Team", 0, "Slot", 0).Where(r => r[0] != m_lnAcntNo.ToString()))
		{
			List<string> hero = HeroRows(T("heroes").Find("HeroNo", tm[3]));
			hero[0] += FIELD + tm[0];
			rows.AddRange(hero);
		}
		return rows;
	}
}
