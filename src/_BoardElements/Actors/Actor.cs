/*
 * Base MonoBehaviour for anything standing on the game board. It holds tuning data, health,
 * turn-based action points, facing, target and grid path state. Awake builds the child model,
 * animator, sequencer, state machine and attachment. The spawn callbacks reset that state, and
 * Update ticks animation, rotation and board visibility every frame. Movement runs through two
 * interpolators toward goal positions and rotations, and SetPosition keeps bounds and zone grid
 * assignment in step. The static scratch vectors msPos, msPosResult and msAngleResult are shared
 * by every actor and overwritten on each call, so results must be used at once. Health changes and
 * other events go to the optional state machine first, and built-in reactions are the fallback.
 */
using System;
using UnityEngine;

//////////////////////////////////////////////////////////////////////
// Base class for all actors that live on the game board
//////////////////////////////////////////////////////////////////////
public class Actor : MonoBehaviour, ILbEventListener
{
    public enum Type
    {
        UNTYPED,
        Enemy,
        Hero
    };

    /// <summary>
    /// Forward has no case in GoalRotationByFacing, so it resolves to Quaternion.identity rather
    /// than a board rotation.
    /// </summary>
    public enum Facing
    {
        Forward,
        Left,
        Right,
        Up,
        Down
    };

    public enum Mood
    {
        UNSPECIFIED,
        Wander,
        Aggressive,
        Flee,
        Passive
    };
    // const //////////////////////////////////////////////////////////
    public const   float mcMoveDeltaMin     = 0.005f;
    public const int mcNumMoods     = 4;
    // static //////////////////////////////////////////////////////////
    public static Quaternion    msDefaultActorLeft      = Quaternion.Euler(0.0f, 0.0f, 90.0f);
    /// <summary>
    /// Z-axis rotations that GoalRotationByFacing returns when mUseCenterOfMass is set; otherwise
    /// it uses the board's mActor* rotations instead.
    /// </summary>
    public static Quaternion    msDefaultActorRight     = Quaternion.Euler(0.0f, 0.0f, -90.0f);
    public static Quaternion    msDefaultActorUp        = Quaternion.Euler(0.0f, 0.0f, 0.0f);
    public static Quaternion    msDefaultActorDown      = Quaternion.Euler(0.0f, 0.0f, 180.0f);
    /// <summary>
    /// Capacity of each actor's mPathFollowing, read once when the field initializer runs, so a
    /// change affects only actors constructed afterwards.
    /// </summary>
    public static int           msMaxPathCount          = 40;
    /// <summary>
    /// Shared by all actors as per-call scratch; Vector3 and Quaternion are structs, so returned
    /// values are copies, but the statics themselves are overwritten by the next call on any actor.
    /// </summary>
    protected static Vector3    msPos                   = new Vector3();
    protected static Vector3    msPosResult             = new Vector3();
    protected static Quaternion msAngleResult           = new Quaternion();
    // game params data ////////////////////////////////////////////
    public int                  mHealthMax;                 /// max health
    /// <summary>
    /// Copied into mMood by the base ChooseCurrentMood during OnSpawnedComplete.
    /// </summary>
    public Actor.Mood           mMoodDefault;               /// mood when not attacking
    public float                mDamageAttack;              /// damage inflicted when attacking
    /// <summary>
    /// Base movement speed, applied by ResetMovement and returned by the base GetMovementSpeed for
    /// every mood.
    /// </summary>
    public float                mSpeedMove;                 /// walking
    public float                mSpeedJog;
    public float                mSpeedRun;
    /// <summary>
    /// ValidateActorData raises this to at least 1.
    /// </summary>
    public int                  mGridCellsPerMove;          /// how many cells this actors travels each move
/// <summary>
/// Selects the pivot mode: graph positions come from the node in this mode, bounds are centred on
/// the position instead of raised by half their height, and the static rotations are used.
/// </summary>
public bool mUseCenterOfMass;
public bool mUseHealthBarUI;
public bool mUseDefaultBounds;              /// Don't calculate bounds at runtime. (Easier to setup in editor.)
/// <summary>
/// ValidateActorData raises this to at least 0.5 seconds; ResetAttackParams overwrites it.
/// </summary>
public float                mRealTimeAttackTimer;       /// seconds
public int                  mTurnBasedAttackTimer;
/// <summary>
/// Handed to mTurnTracker.Init by ResetBehaviors.
/// </summary>
public int                  mTurnBasedMoveTimer;
// sounds and effects //////////////////////////////////////
public string               strCueSpawn;            /// sound cue when spawned
/// <summary>
/// Played through PlaySoundFX, which skips a null or empty cue.
/// </summary>
public string               strCueImpact;           /// sound cue when damaged
public string               strCueDeath;            /// sound cue when killed
public string               strCueMove;             /// sound cue when moving
/// <summary>
/// Death and spawner effects fall back to generic GameCollectionVFX effects when their prefab is
/// missing; the created effect has no fallback and is simply skipped.
/// </summary>
public ParticleSystem       vfxPrefabCreated;       /// effect when spawn completes
public ParticleSystem       vfxPrefabSpawned;       /// effect when appearing from a spawner
public ParticleSystem       vfxPrefabDeath;         /// effect when dying
/// <summary>
/// When set, SetupStateMachine instantiates it and parents it under this actor; when null, an
/// LbStateMachine on this GameObject is used if present.
/// </summary>
public LbStateMachine       stateMachinePrefab;     /// optional state machine to instantiate
/// <summary>
/// Instantiated only when mAttachmentLocator is already non-null at the time SetupAttachments runs
/// during Awake.
/// </summary>
public AttachmentTile       attachmentPrefab;       /// optional attachment
/// <summary>
/// Added as a child by SetupModel; its Animator receives mControllerPrefab.
/// </summary>
public GameObject           mBaseModelPrefab;       /// model to add as a child
public RuntimeAnimatorController
                            mControllerPrefab;      /// animator controller for the model
public Actor.Type           type;                   /// type of actor
/// <summary>
/// Set from mMoodDefault by ChooseCurrentMood; GetMovementSpeed() passes it to the mood overload.
/// </summary>
[System.NonSerialized]
public Actor.Mood           mMood;                  /// current mood
/// <summary>
/// Decides matching: Matches_ALL and simple types are direct, Matches_Adjacent is indirect, and
/// Matches_NONE never matches.
/// </summary>
[System.NonSerialized]
public Tile.MatchType       mActorMatchType;
[System.NonSerialized]
public BoardZone.ZoneID     mZoneID;                /// in which zone was ater spawned
/// <summary>
/// Cleared by ResetBehaviors, by ClearTarget, and lazily by HaveTarget once the target is no longer
/// alive.
/// </summary>
[System.NonSerialized]
public Actor                mTargetActor;           /// current actor target
/// <summary>
/// ChangeHealth keeps this within 0..mHealthMax; it stays 0 until ResetHealth copies mHealthMax in.
/// </summary>
protected int               mHealthCurrent = 0;         /// current health
/// <summary>
/// Normally changed through onGameBoard so the enter and exit callbacks fire; ResetProperties
/// clears it directly, and no callback runs then.
/// </summary>
protected bool              mOnGameBoard                    = false;    /// is it currently inside the visible board?
protected bool              mIsMoving                       = false;
protected bool              mIsRunning                      = false;
protected bool              mIsTakingDamage                 = false;
protected bool              mIsInLimbo                      = false;
// components ////////////////////////////////////////////
[System.NonSerialized]
public Transform            mXform;                 /// this transform
/// <summary>
/// Tile the zone has assigned this actor to; null means it is not on the grid, which is what
/// IsOnGameBoard tests.
/// </summary>
[System.NonSerialized]
public GridTile             mCurrentGridPathNode;   /// Grid Tile is where actor is currently
[System.NonSerialized]
public PathNode             mSpawnedAtPathNode;     /// spawn point
/// <summary>
/// Planned tiles with the next tile at the front; pathGridNodeNext pops a tile once the actor is
/// aligned with it.
/// </summary>
[System.NonSerialized]
public LbSearchSolution<GridTile>
                            mPathFollowing          /// solution we calculate
                                                    = new LbSearchSolution<GridTile>(Actor.msMaxPathCount);
/// <summary>
/// Final target tile, used when the path list is empty and compared with the target's tile by
/// HasTargetMoved.
/// </summary>
[System.NonSerialized]
public GridTile             mDestinationGridPathNode;/// grid tile we move towards
/// <summary>
/// Read by GoalRotationByFacing, so changing it steers the rotation each Update.
/// </summary>
protected Actor.Facing      mFacing                 /// hmm that sounds odd, doesn't it?
                                                    = Facing.Forward;
// other ///////////////////////////////////////////////////
[System.NonSerialized]
public int                  mInternalID;            /// actor's id from the object pool
public float                mScoreMultiplier        = 1.0f;
/// <summary>
/// The speed of 0.1 is replaced by SetMovementSpeed; mcMoveDeltaMin is the distance below which the
/// interpolation counts as arrived.
/// </summary>
protected LbInterp          mInterpPos              /// posistion interpolator
                                                    = new LbInterp(LbInterp.eType.kITLinear, 0.1f, mcMoveDeltaMin);
/// <summary>
/// Rotation interpolator with a fixed rate and a very small finish threshold.
/// </summary>
protected LbInterp          mInterpLook             /// angle rotation interpolator
                                                    = new LbInterp(LbInterp.eType.kITLinear, 10.0f, 0.00001f);
/// <summary>
/// Both SetGoalMoveTo overloads force z to 0 so movement stays in the board plane.
/// </summary>
protected Vector3           mGoalPosMoveTo;         /// where we go next
protected Quaternion        mGoalAngleRotTo;        /// where we rotate towards
[System.NonSerialized]
public GameAnimSequencer    mAnimSequencer;         /// animation sequencer
[System.NonSerialized]
public Bounds               mBoundsInteract;        /// interaction bounds
[System.NonSerialized]
public Bounds               mBounds                 /// world bounds
                                                    = new Bounds();
/// <summary>
/// Filled by GameCollection.CalculateWidgetCorners; corners 0 and 2 are passed to SetMinMax as the
/// min and max.
/// </summary>
protected Vector3[]         mSpriteCorners          = new Vector3[4];
protected GameObject        mModelPrefab            = null;
protected Transform         mAttachmentLocator      = null;
protected AttachmentTile    mAttachment             = null;
protected Animator          mAnimator               = null;
protected UISprite          mSprite                 = null;
protected LbStateMachine    mStateMachine           = null;
protected Renderer          mRenderer               = null;
// attacking stuff /////////////////////////////////////////
protected Vector3           mTargetMePos;           /// where other actors goes to attack me
/// <summary>
/// Holds action points and the per-turn action status used by the turn-based methods.
/// </summary>
protected ActionTracker     mTurnTracker            = new ActionTracker();
/// <summary>
/// Writing here bypasses ChangeHealth, so there is no clamping and no death or damage event.
/// </summary>
public int currentHealth { 
    get { return mHealthCurrent; }
    set { mHealthCurrent = value; }
}
public int currentActionPoints {
    get { return mTurnTracker.currentActionPoints; }
    set { mTurnTracker.currentActionPoints = value; }
}
public Actor.Facing facing {
    get { return mFacing; }
    set { mFacing = value; }
}
public virtual bool moving {
    get { return mIsMoving; }
    set { mIsMoving = value; }
}
public bool running {
    get { return mIsRunning; }
    set { mIsRunning = value; }
}
public bool takingDamage {
    get { return mIsTakingDamage; }
    set { mIsTakingDamage = value; }
}
/// <summary>
/// Entering limbo removes the actor from its zone grid tile; leaving limbo does not put it back.
/// </summary>
public bool inLimbo {
    get { return mIsInLimbo; }
    set {
        mIsInLimbo = value;
        if (mIsInLimbo) {
            GameControl.ActiveZone().ClearActorGridTileAssignment(this);
        }
    }
}
/// <summary>
/// Callbacks fire only on a real change and run before the field is updated, so during
/// OnEnteredGameBoard this property still reads false.
/// </summary>
public bool onGameBoard {
    get { return mOnGameBoard; }
    set { 
        if (value != mOnGameBoard) {
            if (mOnGameBoard) {
                OnExitedGameBoard();
            } else {
                OnEnteredGameBoard();
            }
        }
        mOnGameBoard = value; 
    }
}
        
/// where this actor was spawned
public PathNode pathNodeSpawned {
    get { return mSpawnedAtPathNode; }
    set { mSpawnedAtPathNode = value; }
}
/// which Grid Tile were in
public GridTile pathGridNodeCurrent {
    get { return mCurrentGridPathNode; }
    set { mCurrentGridPathNode = value; }
}
/// which Grid Tile are next?
public GridTile pathGridNodeNext
{
    // Has a side effect: a reached front tile is popped. Example: path [A,B], current tile A and
    // aligned with A, so A is popped and B is returned. With no path, the destination is returned
    // unless the actor is already aligned with it; a null destination counts as aligned, so the
    // result is null.
    get {
        GridTile nextTile = null;
        /// handle simple goals
        if (mPathFollowing == null || mPathFollowing.Count == 0) {
            if (!IsAlignedWithGridPathNode(mDestinationGridPathNode)) {
                nextTile = mDestinationGridPathNode;
            }
        } else {
            /// peek at the next available path cell
            nextTile = mPathFollowing.Peek();
            if (nextTile != null && nextTile == mCurrentGridPathNode &&
                    IsAlignedWithGridPathNode(mCurrentGridPathNode)) {
                mPathFollowing.Pop();
                nextTile = mPathFollowing.Count > 0 ? mPathFollowing.Peek() : mDestinationGridPathNode;
            }
        }
        return nextTile;
    }
    set {
    }
}
/// which Grid tile we in eventually will end up
public GridTile pathGridNodeDestination {
    get { return mDestinationGridPathNode; }
    set { mDestinationGridPathNode = value; }
}
//////////////////////////////////////////////////////////////////////
public virtual void EnableActor(bool isEnabled=true)
{
    // Runs before the resets so the zone releases the tile while the actor still refers to it.
    if (!isEnabled) {
        GameControl.ActiveZone().ClearActorGridTileAssignment(this);        
    }
    ResetProperties();
    ResetStateMachine();
    ResetMovement();
    // Set directly, because ResetProperties just cleared it and going through the inLimbo setter
    // would ask the zone to clear the tile a second time.
    mIsInLimbo = !isEnabled;
    gameObject.SetActive(isEnabled);
}
//////////////////////////////////////////////////////////////////////
public void ResetProperties()
{
    // Does not touch mXform or the movement goals; ResetMovement covers those.
    ResetHealth();
    mTurnTracker.currentActionPoints = 0;
    mFacing = Actor.Facing.Forward;
    mIsRunning = false;
    mIsTakingDamage = false;
    mOnGameBoard = false;
    mIsInLimbo = false;
    if (mSprite != null) {
        mSprite.alpha = 1;
    }
}
//////////////////////////////////////////////////////////////////////
public void ResetStateMachine()
{
    // Initialises only if needed, then returns to the machine's current-state reset.
    if (mStateMachine != null) {
        if (mStateMachine.mIsInitialized == false) {
            mStateMachine.InitStateMachine();
        }
        mStateMachine.ResetCurrentState();
    }
}
//////////////////////////////////////////////////////////////////////
public void CalculateBounds()
{
    // mBounds comes from the model renderer if there is one, else from the sprite corners, else
    // from the default grid bounds moved to the actor.
    Bounds container = GameControl.ZoneManager().mDefaultGridBounds;
    if (mRenderer != null) {
        mBounds.SetMinMax(mRenderer.bounds.min, mRenderer.bounds.max);
    } else if (mSprite != null) {
        GameCollection.CalculateWidgetCorners(mSprite, 
                                              ref mSpriteCorners[0], 
                                              ref mSpriteCorners[1], 
                                              ref mSpriteCorners[2], 
                                              ref mSpriteCorners[3]);
        mBounds.SetMinMax(mSpriteCorners[0], 
                          mSpriteCorners[2]);
    } else {
        // Bounds is a struct, so this copies the default bounds before recentring. Without center
        // of mass the box sits on the pivot: position (3,2) with height 1 gives centre (3,2.5).
        mBounds = GameControl.ZoneManager().mDefaultGridBounds;
        if (mUseCenterOfMass) {
            mBounds.center = new Vector3(mXform.position.x,
                                         mXform.position.y,
                                         0.0f);
        } else {
            mBounds.center = new Vector3(mXform.position.x,
                                         mXform.position.y + (0.5f * mBounds.size.y),
                                         0.0f);
        }
    }
    // Interaction bounds are capped at the grid cell size. Example: a 2x1 model in a 1x1 cell gets
    // extents (0.5,0.5) instead of the model's bounds.
    if (mBounds.size.x > container.size.x ||
        mBounds.size.y > container.size.y) {
        mBoundsInteract.extents = container.extents;
        if (mUseCenterOfMass) {
            mBoundsInteract.center = new Vector3(mXform.position.x,
                                                 mXform.position.y,
                                                 0.0f);
        } else {
            mBoundsInteract.center = new Vector3(mXform.position.x,
                                                 mXform.position.y + (0.5f * mBoundsInteract.size.y),
                                                 0.0f);
        }
    } else {
        // Bounds is a struct, so this takes a copy and later edits to mBounds do not carry over.
        mBoundsInteract = mBounds;
    }
}
//////////////////////////////////////////////////////////////////////
public bool IsInsideBoardPanel()
{
    // With no active zone or panel the actor counts as visible, so onGameBoard will turn true.
    BoardZone zone = GameControl.ActiveZone();
    if (zone == null) { 
        return true; 
    }
    BoardPanelWidget board = zone.GetUIPanelWidget();
    if (board == null) { 
        return true; 
    }
    // Tests the local position, so the result depends on the actor's parent sharing the panel's
    // space.
    bool hit = board.IsPointVisible(mXform.localPosition);
    return hit;
}
//////////////////////////////////////////////////////////////////////
public UISprite GetSprite()
{
    // Lazy lookup in case Awake found no UISprite.
    if (mSprite == null) {
        mSprite = GetComponent<UISprite>();
    }
    return mSprite;
}
//////////////////////////////////////////////////////////////////////
public void SetSpriteImage(UIAtlas     atlasInUse, string atlasImageName, 
                           Game.SpriteDepth depth = Game.SpriteDepth.ActorDepth)
{
    UISprite sprite = GetSprite();
    if (sprite != null) {
        // Reassigns the atlas only when it differs.
        if (sprite.atlas != atlasInUse) {
            sprite.atlas = atlasInUse;
        }
        sprite.spriteName = atlasImageName;
        // The depth enum value is used directly as the widget draw depth.
        sprite.depth = (int)depth;
        sprite.MakePixelPerfect();
    }
}
//////////////////////////////////////////////////////////////////////
public bool HasModel()
{
    // True only when SetupModel found both an Animator and a Renderer, and only then does
    // UpdateRotationGoal rotate the actor.
    return (mRenderer != null);
}
//////////////////////////////////////////////////////////////////////
public virtual void EnableRendering(bool isEnabled=true)
{
    if (mRenderer != null) { mRenderer.enabled = isEnabled; }
}
//////////////////////////////////////////////////////////////////////
public Animator GetAnimator()
{
    if (mAnimator == null) {
        mAnimator = GetComponent<Animator>();
    }
    return mAnimator;
}
//////////////////////////////////////////////////////////////////////
public void UpdateAnimSequencer()
{
    if (mAnimSequencer != null) {
        mAnimSequencer.OnUpdate();
    }
}
//////////////////////////////////////////////////////////////////////
public void PlayLegacyAnim(string animName, AnimationBlendMode mode = AnimationBlendMode.Blend)
{
    /// DIRTY
    if (GetComponent<Animation>() != null) {
        // Does nothing when no state of that name exists on the Animation component.
        AnimationState anim = GetComponent<Animation>()[animName];
        if (anim != null) {
            anim.blendMode = mode;
            GetComponent<Animation>().Play(animName);
        }
    }
}
//////////////////////////////////////////////////////////////////////
public void StopLegacyAnim(string animName)
{
    /// DIRTY
    if (GetComponent<Animation>() != null) {
        GetComponent<Animation>().Stop(animName);
    }
}
//////////////////////////////////////////////////////////////////////
public bool IsLegacyAnimPlaying(string animName)
{
    /// DIRTY
    if (GetComponent<Animation>() != null) {
        return GetComponent<Animation>().IsPlaying(animName);
    }
    return false;
}
//////////////////////////////////////////////////////////////////////
public void PlaySoundFX(string cue)
{
    // Null or empty cues are skipped so optional sound fields can stay blank.
    if (!string.IsNullOrEmpty(cue)) {
        AppConfig.Instance.AudioSystem.Play(cue, false);
    }
}
//////////////////////////////////////////////////////////////////////
public virtual void PlayVFX(ParticleSystem vfxToPlay)
{
}
//////////////////////////////////////////////////////////////////////
public virtual void StopVFX(ParticleSystem vfxToStop)
{
}
//////////////////////////////////////////////////////////////////////
public virtual void StopAllVFX()
{
}
//////////////////////////////////////////////////////////////////////
public void ResetBehaviors()
{
    // Restarts the turn tracker from mTurnBasedMoveTimer and drops any target.
    mTurnTracker.Init(mTurnBasedMoveTimer, 0);
    ClearTarget();
}
//////////////////////////////////////////////////////////////////////
public virtual void ChooseCurrentMood()
{
    mMood = mMoodDefault;
}
//////////////////////////////////////////////////////////////////////
public bool IsDirectlyMatchable()
{
    // Matches_ALL is always direct and Matches_NONE never; any other type is left to
    // Tile.IsTypeSimpleMatchable.
    if (mActorMatchType == Tile.MatchType.Matches_ALL) {
        return true;
    }
    if (mActorMatchType == Tile.MatchType.Matches_NONE) {
        return false;
    }
    return Tile.IsTypeSimpleMatchable(mActorMatchType);
}
//////////////////////////////////////////////////////////////////////
/// handles 'matches adjacent'  
public bool IsIndirectlyMatchable()
{
    return (mActorMatchType == Tile.MatchType.Matches_Adjacent);
}
//////////////////////////////////////////////////////////////////////
/// y/n if we matches a specific type
public bool Matches(Tile.MatchType type)
{
    // Example: an actor with a simple type such as red matches a red query or a Matches_ALL query.
    // A Matches_ALL actor matches only a Matches_ALL query. A Matches_Adjacent actor matches only
    // a Matches_Adjacent query.
    if (IsDirectlyMatchable()) {
        return (type == mActorMatchType || type == Tile.MatchType.Matches_ALL);
    } else if (IsIndirectlyMatchable()) {
        return (type == Tile.MatchType.Matches_Adjacent);
    }
    return false;
}
//////////////////////////////////////////////////////////////////////
/// y/n if we we match with a tile
public virtual bool Matches(Tile queryTile)
{
    // Indirectly matchable actors fall through to false here, whatever the tile.
    if (IsDirectlyMatchable()) {
        return Matches(queryTile.mTileMatchType);
    }
    return false;
}

//////////////////////////////////////////////////////////////////////
////   TURN-BASED STUFF  
//////////////////////////////////////////////////////////////////////
public void AwardActionPoint(bool GiveFullAward=false)
{
    mTurnTracker.AwardActionPoint(GiveFullAward);
}
//////////////////////////////////////////////////////////////////////
public void ResetActionPoints()
{
    mTurnTracker.ResetActionStatus();
}
//////////////////////////////////////////////////////////////////////
public bool CanTakeAction()
{
    // A running actor skips the turn tracker and may always act.
    if (mIsRunning) {
        return true;
    }
    return mTurnTracker.CanTakeAction();
}
//////////////////////////////////////////////////////////////////////
public void MarkHasTakenAction()
{
    mTurnTracker.MarkHasTakenAction();
}
//////////////////////////////////////////////////////////////////////
public virtual int TurnsTillNextAction()
{
    return 0;
}

//////////////////////////////////////////////////////////////////////
////   HEALTH
//////////////////////////////////////////////////////////////////////
public bool IsAlive()
{
    // An inactive GameObject counts as dead whatever its health.
    if (!gameObject.activeInHierarchy) {
        return false;
    }
    return (mHealthCurrent > 0.0f);
}
//////////////////////////////////////////////////////////////////////
public void Kill()
{
    // Goes through ChangeHealth so the death events fire; if health is already 0 the delta is 0
    // and nothing is broadcast.
    ChangeHealth(-mHealthCurrent);
}
//////////////////////////////////////////////////////////////////////
public virtual void Revive(GridTile gridReviveAt=null)
{
}
//////////////////////////////////////////////////////////////////////
public void ResetHealth()
{
    mHealthCurrent = mHealthMax;
}
//////////////////////////////////////////////////////////////////////
/// applies damage to me, relays health updates, returns change in health
public virtual int ChangeHealth(int delta)
{
    // Example with max 10 and health 5: delta -7 clamps to 0, broadcasts ActorDeath and returns
    // -5. Delta -2 gives 3 and takes the damaged branch. Any call that starts and ends above zero
    // takes that branch, including a heal. Starting at 0 raises no event.
    int healthStart = mHealthCurrent;
    mHealthCurrent += delta;
    mHealthCurrent = Mathf.Clamp(mHealthCurrent, 0, mHealthMax);
    /// relay the delta
    if (healthStart > 0 && mHealthCurrent == 0) {
        GameEventSys.evtActor.Broadcast(LbEventID.ActorDeath, this);
        // High priority clears the machine's pending transitions before delivery.
        SendToStateMachine(LbEventID.ActorDeath, GameEventSys.evtActor, true);
    } else if (healthStart > 0 && mHealthCurrent > 0) {
        // OnDamaged runs only when no state machine handled the event, including when there is no
        // machine at all.
        if (SendToStateMachine(LbEventID.ActorDamaged, GameEventSys.evtActor, true) == false) {
            OnDamaged();
        }
    }
    return (mHealthCurrent - healthStart);
}
/// handle a custom matching business rule
public virtual int ApplyMatchDamage(Game.MatchAward award, Tile.MatchType matchTypeOfAward)
{
    return 0;
}
public virtual void CopyActorSettings(Actor otherActor)
{
}
//////////////////////////////////////////////////////////////////////
public bool ChangeStateTo(string stateName)
{
    // Returns false when there is no state machine.
    if (mStateMachine != null) {
        return mStateMachine.ChangeStateTo(stateName);
    }
    return false;
}
//////////////////////////////////////////////////////////////////////
public virtual bool IsMoving() { return mIsMoving; }
//////////////////////////////////////////////////////////////////////
public virtual bool CanMove() { return false; }
//////////////////////////////////////////////////////////////////////
public bool IsStandingOnGridTile(GridTile grid)
{
    return (mCurrentGridPathNode == grid);
}
//////////////////////////////////////////////////////////////////////
public Vector3 PositionAdjustDepth(Vector3 position)
{
    // Returns a copy of the shared scratch vector with z flattened to 0.
    msPos.Set(position.x, position.y, 0.0f);
    return msPos;
}
//////////////////////////////////////////////////////////////////////
public Vector3 LocalPositionAdjustDepth(Vector3 position)
{
    // Pushes the transform's local z to -75, keeping local x and y, and returns the new local
    // position.
    msPos.Set(mXform.localPosition.x, mXform.localPosition.y, 
              -75.0f);
    mXform.localPosition = msPos;
    return msPos;
}
//////////////////////////////////////////////////////////////////////
public void SetPosition(Vector3 position)
{
    // World x and y go in first with z 0, then local z is forced to -75 so depth is set in parent
    // space. Bounds and zone tile assignment are refreshed on every call, including each movement
    // frame.
    msPos.Set(position.x, position.y, 0.0f);
    mXform.position = msPos;
    msPos.Set(mXform.localPosition.x, mXform.localPosition.y, 
              -75.0f);
    mXform.localPosition = msPos;
    CalculateBounds();
    GameControl.ActiveZone().UpdateActorGridTileAssignment(this);

}
//////////////////////////////////////////////////////////////////////
public void SetPosition(PathNode node)
{
    // Replaces the shared scratch vector with the node's graph position for the current pivot
    // mode.
    msPos = node.GetGraphPosition(mUseCenterOfMass);
    msPos.z = 0.0f;
    mXform.position = msPos;
    msPos.Set(mXform.localPosition.x, mXform.localPosition.y, 
              -75.0f);
    mXform.localPosition = msPos;
    CalculateBounds();
    // Unlike the Vector3 overload, this assigns the node directly instead of letting the zone
    // derive the tile from the position.
    GameControl.ActiveZone().AssignActorToPathNode(this, node);
}
//////////////////////////////////////////////////////////////////////
public Vector3 GetPosition()
{
    return mXform.position;
}
//////////////////////////////////////////////////////////////////////
/// must be called each move
public bool SetGoalMoveTo(Vector3 pos)
{
    // Marks the actor as moving, which the PathNode overload does not do.
    mGoalPosMoveTo.Set(pos.x, pos.y, 0.0f);
    mIsMoving = true;
    return true;
}
//////////////////////////////////////////////////////////////////////
/// must be called each move 
public bool SetGoalMoveTo(PathNode node)
{
    // A null node leaves the previous goal untouched and returns false.
    if (node != null) {
        mGoalPosMoveTo = node.GetGraphPosition(mUseCenterOfMass);
        mGoalPosMoveTo.z = 0.0f;
        return true;
    }
    return false;
}
//////////////////////////////////////////////////////////////////////
public void SetGoalRotateTo(Quaternion rot)
{
    mGoalAngleRotTo = rot;
}
//////////////////////////////////////////////////////////////////////
public Quaternion GoalRotationByFacing()
{
    // The pivot mode picks between the static Z rotations and the board's own facing rotations.
    switch (mFacing) {
        case Actor.Facing.Left: {
            return (mUseCenterOfMass) ? msDefaultActorLeft :
                                        GameControl.Board().mActorLeft;
        };
        case Actor.Facing.Right: {
            return (mUseCenterOfMass) ? msDefaultActorRight :
                                        GameControl.Board().mActorRight;
        };
        case Actor.Facing.Up: {
            return (mUseCenterOfMass) ? msDefaultActorUp :
                                        GameControl.Board().mActorUp;
        };
        case Actor.Facing.Down: {
            return (mUseCenterOfMass) ? msDefaultActorDown :
                                        GameControl.Board().mActorDown;
        };
    }
    return Quaternion.identity;
}
//////////////////////////////////////////////////////////////////////
public void ResetMovement()
{
    // The goal is set to the current position so the next interpolation step has no distance to
    // cover; the planned path and destination are also cleared.
    mFacing = Actor.Facing.Forward;
    mIsMoving = false;
    SetMovementSpeed(mSpeedMove);
    SetGoalMoveTo(mXform.position);
    SetGoalRotateTo(Quaternion.identity);
    StopPathFollowing();
}
//////////////////////////////////////////////////////////////////////
public void SetMovementSpeed(float speed)
{
    // Replaces the interpolator's speed while keeping linear mode and the arrival threshold.
    mInterpPos.Set(LbInterp.eType.kITLinear, speed, mcMoveDeltaMin);
}
//////////////////////////////////////////////////////////////////////
public void SetMovementSpeed(Actor.Mood moodType)
{
    mInterpPos.Set(LbInterp.eType.kITLinear, GetMovementSpeed(moodType), mcMoveDeltaMin);
}
//////////////////////////////////////////////////////////////////////
public virtual float GetMovementSpeed(Actor.Mood moodType)
{
    // The base version ignores the mood; subclasses can return jog or run speeds.
    return mSpeedMove;
}
//////////////////////////////////////////////////////////////////////
public virtual float GetMovementSpeed()
{
    return GetMovementSpeed(mMood);
}
//////////////////////////////////////////////////////////////////////
public bool UpdateMoveToPositionGoal()
{
    // Steps from the current x,y toward the goal by this frame's deltaTime, then routes through
    // SetPosition so bounds and grid tile follow. The return value is the interpolator's
    // still-moving flag.
    msPos.Set(mXform.position.x, mXform.position.y, 0.0f);
    mIsMoving = mInterpPos.AsVector(msPos, 
                                    mGoalPosMoveTo, 
                                    Time.deltaTime, 
                                    out msPosResult);
    SetPosition(msPosResult);
    return mIsMoving;
}
//////////////////////////////////////////////////////////////////////
public bool UpdateRotationGoal()
{
    // Turns toward the facing-derived rotation, not mGoalAngleRotTo, using smoothDeltaTime;
    // without a model nothing rotates and the result is false.
    bool isRotating = false;
    if (HasModel()) {
        isRotating = mInterpLook.AsQuaternion(mXform.rotation, 
                                              GoalRotationByFacing(),
                                              Time.smoothDeltaTime, 
                                              out msAngleResult);
        mXform.rotation = msAngleResult;
    }
    return isRotating;
}
//////////////////////////////////////////////////////////////////////
public void FaceGoalMoveTo()
{
    FaceDirection(mGoalPosMoveTo);
}
//////////////////////////////////////////////////////////////////////
public void FaceDirection(Vector3 normPos)
{
    // Keeps only the dominant axis. Example: delta (3,-1) gives Right, and a tie such as (2,2)
    // favours x, so also Right. A zero delta leaves facing unchanged.
    Vector3 delta = LbUtil.ZEROCLAMP(normPos - mXform.position);
    /// dominant direction only
    if (Mathf.Abs(delta.x) >=  Mathf.Abs(delta.y)) {
        delta.y = 0.0f;
    } else if (Mathf.Abs(delta.y) >=  Mathf.Abs(delta.x)) {
        delta.x = 0.0f;
    }
    if (delta.x > 0.0f) {
        facing = Actor.Facing.Right;
    } else if (delta.x < 0.0f) {
        facing = Actor.Facing.Left;
    } else if(delta.y > 0.0f) {
        facing = Actor.Facing.Up;
    } else if(delta.y < 0.0f) {
        facing = Actor.Facing.Down;
    }
}
//////////////////////////////////////////////////////////////////////
public void FaceForward()
{
    facing = Actor.Facing.Forward;
}
//////////////////////////////////////////////////////////////////////
/// pathfinding 
public void StartPathFollowing(GridTile destination)
{
    // Sets the destination only; mPathFollowing is not filled here, and the move goal is reset to
    // the current position.
    SetGoalMoveTo(mXform.position);
    mDestinationGridPathNode = destination;
}
//////////////////////////////////////////////////////////////////////
/// pathfinding
public void StopPathFollowing()
{
    // Clears the list in place so its preallocated capacity is reused.
    if (mPathFollowing != null) {
        mPathFollowing.Clear();
    }
    mDestinationGridPathNode = null;
}
//////////////////////////////////////////////////////////////////////
/// not necessarily moving (animations could be in the way, waiting for move, etc)
/// but still following directions
public bool IsFollowingPath()
{
    return (mPathFollowing != null && mPathFollowing.Count > 0);
}
//////////////////////////////////////////////////////////////////////
public void AlignWithCurrentPathNode()
{
    // Snaps the actor onto its current tile, which also refreshes bounds and the zone assignment.
    if (mCurrentGridPathNode != null) {
        SetPosition(mCurrentGridPathNode);
    }
}
//////////////////////////////////////////////////////////////////////
/// the path is/being followed only if we are within a threshold
/// s.t one cycle of movement and the distance traveled each cycle
public bool IsAlignedWithGridPathNode(GridTile gridPathNode)
{
    // Aligned means within mcMoveDeltaMin (0.005) in x,y; the Vector2 conversion ignores z, and a
    // null tile counts as aligned.
    if (gridPathNode != null) {
        return (Vector2.Distance(mXform.position, 
                                 gridPathNode.GetGraphPosition(mUseCenterOfMass)) <= mcMoveDeltaMin);
    }
    return true;     
}
//////////////////////////////////////////////////////////////////////
public bool IsAlignedWithCurrentGridPathNode()
{
    return IsAlignedWithGridPathNode(mCurrentGridPathNode);
}
//////////////////////////////////////////////////////////////////////
public bool IsAlignedWithDestinationGridPathNode()
{
    return IsAlignedWithGridPathNode(mDestinationGridPathNode);
}
//////////////////////////////////////////////////////////////////////
/// simply look at the next path node and tell you if it exists
public GridTile PeekAtNextGridTilePathNode()
{
    if (mPathFollowing != null && mPathFollowing.Count > 0) {
        return mPathFollowing.Peek();
    }
    return null;    
}
//////////////////////////////////////////////////////////////////////
/// Y/N = given a gridTile, are we able to traverse to it?
/// if you just want to quickly check if one gridTile is blocked by
/// another that is not part of a path you are following this is 
/// what you should use. (ex. for preview moves)
/// each actor has different rules to what qualifies as a blockage
public virtual bool IsBlockedByGridPathNode(GridTile gridPathNode)
{
    // Writes into the shared BoardZoneManager.msBlockerResults, which the next caller overwrites.
    return IsBlockedByGridPathNode(gridPathNode, ref BoardZoneManager.msBlockerResults);
}
//////////////////////////////////////////////////////////////////////
public virtual bool IsBlockedByGridPathNode(GridTile gridPathNode,
                                            ref PathNodeBlocker results)
{
    // Reset first so a null tile reports no blockage rather than stale results.
    results.Reset();
    if (gridPathNode != null)
    {
        results.mGameTile = gridPathNode.WalkableGridTileBlockedBy();
    }

    return results.HasBlockages();
}
//////////////////////////////////////////////////////////////////////
/// Y/N = is our next path planned node blocked?
public bool NextPathNodeBlocked()
{
    /// use the manager's test object results since we are not mover
    /// while calling this test
    return NextPathNodeBlocked(ref BoardZoneManager.msBlockerResults);
}
//////////////////////////////////////////////////////////////////////
public bool NextPathNodeBlocked(ref PathNodeBlocker results)
{
    // No planned next tile means not blocked.
    GridTile nextPathNode = PeekAtNextGridTilePathNode();
    if (nextPathNode != null) {
        return IsBlockedByGridPathNode(nextPathNode, ref results);
    }
    return false;
}
//////////////////////////////////////////////////////////////////////
/// indicates whether you are on the board and thus
/// affected by everything going on in it
public bool IsOnGameBoard()
{
    // Grid presence, which is separate from the onGameBoard visibility flag.
    return (mCurrentGridPathNode != null);
}
//////////////////////////////////////////////////////////////////////
public virtual bool ShouldWaitForIncomingDamage()
{
    return false;
}
//////////////////////////////////////////////////////////////////////
public void ResetAttackParams(float timer)
{
    mRealTimeAttackTimer = timer;
}
//////////////////////////////////////////////////////////////////////
public void SetTarget(Actor actor)
{
    mTargetActor = actor;
}
//////////////////////////////////////////////////////////////////////
public void ClearTarget(Actor actorCheck = null)
{
    // With actorCheck given, the target is cleared only if it is that actor, so a stale clear
    // request cannot drop a newer target.
    if (mTargetActor != null) {
        if (actorCheck != null && actorCheck != mTargetActor) {
            return;
        }
        mTargetActor = null;
    }
}
//////////////////////////////////////////////////////////////////////
public bool HaveTarget()
{
    // Side effect: a target that is no longer alive is dropped here.
    if (mTargetActor != null)
    {
        if (!mTargetActor.IsAlive())
        {
            ClearTarget();
        }
    }
    return (mTargetActor != null);
}
//////////////////////////////////////////////////////////////////////
/// is our target still where it was last time we recieved the message?
public bool HasTargetMoved()
{
    // True when the target's tile no longer equals our destination; false when there is no live
    // target.
    if (HaveTarget() && mTargetActor.pathGridNodeCurrent !=
        mDestinationGridPathNode)
        return true;
    return false;
}
//////////////////////////////////////////////////////////////////////
/// for the most part we can call this to determine if we want to attack
public virtual bool IsWithinAttackRange()
{
    // Both actors' interaction bounds must be current, which CalculateBounds keeps up on every
    // SetPosition.
    if(mTargetActor != null) {
        return mBoundsInteract.Intersects(mTargetActor.mBoundsInteract);
    }
    return false;
}
//////////////////////////////////////////////////////////////////////
public virtual Vector3 GetTargetMePos() 
{
    // Recomputes bounds first so the returned point follows the current position, with z flattened
    // to 0.
    CalculateBounds();
    mTargetMePos = PositionAdjustDepth(mBoundsInteract.center);
    return mTargetMePos;
}
//////////////////////////////////////////////////////////////////////
/// add stuff here if you want to load/unload it before for
/// when we are first created or spawned.
public virtual void OnSpawned() 
{ 
    // Bounds are computed before the resets; ResetProperties also clears mOnGameBoard so
    // OnSpawnedComplete can raise the enter callback.
    CalculateBounds();
    ResetStateMachine();
    ResetProperties();
    ResetBehaviors();
    StopPathFollowing();
    PlaySoundFX(strCueSpawn);
}
//////////////////////////////////////////////////////////////////////
public virtual void OnSpawnedComplete() 
{
    if (vfxPrefabCreated) {
        GameControl.GameVFX().AttachVFX(this, vfxPrefabCreated);
    }
    // Movement is reset here, after the spawn effect, rather than in OnSpawned.
    ResetMovement();
    ChooseCurrentMood();
    /// can we see it yet?
    onGameBoard = IsInsideBoardPanel();
}
//////////////////////////////////////////////////////////////////////
public virtual void OnDespawned()
{
    // -1 marks the actor as no longer holding a pool id.
    GameControl.GameVFX().DetachAllVFX(this);
    mInternalID = -1;
}
//////////////////////////////////////////////////////////////////////
/// sent to us as soon as we take our spot on the game board
public virtual void OnAppearedFromSpawner()
{
    // With no custom prefab a generic spawn effect is attached instead.
    if (vfxPrefabSpawned) {
        GameControl.GameVFX().AttachVFX(this, vfxPrefabSpawned);
    } else {
        GameControl.GameVFX().AttachVFX(this, GameCollectionVFX.ActorEffect.Spawn);
    }
}
//////////////////////////////////////////////////////////////////////
public virtual void OnEnteredGameBoard()
{
    EnableRendering();
}
//////////////////////////////////////////////////////////////////////
/// sent to us when we are offscreen in the board panel
public virtual void OnExitedGameBoard()
{ 
    // Hides the actor and drops its effects while it is outside the visible panel.
    EnableRendering(false);
    GameControl.GameVFX().DetachAllVFX(this);
}
//////////////////////////////////////////////////////////////////////
/// called when traveling from one Grid tile to then next
public virtual void OnStartedMoving()
{
    PlaySoundFX(strCueMove);
}
//////////////////////////////////////////////////////////////////////
/// called when our health is lowered, regardless of how, but not killed
public virtual void OnDamaged()
{
    // The generic damage sound plays in addition to any actor-specific cue.
    PlaySoundFX(strCueImpact);
    PlaySoundFX("GenericDamage");
}
//////////////////////////////////////////////////////////////////////
public virtual void OnDamageRejected()
{
    /// some actors wont take any damage, extend to have it happen
}
//////////////////////////////////////////////////////////////////////
/// called when our health goes to zero
public virtual void OnDeathBegin()
{
    // With no custom death prefab a generic death effect is used; both sounds play either way.
    if (vfxPrefabDeath) {
        GameControl.GameVFX().AttachVFX(this, vfxPrefabDeath);
    } else {
        GameControl.GameVFX().AttachVFX(this, GameCollectionVFX.ActorEffect.Death);
    }
    PlaySoundFX(strCueDeath);
    PlaySoundFX("GenericDeathPoof");
}
//////////////////////////////////////////////////////////////////////
/// sent to us when we receive notification of a request despawn
public virtual void OnDeathEnd()
{
    // Effects are detached before the zone manager removes the actor.
    GameControl.GameVFX().DetachAllVFX(this);
    GameControl.ZoneManager().RemoveActor(this);
}
//////////////////////////////////////////////////////////////////////
/// relayed whenever we attempt to attack another target
public virtual void OnAttack()
{
}

//////////////////////////////////////////////////////////////////////
/// here you can handle your own events or pass it to the state machine
public virtual bool NotifyEvent(LbEventID eventID, LbEventData data=null)
{
    // A player action earns a partial action point before the event is passed on; the return value
    // reports only the state machine's result.
    if (eventID == LbEventID.PlayerTookAction)
    {
        AwardActionPoint(false);
    }
    return SendToStateMachine(eventID, data);
}

//////////////////////////////////////////////////////////////////////
public virtual void Awake()
{
    /// cache critical comp references
    mSprite = GetComponent<UISprite>();
    // mXform must be cached before the setup calls and every later positioning method use it.
    mXform = transform;
    // Order matters: the model supplies the Animator and Renderer, and the state machine is ready
    // before attachments and effects are set up.
    SetupModel();
    SetupAnimSequencer();
    SetupStateMachine();
    SetupAttachments();
    SetupVFX();
}
//////////////////////////////////////////////////////////////////////
public virtual void Update()
{
    // Only rotation is stepped each frame; position moves only when UpdateMoveToPositionGoal is
    // called. Visibility is rechecked only while off the board.
    UpdateAnimSequencer();
    UpdateRotationGoal();
    if (onGameBoard == false) {
        onGameBoard = IsInsideBoardPanel();
    }
}
//////////////////////////////////////////////////////////////////////
public static void ValidateActorData(Actor data)
{
    // Clamps designer data in place: at least one cell per move and at least 0.5 seconds between
    // real-time attacks.
    if (data == null) return;
    data.mGridCellsPerMove = Mathf.Max(data.mGridCellsPerMove, 1);
    data.mRealTimeAttackTimer = Mathf.Max(data.mRealTimeAttackTimer, 0.5f);
}
//////////////////////////////////////////////////////////////////////
/// setup the players body, via mesh, etc
protected virtual void SetupModel()
{
    // A missing Animator returns before the Renderer lookup, so such a model leaves HasModel
    // false.
    if (mBaseModelPrefab != null) {
        mModelPrefab = LbUtil.AddChild(gameObject, mBaseModelPrefab);
    }
    if (mModelPrefab != null) {
        mAnimator = mModelPrefab.GetComponent<Animator>();
        if (mAnimator == null) {
            return;
        }
        mAnimator.runtimeAnimatorController = mControllerPrefab;
        // Root motion is turned off so only the interpolators move the transform.
        mAnimator.applyRootMotion = false;
        mRenderer = mModelPrefab.GetComponentInChildren<Renderer>();
        if (mRenderer == null) {
            return;
        }
    }
}
//////////////////////////////////////////////////////////////////////
protected virtual void SetupStateMachine()
{
    /// initialize our state machine
    if (stateMachinePrefab != null) {
        // The instance is parented under this actor when the cast succeeds.
        mStateMachine = Instantiate(stateMachinePrefab) as LbStateMachine;
        /// move somewhere sensible
        if (mStateMachine != null) {
            mStateMachine.transform.parent = transform;
        }
    } else {
        // Falls back to a machine already on this GameObject.
        mStateMachine = GetComponent<LbStateMachine>();
    }
    if (mStateMachine != null) {
        // Full initialisation at Awake, so ResetStateMachine later only needs the state reset.
        mStateMachine.InitStateMachine();
        mStateMachine.SetOwnerGameObject(gameObject);
        mStateMachine.ResetCurrentState();
    }
}
//////////////////////////////////////////////////////////////////////
protected virtual void SetupAttachments()
{
    if (mAttachmentLocator != null && attachmentPrefab != null) {
        mAttachment = Instantiate(attachmentPrefab) as AttachmentTile;
        if (mAttachment != null) {
            mAttachment.transform.parent = mAttachmentLocator;
            // Copies the prefab's local offset and scale and clears rotation under the locator.
            mAttachment.transform.localPosition = attachmentPrefab.transform.localPosition;
            mAttachment.transform.localRotation = Quaternion.identity;
            mAttachment.transform.localScale = attachmentPrefab.transform.localScale;
            // The attachment starts hidden.
            mAttachment.Show(false);
        }
    }
}
//////////////////////////////////////////////////////////////////////
protected virtual bool SetupAnimSequencer()
{
    // Returns whether a sequencer exists; UpdateAnimSequencer skips the update when it is null.
    mAnimSequencer = gameObject.GetComponent<GameAnimSequencer>();
    return (mAnimSequencer != null);
}
//////////////////////////////////////////////////////////////////////
protected virtual void SetupVFX()
{
}
//////////////////////////////////////////////////////////////////////
protected bool SendToStateMachine(LbEventID eventID, LbEventData data = null, bool IsHighPriority=false)
{
    // Returns false when there is no machine, which makes ChangeHealth fall back to OnDamaged.
    if (mStateMachine != null) {
        if (IsHighPriority) {
            mStateMachine.ClearTransitionQueue();
        }
        return mStateMachine.NotifyEvent(eventID, data);
    }
    return false;
}
} /// END CLASS
