/*
 * Collects a run of matching tiles in a fixed array and turns the run into a match award.
 * Candidates come in through EvaluateTile or the AddOnlyIf filters, and every one of them ends in
 * AddMatch. HaveMatches and GetMatchResults then compare the count with matchCountMinimum, unless
 * a forced award is set. ApplyMatchAwardsAndReset stamps the award on each tile and may pick one
 * tile to respawn as a combo bomb. It then plays sound, broadcasts player awards and always ends
 * in Reset. The match-streak timing used for sound pitch lives in two protected fields that Reset
 * leaves alone.
 */
using UnityEngine;

public class MatchTracker {

	/// <summary>
	/// Returned by EvaluateTile; DelayEvaluation asks the caller to keep the run open for a tile
	/// that may become eligible later.
	/// </summary>
	public enum Result
	{
		Accept = 0,
		Reject,
		DelayEvaluation,
	}

	public int matchCountMinimum;
	public int matchCountTotal;
	public int matchCountForScore;
	public int matchCountBarricade;
	public int matchCountSlates;
	public int matchCountCollected;
	public int matchCountCollectedProjectile;
	/// <summary>
	/// One slot per on-screen cell, but AddMatch refuses a tile once count + 1 reaches the length,
	/// so at most Length - 1 tiles are held.
	/// </summary>
	public Tile[] mMatchingTile = new Tile[ LevelData.msMaxColumnsOnScreen * LevelData.msMaxRowsOnScreen ];
	/// <summary>
	/// When not None, this overrides the count-based result in both HaveMatches and
	/// GetMatchResults.
	/// </summary>
	public Game.MatchAward matchAwardForced;
	/// <summary>
	/// Passed to SetMatchAward for every tile; set by the last simple or enemy-contact tile added,
	/// or by a forced type, and otherwise kept from earlier tiles.
	/// </summary>
	public Tile.MatchType matchTypeOfAward;

	/// <summary>
	/// Time of the previous player-award sound, used to measure match streaks.
	/// </summary>
	protected float _lastMatchTime;
	protected int _recentMatchCount;

	
	public MatchTracker()
	{
	}

	/// <summary>
	/// The tile loop must run before matchCountTotal is zeroed, because it uses the old count to
	/// know which slots hold references; slots past the count are never written, so they stay null.
	/// </summary>
	public void Reset(Tile tileResetTo = null )
	{
		for (int i = 0; (i < matchCountTotal) && (i < mMatchingTile.Length); ++i) {
			mMatchingTile[i] = null;
		}
		
		// Any caller change to the minimum lasts only until the next Reset.
		matchCountMinimum = 3;
		matchCountTotal = 0;
		matchCountForScore = 0;
		matchCountBarricade = 0;
		matchCountSlates = 0;
		matchCountCollected = 0;
		matchCountCollectedProjectile = 0;
		matchAwardForced = Game.MatchAward.None;
		matchTypeOfAward = Tile.MatchType.UNCLASSIFIED;
		
		// Seeding with tileResetTo lets the tile that ended one run start the next one.
		if ((tileResetTo != null) && tileResetTo.IsMatchEligible())
		{
			AddMatch( tileResetTo );
		}
	}

	public void SetForcedAward(Game.MatchAward award)
	{
		matchAwardForced = award;
	}

	public Tile GetMatchedTile( int index )
	{
		// Indices outside the range that LbUtil.INRANGE allows for the current count give null
		// rather than a stale slot.
		if( LbUtil.INRANGE( index, 0, matchCountTotal ) )
		{
			return mMatchingTile[ index ];
		}
		return null;
	}

	public Result EvaluateTile( Tile tile )
	{
		if( (tile != null)
		&&	tile.IsDirectlyMatchable() )
		{
			// A new tile is compared only with the last tile added, so a run is built link by
			// link; a full array makes AddMatch fail and the tile is rejected.
			if( tile.IsMatchEligible() )
			{
				if( matchCountTotal == 0 )
				{
					// first tile
					return ( AddMatch( tile )? Result.Accept: Result.Reject );
				}
				else if( tile.Matches( mMatchingTile[ matchCountTotal - 1 ] ) )
				{
					// compare same tile type
					return ( AddMatch( tile )? Result.Accept: Result.Reject );
				}
			}
			else if( tile.nearParent
					&& !tile.IsMatched()
				)
			{
				// A directly matchable but not yet eligible tile that is near its parent and
				// unmatched may still join, so the caller waits instead of ending the run.
				return Result.DelayEvaluation;
			}
		}
		return Result.Reject;
	}

