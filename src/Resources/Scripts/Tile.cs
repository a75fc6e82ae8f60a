using System;
using System.IO;
using System.Runtime.InteropServices;

using UnityEngine;

public class Tile : PathNode, ILbEventListener
{
	#region Constants
	public const float		mcMinDeltaVel		= 0.01f;
	public const float		mcMinDeltaPos		= 0.025f;
	#endregion
	#region Variables private to Tile
	protected float			mDistSnapTo;
	[NonSerialized()] public LbInterp		mInterpVel			= new LbInterp( LbInterp.eType.kITLinear, 1.0f, mcMinDeltaVel );
	[NonSerialized()] public LbInterp		mInterpPos			= new LbInterp( LbInterp.eType.kITLinear, 1.0f, mcMinDeltaPos );
	#endregion
	#region PROTOTYPE
	// The following will be be moved into a more appropriate class, a "childClass" of Tile
	protected Vector3[]		mSpriteCorners	= new Vector3[4];
	[NonSerialized()] public Bounds			mBounds			= new Bounds();

	public LbStateMachine 	brainPrefab;

	[NonSerialized()] public TileSet.ID		mTileSetID;
	[NonSerialized()] public Type			mTileType;
	[NonSerialized()] public MatchType		mTileMatchType;

	[NonSerialized()] public GridPos		mGPos;
	[NonSerialized()] public Vector3		mWorldPosHome;
	[NonSerialized()] public Vector3		mWorldPosGoal;
	[NonSerialized()] public float			mVelocity;
	[NonSerialized()] public float			mVelocityGoal;
	[NonSerialized()] public float			mHeightScreenRel;
	[NonSerialized()] public float			mWidthScreenRel;
	[NonSerialized()] public float			mAlignDistScreenRel;
	
	[NonSerialized()] public GameCollectionVFX.GroupFilter	mVFXGroupFilter;
	[NonSerialized()] public Game.MatchAward				mMatchAwarded;
	[NonSerialized()] public Game.MatchAward				mMatchAwardUpgrade;
	[NonSerialized()] public MatchType						mMatchTypeOfAward;
	[NonSerialized()] public MotionType						mMatchMotion;
	[NonSerialized()] public int							mMatchedOnFrame;
	[NonSerialized()] public int							mTileTypeChangeAmount;
	[NonSerialized()] public TileSet.ID						mRespawnTileID;
	[NonSerialized()] public GridPos						mMatchEpicenter;
	[NonSerialized()] public float 							mMatchTimeDelay;

	[NonSerialized()] public GameAnimSequencer mAnimSequencer;

	public enum Type
	{
		// INVALID type marker
		UNTYPED = 0,

		// Game Grid tile types (includes WALKABLE and EDGE tile types)
		GridPlayable,
		GridWalkable,				// empty tile positions; floor, no structure
		GridWalkableSelected,
		GridWalkableSpawner,
		GridEdgeSolid,				// safely inaccessible tiles that make up the outer edgement of the active level grid area. like a "wall"
		GridEdgeEmpty,				// safely inaccessible tiles that make up the outer edgement of the active level grid area. open space, superimposed on floor

		// Basic Game tile types
		Basic,
		BasicHealth,
		
		// Combo Bomb types
		ComboBomb,					// Generic type that DOES include CrossBomb
		ComboLineBomb,				// Specific type, destroys row & col
		ComboCrossBomb,				// Specific type. destroys matching tiles
		ComboRainbowBomb,			// Specific type, destroys matching tiles
		
		// Special Game tile types
		SpecialScore,
		SpecialTool,

		// There's probably a better place for this big block to be
		// Level Prop tile types
		PropExit,
		PropDoorToPrimaryZone,
		PropDoorToSubZone1,
		PropDoorToSubZone2,
		PropLockExit,
		PropLockSubZone1,
		PropLockSubZone2,
		PropGate,
		PropLockGate_A,
		PropLockGate_B,
		PropLockGate_C,
		PropLockGate_D,
		PropScrollLeftRight,
		PropScrollUpDown,
		PropChains_1,				// based on game tile type "basic", no match
		PropChains_2,				// based on game tile type "combo 1", no match
		PropChains_3,				// based on game tile type "combo 2", no match
		PropToolTarget,
		PropToolHighlight,
		PropMine,
		PropBarrier_1,
		PropBarrier_2,
		PropBarrier_3,
		PropSlate_1,
		PropSlate_2,
		PropSlate_3,
		PropGoalSlate_1,
		PropGoalSlate_2,
		PropGoalSlate_3,
		PropTeleport_A,
		PropTeleport_B,
		PropTeleport_C,
		PropTeleport_D,
		PropTeleport_E,
		PropTeleport_F,
		PropLandingZone,
		PropSpawnLocation,

		// falling-boulder and drop tiles
		DropDestructible,			// create special tile, destructible during "nuke" special power / BossRound
		DropInvul,					// create special tile, invulnerable during nuke special powerup / BossRound
		DropDefense,				// create special tile, invulnerable during nuke special powerup / BossRound
		DropTreasure,				// create special tile, destructible during "nuke" special power / BossRound
		DropLava_1,					// create special tile, harmful to player in / BossRound
		DropLava_2,					// create special tile, harmful to player in / BossRound
		DropLava_3,					// create special tile, harmful to player in / BossRound

		// collecteds
		CollectedKey,
		CollectedProjectile,
		
		// power-ups
		PwrUpExtraTime,
		PwrUpExtraMoves,
		PwrUpExtraPointsSmall,
		PwrUpExtraPoints,
		PwrUpExtraPointsLarge,
		PwrUpExtraPointsEpic,
		PwrUpChargeWeapons,
		PwrUpCurrency,
		PwrUpKey,
		PwrUpKeyLockSubZone1,
		PwrUpKeyLockSubZone2,
		PwrUpKeyLockGate_A,
		PwrUpKeyLockGate_B,
		PwrUpKeyLockGate_C,
		PwrUpKeyLockGate_D,
		PwrUpTreasureTile,			// treasure tile, can release gem from tile, matches
		PwrUpTreasureTileEpic,
		PwrUpTntParty,				// this tile does a lot of other things... not like other power ups...
	}
	
