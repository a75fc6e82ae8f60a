/*
 * Puts a tile into limbo. After its match trigger delay, which is set on entry, it plays
 * TileMatched once and reports the despawn effect. On later updates it takes the tile out of play
 * once that animation stops.
 */
using UnityEngine;

public class GameTileStateLimbo : GameTileStateBase
{
    protected bool mTriggered = false;
    protected LbUtilTimer mTriggerDelay = new LbUtilTimer();

    public GameTileStateLimbo() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        GameTile gt = GetGameTile();

        mTriggerDelay.SetExpireDuration(GetMatchTriggerDelay(gt));
        mTriggered = false;
    }

    override public void OnStateUpdate()
    {
        GameTile gt = GetGameTile();

        if (mTriggered)
        {
            if (!gt.IsAnimationPlaying("TileMatched"))
                gt.PutOutOfPlay(true);
        }
        else
        {
            if (mTriggerDelay.IsTimerExpired())
            {
                // This is set before the animation starts, so the trigger runs only once per
                // entry.
                mTriggered = true;
                gt.PlayAnimation("TileMatched");

                gt.OnTileEnteredLimbo(GameCollectionVFX.TileEffect.Despawned);
            }
        }
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }
}   
