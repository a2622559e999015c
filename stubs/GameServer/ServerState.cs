// Stand-in for the game server / Mobblo portal: what both keep in memory, seeded from the plain files in data/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Telmelin;

/// <summary>
/// Every table of data/*.tsv, the sessions of the handshake, the diamond transactions and the portal's login.
/// The account the portal logs in is the setting GAME_ACCOUNT (an AccountNo of accounts.tsv; default its first row).
/// Paid cash (accounts.tsv column Cash) starts at 0: only a test's own call (Cash = n) raises it.
/// </summary>
public class ServerState
{
	public const string TIME_FMT = "yyyy-MM-dd HH:mm:ss";
	/// <summary>seconds for one wing (play point) to come back</summary>
	public const int WING_SEC = 600;
	/// <summary>the fixed key of the request header, as CHttpDelegate has it</summary>
	public static readonly AESCipher HeaderAes = new AESCipher(new string('0', 32), new string('0', 32), "CIPHER_SALT_PLACEHOLDER");

	public Dictionary<string, Table> Tables = new Dictionary<string, Table>();
	public string[] Account;
	public bool LoggedIn = true;
	/// <summary>Set by a test's own call: the game server does not answer (the portal still does).</summary>
	public bool GameDown;
	public RSA Rsa = RSA.Create(1024);
	public Dictionary<long, AESCipher> Sessions = new Dictionary<long, AESCipher>();
	/// <summary>diamond transactions: AddUseDiaTran / AddBuyDiaTran open one, the portal pays it, UpdUseDiaTran closes it</summary>
	public Table Trans = new Table { Name = "trans", Cols = new[] { "TranNo", "Acnt", "Gds", "Kind", "PurchaseNo", "Done" } };
	long m_lnNo = 1000;

	public ServerState(string sAccount = null)
	{
		foreach (string sPath in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(ServerState).Assembly.Location), "data"), "*.tsv"))
		{
			Table tbl = Table.Load(sPath);
			Tables[tbl.Name] = tbl;
		}
		sAccount = sAccount ?? Environment.GetEnvironmentVariable("GAME_ACCOUNT");
		Account = string.IsNullOrEmpty(sAccount) ? this["accounts"].Rows[0] : this["accounts"].Find("AccountNo", sAccount);
		foreach (string[] row in this["posts"].Rows)
			this["posts"].Set(row, "Expire", DateTime.Now.AddDays(double.Parse(this["posts"].Get(row, "Days"), CultureInfo.InvariantCulture)).ToString(TIME_FMT));
	}

	public Table this[string sName] { get { return Tables[sName]; } }

	public long NextNo() { return ++m_lnNo; }

	public string Get(string sCol) { return this["accounts"].Get(Account, sCol); }

	public int Int(string sCol) { return int.Parse(Get(sCol)); }

	public void Set(string sCol, object val) { this["accounts"].Set(Account, sCol, val); }

	/// <summary>Paid cash (diamonds) of the logged-in account, held by the portal. Tests raise it here.</summary>
	public int Cash
	{
		get { lock (this) return Int("Cash"); }
		set { lock (this) Set("Cash", value); }
	}

	/// <summary>Wings come back one per WING_SEC up to the maximum; returns the seconds left to the next one (0 when full).</summary>
	public int UpdateWing()
	{
		long lnNow = DateTimeOffset.Now.ToUnixTimeSeconds();
		int nWing = Int("Wing"), nMax = Int("WingMax");
		long lnTime = long.Parse(Get("WingTime"));
		if (nWing >= nMax)
		{
			Set("WingTime", lnNow);
			return 0;
		}
		int nBack = (int)((lnNow - lnTime) / WING_SEC);
		nWing = Math.Min(nMax, nWing + nBack);
		Set("Wing", nWing);
		Set("WingTime", nWing >= nMax ? lnNow : lnTime + nBack * WING_SEC);
		return nWing >= nMax ? 0 : (int)(long.Parse(Get("WingTime")) + WING_SEC - lnNow);
	}
}
