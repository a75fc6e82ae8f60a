// The host's input lines: each one feeds the engine stand-in and runs frames, as a player's hand would.
using System;
using System.Linq;
using System.Text;
using LansaLix.Audio;
using UnityEngine;

public static class Commands
{
	// Frames run after a click or a key: long enough for a screen's fade and transition to finish;
	// after a finger leaves the board: long enough for a cascade to settle.
	const int SettleFrames = 30;
	const int BoardSettleFrames = 60;

	/// <summary>Runs one input line; returns what it prints (besides the game's own log).</summary>
	public static string Run(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "frames":
				EngineLoop.Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
				return "";
			case "wait":
				// "wait S": S seconds of frames at the player's pace, for what the game times by the wall clock (a reshuffle)
				for (int i = 0; i < float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * 30; i++)
				{
					EngineLoop.Frame();
					System.Threading.Thread.Sleep(33);
				}
				return "";
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				EngineLoop.Frames(SettleFrames);
				return "";
			case "click":
				// "click NAME" takes the front-most (last made); "click NAME N" the Nth of that name in the scene
				GameObject[] named = Clickable().Where(go => Name(go) == w[1]).ToArray();
				GameObject target = w.Length > 2 ? named.ElementAtOrDefault(int.Parse(w[2]) - 1) : named.LastOrDefault();
				if (target == null) return "nothing to click named " + w[1] + "\n";
				UICamera.Notify(target, "OnClick", null);
				EngineLoop.Frames(SettleFrames);
				return "";
			case "tap":
				Press(LevelScene.CellScreenPos(int.Parse(w[1]), int.Parse(w[2])));
				Release(LevelScene.CellScreenPos(int.Parse(w[1]), int.Parse(w[2])));
				return "";
			case "drag":
				Vector3 from = LevelScene.CellScreenPos(int.Parse(w[1]), int.Parse(w[2]));
				Vector3 to = LevelScene.CellScreenPos(int.Parse(w[3]), int.Parse(w[4]));
				Press(from);
				for (int step = 1; step <= 5; step++)
				{
					Input.SetMouse(Vector3.Lerp(from, to, step / 5f), true);
					EngineLoop.Frame();
				}
				Release(to);
				return "";
			case "show":
				return Show();
			case "level":
				// "level N": loads level N as the level info popup's Play asks for it (from the title or the map)
				LbEventSys.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData { miParam0 = int.Parse(w[1]) });
				EngineLoop.Frames(200);
				return "";
			case "friend":
				// "friend ID NAME SCORE...": a friend on the sign-in service who plays, her level scores (and their stars) on the Parse server
				Facebook.Unity.FB.LocalStore.Friends.Add(new Facebook.Unity.LocalGraph.Friend { Id = w[1], FirstName = w[2], LastName = "", Installed = true });
				var user = new Parse.ParseUser();
				user["FacebookId"] = w[1];
				user["LevelScores"] = w.Skip(3).Select(int.Parse).ToList();
				var digest = Newtonsoft.Json.JsonConvert.DeserializeObject<LevelDigest>(System.IO.File.ReadAllText(Application.streamingAssetsPath + "/LevelDigest.json"));
				user["LevelStars"] = w.Skip(3).Select((score, i) => digest.GetDigestForLevelNumber(i + 1)?.GetStarsForScore(int.Parse(score)) ?? 1).ToList();
				user["HighestLevelCompletedIndex"] = w.Length - 3;
				user.SaveAsync();
				return "";
			case "request":
				// "request FROMID TYPE [N]": a request a friend sends the player (GiveExtraLife, GiveGateTicket N, AskForExtraLife...)
				Facebook.Unity.FB.LocalStore.Requests.Add(new Facebook.Unity.LocalGraph.Request { FromId = w[1],
					Data = "{\"Type\":\"" + w[2] + "\",\"DataInt\":" + (w.Length > 3 ? w[3] : "0") + "}" });
				return "";
			default:
				return "unknown command: " + w[0] + "\n";
		}
	}

	// A finger on a board cell: pressed for a couple of frames, then lifted and the board left to settle.
	static void Press(Vector3 screenPos)
	{
		Input.SetMouse(screenPos, true);
		EngineLoop.Frames(2);
	}

	static void Release(Vector3 screenPos)
	{
		Input.SetMouse(screenPos, false);
		EngineLoop.Frames(BoardSettleFrames);
	}

	/// <summary>What can be clicked: active objects that take NGUI's click message.</summary>
	public static GameObject[] Clickable()
	{
		return EngineLoop.SceneObjects.Where(go => go.activeInHierarchy &&
			(go.GetComponent<UIEventListener>() != null || go.GetComponent<UIToggle>() != null)).ToArray();
	}

	static string Name(GameObject go) { return go.name.Replace("(Clone)", ""); }

	/// <summary>The open screen, the music, the visible labels and the buttons that can be clicked.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		UIController ui = MonoSingleton<UIController>.Instance;
		sb.AppendLine("screen: " + (ui != null && ui.CurrentScreen != null ? ui.CurrentScreen.GetType().Name : "none"));
		AudioSource music = MonoSingleton<AudioMusicComponent>.Instance != null
			? MonoSingleton<AudioMusicComponent>.Instance.GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.isPlaying) : null;
		sb.AppendLine("music: " + (music == null ? "none" : music.clip.name + (music.volume > 0f ? "" : " (muted)")));
		foreach (UILabel label in EngineLoop.SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<UILabel>()))
			if (label.text.Length > 0) sb.AppendLine("  " + Name(label.gameObject) + ": " + label.text.Replace("\n", " "));
		foreach (UISprite star in EngineLoop.SceneObjects.Where(go => go.activeInHierarchy && go.name.StartsWith("Star")).SelectMany(go => go.GetComponents<UISprite>()))
			if (!string.IsNullOrEmpty(star.spriteName)) sb.AppendLine("  " + Name(star.transform.parent.parent.gameObject) + "/" + star.name + ": " + star.spriteName);
		if (Application.loadedLevelName == "Chapter_01") sb.Append(LevelScene.ShowBoard());
		sb.AppendLine("buttons: " + string.Join(" ", Clickable().GroupBy(Name).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
		return sb.ToString();
	}
}
