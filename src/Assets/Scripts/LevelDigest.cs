/*
 * Holds per-level summary records read from JSON with short keys. It answers three lookups: the
 * record for a 1-based level number, the level that runs a named tutorial, and the stars a score
 * earns.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

// This class contains basic information about each level
// such as the required score for each star. This is used
// in FTUE and the meta game to display how many stars each
// level should  have currently.
public class LevelDigest
{
	public LevelDigest (){
		Digest = new List<LevelDigestData>();
	}

	public List<LevelDigestData> Digest { get; set; }

	/// <summary>
	/// Level N is read from list position N-1, so the list must be ordered by level with no gaps,
	/// because LevelNumber is not checked. Anything below 1 or past the end gives null. For
	/// example, 11 with 10 entries gives null.
	/// </summary>
	public LevelDigestData GetDigestForLevelNumber(int levelNumber) {
		// Use 1-based index.
		if (levelNumber < 1 || Digest.Count < levelNumber) {
			return null;
		}

		return Digest[levelNumber - 1];
	}

	public int GetLevelNumberForTutorialName(string tutorialName) {
		LevelDigestData foundLevel = (from level in Digest 
		                              where level.Tutorial == tutorialName 
		                              select level).FirstOrDefault();

		// Returns the first match's LevelNumber, or 0 when no entry has that tutorial. No real
		// level can be 0 under the 1-based numbering.
		return (foundLevel == null) ? 0 : foundLevel.LevelNumber;
	}
}

public class LevelDigestData
{
	public LevelDigestData(){}

	[JsonProperty("ln")] public int LevelNumber { get; set; }
	[JsonProperty("s1")] public int ScoreForOneStar { get; set; }
	[JsonProperty("s2")] public int ScoreForTwoStars { get; set; }
	[JsonProperty("s3")] public int ScoreForThreeStars { get; set; }
	/// <summary>
	/// StringEnumConverter makes these enum fields read and write as names rather than integers.
	/// </summary>
	[JsonProperty("m")][JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]  public Game.Mode GameMode { get; set; }
	[JsonProperty("gmg")][JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Game.GoalType GameGoals { get; set; }
	[JsonProperty("gmm")][JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Game.Mechanics GameMechanics { get; set; }
	[JsonProperty("lvlt")] public string LevelTitle { get; set; }
	[JsonProperty("lvlv")] public float LevelVersion { get; set; }
	[JsonProperty("t1")][JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Game.ToolType ToolOne { get; set; }
	[JsonProperty("t2")][JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Game.ToolType ToolTwo { get; set; }
	[JsonProperty("t3")][JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Game.ToolType ToolThree { get; set; }
	[JsonProperty("inCut")] public int IntroCutsceneIndex { get; set; }
	[JsonProperty("tut")] public string Tutorial { get; set; }
	[JsonProperty("fboid")] public string FacebookObjectID { get; set; }

	/// <summary>
	/// Checks thresholds from the top down. With thresholds 100/200/300, a score of 250 gives 2 and
	/// 50 gives 1, since ScoreForOneStar is not consulted.
	/// </summary>
	public int GetStarsForScore(int score){
		if (score >= ScoreForThreeStars){
			return 3;
		}

		if (score >= ScoreForTwoStars){
			return 2;
		}
		
		return 1;
	}
}
