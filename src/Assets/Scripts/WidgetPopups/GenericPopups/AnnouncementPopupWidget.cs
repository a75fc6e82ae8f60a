/*
 * Modal popup that shows either a single announcement or a sequence of them. The array overload
 * pages through the list: each confirm click shows the next entry, and the button reads Continue
 * while more remain. The confirm callback runs only on the click after the last entry. Cancel, and
 * the back button while cancel is visible, run the cancel callback and hide. Hide clears the list,
 * so a reopened popup starts fresh.
 */
using System;
using UnityEngine;

public class AnnouncementPopupWidget : ModalPopupBase, IBackButtonResponder
{
	[InjectLinkage("Label_Title", 0, false)]
	private UILabel _titleLabel;

	[InjectLinkage("Label_Info_1", 0, false)]
	private UILabel _bodyLabel_1;

	[InjectLinkage("Button_Cancel", 0, false)]
	private GameObject _cancelButton;

	[InjectLinkage("Button_Confirm", 0, false)]
	private GameObject _confirmButton;

	[InjectLinkage("Label_Confirm", 0, false)]
	private UILabel _confirmLabel;

	[InjectLinkage("Icon_Check", 0, false)]
	private UISprite _confirmSprite;

	private Action _confirmAction;

	private Action _cancelAction;

	/// <summary>
	/// Null while a single announcement is shown; _announcementIndex points at the next entry to
	/// display.
	/// </summary>
	private string[] _announcementList;

	private int _announcementIndex;

	public string Title
	{
		get
		{
			return _titleLabel.text;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_confirmButton).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			if (HaveMoreAnnouncements())
			{
				_bodyLabel_1.text = GetNextAnnouncement();
				UpdateConfirmButtonDisplay();
			}
			else
			{
				if (_confirmAction != null)
				{
					_confirmAction();
					// Cleared after use so the callback runs at most once per opening.
					_confirmAction = null;
				}
				Hide();
			}
		};
		UIEventListener.Get(_cancelButton).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
			if (_cancelAction != null)
			{
				_cancelAction();
				_cancelAction = null;
			}
			Hide();
		};
	}

	public void OpenPopup(string title, string announcement, bool hasConfirm, Action confirmCallback, bool hasCancel, Action cancelCallback)
	{
		_titleLabel.text = title;
		_bodyLabel_1.text = announcement;
		// With no list, the first confirm click runs the callback and closes.
		ClearAnnouncementList();
		_cancelButton.SetActive(hasCancel);
		_confirmButton.SetActive(hasConfirm);
		_confirmLabel.text = Localization.Get("TXTID_BUTTON_CONFIRM");
		_confirmAction = confirmCallback;
		_cancelAction = cancelCallback;
		Show();
	}

	public void OpenPopup(string title, string[] announcements, bool hasConfirm, Action confirmCallback, bool hasCancel = false, Action cancelCallback = null)
	{
		_titleLabel.text = title;
		SetAnnouncementList(announcements);
		// Takes the first entry and moves the index to 1; a null or empty array leaves the body
		// empty.
		_bodyLabel_1.text = GetNextAnnouncement();
		_cancelButton.SetActive(hasCancel);
		_confirmButton.SetActive(hasConfirm);
		UpdateConfirmButtonDisplay();
		_confirmAction = confirmCallback;
		_cancelAction = cancelCallback;
		Show();
	}

	/// <summary>
	/// Does nothing while cancel is hidden, so a confirm-only popup can't be dismissed with back.
	/// </summary>
	public void BackButtonPressed()
	{
		if (_cancelButton.activeSelf)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			if (_cancelAction != null)
			{
				_cancelAction();
				_cancelAction = null;
			}
			Hide();
		}
	}

	public override void Hide()
	{
		ClearAnnouncementList();
		base.Hide();
	}

	private void SetAnnouncementList(string[] list)
	{
		_announcementList = list;
		_announcementIndex = 0;
	}

	private void ClearAnnouncementList()
	{
		_announcementList = null;
		_announcementIndex = 0;
	}

	private string GetNextAnnouncement()
	{
		// With three entries, successive calls return entries 0, 1 and 2, then empty strings.
		return (!HaveMoreAnnouncements()) ? string.Empty : _announcementList[_announcementIndex++];
	}

	private bool HaveMoreAnnouncements()
	{
		return _announcementList != null && _announcementIndex < _announcementList.Length;
	}

	private void UpdateConfirmButtonDisplay()
	{
		if (HaveMoreAnnouncements())
		{
			_confirmLabel.text = Localization.Get("TXTID_BUTTON_CONTINUE");
			_confirmSprite.spriteName = "Icon_Continue";
		}
		else
		{
			_confirmLabel.text = Localization.Get("TXTID_BUTTON_CONFIRM");
			_confirmSprite.spriteName = "icon_check";
		}
	}
}
