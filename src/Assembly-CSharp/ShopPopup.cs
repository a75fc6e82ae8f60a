/*
 * Shows the currency shop, where the player buys a currency pack or watches a video for a reward,
 * and tells whoever opened it whether the balance changed while it was open. Awake wires each
 * button once: the pack buttons go through AttemptPurchase with a pack size, the video and cancel
 * buttons have their own handlers. Show fills in the pack labels from the currency tuning data and
 * the IAP manager, then notes the balance. Hide compares the balance with that note and passes the
 * result to the callback set by SetHideAction, then drops the callback.
 */
using System;
using Game;
using LansaLix;
using UnityEngine;

public class ShopPopup : ModalPopupBase, IBackButtonResponder
{
	[InjectLinkage("Button_SmallPack", 0, false)]
	private UIButton _smallPackButton;

	[InjectLinkage("Button_SmallPack/Label_Amount", 0, false)]
	private UILabel _smallPackAmountLabel;

	[InjectLinkage("Button_SmallPack/Label_Price", 0, false)]
	private UILabel _smallPackPriceLabel;

	[InjectLinkage("Button_MedPack", 0, false)]
	private UIButton _mediumPackButton;

	[InjectLinkage("Button_MedPack/Label_Amount", 0, false)]
	private UILabel _mediumPackAmountLabel;

	[InjectLinkage("Button_MedPack/Label_Price", 0, false)]
	private UILabel _mediumPackPriceLabel;

	[InjectLinkage("Button_MedPack/Label_Savings", 0, false)]
	private UILabel _mediumSavingsLabel;

	[InjectLinkage("Button_LargePack", 0, false)]
	private UIButton _largePackButton;

	[InjectLinkage("Button_LargePack/Label_Amount", 0, false)]
	private UILabel _largePackAmountLabel;

	[InjectLinkage("Button_LargePack/Label_Price", 0, false)]
	private UILabel _largePackPriceLabel;

	[InjectLinkage("Button_LargePack/Label_Savings", 0, false)]
	private UILabel _largeSavingsLabel;

	[InjectLinkage("Button_XLargePack", 0, false)]
	private UIButton _majesticPackButton;

	[InjectLinkage("Button_XLargePack/Label_Amount", 0, false)]
	private UILabel _majesticPackAmountLabel;

	[InjectLinkage("Button_XLargePack/Label_Price", 0, false)]
	private UILabel _majesticPackPriceLabel;

	[InjectLinkage("Button_XLargePack/Label_Savings", 0, false)]
	private UILabel _majesticSavingsLabel;

	[InjectLinkage("Button_WatchVideo", 0, false)]
	private UIButton _watchVideoButton;

	[InjectLinkage("Button_WatchVideo/Label_Price", 0, false)]
	private UILabel _watchVideoLabel;

	[InjectLinkage("Button_Cancel", 0, false)]
	private UIButton _cancelButton;

	[InjectLinkage("Label_Title", 0, false)]
	private UILabel _titleLabel;

	/// <summary>
	/// One-shot callback that Hide invokes and then clears, so each opening that wants a notice
	/// must call SetHideAction again before Show; the argument is true when the balance changed
	/// while the popup was open.
	/// </summary>
	private Action<bool> _onHideAction;

	/// <summary>
	/// Balance recorded at the end of Show, before base.Show; Hide compares the current balance
	/// against it.
	/// </summary>
	private int _currencyOnShow;

	protected override void Awake()
	{
		base.Awake();

		// Each pack button sends its own pack size; the XLarge button maps to Majestic and the
		// large button to Big.
		UIEventListener.Get(_smallPackButton.gameObject).onClick += delegate
		{
			AttemptPurchase(CurrencyTuningData.CurrencyPackSize.Small);
		};
		UIEventListener.Get(_mediumPackButton.gameObject).onClick += delegate
		{
			AttemptPurchase(CurrencyTuningData.CurrencyPackSize.Medium);
		};
		UIEventListener.Get(_largePackButton.gameObject).onClick += delegate
		{
			AttemptPurchase(CurrencyTuningData.CurrencyPackSize.Big);
		};
		UIEventListener.Get(_majesticPackButton.gameObject).onClick += delegate
		{
			AttemptPurchase(CurrencyTuningData.CurrencyPackSize.Majestic);
		};
		UIEventListener.Get(_watchVideoButton.gameObject).onClick += delegate
		{
			AppConfig.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
			// The popup's own GameObject is passed along, just as in AttemptPurchase.
			UIUtil.AttemptCurrencyVideoRewardAd(gameObject);
		};
		UIEventListener.Get(_cancelButton.gameObject).onClick += delegate
		{
			Hide();
		};
		_titleLabel.text = Localization.Get("TXTID_SHOP_TITLE");
	}

