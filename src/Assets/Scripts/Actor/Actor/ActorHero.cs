/*
 * Controls the player's hero. It picks a mood from the level's mechanics and goal, decides which
 * path nodes block it, and manages the single tool held at the model's item locator. Awake caches
 * the move and continue-play abilities from the same object; EnableActor, IsBlockedByGridPathNode
 * and OnSpawned rely on the move ability being present. Spawning resets the move tool and sets a
 * flag so that the next Update passes each always-equipped tool in the zone's tool list to
 * EquipTool, and despawning unequips the tool. Death and continue events are forwarded to the
 * continue ability when it exists.
 */
using System;
using UnityEngine;
using Collections = System.Collections;

[AddComponentMenu("GamePlay Systems/MatchZ/Actors/ActorHero")]
public class ActorHero : Actor
{
    public enum HeroType
    {
        UNTYPED,
        
        Male,
        Female,
    };
    
  	// ---- VARS -----------------------------------------------------------------------------
    public ActorHero.HeroType mHeroType = HeroType.UNTYPED;
    [NonSerialized]
    public HeroSet.ID mHeroSetID = HeroSet.ID.Hero01;

    [NonSerialized]
	public HeroAbility mEquippedTool;

    //cached abilities
    [NonSerialized]
	public HeroAbilityMove mMoveAbility;
    [NonSerialized]
	public HeroAbilityContinuePlay mContinueAbility;
    
    /// <summary>
    /// Set by OnSpawned and cleared by the next Update, which then runs the auto-equip pass once.
    /// </summary>
    bool mbCheckEquipment = false;

  	// ---- METHODS ---------------------------------------------------------------------------
	public override void EnableActor(bool isEnabled = true)
	{
        if (isEnabled)
        {
            // The move ability is told about the change before the base Actor enables or disables
            // itself.
            mMoveAbility.OnStatusIdle();
        }
        else
        {
            mMoveAbility.OnStatusDisabled();
        }
        
	    base.EnableActor(isEnabled);
	}
	
	
	public void EquipTool(HeroAbility tool)
	{
	    // Only one tool is held, so any current tool is unequipped first. Without an attachment
	    // locator the new tool is not equipped, which leaves the hero holding nothing.
	    if (mEquippedTool != null)
	    {
	        UnequipTool();
	    }
	    
	    if (mAttachmentLocator != null)
	    {
		    mEquippedTool = tool;
		    mEquippedTool.Equip(mAttachmentLocator);
		}
	}
	public void UnequipTool()
	{
	    // Does nothing when no tool is equipped, so OnDespawned and EquipTool call it
	    // unconditionally.
	    if (mEquippedTool != null)
	    {
	        mEquippedTool.Unequip();
	        mEquippedTool = null;
	    }
	}

