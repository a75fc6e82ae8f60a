/*
 * Builds the level-select map once in Awake: one button per numbered locator in the map model, a
 * path line through those buttons, boundary markers, epic treasure art keyed by level, and a pool
 * of widgets for friends' avatars. Each time the screen is entered it may clear a gate earned with
 * full stars, sets which buttons show, and places the camera and the player's avatar. When the
 * player's current node has changed since the last entry, a coroutine walks the avatar to the new
 * node and then opens the next popup or level panel. Update keeps the lives, currency and deal
 * displays current, opens at most one queued popup per frame while no modal is counted open, and
 * polls pending social requests every 20 seconds. The modal counter _openPopupCount and the
 * _doingMapMoveSequence flag decide which of these actions may run, while social manager events
 * refresh friend avatars and the request and leaderboard buttons.
 */
using LansaLix.Social;
using LansaLix.FileSystem;
using Holoville.HOTween;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// The primary screen you see from when the game launches.
/// This screen displays the game map and lets the player select the level they want to play.
/// </summary>
public class MapScreen : ScreenBase
{
    /// <summary>
    /// The prefab contains a Transform that sits on each map node and the lines that connect the nodes.
    /// </summary>
    [SerializeField]
    private GameObject _mapModelPrefab;
    
    [InjectLinkage("DragPanel", 0, false)]
    private Transform _dragPanelTransform;
    [InjectLinkage("MapPlayerPanel", 0, false)]
    private Transform _mapPlayerPanelTransform;

    [InjectLinkage("Button_AddMoreLives", 0, false)]
    private UIButton _addLivesButton;
    [InjectLinkage("Button_Store", 0, false)]
    private UIButton _storeButton;
    [InjectLinkage("Button_FreeCoins", 0, false)]
    private UIButton _videoButton;
    [InjectLinkage("Button_SocialRequests", 0, false)]
    private UIButton _socialRequestsButton;
    [InjectLinkage("Button_FriendLeaderboard", 0, false)]
    private UIButton _friendLeaderboardButton;

    [InjectLinkage("Widget_Deal", 0, false)]
    private DealWidget _dealWidget;
    [InjectLinkage("Label_Lives", 0, false)]
    private UILabel _livesCountLabel;
    [InjectLinkage("Label_LivesStatus", 0, false)]
    private UILabel _livesStatusLabel;
    [InjectLinkage("Label_Currency", 0, false)]
    private UILabel _currencyAmountLabel;
    [InjectLinkage("Label_RequestCount", 0, false)]
    private UILabel _requestCountLabel;

    public GameObject LevelSelectButtonPrefab;
    private LevelInfoWidget _levelInfoWidget;
    private LevelHighScoresWidget _levelHighScoresWidget;

    [SerializeField]
    private GameObject _dummyUiWidgetPrefab;
    [SerializeField]
    private GameObject _localPlayerOnMapPrefab;
    [SerializeField]
    private GameObject _playerOnMapPrefab;

    [SerializeField]
    private Material _pathLineMaterial;
    [SerializeField]
    private GameObject _gateUnlockVfxPrefab;
    [SerializeField]
    private Texture2D _lineCapTexture;
    [SerializeField]
    private GameObject _mapNodeUnlockedOneShotVfxPrefab;
    [SerializeField]
    private GameObject _mapNodeCurrentLevelGlowVfxPrefab;
    private ParticleSystem _mapNodeCurrentLevelGlowVfx;
    private MapPlayerWidget _localPlayerOnMap;
    private ObjectPool<MapPlayerWidget> _mapPlayerWidgetPool;
    private MapLineDrawer _mapLineDrawer;

    private MapNodeList _mapNodeList;
    private bool _shouldShowIntroPackPopup;
    private bool _showRequestsNextChanceAvailable;
    /// <summary>
    /// Stores how many popup widgets are in the process of being opened.
    /// 
    /// This is incremented when a popup gets clicked and is decremented when the popup closes.
    /// 
    /// This allows us to check whether any modals are open before we try to open anything, which 
    /// prevents the screen from getting itself into an undesirable state.
    /// </summary>
    private int _openPopupCount;

    /// <summary>
    /// Important for animating the player name along the map after a level is completed.
    /// 
    /// When the screen is first entered, this is null.
    /// Every other time the screen is entered, this gets set to the last node the player was on.
    /// 
    /// This is set to something that isn't the destination map node.
    /// </summary>
    private MapNode _lastMapNode;

    private AudioSource _loopingFootstepAudio;

    /// <summary>
    /// We want any influenced elements on the screen to be disabled whenever any modals are open.
    /// Not every screen will have something influenced by modals popping up.
    /// 
    /// This list is all of the things on the screen that should be hidden when a modal session begins.
    /// </summary>
    [SerializeField]
    private List<GameObject> _stuffThatShouldBeHiddenWhenModalOpens;

    /// <summary>
    /// Handle for the most recent pending-request refresh; Update starts a new refresh only while
    /// this is null or already ready, so refreshes never overlap.
    /// </summary>
    private IAsyncToken<List<SocialRequest>> _pendingSocialRequestToken;

    /// <summary>
    /// Time.time after which Update may start another request refresh; EnterScreen sets it to the
    /// current time so the first poll happens on the next frame.
    /// </summary>
    private float _nextSocialRequestUpdateTime;
    /// <summary>
    /// Lets the requests popup open by itself at most once per screen entry; EnterScreen resets it
    /// and UpdateSocialRequestButtonState sets it when it queues the popup.
    /// </summary>
    private bool _hasShownRequestPopup;

    [SerializeField]
    List<UISprite> _socialTintBGs;

    /// <summary>
    /// Friend avatar widgets now on the map, keyed by the level index of the node they stand
    /// beside; each list holds at most 3 widgets, and HideSocialFriendsOnMap returns all of them to
    /// the pool.
    /// </summary>
    private Dictionary<int, List<MapPlayerWidget>> _instantiatedMapPlayerFreindWidgets = new Dictionary<int, List<MapPlayerWidget>>();

