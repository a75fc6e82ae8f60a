/*
 * Turns tile effect events into sounds and particle effects on the match board. OnTileEffectEvent
 * picks a handler by effect kind, and each handler checks the tile's category and type to choose
 * an audio cue and a named VFX. Where no special case applies, it falls back to the effect
 * system's default AttachVFX for that effect. Explosions on tiles that are not grid tiles are
 * replayed through the matched handler as Matched effects.
 */
using UnityEngine;

public class PRBoardEffectsHandler : BoardEffectsHandler
{
	public PRBoardEffectsHandler()
	{
	}

	public override void OnTileEffectEvent(Tile tile, GameCollectionVFX.TileEffect effect)
	{
		if ( effect == GameCollectionVFX.TileEffect.Spawned )
		{
			OnTileSpawned(tile, effect);
		}
		else if ( effect == GameCollectionVFX.TileEffect.Matched )
		{
			OnTileMatched(tile, effect);
		}
		else if ( (effect == GameCollectionVFX.TileEffect.Explosion) || (effect == GameCollectionVFX.TileEffect.DestroyedWhip) )
		{
			OnTileExploded(tile, effect);
		}
		else if ( effect == GameCollectionVFX.TileEffect.Combined )
		{
			OnTileCombined(tile, effect);
		}
		else if ( effect == GameCollectionVFX.TileEffect.Reveal )
		{
			OnTileRevealed(tile, effect);
		}
		else if ( effect == GameCollectionVFX.TileEffect.Attract )
		{
			OnTileAttract(tile, effect);
		}
		else
			GameControl.GameVFX().AttachVFX(tile, effect);
	}

	private void OnTileSpawned( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		// all non-negative hp goal tiles spawn in with an aura around them by default
		if ( tile.IsCollectibleGameTile() )
		{
			GameControl.GameVFX().AttachVFXByName( tile, "FX_Statue_SpikyAura", effect );
		}
		if ( tile.IsPowerupTile() )
		{
			GameControl.GameVFX().AttachVFXByName( tile, "FX_ShinyItem", effect );
		}

		switch( tile.mTileType )
		{
		case Tile.Type.PropLandingZone:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Vortex_Air", effect ); break;
		case Tile.Type.ComboRainbowBomb:
			// The chromatic trail is attached only for tiles in the projectile VFX group. The
			// break follows the if, so other rainbow bombs get nothing.
			if ( tile.mVFXGroupFilter == GameCollectionVFX.GroupFilter.ProjectileTiles )
				GameControl.GameVFX().AttachVFXByName( tile, "FX_TNT_ChromaticTrail", effect ); break;
		case Tile.Type.PropTeleport_A:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Teleporter_01_Idle", effect ); break;
		case Tile.Type.PropTeleport_B:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Teleporter_02_Idle", effect ); break;
		case Tile.Type.PropTeleport_C:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Teleporter_03_Idle", effect ); break;
		case Tile.Type.PropTeleport_D:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Teleporter_04_Idle", effect ); break;
		}
	}

	private void OnTileMatched( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		// Each special category returns early. A tile that passes several checks gets only the
		// first branch's sound and effect.
		if ( tile.IsLockPropTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "PropDestroyed" );
			GameControl.GameVFX().AttachVFX(tile, effect);
			return;
		}
		if ( tile.IsChainPropTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "ChainBreak" );

