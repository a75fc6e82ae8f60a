/*
 * Searches the board for near matches: two matching tiles plus a third that could be dragged in to
 * complete a line. Each near match is stored as a TileTriplet in a managed array.
 * EvaluateNearMatches takes the one or two tiles of a MatchTracker run and fills up to six test
 * grid positions around them, following the motion direction. It records a triplet for each test
 * tile that matches both and counts combinations with at least two reshuffleable tiles.
 * NextNearMatch cycles through the results. TileMatchFilter and GenerateNonMatchingTileSetID draw
 * a tile ID for a cell while rejecting types that would line up three with its neighbours.
 */
using UnityEngine;

/// <summary>
/// A three-slot tile array; mValid is set and read by the NearMatchTracker overrides, and mMotion
/// is carried along by CopyItem.
/// </summary>
public class TileTriplet : LbManagedArray<Tile>
{
	public bool mValid;
	public Tile.MotionType mMotion;
	
	public TileTriplet() : base( 3, false )
	{
	}
}

/// <summary>
/// Fixed-size list of match types to refuse. Reset only zeroes the count, so old entries are simply
/// ignored.
/// </summary>
public class TileMatchFilter
{
	/// <summary>
	/// Six is the number of neighbour pairs InitMatchTypeFilterAtGPos tests, so each pair can add
	/// one entry.
	/// </summary>
	const int mMaxFilterCount = 6;
	private int mFilterCount;
	private Tile.MatchType[] mRejectMatchType = new Tile.MatchType[ mMaxFilterCount ];

	public TileMatchFilter() { }

	public void Reset()
	{
		mFilterCount = 0;
	}

	/// <summary>
	/// Returns false and drops the type once six are stored; duplicates are not merged and use
	/// another slot.
	/// </summary>
	public bool AddMatchTypeToRejectionList( Tile.MatchType rejectType )
	{
		if( mFilterCount < mMaxFilterCount )
		{
			mRejectMatchType[ mFilterCount++ ] = rejectType;
			return true;
		}
		return false;
	}

	public bool ShouldRejectMatchType( Tile.MatchType queryType )
	{
		// do not accept unclassified match types (should be rejected)
		if( queryType == Tile.MatchType.UNCLASSIFIED )
		{
			return true;
		}
		
		for( int index = 0; index < mFilterCount; index++ )
		{
			if( mRejectMatchType[ index ] == queryType )
			{
				return true;
			}
		}
		return false;
	}
}

public class NearMatchTracker: LbManagedArray<TileTriplet>
{
	/// <summary>
	/// Three positions beyond each end of an adjacent pair, or two beside the gap of a split pair.
	/// </summary>
	protected const int mcMaxTestPos = 6;
	
	/// <summary>
	/// Cursor for NextNearMatch; Reset leaves it alone, and only ResetTripletIndex rewinds it.
	/// </summary>
	protected int mNextIndex;
	protected int mLinearTriplets;
	/// <summary>
	/// Counts test tiles that make at least two reshuffleable tiles with the pair;
	/// IsTileArrangementPlayable depends on it.
	/// </summary>
	protected int mModifiableTriplets;
	/// <summary>
	/// Makes HaveNearMatches true with no triplets stored, so later EvaluateNearMatches calls
	/// return at once until Reset.
	/// </summary>
	protected bool mDelayEvaluation;

	/// <summary>
	/// Scratch triplet refilled on every evaluation before it is handed to AddItem.
	/// </summary>
	protected TileTriplet mTriplet = new TileTriplet();
	protected GridPos[] maGridPos = new GridPos[ mcMaxTestPos ];
	protected bool[] maRequiresDraggable = new bool[ mcMaxTestPos ];
	
	protected TileMatchFilter mTileMatchFilter = new TileMatchFilter();

	public NearMatchTracker() : base( 20, true )
	{
	}

	public void Reset()
	{
		RemoveAllItems();
		mLinearTriplets = 0;
		mModifiableTriplets = 0;
		mDelayEvaluation = false;
	}

	public void ResetTripletIndex()
	{
		mNextIndex = 0;
	}

	public void DelayEvaluation()
	{
		mDelayEvaluation = true;
	}