    public override void ChooseCurrentMood()
    {
        // Standard mechanics force Wander even on an Escape level. Flee is chosen only for Escape
        // goals under other mechanics.
        if ( MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.Standard) )
        {
            mMood = Actor.Mood.Wander;
        }
        else if ( MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.Escape) )
        {
            mMood = Actor.Mood.Flee;
        }
        else
        {
            mMood = Actor.Mood.Wander;
        }
    }


	// ----------------------------------------------------------------------------------------------------------------
	public override bool CanMove()
    {
        return (CanTakeAction());
    }
	
	
	// ----------------------------------------------------------------------------------------------------------------
    public override bool IsBlockedByGridPathNode(GridTile gridPathNode, ref PathNodeBlocker results)
    {
		results.Reset();
        if (gridPathNode != null)
        {
			// With the move ability active, only an enemy assigned to the node blocks, and that
			// enemy is reported in results.mActor. The zone's usual enemy-blocking check is
			// skipped in this case.
			if (mMoveAbility.IsActive())	// this means the player bypassed normal game movement rules
			{
				if (gridPathNode.assignedEnemy != null)
				{
					results.mActor = gridPathNode.assignedEnemy;
					return ( true );
				}
			}
			else
			{
		        if ( GameControl.ActiveZone().GetEnemiesBlockingGridTile(this, gridPathNode, ref results) )
		        {
		            return ( true );
		        }
			}
        }
        return ( base.IsBlockedByGridPathNode(gridPathNode, ref results) );
    }

	public override void CopyActorSettings(Actor otherActor)
	{
		// Only another hero's current path node is copied. Any other actor, or null, leaves this
		// hero unchanged.
		if (otherActor != null && otherActor.type == Type.Hero)
		{
			pathGridNodeCurrent = otherActor.pathGridNodeCurrent;
		}
	}

	
	// ---------------------------------------------------------------------------------------
	public override void Revive(GridTile gridReviveAt = null)
	{
		// The state machine and health are reset before any tile change.
		this.ResetStateMachine();

		this.ResetHealth();

		if (gridReviveAt != null)
		{
			// An actor already on the revive tile is killed and unassigned first, so the tile
			// holds only the hero. With no tile given, the hero revives where it stands.
			Actor prevActor = gridReviveAt.assignedEnemy;
			if (prevActor != null)
			{
				prevActor.Kill();
				GameControl.ActiveZone().ClearActorGridTileAssignment(prevActor);
			}
			GameControl.ActiveZone().AssignActorToGridTile(this, gridReviveAt);
		}
	}

	// ---------------------------------------------------------------------------------------
	public bool IsReadyToContinuePlay()
	{
		// Without a continue ability the hero is always ready; otherwise ready means that ability
		// is not active.
		if (mContinueAbility != null)
		{
			return ( !mContinueAbility.IsActive() );
		}
		return ( true );
	}
	
	
    // ---- LIFECYCLE (Unity interface methods) ---- 
	// called by parent Actor in OnSpawnedComplete()
	public override void OnSpawned()
	{
		base.OnSpawned();
		
		mMoveAbility.ResetTool();
		
		// Equipping is deferred to the next Update rather than done here.
		mbCheckEquipment = true;
	}
	public override void OnDespawned()
	{
		UnequipTool();
		base.OnDespawned();
	}
	
	
	// ---- CALLBACKS ----
	// vibration, FX, sfx, effects on actor, etc
	// parent Actor should call the following VCalls, base class call with parent's method implementation can be used to ensure class hierarchy is preserved
	public override void OnDamaged()
	{
		base.OnDamaged();
	}
	public override void OnAttack()
	{
		if (mEquippedTool != null)
		{
			mEquippedTool.PlayUseAnimation();
		}
	}
	public override void OnDeathBegin()
	{
		if (mContinueAbility != null)
		{
			mContinueAbility.OnDeathBegin();
		}
		
		// VFX are detached both here and again in OnDeathEnd.
		GameControl.GameVFX().DetachAllVFX(this);
	}
	public override void OnDeathEnd()
	{
		GameControl.GameVFX().DetachAllVFX(this);
	}
	
	public void OnContinueFromRetreat()
	{
		if (mContinueAbility != null)
		{
			mContinueAbility.OnContinueFromRetreat(); 
		}
	}
	public void OnContinueWithExtraMoves()
	{
	    if (mContinueAbility != null)
	    {
            mContinueAbility.OnContinueWithExtraMoves();
        }
	}


    // ----------------------------------------------------------------------------------------------------------------
    public override void Awake()
    {
		base.Awake();				// added behavior

		type = Type.Hero;
		mMoveAbility = GetComponent<HeroAbilityMove>();
		mContinueAbility = GetComponent<HeroAbilityContinuePlay>();
	}
	void Start()
	{
	}
	public override void Update()
	{
	    if (mbCheckEquipment)
	    {
	        // The flag is cleared before the loop, so the pass runs once per spawn.
	        // FirstItem/NextItem walk the tool list until null. Each Always tool goes through
	        // EquipTool, which unequips the previous one, so with several such tools the last one
	        // found stays equipped.
	        mbCheckEquipment = false;
	        
            for (HeroAbility tool = GameControl.ZoneManager().ToolList.FirstItem(); tool != null; tool = GameControl.ZoneManager().ToolList.NextItem())
            {
                if (tool.mEquipType == HeroAbility.EquipType.Always)
                {
                    this.EquipTool(tool);
                }
            }
	    }

        base.Update();            // added behavior
	}
	
	
	// ----------------------------------------------------------------------------------------------------------------
	protected override void SetupModel()
	{
		base.SetupModel();
		if (mModelPrefab != null)
		{
			Transform[] children = mModelPrefab.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in children)
			{
				// The first transform named LCR_Item, inactive children included, becomes the tool
				// attachment point.
				if (child.name == "LCR_Item")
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
        // Returns true even when base setup fails; the sequencer is initialised only on success.
        if (base.SetupAnimSequencer() == true)
        {
            mAnimSequencer.Init(mSprite, mAnimator, this);
        }
        
        return ( true );
    }
}
