/*
 * Drives an enemy actor on the match board. It picks a mood from a fixed default or a shuffle bag,
 * turns match awards into health changes, and tells pathing when to wait for pending matches or
 * stop at tiles that other enemies block. Behaviour traits are bit flags in mEnemyBehavior.
 * Invincible, set for flame hazards once spawning completes, makes ChangeHealth ignore every
 * change, and with it all match damage. Spawn and despawn add and remove a HUD health widget when
 * mUseHealthBarUI is set, and EnableRendering shows or hides that widget together with the model.
 */
using System;
using UnityEngine;
using Collections = System.Collections;

[AddComponentMenu("GamePlay Systems/TBDEngine/Actors/ActorEnemy")]
public class ActorEnemy : Actor
{

  	// ---- VARS ----------------------------------------------------------------------------------
  	public ActorEnemy.EnemyType mEnemyType = EnemyType.UNTYPED;
  	public ActorEnemy.EnemyBehavior mEnemyBehavior = 0;
  	public float mWalkPauseTime;
  	public float mAttentionSpan;
  	public int[] mMoodWeights = new int[ 4 ];
    public LbRNGShuffleBag<Actor.Mood> mBagMoods = new LbRNGShuffleBag<Actor.Mood>(100); 
  	
  	//reusable references
  	public EnemySet.ID mEnemySetID	{get; set;}


  	// ---- METHODS ----------------------------------------------------------------------------------
    //this is a flags enum, so we define related methods called to specifically set flags, clear flags, and check flags
    public void SetEnemyBehavior(EnemyBehavior type)
    {
        // Bitwise OR adds the given bits and keeps any already set, so setting the same flag twice
        // changes nothing.
        mEnemyBehavior |= type;
    }
    public void ClearEnemyBehavior(EnemyBehavior type)
    {
        // Masks out only the given bits; flags not named in type stay as they were.
        mEnemyBehavior &= (~type);
    }
    public bool IsEnemyBehavior(EnemyBehavior type)
    {
        // True only when every bit of type is set. With Boomer|Invincible (0x11) stored, asking
        // for Invincible gives 0x11 & 0x10 == 0x10, which is true. Asking for Boomer|Popper (0x03)
        // gives 0x01, which is false.
        return ( (mEnemyBehavior & type) == type );
    }

    public override void ChooseCurrentMood()
    {
		// A default mood other than UNSPECIFIED always wins. The shuffle bag is drawn from only
		// when no default is set, and Aggressive is the fallback when the bag is empty.
		if (mMoodDefault != Actor.Mood.UNSPECIFIED)
		{
			mMood = mMoodDefault;
		}
		else if (mBagMoods.Count > 0)
		{
			mMood = mBagMoods.NextItem();
		}
		else
        {
            mMood = Actor.Mood.Aggressive;
		}
    }

    public override int ChangeHealth(int delta)
    {
        // Invincible enemies return their current health untouched without reaching the base, so
        // neither damage nor healing applies.
        if ( IsEnemyBehavior(EnemyBehavior.Invincible) )
        {
            return ( mHealthCurrent );
        }
        else
        {
            return ( base.ChangeHealth(delta) );
        }
    }
	

	//NOTE: can overwrite this function when an enemy has special movement rates
	public override float GetMovementSpeed(Actor.Mood moodType)
	{
		// Walk speed is the default. Aggressive uses the jog speed and Flee the run speed; any
		// other mood keeps mSpeedMove.
		float speed = mSpeedMove;
		if (moodType == Mood.Aggressive)
		{
			speed = mSpeedJog;
		}
		else if (moodType == Mood.Flee)
		{
			speed = mSpeedRun;
		}
		
		return speed;
	}	
	
	public override bool Matches(Tile queryTile)
	{
		if (IsDirectlyMatchable())			// just a way to handle ignore/indirect/direct matches differently
		{
			// An enemy standing on the tile takes precedence, so its actor match type is compared
			// instead of the tile's own type.
			Actor matchActor = queryTile.assignedEnemy;
			if (matchActor != null)
			{
				return Matches(matchActor.mActorMatchType);
			}
			else
			{
				return Matches(queryTile.mTileMatchType);
			}
		}
		// Enemies that are not directly matchable never match by tile type here.
		return false;
	}
	
