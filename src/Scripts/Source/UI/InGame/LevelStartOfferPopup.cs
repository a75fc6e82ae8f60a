/*
 * Pre-level popup offering a rewarded video. The action from SetHideAction is called once on Hide
 * with whether a video completed, a flag that Show resets. WatchVideo disables input and silences
 * music unless muted. On success it restores both, marks success and hides. On failure it restores
 * them, after a failure popup unless the user closed the ad.
 */
using System;

using LansaLix.AdNetwork;
using LansaLix.FileSystem;

public class LevelStartOfferPopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Button_WatchVideo")]
    private UIButton _watchVideoButton = null;

    [InjectLinkage("Button_Cancel")]
    private UIButton _cancelButton = null;

    [InjectLinkage("Label_Title")]
    private UILabel _titleLabel = null;

    [InjectLinkage("Label_Desc")]
    private UILabel _descLabel = null;

    /// <summary>
    /// One-shot: Hide invokes it and then clears it, so later hides report nothing until
    /// SetHideAction is called again.
    /// </summary>
    private Action<bool> _onHideAction;
    /// <summary>
    /// Becomes true only in the video success callback and is reset on each Show, so the hide
    /// action sees false for cancel and back.
    /// </summary>
    private bool _successfllyWatchedVideo = false;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_watchVideoButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false);
            WatchVideo();
        };

        UIEventListener.Get(_cancelButton.gameObject).onClick += (go) =>
        {
            Hide();
        };
    }

    public override void Show()
    {
        _successfllyWatchedVideo = false;
        base.Show();
    }

    public void SetHideAction(Action<bool> hideAction)
    {
        _onHideAction = hideAction;
    }

    #region IBackButtonResponder
    public void BackButtonPressed()
    {
        Hide();
    }
    #endregion

    public override void Hide()
    {
        // Runs before the sound and base hide, so the callback receives the result even when Hide
        // follows a successful video.
        if (_onHideAction != null)
        {
            _onHideAction.Invoke(_successfllyWatchedVideo);
            _onHideAction = null;
        }

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false);
        base.Hide();
    }

    private void WatchVideo()
    {
        UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
        // Music is silenced and later restored only when the player has not muted it, so a muted
        // setting is never overwritten.
        if (!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume(LansaLix.Audio.VolumeGroup.Music, 0.0f);
        }

        MonoSingleton<AppConfig>.Instance.AdManager.InitiateVideoRewardAd().Ready((IAsyncToken<int> videoAdResult) =>
        {
            if (videoAdResult.Success)
            {
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                if (!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic)
                {
                    MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume(LansaLix.Audio.VolumeGroup.Music, 1.0f);
                }

                // The flag is set before Hide so the hide action receives true.
                _successfllyWatchedVideo = true;
                Hide();
            }
            else
            {
                // The error code is read as an AdNetResponse. ClosedByUser restores input and
                // music at once and keeps the popup open. Any other error waits for the generic
                // failure popup to close before restoring them.
                AdNetService.AdNetResponse result = (AdNetService.AdNetResponse)videoAdResult.Error;
                if (result == AdNetService.AdNetResponse.ClosedByUser)
                {
                    UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                    if (!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic)
                    {
                        MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume(LansaLix.Audio.VolumeGroup.Music, 1.0f);
                    }
                }
                else
                {
                    MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(Localization.Get("TXTID_VIDEO_FAILED_TITLE"), Localization.Get("TXTID_VIDEO_FAILED_BODY"), true, new Action(() =>
                    {
                        UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                        if (!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic)
                        {
                            MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume(LansaLix.Audio.VolumeGroup.Music, 1.0f);
                        }
                    }));
                }
            }
        });
    }
}