	public bool EvaluateNearMatches( BoardManager board, MatchTracker matchTracker, Tile.MotionType motion )
	{
		// Already having results, or being told to wait, short-circuits the search; an empty run
		// counts as success.
		if( HaveNearMatches() )
		{
			return true;
		}
		if( (matchTracker.matchCountTotal == 0) )
		{
			return true;
		}

		ResetTestPattern();
		GridTile testGrid = null;
		GameTile testTile = null;
		// With three or more tiles neither branch runs, ResetTestPattern has left every position
		// invalid, and the result is simply HaveNearMatches.
		if( matchTracker.matchCountTotal == 2 )
		{
			mTriplet[ 0 ] = matchTracker.GetMatchedTile( 0 );
			if( !IsNearMatchEligible( mTriplet[ 0 ] ) )
			{
				return false;
			}
			
			mTriplet[ 1 ] = matchTracker.GetMatchedTile( 1 );
			if( !IsNearMatchEligible( mTriplet[ 1 ] ) )
			{
				return false;
			}
			
			// Assumes tile 0 comes before tile 1 along the motion. For example, a pair at columns
			// 4 and 5 of row 2 tests (3,1), (2,2) and (3,3) if cell (3,2) is a valid drag target.
			// It tests (6,1), (7,2) and (6,3) if cell (6,2) is.
			if( motion == Tile.MotionType.Horizontal )
			{
				testGrid = board.GetGridTileAtGPos( mTriplet[ 0 ].mGPos.mCol - 1, mTriplet[ 0 ].mGPos.mRow, false );
				if( IsGridTileValidDragTarget( testGrid ) )
				{
					SetDraggableTestPos( 0, mTriplet[ 0 ].mGPos.mCol - 1, mTriplet[ 0 ].mGPos.mRow - 1 );
					SetDraggableTestPos( 1, mTriplet[ 0 ].mGPos.mCol - 2, mTriplet[ 0 ].mGPos.mRow     );
					SetDraggableTestPos( 2, mTriplet[ 0 ].mGPos.mCol - 1, mTriplet[ 0 ].mGPos.mRow + 1 );
				}
				
				testGrid = board.GetGridTileAtGPos( mTriplet[ 1 ].mGPos.mCol + 1, mTriplet[ 1 ].mGPos.mRow, false );
				if( IsGridTileValidDragTarget( testGrid ) )
				{
					SetDraggableTestPos( 3, mTriplet[ 1 ].mGPos.mCol + 1, mTriplet[ 1 ].mGPos.mRow - 1 );
					SetDraggableTestPos( 4, mTriplet[ 1 ].mGPos.mCol + 2, mTriplet[ 1 ].mGPos.mRow     );
					SetDraggableTestPos( 5, mTriplet[ 1 ].mGPos.mCol + 1, mTriplet[ 1 ].mGPos.mRow + 1 );
				}
			}
			else if( motion == Tile.MotionType.Vertical )
			{
				testGrid = board.GetGridTileAtGPos( mTriplet[ 0 ].mGPos.mCol, mTriplet[ 0 ].mGPos.mRow - 1, false );
				if( IsGridTileValidDragTarget( testGrid ) )
				{
					SetDraggableTestPos( 0, mTriplet[ 0 ].mGPos.mCol - 1, mTriplet[ 0 ].mGPos.mRow - 1 );
					SetDraggableTestPos( 1, mTriplet[ 0 ].mGPos.mCol    , mTriplet[ 0 ].mGPos.mRow - 2 );
					SetDraggableTestPos( 2, mTriplet[ 0 ].mGPos.mCol + 1, mTriplet[ 0 ].mGPos.mRow - 1 );
				}
				
				testGrid = board.GetGridTileAtGPos( mTriplet[ 1 ].mGPos.mCol, mTriplet[ 1 ].mGPos.mRow + 1, false );
				if( IsGridTileValidDragTarget( testGrid ) )
				{
					SetDraggableTestPos( 3, mTriplet[ 1 ].mGPos.mCol - 1, mTriplet[ 1 ].mGPos.mRow + 1 );
					SetDraggableTestPos( 4, mTriplet[ 1 ].mGPos.mCol    , mTriplet[ 1 ].mGPos.mRow + 2 );
					SetDraggableTestPos( 5, mTriplet[ 1 ].mGPos.mCol + 1, mTriplet[ 1 ].mGPos.mRow + 1 );
				}
			}
		}
		else if( matchTracker.matchCountTotal == 1 )
		{
			mTriplet[ 0 ] = matchTracker.GetMatchedTile( 0 );
			if( mTriplet[ 0 ] == null )
			{
				return false;
			}
			
			if( mTriplet[ 0 ].IsComboGameTile() )
			{
				// A usable combo tile is a near match on its own, so it is stored with the other
				// two slots empty; AddItem signals failure with -1.
				if( IsComboTileUsable( board, mTriplet[ 0 ] ) )
				{
					mTriplet[ 1 ] = null;
					mTriplet[ 2 ] = null;
					return ( AddItem( mTriplet ) != -1 );
				}
				return false;
			}
			else if( !IsNearMatchEligible( mTriplet[ 0 ] ) )
			{
				return false;
			}
			
			if( motion == Tile.MotionType.Horizontal )
			{
				// The partner of a single tile sits two cells along; the cell between them is the
				// gap the third tile must be dragged into.
				mTriplet[ 1 ] = board.GetGameTileAtGPos( mTriplet[ 0 ].mGPos.mCol + 2, mTriplet[ 0 ].mGPos.mRow );
				if( !IsNearMatchEligible( mTriplet[ 1 ] ) ) 
				{
					return false;
				}
				
				testGrid = board.GetGridTileAtGPos( mTriplet[ 0 ].mGPos.mCol + 1, mTriplet[ 0 ].mGPos.mRow, false );
				if( IsGridTileValidDragTarget( testGrid ) )
				{
					SetDraggableTestPos( 0, mTriplet[ 0 ].mGPos.mCol + 1, mTriplet[ 0 ].mGPos.mRow - 1 );
					SetDraggableTestPos( 1, mTriplet[ 0 ].mGPos.mCol + 1, mTriplet[ 0 ].mGPos.mRow + 1 );
				}
			}
			else if( motion == Tile.MotionType.Vertical )
			{
				mTriplet[ 1 ] = board.GetGameTileAtGPos( mTriplet[ 0 ].mGPos.mCol, mTriplet[ 0 ].mGPos.mRow + 2 );
				if( !IsNearMatchEligible( mTriplet[ 1 ] ) ) 
				{
					return false;
				}
				testGrid = board.GetGridTileAtGPos( mTriplet[ 0 ].mGPos.mCol, mTriplet[ 0 ].mGPos.mRow + 1, false );
				if( IsGridTileValidDragTarget( testGrid ) )
				{
					SetDraggableTestPos( 0, mTriplet[ 0 ].mGPos.mCol - 1, mTriplet[ 0 ].mGPos.mRow + 1 );
					SetDraggableTestPos( 1, mTriplet[ 0 ].mGPos.mCol + 1, mTriplet[ 0 ].mGPos.mRow + 1 );
				}
			}
		}

		// test the index locations
		for( int index = 0; index < mcMaxTestPos; index++ )
		{
			testTile = GetEligibleGameTileAtTestPos( board, index );
			if( testTile != null )
			{
				if( IsModifiableTriplet( testTile, mTriplet[ 0 ], mTriplet[ 1 ]) )
				{
					mModifiableTriplets++;
				}
				
				if( testTile.Matches( mTriplet[ 0 ] )
				&&  testTile.Matches( mTriplet[ 1 ] ) )
				{
					mTriplet[ 2 ] = testTile;
					AddItem( mTriplet );
				}
			}
		}

		return HaveNearMatches();
	}

