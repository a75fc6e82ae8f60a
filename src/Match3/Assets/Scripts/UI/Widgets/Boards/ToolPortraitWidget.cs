using UnityEngine;

// Portrait sequence a player tool plays before it takes effect. The sequence ends on its
// animation's event (ToolPortraitCallback) or when the animation is over; then the tool goes on.
public class ToolPortraitWidget : WidgetBase
{
    protected HeroAbility mTool;
    protected Animation mAnimation;

    public void Show(HeroAbility tool)
    {
        mTool = tool;
        Show();

        mAnimation = GetComponentInChildren<Animation>();
        if (mAnimation != null)
        {
            mAnimation.Play();
        }
    }

    public void OnSendFinishedTrigger()
    {
        HeroAbility tool = mTool;
        mTool = null;
        Hide();

        if (tool != null)
        {
            tool.OnPortraitSequenceFinish();
        }
    }

    void Update()
    {
        if (mTool != null && (mAnimation == null || !mAnimation.isPlaying))
        {
            OnSendFinishedTrigger();
        }
    }
}
