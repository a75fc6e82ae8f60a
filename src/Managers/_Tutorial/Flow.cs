namespace Game
{
// How play advances: by the player's moves or by the clock
public enum Flow
{
	TurnBased = 0,
	EachSec,
}
} // namespace Game
