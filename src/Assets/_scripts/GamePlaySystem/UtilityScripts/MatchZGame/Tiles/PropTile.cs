/*
 * Handles a board prop (slate, goal slate, barrier, chain or spawn location) that can't be dragged
 * or fall. On despawn, it shifts the tile type by the change amount and looks the result up in the
 * level's tile set to get a weaker variant to respawn as. If a slate or goal slate has no variant
 * left, it reports the parent grid tile as excavated. The tile then leaves play and returns to the
 * board's prop pool.
 */
using UnityEngine;


[AddComponentMenu("GamePlay Systems/MatchZ/Tiles/Prop Tile")]
public class PropTile : GameTile
{
    public override Tile DespawnTile()
    {
        Tile returnTile = null;

        // A respawn ID that is already valid is kept, and nothing is looked up.
        if (!RespawnTileIDIsValid())
        {
            // This is the type the prop would become after the hit; the IsType checks tell whether
            // it still belongs to the same prop kind.
            Tile.Type slateType = mTileType + mTileTypeChangeAmount;

            if (IsSlatePropTile())
            {
                if (IsTypeSlate(slateType))
                {
                    // mRespawnTileID is filled through the out parameter; slates look up with
                    // UNCLASSIFIED, but barriers and chains keep their own match type.
                    MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(slateType, Tile.MatchType.UNCLASSIFIED, out mRespawnTileID);
                }
                else if(mParentGridTile != null)
                {
                    mParentGridTile.OnGridTileExcavated();
                }
            }
            else if (IsGoalSlatePropTile())
            {
                if (IsTypeGoalSlate(slateType))
                {
                    MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(slateType, Tile.MatchType.UNCLASSIFIED, out mRespawnTileID);
                }
                else if (mParentGridTile != null)
                {
                    mParentGridTile.OnGridTileExcavated();
                }
            }
            else if (IsBarrierPropTile())
            {
                if (IsTypeBarrier(slateType))
                {
                    MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(slateType, mTileMatchType, out mRespawnTileID);
                }
            }
            else if (IsChainPropTile())
            {
                if (IsTypeChain(slateType))
                {
                    MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(slateType, mTileMatchType, out mRespawnTileID);
                }
            }
        }

        // The tile leaves play whether or not it respawns; returnTile stays null when no valid ID
        // was found.
        PutOutOfPlay(true);

        if (RespawnTileIDIsValid())
        {
            returnTile = RespawnTile();
        }
                
        // Pooling happens on every path, so callers should use only the returned tile.
        GameControl.Board().ReleasePooledPropTile(this);

        return returnTile;
    }

    public override bool IsColumnBlocker()
    {
        if (IsBarrierPropTile())
        {
            return true;
        }
        else if (IsLocked())
        {
            return true;
        }
        else
        {
            return base.IsColumnBlocker();
        }
    }

    /// <summary>
    /// A matched slate, goal slate or barrier survives while its shifted type is still of its kind;
    /// any other matched prop, chains included, is destroyed, and an unmatched prop never is.
    /// </summary>
    public override bool IsDestroyed()
    {
        if (IsMatched())
        {
            Tile.Type slateType = mTileType + mTileTypeChangeAmount;

            if (IsSlatePropTile())
            {
                return !IsTypeSlate(slateType);
            }
            else if (IsGoalSlatePropTile())
            {
                return !IsTypeGoalSlate(slateType);
            }
            else if (IsBarrierPropTile())
            {
                return !IsTypeBarrier(slateType);
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public override bool IsDraggable()
    {
        return false;
    }

    public override bool CanFall()
    {
        return false;
    }

    /// <summary>
    /// The tool-overlay pulse takes priority over the spawn-location pulse; other props play
    /// nothing.
    /// </summary>
    public override void PlayBehaviorAnimation()
    {
        if (HeroAbility.IsTileActiveToolOverlay(this))
        {
            PlayAnimation("TileTargetPulse", AnimationBlendMode.Blend);
        }
        else if (mTileType == Tile.Type.PropSpawnLocation)
        {
            PlayAnimation("TilePulse", AnimationBlendMode.Blend);
        }
    }

    public override string ToString()
    {
        return string.Format("PropTile[{0}, {1}]", mGPos.mCol, mGPos.mRow);
    }

    public override void OnTileRevealed()
    {
        PlayAnimation("TileRevealed", AnimationBlendMode.Blend);
        GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Reveal);
    }
    
    public override void Awake()
    {
        base.Awake();
    }
}
