/*
 * Shows a confirm-and-buy dialog for one in-game item paid for with soft currency: a tool, a
 * continue, a lives refill, a gate unlock or a MonsterBGone. The caller first calls one of the
 * Initialize methods, which sets the labels and icon, records the purchase type, the context
 * fields and a close callback, and then calls Show. The purchase button looks up the price for the
 * current type. If the balance covers it, CompletePurchaseAndClose spends the currency, grants the
 * item, logs analytics and switches the dialog to a success state. Otherwise the shop popup opens
 * on top. CloseDialog resets the view and reports success to the callback.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class ToolPurchasePopup : WidgetBase, IBackButtonResponder
{
	/// <summary>
	/// Chooses the price lookup in the purchase handler and the grant and analytics branch in
	/// CompletePurchaseAndClose.
	/// </summary>
	private enum PurchaseType
	{
		Tool,
		Continue,
		Lives,
		GateUnlock,
		MonsterBGone
	}

	[InjectLinkage("Label_Title", 0, false)]
	private UILabel _labelTitle;

	[InjectLinkage("Label_BalanceTitle", 0, false)]
	private UILabel _balanceLabel;

	[InjectLinkage("Label_Description", 0, false)]
	private UILabel _labelDescription;

	[InjectLinkage("Label_PurchaseCount", 0, false)]
	private UILabel _labelPurchaseCount;

	[InjectLinkage("Label_PurchaseCost", 0, false)]
	private UILabel _labelPurchaseCost;

	[InjectLinkage("Icon", 0, false)]
	private UISprite _toolIcon;

	[InjectLinkage("Button_Purchase", 0, false)]
	private UIButton _purchaseButton;

	[InjectLinkage("Button_Cancel", 0, false)]
	private UIButton _cancelButton;

	[InjectLinkage("FX_PowerAura", 0, false)]
	private GameObject _purchaseSuccessAura;

	[InjectLinkage("FX_Fireworks_Yellow", 0, false)]
	private ParticleSystem _fireworksParticle;

	[InjectLinkage("Label_Buy", 0, false)]
	private UILabel _buyLabel;

	[InjectLinkage("Button_PurchaseAccept", 0, false)]
	private UIButton _purchaseAcceptButton;

	[InjectLinkage("Label_Confirm", 0, false)]
	private UILabel _confirmLabel;

	[InjectLinkage("Price", 0, false)]
	private GameObject _priceRoot;

	[InjectLinkage("Button_Balance", 0, false)]
	private UIButton _balanceButton;

	[InjectLinkage("Label_Balance", 0, false)]
	private UILabel _balanceAmountLabel;

	private ToolType _toolTypeForPurchase;

	/// <summary>
	/// Set by every Initialize method and invoked once by CloseDialog with true if a purchase
	/// completed since the dialog opened.
	/// </summary>
	private Action<bool> _closeCallback;

	private PurchaseType _currentPurchaseType;

	/// <summary>
	/// Only the tool and lives initializers set this; CloseDialog clears it to null, so continue
	/// and gate-unlock purchases log the location as the string "null".
	/// </summary>
	private string _currentPurchaseLocation;

	/// <summary>
	/// Sent as Level_Number for tools, lives, continues and MonsterBGone; the gate-unlock
	/// initializer leaves it unchanged.
	/// </summary>
	private int _levelIndexForPurchase;

	private int _gateUnlockIndexForPurchase;

	/// <summary>
	/// Set by CompletePurchaseAndClose, passed to the close callback and reset to false at the end
	/// of CloseDialog.
	/// </summary>
	private bool _showingPurchaseSuccess;

	protected override void Awake()
	{
		base.Awake();
		// The success aura starts hidden and appears only after a purchase completes.
		_purchaseSuccessAura.SetActive(value: false);
		UIEventListener.Get(_purchaseButton.gameObject).onClick += delegate
		{
			AppConfig.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
			// A type with no matching case would leave the price at 0.
			int toolPrice = 0;
			switch (_currentPurchaseType)
			{
			case PurchaseType.Tool:
				toolPrice = AppConfig.Instance.DataManager.CurrencyData.GetToolPrice(_toolTypeForPurchase);
				break;
			case PurchaseType.Continue:
				toolPrice = AppConfig.Instance.DataManager.CurrencyData.ContinuePrice;
				break;
			case PurchaseType.Lives:
				toolPrice = AppConfig.Instance.DataManager.CurrencyData.LivesRefillPrice;
				break;
			case PurchaseType.GateUnlock:
				toolPrice = AppConfig.Instance.DataManager.CurrencyData.GateUnlockPrice;
				break;
			case PurchaseType.MonsterBGone:
				toolPrice = AppConfig.Instance.DataManager.CurrencyData.MonsterBGonePrice;
				break;
			}
			// Equality counts as affordable: with price 50 and a balance of 50 the purchase
			// completes and leaves 0; with a balance of 49 the shop opens instead.
			if (toolPrice <= AppConfig.Instance.DataManager.LocalPlayerData.Currency)
			{
				CompletePurchaseAndClose(toolPrice);
			}
			else
			{
				OpenShopPopup();
			}
		};
		// The close handlers receive the clicked GameObject, which CloseDialog ignores.
		UIEventListener.Get(_purchaseAcceptButton.gameObject).onClick += CloseDialog;
		UIEventListener.Get(_cancelButton.gameObject).onClick += CloseDialog;
		UIEventListener.Get(_balanceButton.gameObject).onClick += delegate
		{
			AppConfig.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
			OpenShopPopup();
		};
		_buyLabel.text = Localization.Get("TXTID_BUY_TOOL");
		_confirmLabel.text = Localization.Get("TXTID_BUTTON_CONFIRM");
		_balanceLabel.text = Localization.Get("TXTID_PURCHASE_BALANCE");
	}

	public void InitializeForToolPurchase(int levelIndex, ToolType toolType, Action<bool> closeAction, string purchaseLocation)
	{
		AppConfig.Instance.Analytics.LogDialogOpen("Monetization_ToolPurchase");
		// The icon sprite comes from the prefab that the first tool set on the level's game board
		// maps to this tool type.
		HeroAbility prefab = MonoSingleton<LevelData>.Instance.gameControlPrefab.mGameBoard.maActorToolSet[0].GetPrefab(toolType);
		_labelTitle.text = UIStringUtil.GetToolName(toolType);
		_labelDescription.text = UIStringUtil.GetToolDescription(toolType);
		_toolIcon.spriteName = prefab.EnabledSpriteName;
		// Every initializer sets the icon size explicitly because the MonsterBGone path makes it
		// 64x100, and the reused widget would otherwise keep that height.
		_toolIcon.width = 64;
		_toolIcon.height = 64;
		_labelPurchaseCost.text = AppConfig.Instance.DataManager.CurrencyData.GetToolPrice(toolType).ToString();
		_toolTypeForPurchase = toolType;
		_closeCallback = closeAction;
		// The displayed count and the charges granted in CompletePurchaseAndClose read the same
		// tuning key, so the two stay in step.
		_labelPurchaseCount.text = "x " + AppConfig.Instance.DataManager.TuningBag.GetInt("tool_purchase_count");
		_levelIndexForPurchase = levelIndex;
		_currentPurchaseType = PurchaseType.Tool;
		_currentPurchaseLocation = purchaseLocation;
	}

	public void InitializeForContinuePurchase(int levelIndex, bool isMoves, Action<bool> closeAction)
	{
		AppConfig.Instance.Analytics.LogDialogOpen("Monetization_ContinuePurchase");
		_closeCallback = closeAction;
		// isMoves false means a MonsterBGone offer at its own price, not a continue.
		if (isMoves)
		{
			_labelTitle.text = Localization.Get("TXTID_PURCHASE_NAME_Continue");
			_labelDescription.text = Localization.Get("TXTID_PURCHASE_DESC_Continue");
			_toolIcon.spriteName = "Icon_Moves";
			_toolIcon.width = 64;
			_toolIcon.height = 64;
			_labelPurchaseCost.text = AppConfig.Instance.DataManager.CurrencyData.ContinuePrice.ToString();
			_labelPurchaseCount.text = "x " + AppConfig.Instance.DataManager.TuningBag.GetInt("continue_amount_moves");
			_currentPurchaseType = PurchaseType.Continue;
		}
		else
		{
			_labelTitle.text = Localization.Get("TXTID_PURCHASE_NAME_MonsterBGone");
			_labelDescription.text = Localization.Get("TXTID_PURCHASE_DESC_MonsterBGone");
			_toolIcon.spriteName = "Icon_MonsterBeGoneMallet";
			_toolIcon.width = 64;
			_toolIcon.height = 100;
			_labelPurchaseCost.text = AppConfig.Instance.DataManager.CurrencyData.MonsterBGonePrice.ToString();
			_labelPurchaseCount.text = "x 1";
			_currentPurchaseType = PurchaseType.MonsterBGone;
		}
		_levelIndexForPurchase = levelIndex;
	}

	public void InitializeForLivesPurchase(int levelIndex, Action<bool> closeAction)
	{
		AppConfig.Instance.Analytics.LogDialogOpen("Monetization_LivesPurchase");
		_closeCallback = closeAction;
		_labelTitle.text = Localization.Get("TXTID_PURCHASE_NAME_Lives");
		_labelDescription.text = Localization.Get("TXTID_PURCHASE_DESC_Lives");
		_toolIcon.spriteName = "Icon_HealthHeart";
		_toolIcon.width = 64;
		_toolIcon.height = 64;
		_labelPurchaseCost.text = AppConfig.Instance.DataManager.CurrencyData.LivesRefillPrice.ToString();
		_labelPurchaseCount.text = "x " + AppConfig.Instance.DataManager.LocalPlayerData.MaxLives;
		_levelIndexForPurchase = levelIndex;
		_currentPurchaseType = PurchaseType.Lives;
		// The location depends on whether the loaded scene is named "FrontEnd".
		_currentPurchaseLocation = (Application.loadedLevelName == "FrontEnd") ? "Front End" : "In Game";
	}

	public void InitializeForGateUnlockPurchase(int gateIndex, Action<bool> closeAction)
	{
		AppConfig.Instance.Analytics.LogDialogOpen("Monetization_GateUnlockPurchase");
		_gateUnlockIndexForPurchase = gateIndex;
		_closeCallback = closeAction;
		_labelTitle.text = Localization.Get("TXTID_PURCHASE_NAME_GateUnlock");
		_labelDescription.text = Localization.Get("TXTID_PURCHASE_DESC_GateUnlock");
		_toolIcon.spriteName = "Icon_SupplyCrate";
		_toolIcon.width = 64;
		_toolIcon.height = 64;
		_labelPurchaseCost.text = AppConfig.Instance.DataManager.CurrencyData.GateUnlockPrice.ToString();
		_labelPurchaseCount.text = "x 1";
		_currentPurchaseType = PurchaseType.GateUnlock;
	}

	public void BackButtonPressed()
	{
		CloseDialog(null);
	}

	/// <summary>
	/// Undoes the success layout: CloseDialog restores the purchase button, but the price block is
	/// made visible again only here.
	/// </summary>
	public override void Show()
	{
		_priceRoot.gameObject.SetActive(value: true);
		_purchaseAcceptButton.gameObject.SetActive(value: false);
		_balanceAmountLabel.text = AppConfig.Instance.DataManager.LocalPlayerData.Currency.ToString();
		base.Show();
	}

	private void CloseDialog(GameObject go)
	{
		AppConfig.Instance.AudioSystem.Play("ButtonPressCancel", false, 0f, false);
		// Clearing the location here means the next Initialize method must set it again, or the
		// next purchase logs "null".
		_currentPurchaseLocation = null;
		_purchaseButton.gameObject.SetActive(value: true);
		_purchaseAcceptButton.gameObject.SetActive(value: false);
		_purchaseSuccessAura.SetActive(value: false);
		// Puts the icon back at height 90 after the success layout raised its y to 30.
		_toolIcon.transform.parent.localPosition = new Vector3(0f, 90f);
		_fireworksParticle.Stop(true);
		// Hide runs before the callback, and _showingPurchaseSuccess is reset only after the
		// callback has read it.
		Hide();
		if (_closeCallback != null)
		{
			_closeCallback(_showingPurchaseSuccess);
			_closeCallback = null;
		}
		_showingPurchaseSuccess = false;
	}

	private void CompletePurchaseAndClose(int totalPrice)
	{
		// Currency is spent before the item is granted; the save happens at the very end.
		AppConfig.Instance.DataManager.LocalPlayerData.SpendCurrency(totalPrice);
		// Analytics receive "null" instead of a null value when no location was recorded.
		string location = _currentPurchaseLocation ?? "null";
		switch (_currentPurchaseType)
		{
		case PurchaseType.Tool:
			AppConfig.Instance.DataManager.LocalPlayerData.AddToolCharges(_toolTypeForPurchase, AppConfig.Instance.DataManager.TuningBag.GetInt("tool_purchase_count"));
			AppConfig.Instance.Analytics.LogEvent("Monetization_Tool_Purchased", new Dictionary<string, object>
			{
				{
					"Level_Number",
					_levelIndexForPurchase.ToString()
				},
				{
					"ToolType",
					_toolTypeForPurchase.ToString()
				},
				{ "Location", location }
			});
			AppConfig.Instance.DataManager.SocialManager.LogSpentCredits(totalPrice, _toolTypeForPurchase.ToString());
			break;
		case PurchaseType.Lives:
			AppConfig.Instance.DataManager.LocalPlayerData.Lives = AppConfig.Instance.DataManager.LocalPlayerData.MaxLives;
			AppConfig.Instance.Analytics.LogEvent("Monetization_Lives_Purchased", new Dictionary<string, object>
			{
				{
					"Level_Number",
					_levelIndexForPurchase.ToString()
				},
				{ "Location", location }
			});
			AppConfig.Instance.DataManager.SocialManager.LogSpentCredits(totalPrice, "Lives");
			break;
		case PurchaseType.GateUnlock:
			AppConfig.Instance.DataManager.LocalPlayerData.CompleteGate(_gateUnlockIndexForPurchase);
			AppConfig.Instance.Analytics.LogEvent("Gate_Unlocked", new Dictionary<string, object>
			{
				{
					"Gate_Number",
					_gateUnlockIndexForPurchase.ToString()
				},
				{ "Method", "Purchase" }
			});
			AppConfig.Instance.Analytics.LogEvent("Monetization_GateUnlock_Purchased", new Dictionary<string, object>
			{
				{
					"Gate_Number",
					_gateUnlockIndexForPurchase.ToString()
				},
				{ "Location", location }
			});
			AppConfig.Instance.DataManager.SocialManager.LogSpentCredits(totalPrice, "Gate_" + _gateUnlockIndexForPurchase);
			break;
		// The continue and MonsterBGone cases only log analytics and spent credits; the caller
		// learns of the purchase through the true value passed to the close callback.
		case PurchaseType.Continue:
			AppConfig.Instance.Analytics.LogEvent("Monetization_Continue_Purchased", new Dictionary<string, object>
			{
				{
					"Level_Number",
					_levelIndexForPurchase.ToString()
				}
			});
			AppConfig.Instance.DataManager.SocialManager.LogSpentCredits(totalPrice, "Continue");
			break;
		case PurchaseType.MonsterBGone:
			AppConfig.Instance.Analytics.LogEvent("Monetization_MonsterBGone_Purchased", new Dictionary<string, object>
			{
				{
					"Level_Number",
					_levelIndexForPurchase.ToString()
				}
			});
			AppConfig.Instance.DataManager.SocialManager.LogSpentCredits(totalPrice, "MonsterBGone");
			break;
		}
		AppConfig.Instance.AudioSystem.Play("Purchase", false, 0f, false);
		// Swaps in the success layout: the price and purchase button are hidden, the accept button
		// shows, and the balance label shows the new total.
		_showingPurchaseSuccess = true;
		_priceRoot.gameObject.SetActive(value: false);
		_purchaseButton.gameObject.SetActive(value: false);
		_purchaseAcceptButton.gameObject.SetActive(value: true);
		_toolIcon.transform.parent.localPosition = new Vector3(0f, 30f);
		_labelDescription.text = Localization.Get("TXTID_PURCHASE_COMPLETE_MESSAGE");
		_balanceAmountLabel.text = AppConfig.Instance.DataManager.LocalPlayerData.Currency.ToString();
		_purchaseSuccessAura.SetActive(value: true);
		_purchaseSuccessAura.GetComponent<ParticleSystem>().Play();
		_fireworksParticle.Play();
		// The player data is saved once, after the currency and the granted item are both updated.
		AppConfig.Instance.DataManager.SaveLocalPlayer(false);
	}

	private void OpenShopPopup()
	{
		// This dialog's controls stay disabled while the shop is open; the hide action turns them
		// back on.
		UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
		ShopPopup shopPopup = MonoSingleton<UIController>.Instance.GetWidget<ShopPopup>();
		// The callback ignores whether the balance changed and refreshes the balance label every
		// time, so the player must press purchase again to buy.
		shopPopup.SetHideAction(delegate
		{
			UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
			_balanceAmountLabel.text = AppConfig.Instance.DataManager.LocalPlayerData.Currency.ToString();
		});
		shopPopup.Show();
	}
}
