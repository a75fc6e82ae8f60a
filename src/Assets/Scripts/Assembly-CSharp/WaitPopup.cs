/*
 * Shows a modal message with a spinning icon: ShowPopup sets the text, starts an endless spin and
 * then shows the popup, and Hide stops the spin before closing.
 */
using UnityEngine;

public class WaitPopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Label_Info", 0, false)]
    private UILabel _infoLabel;
    [InjectLinkage("Icon_Spinner", 0, false)]
    private Transform _spinnerTransform;
    private Holoville.HOTween.Tweener _spinTween;

    public WaitPopup()
    {
    }

    public void ShowPopup(string infoText)
    {
        this._infoLabel.text = infoText;
        this._spinnerTransform.localRotation = UnityEngine.Quaternion.identity;
        // Each loop turns the icon 180° in 0.5 s, and Incremental makes it continue from where the
        // last loop ended, so it spins one full turn per second with no reset.
        this._spinTween = Holoville.HOTween.HOTween.To(this._spinnerTransform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localRotation", UnityEngine.Quaternion.Euler(0f, 0f, 180f)).Loops(-1, Holoville.HOTween.LoopType.Incremental).Ease(Holoville.HOTween.EaseType.Linear));
        this.Show();
    }

    public override void Hide()
    {
        if (this._spinTween != null)
        {
            // With infinite loops, the tween only stops when it is killed here.
            this._spinTween.Kill();
            this._spinTween = null;
        }
        base.Hide();
    }

    /// <summary>
    /// The empty body ignores the back button, so it cannot close this popup.
    /// </summary>
    public void BackButtonPressed()
    {
    }
}
