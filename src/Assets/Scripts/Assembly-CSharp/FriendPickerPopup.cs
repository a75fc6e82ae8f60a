/*
 * Paged modal popup for choosing friends, seven per page, using a fixed list of row components.
 * ShowPopup copies either all friends or only those with the app into _sortedFriendList, computes
 * the page count and fills the first page. Refill maps the current page onto the rows. Each tap
 * toggles the friend in _chosenFriends, which persists across pages. Hide passes the selection to
 * the close callback. Friends without a picture are queued, and Update downloads their pictures
 * one at a time, putting failed ones back in the queue while the popup is active.
 */
using LansaLix.FileSystem;
using LansaLix.Social;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendPickerPopup : ModalPopupBase, IBackButtonResponder
{
    /// <summary>
    /// Refill indexes rows 0 through FRIENDS_PER_PAGE - 1, so _friendListItems needs at least this
    /// many entries.
    /// </summary>
    private const int FRIENDS_PER_PAGE = 7;
    /// <summary>
    /// Because the selection survives page changes, rows on a revisited page show their check marks
    /// again.
    /// </summary>
    private readonly List<SocialFriendGeneric> _chosenFriends = new List<SocialFriendGeneric>();
    private readonly List<SocialFriendGeneric> _sortedFriendList = new List<SocialFriendGeneric>();
    /// <summary>
    /// Friends whose pictures are still wanted. Refill adds to it, Update fetches the first entry,
    /// and Hide clears it.
    /// </summary>
    private readonly List<SocialFriendGeneric> _pendingProfileTextureDownloadList = new List<SocialFriendGeneric>();
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private List<FriendPickerListItem> _friendListItems;
    [SerializeField]
    private UIButton _sendButton;
    [SerializeField]
    private UIButton _closeButton;
    [SerializeField]
    private UIButton _previousPageButton;
    [SerializeField]
    private UIButton _nextPageButton;
    [SerializeField]
    private UILabel _pageLabel;
    [SerializeField]
    private UILabel _sendLabel;
    [SerializeField]
    private Texture _defaultPortraitTexture;
    /// <summary>
    /// Set while a request is in flight, so Update starts at most one download at a time.
    /// </summary>
    private bool _isDownloadingPic;
    /// <summary>
    /// Hide invokes this once and then clears it, so a second Hide doesn't call it again.
    /// </summary>
    private Action<List<SocialFriendGeneric>> _onClose;
    private int _currentPage;
    private int _numPages;

    public FriendPickerPopup()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(this._sendButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            this.Hide();
        };
        UIEventListener.Get(this._closeButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
            // Clearing first means the close callback receives an empty selection.
            this._chosenFriends.Clear();
            this.Hide();
        };
        UIEventListener.Get(this._previousPageButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            // Clamped to the first page. The previous and next buttons are only shown when there
            // is more than one page.
            this._currentPage = Mathf.Max(0, this._currentPage - 1);
            this.Refill();
        };
        UIEventListener.Get(this._nextPageButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            // Clamped to the last page: with 3 pages, pressing next on page index 2 stays on 2.
            this._currentPage = Mathf.Min(this._numPages - 1, this._currentPage + 1);
            this.Refill();
        };
        this._sendLabel.text = Localization.Get("TXTID_FRIENDPICKER_SEND");
    }

    private void Update()
    {
        // The first entry stays in the queue until its callback runs, which then removes it.
        if (this._pendingProfileTextureDownloadList.Count > 0 && !this._isDownloadingPic)
        {
            SocialFriendGeneric user = this._pendingProfileTextureDownloadList[0];
            this._isDownloadingPic = true;
            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.GetFriendProfilePicture(user.UserId).Ready(delegate(IAsyncToken<Texture> token)
            {
                this._isDownloadingPic = false;
                this._pendingProfileTextureDownloadList.Remove(user);
                if (token.Success)
                {
                    // The texture goes only to a visible row still bound to this friend. If the
                    // page has changed, no row matches and this texture isn't applied.
                    for (int i = 0; i < this._friendListItems.Count; i++)
                    {
                        if (this._friendListItems[i].gameObject.activeSelf && this._friendListItems[i].AssociatedFriend == user)
                        {
                            this._friendListItems[i].SetProfileTexture(token.Value);
                            break;
                        }
                    }
                }
                else
                {
                    // A failed download is appended to the back of the queue while the popup
                    // object is active, so other friends are tried before it is retried.
                    if (!base.gameObject.activeSelf)
                    {
                        return;
                    }
                    this._pendingProfileTextureDownloadList.Add(user);
                }
            });
        }
    }

    public void ShowPopup(Mode displayMode, SortType sortType, Action<List<SocialFriendGeneric>> onCloseAction)
    {
        // Page, selection and list are reset, so each showing starts from page 0 with nothing
        // chosen.
        this._currentPage = 0;
        this._onClose = onCloseAction;
        this._chosenFriends.Clear();
        this._sortedFriendList.Clear();
        switch (displayMode)
        {
        case Mode.AllFriends:
            // A null or empty source list leaves _sortedFriendList empty.
            if (MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendList != null && MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendList.Count > 0)
            {
                this._sortedFriendList.AddRange(MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendList);
            }
            break;
        case Mode.FriendsWhoHaveGameInstalled:
            if (MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendWithAppList != null && MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendWithAppList.Count > 0)
            {
                this._sortedFriendList.AddRange(MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendWithAppList.Cast<SocialFriendGeneric>());
            }
            break;
        }
        // For example, 15 friends / 7 = 2.14, which rounds up to 3 pages; 0 friends gives 0 pages.
        // Navigation and the page label appear only when there is more than one page.
        this._numPages = Mathf.CeilToInt((float)this._sortedFriendList.Count / FRIENDS_PER_PAGE);
        this._previousPageButton.gameObject.SetActive(this._numPages > 1);
        this._nextPageButton.gameObject.SetActive(this._numPages > 1);
        this._pageLabel.gameObject.SetActive(this._numPages > 1);
        this.Refill();
        this.Show();
    }

    public override void Hide()
    {
        if (this._onClose != null)
        {
            // The callback gets the _chosenFriends object itself, which the next ShowPopup clears.
            this._onClose(this._chosenFriends);
            this._onClose = null;
        }
        this._pendingProfileTextureDownloadList.Clear();
        base.Hide();
    }

    /// <summary>
    /// Unlike the close button, this leaves _chosenFriends as they are, so the close callback
    /// receives the current selection.
    /// </summary>
    public void BackButtonPressed()
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
        this.Hide();
    }

    private void Refill()
    {
        // For example, page index 2 covers list indices 14–20. Rows past the end of the list are
        // deactivated.
        int firstIndexOnPage = this._currentPage * FRIENDS_PER_PAGE;
        for (int i = 0; i < FRIENDS_PER_PAGE; i++)
        {
            if (firstIndexOnPage + i >= this._sortedFriendList.Count)
            {
                this._friendListItems[i].gameObject.SetActive(false);
            }
            else
            {
                SocialFriendGeneric friend = this._sortedFriendList[firstIndexOnPage + i];
                this._friendListItems[i].gameObject.SetActive(true);
                this._friendListItems[i].Initialize(friend, this._chosenFriends.Contains(friend), new Action<SocialFriendGeneric>(this.OnFriendClicked));
                // This overrides the texture Initialize set. A known picture is used directly;
                // otherwise the row shows the default portrait and the friend is queued for
                // download once.
                if (friend is SocialFriendWithApp && (friend as SocialFriendWithApp).ProfilePicture != null)
                {
                    this._friendListItems[i].SetProfileTexture((friend as SocialFriendWithApp).ProfilePicture);
                }
                else
                {
                    this._friendListItems[i].SetProfileTexture(this._defaultPortraitTexture);
                    if (!this._pendingProfileTextureDownloadList.Contains(friend))
                    {
                        this._pendingProfileTextureDownloadList.Add(friend);
                    }
                }
            }
        }
        // The first page disables previous and the last page disables next. A single page disables
        // both.
        this._previousPageButton.isEnabled = !(this._currentPage == 0);
        this._nextPageButton.isEnabled = !(this._currentPage == this._numPages - 1);
        // The page shown to the player is 1-based: index 0 of 3 pages is formatted with 1 and 3.
        this._pageLabel.text = string.Format(Localization.Get("TXTID_FRIENDPICKER_PAGINATION"), this._currentPage + 1, this._numPages);
    }

    /// <summary>
    /// Toggles membership in the selection. The row flips its own icon separately in its click
    /// handler.
    /// </summary>
    private void OnFriendClicked(SocialFriendGeneric friend)
    {
        if (this._chosenFriends.Contains(friend))
        {
            this._chosenFriends.Remove(friend);
        }
        else
        {
            this._chosenFriends.Add(friend);
        }
    }

    public enum Mode
    {
        AllFriends,
        FriendsWhoHaveGameInstalled
    }

    public enum SortType
    {
        None
    }
}