    public override int ApplyMatchDamage(Game.MatchAward award, Tile.MatchType matchTypeOfAward)
    {
        // Branches are tried in order, so an auto-kill award kills outright and explosive effects
        // hurt regardless of match type. None of this runs while takingDamage is set, yet the base
        // method is still called afterwards.
        if (! takingDamage) 
        {
            if (award == Game.MatchAward.BlastEnemyAutoKill)
            {
                Kill();
            }
            else if ( GameControl.GameVFX().IsEffectExplosive(award) )
            {
                // Damage amounts come from the board and are negated because ChangeHealth takes a
                // signed delta.
                ChangeHealth(-GameControl.Board().ActorComboBombDamage);
            }
            else if ( Matches(matchTypeOfAward) )
            {
                // A match type that counts as indirect deals the adjacent-match damage; any other
                // matching type deals the direct-match damage.
                if ( Tile.IsTypeIndirectlyMatchable(matchTypeOfAward) )
                {
                    ChangeHealth(-GameControl.Board().ActorAdjacentMatchDamage);
                }
                else
                {
                    ChangeHealth(-GameControl.Board().ActorDirectMatchDamage);
                }
            }
            else
            {
                // An award that does not match is rejected, and this class's OnDamageRejected does
                // nothing.
                OnDamageRejected();
            }
       }
       
       return ( base.ApplyMatchDamage(award, matchTypeOfAward) );
    }


    public override bool ShouldWaitForIncomingDamage()
    {
        BoardManager board = GameControl.Board();
        GridTile gridCurrentPathNode = this.pathGridNodeCurrent;
        
        // Without a current path node there is nothing to wait for, and the result is false.
        if ( gridCurrentPathNode != null)
        {
            if ( IsIndirectlyMatchable() )
            {
                //  X X X        * As long as all attack tiles are included in this cluster, I do not have to specify each path node
                //  X | X
                //  X X X
                
	            Tile matchTile;
	            
	            // Checks the node's own tile, then its four orthogonal neighbours. For a node at
	            // column 3, row 4 that is (3,4), (2,4), (3,3), (4,4) and (3,5). Any one matched
	            // tile is enough to return true.
	            matchTile = board.GetMatchableTileAtGPos(gridCurrentPathNode.mGPos, false, false);
	            if (matchTile != null && matchTile.IsMatched())
	            	return (true);
	            	
	            matchTile = board.GetMatchableTileAtGPos(gridCurrentPathNode.mGPos.mCol-1, gridCurrentPathNode.mGPos.mRow, false, false);
	            if (matchTile != null && matchTile.IsMatched())
	            	return (true);

	            matchTile = board.GetMatchableTileAtGPos(gridCurrentPathNode.mGPos.mCol, gridCurrentPathNode.mGPos.mRow-1, false, false);
	            if (matchTile != null && matchTile.IsMatched())
	            	return (true);

	            matchTile = board.GetMatchableTileAtGPos(gridCurrentPathNode.mGPos.mCol+1, gridCurrentPathNode.mGPos.mRow, false, false);
	            if (matchTile != null && matchTile.IsMatched())
	            	return (true);

	            matchTile = board.GetMatchableTileAtGPos(gridCurrentPathNode.mGPos.mCol, gridCurrentPathNode.mGPos.mRow+1, false, false);
	            if (matchTile != null && matchTile.IsMatched())
	            	return (true);
            }
            else
            {
                //  X X X        
                //  X * X         X = attack tiles we do not check
                //  X X X

	            Tile matchTile = board.GetMatchableTileAtGPos(gridCurrentPathNode.mGPos, false, false);
	            if (matchTile != null && matchTile.IsMatched())
	            	return (true);
            }
        }

        return ( false );
    }
	
	
	public override bool IsBlockedByGridPathNode(GridTile gridPathNode, ref PathNodeBlocker results)
	{
		// Results are cleared first, so a caller never sees blocker data left from a previous
		// query, even when the node is null.
		results.Reset();
		
        if ( gridPathNode != null ) 
        {
            // Enemy blocking reported by the active zone returns at once; otherwise the base Actor
            // decides.
            if ( GameControl.ActiveZone().GetEnemiesBlockingGridTile(this, gridPathNode, ref results) )
            {
                return ( true );
            }
        }
        return ( base.IsBlockedByGridPathNode(gridPathNode, ref results) );
	}


  	// ----------------------------------------------------------------------------------------------------------------
	public override bool CanMove()
    {
        return ( CanTakeAction() );
    }
	
	
	// ----------------------------------------------------------------------------------------------------------------
    public override int TurnsTillNextAction()
    {
        return ( mTurnTracker.TurnsTillNextAction() );
    }

