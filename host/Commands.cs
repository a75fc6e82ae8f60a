// The host's input lines: each one feeds the engine stand-in and runs frames, as a player's hand would.
using System;
using System.Text;
using UnityEngine;

public static class Commands
{
	/// <summary>Runs one input line; returns what it prints (besides the game's own log).</summary>
	public static string Run(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		var sb = new StringBuilder();
		switch (w[0])
		{
			case "frames":
				EngineLoop.Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				EngineLoop.Frames(2);
				break;
			default:
				sb.AppendLine("unknown command: " + w[0]);
				break;
		}
		return sb.ToString();
	}
}
