/*
 * Lets the player pick a female or male avatar, then saves the choice and asks the event system to
 * load the main menu.
 */
using UnityEngine;
using System.Collections;

using LansaLix.FileSystem;

public class ChooseAvatarScreen : ScreenBase
{
    [InjectLinkage("Button_Female")]
    private UIButton _femaleButton;

    [InjectLinkage("Button_Male")]
    private UIButton _maleButton;

    [InjectLinkage("Label_Choose")]
    private UILabel _chooseLabel;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get( _femaleButton.gameObject ).onClick += (go) => { OnSelectAvatar( PlayerData.AvatarType.Female ); };
        UIEventListener.Get( _maleButton.gameObject ).onClick += (go) => { OnSelectAvatar( PlayerData.AvatarType.Male ); };

        _chooseLabel.text = Localization.Get("TXTID_CHOOSE_AVATAR");
    }

    public override void BackButtonPressed()
    {
        // Both buttons are disabled once a choice is made, so a disabled female button means the
        // transition is running and back is ignored.
        if( _femaleButton.isEnabled == false )
        {
            return;
        }

        base.BackButtonPressed();
    }

    void OnSelectAvatar( PlayerData.AvatarType type )
    {
        // Disabling both buttons stops a second click from starting another transition.
        _femaleButton.isEnabled = false;
        _maleButton.isEnabled = false;

        StartCoroutine( DoTransition( type ) );
    }

    private IEnumerator DoTransition( PlayerData.AvatarType type )
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressAlt_2");

        // With a zero wait the coroutine still yields once before the broadcast.
        float waitLength = 0.0f;

        MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Avatar = type;
        MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer( false );
        yield return new WaitForSeconds( waitLength );
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData { miParam0 = (int)MainDefs.Screens.MainMenu });
    }
}
