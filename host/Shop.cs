// What the shop, offer, continue and lives popups hold beyond their linkages: the parts their scripts reach
// by [SerializeField], named as their art would name them, and the effects they play. Also the store's
// catalogue: the prices the store (not the game) gives each product.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;

public static partial class Scenes
{
	static partial void SetUpShopPrefabs(Dictionary<Type, GameObject> prefabs)
	{
		// Set in the store's console: each product at the price the game books as its revenue (IAP.LogPurchase).
		StandInStore.Prices["com.lansalix.matchquest.currency_small"] = 2.99m;
		StandInStore.Prices["com.lansalix.matchquest.currency_medium"] = 9.99m;
		StandInStore.Prices["com.lansalix.matchquest.currency_large"] = 19.99m;
		StandInStore.Prices["com.lansalix.matchquest.currency_majestic"] = 34.99m;
		StandInStore.Prices["com.lansalix.matchquest.pack_intro"] = 4.99m;

		// a level's boost buttons (they open the tool purchase): the tool's icon and the charges owned, or "+"
		for (int i = 1; i <= 3; i++)
		{
			GameObject boost = Path(prefabs[typeof(LevelInfoWidget)], "Boost" + i);
			if (Path(boost, "Icon").GetComponent<UISprite>() == null) Path(boost, "Icon").AddComponent<UISprite>();
			if (Path(boost, "Label_AmountOrPlus").GetComponent<UILabel>() == null) Path(boost, "Label_AmountOrPlus").AddComponent<UILabel>();
		}
		// the success aura plays its own particles
		Path(prefabs[typeof(ToolPurchasePopup)], "FX_PowerAura").AddComponent<ParticleSystem>();

		PlaceShopParts(prefabs[typeof(SpecialOfferTimedPopup)].GetComponent<SpecialOfferTimedPopup>(),
			"_titleLabel", "Label_Title", "_buyOfferButton", "Button_Buy", "_quitButton", "Button_Cancel",
			"_offerButtonLabel", "Button_Buy/Label_Buy", "_monkeysDescriptionLabel", "Label_Monkeys", "_andLabel", "Label_And",
			"_coinsDescriptionLabel", "Label_Coins", "_savePercentLabel", "Label_SavePercent",
			"_listPriceTitleLabel", "Label_ListPriceTitle", "_salePriceTitleLabel", "Label_SalePriceTitle",
			"_listPriceLabel", "Label_ListPrice", "_salePriceLabel", "Label_SalePrice", "_timeLabel", "Label_Timer");
		// the continue offer's text for each kind of loss sits in the group shown for it
		GameObject continuePopup = prefabs[typeof(ContinuePopup)];
		Path(continuePopup, "Label_Description_Moves").transform.SetParent(Path(continuePopup, "Moves").transform, false);
		Path(continuePopup, "Label_MonsterBGone").transform.SetParent(Path(continuePopup, "MonsterBeGone").transform, false);
		// the map's deal button: the intro pack's countdown
		DealWidget deal = prefabs[typeof(MapScreen)].GetComponentInChildren<DealWidget>(true);
		PlaceShopParts(deal, "_dealButton", "Button_Deal", "_dealLabel", "Button_Deal/Label_Timer");
	}

	// Moves each serialized part (a child the inspector pass made under the field's name) to its place in the art.
	static void PlaceShopParts(Component owner, params string[] fieldsAndPaths)
	{
		for (int i = 0; i < fieldsAndPaths.Length; i += 2)
		{
			FieldInfo f = owner.GetType().GetField(fieldsAndPaths[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			Transform part = ((Component)f.GetValue(owner)).transform;
			string path = fieldsAndPaths[i + 1];
			int slash = path.LastIndexOf('/');
			part.name = path.Substring(slash + 1);
			if (slash >= 0) part.SetParent(Path(owner.gameObject, path.Substring(0, slash)).transform, false);
		}
	}
}
