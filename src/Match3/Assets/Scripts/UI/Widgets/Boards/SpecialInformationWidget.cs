/*
 * Shows a specials message with its fill bar hidden, or shows the fill bar when a progress value
 * is set.
 */
using UnityEngine;

public class SpecialInformationWidget : WidgetBase
{
    [InjectLinkage("FillBar_Specials")]
    private UISprite _specialsProgressBar;

    [InjectLinkage("Label_Specials")]
    private UILabel _specialsLabel;

    public void Show(string msg)
    {
        _specialsLabel.text = msg;
        _specialsProgressBar.transform.parent.gameObject.SetActive(false);
        Show();
    }

    public void SetProgressBarValue(float value)
    {
        _specialsProgressBar.transform.parent.gameObject.SetActive(true);
        // The value is clamped, so 1.4 fills the bar and -0.2 empties it.
        _specialsProgressBar.fillAmount = Mathf.Clamp01(value);
    }
}
