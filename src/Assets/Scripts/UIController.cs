/*
 * Singleton that owns the game's UI. Awake creates and shows the load screen. Start waits for the
 * data manager, then instantiates the screen and HUD prefabs, hidden, under the main panel. Shared
 * widgets are created on first request. Screens sit on a stack with their contexts. GoToScreen and
 * GoBack switch them in coroutines that fade through black, unless the load screen already covers
 * the view, and a flag drops new transitions until the current one ends. The class also routes
 * Escape to the top back-button responder and tracks the visible HUD. It toggles tagged button
 * groups and resets this state on scene changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIController : MonoSingleton<UIController>, ILbEventListener 
{
    /// <summary>
    /// Start gives each prefab one instance. Lookups by type take the first instance that matches.
    /// </summary>
    [SerializeField] private GameObject[] ScreenPrefabs;
    [SerializeField] private GameObject[] HudPrefabs;
    [SerializeField] private GameObject[] SharedWidgetPrefabs;
    [SerializeField] private GameObject LoadScreenPrefab;
    [SerializeField] private BoardPanelWidget _boardPanelPrefab;
    /// <summary>
    /// Full-screen renderer whose material colour "_AlphaColor" is animated by FadeBlack.
    /// </summary>
    [SerializeField] private MeshRenderer _faderRenderer;

    [InjectLinkage("Panel", 0, true)]
    private UIPanel _mainPanel;
    [InjectLinkage("BoardPanel", 0, true)]
    private UIPanel _boardPanel;

    private LoadScreen _loadScreen;
    /// <summary>
    /// Filled by InstantiateBoardPanelWidget and destroyed in CleanupUiOnSceneTransition.
    /// </summary>
    private readonly List<BoardPanelWidget> _instantiatedHudBoardPanels = new List<BoardPanelWidget>();
    private List<ScreenBase> _screens = new List<ScreenBase>();
    /// <summary>
    /// The top entry is the current screen. Each entry keeps the context it was entered with, so
    /// GoBack can re-enter the previous screen with that same context.
    /// </summary>
    private readonly Stack<Pair<ScreenBase, ScreenContext>> _screenStack = new Stack<Pair<ScreenBase, ScreenContext>>();
    /// <summary>
    /// Only the top responder receives Escape.
    /// </summary>
    private readonly Stack<IBackButtonResponder> _backButtonResponderStack = new Stack<IBackButtonResponder>();
    private List<WidgetBase> _huds = new List<WidgetBase>();
    private List<WidgetBase> _widgets = new List<WidgetBase>();
    /// <summary>
    /// Holds the last state set for each tag. Tags never set read as enabled.
    /// </summary>
    private Dictionary<string, bool> _isButtonGroupEnabledDictionary = new Dictionary<string, bool>();
    /// <summary>
    /// Set by GoToScreen and GoBack, and cleared at the end of their coroutines. While it is true,
    /// both methods return without doing anything.
    /// </summary>
    private bool _isScreenTransitioning = false;

    public ScreenBase CurrentScreen { get { return _screenStack.Count == 0 ? null : _screenStack.Peek().First; } }
    public WidgetBase CurrentHud { get; private set; }
    public UIPanel MainPanel { get { return _mainPanel; } }
    public UIPanel BoardPanel { get { return _boardPanel; } }
    public bool LoadScreenVisible { 
        get { return _loadScreen.gameObject.activeSelf; } 
        set { _loadScreen.gameObject.SetActive(value); }
    }
    public bool Initialized { get; set; }

    public override void Awake()
    {
        // If the singleton already has an instance, this copy destroys its own object and stops
        // before any setup.
        if (MonoSingleton<UIController>.Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        base.Awake();

        // Have to instantiate temporary loading screen before anything else since
        // Some screens depend on starting loaded
        UIUtil.InjectLinkages(this);
        // Must follow the injection above, because the load screen is parented under _mainPanel.
        _loadScreen = Instantiate(LoadScreenPrefab).GetComponent<LoadScreen>();
        _loadScreen.transform.parent = _mainPanel.transform;
        _loadScreen.transform.localPosition = Vector3.zero;
        _loadScreen.transform.localScale = Vector3.one;
        LoadScreenVisible = true;

        Initialized = false;
    }

    private IEnumerator Start()
    {
        // Polls once per frame until the data manager reports ready. Until then there are no
        // screens or HUDs, and Initialized stays false.
        while (!MonoSingleton<AppConfig>.Instance.DataManager.Initialized)
        {
            yield return false;
        }

        CurrentHud = null;

        InstantiateUiPrefabs(ScreenPrefabs, ref _screens);
        // _huds is a List<WidgetBase>, so InstantiateUiPrefabs first places the HUDs at z -350
        // like widgets; the loop below moves them to -150.
        InstantiateUiPrefabs(HudPrefabs, ref _huds);

        // Hack to keep huds behind dialogs
        foreach (WidgetBase hud in _huds)
        {
            hud.transform.localPosition = new Vector3(0.0f, 0.0f, -150f);
        }

        // Keeps the controller across scene loads. CleanupUiOnSceneTransition resets its UI state.
        DontDestroyOnLoad(this);

        // NotifyEvent handles this event by showing InGameHud.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlStartPlay);

        Initialized = true;
    }

    void Update()
    {
        // The ad manager is asked only when a responder exists. The responder gets Escape only if
        // BackButtonPressed returns false.
        if (Input.GetKeyDown(KeyCode.Escape) && _backButtonResponderStack.Count > 0 && !MonoSingleton<AppConfig>.Instance.AdManager.BackButtonPressed())
        {
            _backButtonResponderStack.Peek().BackButtonPressed();
        }
    }

    /// <summary>
    /// Requests made during a running transition are dropped, not queued.
    /// </summary>
    public void GoToScreen<T>(ScreenContext context = null) where T : ScreenBase
    {
        if (_isScreenTransitioning)
        {
            // Can't override current transition.
            return;
        }
        _isScreenTransitioning = true;
        StartCoroutine(GoToScreenInternal<T>(context));
    }

    /// <summary>
    /// Immediate switch with no fades. It neither checks nor sets the transition flag, and it
    /// pushes onto the stack just as GoToScreen does.
    /// </summary>
    public void PokeScreenIntoStack<T>(ScreenContext context = null) where T : ScreenBase
    {
        // Exit current screen
        if (_screenStack.Count > 0)
        {
            Pair<ScreenBase, ScreenContext> currentScreen = _screenStack.Peek();
            currentScreen.First.ExitScreen();
            currentScreen.First.gameObject.SetActive(false);
        }

        // Enter new screen
        ScreenBase screenRequested = _screens.FirstOrDefault(s => s is T);
        // If no screen is of type T, the previous screen has already been exited and hidden but
        // stays on the stack.
        if (screenRequested == null)
        {
            return;
        }
        
        _screenStack.Push(new Pair<ScreenBase, ScreenContext>(screenRequested, context));
        screenRequested.gameObject.SetActive(true);
        screenRequested.gameObject.FixButtonAnimationState();
        screenRequested.EnterScreen(context);
    }

    public void GoBack()
    {
        if (_isScreenTransitioning)
        {
            // Can't override current transition.
            return;
        }

        // Don't go back past the first screen
        if (_screenStack.Count <= 0)
        {
            return;
        }

        _isScreenTransitioning = true;
        // With a single screen on the stack, going back quits the application instead of popping.
        if (_screenStack.Count > 1)
        {
            StartCoroutine(GoBackInternal());
        }
        else
        {
            Application.Quit();
        }
    }

    public T GetWidget<T>() where T : WidgetBase
    {
        // Widgets are created lazily. The first request instantiates the shared prefab whose
        // object carries a T, and later requests reuse that instance. It comes back inactive.
        WidgetBase widget = _widgets.FirstOrDefault(w => w is T);
        if (widget == null)
        {
            // Get the prefab for the widget, and instantiate it in our pool of widgets
            GameObject widgetPrefab = SharedWidgetPrefabs.FirstOrDefault(p => p.GetComponent<T>() != null);
            if (widgetPrefab == null)
            {
                return null;
            }

            InstantiateUiPrefabs(new[] {widgetPrefab}, ref _widgets);

            // InstantiateUiPrefabs appends, so the new instance is last.
            widget = _widgets[_widgets.Count - 1];
        }
        return widget as T;
    }

    public T GetHud<T>() where T : WidgetBase
    {
        WidgetBase foundHud = _huds.FirstOrDefault(hud => hud is T);
        if (foundHud == null)
        {
            return null;
        }
        return foundHud as T;
    }

    public T SetCurrentHud<T>() where T : WidgetBase 
    {
        // The old HUD is hidden first, so if T has no instance, no HUD is current afterwards.
        if (CurrentHud != null)
        {
            CurrentHud.Hide();
            CurrentHud = null;
        }

        T hud = GetHud<T>();
        if (hud == null)
        {
            return null;
        }
        CurrentHud = hud;
        CurrentHud.Show();
        return hud;
    }

    public void ClearScreenStack()
    {
        if (_screenStack.Count > 0)
        {
            // Only the top screen gets ExitScreen, because lower screens were exited when they
            // were covered. Every screen is then deactivated.
            _screenStack.Peek().First.ExitScreen();
        }

        _screenStack.Clear();
        _screens.ForEach(screen => screen.gameObject.SetActive(false));
    }

    public void CleanupUiOnSceneTransition()
    {
        // Responders are cleared first. ClearScreenStack then exits the top screen, and HUDs,
        // widgets and board panels are hidden or destroyed.
        _backButtonResponderStack.Clear();
        ClearScreenStack();
        _huds.ForEach(hud => hud.Hide());
        _widgets.ForEach(widget => widget.Hide());
        _instantiatedHudBoardPanels.ForEach(grid => Destroy(grid.gameObject));
        _instantiatedHudBoardPanels.Clear();
    }

    public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        // Returns true only for events handled here.
        switch (eventID)
        {
            case LbEventID.CtrlStartPlay:
                SetCurrentHud<InGameHud>();
                return true;
        }
        return false;
    }

    public BoardPanelWidget InstantiateBoardPanelWidget(BoardZone zoneOwner, int columns, int rows)
    {
        // Returns null when no board panel prefab is set or LbUtil.AddChild gives no object.
        BoardPanelWidget widget = null;
        if (_boardPanelPrefab != null)
        {
            GameObject boardGO = LbUtil.AddChild(_mainPanel.gameObject, _boardPanelPrefab.gameObject);
            if (boardGO != null)
            {
                widget = boardGO.GetComponent<BoardPanelWidget>();
                widget.Init(zoneOwner, columns, rows);
            }
        }

        _instantiatedHudBoardPanels.Add(widget);
        return widget;
    }

    public void SetButtonGroupEnabled(string groupTagName, bool groupEnabled)
    {
        // The state is stored even if no object carries the tag, so IsButtonGroupEnabled reports
        // it later. FindGameObjectsWithTag returns only active objects, so inactive ones are left
        // unchanged.
        _isButtonGroupEnabledDictionary[groupTagName] = groupEnabled;
        GameObject[] buttonGOs = GameObject.FindGameObjectsWithTag(groupTagName);
        // Only objects with a Collider are touched. A UIButton is toggled through isEnabled, and
        // otherwise the collider itself is enabled or disabled.
        foreach (GameObject buttonGO in buttonGOs.Where(buttonGO => buttonGO.GetComponent<Collider>() != null))
        {
            UIButton button = buttonGO.GetComponent<UIButton>();
            if (button != null)
            {
                button.isEnabled = groupEnabled;
            }
            else
            {
                buttonGO.GetComponent<Collider>().enabled = groupEnabled;
            }
        }
    }

    public bool IsButtonGroupEnabled(string groupTagName)
    {
        if (_isButtonGroupEnabledDictionary.ContainsKey(groupTagName))
        {
            return _isButtonGroupEnabledDictionary[groupTagName];
        }

        return true;
    }

    public void SetScreenButtonsEnabled<T>(bool screenButtonsEnabled) where T : ScreenBase
    {
        T screen = _screens.FirstOrDefault(s => s is T) as T;
        if (screen != null)
        {
            screen.AllButtonsEnabled = screenButtonsEnabled;
        }
    }

    public void PushBackResponder(IBackButtonResponder responder)
    {
        // Duplicates are ignored, so each responder appears on the stack at most once.
        if (_backButtonResponderStack.Contains(responder))
        {
            return;
        }
        _backButtonResponderStack.Push(responder);
    }

    public void PopBackResponder(IBackButtonResponder responder)
    {
        // Pops only when the given responder is on top. A responder buried under others stays in
        // place.
        if (_backButtonResponderStack.Count == 0 || _backButtonResponderStack.Peek() != responder)
        {
            return;
        }
        _backButtonResponderStack.Pop();
    }

    public void DestroyWhenDoneEmitting(ParticleSystem pSys)
    {
        StartCoroutine(DestroyWhenDoneEmittingInternal(pSys));
    }

    public IEnumerator FadeBlack(bool fadeIn, float time, Action onComplete)
    {
        // fadeIn true goes from black to clear and then deactivates the fader. False goes from
        // clear to black and leaves the fader active, so the view stays black.
        _faderRenderer.gameObject.SetActive(true);
        float endTime = Time.time + time;

        Color colorStart = fadeIn ? Color.black : new Color(0f, 0f, 0f, 0f);
        Color colorEnd = fadeIn ? new Color(0f, 0f, 0f, 0f) : Color.black;

        _faderRenderer.material.SetColor("_AlphaColor", colorStart);
        while (Time.time < endTime)
        {
            // For example, with time 0.2 and 0.05 s left, tweenValue is 0.75. A time of 0 skips
            // the loop and applies the end colour at once.
            float tweenValue = 1f - ((endTime - Time.time) / time);
            _faderRenderer.material.SetColor("_AlphaColor", Color.Lerp(colorStart, colorEnd, tweenValue));

            yield return false;
        }

        _faderRenderer.material.SetColor("_AlphaColor", colorEnd);
        if (fadeIn)
        {
            _faderRenderer.gameObject.SetActive(false);
        }

        if (onComplete != null)
        {
            onComplete.Invoke();
        }

        yield break;
    }

    public IEnumerator FadeLoad(bool fadeIn, float time = 0.3f, Action onComplete = null)
    {
        var loadScreenPanel = _loadScreen.GetComponent<UIPanel>();
        // The start alpha is set before the load screen is activated, so it appears at that alpha.
        loadScreenPanel.alpha = fadeIn ? 0.0f : 1.0f;

        if (fadeIn)
        {
            LoadScreenVisible = true;
        }

        // Runs as a nested coroutine. Hiding the load screen waits until this fade has finished.
        yield return StartCoroutine(loadScreenPanel.Fade(fadeIn ? 1f : 0f, time));

        if (!fadeIn)
        {
            LoadScreenVisible = false;
        }
        
        if (onComplete != null)
        {
            onComplete.Invoke();
        }

        yield break;
    }

    /// <summary>
    /// Fades to black, exits the current screen, enters T and fades back in. Both fades are skipped
    /// while the load screen is visible, since it already covers the view.
    /// </summary>
    private IEnumerator GoToScreenInternal<T>(ScreenContext context = null) where T : ScreenBase
    {
        // Fade to black if needed
        if (!LoadScreenVisible)
        {
            yield return StartCoroutine(FadeBlack(false, 0.2f, null));
        }

        // Exit current screen
        if (_screenStack.Count > 0)
        {
            Pair<ScreenBase, ScreenContext> previousScreen = _screenStack.Peek();
            previousScreen.First.ExitScreen();
            previousScreen.First.gameObject.SetActive(false);
        }

        // Enter new screen
        ScreenBase screenRequested = _screens.FirstOrDefault(s => s is T);
        if (screenRequested == null)
        {
            // Cleared here so later transitions are not blocked.
            _isScreenTransitioning = false;
            yield break;
        }

        _screenStack.Push(new Pair<ScreenBase, ScreenContext>(screenRequested, context));
        screenRequested.gameObject.SetActive(true);
        screenRequested.gameObject.FixButtonAnimationState();
        screenRequested.EnterScreen(context);

        yield return new WaitForSeconds(0.01f); // Making sure new screen is sorted in front

        if (!LoadScreenVisible)
        {
            yield return StartCoroutine(FadeBlack(true, 0.2f, null));
        }

        _isScreenTransitioning = false;
    }

    private IEnumerator GoBackInternal()
    {
        // Fade to black if needed
        if (!LoadScreenVisible)
        {
            yield return StartCoroutine(FadeBlack(false, 0.2f, null));
        }

        // GoBack starts this only with at least two entries, so Peek after Pop always finds a
        // screen.
        Pair<ScreenBase, ScreenContext> currentScreen = _screenStack.Pop();
        currentScreen.First.ExitScreen();
        currentScreen.First.gameObject.SetActive(false);

        Pair<ScreenBase, ScreenContext> screenReturningTo = _screenStack.Peek();
        screenReturningTo.First.gameObject.SetActive(true);
        screenReturningTo.First.gameObject.FixButtonAnimationState();
        // Re-enters the revealed screen with the context stored when it was first entered.
        screenReturningTo.First.EnterScreen(screenReturningTo.Second);

        if (!LoadScreenVisible)
        {
            yield return StartCoroutine(FadeBlack(true, 0.2f, null));
        }

        _isScreenTransitioning = false;
    }

    private IEnumerator DestroyWhenDoneEmittingInternal(ParticleSystem particleSystem)
    {
        // IsAlive(true) also counts child particle systems. Deactivating the object ends the wait
        // early, and the object is then destroyed.
        while (particleSystem.gameObject.activeInHierarchy && particleSystem.IsAlive(true))
        {
            yield return false;
        }

        Destroy(particleSystem.gameObject);
    }

    private void InstantiateUiPrefabs<T>(IEnumerable<GameObject> prefabEnumerable, ref List<T> instantiatedReferenceList) where T : Component
    {
        foreach (GameObject prefab in prefabEnumerable)
        {
            // Each instance is parented to the main panel with scale 1 and the prefab's local
            // position, then deactivated, so everything starts hidden.
            GameObject instanceGameObject = Instantiate(prefab) as GameObject;
            if (instanceGameObject == null)
            {
                continue;
            }

            instanceGameObject.transform.parent = _mainPanel.transform;
            instanceGameObject.transform.localScale = Vector3.one;
            instanceGameObject.transform.localPosition = prefab.transform.localPosition;
            T instantiatedGameObjectComponent = instanceGameObject.GetComponent<T>();
            instantiatedReferenceList.Add(instantiatedGameObjectComponent);

            // Move the widgets behind the HUDs.
            if (typeof(T) == typeof(WidgetBase))
            {
                instanceGameObject.transform.localPosition = new Vector3(instanceGameObject.transform.localPosition.x, instanceGameObject.transform.localPosition.y, -350.0f);
            }

            instanceGameObject.SetActive(false);
        }
    }
}
