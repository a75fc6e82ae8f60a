/*
 * Reusable modal popup with a title, a body and optional confirm and cancel buttons, set up for
 * each use by OpenPopup. Each callback runs at most once per OpenPopup call because it is cleared
 * after firing, and every handled click hides the popup afterwards.
 */
using UnityEngine;

public class GenericPopupWidget : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Label_Title")] private UILabel _titleLabel;
    [InjectLinkage("Label_Info")] private UILabel _bodyLabel;

    [InjectLinkage("Button_Cancel")] private GameObject _cancelButton;
    [InjectLinkage("Button_Confirm")] private GameObject _confirmButton;
    [InjectLinkage("Label_Confirm")] private UILabel _confirmLabel;

    private System.Action _confirmAction;
    private System.Action _cancelAction;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_confirmButton).onClick += delegate(GameObject go)
            { 
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
                // Clearing the field after the call means a second click before the hide finishes
                // cannot run the confirm action again.
                if (_confirmAction != null)
                {
                    _confirmAction();
                    _confirmAction = null;
                }

                this.Hide();
            };

        UIEventListener.Get(_cancelButton).onClick += delegate(GameObject go)
            { 
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
                if (_cancelAction != null)
                {
                    _cancelAction();
                    _cancelAction = null;
                }

                this.Hide();
            };
    }

    public string Title
    {
        get { return _titleLabel.text; }
    }

    public void OpenPopup(string title, string body, 
        bool hasConfirm, System.Action confirmCallback, 
        bool hasCancel = false, System.Action cancelCallback = null)
    {
        _titleLabel.text = title;
        _bodyLabel.text = body;
        // The buttons hidden here also decide back-button behaviour, because BackButtonPressed
        // acts only while the cancel button is active.
        _cancelButton.SetActive(hasCancel);
        _confirmButton.SetActive(hasConfirm);
        _confirmAction = confirmCallback;
        _cancelAction = cancelCallback;

        Show();
    }

    public void BackButtonPressed()
    {
        // With no cancel button, for example a confirm-only notice opened with hasCancel false,
        // the back button is ignored and the popup stays until it is confirmed.
        if (_cancelButton.activeSelf)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            if (_cancelAction != null)
            {
                _cancelAction();
                _cancelAction = null;
            }
            this.Hide();
        }
    }
}
