/*
 * Registers board tiles with a MatchTracker according to a grid pattern placed around an effect
 * position. The pattern's anchor cell is laid over the effect position, and each nonzero cell is
 * mapped to a board coordinate by its offset from the anchor. BlastEnemyAutoKill tiles are added
 * only on enemy contact, and other awards add only destructable tiles; accepted tiles record the
 * epicenter and delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TileMatchPattern : IEnumerable 
{
	/// <summary>
	/// Indexed [column, row]; a nonzero cell marks a position that receives the award.
	/// </summary>
	public int[,] mPattern;
	public Game.MatchAward mMatchApplied;	// What the match award should do.
	public GridPos mgposAnchor = new GridPos();

	IEnumerator IEnumerable.GetEnumerator()
	{
		return mPattern.GetEnumerator();
	}
	
	public TileMatchPattern()
	{
	}
	
	public TileMatchPattern(int[,] pattern, Game.MatchAward award)
	{
		mPattern = pattern;
		mMatchApplied = award;
	}
	
	public TileMatchPattern(int[,] pattern, Game.MatchAward award, int anchorColumn, int anchorRow)
	{
		mPattern = pattern;
		mMatchApplied = award;
		mgposAnchor.Set( anchorColumn, anchorRow );
	}
	
	public TileMatchPattern(int[,] pattern, Game.MatchAward award, GridPos gpos)
	{
		mPattern = pattern;
		mMatchApplied = award;
		mgposAnchor = gpos;
	}

	public int columns
	{
		get {
			return (mPattern != null) ? mPattern.GetLength( 0 ) : 0;
		}
	}

	public int rows
	{
		get {
			return (mPattern != null) ? mPattern.GetLength( 1 ) : 0;
		}
	}

	public int AnchorRelativeColumnOffset( int column )
	{
		return column - mgposAnchor.mCol;
	}

	public int AnchorRelativeRowOffset( int row )
	{
		return row - mgposAnchor.mRow;
	}

	public bool ShouldApplyMatchAtPatternGPos( int col, int row ) 
	{
		return (mPattern[col, row] != 0);
	}

	public void AddTilesToMatchTracker( MatchTracker matchTracker, GridPos gposEffect, float timeDelay )
	{

		for( int col = 0; col < columns; col++ )
		{
			for( int row = 0; row < rows; row++ )
			{
				if( ShouldApplyMatchAtPatternGPos( col, row ) ) 
				{
					// Example: anchor (1,1) and effect at (5,3) map pattern cell (0,2) to board
					// (4,4).
					int curCol = gposEffect.mCol + AnchorRelativeColumnOffset( col );
					int curRow = gposEffect.mRow + AnchorRelativeRowOffset( row );
					Tile tile = GameControl.Board().GetMatchableTileAtGPos( curCol, curRow, true, true );
					if( tile != null )
					{
						if( mMatchApplied == Game.MatchAward.BlastEnemyAutoKill )
						{
							// only match if there is a contact with an enemy
							if (matchTracker.AddOnlyIfEnemyContactMatchable( tile )) 
							{
								// Epicenter and delay are set only when the tracker accepted the
								// tile.
								tile.mMatchEpicenter = gposEffect;
								tile.mMatchTimeDelay = timeDelay;
							}
						}
						else // must have a tile type that can be matched with a special attach
						if( matchTracker.AddOnlyIfDestructable( tile ) )
						{
							tile.mMatchEpicenter = gposEffect;
							tile.mMatchTimeDelay = timeDelay;
						}
					}
				}
			}
		}
	}
}
