// Stand-in for the game server (/Command.aspx) and the Mobblo portal API (/GDKApi.ashx), on loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Telmelin;

/// <summary>
/// One HttpListener on GAME_SERVER (default http://127.0.0.1:5080) answering the game's WWW requests and the portal SDK's posts.
/// Requests are handled one at a time against State.
/// </summary>
public class GameServer
{
	public const string DEFAULT_URL = "http://127.0.0.1:5080";

	public ServerState State;
	HttpListener m_listener;

	/// <summary>Starts listening on sUrl (or GAME_SERVER); a test may hand in the state of a stopped server to go on with it.</summary>
	public static GameServer Start(string sUrl = null, ServerState state = null)
	{
		sUrl = (sUrl ?? Environment.GetEnvironmentVariable("GAME_SERVER") ?? DEFAULT_URL).TrimEnd('/');
		Uri uri = new Uri(sUrl);
		if (!uri.IsLoopback)
			throw new ArgumentException("the server stand-in listens on loopback only: " + sUrl);
		GameServer server = new GameServer { State = state ?? new ServerState() };
		server.m_listener = new HttpListener();
		server.m_listener.Prefixes.Add(sUrl + "/");
		server.m_listener.Start();
		Task.Run(server.Loop);
		return server;
	}

	public void Stop()
	{
		m_listener.Close();
	}

	async Task Loop()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await m_listener.GetContextAsync(); }
			catch (Exception) { return; }
			try { Handle(ctx); }
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				ctx.Response.StatusCode = 500;
			}
			ctx.Response.Close();
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		string sBody = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
		string sPath = ctx.Request.Url.AbsolutePath;
		string sReply;
		bool bGame = sPath.EndsWith("/Command.aspx", StringComparison.OrdinalIgnoreCase);
		lock (State)
		{
			if (bGame && State.GameDown)
			{
				ctx.Response.StatusCode = 503;
				return;
			}
			if (bGame)
				sReply = Command(ctx.Request.Headers["Authoriation-Flyff"], sBody);
			else if (sPath.EndsWith("/GDKApi.ashx", StringComparison.OrdinalIgnoreCase))
				sReply = new Portal(State).Run(Form(sBody));
			else
			{
				ctx.Response.StatusCode = 404;
				return;
			}
		}
		byte[] arr = Encoding.UTF8.GetBytes(sReply);
		ctx.Response.ContentType = "text/plain; charset=utf-8";
		ctx.Response.OutputStream.Write(arr, 0, arr.Length);
	}

	static Dictionary<string, string> Form(string sBody)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string sPair in sBody.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int n = sPair.IndexOf('=');
			dict[WebUtility.UrlDecode(n < 0 ? sPair : sPair.Substring(0, n))] = n < 0 ? "" : WebUtility.UrlDecode(sPair.Substring(n + 1));
		}
		return dict;
	}

	/// <summary>
	/// The game server. Header "Authoriation-Flyff" (header key): "__BLANK__" = Initiate, "__KEYCHAGNE__`muid`nick`img" = InitGame,
	/// otherwise the account number whose session key encrypts body and reply.
	/// </summary>
	string Command(string sHeader, string sBody)
	{
		string sHd = ServerState.HeaderAes.Decrypt(sHeader);
		if (sHd == "__BLANK__")
		{
			// Initiate: the RSA public key, Base64 of [modulus 128 bytes][exponent]
			RSAParameters prm = State.Rsa.ExportParameters(false);
			byte[] arr = new byte[prm.Modulus.Length + prm.Exponent.Length];
			prm.Modulus.CopyTo(arr, 0);
			prm.Exponent.CopyTo(arr, prm.Modulus.Length);
			return Convert.ToBase64String(arr);
		}
		if (sHd.StartsWith("__KEYCHAGNE__`"))
		{
			// InitGame: the client's session key Key(32) + HashKey + IV(32), RSA PKCS#1 v1.5
			string sKey = Encoding.UTF8.GetString(State.Rsa.Decrypt(Convert.FromBase64String(sBody.Trim()), RSAEncryptionPadding.Pkcs1));
			AESCipher aes = new AESCipher(sKey.Substring(0, 32), sKey.Substring(sKey.Length - 32), sKey.Substring(32, sKey.Length - 64));
			string[] arrHd = sHd.Split('`');
			string[] row = State["accounts"].Find("UserId", arrHd[1]);
			string sReply = Commands.InitGame(State, row, arrHd[2], arrHd.Length > 3 ? arrHd[3] : "");
			if (row != null)
				State.Sessions[long.Parse(State["accounts"].Get(row, "AccountNo"))] = aes;
			return aes.Encrypt(sReply);
		}
		long lnAcntNo = long.Parse(sHd);
		AESCipher session = State.Sessions[lnAcntNo];
		return session.Encrypt(Commands.Run(State, lnAcntNo, session.Decrypt(sBody.Trim())));
	}
}