  	// ---- LIFECYCLE (Unity interface methods) ---- 
	public override void EnableRendering(bool isEnabled = true)
    {
        base.EnableRendering(isEnabled);
        // The HUD health widget follows the model's visibility.
        MonoSingleton<UIController>.Instance.GetHud<InGameHud>().EnableActorHealthWidget(this, isEnabled);
    }


    // called by parent Actor in OnSpawnedComplete()
    public override void OnSpawned()
    {
        base.OnSpawned();
        
        if (mUseHealthBarUI)
        {
            // The widget is added only when mUseHealthBarUI is set, and OnDespawned removes it
            // under the same flag. The two calls stay paired as long as the flag does not change
            // in between.
            MonoSingleton<UIController>.Instance.GetHud<InGameHud>().AddActorHealthWidget(this);
        }
    }
    public override void OnSpawnedComplete()
    {
        base.OnSpawnedComplete();
        
        // Flame hazards become invincible after spawning completes, so ChangeHealth ignores them
        // from then on.
        if (mEnemyType == EnemyType.HazardFlames)
        {
            this.SetEnemyBehavior(EnemyBehavior.Invincible);
        }
    }

    public override void OnDespawned()
    { 
        base.OnDespawned();

        if (mUseHealthBarUI)
        {
            MonoSingleton<UIController>.Instance.GetHud<InGameHud>().RemoveActorHealthWidget(this);
        }
   }


	// ---- CALLBACKS ----
	// vibration, FX, sfx, effects on actor, etc
	// NOTE: Actor class will call the appropriate base class so that class hierarchy is preserved
    public override void OnDamaged()
    {
        GameCollectionVFX vfx = GameControl.GameVFX();
        // The damaged effect is attached before the base Actor handling runs.
        vfx.AttachVFX(this, GameCollectionVFX.ActorEffect.Damaged);

        base.OnDamaged();
    }
    public override void OnDamageRejected()
    {
    }

    public override void OnDeathBegin()
    {
        base.OnDeathBegin();            // added behavior

        // Boomers add an explosion sound after the base death handling.
        if ( IsEnemyBehavior(EnemyBehavior.Boomer) )
        {
            PlaySoundFX("EnemyExplosion");
        }
    }


    // ----------------------------------------------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();                   // added behavior

        // Marks this actor as an enemy after base setup, then validates its data.
        type = Type.Enemy;
        ValidateActorEnemyData(this);
    }


	// ---------------------------------------------------------------------------------------
	public static void ValidateActorEnemyData(ActorEnemy enemy)
	{
		// A null enemy is silently ignored; otherwise validation is the base Actor check.
		if (enemy == null)
		{
			return;
		}
		
        Actor.ValidateActorData(enemy);
	}
	
	
	// ----------------------------------------------------------------------------------------------------------------
	protected override void SetupModel()
	{
		base.SetupModel();
		
        if (mModelPrefab != null)
        {
            // Passing true includes inactive children. The first transform named L_hand becomes
            // the attachment point; if none exists, the locator keeps whatever value it already
            // had.
            Transform[] children = mModelPrefab.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in children)
            {
                if (child.name == "L_hand")
                {
                    mAttachmentLocator = child;
                    break;
                }
            }
		}
	}


	// ----------------------------------------------------------------------------------------------------------------
    protected override bool SetupAnimSequencer()
    {
        // The sequencer is initialised only when base setup succeeds, but true is returned either
        // way.
        if (base.SetupAnimSequencer() == true)
        {
            mAnimSequencer.Init(mSprite, mAnimator, this);
        }
        
        return ( true );
    }




  	// ---- ENUMS ----
  	public enum EnemyType                   // these go in the database, so don't mess with existing items else you have to remap them in the level data
    {
        /// <summary>
        /// Values are implicit, UNTYPED 0 through Sphynx 6, so each name's number depends on its
        /// position in the list.
        /// </summary>
        UNTYPED,
        HazardFlames,
        Jackal,
        Mummy,
        Scarab,
        Skeleton,
        Sphynx,
    };
    [Flags]
    public enum EnemyBehavior
    {
        /// <summary>
        /// Each value is a distinct bit, so behaviours combine in one field. ChangeHealth reads
        /// Invincible and OnDeathBegin reads Boomer.
        /// </summary>
        Boomer = 0x0001,
        Popper = 0x0002,
        Breaker = 0x0004,
        LootBag = 0x0008,
        Invincible = 0x0010,
    };
}
