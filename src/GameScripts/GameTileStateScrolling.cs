/*
 * While a tile scrolls it is snapped to its parent grid tile each update, and its bounds are
 * recomputed once on exit.
 */
using UnityEngine;

public class GameTileStateScrolling : GameTileStateBase
{
    public GameTileStateScrolling() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    override public void OnStateUpdate()
    {
        GameTile gt = GetGameTile();
        gt.AlignWithParentGridTile();
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GameTile gt = GetGameTile();
        gt.CalculateBounds();
    }
}