	public enum MatchType
	{
		UNCLASSIFIED = 0,
		Matches_NONE,				// absolutely will never match with any other tiletype/tilematch type
		Matches_A,					// "color" is arbitrary, can be any color generic type
		Matches_B,					// "color" is arbitrary, can be any color generic type
		Matches_C,					// "color" is arbitrary, can be any color generic type
		Matches_D,					// "color" is arbitrary, can be any color generic type
		Matches_E,					// "color" is arbitrary, can be any color generic type
		Matches_F,					// "color" is arbitrary, can be any color generic type
		Matches_G,					// "color" is arbitrary, can be any color generic type
		Matches_H,					// "color" is arbitrary, can be any color generic type
		Matches_I,					// "color" is arbitrary, can be any color generic type
		Matches_J,					// "color" is arbitrary, can be any color generic type
		Matches_ALL,				// match with any other type
		Matches_Adjacent,			// does not match directly
		Matches_AboveOrBelow,		// does not match directly
		Matches_EnemyInContact,		// last tile row in grid, represents an enemy that can match
		Matches_EnemyAttackOnly,	// last tile row in grid, represents an enemy cannot match for player clearing, but matches by enemy
		
		COUNT,
	}

	public enum MotionType
	{
		NULL = 0,
		Unspecified,				// might not exist, or just not flagged as a special-case case motion
		Horizontal,				
		Vertical,					
	}
	#endregion

	#region Tile Types
	public static Type sGridTileTypeFirst		= Type.GridPlayable;					// refers to tile types involved in the game grid, even though they may not be gameplay tile types
	public static Type sGridTileTypeLast		= Type.GridEdgeEmpty;					// refers to tile types involved in the game grid, even though they may not be gameplay tile types
	public static Type sBasicTileTypeFirst		= Type.Basic;
	public static Type sBasicTileTypeLast		= Type.BasicHealth;
	public static Type sComboTileTypeFirst		= Type.ComboBomb;
	public static Type sComboTileTypeLast		= Type.ComboRainbowBomb;
	public static Type sSpecialTileTypeFirst	= Type.SpecialScore;
	public static Type sSpecialTileTypeLast		= Type.SpecialTool;
	public static Type sPropTileTypeFirst		= Type.PropExit;
	public static Type sPropTileTypeLast		= Type.PropSpawnLocation;
	public static Type sDropTileTypeFirst		= Type.DropDestructible;
	public static Type sDropTileTypeLast		= Type.DropLava_3;
	public static Type sCollectedTileTypeFirst	= Type.CollectedKey;
	public static Type sCollectedTileTypeLast	= Type.CollectedProjectile;
	public static Type sPowerupTileTypeFirst	= Type.PwrUpExtraTime;
	public static Type sPowerupTileTypeLast		= Type.PwrUpTntParty;
	
	// Game Tile Range
	public static Type sGameTileTypeFirst		= sBasicTileTypeFirst;
	public static Type sGameTileTypeLast		= sPowerupTileTypeLast;
	
	// Tile Size Environment
	public static Vector3 	mcScaleDisabled		= new Vector3(0.01f, 0.01f, 0.01f);
	protected UISprite		mSprite;
	protected LbStateMachine mStateMachine;
	protected static Vector3	msvResult		= new Vector3();

	public static MotionType GetMotionOrthogonalTo(MotionType motion)
	{
		return (motion == MotionType.Vertical) ? MotionType.Horizontal : MotionType.Vertical;
	}
	
	public bool isSelected
	{
		get { return mIsSelected; }
		set { mIsSelected = value; }
	}
	
	public bool wasSelectedWhenMatched
	{
		get { return mSelectedWhenMatched; }
		set { mSelectedWhenMatched = value; }
	}
	
	public bool isSwapped
	{
		get { return mIsSwapped; }
		set { mIsSwapped = value; }
	}
	
	public virtual bool isMoving
	{
		get { return mIsMoving; }
		set { mIsMoving = value; }
	}
	
	public bool canUpdateMovementGoal
	{
		get { return this.mAllowMoveUpdates && this.mIsMoving; }
		set { mAllowMoveUpdates = value; }
	}
	
	public bool isFalling
	{
		get { return mIsFalling; }
		set { mIsFalling = value; }
	}
	
	public virtual bool alignedWithParent
	{
		get { return mIsAlignedWithParent; }
		set { mIsAlignedWithParent = value; }
	}
	
	public virtual bool nearParent
	{
		get { return mIsNearParent; }
		set { mIsNearParent = value; }
	}
	
	public virtual Actor assignedActor
	{
		get { return null; }
		set { }
	}
	
	public virtual Actor assignedHero
	{
		get { return null; }
		set { }
	}
	
	public virtual Actor assignedEnemy
	{
		get { return null; }
		set { }
	}
	
	public virtual bool isInPlay
	{
		get { return true; }
		set { }
	}
	#endregion
	#region State Tracking bools
	protected bool mIsSelected;
	protected bool mIsSwapped;
	protected bool mIsMoving;
	protected bool mIsFalling;
	protected bool mSelectedWhenMatched;
	protected bool mUsingParamMoveToPos = false;
	protected bool mIsAlignedWithParent;
	protected bool mIsNearParent;
	protected bool mAllowMoveUpdates;
	#endregion
	#region View Pariticulars
	public void			EnableTile				(bool bEnable)	{ this.gameObject.SetActive(bEnable); }
	#endregion
	#region StateMachine Housekeeping
	public void			EnableStateMachine		(bool bEnable)	{ if(mStateMachine != null) mStateMachine.enabled = bEnable; }
	#endregion
	#region Despawn & Respawn
	virtual public Tile	DespawnTile				() { return null; }
	virtual public Tile	RespawnTile				() { return null; }
	virtual public Tile RespawnAsTileID			(TileSet.ID respawnID)
	{
		// stage the respawn tileId and then commence the respawn procedure
		if (respawnID == TileSet.ID.INVALID) return null;
		
		mRespawnTileID = respawnID;
		return this.DespawnTile();
	}
	#endregion
	#region Reset Stuff
	virtual public void	ResetTile				()
	{
		StopAnimation();
		if (mAnimSequencer != null) mAnimSequencer.Reset();
		
		mTileSetID = TileSet.ID.INVALID;
		mTileMatchType = MatchType.UNCLASSIFIED;
		mTileType = Type.UNTYPED;
		
		isSelected = false;
		wasSelectedWhenMatched = false;

		ResetMovement();
		ResetPlayProperties();
		ResetPhysicalProperties();

		ResetStateMachine();
		ResetRespawnTileID();
	}
	
