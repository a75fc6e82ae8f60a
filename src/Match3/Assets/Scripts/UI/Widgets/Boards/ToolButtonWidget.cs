/*
 * A HUD button bound to one HeroAbility. For consumable tools it shows either the number owned or
 * a plus icon. For all tools it tweens a fill bar toward the charge level, and for charge-up tools
 * it plays a particle effect while the button is usable. A click is routed to one of three
 * outcomes: a tool-already-used popup, a purchase popup when a consumable has run out, or the
 * OnToolClicked event. Both popups disable the "Button_HUD" group and turn it back on when they
 * close. Awake creates the particle system that ButtonEnabled and Hide rely on, so it must run
 * before either is used.
 */
using Game;
using Holoville.HOTween;
using System;
using UnityEngine;

public class ToolButtonWidget : WidgetBase
{
    [InjectLinkage("Icon")]
    private UISprite _toolIcon;

    [InjectLinkage("Icon_Plus", 0, true)]
    private UISprite _plusIcon;

    [InjectLinkage("HealthBar_01", 0, true)]
    private UISprite _progressBar;

    [InjectLinkage("Label_Amount", 0, true)]
    private UILabel _amountLabel;

    /// <summary>
    /// Progress last applied to the bar, compared each frame to decide whether a new tween is
    /// needed.
    /// </summary>
    private HeroAbility _linkedTool;
    private float _lastProgressBarAmount = 0.0f;
    private Tweener _progressBarTween;
    [SerializeField]
    private GameObject _toolReadyParticlePrefab;
    private ParticleSystem _toolChargedParticleSystem;
    private bool _toolUsedOnThisLevelAttempt = false;
    /// <summary>
    /// Cleared to null when the tool is unlinked, which drops every subscriber at once.
    /// </summary>
    public event System.Action OnToolClicked;