	public bool HaveLinearTriplets()
	{
		return ( mLinearTriplets > 0 );
	}

	/// <summary>
	/// Checks the query tile and the next two cells along the motion; any other motion leaves both
	/// test tiles null and fails. At least one tile must be reshuffleable, and the three may not
	/// all be chained.
	/// </summary>
	public bool IsLinearTriplet( BoardManager board, Tile queryTile, Tile.MotionType motion )
	{
		if( !IsNearMatchEligible( queryTile ) )
		{
			return false;
		}
		
		GameTile testTile1 = null;
		GameTile testTile2 = null;
		if( motion == Tile.MotionType.Horizontal )
		{
			testTile1 = board.GetGameTileAtGPos( queryTile.mGPos.mCol + 1, queryTile.mGPos.mRow );
			testTile2 = board.GetGameTileAtGPos( queryTile.mGPos.mCol + 2, queryTile.mGPos.mRow );
		}
		else if( motion == Tile.MotionType.Vertical )
		{
			testTile1 = board.GetGameTileAtGPos( queryTile.mGPos.mCol    , queryTile.mGPos.mRow + 1 );
			testTile2 = board.GetGameTileAtGPos( queryTile.mGPos.mCol    , queryTile.mGPos.mRow + 2 );
		}
		if( (testTile1 != null)
		&&  IsNearMatchEligible( testTile1 )
		&&	(testTile2 != null)
		&&	IsNearMatchEligible( testTile2 ) )
		{
			// must have one of these reshuffleable
			if( !queryTile.IsReshuffleable()
			&&  !testTile1.IsReshuffleable()
			&&	!testTile2.IsReshuffleable() )
			{
				return false;
			}

			// not all of them may be chained
			if( queryTile.IsChained( false ) 
			&&  testTile1.IsChained( false )
			&&  testTile2.IsChained( false ) )
			{
				return false;
			}
			
			return true;
		}
		return false;
	}