	virtual public void	ResetPlayProperties()
	{
		isSwapped = false;
		
		ClearMatchAward();
		ClearMatchMotion();
		
		wasSelectedWhenMatched = false;
		mMatchEpicenter.Invalidate();
		mMatchTimeDelay = 0f;
	}
	
	virtual public void	ResetPhysicalProperties()
	{
		this.mXform.localScale = Vector3.one;
		
		if (mSprite != null)
		{
			mSprite.color = Color.white;
			mSprite.alpha = 1.0f;
		}
	}

	public void ResetStateMachine()
	{
		if (this.mStateMachine != null)
		{
			if (!this.mStateMachine.mIsInitialized)
			{	// sanity-check initialization (if the client forgot)
				this.mStateMachine.InitStateMachine();
			}
			this.mStateMachine.ResetCurrentState();
		}
	}
	
	public void ResetRespawnTileID() { mRespawnTileID = TileSet.ID.INVALID; }
	public bool RespawnTileIDIsValid() { return mRespawnTileID != TileSet.ID.INVALID; }
	#endregion
	#region Parent Tile Housekeeping
	virtual public Tile	GetParentTile()
	{	// MoreEffectiveCoroutines: parent grid tile could be null at any moment, because it's called by a Coroutine
		return null;
	}
	
	virtual public void	RemoveParentTileOwnership()
	{
		// sever ties so that the tile can move freely to any postion (instead of being aligned with grid tiles, etc.)
	}
	
	virtual public void	AlignWithParentGridTile()
	{
	}
	
	virtual public void EvaluateParentGridTileAlignment()
	{
		// attempt to align with the parent tile
		// if no proper tile exists, nothing should details
		mIsNearParent = true;
		mIsAlignedWithParent = true;
	}
	#endregion
	#region Linked Tile Housekeeping
	virtual public Tile GetLinkedMatchableTile()
	{	// often times a linked tile is stored in the same member variable...
		// all a bit here... needs to be sorted out in order 
		return null;
	}
	#endregion
	#region Contains Power-Ups
	virtual public bool IsHoldingProp()				{ return false; }
	virtual public bool IsHoldingPowerup()			{ return false; }
	virtual public bool IsHoldingVirtualPowerup()	{ return false; }
	virtual public void SetVirtualPowerup(String text)	{ }
	virtual public bool HasBuriedObject()			{ return false; }
	virtual public Type GetVirtualPowerup()
	{
		return Type.UNTYPED;
	}
	#endregion
	#region Day Eight Timer Housekeeping
	virtual public float GetLifetime()				{ return -1.0f;	}
	virtual public float GetLifetimeRemaining()		{ return -1.0f;	}
	#endregion
	#region Match Type accessors
	virtual public MatchType GetMatchType()			{ return this.mTileMatchType;		}
	public void SetMatchType(MatchType matchType)	{ this.mTileMatchType = matchType;	}
	#endregion
	#region Tile Evaluation & Match Award Housekeeping

	virtual public bool IsMatchEligible()
	{	// not used, but all conditions are accounted for in MatchProcessor logic at time of writing
		if (!this.isInPlay)						return false;
		if (this.IsMatched() && !this.WasMatchedThisFrame())		return false;
		if (!this.alignedWithParent)			return false;

		return true;
	}

	public bool IsMatched()						{ return this.mMatchAwarded != Game.MatchAward.None;	}
	public bool WasMatchedThisFrame()			{ return mMatchAwarded != Game.MatchAward.None && mMatchedOnFrame == Time.frameCount; }
	
	virtual public bool Matches(Tile otherTile)
	{
		if (otherTile == null)						return false;
		if (!otherTile.IsDirectlyMatchable())		return false;
		if (!this.IsDirectlyMatchable())			return false;
	
		if (this.IsEnemyContactMatchable())
		{
			Actor enemy = this.assignedEnemy;
			return (enemy == null) ? false : enemy.Matches(otherTile);
		}
		else if (otherTile.IsEnemyContactMatchable())
		{
			Actor enemy = otherTile.assignedEnemy;
			return (enemy == null) ? false : enemy.Matches(this);
		}
		else
		{
			return (this.mTileMatchType == otherTile.mTileMatchType) || (otherTile.mTileMatchType == MatchType.Matches_ALL);
		}
	}

	virtual public void SetMatchAward(Game.MatchAward award,
		[Optional][DefaultParameterValue(MatchType.UNCLASSIFIED)]	MatchType matchTypeOfAward,
		[Optional][DefaultParameterValue(MotionType.Unspecified)]	MotionType motion,
		float tileTypeChangeAmount = -1f)
	{	// On the initial match, award is presumed to be no more
		// than 3, and determines what effect should be triggered.
		// Subsequent awards, in the LC 4+ range, are extensions
		// of the initial match and suggest upgrades in effect
		// (LC4 = all lines, LC5+ = RainbowBomb)
		
		if (this.mMatchAwarded == Game.MatchAward.None)
		{	// this is the first time the tile has been triggered
			// for a match processing; determine the nature of the
			// outcome that will be presented by this tile
			
			if (matchTypeOfAward == MatchType.UNCLASSIFIED)
			{	// no match type was passed in, so this is a
				// self-evaluation for the sake of knowing which
				// matchtype set this belongs to in order to
				// determine the potential direction of the match
				this.mMatchTypeOfAward = this.mTileMatchType;
			}
			else
			{	// a match type was paseed in... typically done by a
				// continuing downstream match award on the same line
				// like injecting a column change into a row match,
				// which is done by adjacent-but-above or -below tiles
				this.mMatchTypeOfAward = matchTypeOfAward;
			}

			SetMatchMotion(motion);
			wasSelectedWhenMatched = this.isSwapped;
		}
		
		if ((int)award > (int)this.mMatchAwarded)
		{
			this.mMatchAwarded = award;
			this.mMatchedOnFrame = Time.frameCount;
		}
		
		// Add the absolute value so there are no "effective" changes when
		// undecided/negative/zero values are passed in
		if (Mathf.Abs(tileTypeChangeAmount) > Mathf.Abs(mTileTypeChangeAmount))
		{	// this is a bit sketchy... could probably use a cleaner implementation
			mTileTypeChangeAmount = Convert.ToInt32(tileTypeChangeAmount);
		}
		
		if (award == Game.MatchAward.x4) // LC4 = all lines
		{
			SetMatchAwardUpgrade(Game.MatchAward.Line);
		}

		if (((int)award).INRANGE((int)Game.MatchAward.x5, (int)Game.MatchAward.RainbowBomb)) // LC5+ = RainbowBomb
		{
			SetMatchAwardUpgrade(Game.MatchAward.Rainbow);
		}
		
		if (((int)this.mMatchAwarded).INRANGE((int)Game.MatchAward.x3, (int)Game.MatchAward.RainbowBomb)
			&& ((int)award).INRANGE((int)Game.MatchAward.x3, (int)Game.MatchAward.RainbowBomb ))
		{
			// crosses = crossed matches of LC3-to-LC5 with equal LC3 being a cross match and LC5+ aggregates
			if (((int)motion > 1 && (int)this.mMatchMotion > 1) && motion != this.mMatchMotion)
			{	// only check for > and < 1, because everythig else is garbage
				SetMatchAwardUpgrade(Game.MatchAward.Cross);
			}
		}
	}