    private bool ShouldShowSocialInvite
    {
        get
        {
            // True only when the player is logged in to the social service and the stored UTC time
            // for the next invite prompt has passed; both Update and the end of
            // MapMovementSequence check it.
            return MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsLoggedIn && MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.NextInviteAskTimeUtc < DateTime.UtcNow;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The map model is created under this screen and then moved under the drag panel at z 100,
        // so it scrolls with the panel behind the buttons.
        GameObject mapModelGameObject = LbUtil.AddChild(gameObject, _mapModelPrefab);

        //we use this transform as the location to clone our "selectables" off of.
        //we call it locators because it is just a parking spot to find out where to place the UI button.
        Transform mapModelLocators = mapModelGameObject.transform.FindChild("Locators");

        // Line drawer is built against the main UI camera; its geometry is built once below, and
        // LateUpdate draws it.
        _mapLineDrawer = new MapLineDrawer(UICamera.mainCamera);

        // Sized to the locator count, so the loop below visits one node per locator.
        _mapNodeList = new MapNodeList(mapModelLocators.childCount);

        mapModelGameObject.transform.parent = _dragPanelTransform;
        mapModelGameObject.transform.localPosition = new Vector3(0f, 0f, 100f);

        Vector3[] lineNodesPositions = new Vector3[mapModelLocators.childCount];

        // Locators are named with a three-digit suffix, so nodeIndex 1 formats to "Quest_001"; the
        // same counter, minus one, is the slot in lineNodesPositions.
        int nodeIndex = 1;
        foreach (MapNode node in _mapNodeList)
        
        {
            Transform mapModelLocator = mapModelLocators.FindChild("Quest_" + nodeIndex.ToString("000"));
            GameObject levelSelectButtonGameObject;

            if (mapModelLocator == null)
            {
                continue;
            }
            else
            {
                levelSelectButtonGameObject = Instantiate<GameObject>(LevelSelectButtonPrefab);
                if (levelSelectButtonGameObject == null)
                {
                    // A failed instantiation stops the loop, so every later node is left without a
                    // widget.
                    break;
                }

                levelSelectButtonGameObject.transform.parent = _dragPanelTransform;
                levelSelectButtonGameObject.transform.localScale = Vector3.one;
                levelSelectButtonGameObject.transform.localPosition = mapModelLocator.localPosition;

                // The path line uses the same local positions as the buttons, in node order, so
                // the line passes through every button.
                lineNodesPositions[nodeIndex - 1] = mapModelLocator.localPosition;
                
                LevelSelectButtonWidget levelNodeWidget = levelSelectButtonGameObject.GetComponent<LevelSelectButtonWidget>();
                node.UiWidget = levelNodeWidget;
                // The node and its widget reference each other, and clicks on the button go to
                // NguiLevelWidgetClicked.
                levelNodeWidget.Initialize(node, NguiLevelWidgetClicked);

                nodeIndex++;
            }
        }

        // Built once here; LateUpdate draws only the part of it up to the node index the node list
        // reports.
        _mapLineDrawer.BuildLine(_pathLineMaterial, lineNodesPositions, _lineCapTexture);

        Transform boundaryTransform = mapModelGameObject.transform.Find("Locators_Boundary");

        for (int mapBoundaryIterator = 0; mapBoundaryIterator < boundaryTransform.childCount; mapBoundaryIterator++)
        {
            // One dummy widget sits at the origin of each boundary locator.
            GameObject boundaryCheckPointGameObject = Instantiate<GameObject>(_dummyUiWidgetPrefab);

            if (boundaryCheckPointGameObject == null)
            {
                continue;
            }
            boundaryCheckPointGameObject.transform.parent = boundaryTransform.GetChild(mapBoundaryIterator);
            boundaryCheckPointGameObject.transform.localPosition = Vector3.zero;
        }

        // Each epic treasure art object is named with the level index it unlocks at, e.g. "EpicTreasure_12".
        foreach (Transform epicTreasureTransform in mapModelGameObject.transform.Find("EpicTreasures"))
        {
            // Split('_')[1] takes the text after the first underscore, so an art name without an
            // underscore or without a number after it throws and ends Awake early.
            int epicTreasureLevelIndex = int.Parse(epicTreasureTransform.name.Split('_')[1]);
            _epicTreasureArtList.Add(new Pair<int, Transform>(epicTreasureLevelIndex, epicTreasureTransform));
        }

        // Pool factory creates friend avatars under the player panel, at unit scale and inactive;
        // UpdateSocialData activates the ones it retrieves.
        _mapPlayerWidgetPool = new ObjectPool<MapPlayerWidget>(
            () =>
            { 
                MapPlayerWidget mapPlayerWidget =
                    Instantiate<GameObject>(_playerOnMapPrefab).GetComponent<MapPlayerWidget>();
                mapPlayerWidget.transform.parent = _mapPlayerPanelTransform;
                mapPlayerWidget.transform.localScale = Vector3.one;
                mapPlayerWidget.gameObject.SetActive(false);

                return mapPlayerWidget;
            }, 
            10, 
            10);

        // The local player's avatar is created separately from the pool and stays active.
        _localPlayerOnMap = LbUtil.AddChild(_mapPlayerPanelTransform.gameObject, _localPlayerOnMapPrefab)
            .GetComponent<MapPlayerWidget>();
        _localPlayerOnMap.gameObject.SetActive(true);

        _mapNodeCurrentLevelGlowVfx = LbUtil.AddChild(gameObject, _mapNodeCurrentLevelGlowVfxPrefab)
            .GetComponent<ParticleSystem>();
        // The glow stays stopped until EnterScreen or MapMovementSequence parents it under the
        // current node and plays it.
        _mapNodeCurrentLevelGlowVfx.Stop();

        // Both social buttons start hidden: the requests button appears when
        // UpdateSocialRequestButtonState sees pending requests, and the leaderboard button appears
        // when UpdateSocialData runs while logged in.
        _socialRequestsButton.gameObject.SetActive(false);
        _friendLeaderboardButton.gameObject.SetActive(false);

        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.OnDataChanged += UpdateSocialData;

        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialRequestsChanged += (sender, e) =>
        {
            UpdateSocialRequestButtonState();
        };
        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LoginStatusChanged += (sender, e) =>
        {
            // Any login change hides the requests button until the request count changes again;
            // the leaderboard button is hidden only on logout, because UpdateSocialData shows it
            // again after a login.
            _socialRequestsButton.gameObject.SetActive(false);
            if (!MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsLoggedIn)
            {
                _friendLeaderboardButton.gameObject.SetActive(false);

            }
        };

        UIEventListener.Get(_addLivesButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            // The map button group is switched off before the lives popup opens; OnModalClosed
            // switches it back on once the open-popup count returns to zero.
            MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", false);
            MonoSingleton<UIController>.Instance.GetWidget<GetMoreLivesPopup>().ShowPopup(null);
        };

        UIEventListener.Get(_storeButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            MonoSingleton<UIController>.Instance.GetWidget<ShopPopup>().Show();
        };

        UIEventListener.Get(_videoButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            UIUtil.AttemptCurrencyVideoRewardAd(gameObject);
        };

        UIEventListener.Get(_socialRequestsButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            OpenSocialRequestPopup();
        };

        UIEventListener.Get(_friendLeaderboardButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            OpenFriendLeaderboard();
        };

        // Both social buttons use the social tint for their normal and hover colors, and every
        // listed background sprite gets the same tint.
        _socialRequestsButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _socialRequestsButton.hover = SocialManager.SOCIAL_BUTTON_TINT_COLOR;

        _friendLeaderboardButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _friendLeaderboardButton.hover = SocialManager.SOCIAL_BUTTON_TINT_COLOR;

        foreach (UISprite socialBG in _socialTintBGs)
        {
            socialBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        }
    }

    private void Start()
    {
        // Both widgets are fetched once here and reused by OpenLevelWidgets on every level click.
        _levelInfoWidget = MonoSingleton<UIController>.Instance.GetWidget<LevelInfoWidget>();
        _levelHighScoresWidget = MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>();
    }

    private void Update()
    {
        PlayerData localPlayerData = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData;
        // Nothing on the screen updates until local player data exists.
        if (localPlayerData == null)
        {
            return;
        }

        _livesCountLabel.text = localPlayerData.Lives.ToString();
        // At full lives the status shows the "full" text; otherwise it shows a countdown to the
        // next life.
        if (localPlayerData.Lives == localPlayerData.MaxLives)
        {
            _livesStatusLabel.text = Localization.Get("TXTID_FULL");
        }
        else
        {
            TimeSpan lifeRefillTimeRemaining = localPlayerData.TimeUntilNextLife;
            // Example: 4 minutes 7 seconds remaining shows "04:07". When the remaining time is
            // zero or below, the label keeps whatever text it last had.
            if (lifeRefillTimeRemaining.TotalMinutes > 0)
            {
                _livesStatusLabel.text = string.Format("{0:D2}:{1:D2}", lifeRefillTimeRemaining.Minutes, lifeRefillTimeRemaining.Seconds);
            }
        }

        // While the intro offer is live, the deal widget's countdown is refreshed each frame; once
        // it ends, the widget is switched off every frame.
        if (HasSpecialOffers())
        {
            _dealWidget.UpdateTimer(localPlayerData.TimeUntilIntroductoryPackageUnavailable);
        }
        else
        {
            _dealWidget.gameObject.SetActive(false);
        }

        _currencyAmountLabel.text = UIUtil.ToFormattedString(localPlayerData.Currency);

        // Queued popups wait until no modal is counted open. The else-if chain opens at most one
        // per frame, in this priority: announcement, intro pack, social invite, social requests.
        // The first three also wait for any map move sequence to finish.
        if (_openPopupCount == 0)
        {
            // Chaining these is important, since we don't want to show too many popups. By 
            // shifting the checking process inside these if-statements, we can ensure that 
            // checks are made in a particular order (I.E. if we're doing a map transition, 
            // the intro pack != available.)
            if (!_doingMapMoveSequence && MonoSingleton<AppConfig>.Instance.DataManager.shouldMakeAnnouncement)
            {
                MonoSingleton<AppConfig>.Instance.DataManager.OpenAnnouncementPopup(gameObject);
            }
            else if (!_doingMapMoveSequence && _shouldShowIntroPackPopup)
            {
                MonoSingleton<UIController>.Instance.GetWidget<SpecialOfferTimedPopup>().ShowPopup(() =>
                {
                    UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);
                });
                // Cleared right away, so the intro pack popup opens once for each
                // ActivateIntroductoryPackTimer call.
                _shouldShowIntroPackPopup = false;
            }
            else if (!_doingMapMoveSequence && ShouldShowSocialInvite)
            {
                OpenSocialInvitePopup();
            }
            else if (_openPopupCount == 0 && _showRequestsNextChanceAvailable)
            {
                OpenSocialRequestPopup();
                // Cleared after one opening; only UpdateSocialRequestButtonState sets it again,
                // and only once per screen entry.
                _showRequestsNextChanceAvailable = false;
            }
        }

        // Polls pending requests only after the social manager has loaded and the 20-second
        // interval has passed.
        if (Time.time > _nextSocialRequestUpdateTime && MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.Loaded)
        {
            if (_pendingSocialRequestToken == null || (_pendingSocialRequestToken != null && _pendingSocialRequestToken.IsReady))
            {
                _pendingSocialRequestToken = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.UpdatePendingRequestsForPlayer();
                // The next poll is scheduled 20 seconds after this one starts, not after it
                // completes.
                _nextSocialRequestUpdateTime = Time.time + 20;
            }
        }
    }

