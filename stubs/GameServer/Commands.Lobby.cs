// Stand-in for the game server: the commands of the lobby "main" (CMainController).
using System;
using System.Linq;

public partial class Commands
{
	/// <summary>tno → ACCT</summary>
	void UpdActiveTeam()
	{
		int nTeam = IntAttr("tno");
		if (nTeam < 0 || nTeam >= AcntInt("MaxTeam"))
			throw new CommandError(-3, "no such team");
		SetAcnt("ActiveTeam", nTeam);
		m_rows.Add(AcctRow());
	}

	/// <summary>nm → ACCT; -5555 for a name not of 2~14 letters, -1 for another player's name</summary>
	void ChangeNickname()
	{
		string sNm = Attr("nm").Trim();
		if (sNm.Length < 2 || sNm.Length > 14)
			throw new CommandError(-5555, "Enter between 2~14 letters.");
		string[] other = T("accounts").Find("Nickname", sNm);
		if (other != null && other != m_acnt)
			throw new CommandError(-1, "nickname taken");
		SetAcnt("Nickname", sNm);
		m_rows.Add(AcctRow());
	}

	/// <summary>yn → (nothing)</summary>
	void ChangeBGM() { SetAcnt("BGM", Attr("yn") == "Y" ? "Y" : "N"); }

	/// <summary>yn → (nothing)</summary>
	void ChangeSND() { SetAcnt("SOUND", Attr("yn") == "Y" ? "Y" : "N"); }

	/// <summary>idx: the tutorial mission done → ACCT</summary>
	void UpdMission() { MarkDone("Missions", IntAttr("idx")); }

	/// <summary>idx: the first-visit guide seen → ACCT</summary>
	void UpdGuide() { MarkDone("Guides", IntAttr("idx")); }

	void MarkDone(string sCol, int nIdx)
	{
		string[] arr = Acnt(sCol).Split(':');
		if (nIdx < 0 || nIdx >= arr.Length)
			throw new CommandError(-3, "no such " + sCol);
		arr[nIdx] = "Y";
		SetAcnt(sCol, string.Join(":", arr));
		m_rows.Add(AcctRow());
	}

	/// <summary>
	/// icd: raise a player active skill one level for gold (allowed while its level is below the player's level, up to 50)
	/// → itemCd | ACCT | nAct | ACTIVEITEM…
	/// </summary>
	void UpgradeActiveSkill()
	{
		int nItemCd = IntAttr("icd");
		if (T("gameitems").Find("Div", "A", "ItemCd", nItemCd) == null)
			throw new CommandError(-3, "no such active skill");
		int nLvl = ActiveLevel(nItemCd);
		if (nLvl >= 50 || nLvl >= Level("acntlevels", AcntInt("AccExperience"))[0])
			throw new CommandError(-4, "Player level is too low.");
		SpendGold(ActiveGold(nLvl));
		RaiseActive(nItemCd);
		m_rows.Add(nItemCd.ToString());
		m_rows.Add(AcctRow());
		AddList(ActiveItemRows(), false);
	}

	/// <summary>gold of the next level of an active skill (CActiveItemVO.Gold); its diamonds are Ceil(gold / 1000)</summary>
	protected static int ActiveGold(int nLvl)
	{
		return (int)MathF.Ceiling((MathF.Pow(nLvl + 1, 3) + 10 * MathF.Pow(nLvl + 1, 2) - nLvl + 1 - 10) / 100) * 100;
	}

	protected void RaiseActive(int nItemCd)
	{
		string[] row = T("acntactive").Find("Acnt", m_lnAcntNo, "ItemCd", nItemCd) ?? T("acntactive").Add(m_lnAcntNo, nItemCd, 1);
		T("acntactive").Set(row, "Lvl", int.Parse(row[2]) + 1);
	}

	/// <summary>the number of account achievements whose reward is ready</summary>
	void GetAccountAchieveRewardsCount() { m_rows.Add(Ready("achieves")); }
}
