// Stand-in for the game server: the commands of the achievements "achieve" (CAchieveController).
using System.Collections.Generic;
using System.Linq;

public partial class Commands
{
	/// <summary>account achievements whose reward is ready (the achievements tab's badge) | nDy | ACHVDY…</summary>
	void GetAchieveDailyList()
	{
		m_rows.Add(Ready("achieves"));
		AddList(AchvRows("achievesdy"), false);
	}

	/// <summary>daily quests whose reward is ready (the daily tab's badge) | nAchv | ACHV…</summary>
	void GetAccountAchieveList()
	{
		m_rows.Add(Ready("achievesdy"));
		AddList(AchvRows("achieves"), false);
	}

	/// <summary>
	/// achvno: the finished quest's reward given and the quest ended ("E") → 1 | reward itemCd (20002: the game adds the wings at the portal) | count |
	/// ACCT | diamonds | nItem | ITEM… Z | nDy | ACHVDY…; refused: -1 already ended, -3 not finished, -4 social points full, -5 crystals full
	/// </summary>
	void ReceiveAchieveDailyReward()
	{
		Table t = T("achievesdy");
		string[] dy = t.Find("Acnt", m_lnAcntNo, "AchvNo", Attr("achvno")) ?? throw new CommandError(-3, "no such quest");
		if (t.Get(dy, "Status") != "R")
			throw t.Get(dy, "Status") == "E" ? new CommandError(-1, "Expired.") : new CommandError(-3, "not finished");
		int nRet = GiveItem(t.Int(dy, "ItemCode"), t.Int(dy, "ItemCount"), new List<string[]>());
		if (nRet < 0)
			throw new CommandError(nRet == -14 ? -4 : -5, "full");
		t.Set(dy, "Status", "E");
		Add("1");
		Add(t.Get(dy, "ItemCode"));
		Add(t.Get(dy, "ItemCount"));
		m_rows.Add(AcctRow());
		m_rows.Add(Acnt("Cash"));
		AddList(ItemRows(), true);
		AddList(AchvRows("achievesdy"), false);
	}

	/// <summary>
	/// ano: the reward of the achievement's level given; the next level opens (its target AchvCnt more), the last one ends ("E") →
	/// ACCT | diamonds | nAchv | ACHV…; refused (-3) when the reward is not ready or does not fit
	/// </summary>
	void ReceiveAchieveRewards()
	{
		Table t = T("achieves");
		string[] ac = t.Find("Acnt", m_lnAcntNo, "AchvNo", Attr("ano"));
		if (ac == null || t.Get(ac, "Status") != "R" || GiveItem(t.Int(ac, "ItemCd"), t.Int(ac, "ItemCnt"), null) < 0)
			throw new CommandError(-3, "no reward to receive");
		if (t.Int(ac, "CurLvl") >= t.Int(ac, "MaxLvl"))
			t.Set(ac, "Status", "E");
		else
		{
			t.Set(ac, "CurLvl", t.Int(ac, "CurLvl") + 1);
			t.Set(ac, "AccAchvCnt", t.Int(ac, "AccAchvCnt") + t.Int(ac, "AchvCnt"));
			t.Set(ac, "Status", t.Int(ac, "CurCnt") >= t.Int(ac, "AccAchvCnt") ? "R" : "P");
		}
		m_rows.Add(AcctRow());
		m_rows.Add(Acnt("Cash"));
		AddList(AchvRows("achieves"), false);
	}

	/// <summary>the number of the account's rows of achieves / achievesdy whose reward is ready (status "R")</summary>
	string Ready(string sTable)
	{
		return T(sTable).Where("Acnt", m_lnAcntNo, "Status", "R").Count.ToString();
	}

	/// <summary>the account's rows of achieves / achievesdy without the account column (ACHV 11 / ACHVDY 8 columns)</summary>
	List<string> AchvRows(string sTable)
	{
		return T(sTable).Where("Acnt", m_lnAcntNo).Select(r => string.Join(FIELD, r.Skip(1))).ToList();
	}
}
