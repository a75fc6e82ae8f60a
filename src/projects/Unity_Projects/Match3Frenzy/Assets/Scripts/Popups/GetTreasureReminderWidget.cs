/*
 * Shows a pulsing reminder while the treasure objective is unmet: the no-matches text when moves
 * remain, the no-moves text when none are left.
 */
using UnityEngine;
using Holoville.HOTween;

public class GetTreasureReminderWidget : WidgetBase
{
    [InjectLinkage("Label_Reminder")] private UILabel _reminderLabel;

    private Tweener _textTween;

    public override void Show()
    {
        base.Show();

        _reminderLabel.text = Localization.Get(GameControl.Objectives().GetMovesRemaining() > 0 ? "TXTID_LOSE_GETTREASURES_NO_MATCHES" : "TXTID_LOSE_GETTREASURES_NO_MOVES");
        _reminderLabel.transform.localScale = Vector3.one;
        // Scale is reset to one, then yoyos to 1.1 and back every half second with no loop limit
        // (-1), so Hide must kill it.
        _textTween = HOTween.To(_reminderLabel.transform, 0.5f, new TweenParms()
            .Prop("localScale", Vector3.one * 1.1f)
            .Loops(-1, LoopType.Yoyo)
            .Ease(EaseType.EaseInOutCubic));
    }

    public override void Hide()
    {
        if(_textTween != null)
        {
            _textTween.Kill();
            _textTween = null;
        }

        base.Hide();
    }
}
