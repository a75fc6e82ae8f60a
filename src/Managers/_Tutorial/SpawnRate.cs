namespace Game
{
// How enemies are spawned: on a running timer, or in waves
public enum SpawnRate
{
	Continuous = 0,
	Waves,
}
} // namespace Game