	public void SetMatchAwardUpgrade(Game.MatchAward awardUpgrade)
	{
		if ((int)awardUpgrade > (int)this.mMatchAwardUpgrade)
		{	// an upgrade has been established, either for a line bomb, cross bomb, or rainbow
			// but this serves as a go/no-go signal, and in practice what really happens is
			// some client-side bomb logic acts upon the release of the standard match effects
			this.mMatchAwardUpgrade = awardUpgrade;
		}
	}

	public bool HasMatchAwardUpgrade() 			{ return this.mMatchAwardUpgrade > 0; }
	
	public void SwapMatchAwardUpgradesWithTile(Tile otherTile)
	{
		if (otherTile != null)
		{
			Game.MatchAward tmp = otherTile.mMatchAwardUpgrade;
			otherTile.mMatchAwardUpgrade = this.mMatchAwardUpgrade;
			this.mMatchAwardUpgrade = tmp;
		}
	}

	public void ClearMatchAward()
	{
		mMatchAwarded = Game.MatchAward.None;
		mMatchAwardUpgrade = Game.MatchAward.None;
		mMatchedOnFrame = -1;
		mTileTypeChangeAmount = 0;
	}

	public int GetMinimumTileCountForMatchAward()
	{	// regular match will always be at least 3
		// line/cross require a special tile, equal to 4
		// rainbow special tile is able to eliminate a single tile... hmmm
		if (this.mTileType == Type.ComboLineBomb)  return 0;
		if (this.mTileType == Type.ComboCrossBomb) return 0;
		if (this.mTileType == Type.ComboRainbowBomb) return 1;

		return 3;
	}
	#endregion
	#region Tile Animations

	public void SetMatchMotion( MotionType motion) { mMatchMotion = motion; }
	public void ClearMatchMotion() { mMatchMotion = MotionType.Unspecified; }
	
	virtual public void AutoDestruct([Optional][DefaultParameterValue(MotionType.Unspecified)] MotionType motion)
	{
		mMatchAwarded = Game.MatchAward.SysAutoDestruct;
		SetMatchMotion( motion);
	}
	
	virtual public bool IsAutoDestructing()
	{
		return (this.mMatchAwarded == Game.MatchAward.SysAutoDestruct);
	}
	
	virtual public void AutoDespawn([Optional][DefaultParameterValue(MotionType.Unspecified)] MotionType motion)
	{
		mMatchAwarded = Game.MatchAward.SysAutoDespawn;
		SetMatchMotion( motion);
	}
	
	virtual public bool IsAutoDespawning()
	{
		return (this.mMatchAwarded == Game.MatchAward.SysAutoDespawn);
	}
	
	public void EnterLimbo()
	{
		this.mMatchAwarded = Game.MatchAward.SysLimbo;
	}
	
	public bool IsInLimbo()
	{
		return (this.mMatchAwarded == Game.MatchAward.SysLimbo) && this.isInPlay;
	}
	#endregion
	#region Recognized Tile Behaviors
	virtual public bool IsDraggable()					{ return false;	}
	virtual public bool CanFall()						{ return false;	}
	virtual public bool IsDestructible()				{ return false;	}
	virtual public bool IsColumnBlocker()				{ return false;	}
	virtual public bool IsChained(bool ignoreMatchedChains = false)	{ return false;	}
	virtual public bool IsLocked()						{ return false;	}
	virtual public bool IsBuried()						{ return false;	}
	
	virtual public bool IsFormComboEligible()
	{
		if (HasBuriedObject())	return false;
		if (IsHoldingPowerup())	return false;
		if (IsChained())		return false;
		if (assignedActor != null) return false;
		
		return true;
	}
	
	virtual public bool IsReshuffleable()				{ return IsTypeReshuffleable(this.mTileType); }
	virtual public bool IsDestroyed()					{ return false;	}

	public bool IsExploding()
	{
		if (this.IsMatched())
		{	// determine if this tile has been triggered to explode
			GameCollectionVFX.TileEffect effect = GameControl.GameVFX().GetTileEffectForMatch(this.mMatchAwarded);
			return GameControl.GameVFX().IsEffectExplosive(effect);
		}

		return false;
	}

	public bool IsVisibleInUIPanel()
	{
		return MonoSingleton<LevelData>.Instance.IsGPosVisible(this.mGPos);
	}

	public bool IsSimpleMatchable()						{ return IsTypeSimpleMatchable(this.mTileMatchType);	}
	
	virtual public bool IsDirectlyMatchable()
	{
		if (IsTypeMatchableOnlyWhenSwapped(this.mTileType) && this.isSwapped)	return true;
		
		return IsTypeDirectlyMatchable(this.mTileMatchType);
	}

