/*
 * Waits for the board to finish its last play, then asks the objectives for the final outcome and
 * broadcasts it, carrying the moves left as recorded when this state was entered.
 */
using UnityEngine;

public class GameControlStateEndPlay : GameControlStateBase
{
	private int mMovesLeftWhenPlayEnded;

	public GameControlStateEndPlay()
		: base()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		base.OnStateEnter(eventID, data);
		
		mMovesLeftWhenPlayEnded = GameControl.Objectives().GetMovesRemaining();

		// -1 is Unity's never-sleep setting; the game-over state sets it back to -2 on exit.
		Screen.sleepTimeout = -1;
	}
	
	public override void OnStateUpdate()
	{
	}

	public override bool NotifyEvent(LbEventID eventID, LbEventData data)
	{
		if (LbEventID.BoardPlayHasEnded == eventID)
		{
			LbEventID gameStatusEventID;
			if (GameControl.Objectives().EvaluateObjectivesFinal(out gameStatusEventID))	
			{
				LbEventSys.Instance.Broadcast(gameStatusEventID, new LbEventData() { miParam0 = this.mMovesLeftWhenPlayEnded });
			}
		}

		return false;
	}
}
