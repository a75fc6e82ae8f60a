/*
 * Debug screen whose buttons grant coins, finish tutorials, send test social requests and reset
 * player progress or currency, all through app-wide singletons.
 */
using UnityEngine;

/// <summary>
/// CheatScreen
/// </summary>
public class CheatScreen : MonoBehaviour
{
    [InjectLinkage("Button_GiveBux")]
    private UIButton _giveBuxButton;

    [InjectLinkage("Button_CompleteTutorials")]
    private UIButton _completeTutorialsButton;

    [InjectLinkage("Button_GiveExtraLife")]
    private UIButton _giveExtraLifeButton;

    [InjectLinkage("Button_AskForExtraLife")]
    private UIButton _askForExtraLifeButton;

    [InjectLinkage("Button_AskForGateTicket3")]
    private UIButton _askForGateTicket3Button;

    [InjectLinkage("Button_ResetProgress")]
    private UIButton _resetProgressButton;

    [InjectLinkage("Button_ResetCoinVersion")]
    private UIButton _resetCurrencyButton;

    private void Awake()
    {
        // Fills the linkage-tagged button fields; the handlers below read them at once, so this
        // must run first.
        UIUtil.InjectLinkages(this);

        UIEventListener.Get(_giveBuxButton.gameObject).onClick += (go) => 
        {
            // Grants the base amount configured for the medium pack, read straight from the tuning
            // bag, without its extra bonus.
            MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.AddCurrency(MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("currency_pack_amount_medium"));
        };

        UIEventListener.Get(_completeTutorialsButton.gameObject).onClick += (go) => 
        {
            MonoSingleton<GameTutorial>.Instance.MarkAllTutorialsCompleted();
        };

        UIEventListener.Get( _giveExtraLifeButton.gameObject ).onClick += (go) => 
        {
            // The three social test buttons pass null for every non-numeric argument, and the
            // gate-ticket request passes 3 as its integer.
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SendRequest_GiveExtraLife( null, null );
        };

        UIEventListener.Get( _askForExtraLifeButton.gameObject ).onClick += (go) => 
        {
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SendRequest_AskForExtraLife( null );
        };

        UIEventListener.Get( _askForGateTicket3Button.gameObject ).onClick += (go) => 
        {
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SendRequest_AskForGateTicket( null, 3 );
        };

        UIEventListener.Get(_resetProgressButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.DataManager.ResetLocalPlayer();
        };

        UIEventListener.Get(_resetCurrencyButton.gameObject).onClick += (go) =>
        {
            // The reset is followed by an explicit save, unlike the give-coins handler above,
            // which does not save.
            MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.ResetCurrency();
            MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer( false );
        };
    }
}
