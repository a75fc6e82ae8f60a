/// <summary>
/// Builds localized UI text. The objective reminder picks a key by the current mode of the
/// GameControl singleton and fills the key's placeholder with that mode's goal count. The limit
/// text covers only move limits. Tool names and descriptions come from keys built from the tool
/// type.
/// </summary>
public static class UIStringUtil
{
    public static string GetObjectiveReminderText(LevelData levelData)
    {
        // The mode comes from the running objective, not from levelData, so GameControl must
        // already exist.
        Game.Mode gameMode = MonoSingleton<GameControl>.Instance.mGameObjective.GetGameMode();
        switch (gameMode)
        {
            case Game.Mode.GuildChallenge:
                string stringScoreObjective = Localization.Get("TXTID_OBJECTIVE_SCORE");
                // Only this case takes its goal from levelData; the other cases use totals from
                // the live objective.
                return FormatObjective(stringScoreObjective, levelData.mGoalMinScore);

            case Game.Mode.MonsterMatch:
                string stringMonsterObjective = Localization.Get("TXTID_OBJECTIVE_DESTROY");
                return FormatObjective(stringMonsterObjective, MonoSingleton<GameControl>.Instance.mGameObjective.GetKillsTotal());

            case Game.Mode.Excavation:
                string stringExcavationObjective = Localization.Get("TXTID_OBJECTIVE_EXCAVATION");
                return FormatObjective(stringExcavationObjective, MonoSingleton<GameControl>.Instance.mGameObjective.GetSlatesTotal());

            case Game.Mode.StatueCollection:
                string stringStatueCollectionObjective = Localization.Get("TXTID_OBJECTIVE_STATUE");
                return FormatObjective(stringStatueCollectionObjective, MonoSingleton<GameControl>.Instance.mGameObjective.GetCollectibleStatuesTotal());

            case Game.Mode.TreasureDrop:
                string stringTreasureDropObjective = Localization.Get("TXTID_OBJECTIVE_DROP");
                return FormatObjective(stringTreasureDropObjective, MonoSingleton<GameControl>.Instance.mGameObjective.GetTreasuresTotal());

            case Game.Mode.TreasureRaid:
                string stringKey = "TXTID_OBJECTIVE_TREASURE";
                // A total of exactly one switches to the key with a _SINGLE suffix, which gives a
                // singular wording.
                if (MonoSingleton<GameControl>.Instance.mGameObjective.GetTreasuresTotal() == 1)
                {
                    stringKey += "_SINGLE";
                }
                string stringTreasureHuntObjective = Localization.Get(stringKey);
                return FormatObjective(stringTreasureHuntObjective, MonoSingleton<GameControl>.Instance.mGameObjective.GetTreasuresTotal());

            default:
                // Modes without a case get this fixed, untranslated text instead of an exception.
                return "CRITICAL ERROR: Can't deduce game mode.";
        }
    }

    public static string GetObjectiveLimitText(LevelData levelData)
    {
        if (levelData.IsGameLimitType(Game.LimitType.Moves))
        {
            return string.Format(Localization.Get("TXTID_OBJECTIVE_LIMIT_MOVES"), levelData.mMoveLimit);
        }

        // Any level that is not limited by moves yields an empty string.
        return string.Empty;
    }

    public static string GetToolName(Game.ToolType toolType)
    {
        // The enum name goes into the key, so renaming a ToolType member changes which entry is
        // looked up.
        return Localization.Get(string.Format("TXTID_PURCHASE_NAME_{0}", toolType));
    }

    public static string GetToolDescription(Game.ToolType toolType)
    {
        return Localization.Get(string.Format("TXTID_PURCHASE_DESC_{0}", toolType));
    }

    private static string FormatObjective(string input, object goal = null)
    {
        // With a null goal the text is returned unformatted; every caller here passes a boxed
        // number, so it is always formatted.
        return goal == null ? input : string.Format(input, goal);
    }
}
