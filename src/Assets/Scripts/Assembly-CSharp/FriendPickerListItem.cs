/*
 * A selectable friend-picker row that shows a portrait and a name, and toggles between a plus icon
 * and a check mark when its button is tapped. Initialize binds the friend, the starting selection
 * state and a callback. The tap handler flips the icons and passes AssociatedFriend to that
 * callback, leaving the owner to keep the real selection.
 */
using LansaLix.Social;
using System;
using UnityEngine;

public class FriendPickerListItem : MonoBehaviour
{
    [SerializeField]
    private UITexture _profilePicTexture;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UIButton _addFriendButton;
    [SerializeField]
    private GameObject _plusGroupGameObject;
    [SerializeField]
    private GameObject _checkMarkGameObject;
    private Action<SocialFriendGeneric> _onClick;

    public FriendPickerListItem()
    {
    }

    public SocialFriendGeneric AssociatedFriend { get; private set; }

    private void Awake()
    {
        UIEventListener.Get(this._addFriendButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            // The row's selected state is read from the check mark's active flag, so the visible
            // icon is the row's only record of it.
            bool isNowSelected = !this._checkMarkGameObject.activeSelf;
            this._plusGroupGameObject.SetActive(!isNowSelected);
            this._checkMarkGameObject.SetActive(isNowSelected);
            if (this._onClick != null)
            {
                this._onClick(this.AssociatedFriend);
            }
        };
    }

    public void Initialize(SocialFriendGeneric friend, bool isAlreadySelected, Action<SocialFriendGeneric> onClickedAction)
    {
        this.AssociatedFriend = friend;
        // Only SocialFriendWithApp carries a profile picture; every other friend type clears the
        // texture here.
        if (friend is SocialFriendWithApp)
        {
            this._profilePicTexture.mainTexture = (friend as SocialFriendWithApp).ProfilePicture;
        }
        else
        {
            this._profilePicTexture.mainTexture = null;
        }
        this._nameLabel.text = friend.FullName;
        // An unrenderable name becomes the localized placeholder. Names over 30 characters are cut
        // to 27 plus "...", which gives exactly 30 characters.
        if (!UIUtil.CanRenderAllGlyphs(this._nameLabel.bitmapFont.bmFont, this._nameLabel.text))
        {
            this._nameLabel.text = Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_OTHER");
        }
        else if (this._nameLabel.text.Length > 30)
        {
            this._nameLabel.text = this._nameLabel.text.Substring(0, 27) + "...";
        }
        this._onClick = onClickedAction;
        this._plusGroupGameObject.SetActive(!isAlreadySelected);
        this._checkMarkGameObject.SetActive(isAlreadySelected);
    }

    public void SetProfileTexture(Texture profileTexture)
    {
        this._profilePicTexture.mainTexture = profileTexture;
    }
}
