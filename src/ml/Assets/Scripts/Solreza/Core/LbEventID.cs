//---------------------------------------------------------------------------
// Every event the game sends through LbEventSys and its state machines.
//---------------------------------------------------------------------------
public enum LbEventID
{
	/// <summary>
	/// Values are numbered in declaration order, so inserting an entry shifts every later value.
	/// Anything that keeps these ids as numbers depends on that order.
	/// </summary>
	NULL = 0,
	Exit,

	// Animation
	AnimBegin,
	AnimEnd,

	// Game control flow
	InitialLoadComplete,
	LoadLevel,
	CtrlGotoFrontEnd,
	CtrlGotoPrePlay,
	CtrlGotoInitPlay,
	CtrlGotoCutscene,
	CtrlStartPlay,
	CtrlRestartPlay,
	CtrlContinuePlay,
	CtrlGameEndPlay,
	CtrlGameWin,
	CtrlGameLose,
	CtrlGameLoseGoGetTreasures,
	CtrlQuit,

	// Board
	BoardPlayHasEnded,
	BoardEvaluateMove,
	BoardReshuffle,
	BoardReshuffleAuto,
	BoardWaitTileSelectBegin,
	BoardWaitTileSelectEnd,
	BoardWaitPlayerTool,

	// Zones
	ZoneLockExit,
	ZoneScrollBegin,
	ZoneScrollEnd,
	ZoneTransition,
	ZoneTransitionCompleted,
	ZoneTeleportBegin,
	ZoneTeleportCompleted,

	// Tiles
	TileSelected,
	TileReleased,
	TileNudge,
	TileFall,
	TileArrived,
	TileMatched,
	TileEnemiesMatched,
	TileEnterLimbo,
	TileReset,
	/// <summary>
	/// GameTile broadcasts DropTileSpawned and DropTileDespawned through the shared buffer, with
	/// the tile's column in miParam0 and its row in miParam1.
	/// </summary>
	DropTileSpawned,
	DropTileDespawned,
	DropTileMatched,
	ProjectileArrived,

	// Actors
	ActorSelected,
	ActorReleased,
	ActorStartedMoving,
	ActorArrived,
	ActorPause,
	ActorDamaged,
	ActorDeath,
	ActorHitByDropTile,
	ActorKillEnemiesInZone,
	EnemyHoldBegin,
	EnemyHoldEnd,
	MoveToPos,
	RunToPos,
	Attack,
	AttackTile,

	// Player progress
	PlayerTookAction,
	PlayerAwardMatch,
	PlayerAwardPowerup,
	PlayerAwardCollection,
	PlayerAwardCollectible,
	PlayerCompletedPrimaryGoals,
	PowerupGrant,
	ScoreChanged,

	// Player tools
	PlayerToolTriggered,
	PlayerToolFinished,
	PlayerToolCanceled,
	PlayerToolPortraitTriggered,

	// Player data and services
	PlayerLivesChanged,
	PlayerGiftedFreeTool,
	PlayerPurchasedIntroPack,
	GateUnlockedViaSocialTickets,
	IntroDealTimerChanged,
	NotificationsDisablingChanged,
}
