/*
 * Shows one pending social request as a tappable row in a list. Initialize stores the request,
 * picks the title and body text for its type using the friend's first name when there is one, and
 * sets the portrait. Tapping the row plays a sound and passes the stored request back to the
 * callback given to Initialize. Rows can be reused, so whatever Initialize does not set is kept
 * from the row's previous use.
 */
using LansaLix;
using LansaLix.Social;
using System;
using UnityEngine;

public class SocialRequestListItem : WidgetBase
{
    #region Members

    /// <summary>
    /// Used only when the friend is a SocialFriendWithApp that has no profile picture.
    /// </summary>
    public Texture defaultPortraitTexture;

    [InjectLinkage]
    private UIButton _mainButton;

    [InjectLinkage("Button_BG_08")]
    private UISprite _mainButtonBG;

    [InjectLinkage("Label_Title")]
    private UILabel _titleLabel;

    [InjectLinkage("Label_Body")]
    private UILabel _bodyLabel;

    [InjectLinkage("Sprite_RequestType")]
    private UISprite _requestSprite;

    [InjectLinkage("Texture_FacebookPortrait")]
    private UITexture _friendPortraitTexture;

    private Action<SocialRequest> _buttonPressedAction;
    /// <summary>
    /// The request this row stands for; the owning popup matches rows to requests by reference
    /// through this property.
    /// </summary>
    public SocialRequest SocialRequest { get; private set; }

    #endregion

    #region Unity lifecycle

    protected override void Awake ()
    {
        base.Awake ();

        UIEventListener.Get(_mainButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPress");

            if (_buttonPressedAction != null)
            {
                // Passes the request stored by the latest Initialize call, which can be null if
                // Initialize was given null.
                _buttonPressedAction(SocialRequest);
            }
        };

        _mainButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
	}

	#endregion

	#region Public methods

	public void Initialize(SocialRequest request, Action<SocialRequest> onClickedAction)
	{
        SocialRequest = request;
        // A name counts as valid only when the request, its friend and the first name are all
        // non-null; the "?" fallback is never formatted into text, since an invalid name picks the
        // separate INVALID_NAME key.
        bool validName = (request != null && request.Friend != null && request.Friend.FirstName != null);
        string friendName = validName ? request.Friend.FirstName : "?";

		// With a null request the labels and portrait are left as they were, but the null request
		// and the callback are still stored below.
		if (request != null)
		{
            // Each of the four types has its own title and body keys; a type outside these leaves
            // both labels unchanged.
            switch (request.RequestData.Type)
            {
                case SocialRequest.RequestType.AskForExtraLife:
                {
                    _titleLabel.text = Localization.Get("TXTID_RECEIVED_ASK_FOR_EXTRA_LIFE_TITLE");
                    // Example: with first name "Ana", the DESC text is formatted with "Ana" in its
                    // {0} slot; with a null name, the _INVALID_NAME text is used unformatted.
                    _bodyLabel.text = validName ? string.Format(Localization.Get("TXTID_RECEIVED_ASK_FOR_EXTRA_LIFE_DESC"), friendName) : Localization.Get("TXTID_RECEIVED_ASK_FOR_EXTRA_LIFE_DESC_INVALID_NAME");
                }
                break;

                case SocialRequest.RequestType.GiveExtraLife:
                {
                    _titleLabel.text = Localization.Get("TXTID_RECEIVED_GIVE_EXTRA_LIFE_TITLE");
                    _bodyLabel.text = validName ? string.Format(Localization.Get("TXTID_RECEIVED_GIVE_EXTRA_LIFE_DESC"), friendName) : Localization.Get("TXTID_RECEIVED_GIVE_EXTRA_LIFE_DESC_INVALID_NAME");
                }
                break;

                case SocialRequest.RequestType.AskForGateTicket:
                {
                    _titleLabel.text = Localization.Get("TXTID_RECEIVED_ASK_FOR_GATE_TICKET_TITLE");
                    _bodyLabel.text = validName ? string.Format(Localization.Get("TXTID_RECEIVED_ASK_FOR_GATE_TICKET_DESC"), friendName) : Localization.Get("TXTID_RECEIVED_ASK_FOR_GATE_TICKET_DESC_INVALID_NAME");
                }
                break;

                case SocialRequest.RequestType.GiveGateTicket:
                {
                    _titleLabel.text = Localization.Get("TXTID_RECEIVED_GIVE_GATE_TICKET_TITLE");
                    _bodyLabel.text = validName ? string.Format(Localization.Get("TXTID_RECEIVED_GIVE_GATE_TICKET_DESC"), friendName) : Localization.Get("TXTID_RECEIVED_GIVE_GATE_TICKET_DESC_INVALID_NAME");
                }
                break;
            }

            // Only friends with the app carry a profile picture; for any other friend type the
            // portrait is not touched.
            SocialFriendWithApp socialFriendWithApp = request.Friend as SocialFriendWithApp;
			if (socialFriendWithApp != null)
			{
				if (socialFriendWithApp.ProfilePicture != null)
				{
					_friendPortraitTexture.mainTexture = socialFriendWithApp.ProfilePicture;
				}
				else if (defaultPortraitTexture != null)
				{
                    _friendPortraitTexture.mainTexture = defaultPortraitTexture;
				}
			}
		}

        // Set last and always, even for a null request, so the tap handler uses the newest
        // callback.
        _buttonPressedAction = onClickedAction;
	}

	#endregion
}
