/*
 * Keeps one active tutorial description at a time, passes the game events it listens for to an
 * LbStateMachine on the same GameObject, and records finished tutorials in the local player data.
 * A tutorial is run in order: PrepareTutorial looks it up by name, BeginTutorial moves its step
 * cursor to the first step and turns the state machine on, and AdvanceToNextStep or
 * ReturnToPreviousStep move the cursor in TutorialDesc. FinishTutorial or
 * OnCompletedCurrentTutorial then record the tutorial name, save, and log analytics, and the
 * second one may go straight on to the level's second tutorial. TutorialStepDesc holds per-step
 * data, and its constructors turn 1-based board coordinates into 0-based GridPos values.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

/// <summary>
/// This object is responsible for managing tutorial logic for the Match-Z game board and
/// its 2d screen elements that are used for tutorial purposes.
/// </summary>
[AddComponentMenu("GamePlay Systems/MatchZ/Manager/Tutorial Manager")]
public class GameTutorial : MonoSingleton<GameTutorial>, ILbEventListener
{
	// Members
	protected TutorialDesc mActiveTutorial;
	protected GridPos mGPosAwaitingInput;

	/// <summary>
	/// Taken from this GameObject in InitStateMachine and may stay null, in which case every
	/// state-machine call here is skipped.
	/// </summary>
	protected LbStateMachine mStateMachine;

	/// <summary>
	/// The catalogue that FindTutorial searches by name and MarkAllTutorialsCompleted walks.
	/// </summary>
	protected Game.Tutorials msTutorialList = new Game.Tutorials();

	//------------------------------------------------------
	public void ResetTutorialManager()
	{
		mActiveTutorial = null;
		// Turning the state machine off also resets its current state, so the next BeginTutorial
		// starts it from its initial state.
		ActivateStateMachine(false);
	}

    public bool HasCompletedTutorial( int levelIndex, string tutName )
    {
        if ( string.IsNullOrEmpty(tutName))
        {
            return true;    // tutorial good to go when there's no name..
        }

        TutorialDesc tutDesc = FindTutorial(tutName);
        if ( tutDesc == null )
        {
            return true;    // cant find tut..so it must already be complete since this is guaranteed data
        }

        // Example: with the highest completed index at 4, level 5 is not yet completed unless the
        // name was already recorded, while level 4 counts as completed because 4 < 4 is false.
        int highestCompletedLevelIndex = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex;

        // treated as completed once the player has already progressed to or past this level
        return MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CompletedTutorials.Contains(tutName) || !( highestCompletedLevelIndex < levelIndex );
    }
	//------------------------------------------------------
    public bool PrepareTutorial(string tutName)
    {
        // The active tutorial is replaced even when the lookup fails, so an unknown name clears
        // any tutorial that was running and returns false.
        mActiveTutorial = FindTutorial(tutName);
        if (mActiveTutorial != null)
        {
            return true;
        }

        return mActiveTutorial != null;
    }
	//------------------------------------------------------
	public bool ShouldBeginTutorial()
	{
		return (mActiveTutorial != null);
	}
	//------------------------------------------------------
	public bool BeginTutorial()
	{
		if(mActiveTutorial != null)
		{
			// Catalogue descriptions are shared objects, so the cursor is reset here to restart a
			// tutorial that was run before or was left at the inactive value of -1.
			mActiveTutorial.mCurrentStep = TutorialDesc.mcStepFirst;
			ActivateStateMachine(true);
			return true;
		}
		
		return false;
	}
	//------------------------------------------------------
	public void FinishTutorial()
	{
		// This guard is needed because MarkCurrentTutorialCompleted reads mActiveTutorial without
		// checking it.
		if(!IsActive())
			return;

		MarkCurrentTutorialCompleted();
		ResetTutorialManager();
	}
	//------------------------------------------------------
	public bool IsActive()
	{
		return (mActiveTutorial != null);
	}

	//------------------------------------------------------
	public bool CanUseToolCancelButtonInActiveTutorial()
	{
		if(!IsActive())
		{
			return true; // only relevant from the POV of lockdown-ish phases of the active tutorial.
		}
		
		return mActiveTutorial.mCanCancelToolUsageDuringTutorial;
	}

	//------------------------------------------------------
	public TutorialStepDesc GetCurrentStep()
	{
		if(mActiveTutorial != null)
		{
			return mActiveTutorial.GetCurrentStep();
		}
		
		return null;
	}
	//------------------------------------------------------
	public bool AdvanceToNextStep()
	{
		if(mActiveTutorial != null)
		{
			return mActiveTutorial.AdvanceCurrentStep();
		}
		
		return false;
	}

	//------------------------------------------------------
	public bool ReturnToPreviousStep()
	{
		if(mActiveTutorial != null)
		{
			return mActiveTutorial.ReturnToPreviousStep();
		}
		
		return false;
	}

	//------------------------------------------------------
	public GridPos WaitingForInputAtGPos()
	{
		return mGPosAwaitingInput;
	}
	//------------------------------------------------------
	public void MarkCurrentTutorialCompleted()
	{
		// Saving, analytics and social logging happen only the first time a name is recorded, so
		// calling this again for the same tutorial writes nothing.
		if(!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CompletedTutorials.Contains(mActiveTutorial.mTutorialName))
		{
			MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CompletedTutorials.Add(mActiveTutorial.mTutorialName);
			MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(saveImmediate:true);
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Tutorial_Completed", new Dictionary<string,object>{{"Tutorial_Name", mActiveTutorial.mTutorialName}});
			MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LogCompletedTutorial(mActiveTutorial.mTutorialName);
        }
    }

	public void MarkAllTutorialsCompleted()
    {
        // Adds every catalogue name without analytics or social logging, then saves once even if
        // nothing new was added.
        foreach ( TutorialDesc tutDesc in msTutorialList.Descriptions )
        {
            if (!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CompletedTutorials.Contains(tutDesc.mTutorialName))
            {
                MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CompletedTutorials.Add(tutDesc.mTutorialName);
            }
        }
        MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(saveImmediate: true);
    }

    //------------------------------------------------------
    public void OnCompletedCurrentTutorial()
    {
        MarkCurrentTutorialCompleted();

        // Goes on to the level's second tutorial only when it differs from the one just finished
        // and is not yet completed for the current level; PrepareTutorial replaces the active
        // tutorial and BeginTutorial restarts the state machine.
        if (mActiveTutorial != null &&
            mActiveTutorial.mTutorialName != MonoSingleton<LevelData>.Instance.mTutorialStringId2 &&
            !HasCompletedTutorial(MonoSingleton<LevelData>.Instance.level, MonoSingleton<LevelData>.Instance.mTutorialStringId2) )
        {
            PrepareTutorial(MonoSingleton<LevelData>.Instance.mTutorialStringId2);
            BeginTutorial();
        }
        else
        {
            ResetTutorialManager();
        }
    }

	//------------------------------------------------------
	// ILbEventListener interface
	public virtual bool NotifyEvent(LbEventID eventID, LbEventData data = null)
	{	
		// Events are forwarded whether or not a tutorial is active; the result is the state
		// machine's answer, or false when there is no state machine.
		return SendToStateMachine(eventID, data);
	}
	
	//------------------------------------------------------
	// MonoBehaviour Virtuals...
	public override void Awake()
	{
		base.Awake();
	}
	//------------------------------------------------------
	void Start()
	{
		// The state machine is looked up before the listeners are added, so events that arrive
		// later have somewhere to go.
		InitStateMachine();
		
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardMatch);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerToolTriggered);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerToolPortraitTriggered);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerToolFinished);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerToolCanceled);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ActorStartedMoving);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ActorArrived);
	}
	//------------------------------------------------------
	void Update()
	{
	}
	
	//------------------------------------------------------
	// Internal
	//------------------------------------------------------
	protected void InitStateMachine()
	{
		// GetComponent returns null when the component is missing.
		mStateMachine = this.gameObject.GetComponent<LbStateMachine>();
		if(mStateMachine != null)
		{
			mStateMachine.SetOwnerGameObject(this.gameObject);
		}
	}

	protected bool SendToStateMachine(LbEventID eventID, LbEventData data = null)
	{
		if(mStateMachine != null)
		{
			return mStateMachine.NotifyEvent(eventID, data);
		}
		
		return false;
	}

	protected void ActivateStateMachine(bool bActivate)
	{
		if(mStateMachine!=null)
		{
			// Because the state machine was fetched from this GameObject, this also turns the
			// manager's own GameObject on or off.
			mStateMachine.gameObject.SetActive(bActivate);
			mStateMachine.ResetCurrentState();
		}
	}

	protected Game.TutorialDesc FindTutorial(string tutName)
	{
		// Linear scan where the first matching name wins, so a later description with the same
		// name is never returned.
		for(int i=0; i<msTutorialList.Descriptions.Length; ++i)
		{
			if(msTutorialList.Descriptions[i].mTutorialName == tutName)
			{
				return msTutorialList.Descriptions[i];
			}
		}
		
		return null;
	}
}

namespace Game
{
/// <summary>
/// Holds a tutorial's name, its ordered steps and a step cursor that is either mcStepInactive or an
/// index into maSteps.
/// </summary>
[System.Serializable]
public class TutorialDesc
{
	/// <summary>
	/// Marks a tutorial that has run past its last step or stepped back before its first one.
	/// </summary>
	public const int mcStepInactive = -1;
	public const int mcStepFirst = 0;
	
	// Members
	public string mTutorialName;
	public TutorialStepDesc[] maSteps;
	public int mCurrentStep;
	
	//------------------------------------------------------
	public TutorialDesc()
	{
	}

	//------------------------------------------------------
	public TutorialDesc(string name, bool canCancelToolUsage, params TutorialStepDesc[] steps)
	{
		// mCurrentStep keeps its default of 0, which is mcStepFirst.
		mTutorialName = name;
		maSteps = steps;
		mCanCancelToolUsageDuringTutorial = canCancelToolUsage;
	}
	//------------------------------------------------------
	public void ResetCurrentStep()
	{
		mCurrentStep = mcStepFirst;
	}
	//------------------------------------------------------
	public bool mCanCancelToolUsageDuringTutorial = false;
	
	/// <summary>
	/// Example with 3 steps at index 2: the step is logged, the cursor goes to 3, and since 3 &gt;=
	/// 3 it becomes -1 and false is returned. Calls made after that keep returning false.
	/// </summary>
	public bool AdvanceCurrentStep()
	{
		if(mCurrentStep == mcStepInactive)
		{
			return false;
		}
		
		// A step is logged only while the tutorial is not counted as completed, which also covers
		// a player who has already passed this level.
		if(!GameControl.GameTutorial().HasCompletedTutorial(MonoSingleton<LevelData>.Instance.level, mTutorialName) && mCurrentStep < maSteps.Length)
		{
			MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Tutorial_Step_Completed", new Dictionary<string,object>{ {"Tutorial_Name", mTutorialName }, {"Step", mCurrentStep.ToString() }});
		}

		++mCurrentStep;
		if(mCurrentStep >= maSteps.Length)
		{
			mCurrentStep = mcStepInactive;
			return false;
		}
		
		TutorialStepDesc current = maSteps[mCurrentStep];
		
    	// mGPosStart is 0-based, and for steps built without a grid position it holds an
    	// invalidated GridPos.
    	GridTile tile = GameControl.Board().GetGridTileAtGPos(current.mGPosStart.mCol, current.mGPosStart.mRow);
    	if(current.mStepType != TutorialStep.MoveToGridPos || tile == null || tile.IsEmptyPlayableGridTile())
    	{
    		// all is normal - carry on
    	}
    	else // doing a move to grid pos AND the tile is occupied.  Sounds like it might be a combo tile...
    	{
		    // When a MoveToGridPos target is taken by a combo game tile, that tile is destroyed so
		    // the target can be used.
		    GameTile blocker = tile.GetOwnedGameTile();
		    if(blocker!=null && blocker.IsComboGameTile())
		    {
		        blocker.AutoDestruct(Tile.MotionType.Unspecified);
		    }
    	}
		return true;
	}

	//------------------------------------------------------
	public bool ReturnToPreviousStep()
	{
		if(mCurrentStep == mcStepInactive)
		{
			return false;
		}
		
		// Example: going back from step 0 gives -1, which is below mcStepFirst, so the cursor
		// stays inactive and false is returned.
		--mCurrentStep;
		if(mCurrentStep < mcStepFirst)
		{
			mCurrentStep = mcStepInactive;
			return false;
		}
		
		return true;
	}

	public TutorialStepDesc GetCurrentStep()
	{
		// Returns null while the cursor is inactive or outside maSteps.
		if(LbUtil.INRANGE(mCurrentStep, mcStepFirst, maSteps.Length-1))
		{
			return maSteps[mCurrentStep];
		}
		
		return null;
	}
};

//==================================================================================

[System.Serializable]
public class TutorialStepDesc
{
    //------------------------------------------------------
    public TutorialStepDesc()
    {
        // Sets the scale to one so that highlights which are never scaled keep their normal size
        // instead of the zero default of Vector2.
        HighlightScale = Vector2.one;
    }

    //------------------------------------------------------
    public TutorialStepDesc(TutorialStep type)
        : this()
    {
        mStepType = type;
        mTextMsgID = null;
        mPosDialog.Set(0, 0, 0);
        mGPosStart.Invalidate();
        mGPosEnd.Invalidate();
        mToolID = ToolType.Unspecified;
    }
    //------------------------------------------------------
    public TutorialStepDesc(TutorialStep type, string stringMsgID, float dialogPosX, float dialogPosY)
        : this()
    {
        mStepType = type;
        mTextMsgID = stringMsgID;
        mPosDialog.Set(dialogPosX, dialogPosY, 0);
        mGPosStart.Invalidate();
        mGPosEnd.Invalidate();
        mToolID = ToolType.Unspecified;
    }

    //------------------------------------------------------
    public TutorialStepDesc(TutorialStep type, string stringMsgID, float dialogPosX, float dialogPosY, int BoardColumnStart, int BoardRowStart, int BoardColumnEnd = -1, int BoardRowEnd = -1, bool useHandIcon = true, int resultsDelayMs = 0)
        : this()
    {
        mStepType = type;
        mTextMsgID = stringMsgID;
        mPosDialog.Set(dialogPosX, dialogPosY, 0);
        // Board arguments are 1-based. Example: column 1, row 1 is stored as (0, 0), and the
        // default end of -1 is stored as -2.
        mGPosStart.Set(BoardColumnStart - 1, BoardRowStart - 1);
        mGPosEnd.Set(BoardColumnEnd - 1, BoardRowEnd - 1);
        mToolID = ToolType.Unspecified;
        mUseHandIcon = useHandIcon;
        ResultsDelayMs = resultsDelayMs;
    }
    //------------------------------------------------------
    public TutorialStepDesc(TutorialStep type, string stringMsgID, float dialogPosX, float dialogPosY, ToolType toolID)
        : this()
    {
        mStepType = type;
        mTextMsgID = stringMsgID;
        mPosDialog.Set(dialogPosX, dialogPosY, 0);
        mGPosStart.Invalidate();
        mGPosEnd.Invalidate();
        mToolID = toolID;
        // Only this overload and the grid-position overload set the hand icon; the other
        // constructors leave mUseHandIcon false.
        mUseHandIcon = true;
    }

    /// <summary>
    /// Only the grid-position constructor sets this, so it is 0 for all other steps. Among the
    /// highlight properties below, only HighlightScale is given a value at construction.
    /// </summary>
    public int ResultsDelayMs { get; set; }
    public HighlightTypes HighlightType { get; set; }
    public float HighlightRotation { get; set; }
    public Vector2 HighlightScale { get; set; }
    public Vector3 HighlightPositionOffset { get; set; }

    public enum HighlightTypes
    {
        Circle = 0,
        Match2 = 1,
        Match3 = 2,
        Match3Across = 3,
        Match4 = 4,
        Match5t = 5
    }

    //// Members
    public TutorialStep mStepType;
    public string mTextMsgID;
    public Vector3 mPosDialog;

    /// <summary>
    /// 0-based board column and row, already converted by the constructor.
    /// </summary>
    public GridPos mGPosStart;
    public GridPos mGPosEnd;    // Optional - Used when start and end pos are both needed.
    public ToolType mToolID;   // Optional - Only for step types that use a Tool.
    public bool mUseHandIcon;
};
	
} // namespace Game
