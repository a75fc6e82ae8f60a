/*
 * Base behaviour for UI widgets that appear and disappear by toggling their game object, keeping
 * the controller's back-button responder stack and the current screen's modal notifications paired
 * between Show and Hide.
 */
using UnityEngine;

public class WidgetBase : MonoBehaviour
{    
    public virtual bool IsModal
    {
        get { return false; }
    }
    protected virtual void Awake()
    {
        UIUtil.InjectLinkages( this );
    }
    
    public virtual void Show()
    {
        if( this is IBackButtonResponder ) {
            UIController.Instance.PushBackResponder( this as IBackButtonResponder );
        }
        
        // IsModal is false unless a subclass overrides it, so plain widgets never notify the
        // current screen.
        if( UIController.Instance.CurrentScreen != null && IsModal ) {
            UIController.Instance.CurrentScreen.OnModalOpened();
        }

        UIUtil.FixButtonAnimationState( gameObject );
        gameObject.SetActive( true );
    }
    public virtual void Hide()
    {
        if( this is IBackButtonResponder ) {
            UIController.Instance.PopBackResponder( this as IBackButtonResponder );
        }
        
        if( UIController.Instance.CurrentScreen != null && IsModal ) {
            UIController.Instance.CurrentScreen.OnModalClosed();
        }
        
        gameObject.SetActive( false );
    }
}