	/// <summary>
	/// A forceMatchTypeOfAward of 0 means no forcing. The return is false only for a null tile or a
	/// full array.
	/// </summary>
	public bool AddMatch( Tile tile, Tile.MatchType forceMatchTypeOfAward = 0 )
	{
		if( (tile != null)
		&&	(matchCountTotal + 1 < mMatchingTile.Length) )
		{
			if( forceMatchTypeOfAward != 0 )
			{
				matchTypeOfAward = forceMatchTypeOfAward;
			}
			else if( tile.IsSimpleMatchable()
					|| tile.IsEnemyContactMatchable() )
			{
				matchTypeOfAward = tile.GetMatchType();
			}
			mMatchingTile[ matchCountTotal ] = tile;
			matchCountTotal++;
			return true;
		}
		return false;
	}

	public bool AddOnlyIfDestructable( Tile tile )
	{
		if( (tile != null)
		&&	tile.IsDestructible()
		&& tile.IsMatchEligible()
		)
		{
			return AddMatch( tile );
		}
		return false;
	}

	public bool AddOnlyIfDestructableNonCombo( Tile tile )
	{
		if( (tile != null)
		&&	tile.IsDestructible()
		&&	!tile.IsComboGameTile()
		&& tile.IsMatchEligible()
		)
		{
			return AddMatch( tile );
		}
		return false;
	}


	public bool AddOnlyIfIndirectlyMatched( Tile tile )
	{
		if( (tile != null)
			&&	tile.IsIndirectlyMatchable()
			&& tile.IsMatchEligible()
			)
		{
			// Indirectly matched tiles always force the award type to Matches_Adjacent.
			return AddMatch( tile, Tile.MatchType.Matches_Adjacent );
		}
		return false;
	}

	public bool AddOnlyIfEnemyContactMatchable( Tile tile )
	{
		if( (tile != null)
		&&	tile.IsEnemyContactMatchable()
		&& tile.IsMatchEligible()
		)
		{
			return AddMatch( tile );
		}
		return false;
	}

	/// <summary>
	/// A drop tile joins only when it is in play, aligned with its parent and not already matched,
	/// and only if the zone manager reports it will despawn at its current grid position.
	/// </summary>
	public bool AddOnlyIfDespawnableDropTile( Tile tile )
	{
		if( (tile != null)
		&&	tile.IsDropTile()
		&& tile.isInPlay )
		{
			if( !tile.alignedWithParent )
				return false;
			if( tile.IsMatched() )
				return false;
			if( GameControl.ZoneManager().DropTileWillDespawnAtGPos( tile, tile.mGPos ))
			{
				return AddMatch( tile );
			}
		}
		return false;
	}

	public bool HaveMatches()
	{
		// A forced award counts as a match even when no tiles were added.
		if( matchAwardForced != Game.MatchAward.None )
		{
			return true;
		}
		return( matchCountTotal >= matchCountMinimum );
	}

	public Game.MatchAward GetMatchResults()
	{
		if( matchAwardForced != Game.MatchAward.None )
		{
			return matchAwardForced;
		}
		else if (matchCountTotal >= matchCountMinimum)
		{
			// The count is cast straight to the award enum, so a run of 4 tiles yields
			// (Game.MatchAward)4; the enum values must line up with tile counts.
			return (Game.MatchAward)matchCountTotal;
		}
		return Game.MatchAward.None;
	}
	