			if ( tile.mTileType == Tile.Type.PropChains_1 )
				GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_ChainLinks", effect );
			else
				GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_Chain_2HP", effect );
			return;
		}
		if ( tile.IsPowerupTileTreasure(false) )
		{
			// Among treasures, the call with true selects the epic sound and starburst; every
			// other treasure gets the ordinary pickup.
			if ( tile.IsPowerupTileTreasure(true) )
			{
				AppConfig.Instance.AudioSystem.Play( "ButtonStartPlay" );

				GameControl.GameVFX().AttachVFXByName( tile, "FX_Starburst_Epic_TreasurePickup", effect );
			}
			else
			{
				AppConfig.Instance.AudioSystem.Play( "TreasureCollected" );

				GameControl.GameVFX().AttachVFXByName( tile, "FX_Starburst_TreasurePickup", effect );
			}
			return;
		}
		// Powerup and collectible tiles only pick a sound here and then fall through to the
		// default matched VFX at the end. Slate, goal slate and barrier tiles return after their
		// own bursts.
		if ( tile.IsPowerupTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "TreasureCollected" );
		}
		else if ( tile.IsCollectibleGameTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "TreasureCollected" );
		}
		else if ( tile.IsSlatePropTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "DirtClear" );

			// A slate type not listed still plays the sound. It gets no burst and no default VFX,
			// because the branch returns either way.
			switch( tile.mTileType )
			{
			case Tile.Type.PropSlate_1:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_Sand", effect ); break;
			case Tile.Type.PropSlate_2:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_SandStone", effect ); break;
			case Tile.Type.PropSlate_3:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_Wall", effect ); break;
			}
			return;
		}
		else if ( tile.IsGoalSlatePropTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "CrystalClear" );

			switch( tile.mTileType )
			{
			case Tile.Type.PropGoalSlate_1:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_CrystalDestruction", effect ); break;
			case Tile.Type.PropGoalSlate_2:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_CrystalDestruction", effect ); break;
			case Tile.Type.PropGoalSlate_3:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_CrystalDestruction", effect ); break;
			}
			return;
		}
		else if ( tile.IsBarrierPropTile() )
		{
			AppConfig.Instance.AudioSystem.Play( "DirtClear" );

			switch( tile.mTileType )
			{
			case Tile.Type.PropBarrier_1:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_Pyramid_Bottom", effect ); break;
			case Tile.Type.PropBarrier_2:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_Pyramid_Mid", effect ); break;
			case Tile.Type.PropBarrier_3:	GameControl.GameVFX().AttachVFXByName( tile, "FX_Burst_Pyramid_Top", effect ); break;
			}
			return;
		}

		GameControl.GameVFX().AttachVFX(tile, effect);
	}

	// tiles that explode plus damage adjacent tiles, TileEffect here is the effect to play over top of the tile

	private void OnTileExploded( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		// Grid tiles play the explosion effect itself. Any other tile is treated as a normal
		// match, so it gets its category's match sound and burst instead of the explosion.
		if ( tile.IsGridTile() )	// explode baby explode
		{
			// the grid tile handles its own effect playback here
			GameControl.GameVFX().AttachVFX(tile, effect);
		}
		else	// we're an adjacent destruction about to die, play the initial matched vfx for the adjacent tile
		{
			OnTileMatched( tile, GameCollectionVFX.TileEffect.Matched );
		}
	}

	private void OnTileCombined( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		// Only the three bomb types add a sound. The default combined VFX is attached for every
		// tile.
		switch( tile.mTileType )
		{
		case Tile.Type.ComboCrossBomb:	AppConfig.Instance.AudioSystem.Play( "ComboCreatedCross" ); break;
		case Tile.Type.ComboLineBomb:	AppConfig.Instance.AudioSystem.Play( "ComboCreatedLine" ); break;
		case Tile.Type.ComboRainbowBomb:AppConfig.Instance.AudioSystem.Play( "ComboCreatedSuper" ); break;
		}

		GameControl.GameVFX().AttachVFX(tile, effect);
	}

	private void OnTileRevealed( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		if ( tile.IsPowerupTileTreasure(false) )
		{
			AppConfig.Instance.AudioSystem.Play( "TreasureAppear" );
		}
		
		// Revealed tiles get no default VFX. A walkable spawner gets the air vortex only when the
		// level doesn't use the ground hazards mechanic.
		if ( tile.mTileType == Tile.Type.GridWalkableSpawner  &&  !LevelData.Instance.UsingGameMechanics( Game.Mechanics.GroundHazards ) )
		{
			GameControl.GameVFX().AttachVFXByName( tile, "FX_Vortex_Air", GameCollectionVFX.TileEffect.Spawned );
		}
	}

	private void OnTileAttract( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		// Only treasure tiles react to Attract, with a sound and the Attract effect. Other tiles
		// get nothing.
		if ( tile.IsPowerupTileTreasure(false) )
		{
			AppConfig.Instance.AudioSystem.Play( "TreasureAppear" );

			GameControl.GameVFX().AttachVFX(tile, GameCollectionVFX.TileEffect.Attract );
		}
	}
}