    private void LateUpdate()
    {
        // The avatar panel follows the drag panel 10 units nearer on z, so avatars scroll with the
        // map and draw in front of it.
        _mapPlayerPanelTransform.localPosition = _dragPanelTransform.localPosition + new Vector3(0f, 0f, -10f);

        int lastNodeIndex = _mapNodeList.NodeIndexToDrawMapLineTo;

        // An index of 0 means there is no path line to draw.
        if (lastNodeIndex == 0)
        {
            return;
        }

        _mapLineDrawer.Draw(_dragPanelTransform, lastNodeIndex);
    }
    
    public override void EnterScreen(ScreenContext context)
    {
        // Order matters here: a gate may be cleared first, then button states are set, then the
        // camera and avatar are placed, and _lastMapNode is updated last.
        base.EnterScreen(context);
        
        // Just in case a popup widget forgot to re-enable the FX on the map screen for some reason, we 
        // can just enable everything again whenever the map screen gets entered.
        foreach (GameObject stuff in _stuffThatShouldBeHiddenWhenModalOpens)
        {
            stuff.SetActive(true);
        }

        MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", true);

        _hasShownRequestPopup = false;
        // Allows one automatic requests popup for this entry and makes the next Update poll
        // requests at once.
        _nextSocialRequestUpdateTime = Time.time;

        _localPlayerOnMap.InitializeWithTexture(
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.PlayerProfilePicture, 
            MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Avatar);

        // Entering without a context counts as not having just cleared a gate.
        bool justClearedGate = (context != null && context.JustClearedGate);

        // Check whether the player gets any free gate clears here.
        // We want to do this every time the map screen enters.
        if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex > 0)
        {
            // When the highest completed level is itself the next gate index, the star check is
            // skipped.
            int nextGateLevelIndex = _mapNodeList.GetNextGateIndex(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex);

            if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex != nextGateLevelIndex)
            {
                int chapterStartIndex = MapNodeList.GetChapterStartIndex(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex);

                int starsEarnedThisChapter =
                    MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.GetStarsEarnedForChapter(chapterStartIndex, nextGateLevelIndex);

                // We can only complete gates with stars if we earned all the stars possible on that chapter.
                bool canCompleteGateWithStars = (starsEarnedThisChapter == (nextGateLevelIndex - chapterStartIndex) * 3);

                if (canCompleteGateWithStars)
                {
                    MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Gate_Unlocked", new Dictionary<string, object>
                    {
                        { "Gate_Number", nextGateLevelIndex.ToString() },
                        { "Method", "Stars" }
                    });
                    MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CompleteGate(nextGateLevelIndex);
                    MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer();
                    // Forces the gate-cleared camera branch below, just as a gate cleared from a
                    // popup would.
                    justClearedGate = true;
                }
            }
        }
        
        _mapLineDrawer.SetVisible(true);
        // Runs after any CompleteGate call, so a gate cleared with stars already shows its new
        // state.
        SetupLevelButtonState();
        
        // The node the avatar ends on for this entry; it is compared with _lastMapNode to decide
        // whether to animate.
        MapNode nextLevelNode = _mapNodeList.NodePlayerIsCurrentlyOn;

        Vector3 levelButtonMapDestination = nextLevelNode.UiWidget.transform.localPosition;

        // On the first entry with a context after level 1 is completed, the walk starts from level
        // 1's node. The avatar stands 60 units to the left of a node, the same offset used
        // everywhere else.
        if (context != null && _lastMapNode == null && MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex == 1)
        {
            _lastMapNode = _mapNodeList.GetNodeForLevelIndex(1);
            _localPlayerOnMap.transform.localPosition =
                _lastMapNode.UiWidget.transform.localPosition + new Vector3(-60, 0, 0);
        }
        
        // Camera placement: after a finished level, center on the selected level; after a gate
        // clear, center on the previous node so the walk can begin there; otherwise center on the
        // current node.
        if (context != null && !justClearedGate && _mapNodeList.GetNodeForLevelIndex(context.SelectedLevelIndex) != null)
        {
            // If provided a context, teleport towards the level the player was on.
            // This happens when the map screen re-opens after a level is finished, or the map screen was exited because a gate was cleared.
            _dragPanelTransform.GetComponent<UIPanel>().
                TeleportToPosition(_mapNodeList.GetNodeForLevelIndex(context.SelectedLevelIndex).UiWidget.transform.localPosition);
        }
        
        // When the map screen opens, and we just cleared a gate, teleport to before the gate.
        else if (justClearedGate
            && _lastMapNode != null)
        {
            // _lastMapNode still holds the previous entry's node at this point, because it is
            // updated only at the end of this method.
            _dragPanelTransform.GetComponent<UIPanel>().TeleportToPosition(_lastMapNode.UiWidget.transform.localPosition);
        }
        // When opening the map, we want to teleport to the map node the player should be on from the get-go.
        else 
        {
            _dragPanelTransform.GetComponent<UIPanel>().TeleportToPosition(levelButtonMapDestination);
        }

        // Start the FTUE movement blast.
        if (_lastMapNode != null && nextLevelNode != _lastMapNode)
        {
            // Treasures are revealed only up to the level before the node being left, so that
            // node's treasure stays "Off" and MapMovementSequence can reveal it during the walk.
            SetupEpicTreasureState(_lastMapNode.LevelIndex - 1);

            // Leaving the tuned intro-pack level starts the offer timer if it has never started
            // and the store initialized; the popup waits until the walk ends, because Update holds
            // it during the sequence.
            if (_lastMapNode.LevelIndex == MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("introductory_package_level") && 
                MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.IntroductoryPackageWindowUtc == DateTime.MinValue
                && MonoSingleton<AppConfig>.Instance.IAPManager.WasInitializedSuccessfully)
            {
                ActivateIntroductoryPackTimer();
            }

            StartCoroutine(MapMovementSequence(_lastMapNode, nextLevelNode));
        }
        // On a normal load, just teleport the player to the next node they're about to play.
        else
        {
            // No walk: the avatar is placed directly beside the current node.
            _localPlayerOnMap.transform.localPosition = levelButtonMapDestination + new Vector3(-60, 0, 0);
            
            // When the node is unchanged and the player is at the last shipping level, no walk
            // will run, so any unrevealed treasure for that level is revealed here.
            if (nextLevelNode == _lastMapNode
                && MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex == BuildConfigPuzzleRaiders.msMaxShippingLevels
                && HasEpicTreasureArtToReveal(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex))
            {
                StartCoroutine(EpicTreasureUnlockSequence(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex));
            }
            else
            {
                SetupEpicTreasureState(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex);
            }

            // Any player at or past the tuned level whose offer timer never started gets it now,
            // even without a walk.
            if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex >= MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("introductory_package_level") &&
                MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.IntroductoryPackageWindowUtc == DateTime.MinValue && MonoSingleton<AppConfig>.Instance.IAPManager.WasInitializedSuccessfully)
            {
                ActivateIntroductoryPackTimer();
            }
            
            // Move the glowing map effect to wherever the next map node is.
            _mapNodeCurrentLevelGlowVfx.transform.parent = nextLevelNode.UiWidget.transform;
            // Copies the prefab's local offset, so the glow sits at the same spot on every node.
            _mapNodeCurrentLevelGlowVfx.transform.localPosition = _mapNodeCurrentLevelGlowVfxPrefab.transform.localPosition;
            _mapNodeCurrentLevelGlowVfx.Play();
            
            // Show the options widget (settings, mute audio, open feedback dropdown)
            MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Show();
        }
        // Remembered for the next entry's comparison and for the gate-cleared camera branch.
        _lastMapNode = nextLevelNode;
        CheckDealWidget();
    }

    public override void ExitScreen()
    {
        base.ExitScreen();

        // Resets the modal count, so the next entry starts with queued popups and level panels
        // allowed.
        _openPopupCount = 0;

        _mapNodeCurrentLevelGlowVfx.Clear();
        _mapNodeCurrentLevelGlowVfx.Stop();
        _mapLineDrawer.SetVisible(false);

        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Hide();

        // Exiting in the middle of a walk would otherwise leave the looping footsteps playing.
        if (_loopingFootstepAudio != null)
        {
            _loopingFootstepAudio.Stop();
            _loopingFootstepAudio = null;
        }
    }

    public override void OnModalOpened()
    {
        base.OnModalOpened();
        
        // Hide the special offer button while popups are open.
        // Popups do specialized checks to see whether the button has the right state. Run those checks again after the 
        // popup closes to see whether the button should appear again.
        foreach (GameObject stuffThatShouldBeHidden in _stuffThatShouldBeHiddenWhenModalOpens)
        {
            stuffThatShouldBeHidden.SetActive(false);
            // Without this, having a popup open while the menu button is being pressed would freeze the button graphic in an intermediary state.
            UIUtil.FixButtonAnimationState(stuffThatShouldBeHidden.gameObject);
        }
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Hide();

        // Each open modal adds one; only OnModalClosed and the review popup's callbacks subtract,
        // and popups and level panels open only at zero.
        _openPopupCount++;
        MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", false);
    }

    public override void OnModalClosed()
    {
        base.OnModalClosed();

        // Clamped at zero, so an extra close cannot push the count below zero; only the close that
        // reaches zero restores the hidden elements.
        _openPopupCount = Mathf.Max(_openPopupCount - 1, 0);
        if (_openPopupCount == 0)
        {
            // Show the special offer button again once all popups are closed.
            // Popups do specialized checks to see whether the button has the right state. Run those checks again after the 
            // popup closes to see whether the button should appear again.
            foreach (GameObject stuffThatShouldBeHidden in _stuffThatShouldBeHiddenWhenModalOpens)
            {
                stuffThatShouldBeHidden.SetActive(true);
            }
            MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Show();
            MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", true);
            // Button states are rebuilt because a closed popup, such as a gate popup, may have
            // changed progress.
            SetupLevelButtonState();
        }
    }

    public override void BackButtonPressed()
    {
        // The back button does nothing while the walk runs.
        if (_doingMapMoveSequence)
        {
            return;
        }

        base.BackButtonPressed();
    }
    
    private void NguiLevelWidgetClicked(GameObject sender)
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
        // The map button group is switched off before deciding what to open; OnModalClosed
        // switches it back on when the count reaches zero.
        MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", false);
        
        LevelSelectButtonWidget nguiLevelWidget = sender.GetComponent<LevelSelectButtonWidget>();

        // Level nodes need at least one life to open the level panels; a gate node opens the gate
        // popup regardless of lives.
        if (nguiLevelWidget.MapNode.Type == MapNode.NodeType.Level)
        {
            if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Lives > 0)
            {
                OpenLevelWidgets(nguiLevelWidget.LevelNumber);
            }
            else
            {
                MonoSingleton<UIController>.Instance.GetWidget<GetMoreLivesPopup>().ShowPopup(null);
            }
        }
        else
        {
            OpenGatePopup(nguiLevelWidget.LevelNumber);
        }
    }

    private void SetupLevelButtonState()
    {
        // Walks the nodes in map order. Every node up to and including the current one is shown,
        // and every node after it is hidden. Level buttons are shown and enabled, while gate
        // buttons are shown but enabled only while the gate's criteria are still unmet. Example:
        // with node 5 current, nodes 1 to 5 are visible and node 6 onward is hidden.
        MapNode nextLevelThatWillBePlayed = _mapNodeList.NodePlayerIsCurrentlyOn;
        bool alreadyPassedNodePlayerIsOn = false;

        foreach (MapNode mapNode in _mapNodeList)
        {
            LevelSelectButtonWidget levelWidget = mapNode.UiWidget;
            UIButton levelUiButton = levelWidget.GetComponent<UIButton>();
            if (alreadyPassedNodePlayerIsOn)
            {
                levelUiButton.gameObject.SetActive(false);
            }
            else if (mapNode.Type == MapNode.NodeType.Level)
            {
                levelUiButton.isEnabled = !alreadyPassedNodePlayerIsOn;
                levelUiButton.gameObject.SetActive(levelUiButton.isEnabled);
            }
            else
            {
                levelUiButton.isEnabled = !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HasMetGateCriteria(mapNode.LevelIndex);
                levelUiButton.gameObject.SetActive(!alreadyPassedNodePlayerIsOn);
            }

            // Each widget recomputes its visuals from the enabled and active flags just set.
            levelWidget.RecalculateVisualState();

            // The flag flips only after the current node is handled, so the current node itself
            // stays visible.
            if (mapNode == nextLevelThatWillBePlayed)
            {
                alreadyPassedNodePlayerIsOn = true;
            }
        }
    }

    /// <summary>
    /// Pairs each unlock level index with its art transform; filled in Awake from the names of the
    /// treasure objects.
    /// </summary>
    private readonly List<Pair<int, Transform>> _epicTreasureArtList = new List<Pair<int, Transform>>();

    [SerializeField]
    private GameObject _epicTreasureEarnedVfxPrefab;

    private void SetupEpicTreasureState(int highestCompletedIndex)
    {
        foreach (Pair<int, Transform> nodeIdArtPair in _epicTreasureArtList)
        {
            // Example: with 12 completed, a treasure keyed 12 shows its "On" child, while one
            // keyed 13 shows "Off".
            bool shouldSwitchEpicTreasureState = highestCompletedIndex >= nodeIdArtPair.First;
            
            nodeIdArtPair.Second.FindChildSubstringMatch("On").gameObject.SetActive(shouldSwitchEpicTreasureState);
            nodeIdArtPair.Second.FindChildSubstringMatch("Off").gameObject.SetActive(!shouldSwitchEpicTreasureState);
        }
    }

    private void UpdateSocialData()
    {
        // Runs on each social data change: it refreshes the local avatar, clears every friend
        // avatar and places them again from the current friend list.
        _localPlayerOnMap.InitializeWithTexture(
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.PlayerProfilePicture,
            MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Avatar);

        HideSocialFriendsOnMap();

        // Spread the friends over our current node and previous node if possible.
        foreach (var friend in MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendWithAppList)
        {
            // A friend stands at the node after their highest completed level (7 completed places
            // them at node 8); if that node does not exist, they fall back to node 7, and if
            // neither exists they are skipped.
            int nodeLevelIndex = friend.HighestLevelCompleted + 1;
            MapNode node = _mapNodeList.GetNodeForLevelIndex(nodeLevelIndex);

            if (node == null)
            {
                nodeLevelIndex -= 1;
                node = _mapNodeList.GetNodeForLevelIndex(nodeLevelIndex);
                if (node == null)
                {
                    continue;
                }
            }

            // At most 3 friends are shown per node; any more are not placed.
            if (_instantiatedMapPlayerFreindWidgets.ContainsKey(nodeLevelIndex) && _instantiatedMapPlayerFreindWidgets[nodeLevelIndex].Count >= 3)
            {
                continue;
            }

            var socialMapPlayerWidget = _mapPlayerWidgetPool.Retrieve();
            socialMapPlayerWidget.gameObject.SetActive(true);
            socialMapPlayerWidget.InitializeWithTexture(friend.ProfilePicture, PlayerData.AvatarType.Unspecified);
            var targetPos = node.UiWidget.transform.localPosition;

            int i = 0;
            if (_instantiatedMapPlayerFreindWidgets.ContainsKey(nodeLevelIndex))
            {
                i = _instantiatedMapPlayerFreindWidgets[nodeLevelIndex].Count;
            }
            else
            {
                _instantiatedMapPlayerFreindWidgets[nodeLevelIndex] = new List<MapPlayerWidget>();
            }

            _instantiatedMapPlayerFreindWidgets[nodeLevelIndex].Add(socialMapPlayerWidget);

            // Friends fan out to the right of the node, which keeps them clear of the local avatar
            // at -60: i = 0 sits at (60, 0, 0) and i = 2 at (80, 20, 2).
            socialMapPlayerWidget.transform.localPosition = targetPos + new Vector3(60 + i*10, i*10, 0+i);
        }
        // The leaderboard button's visibility follows login state each time friends are refreshed.
        _friendLeaderboardButton.gameObject.SetActive(MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsLoggedIn);
    }

    private void HideSocialFriendsOnMap()
    {
        // Every widget is deactivated and returned to the pool before the lists and the dictionary
        // are emptied, so the pool gets all of them back.
        foreach (var friendWidgets in _instantiatedMapPlayerFreindWidgets.Values)
        {
            foreach (var friendWidget in friendWidgets)
            {
                friendWidget.gameObject.SetActive(false);
                _mapPlayerWidgetPool.Release(friendWidget);
            }
            friendWidgets.Clear();
        }

        _instantiatedMapPlayerFreindWidgets.Clear();
    }

    private void UpdateSocialRequestButtonState()
    {
        int requestCount = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.PendingSocialRequestCount;
        // With no pending requests the button is hidden; otherwise it shows the count.
        if (requestCount > 0)
        {
            _socialRequestsButton.gameObject.SetActive(true);
            _requestCountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.PendingSocialRequestCount.ToString();
            // The requests button is enabled or disabled in step with the add-lives button.
            _socialRequestsButton.isEnabled = _addLivesButton.isEnabled;

            // The automatic opening is queued only when the requests popup is not already showing
            // and has not been queued this entry; Update opens it once no modal is open.
            if (!MonoSingleton<UIController>.Instance.GetWidget<SocialRequestPopup>().gameObject.activeSelf)
            {
                if (!_hasShownRequestPopup)
                {
                    _hasShownRequestPopup = true;
                    _showRequestsNextChanceAvailable = true;
                }
            }
        }
        else
        {
            _socialRequestsButton.gameObject.SetActive(false);
        }
    }

    private void OpenSocialRequestPopup()
    {
        MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("UI_Open_SocialRequests");
  
        // If a gate was unlocked from inside the popup, the screen is entered again as
        // gate-cleared, with the highest completed level as the selection, so the normal
        // gate-clear walk plays.
        MonoSingleton<UIController>.Instance.GetWidget<SocialRequestPopup>().OpenPopup((gateUnlocked) =>
        {
            if (gateUnlocked)
            {
                EnterScreen(new ScreenContext
                {
                    JustClearedGate = true,
                    SelectedLevelIndex = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex
                });
            }
        });
    }

    private void OpenFriendLeaderboard()
    {
        MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("UI_Open_FriendLeaderboard");

        MonoSingleton<UIController>.Instance.GetWidget<FriendLeaderboardPopup>().Show();
    }

    private void OpenSocialInvitePopup()
    {
        MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("UI_Open_SocialInvite");
        
        MonoSingleton<UIController>.Instance.GetWidget<SocialInvitePopup>().Show();
    }

    private void ActivateIntroductoryPackTimer()
    {
        // EnterScreen calls this only while the offer window is still unset, and the flag makes
        // Update open the intro pack popup once.
        _shouldShowIntroPackPopup = true;
        MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.SetIntroductoryPackageTimer();
        MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer();
    }

    private bool CheckAskForReview(int selectedLevelIndex)
    {
        // Example: with the tuning value 5, the prompt appears when the player arrives at level 6,
        // and only if they have never been asked before.
        bool shouldAskForReviewNow = !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HasBeenAskedToReview
                                        && selectedLevelIndex == (MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("ask_for_review_after_level") + 1);
            
        if (shouldAskForReviewNow)
        {
            // The count is raised here by hand, and each of the two popup callbacks lowers it, so
            // queued popups and level panels wait while the prompt is open.
            _openPopupCount++;
            MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HasBeenAskedToReview = true;
            MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(true);
            MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(
                Localization.Get("TXTID_REVIEW_APP_TITLE"),
                Localization.Get("TXTID_REVIEW_APP_BODY"),
                true,
                () =>
                {
                    Application.OpenURL("market://details?id=com.example.matchquest");
                    _openPopupCount = Mathf.Max(_openPopupCount - 1, 0);
                },
                true,
                () =>
                {
                    _openPopupCount = Mathf.Max(_openPopupCount - 1, 0);
                });

            // A true result makes MapMovementSequence stop before it opens anything else.
            return true;
        }

        return false;
    }

    private bool HasEpicTreasureArtToReveal(int levelIndex)
    {
        // True only when art is keyed to exactly this level and its "Off" child is still active,
        // meaning it has not been revealed yet.
        Pair<int, Transform> epicTreasureNode = _epicTreasureArtList.FirstOrDefault(node => node.First == levelIndex);
        if (epicTreasureNode == null)
        {
            return false;
        }

        return epicTreasureNode.Second.FindChildSubstringMatch("Off").gameObject.activeSelf;
    }

    /// <summary>
    /// True for the whole walk; it blocks the back button and the first three queued popups in
    /// Update.
    /// </summary>
    private bool _doingMapMoveSequence;

    /// <summary>
    /// When clearing a level, we check how far the player is supposed to move. 
    /// 
    /// We move them across the map, and do our completion logistics (open LevelEndPopup) at the end instead of at the beginning.
    /// </summary>
    /// <param name="currentMapNode"></param>
    /// <param name="targetMapNode"></param>
    /// <returns></returns>
    private IEnumerator MapMovementSequence(MapNode currentMapNode, MapNode targetMapNode)
    {
        // Phases: lock input, run the gate unlock visual if leaving a gate, reveal any treasure,
        // walk and pan for 2 seconds, pop the target node, unlock input, then open at most one
        // follow-up.
        _doingMapMoveSequence = true;

        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Hide();
        
        targetMapNode.UiWidget.GetComponent<UIButtonColor>().SendMessage("Start");
        // The target button stays invisible until the unlock punch tween animates its scale near
        // the end of the walk.
        targetMapNode.UiWidget.transform.localScale = Vector3.zero;
        Vector3 levelNodeDestinationPosition = targetMapNode.UiWidget.transform.localPosition;

        UIUtil.SetInteractiveUiElementsEnabled(gameObject, false);
        MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", false);
        
        if (currentMapNode.Type == MapNode.NodeType.Gate)
        {
            // A gate node's unlock visual runs to completion before any movement starts.
            yield return StartCoroutine(currentMapNode.UiWidget.GateUnlockVisualSequence(_gateUnlockVfxPrefab));
        }

        UIPanel panel = _dragPanelTransform.GetComponent<UIPanel>();
        Vector3 cameraTranslateStartPos = currentMapNode.UiWidget.transform.localPosition;
        
        // When the node being left is the highest completed one and its treasure is still hidden,
        // the reveal plays first, and the pan then starts from where the reveal left the camera.
        if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex == currentMapNode.LevelIndex
            && HasEpicTreasureArtToReveal(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex))
        {
            yield return StartCoroutine(EpicTreasureUnlockSequence(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex));
            // Uses the panel's negated x and y as the start point, which is where the reveal left
            // the camera.
            cameraTranslateStartPos = new Vector3(-panel.transform.localPosition.x, -panel.transform.localPosition.y);
            
            
        }
        
        // The looping footsteps are stopped at the end of this sequence, or by ExitScreen if the
        // screen exits first.
        _loopingFootstepAudio = MonoSingleton<AppConfig>.Instance.AudioSystem.Play("Footsteps", true /* isLooping */);

        // Over 2 seconds the avatar tweens to 60 units left of the target node, matching where
        // EnterScreen places it.
        HOTween.To(
            _localPlayerOnMap.transform,
            2f,
            new TweenParms()
                .Prop("localPosition", levelNodeDestinationPosition + new Vector3(-60,0))
                .Ease(EaseType.EaseInOutSine));
        
        // This 2-second tween's OnUpdate drives the camera pan: the tween position runs from 0 to
        // 2, so halving it gives a 0 to 1 lerp factor. Example: at 1 second the camera is halfway
        // between the start and the target node.
        HOTween.To(
            MonoSingleton<GameControl>.Instance.transform, 
            2f, 
            new TweenParms().
                Prop("localPosition", Vector3.zero)
                .Ease(EaseType.EaseInOutCubic)
                .OnUpdate(eventData =>
                {
                    panel.TeleportToPosition(
                        Vector3.Lerp(
                            cameraTranslateStartPos, 
                            levelNodeDestinationPosition, 
                            eventData.tween.position / 2));
                }));

        // 1.6 seconds plus the 0.4-second wait below totals 2 seconds, so the glow moves once both
        // tweens have finished.
        yield return new WaitForSeconds(1.6f);

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("LevelUnlocked");
        HOTween.Punch(targetMapNode.UiWidget.transform, 0.4f, "localScale", Vector3.one, 0.3f, 0.2f);
        MonoSingleton<UIController>.Instance.DestroyWhenDoneEmitting(
            LbUtil.AddChild(targetMapNode.UiWidget.gameObject, _mapNodeUnlockedOneShotVfxPrefab).GetComponent<ParticleSystem>());
        yield return new WaitForSeconds(0.4f);
        
        // Move the glowing map effect to wherever the next map node is.
        _mapNodeCurrentLevelGlowVfx.transform.parent = targetMapNode.UiWidget.transform;
        _mapNodeCurrentLevelGlowVfx.transform.localPosition = _mapNodeCurrentLevelGlowVfxPrefab.transform.localPosition;
        _mapNodeCurrentLevelGlowVfx.Play();

        _loopingFootstepAudio.Stop();
        _loopingFootstepAudio = null;
        UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);
        MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_Map", true);
        // Clearing the flag lets Update open the pending intro pack popup on the next frame.
        _doingMapMoveSequence = false;

        // Reshow the options widget (settings, mute audio, open feedback dropdown)
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Show();

        // Follow-ups are tried in order, and only the first that applies runs: a pending intro
        // pack popup (opened by Update), the review prompt, the social invite, the lives popup,
        // then the level panels or the gate popup.
        if (_shouldShowIntroPackPopup)
        {
            yield break;
        }

        bool askForReviewNow = CheckAskForReview(targetMapNode.LevelIndex);
        
        if (askForReviewNow)
        {
            yield break;
        }
        
        if (ShouldShowSocialInvite)
        {
            OpenSocialInvitePopup();
            yield break;
        }

        // With no lives left, the lives popup opens instead of the level panels.
        if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Lives <= 0)
        {
            MonoSingleton<UIController>.Instance.GetWidget<GetMoreLivesPopup>().ShowPopup(null);
        }
        else if (targetMapNode.Type == MapNode.NodeType.Level)
        {
            OpenLevelWidgets(targetMapNode.LevelIndex);
        }
        else
        {
            OpenGatePopup(targetMapNode.LevelIndex);
        }
    }

    private void OpenLevelWidgets(int levelNumber)
    {
        // The info panel and the high-score panel open together, but only while no modal is
        // counted open; otherwise nothing opens.
        if (_openPopupCount == 0)
        {
            _levelInfoWidget.InitializeWithLevelData(levelNumber);
            _levelInfoWidget.OpenPopup(null);
            _levelHighScoresWidget.SetupLeaderboardDisplay(levelNumber);
            _levelHighScoresWidget.Show();
        }
    }

    private void OpenGatePopup(int levelNumber)
    {
        if (_openPopupCount == 0)
        {
            // On success the screen is entered again as gate-cleared with this level selected, so
            // the camera starts at _lastMapNode and the walk runs.
            MonoSingleton<UIController>.Instance.GetWidget<GatePopup>().ShowPopup(levelNumber, () =>
            {
                EnterScreen(new ScreenContext
                {
                    JustClearedGate = true,
                    SelectedLevelIndex = levelNumber
                });
            });
        }
    }

    private IEnumerator EpicTreasureUnlockSequence(int levelToUnlockFor)
    {
        UIPanel panel = _dragPanelTransform.GetComponent<UIPanel>();
        
        Pair<int, Transform> epicTreasureForLevel = 
            _epicTreasureArtList.FirstOrDefault(node => node.First == levelToUnlockFor);
        // When no art is keyed to this level, the sequence ends at once and the caller continues
        // without delay.
        if (epicTreasureForLevel == null)
        {
            yield break;
        }

        // Timing: center on the art, wait 0.5 s, burst particles and grow the "On" art in, wait
        // 0.75 s, hide the "Off" art, then hold 2.5 s, about 3.75 s in total.
        panel.TeleportToPosition(epicTreasureForLevel.Second.localPosition);
        
        yield return new WaitForSeconds(0.5f);
        
        ParticleSystem rewardParticles = LbUtil.AddChild(epicTreasureForLevel.Second.gameObject, _epicTreasureEarnedVfxPrefab)
            .GetComponent<ParticleSystem>();
        
        rewardParticles.Play();
        // The particle object is handed off to be destroyed once it finishes emitting, so repeated
        // reveals do not leave particle objects behind.
        MonoSingleton<UIController>.Instance.DestroyWhenDoneEmitting(rewardParticles);

        Transform onSpriteTransform = epicTreasureForLevel.Second.FindChildSubstringMatch("On");
        onSpriteTransform.gameObject.SetActive(true);

        // HOTween.From starts the "On" art at 1.5 times its scale and shrinks it back to its
        // current scale over 0.75 s.
        HOTween.From(onSpriteTransform, 0.75f, new TweenParms().Prop("localScale", Vector3.one * 1.5f).Ease(EaseType.EaseInQuint));

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyWhooshOut");

        yield return new WaitForSeconds(0.75f);

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("DirtClear");
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyCheer");

        // Hiding "Off" makes HasEpicTreasureArtToReveal return false for this level from now on.
        epicTreasureForLevel.Second.FindChildSubstringMatch("Off").gameObject.SetActive(false);
        
        yield return new WaitForSeconds(2.5f);
    }
    
    private static bool HasSpecialOffers()
    {
        // An offer counts only while its time remaining is above zero and the store initialized
        // successfully.
        return MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.TimeUntilIntroductoryPackageUnavailable > TimeSpan.Zero && MonoSingleton<AppConfig>.Instance.IAPManager.WasInitializedSuccessfully;
    }

    private void CheckDealWidget()
    {
        // Called at the end of EnterScreen to show or hide the deal widget; Update then keeps its
        // timer running or switches it off.
        if (HasSpecialOffers())
        {
            _dealWidget.Show();
        }
        else
        {
            _dealWidget.Hide();
        }
    }
}
