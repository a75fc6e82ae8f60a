namespace Game
{
// Level goals, a bitwise set (LevelData.IsGameGoalType)
[System.Flags]
public enum GoalType
{
	None					= 0,
	Escape					= 1 << 0,
	MatchCollectibleTiles	= 1 << 1,
	MatchSlateTiles			= 1 << 2,
	CollectKills			= 1 << 3,
	CollectTreasureTiles	= 1 << 4,
}
} // namespace Game
