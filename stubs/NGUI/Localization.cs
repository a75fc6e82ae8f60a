// Stand-in for NGUI (Tasharen's UI plug-in for Unity): Localization. English strings read once from
// <dataPath>/Resources/Localization.txt, one `KEY,text` per line (the text may hold commas; `\n` is a line break).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> sStrings;

	static Dictionary<string, string> Strings
	{
		get
		{
			if (sStrings != null) return sStrings;
			sStrings = new Dictionary<string, string>();
			string path = Application.dataPath + "/Resources/Localization.txt";
			if (!File.Exists(path)) return sStrings;
			foreach (string line in File.ReadAllLines(path))
			{
				int comma = line.IndexOf(',');
				if (comma <= 0) continue;
				sStrings[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
			return sStrings;
		}
	}

	public static bool Exists(string key) { return key != null && Strings.ContainsKey(key); }

	public static string Get(string key)
	{
		string text;
		return key != null && Strings.TryGetValue(key, out text) ? text : key;
	}
}
