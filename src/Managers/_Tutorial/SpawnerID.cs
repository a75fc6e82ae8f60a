namespace Game
{
// Spawner bits; the n-th name is worth 2^n (GridTile.ResetInitialDesc), waves list the ones they use
[System.Flags]
public enum SpawnerID
{
	Spawner_A = 1 << 0,
	Spawner_B = 1 << 1,
	Spawner_C = 1 << 2,
	Spawner_D = 1 << 3,
	Spawner_E = 1 << 4,
	Spawner_F = 1 << 5,
	Spawner_G = 1 << 6,
	Spawner_H = 1 << 7,
}
} // namespace Game
