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
		m_state.Trans.Add(lnNo, m_lnAcntNo, gds[1], sKind, "", "N");
		m_rows.Add(gds[1]);
		m_rows.Add(lnNo.ToString());
	}

	/// <summary>
	/// trn, rslt, msg, pno: closes a diamond-spend transaction (one bought with money never gets here: the portal's Purchase answers unpaid);
	/// delivered ("1") only when the portal paid it under that purchase number →
	/// flag | goodsNo | count | ACCT | by the goods' division 1 nRows+HERO…, 4 (33-37) nUse+USEGOODS…, 5 nItem+ITEM…, 103 nAct+ACTIVEITEM….
	/// </summary>
	void UpdUseDiaTran()
	{
		string[] tran = m_state.Trans.Find("TranNo", Attr("trn"), "Acnt", m_lnAcntNo, "Done", "N");
		if (tran == null)
			throw new CommandError(-3, "no such transaction");
		Table g = T("goods");
		string[] gds = g.Find("GoodsNo", tran[2]);
		int nGdsNo = int.Parse(tran[2]), nDiv = int.Parse(gds[0]), nCnt = int.Parse(gds[5]);
		string sPurchNo = m_state.Trans.Get(tran, "PurchaseNo");
		bool bPaid = Attr("rslt") == "1" && sPurchNo != "" && Attr("pno") == sPurchNo;
		m_state.Trans.Set(tran, "Done", "Y");
		m_rows.Add(bPaid ? "1" : "0");
		m_rows.Add(nGdsNo.ToString());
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
					AddGold(nCnt);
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

	/// <summary>Uses up a transaction of the goods that the portal paid and UpdUseDiaTran delivered, refusing (nCode) when there is none.</summary>
	protected void UsePaidTran(int nGdsNo, int nCode)
	{
		Table t = m_state.Trans;
		string[] tran = t.Where("Acnt", m_lnAcntNo, "Gds", nGdsNo, "Done", "Y").FirstOrDefault(r => t.Get(r, "PurchaseNo") != "")
			?? throw new CommandError(nCode, "Not enough Diamonds.");
		t.Set(tran, "Done", "U");
	}

	/// <summary>New heroes of random hero characters (level 1) for the account; chars: the characters to draw from (default every hero character).</summary>
	protected List<string[]> SummonHeroes(int nCnt, List<string[]> chars = null)
	{
		chars = chars ?? T("characters").Where("Hero", "Y");
		return Enumerable.Range(0, nCnt).Select(i => NewHero(chars[Random.Shared.Next(chars.Count)][0])).ToList();
	}
}
