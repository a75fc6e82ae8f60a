/*
 * Runs a modal inbox of pending social requests. Show builds one pooled row per non-null pending
 * request, and a row tap accepts that request alone, while accept-all accepts every shown request
 * at once. Accepted rows go back to the pool, and the popup closes once no rows remain or
 * accept-all succeeds. Hide returns every row to the pool and reports to the caller whether an
 * event during this showing said a gate was unlocked by tickets. That flag is reset each Show and
 * set by the event listener.
 */
using LansaLix;
using LansaLix.Social;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class SocialRequestPopup : ModalPopupBase, IBackButtonResponder, ILbEventListener
{
	#region Members
	
	[InjectLinkage("Button_AcceptAll")]
    private UIButton _acceptAllButton;

	[InjectLinkage("Button_Cancel")]
	private UIButton _cancelButton;

	[InjectLinkage("Table")]
    private UITable _listTable;

	[InjectLinkage("Label_Title")]
	private UILabel _titleLabel;

    [InjectLinkage("Label_AcceptAll")]
    private UILabel _acceptAllLabel;

	[SerializeField]
	private GameObject _socialRequestListItemPrefab;

	private ObjectPool<SocialRequestListItem> _requestListItemPool;

    /// <summary>
    /// Rows currently taken from the pool and shown; HideListItem is the only place rows are
    /// removed, which keeps this list and the pool in step.
    /// </summary>
    private readonly List<SocialRequestListItem> _instantiatedListItems = new List<SocialRequestListItem>();
    private Action<bool> _onClosedAction;
    /// <summary>
    /// Reset to false in Show and set by NotifyEvent, then passed to the close callback in Hide.
    /// </summary>
    private bool _acceptedTicketThatWillUnlockAGate;

    #endregion

    #region Unity lifecycle

    protected override void Awake ()
    {
        base.Awake ();

        // The factory makes rows from the prefab under the table at zero position and unit scale,
        // and inactive, so pooled rows stay hidden until Initialize turns one on.
        _requestListItemPool = new ObjectPool<SocialRequestListItem>(() =>
		{
			SocialRequestListItem instance = ((GameObject) Instantiate(_socialRequestListItemPrefab)).GetComponent<SocialRequestListItem>();
			instance.transform.parent = _listTable.transform;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localScale = Vector3.one;
            instance.gameObject.SetActive(false);
			return instance;
		}, 10, 10);

        UIEventListener.Get(_cancelButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");

            Hide();
        };

        UIEventListener.Get(_acceptAllButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPress");

            ConsumeAllRequests();
        };
        
        _titleLabel.text = Localization.Get("TXTID_MESSAGES_TITLE");
        _acceptAllLabel.text = Localization.Get("TXTID_ACCEPT_ALL");
        // Registered once in Awake, so the gate-unlock event is caught during any showing of the
        // popup.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.GateUnlockedViaSocialTickets);
    }

    #endregion

    #region Public methods

    public void OpenPopup(Action<bool> onCloseAction)
    {
        _onClosedAction = onCloseAction;
        Show();
    }

    #endregion

    #region Show/Hide

    public override void Show()
    {
        base.Show();
        
        _acceptedTicketThatWillUnlockAGate = false;
        // The flag is reset before the rows are built so only events from this showing are
        // reported.
        Initialize(AppConfig.Instance.DataManager.SocialManager.PendingSocialRequests);
    }

    public override void Hide()
    {
        // Always removes the first element, since HideListItem takes it out of the list; the loop
        // ends when every row is back in the pool.
        while (_instantiatedListItems.Count > 0)
        {
            HideListItem(_instantiatedListItems[0]);
        }

        if (_onClosedAction != null)
        {
            // Cleared after the call so a later Hide without a new OpenPopup does not report
            // again.
            _onClosedAction(_acceptedTicketThatWillUnlockAGate);
            _onClosedAction = null;
        }

        base.Hide();
    }

    #endregion

    #region IBackButtonResponder implementation

    public void BackButtonPressed()
    {
        AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");

        Hide();
    }

    #endregion

    private void Initialize(IEnumerable<SocialRequest> socialRequests)
	{
        // A null collection builds no rows and also skips the table reposition and scroll reset.
        if (socialRequests == null)
		{
			return;
		}

		foreach (SocialRequest request in socialRequests)
		{
			if (request == null)
			{
				continue;
			}

			SocialRequestListItem instance = _requestListItemPool.Retrieve();
			instance.gameObject.SetActive(true);
			instance.Initialize(request, ConsumeRequest);
			_instantiatedListItems.Add(instance);
		}

        _listTable.Reposition();
        // The table's parent must carry a UIScrollView; the reset brings the list back to its
        // start for the new rows.
        _listTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}

    private void ConsumeRequest(SocialRequest request)
    {
        // Interaction is locked until the accept result arrives, so no other row or button can
        // start a second accept meanwhile.
        UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
        
        SocialRequest[] requestArr = { request };
        AppConfig.Instance.DataManager.SocialManager.AcceptRequests(requestArr)
        .Ready(acceptToken =>
        {

            UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);

            // The player is saved whether or not the accept succeeded.
            AppConfig.Instance.DataManager.SaveLocalPlayer(false);
            if (acceptToken.Success)
            {
                // On failure the row stays, so the player can tap it again.
                HideListItemWithRequest(request);
            }

            // Checked even after a failure, so an empty list always closes the popup.
            if (_instantiatedListItems.Count == 0)
            {
                Hide();
            }
        });
    }

    private void ConsumeAllRequests()
    {
        // Select is lazy, so the requests are copied into a list before any rows are removed.
        IEnumerable<SocialRequest> socialRequests = _instantiatedListItems.Select(item => item.SocialRequest);
        List<SocialRequest> requests = new List<SocialRequest>(socialRequests);
        // With no rows there is nothing to accept, so the popup just closes.
        if (requests.Count > 0)
        {
            AppConfig.Instance.DataManager.SocialManager.AcceptRequests(requests)
            .Ready(acceptToken =>
            {
                AppConfig.Instance.DataManager.SaveLocalPlayer(false);
                // On failure the popup and all its rows stay open.
                if (acceptToken.Success)
                {
                    Hide();
                }
            });
        }
        else
        {
            Hide();
        }
    }

    private void HideListItemWithRequest(SocialRequest request)
    {
        if (request == null || _instantiatedListItems == null)
        {
            return;
        }

        // Rows are matched by reference, so the row holding this exact request object is removed;
        // with none, nothing happens.
        SocialRequestListItem listItem = _instantiatedListItems.FirstOrDefault(item => item.SocialRequest == request);
        if (listItem == null)
        {
            return;
        }

        HideListItem(listItem);
    }

    private void HideListItem(SocialRequestListItem listItem)
    {
        // Guards against handing the same row back to the pool twice.
        if (!_instantiatedListItems.Contains(listItem))
        {
            return;
        }

        listItem.gameObject.SetActive(false);
        _requestListItemPool.Release(listItem);
        _instantiatedListItems.Remove(listItem);

        _listTable.Reposition();
    }

        
    #region ILbEventListener implementation

    /// <summary>
    /// Only GateUnlockedViaSocialTickets sets the flag and returns true; any other event returns
    /// false and changes nothing.
    /// </summary>
    public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        if (eventID == LbEventID.GateUnlockedViaSocialTickets)
        {
            _acceptedTicketThatWillUnlockAGate = true;
            return true;
        }
        return false;
    }
    #endregion
}
