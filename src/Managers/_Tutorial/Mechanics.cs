namespace Game
{
// Game mechanics a level is played with (LevelData.mGameMechanics)
[System.Flags]
public enum Mechanics
{
	Standard			= 0,
	ClassicDropTiles	= 1 << 0,
	GroundHazards		= 1 << 1,
	FallingTreasure		= 1 << 2,
	FallingHazards		= 1 << 3,
	NoHero				= 1 << 4,
}
} // namespace Game
