// Stand-in for the game server: the commands of the shop "shop" (CShopController) and the post box "post" (CPostBoxController).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class Commands
{
	/// <summary>gds (a summon paid in game) → ACCT | nRows | HERO… of the new heroes; -11 when the hero slots are full</summary>
	void SummonHero()
	{
		string[] gds = Goods(1);
		if (T("heroes").Where("Acnt", m_lnAcntNo).Count + int.Parse(gds[5]) > AcntInt("MaxSlot"))
			throw new CommandError(-11, "The Hero Slots are full.");
		PayGoods(gds);
		List<string[]> heroes = SummonHeroes(int.Parse(gds[5]));
		m_rows.Add(AcctRow());
		AddList(HeroRows(heroes), false);
	}

	/// <summary>gds → golds bought | ACCT</summary>
	void BuyGold()
	{
		string[] gds = PayGoods(Goods(2));
		AddGold(int.Parse(gds[5]));
		m_rows.Add(gds[5]);
		m_rows.Add(AcctRow());
	}

	/// <summary>gds → wings bought | ACCT (the game then adds them at the portal: UpdGamePlayPoint)</summary>
	void BuyWing()
	{
		string[] gds = PayGoods(Goods(3));
		m_rows.Add(gds[5]);
		m_rows.Add(AcctRow());
	}

	/// <summary>gds → crystals bought | ACCT | nItem | ITEM…; -15 above the account level's MaxMagicCount</summary>
	void BuyMagic()
	{
		string[] gds = Goods(5);
		if (Have(10000) + int.Parse(gds[5]) > int.Parse(AcntLevelRow(m_acnt)[6]))
			throw new CommandError(-15, "Crystals are full.");
		PayGoods(gds);
		AddItem(10000, int.Parse(gds[5]));
		m_rows.Add(gds[5]);
		m_rows.Add(AcctRow());
		AddList(ItemRows(), false);
	}

	/// <summary>gds (a boost of division 4) → goodsNo | ACCT | nUse | USEGOODS…</summary>
	void BuyExpr()
	{
		string[] gds = PayGoods(Goods(4));
		ExtendUse(gds);
		m_rows.Add(gds[1]);
		m_rows.Add(AcctRow());
		AddList(UseGoodsRows(), false);
	}

	/// <summary>gds 31 (max wings: the game raises them at the portal) or 32 (hero slots + count) → goodsNo | ACCT</summary>
	void BuyExtend()
	{
		string[] gds = PayGoods(Goods(4));
		if (gds[1] == "32")
			SetAcnt("MaxSlot", AcntInt("MaxSlot") + int.Parse(gds[5]));
		m_rows.Add(gds[1]);
		m_rows.Add(AcctRow());
	}

	/// <summary>The goods gds of division nDiv paid in game: "S" social points, "G" golds (diamond goods go through AddUseDiaTran).</summary>
	string[] Goods(int nDiv)
	{
		string[] gds = T("goods").Find("GoodsNo", Attr("gds"));
		if (gds == null || gds[0] != nDiv.ToString() || (gds[3] != "S" && gds[3] != "G"))
			throw new CommandError(-3, "no such goods");
		return gds;
	}

	/// <summary>Takes the goods' price, refusing (-2) when short.</summary>
	string[] PayGoods(string[] gds)
	{
		int nPrice = (int)float.Parse(gds[4], CultureInfo.InvariantCulture);
		if (gds[3] == "G")
			SpendGold(nPrice);
		else if (AcntInt("SummonPoint") < nPrice)
			throw new CommandError(-2, "Not enough Social Points.");
		else
			SetAcnt("SummonPoint", AcntInt("SummonPoint") - nPrice);
		return gds;
	}

	/// <summary>A boost runs count hours more (from its end while it still runs).</summary>
	protected void ExtendUse(string[] gds)
	{
		string[] use = T("usegoods").Find("Acnt", m_lnAcntNo, "GoodsNo", gds[1]);
		DateTime dtFrom = use == null ? DateTime.Now : DateTime.ParseExact(use[2], ServerState.TIME_FMT, CultureInfo.InvariantCulture);
		use = use ?? T("usegoods").Add(m_lnAcntNo, gds[1], "", gds[2]);
		T("usegoods").Set(use, "EndDate", (dtFrom > DateTime.Now ? dtFrom : DateTime.Now).AddHours(int.Parse(gds[5])).ToString(ServerState.TIME_FMT));
	}

	/// <summary>newest post number | nPost | POST… Z | serverTime; the account's PostNo (the newest post seen) becomes the newest post listed</summary>
	void GetPostBoxList()
	{
		SetAcnt("PostNo", Math.Max(AcntInt("PostNo"), AddPostRows()));
		m_rows.Add(Now());
	}

	/// <summary>
	/// itms (post numbers): each post's goods given and the post gone (kept as expired, so post numbers are not used again); one that does not fit stays, its code in the receipt
	/// (-11 hero slots, -14 social points, -15 crystals, -16 time zone tickets full) →
	/// ACCT | diamonds | nRows | HERO… Z | nItem | ITEM… Z | newest post number | nPost | POST… Z | serverTime | "itemCd:cnt`…"
	/// </summary>
	void ReceiveItems()
	{
		Table p = T("posts");
		List<string[]> heroes = new List<string[]>();
		List<string> rcpt = new List<string>();
		foreach (string sRegNo in Attr("itms").Split(new[] { ',', ':', '`' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] post = p.Find("Acnt", m_lnAcntNo, "RegNo", sRegNo) ?? throw new CommandError(-3, "no such post");
			int nRet = GiveItem(p.Int(post, "ItemCd"), p.Int(post, "Cnt"), heroes);
			rcpt.Add(p.Get(post, "ItemCd") + ":" + (nRet < 0 ? nRet.ToString() : p.Get(post, "Cnt")));
			if (nRet >= 0)
				p.Set(post, "Expire", Now());
		}
		m_rows.Add(AcctRow());
		m_rows.Add(Acnt("Cash"));
		AddList(HeroRows(heroes), true);
		AddList(ItemRows(), true);
		AddPostRows();
		m_rows.Add(Now());
		m_rows.Add(string.Join("`", rcpt));
	}

	/// <summary>newest post number | nPost | POST (regNo, sender, itemCd, cnt, msg, etc, seconds left, itemName, expireDate)… Z, newest first; expired posts left out. Returns the newest post listed (0: none).</summary>
	int AddPostRows()
	{
		Table p = T("posts");
		List<string[]> posts = p.Where("Acnt", m_lnAcntNo);
		m_rows.Add(posts.Select(r => p.Int(r, "RegNo")).DefaultIfEmpty(0).Max().ToString());
		DateTime dtNow = DateTime.Now;
		var listed = posts.Select(r => new { r, dt = DateTime.ParseExact(p.Get(r, "Expire"), ServerState.TIME_FMT, CultureInfo.InvariantCulture) })
			.Where(x => x.dt > dtNow).OrderByDescending(x => p.Int(x.r, "RegNo")).ToList();
		AddList(listed.Select(x => Row(x.r[1], x.r[2], x.r[3], x.r[4], x.r[5], x.r[6], (int)(x.dt - dtNow).TotalSeconds, x.r[7], x.r[9])).ToList(), true);
		return listed.Select(x => p.Int(x.r, "RegNo")).DefaultIfEmpty(0).Max();
	}

	/// <summary>
	/// Gives n of an item to the account: 0 golds, 30001 social points (up to 500, else -14), 10000 crystals (up to the level's MaxMagicCount, else -15),
	/// 10201-10205 time zone tickets (up to 10, else -16), 40000+CharNo heroes (up to MaxSlot, else -11, the new ones added to heroes),
	/// 20002 wings at the portal only when heroes is null (where the game does not add them itself), anything else to the inventory.
	/// Returns the code, 0 when given.
	/// </summary>
	protected int GiveItem(int nItemCd, int n, List<string[]> heroes)
	{
		int nHave = Have(nItemCd);
		if (nItemCd == 0)
			AddGold(n);
		else if (nItemCd == 30001)
		{
			if (AcntInt("SummonPoint") + n > 500)
				return -14;
			SetAcnt("SummonPoint", AcntInt("SummonPoint") + n);
		}
		else if (nItemCd == 10000 && nHave + n > int.Parse(AcntLevelRow(m_acnt)[6]))
			return -15;
		else if (nItemCd >= 10201 && nItemCd <= 10205 && nHave + n > 10)
			return -16;
		else if (nItemCd > 40000 && nItemCd < 50000)
		{
			if (T("heroes").Where("Acnt", m_lnAcntNo).Count + n > AcntInt("MaxSlot"))
				return -11;
			for (int i = 0; i < n; i++)
				(heroes ?? new List<string[]>()).Add(NewHero((nItemCd - 40000).ToString()));
		}
		else if (nItemCd == 20002)
		{
			if (heroes == null)
				SetAcnt("Wing", AcntInt("Wing") + n);
		}
		else
			AddItem(nItemCd, n);
		return 0;
	}

	/// <summary>The account level row (CAccountLevelVO: Level, Experience, TotalExperience, MaxUseCount, MaxRentCount, MaxRcvCount, MaxMagicCount …) of an account.</summary>
	protected string[] AcntLevelRow(string[] acnt)
	{
		return T("acntlevels").Find("Level", Level("acntlevels", int.Parse(T("accounts").Get(acnt, "AccExperience")))[0]);
	}
}
