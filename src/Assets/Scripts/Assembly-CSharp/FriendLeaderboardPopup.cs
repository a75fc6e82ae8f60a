/*
 * Modal popup that ranks the player's friends who have the app, together with the local player, by
 * total stars. Show passes the social manager's friend list to Initialize, which builds rows from
 * a pool of list items created under the table. Hide hands every shown row back to the pool.
 * Initialize adds a record for the local player to that shared list and sorts it ascending by
 * stars. It then walks the list backwards so the highest total gets rank 1, and finally removes
 * the local record again. The cancel button and the back button both hide the popup with the
 * cancel sound, and the invite button sends a game invite.
 */
using LansaLix.FileSystem;
using LansaLix.Social;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendLeaderboardPopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Button_InviteNewFriends", 0, false)]
    private UIButton _inviteFriendButton;
    [InjectLinkage("Button_InviteNewFriends/Button_BG_08", 0, false)]
    private UISprite _inviteFriendButtonBG;
    [InjectLinkage("Button_Cancel", 0, false)]
    private UIButton _cancelButton;
    [InjectLinkage("Table", 0, false)]
    private UITable _listTable;
    [InjectLinkage("Label_Title", 0, false)]
    private UILabel _titleLabel;
    [InjectLinkage("Label_InviteFriend", 0, false)]
    private UILabel _inviteFriendLabel;
    [SerializeField]
    private GameObject _friendListItemPrefab;
    /// <summary>
    /// Each instance the pool creates starts inactive, parented to the table at zero position and
    /// unit scale, and placed last among the table's children.
    /// </summary>
    private ObjectPool<FriendLeaderboardListItem> _requestListItemPool;
    /// <summary>
    /// Rows currently on screen. Hide and HideListItem use this list to decide which rows go back
    /// to the pool.
    /// </summary>
    private readonly List<FriendLeaderboardListItem> _instantiatedListItems = new List<FriendLeaderboardListItem>();

    public FriendLeaderboardPopup()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        this._requestListItemPool = new ObjectPool<FriendLeaderboardListItem>(delegate
        {
            FriendLeaderboardListItem listItem = UnityEngine.Object.Instantiate<GameObject>(this._friendListItemPrefab).GetComponent<FriendLeaderboardListItem>();
            listItem.transform.parent = this._listTable.transform;
            listItem.transform.localPosition = Vector3.zero;
            listItem.transform.localScale = Vector3.one;
            listItem.transform.SetAsLastSibling();
            listItem.gameObject.SetActive(false);
            return listItem;
        }, 10u, 10u);
        UIEventListener.Get(this._cancelButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
            this.Hide();
        };
        UIEventListener.Get(this._inviteFriendButton.gameObject).onClick += delegate(GameObject go)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            UIUtil.SendGameInvite(base.gameObject, null);
        };
        this._titleLabel.text = Localization.Get("TXTID_FRIEND_LB_TITLE");
        this._inviteFriendLabel.text = "Invite Friend";
        this._inviteFriendButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        this._inviteFriendButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
    }

    public override void Show()
    {
        base.Show();
        this.Initialize(MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SocialFriendWithAppList);
    }

    public override void Hide()
    {
        // HideListItem removes its argument from this list, and index 0 is always present in it,
        // so each pass shrinks the count by one until it is empty.
        while (this._instantiatedListItems.Count > 0)
        {
            this.HideListItem(this._instantiatedListItems[0]);
        }
        base.Hide();
    }

    public void BackButtonPressed()
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
        this.Hide();
    }

    /// <summary>
    /// The list passed in is the social manager's own list. The local player's entry is added to it
    /// here and removed again before the method ends.
    /// </summary>
    private void Initialize(List<SocialFriendWithApp> socialFriends)
    {
        if (socialFriends == null)
        {
            return;
        }
        GameDataManager dataManager = MonoSingleton<AppConfig>.Instance.DataManager;
        // The local player's record is built from local player data, so its star total reflects
        // the player's own level stars.
        SocialFriendWithApp playerSocialFriend = new SocialFriendWithApp(dataManager.LocalPlayerData.FacebookId, dataManager.SocialManager.PlayerFirstName, dataManager.SocialManager.PlayerLastName, dataManager.LocalPlayerData.HighestLevelCompletedIndex, dataManager.LocalPlayerData.LevelScores, dataManager.LocalPlayerData.LevelStars, dataManager.SocialManager.PlayerProfilePicture);
        socialFriends.Add(playerSocialFriend);
        // The comparison a - b sorts in ascending order of total stars. List.Sort is not stable,
        // so friends with equal totals have no fixed order.
        socialFriends.Sort((SocialFriendWithApp a, SocialFriendWithApp b) => a.GetTotalStars() - b.GetTotalStars());
        // Walking from the end gives descending order, with rank = Count - i. With 5 entries,
        // index 4 (the most stars) gets rank 1 and index 0 gets rank 5.
        for (int i = socialFriends.Count - 1; i >= 0; i--)
        {
            SocialFriendWithApp socialFriend = socialFriends[i];
            // A null entry gets no row but still uses up a rank number.
            if (socialFriend != null)
            {
                int rank = socialFriends.Count - i;
                FriendLeaderboardListItem friendLeaderboardListItem = this._requestListItemPool.Retrieve();
                // Sets the row's sibling index to its rank. Inactive pooled rows are pushed to the
                // end below, so active rows lead the table in rank order.
                friendLeaderboardListItem.transform.SetSiblingIndex(rank);
                friendLeaderboardListItem.gameObject.SetActive(true);
                friendLeaderboardListItem.Initialize(socialFriend, rank);
                this._instantiatedListItems.Add(friendLeaderboardListItem);
            }
        }
        socialFriends.Remove(playerSocialFriend);
        // Moving the inactive pooled rows to the end keeps them after the ranked rows when the
        // table is repositioned.
        foreach (Transform childTransform in this._listTable.children)
        {
            if (!childTransform.gameObject.activeSelf)
            {
                childTransform.SetAsLastSibling();
            }
        }
        // The table is laid out first, then the scroll view on the table's parent is reset to its
        // start.
        this._listTable.Reposition();
        this._listTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void HideListItem(FriendLeaderboardListItem listItem)
    {
        // A row that isn't shown is ignored, so calling this twice for the same row never releases
        // it to the pool twice.
        if (!this._instantiatedListItems.Contains(listItem))
        {
            return;
        }
        listItem.gameObject.SetActive(false);
        listItem.transform.SetAsLastSibling();
        this._requestListItemPool.Release(listItem);
        this._instantiatedListItems.Remove(listItem);
        // The table is repositioned after every single removal, so Hide triggers one reposition
        // per row.
        this._listTable.Reposition();
    }
}
