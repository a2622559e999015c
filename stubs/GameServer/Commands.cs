// Stand-in for the game server: each "<request cmd=…>" runs the Commands method named after the command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

/// <summary>A refusal: the reply becomes the rows "code", "message".</summary>
public class CommandError : Exception
{
	public int Code;
	public CommandError(int nCode, string sMsg) : base(sMsg) { Code = nCode; }
}

/// <summary>
/// One request of the game. A command is a method of this partial class named after it, one file per screen
/// (Commands.Start.cs, Commands.Lobby.cs, Commands.Diamond.cs …). It reads its attributes with Attr / IntAttr,
/// changes the state, and adds the reply rows after the status row "0" with Add / AddList (in the exact layout
/// the client's On&lt;Command&gt; parser reads), or throws CommandError.
/// </summary>
public partial class Commands
{
	public const char UNIT = '\u0001', FIELD = '\u0002';

	protected ServerState m_state;
	protected string[] m_acnt;
	protected long m_lnAcntNo;
	protected Dictionary<string, string> m_attrs = new Dictionary<string, string>();
	protected List<string> m_rows = new List<string>();

	Commands(ServerState state, string[] acnt)
	{
		m_state = state;
		m_acnt = acnt;
		m_lnAcntNo = acnt == null ? 0 : long.Parse(state["accounts"].Get(acnt, "AccountNo"));
	}

