namespace Game
{
// Board modes, set and cleared bit by bit (BoardManager.SetBoardMode)
[System.Flags]
public enum BoardMode
{
	Default							= 0,
	PlayInProgress					= 1 << 0,
	PlayIsWrappingUp				= 1 << 1,
	LockedInput						= 1 << 2,
	LimitedInput					= 1 << 3,
	LimitedInputPauseForTileSelect	= 1 << 4,
	LimitedInputToolsOnly			= 1 << 5,
	LimitedInputPathTilesOnly		= 1 << 6,
	SkipMatchEvaluations			= 1 << 7,
	HoldGameTilePositions			= 1 << 8,
	ZoneTransition					= 1 << 9,
	ZoneScroll						= 1 << 10,
}
} // namespace Game