	/// <summary>
	/// Every counter is recomputed from zero. Null slots are skipped, and one tile can count in
	/// several categories.
	/// </summary>
	public void TallyScoreRelatedSpecialTiles()
	{
		matchCountForScore = 0;
		matchCountBarricade = 0;
		matchCountSlates = 0;
		matchCountCollected = 0;
		matchCountCollectedProjectile = 0;

		for( int index = 0; index < matchCountTotal; index++ )
		{
			Tile tile = mMatchingTile[ index ];
			if( tile != null )
			{
				if( !tile.IsGridTile()
				&&  !tile.IsComboGameTile() )
				{
					matchCountForScore++;
				}
				
				if( tile.IsBarrierPropTile() )
				{
					matchCountBarricade++;
				}
				if( tile.IsSlatePropTile()
				|| tile.IsGoalSlatePropTile() )
				{
					matchCountSlates++;
				}
				if( tile.IsCollectibleGameTile() )
				{
					matchCountCollected++;
				}
				if( tile.IsCollectibleProjectileTile() )
				{
					matchCountCollectedProjectile++;
				}
			}
		}
	}

	public int CountMatchedTilesOfType( Tile.Type type )
	{
		int count = 0;
		// Relies on every slot below matchCountTotal holding a tile, which AddMatch ensures by
		// storing only non-null tiles.
		for( int index = 0; index < matchCountTotal; index++ )
		{
			if( mMatchingTile[ index ].mTileType == type )
			{
				count++;
			}
		}
		return count;
	}
	
	public Tile GetMatchedSelectedGameTile()
	{
		Tile preselectCandidate = null;
		Tile selectCandidate = null;
		// The first pass picks the first combo-eligible tile that was not swapped.
		for( int index = 0; index < matchCountTotal; index++ )
		{
			if( mMatchingTile[ index ].IsFormComboEligible()
				&& !mMatchingTile[ index ].isSwapped )
			{
				selectCandidate = mMatchingTile[ index ];
				break;
			}
		}
		// Only the first swapped tile is examined, because the loop breaks after it whatever the
		// branches decide. If the parent of its linked tile can form a combo, the swapped tile
		// wins; otherwise its upgrades move to the first-pass pick.
		for( int index = 0; index < matchCountTotal; index++ )
		{
			if( mMatchingTile[ index ].isSwapped )
			{
				Tile swappedTile	= mMatchingTile[ index ].GetLinkedMatchableTile();
				if( swappedTile != null )
				{
					Tile swappedParentTile = swappedTile.GetParentTile();
					if( swappedParentTile != null )
					{
						if( swappedParentTile.IsFormComboEligible() )
						{
							preselectCandidate	= mMatchingTile[ index ];
						}
						else
						{
							mMatchingTile[ index ].SwapMatchAwardUpgradesWithTile( selectCandidate );
						}
					}
				 }
				break;
			}
		}
		if( preselectCandidate != null )
		{
			return preselectCandidate;
		}
		else
		{
			return selectCandidate;
		}
	}
	
	public bool ApplyMatchAwardsAndReset( Tile.MotionType motion, Tile tileResetTo = null )
	{
		bool result = false;
		Game.MatchAward award = GetMatchResults();
		// A forced award with an empty run fails the count test, so nothing is applied. Either way
		// Reset still runs and the method returns false.
		if( ( award > 0 )
		&&	(matchCountTotal > 0) 
		&&	!GameControl.Board().IsBoardModeSet( Game.BoardMode.SkipMatchEvaluations) )
		{
			result = true;
			for( int index = 0; index < matchCountTotal; index++ )
			{
				mMatchingTile[ index ].SetMatchAward( award, matchTypeOfAward, motion );
			}
			
			// determine the highest match award upgrade among the matched tiles
			Game.MatchAward matchAwardResult = Game.MatchAward.None;
			// The highest upgrade is read only after SetMatchAward has run on every tile.
			for( int index = 0; index < matchCountTotal; index++ )
			{
				if( mMatchingTile[ index ].mMatchAwardUpgrade
				> matchAwardResult )
				{
					matchAwardResult = mMatchingTile[ index ].mMatchAwardUpgrade;
				}
			}
			
			Tile selectedTile = GetMatchedSelectedGameTile();
			if( selectedTile != null )
			{
				// Only Line, Cross and Rainbow upgrades map to a combo bomb type. If the tile set
				// lookup fails, or the upgrade is anything else, mRespawnTileID is left unchanged.
				TileSet.ID newTileSetID = TileSet.ID.INVALID;
				if( matchAwardResult == Game.MatchAward.Line )
				{
					if( MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID( 
						Tile.Type.ComboLineBomb,
						Tile.MatchType.UNCLASSIFIED,
						out newTileSetID ) )
					{
						selectedTile.mRespawnTileID = newTileSetID;
					}
				}
				else if( matchAwardResult == Game.MatchAward.Cross )
				{
					if( MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID( 
						Tile.Type.ComboCrossBomb,
						Tile.MatchType.UNCLASSIFIED,
						out newTileSetID ) )
					{
						selectedTile.mRespawnTileID = newTileSetID;
					}
				}
				else if( matchAwardResult == Game.MatchAward.Rainbow )
				{
					if( MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID( 
						Tile.Type.ComboRainbowBomb,
						Tile.MatchType.UNCLASSIFIED,
						out newTileSetID ) )
					{
						selectedTile.mRespawnTileID = newTileSetID;
					}
				}
				// Sound and the player-award event happen only when a selected tile was found.
				PlayMatchResultsSoundFX( award );

				// check for any player awards in this result
				if( IsPlayerMatchAward( award ))
				{
					GameEventSys.evtTile.Broadcast( LbEventID.PlayerAwardMatch, selectedTile, award );
				}
			}
		}
		Reset( tileResetTo );
		return result;
	}

