namespace Game
{
// Spawn waves, numbered from 1 (LevelData.msMaxWaves); 0 is no wave
public enum SpawnWaveID
{
	None = 0,
	Wave01,
	Wave02,
	Wave03,
	Wave04,
	Wave05,
}
} // namespace Game