	/// <summary>Runs "&lt;request cmd="X" acnt="…" … /&gt;". Values are not XML-escaped: a value runs to the quote before the next name=" or "/&gt;".</summary>
	public static string Run(ServerState state, long lnAcntNo, string sXml)
	{
		Commands c = new Commands(state, state["accounts"].Find("AccountNo", lnAcntNo));
		foreach (Match m in Regex.Matches(sXml, "(\\w+)=\"(.*?)\"(?=\\s+\\w+=\"|\\s*/>)"))
			c.m_attrs[m.Groups[1].Value] = m.Groups[2].Value;
		string sCmd = c.Attr("cmd");
		MethodInfo mi = typeof(Commands).GetMethod(sCmd, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
		return c.Reply(() =>
		{
			if (mi == null || mi.ReturnType != typeof(void) || c.m_acnt == null)
				throw new CommandError(-98, mi == null ? "unknown command " + sCmd : "unknown account " + lnAcntNo);
			mi.Invoke(c, null);
		});
	}

	/// <summary>The reply to InitGame (from the handshake header): the account of the portal user muid, its game nickname made from the portal's.</summary>
	public static string InitGame(ServerState state, string[] acnt, string sNick, string sPrfImg)
	{
		Commands c = new Commands(state, acnt);
		return c.Reply(() => c.InitGame(sNick, sPrfImg));
	}

	string Reply(Action run)
	{
		try
		{
			run();
			m_rows.Insert(0, "0");
		}
		catch (Exception e)
		{
			CommandError err = (e as CommandError) ?? (e.InnerException as CommandError);
			Console.Error.WriteLine("GameServer: " + (err == null ? e.ToString() : err.Code + " " + err.Message));
			m_rows.Clear();
			m_rows.Add(err == null ? "-99" : err.Code.ToString());
			m_rows.Add(err == null ? e.GetBaseException().Message : err.Message);
		}
		return string.Join(UNIT, m_rows);
	}

	// ---- request and account ----

	protected string Attr(string sNm) { return m_attrs.TryGetValue(sNm, out string s) ? s : ""; }

	protected int IntAttr(string sNm) { return int.Parse(Attr(sNm), CultureInfo.InvariantCulture); }

	protected Table T(string sName) { return m_state[sName]; }

	protected string Acnt(string sCol) { return T("accounts").Get(m_acnt, sCol); }

	protected int AcntInt(string sCol) { return int.Parse(Acnt(sCol)); }

	protected void SetAcnt(string sCol, object val) { T("accounts").Set(m_acnt, sCol, val); }

	protected void AddGold(int nGold) { SetAcnt("Gold", AcntInt("Gold") + nGold); }

	/// <summary>Spends gold, refusing (-2) when there is not enough.</summary>
	protected void SpendGold(int nGold)
	{
		if (AcntInt("Gold") < nGold)
			throw new CommandError(-2, "Not enough Golds.");
		AddGold(-nGold);
	}

	protected static string Now() { return DateTime.Now.ToString(ServerState.TIME_FMT); }

	// ---- reply rows ----

	protected static string Row(params object[] arrCols)
	{
		return string.Join(FIELD, arrCols.Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)));
	}

	protected void Add(params object[] arrCols) { m_rows.Add(Row(arrCols)); }

	/// <summary>A count row and the rows; bZ: one empty row after a zero count, where the parser skips one (if (n == 0) idx++).</summary>
	protected void AddList(ICollection<string> rows, bool bZ)
	{
		m_rows.Add(rows.Count.ToString());
		m_rows.AddRange(rows);
		if (bZ && rows.Count == 0)
			m_rows.Add("");
	}

	/// <summary>ACCT: the first 31 columns of accounts.tsv (CAccountVO), diamonds = the portal's paid cash.</summary>
	protected string AcctRow(string[] acnt = null)
	{
		acnt = acnt ?? m_acnt;
		string[] arr = acnt.Take(31).ToArray();
		arr[12] = T("accounts").Get(acnt, "Cash");
		return string.Join(FIELD, arr);
	}

	/// <summary>ITEM rows of the account's inventory: itemCd, name, count.</summary>
	protected List<string> ItemRows()
	{
		return T("inventory").Where("Acnt", m_lnAcntNo).Select(r => Row(r[1], ItemName(int.Parse(r[1])), r[2])).ToList();
	}

	protected string ItemName(int nItemCd)
	{
		string[] row = T("items").Find("ItemCd", nItemCd);
		return row == null ? "" : row[1];
	}

	/// <summary>How many of an item the account holds.</summary>
	protected int Have(int nItemCd)
	{
		string[] row = T("inventory").Find("Acnt", m_lnAcntNo, "ItemCd", nItemCd);
		return row == null ? 0 : int.Parse(row[2]);
	}

	/// <summary>Takes n of an item, refusing (-2 sShort) when there are fewer.</summary>
	protected void TakeItem(int nItemCd, int n, string sShort)
	{
		if (Have(nItemCd) < n)
			throw new CommandError(-2, sShort);
		AddItem(nItemCd, -n);
	}

	/// <summary>Adds n of an item to the account's inventory (n may be negative).</summary>
	protected int AddItem(int nItemCd, int n)
	{
		string[] row = T("inventory").Find("Acnt", m_lnAcntNo, "ItemCd", nItemCd) ?? T("inventory").Add(m_lnAcntNo, nItemCd, 0);
		T("inventory").Set(row, "Count", int.Parse(row[2]) + n);
		return int.Parse(row[2]);
	}

	/// <summary>CHAR: the first 26 columns of characters.tsv.</summary>
	protected string CharRow(string sCharNo)
	{
		return string.Join(FIELD, T("characters").Find("CharNo", sCharNo).Take(26));
	}

	/// <summary>SKILL rows (25 columns) of a character, in the order of its Skills column.</summary>
	protected List<string> SkillRows(string sCharNo)
	{
		string sSkills = T("characters").Get(T("characters").Find("CharNo", sCharNo), "Skills");
		return sSkills.Split(':', StringSplitOptions.RemoveEmptyEntries).Select(s => string.Join(FIELD, T("skills").Find("SkillCd", s))).ToList();
	}

	/// <summary>The main row (its first skill, or code 0, in the columns after it) and the further SKILL rows.</summary>
	List<string> WithSkills(string sHead, string sCharNo)
	{
		List<string> skills = SkillRows(sCharNo);
		List<string> rows = new List<string> { sHead + FIELD + (skills.Count > 0 ? skills[0] : Row(Enumerable.Repeat("0", 25).ToArray())) };
		rows.AddRange(skills.Skip(1));
		return rows;
	}

	/// <summary>Level, total and start experience of a level table (levels.tsv for heroes) for an accumulated experience.</summary>
	protected int[] Level(string sTable, int nAccExpr)
	{
		List<string[]> lvls = T(sTable).Rows;
		int i = 0;
		while (i < lvls.Count - 1 && int.Parse(lvls[i][2]) <= nAccExpr)
			i++;
		int nStart = i > 0 ? int.Parse(lvls[i - 1][2]) : 0;
		return new[] { int.Parse(lvls[i][0]), int.Parse(lvls[i][2]) - nStart, nStart };
	}

	protected int HeroLevel(string[] hero) { return Level("levels", T("heroes").Int(hero, "AccExpr"))[0]; }

	/// <summary>A new level 1 hero of the character for the account, with the first player active skill.</summary>
	protected string[] NewHero(string sCharNo)
	{
		string[] c = T("characters").Find("CharNo", sCharNo) ?? throw new CommandError(-3, "no such character");
		return T("heroes").Add(m_lnAcntNo, T("heroes").Next("HeroNo"), c[1], 0, 0, 0, 0, 0, 0, 0, T("gameitems").Find("Div", "A")[1], c[0]);
	}

	/// <summary>HEROUPD (13 columns): heroNo, name, accExpr, useIdx, lvl, totExpr, curExpr, ench, accEnchPt, rSt, gSt, ySt, act.</summary>
	protected string HeroUpdRow(string[] hero)
	{
		Table h = T("heroes");
		int[] lvl = Level("levels", h.Int(hero, "AccExpr"));
		return Row(h.Get(hero, "HeroNo"), h.Get(hero, "HeroName"), h.Get(hero, "AccExpr"), h.Get(hero, "UseIdx"), lvl[0], lvl[1], lvl[2],
			h.Get(hero, "Ench"), h.Get(hero, "AccEnchPt"), h.Get(hero, "RSt"), h.Get(hero, "GSt"), h.Get(hero, "YSt"), h.Get(hero, "Act"));
	}

	/// <summary>HERO rows: HEROUPD + CHAR + first SKILL (more than 40 columns), then the hero's further SKILL rows.</summary>
	protected List<string> HeroRows(string[] hero)
	{
		string sCharNo = T("heroes").Get(hero, "CharNo");
		return WithSkills(HeroUpdRow(hero) + FIELD + CharRow(sCharNo), sCharNo);
	}

	protected List<string> HeroRows(IEnumerable<string[]> heroes)
	{
		return heroes.SelectMany(HeroRows).ToList();
	}

	/// <summary>TEAMHERO rows: HEROUPD + CHAR + team + slot + SKILL, one row for each skill of the hero.</summary>
	protected List<string> TeamHeroRows(string[] hero, object team, object slot)
	{
		string sCharNo = T("heroes").Get(hero, "CharNo");
		List<string> skills = SkillRows(sCharNo);
		return (skills.Count > 0 ? skills : new List<string> { Row(Enumerable.Repeat("0", 25).ToArray()) })
			.Select(s => Row(HeroUpdRow(hero), CharRow(sCharNo), team, slot, s)).ToList();
	}

	/// <summary>MONSTER rows: monCd, expr, lvl, type, scale, minGold, maxGold, atk/def/hth ratio + CHAR + first SKILL (more than 39 columns), then further SKILL rows.</summary>
	protected List<string> MonsterRows(string[] mon)
	{
		string sCharNo = T("monsters").Get(mon, "CharNo");
		return WithSkills(string.Join(FIELD, mon.Take(10)) + FIELD + CharRow(sCharNo), sCharNo);
	}

	protected List<string> MonsterRows(IEnumerable<string[]> mons)
	{
		return mons.SelectMany(MonsterRows).ToList();
	}

	/// <summary>ACTIVEITEM rows: the player's active skills (gameitems.tsv div "A") with the account's level and increment.</summary>
	protected List<string> ActiveItemRows()
	{
		Table g = T("gameitems");
		return g.Where("Div", "A").Select(r => string.Join(FIELD, r.Take(11)) + FIELD + Row(ActiveLevel(g.Int(r, "ItemCd")), g.Get(r, "IncPer"))).ToList();
	}

	protected int ActiveLevel(int nItemCd)
	{
		string[] row = T("acntactive").Find("Acnt", m_lnAcntNo, "ItemCd", nItemCd);
		return row == null ? 1 : int.Parse(row[2]);
	}

	/// <summary>GAMEITEM rows (11 columns) of one kind of gameitems.tsv: "P" passive, "F" free battle, "V" arena.</summary>
	protected List<string> GameItemRows(string sDiv)
	{
		return T("gameitems").Where("Div", sDiv).Select(r => string.Join(FIELD, r.Take(11))).ToList();
	}

	/// <summary>USEGOODS rows: goodsNo, end date, seconds left, name — boosts still running.</summary>
	protected List<string> UseGoodsRows()
	{
		DateTime dtNow = DateTime.Now;
		return T("usegoods").Where("Acnt", m_lnAcntNo)
			.Select(r => new { r, dt = DateTime.ParseExact(r[2], ServerState.TIME_FMT, CultureInfo.InvariantCulture) })
			.Where(x => x.dt > dtNow)
			.Select(x => Row(x.r[1], x.r[2], (int)(x.dt - dtNow).TotalSeconds, x.r[3])).ToList();
	}
}
