/*
 * Projectile states share a base that finds and caches the owning ProjectileTile and holds a
 * velocity interpolator. Idle waits until the projectile is flagged as moving. MoveToPos steers
 * toward a fixed goal or a live target, either in a set time or by speeding up to a speed. On
 * arrival it notifies any shooter listener and queues ProjectileArrived. Hit kills any target,
 * triggers the projectile's match award at the hit grid tile, queues Exit and despawns the
 * projectile on exit.
 */
using UnityEngine;

public class ProjectileStateBase : GameTileStateBase
{
    ProjectileTile parentProjectile;
    
    // tile movement interp
    protected LbInterp mInterpVel = new LbInterp(LbInterp.eType.kITLinear, 0f, 0.025f);

    public ProjectileStateBase() : base() { }

    public ProjectileTile GetProjectile()
    {
        // The parent lookup happens only while the cache is empty. Initialization calls this first
        // so later states reuse the result.
        if (parentProjectile == null)
        {
            parentProjectile = NGUITools.FindInParents<ProjectileTile>(mParentMachine.gameObject);
        }

        return parentProjectile;
    }

    override public void OnStateInitialize()
    {
        GetProjectile();
        base.OnStateInitialize();
    }
}


public class ProjectileStateIdle : ProjectileStateBase
{
    public ProjectileStateIdle() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    override public void OnStateUpdate()
    {
        ProjectileTile pt = GetProjectile();

        if (pt.isMoving)
        {
            OnMoveToPos(pt);
        }
    }
}

public class ProjectileStateMoveToPos : ProjectileStateBase
{
    protected bool mPosChanging;
    protected float mCrntVel;
    protected float mDesiredVel;
    protected LbInterp mInterpPos = new LbInterp(LbInterp.eType.kITLinear, 1f, 0.025f);
    protected Vector3 mMoveToPos = new Vector3();
    protected Vector3 mResult = new Vector3();


    public ProjectileStateMoveToPos() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        ProjectileTile pt = GetProjectile();

        // A positive time override moves the projectile over that duration. Otherwise its velocity
        // ramps from zero by mAccelOverride toward the chosen speed.
        if (pt.mTimeToTargetOverride > 0f)
        {
            mInterpPos.Set(LbInterp.eType.kITTime, pt.mTimeToTargetOverride, 0.033f);
        }
        else
        {
            mInterpVel.Set(LbInterp.eType.kITLinear, pt.mAccelOverride, 0.025f);

            mCrntVel = 0f;
            // A speed override of zero or less falls back to the board's ProjectileSpeed.
            mDesiredVel = (pt.mSpeedOverride > 0f) ? pt.mSpeedOverride : GameControl.Board().ProjectileSpeed;
        }

        mMoveToPos = pt.mWorldPosGoal;
        pt.isMoving = true;
    }

    override public void OnStateUpdate()
    {
        ProjectileTile pt = GetProjectile();
        Actor target = pt.GetTarget();

        // With a live target the goal follows its current position each frame. Without one the
        // goal stays at the entry position.
        if (target != null)
            mMoveToPos = target.GetPosition();            

        if (pt.mTimeToTargetOverride > 0f)
        {
            mPosChanging = mInterpPos.AsVector(pt.mXform.position, mMoveToPos, Time.deltaTime, out mResult);
        }
        else
        {
            // Velocity is stepped toward the desired speed first, and that velocity is then fed
            // into the position interpolator for this frame.
            mInterpVel.AsFloat(mCrntVel, mDesiredVel, Time.deltaTime, out mCrntVel);
            mInterpPos.Set(LbInterp.eType.kITLinear, mCrntVel, 0.025f);

            mPosChanging = mInterpPos.AsVector(pt.mXform.position, mMoveToPos, Time.deltaTime, out mResult);
        }

        pt.SetWorldPositionTemporary(mResult);

        // The interpolator reports no change once the position reaches the goal, which ends the
        // move.
        if (!mPosChanging)
        {
            pt.isMoving = false;

            if (pt.mShooterListener != null)
            {
                // The arrival position is written into the shared event data buffer before the
                // listener is notified.
                LbEventSys.msDataBuffer.mvParam = pt.mXform.position;
                pt.mShooterListener.NotifyEvent(LbEventID.ProjectileArrived, LbEventSys.msDataBuffer);
            }

            QueueInternalEvent(LbEventID.ProjectileArrived);
        }
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }
}


public class ProjectileStateHit : ProjectileStateBase
{
    public ProjectileStateHit() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        GridTile gt = null;

        ProjectileTile pt = GetProjectile();

        // if blowing up an actor - grab the actor grid node before killing it and use that
        // as the blast epicenter
        if (pt.GetTarget() != null)
        {
            // The actor's current grid node is read before the actor is killed and is used as the
            // blast centre.
            gt = pt.GetTarget().pathGridNodeCurrent;
            pt.GetTarget().Kill();
            pt.ClearTarget();
        }
        else
            gt = GameControl.Board().GetGridTileAtWorldPos(pt.mXform.position);
        
        // A match is triggered only if a grid tile was found and the projectile has an award other
        // than None.
        if (gt != null)
            if (pt.mMatchAwardOnHit != Game.MatchAward.None)
                GameControl.Board().TriggerMatchAtGPos(gt, gt.mGPos, pt.mMatchAwardOnHit, Tile.MotionType.Unspecified, 0f);

        QueueInternalEvent(LbEventID.Exit);
    }

    override public void OnStateUpdate()
    {
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        ProjectileTile pt = GetProjectile();
        pt.DespawnTile();
    }
}
