/*
 * Sells a timed introductory pack in a modal popup. When shown, it fills the price and contents
 * labels from tuning values and the IAP manager. Each frame it redraws a countdown from the local
 * player's remaining offer time. The buy button locks the popup and runs an asynchronous purchase;
 * on success it grants tool charges, marks the pack bought, saves the player and hides. The close
 * callback given to ShowPopup runs when the popup is dismissed or after the purchase confirmation
 * closes.
 */
using System;
using Game;
using LansaLix;
using LansaLix.FileSystem;
using UnityEngine;

public class SpecialOfferTimedPopup : ModalPopupBase, IBackButtonResponder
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
	private UILabel _monkeysDescriptionLabel;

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

	[SerializeField]
	private UILabel _timeLabel;

	/// <summary>
	/// Stored by ShowPopup; the quit and back paths invoke it and then null it so it fires once per
	/// showing, while the purchase confirmation calls it without clearing.
	/// </summary>
	private Action _onClose;

	/// <summary>
	/// Tool credited with the tuned monkeys count when the purchase succeeds.
	/// </summary>
	private ToolType _introPackToolType = ToolType.MonkeyStorm;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_buyOfferButton.gameObject).onClick += AttemptPurchase;
		UIEventListener.Get(_quitButton.gameObject).onClick += delegate
		{
			AppConfig.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
			Hide();
			if (_onClose != null)
			{
				_onClose();
				_onClose = null;
			}
		};
		_titleLabel.text = Localization.Get("TXTID_INTRO_PACK_TITLE");
		_andLabel.text = Localization.Get("TXTID_INTRO_PACK_AND");
		_listPriceTitleLabel.text = Localization.Get("TXTID_INTRO_PACK_LIST_PRICE");
		_salePriceTitleLabel.text = Localization.Get("TXTID_INTRO_PACK_SALE_PRICE");
		_offerButtonLabel.text = Localization.Get("TXTID_INTRO_BUY_BUTTON");
	}

	private void Update()
	{
		PlayerData localPlayerData = AppConfig.Instance.DataManager.LocalPlayerData;
		if (localPlayerData == null)
		{
			return;
		}
		TimeSpan timeUntilIntroductoryPackageUnavailable = localPlayerData.TimeUntilIntroductoryPackageUnavailable;
		// A zero remaining time shows "-" instead of a timer.
		if (timeUntilIntroductoryPackageUnavailable != TimeSpan.Zero)
		{
			UpdateTimer(timeUntilIntroductoryPackageUnavailable);
		}
		else
		{
			_timeLabel.text = "-";
		}
	}

	public void ShowPopup(Action onClose)
	{
		_onClose = onClose;
		SetPriceLabels();
		Show();
	}

	public void BackButtonPressed()
	{
		Hide();
		if (_onClose != null)
		{
			_onClose();
			_onClose = null;
		}
	}

	public void UpdateTimer(TimeSpan timeDisplay)
	{
		// Days are folded into hours, so the display never shows a day field.
		int totalHours = 24 * timeDisplay.Days + timeDisplay.Hours;
		// Example: 4 days 5 h 6 m 7 s gives 101 hours and "101:06:07"; 45 m 3 s gives "45:03"; 2 h
		// 5 m 9 s gives "02:05:09".
		if (totalHours > 99)
		{
			_timeLabel.text = string.Format("{0:D3}:{1:D2}:{2:D2}", totalHours, timeDisplay.Minutes, timeDisplay.Seconds);
		}
		else if (totalHours < 1)
		{
			_timeLabel.text = string.Format("{0:D2}:{1:D2}", timeDisplay.Minutes, timeDisplay.Seconds);
		}
		else
		{
			_timeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", totalHours, timeDisplay.Minutes, timeDisplay.Seconds);
		}
	}

	private void AttemptPurchase(GameObject go)
	{
		AppConfig.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
		// Disabling the popup's controls blocks repeat taps while the purchase is pending.
		UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
		WaitPopup widget = MonoSingleton<UIController>.Instance.GetWidget<WaitPopup>();
		string body = Localization.Get("TXTID_PURCHASING_TITLE");
		widget.ShowPopup(body);
		AppConfig.Instance.IAPManager.PurchaseSpecialPack(GetProductTuningName(), "IntroPackPopup", 1).Ready(delegate(IAsyncToken<bool> iapToken)
		{
			widget.Hide();
			// Success false takes the failure-popup path below; success with a false value only
			// unlocks the controls.
			if (iapToken.Success)
			{
				if (iapToken.Value)
				{
					// Charges are granted and saved before the confirmation opens; closing it
					// unlocks the controls and runs the close callback.
					PurchasePackClosed(successfulPurchase: true);
					MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(Localization.Get("TXTID_INTRO_BUY_CONFIRM_TITLE"), Localization.Get("TXTID_INTRO_BUY_CONFIRM_BODY"), true, delegate
					{
						UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
						_onClose();
					}, false, null);
					AppConfig.Instance.AudioSystem.Play("Purchase", false, 0f, false);
				}
				else
				{
					UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
				}
			}
			else
			{
				// Controls stay locked until the failure popup's callback re-enables them.
				UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
				string title = Localization.Get("TXTID_PURCHASE_FAILED_TITLE");
				string failedBody = Localization.Get("TXTID_PURCHASE_FAILED_BODY");
				MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(title, failedBody, false, null, true, delegate
				{
					UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
				});
			}
		});
	}

	private void PurchasePackClosed(bool successfulPurchase)
	{
		if (successfulPurchase)
		{
			AppConfig.Instance.DataManager.LocalPlayerData.AddToolCharges(_introPackToolType, AppConfig.Instance.DataManager.TuningBag.GetInt("introductory_package_monkeys_count"));
			AppConfig.Instance.DataManager.LocalPlayerData.PlayerPurchasedIntroPack();
			AppConfig.Instance.DataManager.SaveLocalPlayer(false);
			Hide();
		}
	}

	private void SetPriceLabels()
	{
		TuningBag tuningBag = AppConfig.Instance.DataManager.TuningBag;
		int savePercent = tuningBag.GetInt("introductory_package_save_percent");
		decimal currencyPackCostDecimal = AppConfig.Instance.IAPManager.GetCurrencyPackCostDecimal(CurrencyTuningData.CurrencyPackSize.Intro);
		// The list price is scaled up so that the real cost is savePercent below it, for example
		// 40 percent off 2.99 gives 2.99 × 100/60 ≈ 4.98. The tuned percent must stay below 100 to
		// keep the divisor nonzero.
		decimal listPrice = decimal.Multiply(100m / (decimal)(100 - savePercent), currencyPackCostDecimal);
		_monkeysDescriptionLabel.text = string.Format(Localization.Get("TXTID_INTRO_PACK_MONKEYS"), tuningBag.GetInt("introductory_package_monkeys_count"));
		_coinsDescriptionLabel.text = string.Format(Localization.Get("TXTID_INTRO_PACK_COINS"), tuningBag.GetInt("introductory_package_coins_count"));
		// "{0:C}" uses the current culture's currency format, while the sale price below comes as
		// a ready-made string from the IAP manager.
		_listPriceLabel.text = string.Format("{0:C}", listPrice);
		_savePercentLabel.text = string.Format(Localization.Get("TXTID_INTRO_PACK_SAVE_PERCENTAGE"), savePercent);
		_salePriceLabel.text = AppConfig.Instance.IAPManager.GetCurrencyPackCost(CurrencyTuningData.CurrencyPackSize.Intro);
	}

	private static string GetProductTuningName()
	{
		// Tuning key passed to PurchaseSpecialPack to pick the product.
		return "special_pack_productid_introductory";
	}
}
