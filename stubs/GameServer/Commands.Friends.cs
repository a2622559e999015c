// Stand-in for the game server: the commands of the collection "illu" (CIllustController), the friends "friend" (CFriendsController) and the visits "visit" (CVisitController).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Commands
{
	/// <summary>social points a send gives, sends (and invites) a day, friends a list holds</summary>
	const int SPOINT = 5, SEND_MAX = 20, FRIEND_MAX = 30;

	/// <summary>nChar | CHAR2 (CHAR + own 0/1 + highest level of the account's heroes of it)… of the hero characters</summary>
	void GetCharacterList()
	{
		List<string[]> heroes = T("heroes").Where("Acnt", m_lnAcntNo);
		AddList(T("characters").Where("Hero", "Y").Select(c =>
		{
			int[] lvls = heroes.Where(h => T("heroes").Get(h, "CharNo") == c[0]).Select(HeroLevel).ToArray();
			return CharRow(c[0]) + FIELD + Row(lvls.Length > 0 ? 1 : 0, lvls.Length > 0 ? lvls.Max() : 0);
		}).ToList(), false);
	}

	/// <summary>cno → charNo | nSkill | SKILL…</summary>
	void GetCharacterSkillList()
	{
		if (T("characters").Find("CharNo", Attr("cno")) == null)
			throw new CommandError(-3, "no such character");
		m_rows.Add(Attr("cno"));
		AddList(SkillRows(Attr("cno")), false);
	}

	/// <summary>dv (1 social points to portal friends, 2 invites) → dv | sent today | the muids sent to today, "`"-joined | sent ever</summary>
	void GetSPointTodayCount() { AddSPointRows(IntAttr("dv")); }

	void AddSPointRows(int nDv)
	{
		List<string[]> sent = T("spoints").Where("Acnt", m_lnAcntNo, "Dv", nDv);
		List<string[]> today = sent.Where(r => r[3] == DateTime.Now.ToString("yyyy-MM-dd")).ToList();
		m_rows.Add(nDv.ToString());
		m_rows.Add(today.Count.ToString());
		m_rows.Add(string.Join("`", today.Select(r => r[2])));
		m_rows.Add(sent.Count.ToString());
	}

	/// <summary>
	/// ruid (portal muid), dv: dv 1 gives the player of that muid 5 social points (up to 500), dv 2 counts an invite →
	/// dv | sent today | muids | sent ever | ACCT; refused as code | dv: -1 no such player, -2 no more sends today
	/// </summary>
	void AddSPoint()
	{
		int nDv = IntAttr("dv");
		string sToday = DateTime.Now.ToString("yyyy-MM-dd");
		if (T("spoints").Where("Acnt", m_lnAcntNo, "Dv", nDv, "Date", sToday).Count >= SEND_MAX)
			throw new CommandError(-2, nDv.ToString());
		if (nDv == 1)
		{
			string[] to = T("accounts").Find("UserId", Attr("ruid")) ?? throw new CommandError(-1, nDv.ToString());
			T("accounts").Set(to, "SummonPoint", Math.Min(500, int.Parse(T("accounts").Get(to, "SummonPoint")) + SPOINT));
		}
		T("spoints").Add(m_lnAcntNo, nDv, Attr("ruid"), sToday);
		AddSPointRows(nDv);
		m_rows.Add(AcctRow());
	}

	/// <summary>serverTime | nFriend | FRIEND (acnt, nick, img, lastUpd, relation, mercNo, dv, useYn, accExpr, "heroNo:ench:lvl:image:maxEnch")… of the players in the list or who put the account in theirs; the merc is the friend's hero with the account</summary>
	void GetGameFriendsList()
	{
		Table f = T("gamefriends"), m = T("mercs");
		m_rows.Add(Now());
		AddList(f.Rows.Where(r => r[0] == m_lnAcntNo.ToString()).Select(r => r[1]).Union(f.Where("Friend", m_lnAcntNo).Select(r => r[0]))
			.Select(s => T("accounts").Find("AccountNo", s)).Where(a => a != null).Select(a =>
			{
				string[] merc = m.Where("Acnt", m_lnAcntNo, "Owner", a[0]).LastOrDefault();
				string[] hero = merc == null ? null : T("heroes").Find("HeroNo", merc[3]);
				return FriendRow(a) + FIELD + Row(merc == null ? "0" : merc[0], merc == null ? "" : merc[4], merc == null ? "" : merc[5], a[3],
					hero == null ? "" : string.Join(":", hero[1], hero[5], HeroLevel(hero), HeroChar(hero, "ImageName"), HeroChar(hero, "MaxEnchant")));
			}).ToList(), false);
	}

	/// <summary>the players not in the list yet → see AddPlayers</summary>
	void GetGameFriendsListBySummon() { AddPlayers(a => a[0] != m_lnAcntNo.ToString() && FriendRel(a[0]) > 1); }

	/// <summary>nick: the players whose nickname holds it → see AddPlayers</summary>
	void GetGameFriendsListByNickname() { AddPlayers(a => a[1].Contains(Attr("nick"), StringComparison.OrdinalIgnoreCase)); }

	/// <summary>nFriend | FRIEND (acnt, nick, img, lastUpd, accExpr, relation)… of the first 10 players (with a nickname) picked</summary>
	void AddPlayers(Func<string[], bool> pick)
	{
		AddList(T("accounts").Rows.Where(a => a[1] != "" && pick(a)).Take(10).Select(a => Row(a[0], a[1], a[16], LastLogin(a), a[3], FriendRel(a[0]))).ToList(), false);
	}

	/// <summary>fno → relation after | result (1 added, -1 already in the list, -2 list full) | the friend's hero with the account | the account's hero with the friend</summary>
	void AddFriend()
	{
		string[] fa = FriendAcnt(Attr("fno"));
		Table f = T("gamefriends");
		int nRet = f.Find("Acnt", m_lnAcntNo, "Friend", fa[0]) != null ? -1 : f.Where("Acnt", m_lnAcntNo).Count >= FRIEND_MAX ? -2 : 1;
		if (nRet == 1)
			f.Add(m_lnAcntNo, fa[0]);
		m_rows.Add(FriendRel(fa[0]).ToString());
		m_rows.Add(nRet.ToString());
		m_rows.Add(MercHero(m_lnAcntNo.ToString(), fa[0]));
		m_rows.Add(MercHero(fa[0], m_lnAcntNo.ToString()));
	}

	/// <summary>fno → relation after | result (1 removed, -1 not in the list): the friendship is gone both ways</summary>
	void DelFriend()
	{
		string[] fa = FriendAcnt(Attr("fno"));
		int nDel = T("gamefriends").Rows.RemoveAll(r => (r[0] == m_lnAcntNo.ToString() && r[1] == fa[0]) || (r[0] == fa[0] && r[1] == m_lnAcntNo.ToString()));
		m_rows.Add(FriendRel(fa[0]).ToString());
		m_rows.Add(nDel > 0 ? "1" : "-1");
	}

	/// <summary>fuid (account number or portal muid; empty: a random player) → the visited player, see AddVisit; -1 when there is none</summary>
	void GetFriendInfoByUserId()
	{
		string sId = Attr("fuid");
		AddVisit(sId == "" ? RandomPlayer() : T("accounts").Find("AccountNo", sId) ?? T("accounts").Find("UserId", sId) ?? throw new CommandError(-1, "The account doesn't exist."));
	}

	/// <summary>a random other player → see AddVisit</summary>
	void GetRandomFriendInfo() { AddVisit(RandomPlayer()); }

	/// <summary>fno: one of the account's team heroes supports the friend (a comrade ticket of the account, a receive of the friend's) → ACCT | ACCT(friend) | nFof | FOF… | friend's hero with the account | the account's with the friend</summary>
	void SupportHero()
	{
		string[] fa = FriendAcnt(Attr("fno"));
		string[] tm = T("teams").Where("Acnt", m_lnAcntNo).OrderBy(r => r[1] == Acnt("ActiveTeam") ? 0 : 1).FirstOrDefault() ?? throw new CommandError(-3, "The Comrade hero is not available.");
		if (int.Parse(fa[22]) >= int.Parse(AcntLevelRow(fa)[5]))
			throw new CommandError(-5, "The friend cannot receive more supports.");
		UseTicket();
		T("accounts").Set(fa, "MercRcvCount", int.Parse(fa[22]) + 1);
		AddMerc(fa[0], m_lnAcntNo.ToString(), tm[3], "S");
		m_rows.Add(AcctRow());
		m_rows.Add(AcctRow(fa));
		AddList(FofRows(fa), false);
		m_rows.Add(MercHero(m_lnAcntNo.ToString(), fa[0]));
		m_rows.Add(MercHero(fa[0], m_lnAcntNo.ToString()));
	}

	/// <summary>fno, tidx: the leader of the friend's team tidx comes to the account (a comrade ticket of the account, a rent of the friend's) → ACCT | ACCT(friend) | relation | nFof | FOF… | friend's hero with the account | the account's with the friend</summary>
	void SummonFriendHero()
	{
		string[] fa = FriendAcnt(Attr("fno"));
		string[] tm = T("teams").Where("Acnt", fa[0], "Team", IntAttr("tidx")).OrderBy(r => r[2]).FirstOrDefault() ?? throw new CommandError(-3, "You friend has no team formed.");
		if (int.Parse(fa[20]) >= int.Parse(AcntLevelRow(fa)[4]))
			throw new CommandError(-5, "No more Comrade heroes to summon today.");
		UseTicket();
		T("accounts").Set(fa, "MercRentCount", int.Parse(fa[20]) + 1);
		AddMerc(m_lnAcntNo.ToString(), fa[0], tm[3], "M");
		m_rows.Add(AcctRow());
		m_rows.Add(AcctRow(fa));
		m_rows.Add(FriendRel(fa[0]).ToString());
		AddList(FofRows(fa), false);
		m_rows.Add(MercHero(m_lnAcntNo.ToString(), fa[0]));
		m_rows.Add(MercHero(fa[0], m_lnAcntNo.ToString()));
	}

	/// <summary>
	/// ACCT(player) | relation (1 friends both ways, 0 in the account's list only, 2 in the player's only, 3 none) | nRows | TEAMHERO (HEROUPD + CHAR + team + slot + SKILL, a row a skill)… Z |
	/// nFof | FOF ("acnt`img`accExpr`lastUpd`relation" of the player's friends)… Z | the player's hero with the account | the account's hero with the player
	/// (hero: "owner:heroNo:charNo:S support|M summoned:usedYN:ench:lvl:name:image:maxEnch")
	/// </summary>
	void AddVisit(string[] fa)
	{
		m_rows.Add(AcctRow(fa));
		m_rows.Add(FriendRel(fa[0]).ToString());
		AddList(T("teams").Where("Acnt", fa[0]).OrderBy(r => int.Parse(r[1]) * 3 + int.Parse(r[2])).SelectMany(tm => TeamHeroRows(T("heroes").Find("HeroNo", tm[3]), tm[1], tm[2])).ToList(), true);
		AddList(FofRows(fa), true);
		m_rows.Add(MercHero(m_lnAcntNo.ToString(), fa[0]));
		m_rows.Add(MercHero(fa[0], m_lnAcntNo.ToString()));
	}

	string[] RandomPlayer()
	{
		List<string[]> acnts = T("accounts").Rows.Where(a => a[1] != "" && a[0] != m_lnAcntNo.ToString() && T("teams").Find("Acnt", a[0]) != null).ToList();
		return acnts.Count > 0 ? acnts[Random.Shared.Next(acnts.Count)] : throw new CommandError(-1, "The account doesn't exist.");
	}

	string[] FriendAcnt(string sNo)
	{
		return T("accounts").Find("AccountNo", sNo) ?? throw new CommandError(-1, "The account doesn't exist.");
	}

	/// <summary>A comrade ticket of the account, refusing (-4) when none is left.</summary>
	void UseTicket()
	{
		if (!Tickets())
			throw new CommandError(-4, "No more Comrade Ticket.");
		SetAcnt("MercUseCount", AcntInt("MercUseCount") + 1);
	}

	void AddMerc(string sAcnt, string sOwner, string sHeroNo, string sDv)
	{
		T("mercs").Add(T("mercs").Next("No"), sAcnt, sOwner, sHeroNo, sDv, "N");
	}

	/// <summary>the latest hero of sOwner with sAcnt: "owner:heroNo:charNo:dv:usedYN:ench:lvl:name:image:maxEnch", or ""</summary>
	string MercHero(string sAcnt, string sOwner)
	{
		string[] merc = T("mercs").Where("Acnt", sAcnt, "Owner", sOwner).LastOrDefault();
		string[] hero = merc == null ? null : T("heroes").Find("HeroNo", merc[3]);
		return hero == null ? "" : string.Join(":", sOwner, hero[1], hero[11], merc[4], merc[5], hero[5], HeroLevel(hero), hero[2], HeroChar(hero, "ImageName"), HeroChar(hero, "MaxEnchant"));
	}

	string HeroChar(string[] hero, string sCol)
	{
		return T("characters").Get(T("characters").Find("CharNo", hero[11]), sCol);
	}

	/// <summary>relation of the account to player sAcnt: 1 friends both ways, 0 in the account's list only, 2 in the player's only, 3 none</summary>
	int FriendRel(string sAcnt)
	{
		bool bMine = T("gamefriends").Find("Acnt", m_lnAcntNo, "Friend", sAcnt) != null, bTheirs = T("gamefriends").Find("Acnt", sAcnt, "Friend", m_lnAcntNo) != null;
		return bMine ? (bTheirs ? 1 : 0) : (bTheirs ? 2 : 3);
	}

	/// <summary>acnt, nick, img, lastUpd, relation</summary>
	string FriendRow(string[] a) { return Row(a[0], a[1], a[16], LastLogin(a), FriendRel(a[0])); }

	/// <summary>FOF rows "acnt`img`accExpr`lastUpd`relation" of the player's friends</summary>
	List<string> FofRows(string[] fa)
	{
		return T("gamefriends").Where("Acnt", fa[0]).Select(r => T("accounts").Find("AccountNo", r[1])).Where(a => a != null)
			.Select(a => string.Join("`", a[0], a[16], a[3], LastLogin(a), FriendRel(a[0]))).ToList();
	}

	static string LastLogin(string[] a) { return a[24] != "" ? a[24] : a[18] != "" ? a[18] : Now(); }
}
