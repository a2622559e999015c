// Stand-in for the game server: the diamond transactions (spent through the portal's paid cash, or bought with money).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class Commands
{
	/// <summary>gds, mxw: opens a diamond-spend transaction the portal then pays (UpdGameUserCash / BuyGamePlayPoint) → goodsNo | transNo</summary>
	void AddUseDiaTran() { OpenTran("U"); }

	/// <summary>gds, prcstr: opens a real-money transaction (StoreKit, then portal Purchase) → goodsNo | transNo</summary>
	void AddBuyDiaTran() { OpenTran("B"); }

	void OpenTran(string sKind)
	{
		string[] gds = T("goods").Find("GoodsNo", Attr("gds"));
		if (gds == null || gds[3] != (sKind == "B" ? "C" : "D"))
			throw new CommandError(-3, "no such goods");
		long lnNo = m_state.NextNo();
		m_state.Trans.Add(lnNo, m_lnAcntNo, gds[1], sKind, Attr("mxw"), "", "N");
		m_rows.Add(gds[1]);
		m_rows.Add(lnNo.ToString());
	}

	/// <summary>
	/// trn, rslt, msg, pno: closes a transaction; delivered ("1") only when the portal paid it under that purchase number.
	/// Spend: flag | goodsNo | count | ACCT | by the goods' division 1 nRows+HERO…, 4 (33-37) nUse+USEGOODS…, 5 nItem+ITEM…, 103 nAct+ACTIVEITEM….
	/// Bought with money: flag | goodsNo | diamonds.
	/// </summary>
	void UpdUseDiaTran()
	{
		string[] tran = m_state.Trans.Find("TranNo", Attr("trn"), "Acnt", m_lnAcntNo, "Done", "N");
		if (tran == null)
			throw new CommandError(-3, "no such transaction");
		Table g = T("goods");
		string[] gds = g.Find("GoodsNo", tran[2]);
		int nGdsNo = int.Parse(tran[2]), nDiv = int.Parse(gds[0]), nCnt = int.Parse(gds[5]);
		bool bPaid = Attr("rslt") == "1" && tran[5] != "" && Attr("pno") == tran[5];
		m_state.Trans.Set(tran, "Done", "Y");
		m_rows.Add(bPaid ? "1" : "0");
		m_rows.Add(nGdsNo.ToString());
		if (tran[3] == "B")
		{
			if (bPaid)
				SetAcnt("Cash", AcntInt("Cash") + nCnt);
			m_rows.Add(nCnt.ToString());
			return;
		}
		m_rows.Add(nCnt.ToString());
		int nAcctRow = m_rows.Count;
		if (bPaid)
		{
			switch (nDiv)
			{
				case 1:
					AddList(HeroRows(SummonHeroes(nCnt)), false);
					break;
				case 2:
					SetAcnt("Gold", AcntInt("Gold") + nCnt);
					break;
				case 4:
					if (nGdsNo == 32)
						SetAcnt("MaxSlot", AcntInt("MaxSlot") + nCnt);
					else if (nGdsNo != 31)
					{
						ExtendUse(gds);
						AddList(UseGoodsRows(), false);
					}
					break;
				case 5:
					AddItem(10000, nCnt);
					AddList(ItemRows(), false);
					break;
				case 103:
					RaiseActive(nGdsNo % 10300);
					AddList(ActiveItemRows(), false);
					break;
			}
		}
		m_rows.Insert(nAcctRow, AcctRow());
	}

	/// <summary>New heroes of random hero characters (level 1) for the account; chars: the characters to draw from (default every hero character).</summary>
	protected List<string[]> SummonHeroes(int nCnt, List<string[]> chars = null)
	{
		Table h = T("heroes");
		chars = chars ?? T("characters").Where("Hero", "Y");
		List<string[]> heroes = new List<string[]>();
		for (int i = 0; i < nCnt; i++)
		{
			string[] c = chars[Random.Shared.Next(chars.Count)];
			int nHeroNo = h.Rows.Select(r => int.Parse(r[1])).DefaultIfEmpty(0).Max() + 1;
			heroes.Add(h.Add(m_lnAcntNo, nHeroNo, c[1], 0, 0, 0, 0, 0, 0, 0, FirstActive(), c[0]));
		}
		return heroes;
	}

	protected string FirstActive() { return T("gameitems").Find("Div", "A")[1]; }
}