	virtual public bool IsIndirectlyMatchable()			{ return IsTypeIndirectlyMatchable(this.mTileMatchType);	}
	public bool IsEnemyContactMatchable()				{ return this.mTileMatchType == MatchType.Matches_EnemyInContact;		}
	public bool IsEnemyAttackOnly()						{ return this.mTileMatchType == MatchType.Matches_EnemyAttackOnly;		}
	#endregion
	#region Tile Type Helpers
	public bool IsGridTile()					{ return IsTypeGrid(this.mTileType);							}
	public bool IsGameTile()					{ return IsTypeGame(this.mTileType);							}
	public bool IsBasicGameTile()				{ return IsTypeBasic(this.mTileType);							}
	public bool IsComboGameTile()				{ return IsTypeCombo(this.mTileType);							}
	public bool IsSpecialGameTile()				{ return IsTypeSpecial(this.mTileType);							}
	public bool IsCollectibleGameTile()			{ return IsTypeCollectible(this.mTileType);						}
	public bool IsCollectibleProjectileTile()	{ return IsTypeCollectibleProjectile(this.mTileType);			}
	public bool IsDropTile()					{ return IsTypeDrop(this.mTileType);							}
	public bool IsDropTileHazard()				{ return IsTypeDropHazard(this.mTileType);						}
	public bool IsPropTile()					{ return IsTypeProp(this.mTileType);							}
	public bool IsSlatePropTile()				{ return IsTypeSlate(this.mTileType);							}
	public bool IsGoalSlatePropTile()			{ return IsTypeGoalSlate(this.mTileType);						}
	public bool IsChainPropTile()				{ return IsTypeChain(this.mTileType);							}
	public bool IsGatePropTile()				{ return IsTypeGate(this.mTileType);							}
	public bool IsLockPropTile()				{ return IsTypeLock(this.mTileType);							}
	public bool IsKeyPropTile()					{ return IsTypeKey(this.mTileType);								}
	public bool IsBarrierPropTile()				{ return IsTypeBarrier(this.mTileType);							}
	public bool IsZoneExitTile()				{ return IsTypeZoneExit(this.mTileType);						}
	public bool IsZoneTransitionTile()			{ return IsTypeZoneTransition(this.mTileType);					}
	public bool IsZoneTransitionScroll()		{ return IsTypeZoneScroll(this.mTileType);						}
	public bool IsTeleporterPropTile()			{ return IsTypeTeleporter(this.mTileType);						}
	public bool IsPowerupTile()					{ return IsTypePowerup(this.mTileType);							}
	public bool IsPowerupTileTreasure(bool onlyWantEpic = false)
	{
		return (!onlyWantEpic) ? IsTypePowerupTreasure(this.mTileType) : IsTypePowerupTreasureEpic(this.mTileType);
	}
	
	public bool IsUnderlayTile()
	{
		if (this.IsPropTile())
		{
			if (this.IsSlatePropTile() || this.IsGoalSlatePropTile())	return true;
			if (this.mTileType == Type.PropLandingZone)					return true;
		}
		
		if (this.IsDropTileHazard()) return true;
		
		return false;
	}
	
	public bool IsOverlayTile()
	{
		if (this.IsChainPropTile()) return true;
		if (this.IsLockPropTile()) return true;
		
		return false;
	}
	
	public bool IsOverlayToolTile()
	{
		if (this.IsPropTile())
		{
			return (((int)this.mTileType).INRANGE((int)Type.PropToolTarget, (int)Type.PropToolHighlight));
		}
		
		return false;
	}

	public bool IsProjectile()
	{
		return this is ProjectileTile;
	}
	#endregion
	#region Tile Type Static Classifiers
	public static bool IsTypeGrid(Type type)					
	{
		return ((int)type).INRANGE((int)sGridTileTypeFirst, (int)sGridTileTypeLast);
	}

	public static bool IsTypeGame(Type type)
	{
		return ((int)type).INRANGE((int)sGameTileTypeFirst, (int)sGameTileTypeLast) ;
	}
	
	public static bool IsTypeBasic(Type type)
	{
		return ((int)type).INRANGE((int)sBasicTileTypeFirst, (int)sBasicTileTypeLast) ;
	}

	public static bool IsTypeCombo(Type type)					
	{
		return ((int)type).INRANGE((int)sComboTileTypeFirst, (int)sComboTileTypeLast);
	}

	public static bool IsTypeSpecial(Type type)					
	{
		return ((int)type).INRANGE((int)sSpecialTileTypeFirst, (int)sSpecialTileTypeLast);
	}

	public static bool IsTypeDrop(Type type)					
	{
		return ((int)type).INRANGE((int)sDropTileTypeFirst, (int)sDropTileTypeLast);
	}
	
	public static bool IsTypeProp(Type type)					
	{
		return ((int)type).INRANGE((int)sPropTileTypeFirst, (int)sPropTileTypeLast);
	}
	
	public static bool IsTypeSlate(Type type)					
	{
		return ((int)type).INRANGE((int)Type.PropSlate_1, (int)Type.PropSlate_3);
	}

	public static bool IsTypeGoalSlate(Type type)				
	{
		return ((int)type).INRANGE((int)Type.PropGoalSlate_1, (int)Type.PropGoalSlate_3);
	}

	public static bool IsTypeDropHazard(Type type)				
	{
		return ((int)type).INRANGE((int)Type.DropLava_1, (int)Type.DropLava_3);
	}

	public static bool IsTypeBarrier(Type type)					
	{
		return ((int)type).INRANGE((int)Type.PropBarrier_1, (int)Type.PropBarrier_3);
	}

	public static bool IsTypeChain(Type type)					
	{
		return ((int)type).INRANGE((int)Type.PropChains_1, (int)Type.PropChains_3);
	}
	
	public static bool IsTypeGate(Type type)					
	{
		return ((int)type).INRANGE((int)Type.PropGate, (int)Type.PropGate);
	}

	public static bool IsTypeLock(Type type)					
	{
		if (type == Type.PropLockExit)		return true;
		if (type == Type.PropLockSubZone1)	return true;
		if (type == Type.PropLockSubZone2)	return true;
		if (((int)type).INRANGE((int)Type.PropLockGate_A, (int)Type.PropLockGate_D))	return true;

		return false;
	}
	
	public static bool IsTypeKey(Type type)						
	{
		return ((int)type).INRANGE ((int)Type.PwrUpKey, (int)Type.PwrUpKeyLockGate_D);
	}

	public static bool IsTypeMatchableOnlyWhenSwapped(Type type)
	{
		return ((int)type).INRANGE ((int)Type.ComboLineBomb, (int)Type.ComboRainbowBomb);
	}
	
	public static bool IsTypeCollectible(Type type)				
	{
		return ((int)type).INRANGE((int)sCollectedTileTypeFirst, (int)sCollectedTileTypeLast);
	}

	public static bool IsTypePowerup(Type type)					
	{
		return ((int)type).INRANGE((int)sPowerupTileTypeFirst, (int)sPowerupTileTypeLast);
	}
	
	public static bool IsTypePowerupTreasure(Type type)			
	{
		return type == Type.PwrUpTreasureTile || IsTypePowerupTreasureEpic(type);
	}