	/// <summary>
	/// Replaces any callback already set; the earlier one is dropped without being invoked.
	/// </summary>
	public void SetHideAction(Action<bool> hideAction)
	{
		_onHideAction = hideAction;
	}

	public override void Show()
	{
		// Each pack is looked up by size; a Size of None marks a pack with no tuning entry, and
		// its labels then keep whatever text they already had.
		CurrencyTuningData currencyData = AppConfig.Instance.DataManager.CurrencyData;
		CurrencyPackTuningData smallPackData = currencyData.GetCurrencyPackTuningData(CurrencyTuningData.CurrencyPackSize.Small);
		if (smallPackData.Size != CurrencyTuningData.CurrencyPackSize.None)
		{
			_smallPackAmountLabel.text = string.Format("+{0}", UIUtil.ToFormattedString(smallPackData.Amount));
			_smallPackPriceLabel.text = AppConfig.Instance.IAPManager.GetCurrencyPackCost(CurrencyTuningData.CurrencyPackSize.Small);
		}
		CurrencyPackTuningData mediumPackData = currencyData.GetCurrencyPackTuningData(CurrencyTuningData.CurrencyPackSize.Medium);
		if (mediumPackData.Size != CurrencyTuningData.CurrencyPackSize.None)
		{
			_mediumPackAmountLabel.text = string.Format("+{0}", UIUtil.ToFormattedString(mediumPackData.Amount));
			_mediumPackPriceLabel.text = AppConfig.Instance.IAPManager.GetCurrencyPackCost(CurrencyTuningData.CurrencyPackSize.Medium);
			// The small pack has no savings label, so only the medium, large and majestic packs
			// show a bonus line, using ExtraBonusAmount through the localized format string.
			_mediumSavingsLabel.text = string.Format(Localization.Get("TXTID_PURCHASE_FREE_AMOUNT"), UIUtil.ToFormattedString(mediumPackData.ExtraBonusAmount));
		}
		CurrencyPackTuningData largePackData = currencyData.GetCurrencyPackTuningData(CurrencyTuningData.CurrencyPackSize.Big);
		if (largePackData.Size != CurrencyTuningData.CurrencyPackSize.None)
		{
			_largePackAmountLabel.text = string.Format("+{0}", UIUtil.ToFormattedString(largePackData.Amount));
			_largePackPriceLabel.text = AppConfig.Instance.IAPManager.GetCurrencyPackCost(CurrencyTuningData.CurrencyPackSize.Big);
			_largeSavingsLabel.text = string.Format(Localization.Get("TXTID_PURCHASE_FREE_AMOUNT"), UIUtil.ToFormattedString(largePackData.ExtraBonusAmount));
		}
		CurrencyPackTuningData majesticPackData = currencyData.GetCurrencyPackTuningData(CurrencyTuningData.CurrencyPackSize.Majestic);
		if (majesticPackData.Size != CurrencyTuningData.CurrencyPackSize.None)
		{
			_majesticPackAmountLabel.text = string.Format("+{0}", UIUtil.ToFormattedString(majesticPackData.Amount));
			_majesticPackPriceLabel.text = AppConfig.Instance.IAPManager.GetCurrencyPackCost(CurrencyTuningData.CurrencyPackSize.Majestic);
			_majesticSavingsLabel.text = string.Format(Localization.Get("TXTID_PURCHASE_FREE_AMOUNT"), UIUtil.ToFormattedString(majesticPackData.ExtraBonusAmount));
		}
		_watchVideoLabel.text = Localization.Get("TXTID_VIDEO_WATCH");
		// Taken after the labels are filled, so a balance change that happens while the popup is
		// open shows up in Hide.
		_currencyOnShow = AppConfig.Instance.DataManager.LocalPlayerData.Currency;
		base.Show();
	}

	public void BackButtonPressed()
	{
		Hide();
	}

	public override void Hide()
	{
		// The callback is cleared after it runs, so a second Hide without a new SetHideAction
		// plays the cancel sound but notifies nobody. Example: balance 120 at Show and 620 after a
		// purchase, so the callback receives true.
		if (_onHideAction != null)
		{
			_onHideAction(_currencyOnShow != AppConfig.Instance.DataManager.LocalPlayerData.Currency);
			_onHideAction = null;
		}
		AppConfig.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
		base.Hide();
	}

	/// <summary>
	/// Shared by all four pack buttons; it plays the press sound and passes the size, this popup's
	/// GameObject and the "ShopPopup" source string to UIUtil.
	/// </summary>
	private void AttemptPurchase(CurrencyTuningData.CurrencyPackSize size)
	{
		AppConfig.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
		UIUtil.AttemptCurrencyPurchase(size, gameObject, "ShopPopup");
	}
}
