namespace Game
{
// What a matched tile was awarded. x3..x10 are match counts (MatchTracker casts the count),
// RainbowBomb closes that range; 2..27 are player awards, 28..32 enemy awards (MatchTracker),
// and a higher award replaces a lower one on a tile (Tile.SetMatchAward).
public enum MatchAward
{
	None = 0,
	Adjacent,			// touched by a neighbouring match
	x3 = 3,
	x4,
	x5,
	x6,
	x7,
	x8,
	x9,
	x10,
	RainbowBomb,		// LC11+

	Line,
	LineLine,
	Cross,
	LineCross,
	CrossCross,
	Rainbow,
	SuperRainbow,
	LineRainbow,
	CrossRainbow,

	BlastAll1x1,
	BlastAll3x3,
	BlastRainbow,
	BlastEnemyAutoKill,
	StrikeWhip,
	StrikeMonkey,

	EnemyHit = 28,
	EnemyBlast3x3,
	EnemyCross1x1,

	SysAutoDestruct = 33,
	SysAutoDespawn,
	SysLimbo,
}
} // namespace Game
