// The host's part of the Unity player: loads "Intro" as the player does, then runs commands, one a line, from
// standard input or from the file named as the argument, and exits at their end (or when the game quits).
using System;
using System.IO;

static class Program
{
	static void Main(string[] args)
	{
		Host host = new Host(Console.Out);
		host.Start();
		TextReader reader = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string sLine;
		while ((sLine = reader.ReadLine()) != null && host.Do(sLine)) { }
	}
}
