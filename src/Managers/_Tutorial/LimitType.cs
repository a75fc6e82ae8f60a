namespace Game
{
// What limits a level: nothing, moves, a countdown, or a time to survive
public enum LimitType
{
	None = 0,
	Moves,
	Time,
	TimedSurvival,
}
} // namespace Game
