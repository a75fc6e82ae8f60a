// The start: plays Unity's player. Builds the scenes, loads the boot scene, then runs the input lines
// (from the file given as argument, or stdin) and prints what the game logs.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("MATCHQUEST_DATA") ?? Path.Combine(Path.GetTempPath(), "MatchQuest");
		Directory.CreateDirectory(data);
		Scenes.Start(data, name => Console.WriteLine("[scene] " + name + " loaded at frame " + Time.frameCount));
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try { Console.Write(Commands.Run(line)); }
			catch (Exception e) { Console.WriteLine("cannot " + line + ": " + e.Message); }
		}
		return 0;
	}
}
