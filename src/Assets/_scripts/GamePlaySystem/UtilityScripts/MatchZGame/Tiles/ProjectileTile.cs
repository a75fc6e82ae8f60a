/*
 * A pooled projectile tile that carries damage, a match award, launch overrides and an optional
 * target actor. Spawning resets its state machine and clears the overrides, shooter listener and
 * target, while despawning takes it out of play and hands it back to the board's projectile pool
 * instead of producing a replacement.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Tiles/Projectile Tile")]
public class ProjectileTile : GameTile
{
    [System.NonSerialized]
    public float mDamage;
    [System.NonSerialized]
    public Game.MatchAward mMatchAwardOnHit;
    [System.NonSerialized]
    public float mAccelOverride;         // the rate at which to accelerate to the target
    [System.NonSerialized]
    public float mSpeedOverride;         // the speed at which to launch before accelerating
    [System.NonSerialized]
    public float mTimeToTargetOverride;  // alternate way to set speed/accel override
    [System.NonSerialized]
    public ILbEventListener mShooterListener;

    protected Actor mTarget = null;
    
    public override Tile DespawnTile()
    {
        PutOutOfPlay(true);

        GameControl.Board().ReleasePooledProjectile(this);

        // don't respawn this tile
        return null;
    }

    public void SetTarget(Actor target)
    {
        mTarget = target;
    }

    /// <summary>
    /// Forgets a target once it is no longer alive, so this and later calls return null.
    /// </summary>
    public Actor GetTarget()
    {
        if (mTarget != null)
        {
            if (mTarget.IsAlive())
            {
                return mTarget;
            }
            else
            {
                mTarget = null;
            }
        }

        return null;
    }

    public void ClearTarget()
    {
        mTarget = null;
    }

    public override string ToString()
    {
        return string.Format("ProjectileTile");
    }
    
    /// <summary>
    /// Instances are reused from the pool, so per-shot fields are cleared here, while mDamage and
    /// mMatchAwardOnHit keep their previous values.
    /// </summary>
    public override void OnSpawned()
    {
        base.OnSpawned();

        if (mStateMachine != null)
        {
            mStateMachine.ResetCurrentState();
        }
        
        this.mAccelOverride = 0f;
        this.mSpeedOverride = 0f;
        this.mTimeToTargetOverride = 0f;
        this.mShooterListener = null;

        this.ClearTarget();
    }

    /// <summary>
    /// Does not call the base version; old effects are detached before the Spawned effect fires, so
    /// the new effect is not removed.
    /// </summary>
    public override void OnChangedType()
    {
        mVFXGroupFilter = GameCollectionVFX.GroupFilter.ProjectileTiles;
        GameControl.GameVFX().DetachAllVFX(this);
        
        GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Spawned);
    }
    
    public override void Awake()
    {
        base.Awake();
    }
}
