/*
 * A matched game tile waits out its trigger delay and then resolves once. An auto-despawning tile
 * only plays the despawn effect. Any other tile plays the break sound, is evaluated by the board,
 * and may set off a rainbow combo. It then shows either an explosive or a plain match effect and
 * asks the board to evaluate its neighbours. After the TileMatched animation ends it queues
 * TileReset, and the tile is despawned on exit.
 */
using System;
using UnityEngine;

public class GameTileStateMatched : GameTileStateBase
{
    protected bool mTriggered = false;
    protected LbUtilTimer mTimer = new LbUtilTimer();

    public GameTileStateMatched() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        GameTile gt = GetGameTile();

        // The delay comes from the shared base helper for this tile, and mTriggered is cleared so
        // each entry resolves again.
        mTimer.SetExpireDuration(GetMatchTriggerDelay(gt));
        mTriggered = false;
    }

    override public void OnStateUpdate()
    {
        BoardManager brd = GameControl.Board();
        GameTile gt = GetGameTile();

        if (mTriggered)
        {
            if ( !gt.IsAnimationPlaying("TileMatched") )
                QueueInternalEvent(LbEventID.TileReset);
        }
        else
        {
            if (mTimer.IsTimerExpired())
            {
                mTriggered = true;
                gt.PlayAnimation("TileMatched");

                // if this tile is about to despawn then just poof and ignore the reset of the work here
                if (gt.IsAutoDespawning())
                {
                    gt.OnTileAutoDespawn(GameCollectionVFX.TileEffect.Despawned);
                    return;
                }

				MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TileBreak", false, 0f, false);
                // The board evaluates the tile before the combo and effect choices below read
                // mMatchAwarded.
                brd.EvaluateMatchedTile( gt );

                if (gt.mMatchAwarded == Game.MatchAward.Rainbow)
                {
                    OnComboRainbowMatched();
                }
                else if (gt.mMatchAwarded == Game.MatchAward.LineRainbow || gt.mMatchAwarded == Game.MatchAward.CrossRainbow)
                {
                    OnComboSuperRainbowMatched();
                }

                // The award is mapped to a tile effect, and whether that effect is explosive picks
                // the branch.
                GameCollectionVFX.TileEffect tileEffect = GameControl.GameVFX().GetTileEffectForMatch(gt.mMatchAwarded);

                if (GameControl.GameVFX().IsEffectExplosive(tileEffect))
                {
                    gt.OnTileExploded(tileEffect);

                    // A blast rainbow and a combo tile pass false with their award, Adjacent for
                    // the blast and the tile's own award for the combo. Only a plain explosive
                    // tile passes true.
                    if (gt.mMatchAwarded == Game.MatchAward.BlastRainbow)
                        brd.EvaluateAdjacentMatchTiles(gt, false, Game.MatchAward.Adjacent);
                    else if (gt.IsComboGameTile())
                        brd.EvaluateAdjacentMatchTiles(gt, false, gt.mMatchAwarded);
                    else
                        brd.EvaluateAdjacentMatchTiles(gt, true, Game.MatchAward.Adjacent);
                }
                else
                {
                    gt.OnTileMatched(GameCollectionVFX.TileEffect.Matched);
                    brd.EvaluateAdjacentMatchTiles(gt, false, Game.MatchAward.Adjacent);
                }
            }
        }
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GameTile gt = GetGameTile();
        gt.DespawnTile();
    }

    /// <summary>
    /// Every visible cell is scanned column by column. Each matchable tile there that matches this
    /// one gets a BlastRainbow match and a rainbow projectile fired from this tile.
    /// </summary>
    protected void OnComboRainbowMatched()
    {
        BoardManager brd = GameControl.Board();
        GameTile gt = GetGameTile();

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("SuperBombExplode", false, 0f, false);

        LevelData lvl = MonoSingleton<LevelData>.Instance;

        for (int col = lvl.ColumnVisibleFirst(); col <= lvl.ColumnVisibleLast(); col++)
        {
            for (int row = lvl.RowVisibleFirst(); row <= lvl.RowVisibleLast(); row++)
            {
                Tile matched = brd.GetMatchableTileAtGPos(col, row, false, false);
                // Empty cells and non-matching tiles are skipped.
                if ( matched != null && gt.Matches(matched))
                {
                    GameControl.Board().TriggerMatchAtGPos( matched, matched.mGPos, Game.MatchAward.BlastRainbow, Tile.MotionType.Unspecified, 0f );
                    brd.FireRainbowVFXProjectile( gt.mXform.position, matched.mXform.position, Game.MatchAward.None );
                }
            }
        }        
    }

    protected void OnComboSuperRainbowMatched()
    {
        // The array has one flag per basic tile type, marking types already turned into a bomb so
        // each is used once.
        bool[] maskBasicTileIds = new bool[TileSet.msCountBasicTiles];

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("SuperBombExplode", false, 0f, false);

        BoardManager brd = GameControl.Board();
        GameTile gt = GetGameTile();

        // A CrossRainbow award makes cross bombs and LineRainbow makes line bombs.
        Tile.Type specialType = (gt.mMatchAwarded == Game.MatchAward.CrossRainbow) ? Tile.Type.ComboCrossBomb : Tile.Type.ComboLineBomb;
        
        TileSet.ID tileSetIdDetonate;
        MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(specialType, Tile.MatchType.UNCLASSIFIED, out tileSetIdDetonate);

        // The returned count bounds the loop, so draws that are skipped still use up attempts and
        // some types may get no bomb.
        int poppableTiles = brd.InitPlayableTileShuffleBag();

        // special powerup will pop one of each basic type on the board
        // (that is - the same basic types it would have traddled had it 
        // not been one of the "specialType" directions)
        for (int count = 0; count < poppableTiles; count++)
        {
            GridTile gtile = brd.GetRandomPlayableGridTile();
            if ( gtile == null)
                continue;                

            Tile matched = gtile.GetMatchableTile(false, false);
            if (matched == null)
                continue;

            if (!matched.IsBasicGameTile())
                continue;

            if (matched.IsMatched())
                continue;

            // The index is the tile's offset from the first basic tile ID. It selects the flag and
            // also spaces out the delay below.
            int index = (int)matched.mTileSetID - (int)TileSet.BasicTileIDFirst;

            if (maskBasicTileIds[index])
                continue;

            maskBasicTileIds[index] = true;

            // Range(0, 100) returns an integer from 0 to 99, so values 0 to 49 give Vertical, an
            // even split.
            Tile.MotionType motionType = (UnityEngine.Random.Range(0, 100) < 50) ? Tile.MotionType.Vertical : Tile.MotionType.Horizontal;
            Tile destType = matched.RespawnAsTileID(tileSetIdDetonate);

            if (destType != null)
            {
                destType.AutoDestruct(motionType);
                destType.mMatchEpicenter = gt.mGPos; // for the exploded stuff
                // Each basic type index adds 0.33, so index 0 waits 1.2 and index 2 waits 1.2 +
                // 0.66 = 1.86, staggering the beams.
                destType.mMatchTimeDelay = 1.2f + (0.33f * (float)index); // for the beam stuff                
                brd.FireRainbowVFXProjectile(gt.mXform.position, destType.mXform.position, Game.MatchAward.None);
            }
        }        
    }   
}   
