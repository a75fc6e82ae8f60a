/*
 * Runs the match as a single instance, and static accessors give other systems the board, zones,
 * objective, score, VFX and tutorial that this instance holds. Awake fills in any manager
 * reference left empty in the inspector. Start then attaches the LbStateMachine on the same
 * GameObject and subscribes to the control and board-end events. Those events arrive through
 * NotifyEvent and go straight to the state machine, which drives play; IsPlaying combines its
 * current state with the board and objective status.
 */
using UnityEngine;
using LansaLix;
using System;

[AddComponentMenu( "GamePlay Systems/MatchZ/Manager/Game Control" )]
public class GameControl : MonoSingleton<GameControl>, ILbEventListener
{
    public BoardManager mGameBoard;
    public GameObjective mGameObjective;
    public GameScore mGameScore;
    public GameTutorial mGameTutorial;
    /// <summary>
    /// Unity does not save this field; it stays 0 until CalculateScreenRatio runs.
    /// </summary>
    [NonSerialized] public float mScreenRatio;
    
    protected LbStateMachine mStateMachine;
    protected GameCollectionVFX mGameVFX;
    
    public static BoardManager Board()
    {
        return MonoSingleton<GameControl>.Instance.mGameBoard;
    }

    public static BoardZoneManager ZoneManager()
    {
        return MonoSingleton<GameControl>.Instance.mGameBoard.mBoardZones;
    }

    public static BoardZone ActiveZone()
    {
        return MonoSingleton<GameControl>.Instance.mGameBoard.mBoardZones.SelectedZone;
    }

    public static GameObjective Objectives()
    {
        return MonoSingleton<GameControl>.Instance.mGameObjective;
    }

    public static GameScore Score()
    {
        return MonoSingleton<GameControl>.Instance.mGameScore;
    }

    public static GameCollectionVFX GameVFX()
    {
        return MonoSingleton<GameControl>.Instance.mGameVFX;
    }

    public static GameTutorial GameTutorial()
    {
        return MonoSingleton<GameControl>.Instance.mGameTutorial;
    }

    public void CalculateScreenRatio()
    {
        // The float casts avoid integer division; e.g. an activeHeight of 720 on a 1440-pixel
        // screen gives 720 / 1440 * 0.5 = 0.25.
        this.mScreenRatio = ((float)MonoSingleton<UIController>.Instance.GetComponent<UIRoot>().activeHeight / (float)Screen.height) * 0.5f;
    }

    public bool IsPlaying()
    {
        // With no state machine the state check is skipped, so only the board and objective
        // decide; the playing state is identified by the hash of its name string.
        if (this.mStateMachine != null)
        {
            if (!this.mStateMachine.CurrentStateIs("GameControlStatePlaying".GetHashCode())) { return false; }
        }

        if (!mGameBoard.statusPlayInProgress) { return false; }

        if (!mGameObjective.IsPlaying()) { return false; }

        return true;
    }

    public string CurrentStateName()
    {
        if (this.mStateMachine != null)
        {
           return this.mStateMachine.CurrentStateName();
        }
        // Returns the text "null", not a null reference, so callers can print it directly.
        return "null";
    }

    //--------------------------------------------------------------------------
    // Get Actor from specified board location. 
    public Actor GetActorFrom(BoardZone.ZoneID zoneID, Actor.Type type)
    {
        return this.mGameBoard.mBoardZones.GetActorFrom(zoneID, type);
    }

    //--------------------------------------------------------------------------
    public virtual bool NotifyEvent(LbEventID eventID, LbEventData data)
    {
        bool bRet = false;

        // Without a state machine, every event is reported as unhandled (false).
        if (this.mStateMachine != null)
        {
            bRet = this.mStateMachine.NotifyEvent(eventID, data);
        }

        return bRet;
    }

    //--------------------------------------------------------------------------
    public override void Awake()
    {
        // A copy created after the first removes its whole GameObject at once and skips
        // registration, so only the first instance serves the static accessors.
        if (MonoSingleton<GameControl>.Instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        // Set the singleton instance.
        base.Awake();

        // Get manager references from game.
        if (this.mGameBoard == null) this.mGameBoard = GetComponentInChildren<BoardManager>();
        // Like the board, the objective is searched on this object and its children; VFX and
        // tutorial are looked up on this GameObject only.
        if (this.mGameObjective == null) this.mGameObjective = GetComponentInChildren<GameObjective>();
        if (this.mGameVFX == null) this.mGameVFX= GetComponent<GameCollectionVFX>();
        if (this.mGameTutorial == null) this.mGameTutorial = GetComponent<GameTutorial>();
    }

    //--------------------------------------------------------------------------
    void Start()
    {
        // Initialize game state machine
        InitStateMachine();

        // Subscribe to events.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlQuit);
        // These subscriptions come after InitStateMachine, so no event is forwarded before
        // mStateMachine is assigned.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlStartPlay);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlGameLose);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlGameWin);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.BoardPlayHasEnded);
    }

    //--------------------------------------------------------------------------
    void Update()
    {

    }

    //--------------------------------------------------------------------------
    protected virtual void InitStateMachine()
    {
        // Virtual so subclasses can supply another machine; it looks only on this GameObject and
        // leaves mStateMachine null if none is attached.
        this.mStateMachine = this.gameObject.GetComponent<LbStateMachine>();

        if (this.mStateMachine != null)
        {
            this.mStateMachine.SetOwnerGameObject(this.gameObject);
        }
    }
}
