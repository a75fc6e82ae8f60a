using UnityEngine;

//---------------------------------------------------------------

// Abstract base class for all SM states used by actors that use path nodes when moving
public class ActorState : LbState
{
	protected const float moveEaseTime = 0.1f;		// How long it should take a moving actor to travel between path nodes
	protected Actor parentActor = null;				// Cached, state machines can typically do things for just one game object, no allocs to check state machine owner whenever we need this reference
	protected ActorEnemy parentEnemy = null;		// Cached, state machines can typically do things for just one game object, no allocs to check state machine owner whenever we need this reference
	protected PathNodeBlocker mBlockerResults = new PathNodeBlocker();

	public ActorState (){}

	// Shared functionality 
	public Actor GetActor()		// Get the actor who owns this state
	{
		if(parentActor == null)
		{
			parentActor = LbUtil.GetComponentInParents<Actor>(mParentMachine.gameObject);
			parentEnemy = parentActor as ActorEnemy;
		}
		return parentActor;
	}
	
	public ActorEnemy GetEnemy()	// Check to count our owner as an enemy, if so return the actor as such
	{
		if(parentEnemy == null)
		{
			parentEnemy = LbUtil.GetComponentInParents<ActorEnemy>(mParentMachine.gameObject);
		}
		return parentEnemy;
	}

	public bool MakeRandomPathLocationDecision(Actor actor)
	{
		if(!actor.IsFollowingPath() && GameControl.ActiveZone().SetActorPatrolPath(actor))
		{
			return true;
		}
		return false;
	}
	
	public bool MakeAcquireTargetDecision(Actor actor, bool allowRetargeting = false)
	{
		if(!actor.HaveTarget() || !actor.IsFollowingPath() || (allowRetargeting && actor.HasTargetMoved()))
		{
			return GameControl.ActiveZone().SetActorTargetAndPath(Actor.Type.Hero, actor);
		}
		return false;
	}
	
	public bool MakeAttackActorDecision(Actor actor)
	{
		if(actor.IsWithinAttackRange() && QueueHighPriorityInternalEvent(LbEventID.Attack))
		{
			return true;
		}
		return false;
	}
	
	public bool MakeAttackTileDecision(Actor actor)
	{
		if(actor.CanTakeAction() && actor.NextPathNodeBlocked(ref mBlockerResults) && mBlockerResults.mGameTile != null && QueueHighPriorityInternalEvent(LbEventID.AttackTile))
		{
			return true;
		}
		return false;
	}
	
	public GridTile RetrieveNextPathStep(Actor actor)
	{
		GridTile nextGridTile = actor.pathGridNodeNext;
		if(nextGridTile != null)
		{
			if(!actor.CanMove()  || actor.ShouldWaitForIncomingDamage())
			{
				return null;
			}
			
			if(actor.IsBlockedByGridPathNode(nextGridTile, ref mBlockerResults))
			{
				if(mBlockerResults.mGameTile != null)
				{
					actor.MarkHasTakenAction();
				}
				else if(mBlockerResults.mActor != null 
				     && (!mBlockerResults.mActor.CanTakeAction() && mBlockerResults.mActor.TurnsTillNextAction() != 1 && mBlockerResults.mActor.moving == false))
				{
					actor.MarkHasTakenAction();
				}
				return null;
			}
		}
		
		return nextGridTile;
	}
	
	// LbState Interface
	public override void OnStateInitialize()	// Called after a state machine is fully constructed
	{
		GetActor ();
	}
	
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}
	
	public override void OnStateUpdate()
	{
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}

//---------------------------------------------------------------

public class ActorStateIdle : ActorState
{
	public ActorStateIdle() {}
	// Idle is the default state, it waits for target acquisition
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}

	public override void OnStateUpdate()
	{
		Actor actor = GetActor();
		if(!actor.IsAlive()) { return; }
		
		// Check zone scroll mode
		if(GameControl.Board().IsBoardModeSet(Game.BoardMode.ZoneScroll))
		{
			QueueInternalEvent(LbEventID.ZoneScrollBegin);
		}
		else if(actor.IsFollowingPath())
		{
			GridTile nextGridTile = RetrieveNextPathStep(actor);
			if(nextGridTile != null)
			{
				QueueInternalEvent(LbEventID.MoveToPos);
			}
		}
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}
