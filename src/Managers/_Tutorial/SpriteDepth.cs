namespace Game
{
// NGUI sprite depths of the board's layers, bottom to top
public enum SpriteDepth
{
	GridTileDepth		= 10,
	GridTileMidDepth	= 20,
	UnderlayDepth		= 30,
	GameTileDepth		= 40,
	PropTileDepth		= 50,
	OverlayDepth		= 60,
	LockTileDepth		= 70,
	ActorDepth			= 80,
	PlayerToolDepth		= 90,
}
} // namespace Game