	public void PlayMatchResultsSoundFX( Game.MatchAward award )
	{
		if( IsPlayerMatchAward( award ) == false )
			return;
		// A gap over 1.2 s restarts the streak at 1. A gap of 0.01 s or less leaves it unchanged,
		// so calls in the same frame count once; any other gap adds one.
		float timeSinceLastMatch = (Time.time - _lastMatchTime);
		if(  timeSinceLastMatch > 1.2f ) 
			_recentMatchCount = 1;
		else 
		if( timeSinceLastMatch > 0.01f )
			_recentMatchCount++;
		_lastMatchTime = Time.time;
		
		switch( award )
		{
			case Game.MatchAward.Line:
			case Game.MatchAward.LineLine:
				MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "LineBombExplode" );
				break;
				
			case Game.MatchAward.Cross:
			case Game.MatchAward.LineCross:
			case Game.MatchAward.CrossCross:
				MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "CrossBombExplode" );
				if(( award == Game.MatchAward.LineCross ) ||
					( award == Game.MatchAward.CrossCross ))
						MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "DoubleBombSweet" );
				break;
				
			case Game.MatchAward.Rainbow:
			case Game.MatchAward.SuperRainbow:
			case Game.MatchAward.LineRainbow:
			case Game.MatchAward.CrossRainbow:
				MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "SuperBombExplode" );
				if(( award == Game.MatchAward.LineRainbow ) ||
					( award == Game.MatchAward.CrossRainbow ) ||
					( award == Game.MatchAward.SuperRainbow ))
						MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "DoubleBombSweet" );
				break;

			default:
				// Maps the streak to a number of semitones: a streak of 1 gives 0, 3 gives 3 and 7
				// or more gives 9.
				int numInARow = 0;
				switch(_recentMatchCount)
				{
					case 2:
						numInARow = 1;
						break;
					case 3:
						numInARow = 3;
						break;
					case 4:
						numInARow = 5;
						break;
					case 5:
						numInARow = 6;
						break;
					case 6:
						numInARow = 8;
						break;
					default:
						if (_recentMatchCount >= 7)
							numInARow = 9;
						break;
				}
				float pitch = 1.0f;
				// Each step multiplies by 2^(1/12), one semitone: 3 steps give a pitch of about
				// 1.189, and 9 steps about 1.682.
				for (int i = 0; i < numInARow; i++)
					pitch *= Mathf.Pow(2, 1.0f / 12.0f);
				MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "Match", false, pitch );
				break;
		}
	}

	public static bool IsPlayerMatchAward( Game.MatchAward type )
	{
		// Player awards and enemy awards use non-overlapping INRANGE bands, 2 to 27 here and 28 to
		// 32 below; the value 1 falls in neither.
		return LbUtil.INRANGE( (int)type, 2, 27 );
	}

	public static bool IsEnemyMatchAward( Game.MatchAward type )
	{
		return LbUtil.INRANGE( (int)type, 28, 32 );
	}
}
