// Stand-in for the game server: the commands of the start ("Intro") and the lobby's polling.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Commands
{
	/// <summary>ACCT | nVer | "bundle\x02version"… (no empty row) | nItem | ITEM… Z | nGoods | GOODS…; -1 when the portal nickname is another player's.</summary>
	void InitGame(string sNick, string sPrfImg)
	{
		if (m_acnt == null)
			throw new CommandError(-98, "no account for this portal user");
		if (Acnt("Nickname") == "")
		{
			if (T("accounts").Find("Nickname", sNick) != null)
				throw new CommandError(-1, "nickname taken");
			SetAcnt("Nickname", sNick);
			SetAcnt("RegDate", Now());
		}
		SetAcnt("ProfileImage", sPrfImg);
		SetAcnt("LastLoginDate", Now());
		m_rows.Add(AcctRow());
		AddList(T("bundles").Rows.Select(r => Row(r[0], r[1])).ToList(), false);
		AddList(ItemRows(), true);
		AddList(T("goods").Rows.Select(r => string.Join(FIELD, r)).ToList(), false);
	}

	/// <summary>nArea | AREA… Z | nLvl | LEVEL… Z | nPvp | GAMEITEM… Z | nFree | GAMEITEM… Z | nLimit | LIMITCLEAR… Z | nAcntLvl | ACCTLEVEL…</summary>
	void GetAreaList()
	{
		AddList(T("areas").Rows.Select(r => string.Join(FIELD, r)).ToList(), true);
		AddList(T("levels").Rows.Select(r => string.Join(FIELD, r)).ToList(), true);
		AddList(GameItemRows("V"), true);
		AddList(GameItemRows("F"), true);
		AddList(T("limitclear").Rows.Select(r => string.Join(FIELD, r)).ToList(), true);
		AddList(T("acntlevels").Rows.Select(r => string.Join(FIELD, r)).ToList(), false);
	}

	/// <summary>
	/// attendCount (today's stamp, 0 once stamped) | nAtt | ATTEND… Z | nAct | ACTIVEITEM… | nPss | GAMEITEM… |
	/// nHeroRows | HERO… | nTeam | team, slot, heroNo… Z | nEquip | EQUIP… Z | nDeck | area, slot, heroNo…
	/// The first call of a day stamps the next attendance day and sends its reward to the post box.
	/// </summary>
	void GetHeroList()
	{
		List<string[]> att = T("attend").Rows;
		string sToday = DateTime.Now.ToString("yyyy-MM-dd");
		int nAttend = 0;
		if (Acnt("AttendDate") != sToday && att.Count > 0)
		{
			nAttend = AcntInt("AttendCount") % att.Count + 1;
			SetAcnt("AttendCount", nAttend);
			SetAcnt("AttendDate", sToday);
			string[] rwd = att[nAttend - 1];
			SendPost("Attendance", int.Parse(rwd[1]), int.Parse(rwd[2]), "Attendance reward, day " + nAttend);
		}
		m_rows.Add(nAttend.ToString());
		AddList(att.Select(r => string.Join(FIELD, r)).ToList(), true);
		AddList(ActiveItemRows(), false);
		AddList(GameItemRows("P"), false);
		List<string[]> heroes = T("heroes").Where("Acnt", m_lnAcntNo);
		AddList(HeroRows(heroes), false);
		AddList(T("teams").Where("Acnt", m_lnAcntNo).Select(r => Row(r[1], r[2], r[3])).ToList(), true);
		HashSet<string> heroNos = heroes.Select(h => T("heroes").Get(h, "HeroNo")).ToHashSet();
		AddList(T("equips").Rows.Where(r => heroNos.Contains(r[0])).Select(r => string.Join(FIELD, r)).ToList(), true);
		AddList(T("decks").Where("Acnt", m_lnAcntNo).Select(r => Row(r[1], r[2], r[3])).ToList(), false);
	}

	/// <summary>
	/// nRows | per area: areaCd+DUNGEON+image (10 columns) for its first dungeon, DUNGEON+image (9) for the others, a lone image for each further image |
	/// serverTime | nUse | USEGOODS… Z | nChar | CHAR2 (CHAR + own 0/1 + highest level of the account's heroes of it)…
	/// DUNGEON: dgnCd, name, timeAttack, the account's best time (-1 none), its date, itemDrop, boxPer, attrType.
	/// </summary>
	void GetDungeonAllList()
	{
		List<string> rows = new List<string>();
		Table d = T("dungeons");
		foreach (string[] area in T("areas").Rows)
		{
			bool bFirst = true;
			foreach (string[] dgn in d.Where("AreaCd", area[0]))
			{
				string[] rec = T("records").Find("Acnt", m_lnAcntNo, "AreaCd", area[0], "DgnCd", d.Get(dgn, "DgnCd"));
				string[] imgs = d.Get(dgn, "Images").Split(',');
				string sRow = Row(d.Get(dgn, "DgnCd"), d.Get(dgn, "DgnName"), d.Get(dgn, "TimeAttack"), rec == null ? "-1" : rec[3], rec == null ? "" : rec[4],
					d.Get(dgn, "ItemDrop"), d.Get(dgn, "BoxPer"), d.Get(dgn, "AttrType"), imgs[0]);
				rows.Add(bFirst ? area[0] + FIELD + sRow : sRow);
				bFirst = false;
				rows.AddRange(imgs.Skip(1));
			}
		}
		AddList(rows, false);
		m_rows.Add(Now());
		AddList(UseGoodsRows(), true);
		GetCharacterList();
	}

	/// <summary>serverTime | nUse | USEGOODS…</summary>
	void GetUseGoodsList()
	{
		m_rows.Add(Now());
		AddList(UseGoodsRows(), false);
	}

	/// <summary>nHeroRows | HERO… (the tutorial's heroes, account 0) | nMon | MONSTER… (the monsters of area 0)</summary>
	void GetDungeonTutorial()
	{
		AddList(HeroRows(T("heroes").Where("Acnt", 0)), false);
		AddList(MonsterRows(T("monsters").Where("AreaCd", 0)), false);
	}

	/// <summary>the newest post number of the account (the client lights "New" when it is above its PostNo)</summary>
	void GetNewPost()
	{
		m_rows.Add(T("posts").Where("Acnt", m_lnAcntNo).Select(r => int.Parse(r[1])).DefaultIfEmpty(0).Max().ToString());
	}

	/// <summary>serverTime | n | MESSAGE (regNo, dv, contents, rollYn)…</summary>
	void GetMessageList()
	{
		m_rows.Add(Now());
		AddList(T("messages").Rows.Select(r => string.Join(FIELD, r)).ToList(), false);
	}

	/// <summary>Puts a post in the account's post box; it expires after 7 days.</summary>
	protected void SendPost(string sSender, int nItemCd, int nCnt, string sMsg)
	{
		T("posts").Add(m_lnAcntNo, T("posts").Next("RegNo"), sSender, nItemCd, nCnt, sMsg, "", ItemName(nItemCd), 7, DateTime.Now.AddDays(7).ToString(ServerState.TIME_FMT));
	}
}
