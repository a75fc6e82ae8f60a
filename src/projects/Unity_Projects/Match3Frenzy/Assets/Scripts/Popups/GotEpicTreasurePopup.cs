/*
 * Modal popup that announces an epic treasure with its sprite and localized title and description.
 * It runs a close action once when dismissed by the button or the back press.
 */
using UnityEngine;
using LansaLix;

public class GotEpicTreasurePopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Button_Confirm")] private UIButton _confirmButton;
    [InjectLinkage("Sprite_Treasure")] private UISprite _treasureSprite;
    [InjectLinkage("Sprite_Highlight")] private Transform _highlightTransform;
    [InjectLinkage("Label_Title")] private UILabel _titleLabel;
    [InjectLinkage("Label_FlavorText")] private UILabel _flavorTextLabel;

    private System.Action _onCloseAction;
    
    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_confirmButton.gameObject).onClick += (GameObject gameObject) => { this.BackButtonPressed(); };
    }
    
    void Update()
    {
        // Adds 100 degrees per second around z, about 1.7 degrees per frame at 60 frames per
        // second, so the highlight spins at the same speed at any frame rate.
        _highlightTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, _highlightTransform.localRotation.eulerAngles.z + 100.0f * Time.deltaTime);
    }

    public void ShowPopup(string treasureSpriteName, System.Action onCloseAction)
    {
        _onCloseAction = onCloseAction;

        _treasureSprite.spriteName = treasureSpriteName;
        // The sprite name doubles as the localization key suffix, so a sprite named "Crown" needs
        // the keys EPIC_TREASURE_TITLE_Crown and EPIC_TREASURE_DESC_Crown.
        _titleLabel.text = Localization.Get("EPIC_TREASURE_TITLE_" + treasureSpriteName);
        _flavorTextLabel.text = Localization.Get("EPIC_TREASURE_DESC_" + treasureSpriteName);

        this.Show();
    }

    public void BackButtonPressed()
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
        if (_onCloseAction != null)
        {
            _onCloseAction();
            _onCloseAction = null;
        }
        this.Hide();
    }
}