    public HeroAbility LinkedTool
    {
        get
        {
            return _linkedTool;
        }

        // Starts disabled and enables the button only when a plus icon is linked, so buttons
        // without one stay disabled until Update turns them on for a charge-up tool. The amount
        // label is assumed to be linked whenever the plus icon is. Zero owned shows the plus icon;
        // otherwise the label shows the count.
        set
        {
            _toolUsedOnThisLevelAttempt = false; //refresh on our re-linking the tool
            _linkedTool = value;
            ButtonEnabled = false;
            if (_linkedTool == null)
            {
                if (_progressBar != null)
                {
                    _progressBar.fillAmount = 0;
                }

                OnToolClicked = null;
            }
            else
            {
                int amountOwned = AppConfig.Instance.DataManager.LocalPlayerData
                    .GetToolAmountOwned(_linkedTool.GetToolType());
                if (_plusIcon != null)
                {
                    ButtonEnabled = true;
                    _plusIcon.gameObject.SetActive(amountOwned == 0);
                    if (amountOwned == 0)
                    {
                        _amountLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        _amountLabel.gameObject.SetActive(true);
                        _amountLabel.text = amountOwned.ToString();
                    }
                }
                _toolIcon.spriteName = _linkedTool.EnabledSpriteName;
                _toolIcon.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Uses the Collider's enabled flag as the clickable state: with no Collider the getter returns
    /// false and the setter does nothing. For charge-up tools it also starts or stops the ready
    /// particle effect to match.
    /// </summary>
    public bool ButtonEnabled
    {
        get
        {
            Collider buttonCollider = GetComponent<Collider>();
            return buttonCollider && buttonCollider.enabled;
        }
        set
        {
            Collider buttonCollider = GetComponent<Collider>();
            if (!buttonCollider)
            {
                return;
            }

            buttonCollider.enabled = value;

            if ((_linkedTool != null)
                && (_linkedTool.mActivateType == HeroAbility.ActivationType.ChargeUp))
            {
                if (value)
                {
                    _toolChargedParticleSystem.Play();
                }
                else
                {
                    _toolChargedParticleSystem.Stop();
                }
            }

        }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(gameObject).onClick += delegate(GameObject go)
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPressAlt_2");

            // Each popup disables the "Button_HUD" group while it is open and turns it back on
            // from its close callback, so other HUD buttons can't be clicked underneath.
            if (_toolUsedOnThisLevelAttempt)
            {
                string titleText = Localization.Get("TXTID_TOOL_ALREADY_USED_TITLE");
                string messageText = string.Empty;

                switch (_linkedTool.GetToolType())
                {
                    case ToolType.DigBot:
                        messageText = Localization.Get("TXTID_DIGBOT_ALREADY_USED");
                        break;
                    case ToolType.Reshuffle:
                        messageText = Localization.Get("TXTID_RESHUFFLE_ALREADY_USED");
                        break;
                    case ToolType.MonkeyStorm:
                        messageText = Localization.Get("TXTID_MONKEYSTORM_ALREADY_USED");
                        break;
                    case ToolType.DestroyTiles3x3:
                        messageText = Localization.Get("TXTID_DESTROYTILES3X3_ALREADY_USED");
                        break;
                    default:
                        string generic = Localization.Get("TXTID_GENERIC_TOOL_ALREADY_USED");
                        messageText = String.Format(generic, UIStringUtil.GetToolName(_linkedTool.GetToolType()));
                        break;
                }
                MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_HUD", false);
                MonoSingleton<UIController>.Instance
                    .GetWidget<GenericPopupWidget>()
                    .OpenPopup(titleText,
                               messageText,
                               false,
                               null,
                               true,
                               () => MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_HUD", true)
                               );
            }
            else if (_linkedTool.mActivateType == HeroAbility.ActivationType.Consumable
                && AppConfig.Instance.DataManager.LocalPlayerData.GetToolAmountOwned(_linkedTool.GetToolType()) == 0)
            {
                MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_HUD", false);
                GameControl.Board().LimitInput(true);
                ToolPurchasePopup popup = MonoSingleton<UIController>.Instance.GetWidget<ToolPurchasePopup>();
                popup.InitializeForToolPurchase(MonoSingleton<LevelData>.Instance.level,
                                                _linkedTool.GetToolType(),
                                                (bool purchaseSuccessful) =>
                                                {
                                                    if (purchaseSuccessful && _plusIcon != null)
                                                    {
                                                        _plusIcon.gameObject.SetActive(false);
                                                        _amountLabel.gameObject.SetActive(true);
                                                        _amountLabel.text =
                                                            AppConfig.Instance.DataManager.LocalPlayerData
                                                            .GetToolAmountOwned(_linkedTool.GetToolType()).ToString();
                                                    }
                                                    MonoSingleton<UIController>.Instance.SetButtonGroupEnabled("Button_HUD", true);
                                                    GameControl.Board().LimitInput(false);
                                                },
                                                "ToolButtonWidget");
                popup.Show();
            }
            else if (GameControl.Objectives().GetMovesRemaining() > 0 && OnToolClicked != null)
            {
                OnToolClicked();
            }
        };

        if (_progressBar != null)
        {
            _progressBar.fillAmount = 0;
        }

        // Spawns the ready effect under this button once, so later code can reuse the same system.
        _toolChargedParticleSystem = LbUtil.AddChild(gameObject,
            _toolReadyParticlePrefab).GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (_linkedTool == null)
        {
            return;
        }
        // Each condition also checks which icon is currently active, so the icons only swap when
        // the owned count crosses zero, for example after a purchase made elsewhere.
        if (_linkedTool.mActivateType == HeroAbility.ActivationType.Consumable && _plusIcon != null)
        {
            int amount =
                AppConfig.Instance.DataManager.LocalPlayerData.GetToolAmountOwned(_linkedTool.GetToolType());
            if (_plusIcon.gameObject.activeSelf && amount > 0)
            {
                _amountLabel.gameObject.SetActive(true);
                _amountLabel.text = amount.ToString();
                _plusIcon.gameObject.SetActive(false);
            }
            else if (_amountLabel.gameObject.activeSelf && amount == 0)
            {
                _amountLabel.gameObject.SetActive(false);
                _plusIcon.gameObject.SetActive(true);
            }

        }

        if (_progressBar == null)
        {
            return;
        }

        // Clamps the charge ratio to 0..1. For example, 95 of 100 points gives 0.95, which is held
        // at 0.9 below, while 100 of 100 gives a full bar.
        float currentProgressBarAmount = Mathf.Clamp01(_linkedTool.CurrentPoints / _linkedTool.pointTotalToActivate);
        //Hold the bar at 90% until the tool is fully charged.
        if ((currentProgressBarAmount > 0.9f) && (currentProgressBarAmount < 1))
        {
            currentProgressBarAmount = 0.9f;
        }


        // A new 0.2 s tween starts only when the target moves by more than 0.01 from last frame's
        // value. The previous tween is killed first so two tweens never drive fillAmount at once.
        if (Mathf.Abs(currentProgressBarAmount - _lastProgressBarAmount) > 0.01f)
        {
            if (_progressBarTween != null)
            {
                _progressBarTween.Kill();
            }

            _progressBarTween = HOTween.To(_progressBar, 0.2f,
                new TweenParms().Prop("fillAmount", currentProgressBarAmount));
        }

        // Charge-up tools become clickable at a full bar and unclickable below it. This runs only
        // while the HUD group is enabled, so an open popup's lock is left alone.
        if (_linkedTool.mActivateType == HeroAbility.ActivationType.ChargeUp
             && MonoSingleton<UIController>.Instance.IsButtonGroupEnabled("Button_HUD"))
        {
            if (currentProgressBarAmount >= 1.0f)
            {
                if (!ButtonEnabled)
                {
                    ButtonEnabled = true;
                }
            }
            else if (ButtonEnabled)
            {
                ButtonEnabled = false;
            }
        }

        //Play the particle system if the tool is automatic and ready
        if (_linkedTool.mActivateType == HeroAbility.ActivationType.ChargeUp
            && ButtonEnabled && (!_toolChargedParticleSystem.isPlaying))
        {
            _toolChargedParticleSystem.Play();
        }

        _lastProgressBarAmount = currentProgressBarAmount;
    }

    public override void Hide()
    {
        base.Hide();
        _toolChargedParticleSystem.Stop();
    }

    /// <summary>
    /// Refreshes the owned count after a consumable is spent; other activation types keep their
    /// label unchanged.
    /// </summary>
    public void ToolWasUsed()
    {
        if (_linkedTool != null && _linkedTool.mActivateType == HeroAbility.ActivationType.Consumable)
        {
            _amountLabel.text = AppConfig.Instance.DataManager.LocalPlayerData.GetToolAmountOwned(_linkedTool.GetToolType()).ToString();
        }
    }

}
