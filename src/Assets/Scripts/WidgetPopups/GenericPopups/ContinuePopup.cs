/*
 * Modal popup that offers buying a continue with in-game currency, or quitting. Awake wires the
 * three buttons and the fixed localized labels. ShowPopup stores two one-shot callbacks, fills the
 * title and balance, and picks either the moves offer or the hero offer to show. When continue is
 * pressed, the price is checked against the balance: if the player can pay, the currency is spent
 * and saved, the purchase callback fires and the popup hides. If the balance is too low, the shop
 * opens instead, and this popup's controls stay disabled until the shop's hide action turns them
 * back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContinuePopup : ModalPopupBase, IBackButtonResponder
{
	[InjectLinkage("Label_Title", 0, false)]
	private UILabel _titleLabel;

	[InjectLinkage("Button_Continue", 0, false)]
	private UIButton _continueButton;

	[InjectLinkage("Button_Quit", 0, false)]
	private UIButton _quitButton;

	[InjectLinkage("Label_Continue", 0, false)]
	private UILabel _continueLabel;

	[InjectLinkage("Label_Quit", 0, false)]
	private UILabel _quitLabel;

	[InjectLinkage("Label_Cost", 0, false)]
	private UILabel _continueCostLabel;

	[InjectLinkage("Moves", 0, false)]
	private GameObject _movesGroupGameObject;

	[InjectLinkage("Label_Description_Moves", 0, false)]
	private UILabel _movesDescriptionLabel;

	[InjectLinkage("MonsterBeGone", 0, false)]
	private GameObject _monsterBeGoneGroupGameObject;

	[InjectLinkage("Label_MonsterBGone", 0, false)]
	private UILabel _monsterBeGoneLabel;

	[InjectLinkage("Button_Balance", 0, false)]
	private UIButton _balanceButton;

	[InjectLinkage("Label_Balance", 0, false)]
	private UILabel _balanceAmountLabel;

	private Action _onContinuePurchased;

	private Action _onClose;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_continueButton.gameObject).onClick += NguiOnContinueAttempt;
		UIEventListener.Get(_quitButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
			Hide();
			// The close callback is cleared after it runs, so a repeated quit press cannot call it
			// twice.
			if (_onClose != null)
			{
				_onClose();
				_onClose = null;
			}
		};
		UIEventListener.Get(_balanceButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			// Disabling this popup's controls keeps it from being used while the shop is on top;
			// the shop's hide action below re-enables them.
			UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
			ShopPopup widget = MonoSingleton<UIController>.Instance.GetWidget<ShopPopup>();
			widget.SetHideAction(delegate
			{
				UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
				// The balance is read again because a shop purchase may have changed the currency.
				_balanceAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();
			});
			widget.Show();
		};
		_continueLabel.text = Localization.Get("TXTID_BUTTON_PLAY_ON");
		_quitLabel.text = Localization.Get("TXTID_BUTTON_END_GAME");
		_monsterBeGoneLabel.text = Localization.Get("TXTID_LOSE_HEROCONTINUE_OFFER");
		_movesDescriptionLabel.text = Localization.Get("TXTID_PURCHASE_DESC_Continue");
	}

	/// <summary>
	/// If hasPlayOnOption is false, the continue button is hidden and only quit remains. showGoals
	/// picks both the visible group and the displayed price: true shows the moves group with
	/// ContinuePrice, false shows the monster group with MonsterBGonePrice.
	/// </summary>
	public void ShowPopup(string reasonWhyLostTitle, bool hasPlayOnOption, Action onContinuePurchased, Action onClose, bool showGoals)
	{
		_onContinuePurchased = onContinuePurchased;
		_onClose = onClose;
		_titleLabel.text = reasonWhyLostTitle;
		_balanceAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();
		if (hasPlayOnOption)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("OutOfMoves");
		}
		_continueButton.gameObject.SetActive(hasPlayOnOption);
		if (hasPlayOnOption)
		{
			// The cost label is filled only when the continue button is visible.
			_continueCostLabel.text = (showGoals ? MonoSingleton<AppConfig>.Instance.DataManager.CurrencyData.ContinuePrice : MonoSingleton<AppConfig>.Instance.DataManager.CurrencyData.MonsterBGonePrice).ToString();
		}
		_movesGroupGameObject.SetActive(showGoals);
		_monsterBeGoneGroupGameObject.SetActive(!showGoals);
		Show();
	}

	/// <summary>
	/// Left empty, so the back button has no effect on this popup.
	/// </summary>
	public void BackButtonPressed()
	{
	}

	private void NguiOnContinueAttempt(GameObject go)
	{
		bool lossConditionOutOfMoves = GameControl.Objectives().lossConditionOutOfMoves;
		// The price actually charged comes from the current objectives, not from the showGoals
		// flag used for display. It is MonsterBGonePrice when the hero retreated and ContinuePrice
		// otherwise.
		int num = GameControl.Objectives().lossConditionHeroRetreated ? MonoSingleton<AppConfig>.Instance.DataManager.CurrencyData.MonsterBGonePrice : MonoSingleton<AppConfig>.Instance.DataManager.CurrencyData.ContinuePrice;
		// The comparison is inclusive: a balance of 10 against a price of 10 buys the continue and
		// leaves 0.
		if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency >= num)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("Purchase");
			MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.SpendCurrency(num);
			// Which sound, analytics event and spend tag are used depends on the out-of-moves loss
			// flag.
			if (lossConditionOutOfMoves)
			{
				MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BombingtonCharge");
				MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Monetization_Continue_Purchased", new Dictionary<string, object>
				{
					{
						"Level_Number",
						MonoSingleton<LevelData>.Instance.level.ToString()
					}
				});
				MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LogSpentCredits(num, "Continue");
			}
			else
			{
				MonoSingleton<AppConfig>.Instance.Analytics.LogEvent("Monetization_MonsterBGone_Purchased", new Dictionary<string, object>
				{
					{
						"Level_Number",
						MonoSingleton<LevelData>.Instance.level.ToString()
					}
				});
				MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LogSpentCredits(num, "MonsterBGone");
			}
			// Saving right after spending makes the deduction persist.
			MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(false);
			if (_onContinuePurchased != null)
			{
				_onContinuePurchased();
				// The purchase callback is one-shot; it is cleared before the popup hides.
				_onContinuePurchased = null;
				Hide();
			}
			return;
		}
		// Too little currency falls through to the same shop flow as the balance button.
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
		UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
		ShopPopup widget = MonoSingleton<UIController>.Instance.GetWidget<ShopPopup>();
		widget.SetHideAction(delegate
		{
			UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
			_balanceAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();
		});
		widget.Show();
	}

	private void PurchaseContinueClosed(bool successfulPurchase)
	{
		UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
		if (successfulPurchase && _onContinuePurchased != null)
		{
			_onContinuePurchased();
			_onContinuePurchased = null;
			Hide();
		}
	}
}
