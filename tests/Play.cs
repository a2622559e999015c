// Test helper: the server stand-in in this process on a free loopback port, and the Player as the user starts it
// (a process reading commands), so each test runs the game from "Intro" as one whole.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public sealed class Play : IDisposable
{
	public GameServer Server;
	public string Url;
	Process m_proc;
	int m_nSync;

	/// <summary>sLocale: the device's locale (LC_ALL) the Player runs under.</summary>
	public Play(string sAccount = null, string sLocale = null)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server = GameServer.Start(Url, new ServerState(sAccount));

		ProcessStartInfo psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"));
		psi.RedirectStandardInput = psi.RedirectStandardOutput = psi.RedirectStandardError = true;
		psi.StandardOutputEncoding = Encoding.UTF8;
		psi.Environment["GAME_SERVER"] = Url;
		if (sLocale != null) psi.Environment["LC_ALL"] = sLocale;
		m_proc = Process.Start(psi);
		m_proc.ErrorDataReceived += (s, e) => Log.Append(e.Data).Append('\n');
		m_proc.BeginErrorReadLine();
	}

	/// <summary>What the game logged (Debug.Log goes to standard error).</summary>
	public StringBuilder Log = new StringBuilder();

	/// <summary>Runs the commands and gives what they printed.</summary>
	public string Do(params string[] arrCmd)
	{
		string sMark = "not found: sync" + (++m_nSync);
		foreach(string sCmd in arrCmd) m_proc.StandardInput.WriteLine(sCmd);
		m_proc.StandardInput.WriteLine("show sync" + m_nSync);
		m_proc.StandardInput.Flush();
		StringBuilder sb = new StringBuilder();
		string sLine;
		while((sLine = m_proc.StandardOutput.ReadLine()) != null && sLine != sMark) sb.Append(sLine).Append('\n');
		return sb.ToString();
	}

	/// <summary>Whether the Player has ended (the game quit, or the commands ran out).</summary>
	public bool Exited
	{
		get { return m_proc.WaitForExit(10000); }
	}

	/// <summary>Starts the game and signs in: "Intro" until "Image Button" shows, then the tap on BG that opens "main".</summary>
	public void SignIn()
	{
		Do("wait 10", "click BG", "wait 5");
	}

	public void Dispose()
	{
		try { m_proc.StandardInput.Close(); if(!m_proc.WaitForExit(10000)) m_proc.Kill(); } catch(Exception) { }
		Server.Stop();
	}
}
