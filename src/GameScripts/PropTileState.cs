/*
 * Prop tiles share a base that finds and caches the parent PropTile. In idle, a matched prop
 * queues TileMatched. A powerup prop whose grid tile has an assigned hero broadcasts
 * PlayerAwardPowerup and queues PowerupGrant. The matched state waits out the trigger delay, shows
 * a despawn, explosive or plain effect, evaluates neighbours and queues TileReset after the
 * animation. The grant state self-destructs the prop, plays its match animation, queues Exit once
 * it ends and despawns the prop on exit.
 */
using UnityEngine;

public class PropTileStateBase : GameTileStateBase
{
    protected PropTile parentPropTile;

    public PropTileStateBase() : base() { }

    public PropTile GetPropTile()
    {
        // The parent search runs only until a PropTile is found, and initialization fills the
        // cache first.
        if (parentPropTile==null)
        {
            parentPropTile = LbUtil.GetComponentInParents<PropTile>(mParentMachine.gameObject);
        }

        return parentPropTile;
    }

    override public void OnStateInitialize()
    {
        GetPropTile();
        base.OnStateInitialize();
    }
} 


public class PropTileStateIdle : PropTileStateBase
{
    public PropTileStateIdle() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    override public void OnStateUpdate()
    {
        PropTile pt = GetPropTile();

        // Matching takes priority, so a matched powerup prop is never granted from here.
        if (pt.IsMatched())
            QueueInternalEvent(LbEventID.TileMatched);
        else if (pt.IsPowerupTile())
        {
            // A grant needs both a parent grid tile and a hero assigned to it. Until then the prop
            // keeps waiting.
            if (pt.mParentGridTile != null && pt.mParentGridTile.assignedHero != null)
            {
                GameEventSys.evtPUp.Broadcast(LbEventID.PlayerAwardPowerup, pt);
                QueueInternalEvent(LbEventID.PowerupGrant);
            }
        }
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GetGameTile().StopAnimation(null);
    }
}    



public class PropTileStateMatched : PropTileStateBase
{
    protected bool mTriggered = false;
    protected LbUtilTimer mTimer = new LbUtilTimer();    

    public PropTileStateMatched() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        // The trigger delay uses the same base helper as game tiles, applied to the prop.
        mTimer.SetExpireDuration(GetMatchTriggerDelay(GetPropTile()));
        mTriggered = false;
    }

    override public void OnStateUpdate()
    {
        BoardManager brd = GameControl.Board();
        PropTile pt = GetPropTile();

        if (mTriggered)
        {
            // The animation check here asks the Animation component directly rather than the tile
            // helper used elsewhere.
            if ( !pt.GetComponent<Animation>().IsPlaying("TileMatched") )
                QueueInternalEvent(LbEventID.TileReset);
        }
        else
        {
            if (mTimer.IsTimerExpired())
            {
                mTriggered = true;
                pt.PlayAnimation("TileMatched");

                // if this tile is about to despawn then just poof and ignore the reset of the work here
                if (pt.IsAutoDespawning())
                {
                    pt.OnTileAutoDespawn(GameCollectionVFX.TileEffect.Despawned);
                    return;
                }

                GameCollectionVFX.TileEffect tileEffect = GameControl.GameVFX().GetTileEffectForMatch(pt.mMatchAwarded);

                if (GameControl.GameVFX().IsEffectExplosive(tileEffect))
                {
                    pt.OnTileExploded(tileEffect);
                    // Only an explosive effect passes true when evaluating neighbours, and both
                    // branches use the Adjacent award.
                    brd.EvaluateAdjacentMatchTiles(pt, true, Game.MatchAward.Adjacent);
                }
                else
                {
                    pt.OnTileMatched(GameCollectionVFX.TileEffect.Matched);
                    brd.EvaluateAdjacentMatchTiles(pt, false, Game.MatchAward.Adjacent);
                }
            }
        }
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        PropTile pt = GetPropTile();
        pt.DespawnTile();
    }
}


public class PropTileStateGrantPowerup : PropTileStateBase
{
    public PropTileStateGrantPowerup() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        PropTile pt = GetPropTile();

        // The prop is set to self-destruct with unspecified motion before its match animation and
        // effect start.
        pt.AutoDestruct(Tile.MotionType.Unspecified);

        pt.PlayAnimation("TileMatched");
        pt.OnTileMatched(GameCollectionVFX.TileEffect.Matched);
    }

    override public void OnStateUpdate()
    {        
        PropTile pt = GetPropTile();

        // Exit is queued only after the match animation ends, and the despawn happens in
        // OnStateExit.
        if ( !pt.IsAnimationPlaying("TileMatched") )
            QueueInternalEvent(LbEventID.Exit);
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GetPropTile().DespawnTile();
    }
}   
