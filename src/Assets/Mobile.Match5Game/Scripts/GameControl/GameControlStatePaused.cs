/*
 * Holds the game paused and, on the first update where GameControl reports play is running, queues
 * Exit to leave the state.
 */
using UnityEngine;

public class GameControlStatePaused : GameControlStateBase
{
	public GameControlStatePaused()
		: base()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}
	
	public override void OnStateUpdate()
	{
		if (MonoSingleton<GameControl>.Instance.IsPlaying()) {
			
			QueueInternalEvent(LbEventID.Exit, null);
		}
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}
