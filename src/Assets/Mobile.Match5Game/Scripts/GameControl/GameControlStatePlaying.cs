/*
 * Drives active play. Each frame it updates the objectives and locks input once a win or loss is
 * reported. While the board's tiles are settled, it either switches into a treasure-collecting
 * mode or ends play by finishing the board and queuing CtrlGameEndPlay.
 */
using UnityEngine;

public class GameControlStatePlaying : GameControlStateBase
{
	protected enum eStatus
	{
		Normal,
		/// <summary>
		/// Entered when the objectives report CtrlGameLoseGoGetTreasures; input is limited to path
		/// tiles until another result arrives.
		/// </summary>
		GoGetTreasures,
	}
	
	protected GameControlStatePlaying.eStatus mStatus;

	public GameControlStatePlaying()
		: base()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		mStatus = eStatus.Normal;
		GameControl.Objectives().RefreshObjectives();
		GameControl.Board().LockInput(false);
	}
	
	public override void OnStateUpdate()
	{
		BoardManager boardMan = GameControl.Board();
		GameObjective objMan = GameControl.Objectives();

		LbEventID statusEventID = LbEventID.NULL;
		
		bool processedObjectives = objMan.UpdateObjectivesCheckEndOfLevel(out statusEventID);
		if ((processedObjectives) && 
		     ((statusEventID == LbEventID.CtrlGameWin) || 
		 	 (statusEventID == LbEventID.CtrlGameLose)))
		{
			boardMan.LockInput(true);
		}
		
		if (boardMan.statusTilesSettled)
		{
			bool attemptEnd = false;
			// Nothing happens while no result is reported, so play continues until the objectives
			// return an event.
			if (LbEventID.NULL != statusEventID)
			{
				switch (mStatus)
				{
				case eStatus.Normal:
					if (statusEventID == LbEventID.CtrlGameLoseGoGetTreasures)
					{
						OnStatusGoGetTreasures(true);
					}
					else
					{
						attemptEnd = true;
					}
					break;
				case eStatus.GoGetTreasures:
					// In treasure mode, any other non-null result restores the normal UI and ends
					// play; a repeated treasure result keeps the mode.
					if (statusEventID != LbEventID.CtrlGameLoseGoGetTreasures)
					{
						OnStatusGoGetTreasures(false);
						attemptEnd = true;
					}
					break;
				}
			}
			
			if (attemptEnd)
			{
				boardMan.OnFinishPlay();
				QueueInternalEvent(LbEventID.CtrlGameEndPlay, null);
			}
		}
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		// Clean up the board if we're exiting to the main menu
		//		
		if (eventID == LbEventID.CtrlQuit )
		{
			// Only a quit tears the board down; other exits keep it for the next state.
			GameControl.Board().DeinitForLevel();
		}
		
		// Input is locked on every exit, and OnStateEnter unlocks it on re-entry.
		GameControl.Board().LockInput(true);
	}
	
	private void OnStatusGoGetTreasures(bool enabled)
	{
		BoardManager boardMan = GameControl.Board();
		
		if (enabled)
		{
			mStatus = eStatus.GoGetTreasures;
			boardMan.LockInput(false);
			boardMan.LimitInputPathTilesOnly(true);
			UIController.Instance.GetHud<InGameHud>().BottomBarVisible = false;

			// Disable the options button
			UIController.Instance.GetWidget<OptionsWidget>().Hide();

			// Show reminder in top
			UIController.Instance.GetWidget<GetTreasureReminderWidget>().Show();
		}
		else
		{
			mStatus = eStatus.Normal;
			UIController.Instance.GetHud<InGameHud>().BottomBarVisible = true;

			// Re-enable the options button
			UIController.Instance.GetWidget<OptionsWidget>().Show();

			// Hide reminder
			UIController.Instance.GetWidget<GetTreasureReminderWidget>().Hide();

			boardMan.LimitInputPathTilesOnly(false);
		}
	}
}
