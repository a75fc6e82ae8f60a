/*
 * Modal sale popup whose buy button hands the continue purchase to a ToolPurchasePopup, rather
 * than spending currency here. Awake wires the buy and quit buttons and sets every label from
 * localization, so ShowPopup only has to store the two callbacks, play a sound and show. While the
 * purchase popup is open, this popup's controls are disabled. PurchaseContinueClosed receives the
 * purchase result; it re-enables the controls and, on success, fires and clears the purchase
 * callback and hides. Quitting hides first, then fires the close callback once.
 */
using System;
using UnityEngine;

public class ContinueSalePopup : ModalPopupBase, IBackButtonResponder
{
	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private UIButton _buyOfferButton;

	[SerializeField]
	private UIButton _quitButton;

	[SerializeField]
	private UILabel _offerButtonLabel;

	[SerializeField]
	private UILabel _limitedTimeOfferTitleLabel;

	[SerializeField]
	private UILabel _movesDescriptionLabel;

	[SerializeField]
	private UILabel _andLabel;

	[SerializeField]
	private UILabel _coinsDescriptionLabel;

	[SerializeField]
	private UILabel _savePercentLabel;

	[SerializeField]
	private UILabel _listPriceTitleLabel;

	[SerializeField]
	private UILabel _salePriceTitleLabel;

	[SerializeField]
	private UILabel _listPriceLabel;

	[SerializeField]
	private UILabel _salePriceLabel;

	private Action _onContinuePurchased;

	private Action _onClose;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_buyOfferButton.gameObject).onClick += NguiOnContinueAttempt;
		UIEventListener.Get(_quitButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
			// Hide runs before the close callback, so the callback sees the popup already hidden.
			Hide();
			if (_onClose != null)
			{
				_onClose();
				_onClose = null;
			}
		};
		_titleLabel.text = Localization.Get("TXTID_CONTINUE_SALE_TITLE");
		_limitedTimeOfferTitleLabel.text = Localization.Get("TXTID_CONTINUE_SALE_LIMITED_OFFER");
		_movesDescriptionLabel.text = Localization.Get("TXTID_CONTINUE_SALE_MOVES");
		_andLabel.text = Localization.Get("TXTID_CONTINUE_SALE_AND");
		_coinsDescriptionLabel.text = Localization.Get("TXTID_CONTINUE_SALE_COINS");
		_listPriceTitleLabel.text = Localization.Get("TXTID_CONTINUE_SALE_LIST_PRICE");
		_salePriceTitleLabel.text = Localization.Get("TXTID_CONTINUE_SALE_SALE_PRICE");
		_savePercentLabel.text = Localization.Get("TXTID_CONTINUE_SALE_SAVE_PERCENTAGE");
		_offerButtonLabel.text = Localization.Get("TXTID_CONTINUE_BUY_BUTTON");
	}

	public void ShowPopup(Action onContinuePurchased, Action onClose)
	{
		_onContinuePurchased = onContinuePurchased;
		_onClose = onClose;
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("OutOfMoves");
		Show();
	}

	/// <summary>
	/// Left empty, so the back button does nothing here.
	/// </summary>
	public void BackButtonPressed()
	{
	}

	private void NguiOnContinueAttempt(GameObject go)
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
		ToolPurchasePopup widget = MonoSingleton<UIController>.Instance.GetWidget<ToolPurchasePopup>();
		// Controls are turned off before the purchase popup shows; PurchaseContinueClosed turns
		// them back on.
		UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
		// PurchaseContinueClosed is passed in as the callback that reports whether the purchase
		// succeeded.
		widget.InitializeForContinuePurchase(MonoSingleton<LevelData>.Instance.level, true, PurchaseContinueClosed);
		widget.Show();
	}

	private void PurchaseContinueClosed(bool successfulPurchase)
	{
		UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
		// A failed or cancelled purchase leaves this popup open with its controls enabled again.
		if (successfulPurchase && _onContinuePurchased != null)
		{
			_onContinuePurchased();
			_onContinuePurchased = null;
			Hide();
		}
	}
}
