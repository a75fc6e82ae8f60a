/*
 * Clears tiles around the player in three stages: the use button plays a start sound and waits for
 * a portrait sequence, the end of that sequence fires a blast match at the player's grid node with
 * effects and timed audio, and Update ends the tool once the board reports its tiles settled.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Destroy Tiles")]
public class PlayerToolDestroyTiles : HeroAbility {
	private const float mcTimeDelay = 1.25f;
    /// <summary>
    /// A 5x5 diamond of 1s with a 0 at its centre, passed with its award to the board's match
    /// trigger at the player's position.
    /// </summary>
    protected TileMatchPattern	mBlastPattern = new TileMatchPattern(new int[,] {
                                                        { 0, 0, 1, 0, 0 },
                                                        { 0, 1, 1, 1, 0 }, 
														{ 1, 1, 0, 1, 1 }, 
                                                        { 0, 1, 1, 1, 0 }, 
                                                        { 0, 0, 1, 0, 0 }}, Game.MatchAward.BlastAll1x1, 2, 2);

    public override Game.ToolType	GetToolType( ) 			{ return Game.ToolType.DestroyTiles3x3; }

	public override string	FacebookOpenGraphObjectId	{ get { return "YOUR_OPEN_GRAPH_OBJECT_ID_DESTROY_TILES"; } }

	protected override void OnUseButtonBegin(bool finishImmediately = true ) {
		// Passes false so the tool stays active through the portrait and blast stages instead of
		// finishing at once.
		base.OnUseButtonBegin( false );

		//Play Bomb Sounds
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BombingtonStart");

		// Need to put the player in a special state first.
		OnStatusWaitingForPortrait( );
	}

	public override void OnPortraitSequenceFinish( ) {
		Actor player = GetLinkedActor();
		if ( player != null && player.pathGridNodeCurrent != null ) {
			GameControl.Board().TriggerMatchAtGPos( player.pathGridNodeCurrent,
													player.pathGridNodeCurrent.mGPos, mBlastPattern,
													Tile.MotionType.Unspecified, mcTimeDelay );
			GameControl.GameVFX().AttachVFX( player.pathGridNodeCurrent, vfxPrefabAux, Tile.MotionType.Unspecified );

			// Play the weird audio sequence here... all dynamic
			StartCoroutine( JankyAudioHardcodedSequencing() );
		}

		// Runs even when the player or its node is null, so Update can still end the tool once the
		// board settles.
		OnStatusInProgress( );
	}

	#region Mono
	private void	Start( ) {
	}

	private void	Update( ) {
		// This one is simple.  Once the area has been cleared out, stop the timer.
		if ( IsStatus( Status.InProgress ) && GameControl.Board().statusTilesSettled ) {
			// Needs InProgress as well, so the tool cannot finish while it is still waiting for
			// the portrait.
			OnUseButtonFinish( );
		}
	}

	#endregion
	#region Methods

	private System.Collections.IEnumerator		JankyAudioHardcodedSequencing( ) {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BombingtonCharge");
		yield return new WaitForSeconds( 0.1f );
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BombingtonCharge", false, 1.1f, true);
		yield return new WaitForSeconds( 0.1f );
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BombingtonCharge", false, 0.8f, true);

		// The waits add up to 0.1 + 0.1 + 1.05 = 1.25 s, the same as mcTimeDelay given to the
		// blast.
		yield return new WaitForSeconds( 1.05f );
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BombingtonExplode");
	}

	#endregion
}
