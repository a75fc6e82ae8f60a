/*
 * Tutorial overlay: a positioned message box with an optional confirm button and dimmer, a looping
 * pointer (arrow or hand) and highlight shapes. Awake creates one highlight child per prefab, in
 * prefab order, and ShowHighlight picks one by the integer value of its type. ShowPopup clears any
 * previous arrow and highlights before showing, and ShowArrow and ShowHighlight then add a pointer
 * and a highlight. Hide kills the pointer tween, hides the highlights and dimmer, and runs the
 * dismiss callback once.
 */
using Game;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPopup : WidgetBase
{
    private const float HIGHLIGHT_MODEL_DEFAULT_PIXELS_SHOWN = 200f;
    /// <summary>
    /// Indexed by (int)HighlightTypes, so the order of _tutorialHighlightPrefabs has to match that
    /// enum.
    /// </summary>
    private readonly List<GameObject> _instantiatedHighlights = new List<GameObject>();
    [InjectLinkage("Button_Ok", 0, false)]
    private UIButton _confirmButton;
    [SerializeField]
    private List<GameObject> _tutorialHighlightPrefabs;
    [SerializeField]
    private GameObject _tapVfxPrefab;
    [InjectLinkage("Label_Info", 0, false)]
    private UILabel _infoLabel;
    [InjectLinkage("ArrowRoot", 0, false)]
    private Transform _arrowRootTransform;
    [InjectLinkage("Black", 0, false)]
    private GameObject _dimmer;
    [InjectLinkage("Label_Ok", 0, false)]
    private UILabel _confirmLabel;
    [InjectLinkage("Icon_Arrow", 0, false)]
    private UISprite _arrowIcon;
    private Action _onDismissAction;
    /// <summary>
    /// The pointer's looping tween. HideArrow kills it and sets it back to null.
    /// </summary>
    private Sequence _arrowTranslationSequence;

    public TutorialPopup()
    {
    }

    public bool DimmerEnabled
    {
        get
        {
            return this._dimmer.activeSelf;
        }
        set
        {
            this._dimmer.SetActive(value);
        }
    }

    public void ShowPopup(string message, UnityEngine.Vector3 position, bool hasConfirmButton = false, Action onDismissAction = null)
    {
        this._onDismissAction = onDismissAction;
        this._infoLabel.text = message;
        this._confirmButton.gameObject.SetActive(hasConfirmButton);
        // Only x and y change; the popup keeps its current z.
        base.transform.localPosition = new UnityEngine.Vector3(position.x, position.y, base.transform.localPosition.z);
        this.HideArrow();
        this.HideHiglight();
        // The dimmer is on exactly when there is a confirm button.
        this.DimmerEnabled = hasConfirmButton;
        base.Show();
    }

    public void ShowArrow(UnityEngine.Vector3 targetPosition, bool showAsHandIcon = false, bool animateToPos = false, UnityEngine.Vector3 animationDestination = default(UnityEngine.Vector3))
    {
        this._arrowRootTransform.gameObject.SetActive(true);
        // The root sits on the target, and the icon is offset and rotated inside it differently
        // for the hand and the arrow.
        this._arrowRootTransform.localPosition = targetPosition;
        this._arrowIcon.spriteName = !showAsHandIcon ? "Icon_TutorialArrow" : "Icon_TutorialHand";
        // MakePixelPerfect resizes the sprite after the sprite swap. Alpha is reset to 1 because
        // the tap animation fades the icon out.
        this._arrowIcon.MakePixelPerfect();
        this._arrowIcon.alpha = 1f;
        if (showAsHandIcon)
        {
            this._arrowIcon.transform.localPosition = new UnityEngine.Vector3(60f, -30f);
            this._arrowIcon.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, 140f);
        }
        else
        {
            this._arrowIcon.transform.localPosition = new UnityEngine.Vector3(25f, 25f);
            this._arrowIcon.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, 221f);
        }
        this._arrowRootTransform.localScale = UnityEngine.Vector3.one;
        if (animateToPos)
        {
            // Loops forever, restarting each cycle: wait 0.5s, shrink the root to 0.8 over 0.15s,
            // spawn the tap effect, wait 0.25s, move to the destination over 0.75s, wait 0.75s,
            // fade over 0.25s, wait 0.75s, then restore scale and alpha. That totals 3.4s per
            // cycle.
            this._arrowTranslationSequence = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
            this._arrowTranslationSequence.AppendInterval(0.5f);
            this._arrowTranslationSequence.Append(HOTween.To(this._arrowRootTransform, 0.15f, new TweenParms().Prop("localScale", UnityEngine.Vector3.one * 0.8f).Ease(EaseType.Linear)));
            this._arrowTranslationSequence.AppendCallback(delegate(TweenEvent data)
            {
                // A new particle instance is added as a child on every cycle and handed to
                // UIController's DestroyWhenDoneEmitting.
                ParticleSystem tapVfx = LbUtil.AddChild(base.gameObject, this._tapVfxPrefab).GetComponent<ParticleSystem>();
                tapVfx.transform.localPosition = this._arrowRootTransform.localPosition;
                tapVfx.Play();
                MonoSingleton<UIController>.Instance.DestroyWhenDoneEmitting(tapVfx);
            }, new object[0]);
            this._arrowTranslationSequence.AppendInterval(0.25f);
            this._arrowTranslationSequence.Append(HOTween.To(this._arrowRootTransform, 0.75f, new TweenParms().Prop("localPosition", animationDestination).Ease(EaseType.EaseInOutSine)));
            this._arrowTranslationSequence.AppendInterval(0.75f);
            this._arrowTranslationSequence.Append(HOTween.To(this._arrowIcon, 0.25f, new TweenParms().Prop("alpha", 0f)));
            this._arrowTranslationSequence.AppendInterval(0.75f);
            this._arrowTranslationSequence.AppendCallback(delegate(TweenEvent data)
            {
                this._arrowRootTransform.localScale = UnityEngine.Vector3.one;
                this._arrowIcon.alpha = 1f;
            }, new object[0]);
            this._arrowTranslationSequence.Play();
        }
        else
        {
            // The third Prop argument makes the move relative. The arrow starts at target +
            // (20,20) and yoyos by (-20,-20), swinging between that point and the target, while
            // the hand yoyos between the target and target + (20,-20). Each leg takes 1s.
            this._arrowRootTransform.localPosition += !showAsHandIcon ? new UnityEngine.Vector3(20f, 20f) : UnityEngine.Vector3.zero;
            this._arrowTranslationSequence = new Sequence(new SequenceParms().Loops(-1, LoopType.Yoyo));
            this._arrowTranslationSequence.Append(HOTween.To(this._arrowRootTransform, 1f, new TweenParms().Prop("localPosition", !showAsHandIcon ? new UnityEngine.Vector3(-20f, -20f) : new UnityEngine.Vector3(20f, -20f), true).Ease(EaseType.EaseInOutCubic)));
            this._arrowTranslationSequence.Play();
        }
    }

    public void ShowHighlight(TutorialStepDesc.HighlightTypes highlightType, UnityEngine.Vector3 position) { ShowHighlight(highlightType, position, 0f, UnityEngine.Vector2.one); }

    public void ShowHighlight(TutorialStepDesc.HighlightTypes highlightType, UnityEngine.Vector3 position, float rotation, UnityEngine.Vector2 scale)
    {
        // Showing a highlight always turns the dimmer off.
        this.DimmerEnabled = false;
        // The enum value must be a valid index into _instantiatedHighlights.
        GameObject highlight = this._instantiatedHighlights[(int)highlightType];
        highlight.SetActive(true);
        // The z value is fixed at 10 whatever z the caller passes.
        highlight.transform.localPosition = new UnityEngine.Vector3(position.x, position.y, 10f);
        highlight.transform.localScale = new UnityEngine.Vector3(scale.x, scale.y, 1f);
        highlight.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, rotation);
    }

    public override void Hide()
    {
        this.HideArrow();
        this.HideHiglight();
        this.DimmerEnabled = false;
        // The callback is cleared after it runs, so only the first Hide after a ShowPopup invokes
        // it. The confirm button also reaches it through Hide.
        if (this._onDismissAction != null)
        {
            this._onDismissAction();
        }
        this._onDismissAction = null;
        base.Hide();
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(this._confirmButton.gameObject).onClick += new UIEventListener.VoidDelegate((UnityEngine.GameObject go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            this.Hide();
        });
        using (List<GameObject>.Enumerator enumerator = this._tutorialHighlightPrefabs.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                GameObject highlightPrefab = enumerator.Current;
                GameObject highlight = LbUtil.AddChild(base.gameObject, highlightPrefab);
                MeshRenderer[] meshRenderers = highlight.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    Renderer renderer = meshRenderers[i];
                    // Setting renderQueue on sharedMaterial changes the material for every
                    // renderer that uses it. The dimmer gets the same queue value below.
                    renderer.sharedMaterial.renderQueue = 3079;
                }
                this._instantiatedHighlights.Add(highlight);
            }
        }
        this._dimmer.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 3079;
        this._confirmLabel.text = Localization.Get("TXTID_TUT_CONFIRM");
    }

    private void HideArrow()
    {
        if (this._arrowRootTransform != null)
        {
            this._arrowRootTransform.gameObject.SetActive(false);
        }
        if (this._arrowTranslationSequence != null)
        {
            // Killing the sequence stops its infinite loop. Setting the field to null makes later
            // HideArrow calls skip this step.
            HOTween.Kill(this._arrowTranslationSequence);
            this._arrowTranslationSequence = null;
        }
    }

    private void HideHiglight()
    {
        this._instantiatedHighlights.ForEach(delegate(GameObject go)
        {
            go.SetActive(false);
        });
    }
}
