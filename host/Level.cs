// The level scene ("Chapter_01"): what it holds, built as Unity would load it.
// NOTE (from the lead): GameControl (with its LbStateMachine table), BoardManager, GameObjective, GameScore,
// GameTutorial, GameCollectionVFX and LevelData live in the FrontEnd scene under the persistent AppConfig
// object (host/Scenes.cs, BuildFrontEnd), as the game's duplicate-destroying Awakes imply: they survive the
// load of "Chapter_01". LbEventSys and LbInput are on the AppConfig object too: do not add them to levels.
// SetUpBoard is called from BuildFrontEnd to set the BoardManager's inspector fields (tile set, prefabs,
// enemy/hero/tool sets, machines' tables).
using UnityEngine;

public static class LevelScene
{
	public static void SetUpBoard(BoardManager board)
	{
	}

	public static void Build()
	{
	}
}
