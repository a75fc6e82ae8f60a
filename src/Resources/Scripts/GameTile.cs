using System;

using UnityEngine;

// A tile that plays on the board (basic, combo, special, collectible, drop and prop tiles):
// owned by one GridTile at a time, which it falls, swaps and aligns to.
[AddComponentMenu("GamePlay Systems/MatchZ/Tiles/Game Tile")]
public class GameTile : Tile
{
	#region Variables
	[NonSerialized()] public GridTile	mParentGridTile;
	protected bool						mIsInPlay;
	#endregion
	#region Play State
	public override bool isInPlay
	{
		get { return mIsInPlay; }
		set { mIsInPlay = value; }
	}

	public void PutInPlay(bool bShow)
	{
		mIsInPlay = true;
		if (bShow) EnableSprite(true);
	}

	public void PutOutOfPlay(bool bHide)
	{
		mIsInPlay = false;
		if (bHide) EnableSprite(false);
	}
	#endregion
	#region Despawn & Respawn
	public override Tile DespawnTile()
	{
		if (IsDropTile()) BroadcastDropTileEvent(LbEventID.DropTileDespawned);

		PutOutOfPlay(true);

		Tile returnTile = RespawnTileIDIsValid() ? RespawnTile() : null;

		GameControl.Board().ReleasePooledGameTile(this);

		return returnTile;
	}

	// a fresh tile of the staged respawn ID takes this tile's place on the board
	public override Tile RespawnTile()
	{
		TileSet.ID respawnID = mRespawnTileID;
		GridPos gpos = mGPos;
		ResetRespawnTileID();
		RemoveParentTileOwnership();
		if (!gpos.IsValid()) return null;

		BoardManager board = GameControl.Board();
		GameTile tile = board.RetrievePooledTileForTileID(respawnID);
		if (tile == null) return null;

		board.ChangeGameTile(tile, respawnID);
		board.PutGameTileOnGPos(tile, gpos, true);
		return tile;
	}

	protected void BroadcastDropTileEvent(LbEventID eventID)
	{
		LbEventData data = LbEventSys.msDataBuffer;
		data.miParam0 = mGPos.mCol;
		data.miParam1 = mGPos.mRow;
		MonoSingleton<LbEventSys>.Instance.Broadcast(eventID, data);
	}
	#endregion
	#region Parent Tile Housekeeping
	public override Tile GetParentTile()
	{
		return mParentGridTile;
	}

	public bool IsParentTileValid()
	{
		if (mParentGridTile == null) return false;

		for (int slot = 0; slot < (int)GridTile.OwnedSlot.COUNT; ++slot)
		{
			if (mParentGridTile.GetOwnedTileBySlot((GridTile.OwnedSlot)slot) == this) return true;
		}
		return false;
	}

	public override void RemoveParentTileOwnership()
	{
		if (mParentGridTile != null) mParentGridTile.DisownTile(this);
		mParentGridTile = null;
		mIsAlignedWithParent = false;
		mIsNearParent = false;
	}

	// snap onto the parent grid tile and stop there
	public override void AlignWithParentGridTile()
	{
		if (mParentGridTile == null) return;

		SetWorldPosition(mParentGridTile.mXform.position);
		mWorldPosGoal = mWorldPosHome;
		mIsMoving = false;
		mIsFalling = false;
	}

	public override void EvaluateParentGridTileAlignment()
	{
		if (mParentGridTile == null)
		{
			mIsAlignedWithParent = false;
			mIsNearParent = false;
			return;
		}

		// a swapped tile is measured against the cell it is swapped into (its move goal)
		Vector3 delta = (isSwapped ? mWorldPosGoal : mParentGridTile.mXform.position) - mXform.position;
		float dist = new Vector2(delta.x, delta.y).magnitude;
		mIsAlignedWithParent = (dist <= mcMinDeltaPos);
		mIsNearParent = (dist <= Mathf.Max(mAlignDistScreenRel, mcMinDeltaPos));
	}
	#endregion
	#region Movement
	public void SwapToWorldPos(Vector3 worldPos)
	{
		isSwapped = true;
		MoveToWorldPosition(worldPos);
	}

	// a line runs along the row or column that holds both this tile and its match epicenter
	public MotionType DeduceMatchMotionFromEpicenter()
	{
		if (!mMatchEpicenter.IsValid() || mMatchEpicenter.Equals(mGPos)) return mMatchMotion;

		int cols = Mathf.Abs(mMatchEpicenter.mCol - mGPos.mCol);
		int rows = Mathf.Abs(mMatchEpicenter.mRow - mGPos.mRow);
		return (cols >= rows) ? MotionType.Horizontal : MotionType.Vertical;
	}
	#endregion
	#region Recognized Tile Behaviors
	public override Tile GetLinkedMatchableTile()			{ return mParentGridTile != null ? mParentGridTile.GetLinkedMatchableTile() : null; }
	public override bool IsDraggable()						{ return isInPlay && !IsChained(); }
	public override bool CanFall()							{ return IsDraggable(); }
	public override bool IsDestructible()					{ return isInPlay; }
	public override bool IsChained(bool ignoreMatchedChains = false)
	{
		return (mParentGridTile != null) && mParentGridTile.IsChained(ignoreMatchedChains);
	}
	public override bool IsLocked()
	{
		return (mParentGridTile != null) && mParentGridTile.IsLocked();
	}
	#endregion
	#region Event Handling
	public override void OnSpawned()
	{
		mIsInPlay = false;
		base.OnSpawned();
	}

	public override void OnChangedType()
	{
		base.OnChangedType();
		if (IsDropTile()) BroadcastDropTileEvent(LbEventID.DropTileSpawned);
	}
	#endregion
}
