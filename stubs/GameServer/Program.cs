// Stand-in for the game server / Mobblo portal: the console start (dotnet run --project stubs/GameServer).
using System;
using System.Threading;

static class Program
{
	static void Main()
	{
		GameServer server = GameServer.Start();
		Console.WriteLine("GameServer listening; account " + server.State.Get("AccountNo") + ". Ctrl+C stops.");
		ManualResetEvent quit = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
		quit.WaitOne();
		server.Stop();
	}
}
