/*
 * Tutorial state that holds the tutorial until a game condition chosen by the current step's type
 * is met, then switches to TutStateInProgress and advances the tutorial on exit. Four of the
 * conditions are polled directly on every update: a star earned from the current score, no slates
 * left, and the zone transition or zone scroll board mode being cleared. The tile-reachable
 * condition runs in stages over several updates: find a path from the hero to the step's tile and
 * keep it, wait until no tile on that path is blocked, and then switch. Step types outside the
 * switch keep the state waiting.
 */
using System;

public class TutStateWaitForObjective : TutStateBase
{
    /// <summary>
    /// Path found for the tile-reachable step, kept across updates so that the blocked check reuses
    /// it; null until a path is found, and cleared on enter and on exit.
    /// </summary>
    protected PathNode[] mPathList = null;
    /// <summary>
    /// Reused search result; cleared on enter so that a path from an earlier step is not carried
    /// into a new one.
    /// </summary>
    protected LbSearchSolution<GridTile> mPathSolution = new LbSearchSolution<GridTile>(40);

    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        mPathSolution.Clear();
        mPathList = null;
        mStatus = status.WaitingToStart;
    }

    public override void OnStateUpdate()
    {
        var step = GameControl.GameTutorial().GetCurrentStep();
        if (step != null)
        {
            switch (step.mStepType)
            {
                case Game.TutorialStep.WaitForStarEarned:
                    // Any score worth at least one star ends the wait; zero stars keeps polling.
                    if (GameControl.Objectives().GetStarsEarnedFromCurrentScore() > 0)
                        QueueStateChangeTo("TutStateInProgress");
                    break;

                case Game.TutorialStep.WaitForClearSlates:
                    if (GameControl.Objectives().GetSlatesRemaining() == 0)
                        QueueStateChangeTo("TutStateInProgress");
                    break;

                case Game.TutorialStep.WaitForTileReachable:

                    // check to see if the hero can reach the specified tile above before indicating
                    // they can continue
                    //
                    if (mStatus == status.WaitingToStart)
                    {
                        // get the specified tile
                        var tile = GameControl.Board().GetGridTileAtGPos(step.mGPosStart);
                        if (tile != null)
                        {
                            // get the current zone
                            var boardZone = GameControl.ActiveZone();
                            if (boardZone != null)
                            {
                                // get the hero
                                var hero = boardZone.GetActor(Actor.Type.Hero);
                                if (hero != null)
                                {
                                    // see if the hero can reach it
                                    if (boardZone.FindPathToNode(tile, hero.pathGridNodeCurrent, ref mPathSolution))
                                    {
                                        // remember the path we found
                                        mPathList = mPathSolution.mStack.ToArray();
                                        mStatus = status.InProgress;
                                    }
                                }
                            }
                        }
                    }
                    else if (mStatus == status.InProgress)
                    {
                        // check to see if target tiles are empty
                        bool hasBlockingTiles = false;

                        if (mPathList != null)
                        {
                            for (int i = 0; i < mPathList.Length; ++i)
                            {
                                // Path entries that are not GridTile are skipped rather than
                                // counted as blocking.
                                var tile = mPathList[i] as GridTile;
                                if (tile != null)
                                {
                                    // One blocked walkable tile is enough to keep waiting. The
                                    // path is not searched again, so the wait lasts until that
                                    // tile clears.
                                    if (tile.IsBlockedWalkableGridTile())
                                    {
                                        hasBlockingTiles = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!hasBlockingTiles)
                            mStatus = status.WaitingToExit;
                    }
                    else if (mStatus == status.WaitingToExit)
                    {
                        QueueStateChangeTo("TutStateInProgress");
                    }
                    break;

                case Game.TutorialStep.WaitForZoneTransition:
                    // Waits while the ZoneTransition mode is set; if it is not set, the state
                    // leaves on its first update.
                    if (!GameControl.Board().IsBoardModeSet(Game.BoardMode.ZoneTransition))
                        QueueStateChangeTo("TutStateInProgress");
                    break;
                
                case Game.TutorialStep.WaitForZoneScrolling:
                    if (!GameControl.Board().IsBoardModeSet(Game.BoardMode.ZoneScroll))
                        QueueStateChangeTo("TutStateInProgress");
                    break;
            }
        }
    }

    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        mPathList = null;
        GameControl.GameTutorial().AdvanceToNextStep();
    }

    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        var step = GameControl.GameTutorial().GetCurrentStep();
        if (step != null)
        {
        }
        return false;
    }
}
