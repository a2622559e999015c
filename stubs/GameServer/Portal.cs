// Stand-in for the Mobblo portal API (/GDKApi.ashx): the JSON the SDK's callbacks read.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

/// <summary>
/// The portal's side of the logged-in account (ServerState.Account): login, profile, friends, wings (play points) and paid cash.
/// The environment is not "LIVE", so the game leaves StoreKit off; Purchase always answers unpaid.
/// </summary>
public class Portal
{
	public const string ENV = "STG";

	ServerState m_state;
	Dictionary<string, string> m_form;

	public Portal(ServerState state) { m_state = state; }

	public string Run(Dictionary<string, string> form)
	{
		m_form = form;
		string sCmd = P("cmd");
		if (!m_state.LoggedIn && sCmd != "InitSDK" && sCmd != "GetGameEnvironment" && sCmd != "Initialize" && sCmd != "Login")
			return Json("-100", "Invalid data", "");
		switch (sCmd)
		{
			case "InitSDK":
			case "SetGameEnvironment":
				return Json("1", "success", "");
			case "GetGameEnvironment":
				return Json("1", "success", new[] { new { env_flag = ENV } });
			case "Initialize":
				return m_state.LoggedIn ? m_state.Get("UserId") + "," + m_state.Get("PortalKey") : "";
			case "Login":
				m_state.LoggedIn = true;
				return m_state.Get("UserId") + "," + m_state.Get("PortalKey");
			case "Logout":
				m_state.LoggedIn = false;
				return Json("1", "success", "");
			case "GetGameUserInfo":
				return Json("1", "success", new[] { new { muid = m_state.Get("UserId"), nickname = m_state.Get("PortalNick"), game_nickname = m_state.Get("GameNick"),
					profile_image = m_state.Get("ProfileImage"), cash = m_state.Get("Cash"), bonus_cash = "0" } });
			case "UpdGameUserNickName":
				m_state.Set("GameNick", P("data"));
				return Json("1", "success", "");
			case "SetReceiveNoti":
				m_state.Set("Noti", P("data") == "N" ? "N" : "Y");
				return Json("1", "success", "");
			case "GetReceiveNoti":
				return Json("1", "success", m_state.Get("Noti"));
			case "GetGamePlayPoint":
				return Wings();
			case "UpdGamePlayPoint":
				m_state.UpdateWing();
				m_state.Set("Wing", System.Math.Max(0, m_state.Int("Wing") + int.Parse(P("point"))));
				return Wings();
			case "UpdGameUserPlaypointMax":
				m_state.UpdateWing();
				m_state.Set("WingMax", m_state.Int("WingMax") + int.Parse(P("point")));
				return Json("1", "success", "");
			case "UpdGameUserCash":
				return Pay(int.Parse(P("cash")), 0);
			case "BuyGamePlayPoint":
				{
					string[] gds = m_state["goods"].Find("GoodsNo", P("code"));
					return Pay((int)float.Parse(m_state["goods"].Get(gds, "Price"), System.Globalization.CultureInfo.InvariantCulture), int.Parse(m_state["goods"].Get(gds, "Count")));
				}
			case "GetGameUserFriend":
				{
					Table f = m_state["friends"];
					string sPlay = P("data") == "play" ? "Y" : "N";
					return Json("1", "success", f.Where("Acnt", m_state.Get("AccountNo"), "Play", sPlay).Select(r => new { muid = f.Get(r, "Muid"), nickname = f.Get(r, "Nickname"),
						game_nickname = f.Get(r, "GameNickname"), profile_image = f.Get(r, "ProfileImage"), req_time = f.Get(r, "ReqTime"), send_time = f.Get(r, "SendTime") }).ToArray());
				}
			case "InviteFriend":
				return Json("1", "success", "");
			case "Purchase":
				return Json("-1", "unpaid", "");
		}
		return Json("-100", "Invalid data", "");
	}

	string P(string sKey) { return m_form.TryGetValue(sKey, out string s) ? s : ""; }

	static string Json(string sResult, string sMsg, object data)
	{
		return JsonSerializer.Serialize(new { result = sResult, message = sMsg, data });
	}

	string Wings()
	{
		int nRemain = m_state.UpdateWing();
		return Json("1", "success", new[] { new { point = m_state.Get("Wing"), point_max = m_state.Get("WingMax"), remain = nRemain.ToString() } });
	}

	/// <summary>
	/// Pays the open diamond-spend transaction "no" (never a bought-with-money one) from the paid cash: refused (result -1, no purchase number) while the cash is short,
	/// e.g. while it is 0. nWings: play points the payment buys (BuyGamePlayPoint).
	/// </summary>
	string Pay(int nCash, int nWings)
	{
		string[] tran = m_state.Trans.Find("TranNo", P("no"), "Acnt", m_state.Get("AccountNo"), "Kind", "U", "Done", "N");
		int nHave = m_state.Int("Cash");
		if (tran == null || nHave < nCash || nHave == 0)
			return Json("-1", tran == null ? "No such transaction." : "Not enough cash.", new { purchase_no = "", trans_no = P("no"), cash = nHave.ToString() });
		m_state.Set("Cash", nHave - nCash);
		m_state.Trans.Set(tran, "PurchaseNo", "P" + m_state.NextNo());
		if (nWings > 0)
		{
			m_state.UpdateWing();
			m_state.Set("Wing", m_state.Int("Wing") + nWings);
		}
		return Json("1", "success", new { purchase_no = m_state.Trans.Get(tran, "PurchaseNo"), trans_no = P("no"), cash = m_state.Get("Cash") });
	}
}