	public bool HaveModifiableTriplets()
	{
		return ( mModifiableTriplets > 0 );
	}
	
	public bool IsModifiableTriplet( Tile queryTile1, Tile queryTile2, Tile queryTile3 )
	{
		// Null tiles count as not reshuffleable. For example, a reshuffleable pair with a fixed
		// third tile gives 2 and passes.
		int reshuffleableCount = 0;
		if( (queryTile1 != null)
		&&	(queryTile1.IsReshuffleable()) )
		{
			reshuffleableCount++;
		}
		if( (queryTile2 != null)
		&&	(queryTile2.IsReshuffleable()) )
		{
			reshuffleableCount++;
		}
		if( (queryTile3 != null)
		&&	(queryTile3.IsReshuffleable()) )
		{
			reshuffleableCount++;
		}
		// require at least 2 of the 3 to be reshuffleable
		return ( reshuffleableCount > 1 );
	}
	
	public bool HaveNearMatches()
	{
		return ((Count > 0) || mDelayEvaluation );
	}

	public TileTriplet NextNearMatch()
	{
		TileTriplet result = null;
		// Wraps around: with three stored triplets, successive calls return items 0, 1, 2, 0. The
		// cursor is pulled back to 0 if the list has shrunk below it.
		if( mCount > 0 )
		{
			if( mNextIndex >= mCount )
			{
				mNextIndex = 0;
			}
			result		= mList[ mNextIndex ];
			mNextIndex	= (++mNextIndex % mCount);
		}
		return result;
	}

	public bool IsTileArrangementPlayable()
	{
		return HaveModifiableTriplets();
	}

	public TileSet.ID GenerateNonMatchingTileSetID(	BoardManager board, GridPos gpos, LbRNGShuffleBag<TileSet.ID> tileGen )
	{
		// build the set of different match types (should not allow a random match)
		InitMatchTypeFilterAtGPos( board, gpos, ref mTileMatchFilter );
		
		TileSet tileData = MonoSingleton<LevelData>.Instance.GetTileSet();
		TileSet.ID result = TileSet.ID.INVALID;
		Tile.MatchType queryMatchType = Tile.MatchType.UNCLASSIFIED;
		int retry = 0;
		// The pre-increment allows at most msMaxRetry - 1 draws. When they run out, the last drawn
		// ID is returned even if its type is rejected; if no draw happened, INVALID is returned.
		while( ++retry < BoardManager.msMaxRetry 
			&& mTileMatchFilter.ShouldRejectMatchType( queryMatchType ) )
		{
			result = tileGen.NextItem();
			queryMatchType = tileData.GetMatchType( result );
		}
		return result;
	}