	public static bool IsTypePowerupTreasureEpic(Type type)		
	{
		return type == Type.PwrUpTreasureTileEpic;
	}

	public static bool IsTypeCollectibleProjectile(Type type)	
	{
		return (type == Type.CollectedProjectile);
	}

	public static bool IsTypeZoneExit(Type type)				
	{
		return type == Type.PropExit;
	}

	public static bool IsTypeZoneTransition(Type type)			
	{
		return ((int)type).INRANGE((int)Type.PropDoorToPrimaryZone, (int)Type.PropDoorToSubZone2);
	}
	public static bool IsTypeZoneScroll(Type type)				
	{
		return type == Type.PropScrollLeftRight || type == Type.PropScrollUpDown;
	}

	public static bool IsTypeTeleporter(Type type)				
	{
		return ((int)type).INRANGE((int)Type.PropTeleport_A, (int)Type.PropTeleport_F);
	}
	
	public static bool IsTypeReshuffleable(Type type)
	{
		if (IsTypeCombo(type))			return false;
		if (IsTypeCollectible(type))	return false;
		if (IsTypeDrop(type))			return false;
		if (IsTypeBarrier(type))		return false;
		
		return true;
	}

	public static bool IsTypeDirectlyMatchable(MatchType typeMatch)
	{
		if (typeMatch == MatchType.Matches_EnemyInContact)	return true;
		if (typeMatch == MatchType.Matches_ALL)				return true;
		
		return IsTypeSimpleMatchable(typeMatch);
	}
	
	public static bool IsTypeSimpleMatchable(MatchType typeMatch)
	{
		return ((int)typeMatch).INRANGE((int)MatchType.Matches_A, (int)MatchType.Matches_J);
	}

	public static bool IsTypeIndirectlyMatchable(MatchType typeMatch)
	{
		return typeMatch == MatchType.Matches_Adjacent || typeMatch == MatchType.Matches_AboveOrBelow;
	}
	#endregion
	#region Tile Animation Behaviors
	public float PlayAnimation(string animName, AnimationBlendMode mode = AnimationBlendMode.Blend)
	{	// this many conditionals could use some refinement (these are Unity's methods)
		if (this.GetComponent<Animation>() != null)
		{
			AnimationState animation = this.GetComponent<Animation>()[animName];
			if (animation != null)
			{	// this does not appear to be set as an editor-set parameter... not sure how to
				// do this right now... and not sure if I need it, because each anim can be set
				// from within it's editor-panel... not sure about that either, maybe it's a
				// consensus setting across them all...
				animation.blendMode = mode;
				this.GetComponent<Animation>().Play(animName);
				
				return animation.length;
			}
		}
			
		return 0f;
	}
	
	public bool IsAnimationPlaying(string animName = null)
	{	// if animName is null, query the whole rstring of tile animations (they're
		// usually all there is on a given tile)
		if (this.GetComponent<Animation>() != null)
		{
			return string.IsNullOrEmpty(animName) ? this.GetComponent<Animation>().isPlaying : this.GetComponent<Animation>().IsPlaying(animName);
		}
		
		return false;
	}
	
	public void StopAnimation(string animName = null)
	{
		if (this.GetComponent<Animation>() != null)
		{
			if (string.IsNullOrEmpty(animName))
			{	// stop 'em all
				this.GetComponent<Animation>().Stop();
			}
			else
			{	// only stop the named animation
				this.GetComponent<Animation>().Stop(animName);
			}
		}
	}
	#endregion
	#region V.F.X.
	virtual public void PlayBehaviorAnimation()	
	{ 
		if (mAnimSequencer != null)	mAnimSequencer.TriggerIdle();
	}
	#endregion
	#region PROTOTYPE
	#region Sprite Functions
	public void SetTileName(string newName)
	{
		this.name = newName;
		InitGraphNodeParams();
	}

	public void SetSpriteImage(UIAtlas atlasInUse, string atlasImageName, Game.SpriteDepth depth, bool bChangeName = true)
	{
		if (mSprite != null)
		{
			if (mSprite.atlas != atlasInUse)
			{
				mSprite.atlas = atlasInUse;
			}
			
			mSprite.spriteName = atlasImageName;
			mSprite.depth = (int)depth;
			mSprite.MakePixelPerfect();
		}
	}
	
	public UISprite GetSprite()
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<UISprite>();

