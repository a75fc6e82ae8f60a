/*
 * Offers the cheapest currency pack that covers a coin shortfall and reports through a one-shot
 * callback whether coins were bought. Initialize must run first: it stores the callback, fills the
 * labels and picks the pack. The purchase, cancel and back buttons then each close the popup, and
 * the callback gets true only after a successful purchase.
 */
using UnityEngine;
using System;

public class NeedMoreCurrencyPopup : WidgetBase, IBackButtonResponder
{
	// inspector members
	//
	[InjectLinkage("Label_Title")]
	private UILabel _titleLabel;
	[InjectLinkage("Label_Description")]
	private UILabel _descriptionLabel;
	[InjectLinkage("Label_Price")]
	private UILabel _currencyPriceLabel;
	[InjectLinkage("Label_Amount")]
	private UILabel _currencyAmountLabel;
	
	[InjectLinkage("Button_CurrencyPack")]
	private UIButton _currencyPackButton;
	[InjectLinkage("Button_Cancel")]
	private UIButton _cancelButton;
		
	// private members
	//
	private CurrencyTuningData.CurrencyPackSize _packSizeBeingOffered;
	private Action<bool> _onClosed;
	
	#region IWidget
	
	protected override void Awake()
	{
		base.Awake();
		
		UIEventListener.Get(_currencyPackButton.gameObject).onClick += AttemptPurchase;
		UIEventListener.Get(_cancelButton.gameObject).onClick += CloseDialog;
	}
	
	#endregion
	
	public void Initialize(int coinsNeeded, Action<bool> onClosed)
	{
		_onClosed = onClosed;
		
		_titleLabel.text = Localization.Get("TXTID_DIALOG_NEED_CURRENCY_TITLE");
		_descriptionLabel.text = string.Format(Localization.Get("TXTID_DIALOG_NEED_CURRENCY_BODY"), coinsNeeded);
		
		CurrencyPackTuningData packBeingOffered = AppConfig.Instance.DataManager.CurrencyData.GetCheapestCurrencyPackForAmount(coinsNeeded);
		// When no pack qualifies (Size None), the amount and price labels keep their earlier text
		// and _packSizeBeingOffered keeps its previous value.
		if (packBeingOffered.Size != CurrencyTuningData.CurrencyPackSize.None)
		{
			_currencyAmountLabel.text = string.Format("+{0}", packBeingOffered.Amount.ToString());
			_currencyPriceLabel.text = AppConfig.Instance.IAPManager.GetCurrencyPackCost(packBeingOffered.Size);
			_packSizeBeingOffered = packBeingOffered.Size;
		}
	}
	
	#region IBackButtonResponder
	
	public void BackButtonPressed()
	{
		CloseDialog(null);
	}
	
	#endregion
	
	public void CloseDialog(GameObject go)
	{
		AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");
		if(_onClosed != null)
		{
			_onClosed(false);
			// Clearing the callback after calling it means it fires at most once per Initialize,
			// whichever way the popup closes.
			_onClosed = null;
		}
		
		Hide();
	}
	
	private void AttemptPurchase(GameObject go)
	{
		AppConfig.Instance.AudioSystem.Play("ButtonPress");

		UIUtil.AttemptCurrencyPurchase(_packSizeBeingOffered, this.gameObject, "NeedMoreCurrencyPopup").Ready((token) => {
			Hide();

			if(_onClosed != null) {
				// if they tried to buy it and it worked, we want to be able to use the coins
				bool packPurchased = token.Success && token.Value;
				_onClosed(packPurchased);

				// make sure the current ptr isn't logged by C# ala memory leaks
				_onClosed = null;
			}
		});
	}
}
