/*
 * Hero ability that resumes play in one of two ways, each shown with its own portrait: continuing
 * with extra moves, or continuing from retreat by reviving the hero. For the retreat path,
 * OnDeathBegin must run first to record the hero's grid node and free its tile.
 * OnContinueWithExtraMoves or OnContinueFromRetreat picks a portrait and waits for it. When the
 * portrait sequence finishes, OnPortraitSequenceFinish spawns effects and, for retreat, starts a
 * timer. Update then returns to idle, at once for extra moves or once the timer has revived the
 * hero; mPortrait identifies which path is active.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// HeroAbilityContinuePlay
//
////////////////////////////////////////////////////////////////////////////
[AddComponentMenu("GamePlay Systems/TBDEngine/ActorAbility/ContinuePlay")]
public class HeroAbilityContinuePlay : HeroAbility
{
    /// <summary>
    /// Prefabs set in the inspector; BuildPortrait creates one instance of each under the board
    /// panel, and a missing prefab leaves its instance null.
    /// </summary>
    public ToolPortraitWidget portraitPrefabContFromRetreat;
    public ToolPortraitWidget portraitPrefabContWithExtraMoves;
    /// <summary>
    /// Effect prefabs spawned when each portrait sequence finishes.
    /// </summary>
    public ParticleSystem vfxPrefabContFromRetreat;
    public ParticleSystem vfxPrefabContWithExtraMoves;

    /// <summary>
    /// Instances made by BuildPortrait; they are compared by reference against mPortrait to tell
    /// which continue path is running.
    /// </summary>
    protected ToolPortraitWidget mPortraitContFromRetreat;
    protected ToolPortraitWidget mPortraitContWithExtraMoves;

    /// <summary>
    /// The 3x3 mask marks the four cells orthogonally next to its middle cell, with the middle and
    /// corners left at 0.
    /// </summary>
    protected TileMatchPattern mBlastPattern = new TileMatchPattern(new int[,] { { 0, 1, 0 }, { 1, 0, 1 }, { 0, 1, 0 } }, Game.MatchAward.BlastEnemyAutoKill, 1, 1);

    /// <summary>
    /// Delays the revive on the retreat path.
    /// </summary>
    private LbUtilTimer mTimerContinue = new LbUtilTimer();
    /// <summary>
    /// Node recorded by OnDeathBegin; null sends the retreat path back to idle.
    /// </summary>
    private GridTile mGridContinueFromRetreat;

    /// <summary>
    /// Effect instances kept after spawning.
    /// </summary>
    private ParticleSystem mVfxMonsterBeGone;
    private ParticleSystem mVfxBuyMoves;

    //---------------------------------------------------------------
    public override Game.ToolType GetToolType()
    {
        return Game.ToolType.ContinuePlay;
    }

    //---------------------------------------------------------------
    public void OnDeathBegin()
    {
        // With no linked actor, nothing is recorded and the field keeps its earlier value.
        Actor actor = GetLinkedActor();
        if (actor != null)
        {
            // remember position
            mGridContinueFromRetreat = actor.pathGridNodeCurrent;

            // free up the tile it's sitting upon so it's safe to be resurrected on top of it later
            GameControl.ActiveZone().ClearActorGridTileAssignment(actor);
        }
    }

    //---------------------------------------------------------------
    public void OnContinueWithExtraMoves()
    {
        // Only picks the portrait; the actual work waits for OnPortraitSequenceFinish.
        mPortrait = mPortraitContWithExtraMoves;
        OnStatusWaitingForPortrait();
    }

    //---------------------------------------------------------------
    public void OnContinueFromRetreat()
    {
        mPortrait = mPortraitContFromRetreat;
        OnStatusWaitingForPortrait();
    }

    //---------------------------------------------------------------
    public override void OnPortraitSequenceFinish()
    {
        Actor actor = GetLinkedActor();
        if (actor == null)
        {
            // Without an actor, no effects are spawned and the ability returns to idle.
            OnStatusIdle();
            return;
        }

        if (mPortrait == mPortraitContWithExtraMoves)
        {
            // attach vfx at move location and enforce scaling due to global board transform changes
            mVfxBuyMoves = GameControl.GameVFX().SpawnVFX(actor, MonoSingleton<UIController>.Instance.GetHud<InGameHud>().MoveLimitLabelTransform.position, vfxPrefabContWithExtraMoves);
            // A failed spawn returns null and is not rescaled.
            if (mVfxBuyMoves != null)
            {
                mVfxBuyMoves.transform.localScale = Vector3.one;
            }          
        }
        else if (mPortrait == mPortraitContFromRetreat)
        {
            if (mGridContinueFromRetreat == null)
            {
                OnStatusIdle();
            }
            else
            {
                // start timer to revive partway into VFX animation duration
                mTimerContinue.ResetTimer();
                mVfxMonsterBeGone = GameControl.GameVFX().AttachVFX(actor, vfxPrefabContFromRetreat);
                if (mVfxMonsterBeGone != null)
                {
                    // The revive fires 30 percent of the way into the effect: a 2 second effect
                    // gives a 0.6 second delay.
                    mTimerContinue.SetExpireDuration(0.3f * mVfxMonsterBeGone.duration);
                }
            }
        }
        // Update acts only in this status, so this hands the rest of the continue over to Update.
        OnStatusInProgress();
    }

    //---------------------------------------------------------------
    public override bool NotifyEvent(LbEventID eventID, LbEventData data)
    {
        // Adds nothing to the base handling.
        return base.NotifyEvent(eventID, data);
    }

    //---------------------------------------------------------------
    private void Start()
    {
        // Builds both portraits at start, before either continue path can pick one.
        BuildPortrait();
    }

    //---------------------------------------------------------------
    private void Update()
    {
        // Nothing happens outside InProgress.
        if (IsStatus(Status.InProgress) == true)
        {
            if (mPortrait == mPortraitContWithExtraMoves)
            {
                // Extra moves need no wait and go idle on the first update in progress.
                OnStatusIdle();
            }
            else if (mPortrait == mPortraitContFromRetreat)
            {
                if (mTimerContinue.IsTimerExpired() == true)
                {
                    Actor actor = GetLinkedActor();
                    if (actor != null)
                    {
                        // Revives on the node recorded in OnDeathBegin, whose tile assignment was
                        // cleared then.
                        actor.Revive(mGridContinueFromRetreat);
                    }
                    // Goes idle even without an actor, so the ability does not stay in progress.
                    OnStatusIdle();
                }
            }
        }
    }

    //---------------------------------------------------------------
    protected override void BuildPortrait()
    {
        // Each portrait is optional and built only when its prefab is set.
        if (portraitPrefabContFromRetreat != null)
        {
            GameObject go = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, portraitPrefabContFromRetreat.gameObject);
            if (go != null)
            {
                Vector3 pos = new Vector3(go.transform.localPosition.x,
                    go.transform.localPosition.y, -360);
                go.transform.localPosition = pos;
                mPortraitContFromRetreat = go.GetComponent<ToolPortraitWidget>();
                if (mPortraitContFromRetreat != null)
                {
                    // Hidden until its continue path picks it.
                    mPortraitContFromRetreat.Hide();
                }
            }
        }

        // Same steps for the extra-moves portrait.
        if (portraitPrefabContWithExtraMoves != null)
        {
            GameObject go = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, portraitPrefabContWithExtraMoves.gameObject);
            if (go != null)
            {
                Vector3 pos = new Vector3(go.transform.localPosition.x,
                    go.transform.localPosition.y, -360);
                go.transform.localPosition = pos;
                mPortraitContWithExtraMoves = go.GetComponent<ToolPortraitWidget>();
                if (mPortraitContWithExtraMoves != null)
                {
                    mPortraitContWithExtraMoves.Hide();
                }
            }
        }
    }

}
