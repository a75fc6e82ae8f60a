/*
 * These classes are the states of a game-control state machine built on LbState, and each moves to
 * the next by queuing an internal event. Initial load waits for the UI controller, then goes to
 * the front end or straight to pre-play, depending on the current scene type. The front end plays
 * menu music, listens for level-load requests and critical player-data updates, and shows the
 * title or map screen. A load request fades out and goes either to a cutscene or to pre-play.
 * Pre-play loads the level data, fills in starter tools, prepares any tutorial and initializes the
 * board before queuing init-play.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GameControlStateBase : LbState
{
    public GameControlStateBase() : base() { }

    /// <summary>
    /// Runs as a coroutine hosted on UIController. It waits for the loading fade to finish, clears
    /// the UI and waits two frame ends, then picks the next state. For example, level 5 with
    /// cutscene index 0 loads level 5's scene and queues pre-play with miParam0 = 5.
    /// </summary>
    protected IEnumerator LoadLevel(int levelNumber, int introCutsceneIndex)
    {
        yield return MonoSingleton<UIController>.Instance.StartCoroutine(MonoSingleton<UIController>.Instance.FadeLoad(true));

        MonoSingleton<UIController>.Instance.CleanupUiOnSceneTransition();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // A positive index passes the level and cutscene to the cutscene state without loading the
        // scene here; zero or a negative index loads the level directly.
        if (introCutsceneIndex > 0)
        {
            QueueInternalEvent(LbEventID.CtrlGotoCutscene, new LbEventData { miParam0 = levelNumber, miParam1 = introCutsceneIndex });
        }
        else
        {
            LevelData.LoadSceneForLevel(levelNumber);
            QueueInternalEvent(LbEventID.CtrlGotoPrePlay, new LbEventData { miParam0 = levelNumber });
        }
    }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    override public void OnStateUpdate()
    {

    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {

    }
}

public class GameControlStateInitialLoad : GameControlStateBase
{
    public GameControlStateInitialLoad() : base(){    }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        GameControl.GameVFX().InitForGame();
    }

    /// <summary>
    /// Polled on every update, and nothing is queued until UIController reports that it is
    /// initialized.
    /// </summary>
    override public void OnStateUpdate()
    {
        // wait for UIController first
        if (!MonoSingleton<UIController>.Instance.Initialized)
            return;

        Game.SceneType sceneType = MonoSingleton<AppConfig>.Instance.GetCurrentSceneType();

        if (sceneType == Game.SceneType.TitleScreen)
            QueueInternalEvent(LbEventID.CtrlGotoFrontEnd);
        else
            QueueInternalEvent(LbEventID.CtrlGotoPrePlay, new LbEventData { miParam0 = MonoSingleton<LevelData>.Instance.level });
    }
    

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        // Other systems learn that the initial load has finished only when this state exits.
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.InitialLoadComplete);
    }
}

public class GameControlStateFrontEnd : GameControlStateBase
{
    /// <summary>
    /// Starts true, so the first SetupFrontEnd of this instance shows the title screen and does the
    /// passive login; after that it stays false and later entries go to the map.
    /// </summary>
    bool _initialLoad = true;

    public GameControlStateFrontEnd() : base(){    }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
		if ( !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic)
		{
			MonoSingleton<LansaLix.Audio.AudioMusicComponent>.Instance.Play("MatchQuestMenu");
		}
			
        // The fade-in runs only when the state is entered through CtrlQuit.
        MonoSingleton<UIController>.Instance.StartCoroutine(EnterStateSetup(eventID == LbEventID.CtrlQuit, data));
    }

    override public void OnStateUpdate()
    {
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        // Removes the subscriptions added in EnterStateSetup.
        MonoSingleton<AppConfig>.Instance.DataManager.CriticalPlayerDataUpdate -= DataManagerOnCriticalPlayerDataUpdate;
        MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.LoadLevel);
    }

    override public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        switch (eventID)
        {
            case LbEventID.LoadLevel:
                // Expects non-null data carrying the level number in miParam0.
                OnLevelLoadRequested(data.miParam0);
                return true;
        }

        return base.NotifyEvent(eventID, data);
    }

    IEnumerator EnterStateSetup(bool fadeLoadIn, LbEventData data)
    {
        if (fadeLoadIn)
        {
            yield return MonoSingleton<UIController>.Instance.StartCoroutine(MonoSingleton<UIController>.Instance.FadeLoad(true, 0.3f));
        }

        // These hooks are added only after any fade has finished, so load requests sent during the
        // fade do not reach this state.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.LoadLevel);
        MonoSingleton<AppConfig>.Instance.DataManager.CriticalPlayerDataUpdate += DataManagerOnCriticalPlayerDataUpdate;
        MonoSingleton<UIController>.Instance.StartCoroutine(SetupFrontEnd(data));
    }

    void OnLevelLoadRequested(int levelNumber)
    {
        // A level with no asset is ignored with no feedback.
        if (!LevelData.LevelAssetExists(levelNumber))
            return;

        // The level digest's intro cutscene index decides which branch LoadLevel takes.
        MonoSingleton<UIController>.Instance.StartCoroutine(LoadLevel(levelNumber, MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(levelNumber).IntroCutsceneIndex));
    }

    IEnumerator SetupFrontEnd(LbEventData data)
    {
        GameControl.Board().LockInput(false);

        MonoSingleton<UIController>.Instance.CleanupUiOnSceneTransition();

        // The FrontEnd scene is loaded only if it is not already active, followed by two frame-end
        // waits before any screen is shown.
        if (Application.loadedLevelName != "FrontEnd")
        {
            Application.LoadLevel("FrontEnd");
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        if (_initialLoad)
        {
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LoginPassive();

            MonoSingleton<UIController>.Instance.GoToScreen<TitleScreen>();

            _initialLoad = false;

            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            ScreenContext context = null;

            // The map gets a preselected level only after a level has been played and the entry
            // event carried data; otherwise the context stays null.
            if (MonoSingleton<LevelData>.Instance.level > 0 && data != null)
            {
                context = new ScreenContext
                {
                    SelectedLevelIndex = data.miParam0,
                };
            }

            // Puts TitleScreen into the screen stack before moving to MapScreen.
            MonoSingleton<UIController>.Instance.PokeScreenIntoStack<TitleScreen>();
            MonoSingleton<UIController>.Instance.GoToScreen<MapScreen>(context);

            GameControl.Board().DeinitForLevel();
        }

        yield return MonoSingleton<UIController>.Instance.StartCoroutine(MonoSingleton<UIController>.Instance.FadeLoad(false));
    }

    void DataManagerOnCriticalPlayerDataUpdate(object sender, EventArgs eventArgs)
    {
        // Merging is triggered only while the map screen is current.
        if (MonoSingleton<UIController>.Instance.CurrentScreen is MapScreen)
        {
            MonoSingleton<AppConfig>.Instance.StartCoroutine(MergeOnlineDataSequence());
        }
    }

    IEnumerator MergeOnlineDataSequence()
    {
        WaitPopup waitPopup = MonoSingleton<UIController>.Instance.GetWidget<WaitPopup>();

        // base screen should refresh
        MonoSingleton<UIController>.Instance.CurrentScreen.EnterScreen();

        // Keeps the wait popup up for about three seconds, showing it again whenever it is
        // inactive. Each yield waits one frame.
        float endTime = Time.time + 3f;
        while (Time.time < endTime)
        {
            if (!waitPopup.gameObject.activeSelf)
            {
                waitPopup.ShowPopup(Localization.Get("TXTID_MERGING_REMOTE_DATA"));
            }
            yield return false;
        }
        waitPopup.Hide();
    }
}


public class GameControlStatePrePlay : GameControlStateBase
{
    public GameControlStatePrePlay() : base() { }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        Game.SceneType sceneType = MonoSingleton<AppConfig>.Instance.GetCurrentSceneType();

        switch (sceneType)
        {
            case Game.SceneType.Dev:
                break;
            case Game.SceneType.Demo:
                break;
            
            case Game.SceneType.TitleScreen:
                break;

            default:
                // Only the default scene type reads miParam0 and reloads level data; Dev, Demo and
                // TitleScreen keep whatever LevelData already holds.
                int level = data.miParam0;

                if (LevelData.LevelAssetExists(level))
                {
                    LevelData.LoadLevelAsset(level, MonoSingleton<LevelData>.Instance);

                    // Each starter tool slot gets the amount of that tool the player owns, matched
                    // by index.
                    for (int i = 0; i < MonoSingleton<LevelData>.Instance.maStarterTool.Length; i++)
                    {
                        MonoSingleton<LevelData>.Instance.maStarterToolCount[i] = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.GetToolAmountOwned(MonoSingleton<LevelData>.Instance.maStarterTool[i]);
                    }
                }
                break;
        }

        // Applies to every scene type and runs after the counts above, so slot 0 becomes Melee but
        // keeps the count computed for the tool that was there before.
        MonoSingleton<LevelData>.Instance.maStarterTool[0] = Game.ToolType.Melee;
        GameControl.GameTutorial().ResetTutorialManager();

        if (MonoSingleton<LevelData>.Instance.mbHasTutorial)
        {
            // A tutorial is prepared only if the level has one and the player has not completed it
            // for this level.
            if (!GameControl.GameTutorial().HasCompletedTutorial(MonoSingleton<LevelData>.Instance.level, MonoSingleton<LevelData>.Instance.mTutorialStringId1))
            {
                GameControl.GameTutorial().PrepareTutorial(MonoSingleton<LevelData>.Instance.mTutorialStringId1);
            }
        }

        MonoSingleton<GameControl>.Instance.CalculateScreenRatio();

        // LevelData is initialized before the board, which runs right after it.
        MonoSingleton<LevelData>.Instance.InitForLevel();
        GameControl.Board().InitForLevel();

        QueueInternalEvent(LbEventID.CtrlGotoInitPlay);
    }

    override public void OnStateUpdate()
    {
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        // The same event that was queued internally is also broadcast to listeners when the state
        // exits.
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.CtrlGotoInitPlay);
    }
}