	/// <summary>
	/// Tests six neighbour pairs: the two cells on each side along a row or column, and the cell on
	/// each side of gpos in both directions. If both cells have a description and the tile set says
	/// their types match, the first cell's type is rejected; for example, two matching tiles at
	/// col-1 and col+1 forbid that type at gpos.
	/// </summary>
	public void InitMatchTypeFilterAtGPos( BoardManager board, GridPos gpos, ref TileMatchFilter filterResults )
	{
		TileSet tileData	= MonoSingleton<LevelData>.Instance.GetTileSet();
		EnemySet enemyData	= MonoSingleton<LevelData>.Instance.GetEnemySet();
		filterResults.Reset();

		Tile.MatchType filterMatchType = Tile.MatchType.UNCLASSIFIED;
		Tile.MatchType testMatchType = Tile.MatchType.UNCLASSIFIED;
		GridTileDesc findTileDesc = board.GetCurrentDescAtGPos( gpos.mCol - 1, gpos.mRow );
		GridTileDesc findTileDesc2 = board.GetCurrentDescAtGPos( gpos.mCol - 2, gpos.mRow );
		if( (findTileDesc != null) && (findTileDesc2 != null) )
		{
			filterMatchType = findTileDesc.GetMatchType( tileData, enemyData );
			testMatchType = findTileDesc2.GetMatchType( tileData, enemyData );
			// now compare the types
			if( tileData.Matches( filterMatchType, testMatchType ) )
			{
				filterResults.AddMatchTypeToRejectionList( filterMatchType );
			}
		}

		findTileDesc = board.GetCurrentDescAtGPos( gpos.mCol + 1, gpos.mRow );
		findTileDesc2 = board.GetCurrentDescAtGPos( gpos.mCol + 2, gpos.mRow );
		if( (findTileDesc != null) && (findTileDesc2 != null) )
		{
			filterMatchType = findTileDesc.GetMatchType( tileData, enemyData );
			testMatchType = findTileDesc2.GetMatchType( tileData, enemyData );
			// now compare the types
			if( tileData.Matches( filterMatchType, testMatchType ) )
			{
				filterResults.AddMatchTypeToRejectionList( filterMatchType );
			}
		}

		findTileDesc = board.GetCurrentDescAtGPos( gpos.mCol - 1, gpos.mRow );
		findTileDesc2 = board.GetCurrentDescAtGPos( gpos.mCol + 1, gpos.mRow );
		if( (findTileDesc != null) && (findTileDesc2 != null) )
		{
			filterMatchType = findTileDesc.GetMatchType( tileData, enemyData );
			testMatchType = findTileDesc2.GetMatchType( tileData, enemyData );
			// now compare the types
			if( tileData.Matches( filterMatchType, testMatchType ) )
			{
				filterResults.AddMatchTypeToRejectionList( filterMatchType );
			}
		}

		findTileDesc = board.GetCurrentDescAtGPos( gpos.mCol, gpos.mRow - 1 );
		findTileDesc2 = board.GetCurrentDescAtGPos( gpos.mCol, gpos.mRow - 2 );
		if( (findTileDesc != null) && (findTileDesc2 != null) )
		{
			filterMatchType = findTileDesc.GetMatchType( tileData, enemyData );
			testMatchType = findTileDesc2.GetMatchType( tileData, enemyData );
			// now compare the types
			if( tileData.Matches( filterMatchType, testMatchType ) )
			{
				filterResults.AddMatchTypeToRejectionList( filterMatchType );
			}
		}
		
		findTileDesc = board.GetCurrentDescAtGPos( gpos.mCol, gpos.mRow + 1 );
		findTileDesc2 = board.GetCurrentDescAtGPos( gpos.mCol, gpos.mRow + 2 );
		if( (findTileDesc != null) && (findTileDesc2 != null) )
		{
			filterMatchType = findTileDesc.GetMatchType( tileData, enemyData );
			testMatchType = findTileDesc2.GetMatchType( tileData, enemyData );
			// now compare the types
			if( tileData.Matches( filterMatchType, testMatchType ) )
			{
				filterResults.AddMatchTypeToRejectionList( filterMatchType );
			}
		}

		findTileDesc = board.GetCurrentDescAtGPos( gpos.mCol, gpos.mRow - 1 );
		findTileDesc2 = board.GetCurrentDescAtGPos( gpos.mCol, gpos.mRow + 1 );
		if( (findTileDesc != null) && (findTileDesc2 != null) )
		{
			filterMatchType = findTileDesc.GetMatchType( tileData, enemyData );
			testMatchType = findTileDesc2.GetMatchType( tileData, enemyData );
			// now compare the types
			if( tileData.Matches( filterMatchType, testMatchType ) )
			{
				filterResults.AddMatchTypeToRejectionList( filterMatchType );
			}
		}
	}
	
	//=============== LbManagedArray Overrides ===================
	public override void ValidateItem(ref TileTriplet item)
	{
		item.mValid = true;
	}
	
	public override void InvalidateItem(ref TileTriplet item)
	{
		item.mValid = false;
	}
	
	public override bool IsItemValid(TileTriplet item)    
	{
		return item.mValid;
	}
	
	/// <summary>
	/// The destination keeps its own mValid.
	/// </summary>
	public override void CopyItem(ref TileTriplet itemSource, ref TileTriplet itemDestination)
	{
		// no need to ever copy the validity
		itemDestination.mMotion = itemSource.mMotion;
		itemDestination[ 0 ] = itemSource[ 0 ];
		itemDestination[ 1 ] = itemSource[ 1 ];
		itemDestination[ 2 ] = itemSource[ 2 ];
	}
	
	// ============= Helper Functions ======================
	public void ResetTestPattern()
	{
		// Every position is invalidated so that positions from a previous evaluation are never
		// tested again.
		mTriplet.mValid = false;
		for( int index = 0; index < mcMaxTestPos; index++ )
		{
			maGridPos[ index ].Invalidate();
			maRequiresDraggable[ index ] = false;
		}
	}
	
