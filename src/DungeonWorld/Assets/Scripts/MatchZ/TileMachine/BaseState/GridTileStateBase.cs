/*
 * Gives grid tile states a cached reference to the GridTile found among the state machine's
 * parents, fetched once when the state initializes.
 */
using UnityEngine;

public class GridTileStateBase : TileStateBase
{
	protected	GridTile	parentGridTile;

	public GridTile		GetGridTile()
	{
		if ( parentGridTile == null )
		{
			parentGridTile = LbUtil.GetComponentInParents<GridTile>( mParentMachine.gameObject );
		}
		return parentGridTile;
	}

	public override void OnStateInitialize()
	{
		GetGridTile();
	}
}
