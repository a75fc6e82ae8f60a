namespace Game
{
// Game modes shown to the player, in the order of their goal icons (Icon_Goal_01..06)
public enum Mode
{
	Excavation,
	MonsterMatch,
	TreasureRaid,
	GuildChallenge,
	TreasureDrop,
	StatueCollection,
}
} // namespace Game