	public void SetTestPos( int index, int col, int row )
	{
		// Indices of six or more are ignored without error.
		if( index < mcMaxTestPos )
		{
			maGridPos[ index ].Set( col, row );
			maRequiresDraggable[ index ] = false;
		}
	}
	
	public void SetDraggableTestPos( int index, int col, int row )
	{
		if( index < mcMaxTestPos )
		{
			maGridPos[ index ].Set( col, row );
			maRequiresDraggable[ index ] = true;
		}
	}
	
	/// <summary>
	/// Returns null when the position is invalid, the cell is empty, the tile is not
	/// simple-matchable, or the position needs a draggable tile and the tile is not draggable.
	/// </summary>
	public GameTile GetEligibleGameTileAtTestPos( BoardManager board, int index )
	{
		GameTile result = null;
		if( index < mcMaxTestPos )
		{
			if( maGridPos[ index ].IsValid() )
			{
				result = board.GetGameTileAtGPos( maGridPos[ index ] );
				if( result != null )
				{
					if( !IsNearMatchEligible( result ) )
					{
						return null;
					}
					if( maRequiresDraggable[ index ]
					&&  !result.IsDraggable() )
					{
						return null;
					}
				}
			}
		}
		return result;
	}

	public bool IsNearMatchEligible( Tile queryTile )
	{
		if( queryTile == null )
		{
			return false;
		}
		// Check to determine that the query tile is a simple matchable
		// ... because of the way match comparisons are currently used
		// the match comparison is using a non-null object, but it must
		// globally identified as the type 'SimpleMatchable' for the comparison
		// to actually work correctly 
		if( Tile.IsTypeSimpleMatchable( queryTile.GetMatchType() ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The cell must be playable or walkable. With requireGameTile it must hold a draggable tile;
	/// otherwise an empty cell passes, but an occupied one needs its tile to be draggable.
	/// </summary>
	public bool IsGridTileValidDragTarget( GridTile testGrid, bool requireGameTile = false )
	{
		if( testGrid == null )
		{
			return false;
		}

		if( ! ( testGrid.IsPlayableGridTile()
		     || testGrid.IsWalkableGridTile()) )
		{
			return false;
		}

		GameTile testGrid_gameTile = testGrid.GetOwnedGameTile();
		if( requireGameTile )
		{
			if( testGrid_gameTile == null )
			{
				return false;
			}
			if( !testGrid_gameTile.IsDraggable() )
			{
				return false;
			}
		}
		else if( (testGrid_gameTile != null)
		&&		 !testGrid_gameTile.IsDraggable() )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A chained combo tile is never usable. Otherwise any of the four orthogonal neighbours that
	/// is a valid drag target is enough.
	/// </summary>
	public bool IsComboTileUsable( BoardManager board, Tile queryComboTile )
	{
		if( queryComboTile.IsChained( false ) )
		{
			return false;
		}

		GridTile rightGrid			= board.GetGridTileAtGPos( queryComboTile.mGPos.mCol + 1, queryComboTile.mGPos.mRow   , false );
		GridTile leftGrid			= board.GetGridTileAtGPos( queryComboTile.mGPos.mCol - 1, queryComboTile.mGPos.mRow	 , false );
		GridTile nextRowGrid			= board.GetGridTileAtGPos( queryComboTile.mGPos.mCol    , queryComboTile.mGPos.mRow + 1, false );
		GridTile prevRowGrid			= board.GetGridTileAtGPos( queryComboTile.mGPos.mCol    , queryComboTile.mGPos.mRow - 1, false );
		// A combo that needs a positive minimum tile count must have a real draggable tile beside
		// it, not just an empty cell.
		bool	requireGameTile = (queryComboTile.GetMinimumTileCountForMatchAward() > 0);
		if( rightGrid != null )
		{
			if( IsGridTileValidDragTarget( rightGrid, requireGameTile ) )
			{
				return true;
			}
		}
		if( leftGrid != null )
		{
			if( IsGridTileValidDragTarget( leftGrid, requireGameTile ) )
			{
				return true;
			}
		}
		if( nextRowGrid != null )
		{
			if( IsGridTileValidDragTarget( nextRowGrid, requireGameTile ) )
			{
				return true;
			}
		}
		if( prevRowGrid != null )
		{
			if( IsGridTileValidDragTarget( prevRowGrid, requireGameTile ) )
			{
				return true;
			}
		}
		return false;
	}
}
