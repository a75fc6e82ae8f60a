namespace Game
{
// Player tools. Levels store them as ints clamped to 0..18 (LevelData), prices are read
// for every value below _MaxTools (CurrencyTuningData); ContinuePlay is the hero's own ability.
public enum ToolType
{
	Unspecified = 0,
	NONE = Unspecified,
	Melee,
	MonkeyStorm,
	DestroyTiles3x3,
	Reshuffle,
	DigBot,
	Shuffle,
	FreezeEnemies,
	FreezeMatches,
	Laser,
	Mine,
	Shotgun,
	Sniper,
	SpringBoard,
	SupplyDrop,
	Teleport,
	Barricade,
	DestroyAllEnemies,
	DropAnvil,
	_MaxTools,
	ContinuePlay,
}
} // namespace Game
