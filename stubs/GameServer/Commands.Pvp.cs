// Stand-in for the game server: the commands of the arena (CAreaMap's arena panel, CPVPStage).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class Commands
{
	/// <summary>arena tries a player holds at most (CPvpAccountVO.MAX_APP)</summary>
	const int MAX_APP = 10;

	/// <summary>acd → areaCd | serverTime | players in the area's arena | PVPACCT (own)</summary>
	void GetPvpInfo()
	{
		int nArea = PvpArea();
		string sRow = PvpAcctRow(PvpRow(m_lnAcntNo, nArea));
		m_rows.Add(nArea.ToString());
		m_rows.Add(Now());
		m_rows.Add(T("pvp").Where("AreaCd", nArea).Count.ToString());
		m_rows.Add(sRow);
	}

	/// <summary>acd → n | PVPRANK (areaCd, pvpNo, acnt, score, ranking, nick, img, rnkScr, accExpr)… best 50</summary>
	void GetPvpRankingList()
	{
		int nArea = PvpArea();
		PvpRow(m_lnAcntNo, nArea);
		Table a = T("accounts");
		AddList(T("pvp").Where("AreaCd", nArea).OrderByDescending(r => int.Parse(r[3])).Take(50).Select(r =>
		{
			string[] acnt = a.Find("AccountNo", r[0]);
			return Row(r[1], r[2], r[0], r[3], PvpRank(r), a.Get(acnt, "Nickname"), a.Get(acnt, "ProfileImage"), r[3], a.Get(acnt, "AccExperience"));
		}).ToList(), false);
	}

	/// <summary>acd → n | reward rows of pvprewards.tsv (dv 0 ranking from~to / 1 percent from~to, areaCd, from, to, title)</summary>
	void GetPvpRewardsList()
	{
		AddList(T("pvprewards").Where("AreaCd", PvpArea()).Select(r => string.Join(FIELD, r)).ToList(), false);
	}

	/// <summary>acd, idx, hno: puts one of the account's heroes in a slot of the area's deck → idx | heroNo</summary>
	void ChangePvpDeck()
	{
		int nArea = PvpArea(), nIdx = IntAttr("idx"), nHeroNo = IntAttr("hno");
		if (nIdx < 0 || nIdx > 2 || T("heroes").Find("Acnt", m_lnAcntNo, "HeroNo", nHeroNo) == null)
			throw new CommandError(-3, "no such hero or slot");
		string[] row = T("decks").Find("Acnt", m_lnAcntNo, "Area", nArea, "Slot", nIdx) ?? T("decks").Add(m_lnAcntNo, nArea, nIdx, 0);
		T("decks").Set(row, "HeroNo", nHeroNo);
		m_rows.Add(nIdx.ToString());
		m_rows.Add(nHeroNo.ToString());
	}

	/// <summary>acd, idx: empties a slot of the area's deck → idx</summary>
	void RemovePvpDeck()
	{
		int nArea = PvpArea(), nIdx = IntAttr("idx");
		T("decks").Rows.RemoveAll(r => r[0] == m_lnAcntNo.ToString() && r[1] == nArea.ToString() && r[2] == nIdx.ToString());
		m_rows.Add(nIdx.ToString());
	}

	/// <summary>
	/// acd, itms (arena boost item codes ":", charged in gold), dia (1: an entry paid with a diamond, AddUseDiaTran 10102 through the portal, instead of a try):
	/// finds the opponent with a full deck nearest in score → serverTime | areaCd | opponent's accountNo (0: none) | ACCT | own PVPACCT | opponent's PVPACCT | nRows | TEAMHERO…
	/// 1000 while the arena is closed (Sunday 17:30-18:30); -2 with no tries left.
	/// </summary>
	void StartPvp()
	{
		int nArea = PvpArea();
		DateTime dtNow = DateTime.Now;
		if (dtNow.DayOfWeek == DayOfWeek.Sunday && dtNow.TimeOfDay > new TimeSpan(17, 30, 0) && dtNow.TimeOfDay < new TimeSpan(18, 30, 0))
			throw new CommandError(1000, "Arena is closed.");
		string[] pvp = PvpRow(m_lnAcntNo, nArea);
		Table p = T("pvp"), d = T("decks");
		int nScr = p.Int(pvp, "Score");
		string[] enemy = p.Where("AreaCd", nArea).Where(r => r[0] != m_lnAcntNo.ToString() && d.Where("Acnt", r[0], "Area", nArea).Count == 3)
			.OrderBy(r => Math.Abs(int.Parse(r[3]) - nScr)).FirstOrDefault();
		m_rows.Add(Now());
		m_rows.Add(nArea.ToString());
		if (enemy == null)
		{
			m_rows.Add("0");
			return;
		}
		int nApp = AppCount(pvp);
		if (Attr("dia") == "1")
			UsePaidTran(10102, -2);
		else
		{
			if (nApp <= 0)
				throw new CommandError(-2, "Not enough Arena Tickets.");
			p.Set(pvp, "AppBase", nApp - 1);
			p.Set(pvp, "AppDt", Now());
		}
		SpendGold(BoostGold("V"));
		p.Set(pvp, "EnemyNo", enemy[0]);
		m_rows.Add(enemy[0]);
		m_rows.Add(AcctRow());
		m_rows.Add(PvpAcctRow(pvp));
		m_rows.Add(PvpAcctRow(enemy));
		AddList(d.Where("Acnt", enemy[0], "Area", nArea).OrderBy(r => r[2]).SelectMany(dk => TeamHeroRows(T("heroes").Find("HeroNo", dk[3]), 0, dk[2])).ToList(), false);
	}

	/// <summary>
	/// acd, wyn, eno, ehs, mhs, rslt (round results "1|-1|0" ×3), pss: scores the match against the opponent StartPvp found
	/// (won: +20 score, +10 social points; lost: -10 score, +2 social points) → acquired score | acquired social points | PVPACCT | ACCT
	/// </summary>
	void SavePvpResult()
	{
		int nArea = PvpArea();
		string[] pvp = PvpRow(m_lnAcntNo, nArea);
		Table p = T("pvp");
		if (Attr("eno") != p.Get(pvp, "EnemyNo"))
			throw new CommandError(-3, "no such match");
		p.Set(pvp, "EnemyNo", "");
		bool bWin = Attr("rslt").Split(':').Sum(s => int.Parse(s)) > 0;
		int nScr = bWin ? 20 : -Math.Min(10, p.Int(pvp, "Score")), nSPt = bWin ? 10 : 2;
		p.Set(pvp, "Score", p.Int(pvp, "Score") + nScr);
		p.Set(pvp, bWin ? "Win" : "Lose", p.Int(pvp, bWin ? "Win" : "Lose") + 1);
		p.Set(pvp, "SWin", bWin ? p.Int(pvp, "SWin") + 1 : 0);
		nSPt = Math.Min(nSPt, 500 - AcntInt("SummonPoint"));
		SetAcnt("SummonPoint", AcntInt("SummonPoint") + nSPt);
		m_rows.Add(nScr.ToString());
		m_rows.Add(nSPt.ToString());
		m_rows.Add(PvpAcctRow(pvp));
		m_rows.Add(AcctRow());
	}

	int PvpArea()
	{
		int nArea = IntAttr("acd");
		if (T("areas").Find("AreaCd", nArea) == null || nArea < 1)
			throw new CommandError(-3, "no such area");
		return nArea;
	}

	/// <summary>The arena row of an account in an area, made on its first visit (score 1000, full tries).</summary>
	string[] PvpRow(long lnAcnt, int nArea)
	{
		Table p = T("pvp");
		return p.Find("Acnt", lnAcnt, "AreaCd", nArea)
			?? p.Add(lnAcnt, nArea, p.Next("PvpNo"), 1000, 0, 0, 0, MAX_APP, Now(), 30, "");
	}

	/// <summary>tries now: one comes back every AppMin minutes after AppDt, up to MAX_APP (as CPvpAccountVO.CurrentAppCount)</summary>
	int AppCount(string[] pvp)
	{
		Table p = T("pvp");
		int nBase = p.Int(pvp, "AppBase");
		if (nBase >= MAX_APP)
			return nBase;
		double dSec = (DateTime.Now - DateTime.ParseExact(p.Get(pvp, "AppDt"), ServerState.TIME_FMT, CultureInfo.InvariantCulture)).TotalSeconds;
		return Math.Min(MAX_APP, nBase + (int)(dSec / (p.Int(pvp, "AppMin") * 60)));
	}

	/// <summary>place in the area's arena by score (1 = best)</summary>
	int PvpRank(string[] pvp)
	{
		return T("pvp").Where("AreaCd", pvp[1]).Count(r => int.Parse(r[3]) > int.Parse(pvp[3])) + 1;
	}

	/// <summary>PVPACCT (15): areaCd, pvpNo, score, win, lose, sWin, ranking, appBase, appDt, appMin, nick, img, acnt, rnkScr, accExpr</summary>
	string PvpAcctRow(string[] pvp)
	{
		Table a = T("accounts");
		string[] acnt = a.Find("AccountNo", pvp[0]);
		return Row(pvp[1], pvp[2], pvp[3], pvp[4], pvp[5], pvp[6], PvpRank(pvp), pvp[7], pvp[8], pvp[9],
			a.Get(acnt, "Nickname"), a.Get(acnt, "ProfileImage"), pvp[0], pvp[3], a.Get(acnt, "AccExperience"));
	}
}