			if (mSprite == null)
			{
				mSprite = GetComponentInChildren<UISprite>();
			}
		}
		
		return mSprite;
	}
	
	public void EnableSprite(bool bEnable = true)
	{
		if (GetSprite() != null)
		{
			if (bEnable)
			{	// scale it up; default size
				GetSprite().transform.localScale = Vector3.one;
			}
			else
			{	// scale down to 1% size
				GetSprite().transform.localScale = mcScaleDisabled;
			}
		}
	}
	#endregion
	#region Tile Evaluation Functions
	virtual public bool IsCompletelySettled()
	{	// settled and aligned and not dragging
		if (this.isMoving) return false;
		if (this.isFalling) return false;
		if (this.IsMatched()) return false;
		
		return true;
	}
	
	virtual public bool IsMostlySettled()
	{	// settled and aligned, possibly dragging, but the tile is placed conventionally
		if (!this.alignedWithParent) return false;
		if (this.IsMatched()) return false;
		
		return true;
	}
	#endregion
	#region Tile Size Functions
	public float GetTileWidth()
	{
		if (mSprite != null)
		{
			return mSprite.width;
		}
		
		return 0.0f;
	}
	
	public float GetTileHeight()
	{
		if (mSprite != null)
		{
			return mSprite.height;
		}
		
		return 0.0f;
	}
	
	public float CalculateWidthScreenRel()
	{
		float result = GetTileWidth() / Screen.width;
		return result;
	}
	
	public float CalculateHeightScreenRel()
	{
		float result = GetTileHeight() / Screen.height;
		result /= MonoSingleton<GameControl>.Instance.mScreenRatio;
		return result;
	}
	#endregion
	#region Calculations & Housekeeping	
	public void GetUIPanelRelativeLocalPosition(out Vector3 result)
	{
		result = Vector3.zero;
		
		// get the current parent zone
		BoardZone boardZone = GameControl.ActiveZone();
		if (boardZone == null)		return;
		
		// get reference to the widget containing the layout grid
		BoardPanelWidget uiPanel = boardZone.GetUIPanelWidget();
		if (uiPanel == null)		return;
		
		// fetch result
		result = uiPanel.GetScrollAdjustedLocalPosition();
		
		// should probably not hard-code these...
		result.x += this.transform.localPosition.x;
		result.y += this.transform.localPosition.y;
	}
	
	public override string ToString()
	{
		return string.Format("Tile@[{0}, {1}]", this.mGPos.mCol, this.mGPos.mRow);
	}
	
	#region Tile Properties
	virtual public void SetGridPos(GridPos gpos)
	{
		mGPos = gpos;
	}
	#endregion
	public void CalculateBounds()
	{
		if (mSprite != null)
		{
			GameCollection.CalculateWidgetCorners(mSprite, ref mSpriteCorners[0], ref mSpriteCorners[1], ref mSpriteCorners[2], ref mSpriteCorners[3]);
			mBounds.SetMinMax(mSpriteCorners[0], mSpriteCorners[2]);
		}
	}
	
	public bool PointInBounds(Vector3 point)
	{
		if (point.x.INRANGE(mBounds.min.x, mBounds.max.x))
		{	// we've sorted the x-bounds
			if(point.y.INRANGE(mBounds.min.y, mBounds.max.y))
			{	// contained in the max x/y bounds!
				return true;
			}
		}
		
		return false;
	}
	
	public bool Intersects(Bounds bounds, float sizeScaleFactor = 1f)
	{	// this is less than ideal because the scale factor argument does no use the
		// z axis as part of a single general-purpose vector... this can be refined and probably
		// should be for the future, as there would be performance gains to be had
		Vector3 myCenter = new Vector3(mBounds.center.x, mBounds.center.y);
		Bounds myBounds = new Bounds(myCenter, mBounds.size);
		
		// scale, since the max bounds of a tile intersection happens for tiles that are sqrt2 apart
		Vector3 otherCenter = new Vector3(bounds.center.x, bounds.center.y);
		Bounds otherBounds = new Bounds(otherCenter, sizeScaleFactor * bounds.size);
		
		return myBounds.Intersects(otherBounds);
	}
	
	#region Tile Movement Functions
	public void ResetVelocity(float velocity = 0f)
	{
		mVelocity = (velocity > 0.0f) ? velocity : 0.05f;
	}
	
	public void ResetMovement()
	{	// why does ResetMovement behave differently than MoveToPosition/FallToPosition
		// with regard to whether the client is responsible for setting appropriate bools?
		mIsMoving = false;
		mAllowMoveUpdates = false;
		mIsFalling = false;
		
		mDistSnapTo = mcMinDeltaPos;
		
		ResetVelocity();
		mInterpVel.Set(LbInterp.eType.kITLinear, GameControl.Board().TileAccelFall, mcMinDeltaVel);
	}
	
	virtual public void LocalPositionAdjustDepth()
	{}
	
	public void SetWorldPositionTemporary(Vector3 worldPos)
	{
		this.SetPosition(worldPos.x, worldPos.y);
		LocalPositionAdjustDepth();
		
		CalculateBounds();
		EvaluateParentGridTileAlignment();
	}

	public void SetWorldPosition(Vector3 worldPos)
	{
		this.SetPosition(worldPos.x, worldPos.y);
		LocalPositionAdjustDepth();
		
		mWorldPosHome = this.mXform.position;
		
		CalculateBounds();
		EvaluateParentGridTileAlignment();
	}
	
	public void RestoreWorldPosition()
	{
		this.SetPosition(mWorldPosHome);
		LocalPositionAdjustDepth();
		
		CalculateBounds();
		EvaluateParentGridTileAlignment();
		
		mIsMoving = false;
	}
	
	public void MoveToWorldPosition(Vector3 worldPos)
	{
		mWorldPosGoal.Set(worldPos.x, worldPos.y, 0.0f);
		mIsMoving = true;
		EvaluateParentGridTileAlignment();
	}
	
	public void FallToWorldPosition(Vector3 worldPos)
	{
		mWorldPosGoal.Set(worldPos.x, worldPos.y, 0.0f);
		mIsMoving = true;
		mIsFalling = true;
		EvaluateParentGridTileAlignment();
	}
	
	public void ClearWorldPositionGoal()
	{
		mWorldPosGoal = this.mXform.position;
		mIsMoving = false;
		
		ResetVelocity();
	}
	
	public bool UpdateMovementGoal()
	{
		if (canUpdateMovementGoal && this.mVelocityGoal > 0.0f)
		{
			// interpolate velocity
			mInterpVel.AsFloat(mVelocity, mVelocityGoal, Time.smoothDeltaTime, out mVelocity);
			
			// if velocity has equalized to a minimum speed there is no break in motion
			mInterpPos.Set(LbInterp.eType.kITLinear, mVelocity, mDistSnapTo);
			
			// interpolate position
			mIsMoving = mInterpPos.AsVector(this.mXform.position, mWorldPosGoal, Time.smoothDeltaTime, out msvResult);
			
			// stasis, drag & destructive inaccuracies could happen behind the scenes
			// so this should be invoked and momentum reset if the tile for some reason
			// won't ever reach the cutoff, and it helps in cases where the velocity is
			// overtuned in downstream adjustments
			if (!mIsMoving) ResetVelocity();
			SetWorldPositionTemporary(msvResult);
		}
		
		return mIsMoving;
	}
	#endregion
	#endregion
	#region Event Handling
	virtual public void OnInitialize()
	{
		mWidthScreenRel		= CalculateWidthScreenRel();
		mHeightScreenRel	= CalculateHeightScreenRel();
		
		mAlignDistScreenRel	= 0.3f * mHeightScreenRel;
	}
	
	override public void OnSpawned()
	{
		base.OnSpawned();
		
		EnableTile(true);
		ResetTile();
		OnInitialize();
	}

	virtual public void OnDespawned()
	{	// this perpetuates a lot of the virtual housekeeping methods...
		// see if those could be moved into the SPAWNER object, to hide
		// all the virtual methods that these guys do
		RemoveParentTileOwnership();
		GameControl.GameVFX().DetachAllVFX (this);
		mGPos.Invalidate();
		EnableTile(false);
	}

	virtual public void OnTileRespawned()
	{	// called when spawner moves the tile back into the play state
		// in a position on the board
		ResetRespawnTileID();
		RemoveParentTileOwnership();	// <-- forces the tile to be "stable" and not "aligned"
	}

	virtual public void OnChangedType()
	{
		mVFXGroupFilter = GameCollectionVFX.GroupFilter.UNCLASSIFIED;
		
		if (this.IsBasicGameTile())
		{
			mVFXGroupFilter = GameCollectionVFX.GroupFilter.BasicTiles;
		}
		
		else if (this.IsComboGameTile())
		{
			mVFXGroupFilter = GameCollectionVFX.GroupFilter.ComboTiles;
		}
		
		else if (this.IsDropTile())
		{
			mVFXGroupFilter = GameCollectionVFX.GroupFilter.DropTiles;
		}
		
		else if (this.IsPowerupTile())
		{
			mVFXGroupFilter = GameCollectionVFX.GroupFilter.PowerUpTiles;
		}
		
		else if (this.IsCollectibleGameTile())
		{
			mVFXGroupFilter = GameCollectionVFX.GroupFilter.CollectibleTiles;
		}
		
		ResetPhysicalProperties();

		GameControl.GameVFX().DetachAllVFX (this);
		GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Spawned);
		
		this.PlayBehaviorAnimation();
	}
	
	virtual public void OnTileMatched(GameCollectionVFX.TileEffect effect = GameCollectionVFX.TileEffect.Matched)
	{
		GameControl.Board().OnTileEffectEvent(this, effect);
	}

	virtual public void OnTileExploded(GameCollectionVFX.TileEffect effect = GameCollectionVFX.TileEffect.Explosion)
	{
		GameControl.Board().OnTileEffectEvent(this, effect);
	}
	
	virtual public void OnTileAutoDespawn(GameCollectionVFX.TileEffect effect = GameCollectionVFX.TileEffect.Despawned)
	{
		GameControl.Board().OnTileEffectEvent(this, effect);
	}
	
	virtual public void OnTileEnteredLimbo(GameCollectionVFX.TileEffect effect = GameCollectionVFX.TileEffect.Despawned)
	{
		GameControl.Board().OnTileEffectEvent(this, effect);
	}

	virtual public void OnTileCombined()
	{
		GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Combined);
	}
	
	virtual public float OnTileBounce()
	{
		float duration = PlayAnimation("TileBounce", AnimationBlendMode.Additive);
		return duration;
	}
	
	virtual public void OnTileNudge(Vector3 direction)
	{
		if (direction.x < 0.0f)
		{
			StopAnimation();
			PlayAnimation("TileNudgeLeft", AnimationBlendMode.Additive);
		}
		
		else if (direction.x > 0.0f)
		{
			StopAnimation();
			PlayAnimation("TileNudgeRight", AnimationBlendMode.Additive);
		}
		
		else if (direction.y < 0.0f)
		{
			StopAnimation();
			PlayAnimation("TileNudgeDown", AnimationBlendMode.Additive);
		}
		
		else if (direction.y > 0.0f)
		{
			StopAnimation();
			PlayAnimation("TileNudgeUp", AnimationBlendMode.Additive);
		}
	}
	
	virtual public void OnTileRevealed()
	{
		if (IsDropTile()) PlayAnimation("TileRevealed");
		GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Reveal);
	}
	
	virtual public void OnTileAttract()
	{
		GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Attract);
	}
	
	virtual public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
	{
		bool bRet = false;

		if (bRet == false)
		{	// NO event consumption happening here
			// all events are simply forwarded
			bRet |= NotifyEventStateMachine(eventID, data);
		}

		return bRet;
	}
	
	public bool QueueHighPriorityInternalEvent(LbEventID eventID, LbEventData data = null)
	{
		if (this.mStateMachine != null)
		{
			return this.mStateMachine.QueueHighPriorityInternalEvent(eventID, data);
		}
		
		return false;
	}
	
	public bool SendInternalEventImmediate(LbEventID eventID, LbEventData data = null)
	{
		if (this.mStateMachine != null)
		{
			return this.mStateMachine.SendInternalEventImmediate(eventID, data);
		}
		
		return false;
	}
	#endregion
	#region Unity Bootstrap Sequence
    override public void Awake()
	{
		SetupStateMachine(GetStateMachinePrefab());
		SetupSprite();
		SetupVFX();
		
		base.Awake();
	}
	
	virtual public void Start()
	{
	}
	#endregion
	#region Object Setup Helpers
	protected void SetupVFX()
	{
	}
	
	virtual protected bool SetupVFX(ParticleSystem vfxPrefab)
	{
		// no need to do anything if the prefab is already good
		if (vfxPrefab != null && vfxPrefab.GetComponent<ParticleSystem>() == null)
		{
			return false;
		}

		return true;
	}
	
	virtual protected LbStateMachine GetStateMachinePrefab()
	{
		return brainPrefab;	// NEW beCause the DN versions get's overridden here. Need a better way to do the player datas.
	}
	
	virtual protected void SetupStateMachine(LbStateMachine stateMachinePrefab)
	{
		if (stateMachinePrefab != null)
		{
			// sanity-check to avoid erroneously instantiating the state machine again after initialization
			if (this.mStateMachine != null) return;
			if (stateMachinePrefab.GetComponent<LbStateMachine>() == null) return;
			
			this.mStateMachine = (LbStateMachine)Instantiate(stateMachinePrefab);
			
			if (this.mStateMachine != null)
			{
				this.mStateMachine.transform.parent = this.transform;
			}
		}
		else
		{
			mStateMachine = GetComponent<LbStateMachine>();
		}
		
		if (mStateMachine != null)
		{
			this.mStateMachine.InitStateMachine();
			this.mStateMachine.SetOwnerGameObject(this.gameObject);
			this.mStateMachine.ResetCurrentState();
		}
	}
	
	virtual protected void SetupSprite(UISprite spritePrefab = null)
	{
		if (spritePrefab != null)
		{
			mSprite = spritePrefab;
			if (mSprite.GetComponent<UISprite>() == null)	mSprite = null;
		}
		
		if (mSprite == null)
		{
			mSprite = GetComponent<UISprite>();
			
			if (mSprite == null)
			{
				mSprite = GetComponentInChildren<UISprite>();
			}
		}
	}
	#endregion
	#region Logic Housekeeping
	protected bool NotifyEventStateMachine(LbEventID eventID, LbEventData data = null)
	{
		if (mStateMachine != null)
		{
			return mStateMachine.NotifyEvent(eventID, data);
		}
		
		return false;
	}
	#endregion
	#endregion
}
