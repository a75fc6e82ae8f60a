/*
 * Wraps Unity IAP for the game's currency and special packs. The constructor registers five
 * consumable products with per-store IDs and starts asynchronous initialization; OnInitialized
 * then supplies the store controller that purchases and price lookups rely on. A purchase request
 * turns a pack into a product ID, stores an AsyncToken plus the location and level for analytics,
 * and asks the store to buy. The store later calls ProcessPurchase, which succeeds the token,
 * credits currency, logs revenue and clears the token, or OnPurchaseFailed, which fails the token
 * with a reason.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using LansaLix;
using UnityEngine.Analytics;
using LansaLix.FileSystem;

namespace LansaLix.IAP
{
    /// <summary>
    /// Maps the JSON fields of a store receipt so LogPurchase can pass the inner receipt text and
    /// signature to Unity Analytics.
    /// </summary>
    public class AndroidReceiptUnibill
    {
        [Newtonsoft.Json.JsonProperty("json")]
        public string Receipt { get; set; }

        [Newtonsoft.Json.JsonProperty("developerPayload")]
        public string DeveloperPayload { get; set; }

        [Newtonsoft.Json.JsonProperty("signature")]
        public string Signature { get; set; }
    }

    /// <summary>
    /// This is the main class for handling in-app purchases.
    /// </summary>
    public class IAP : IStoreListener
    {
        /// <summary>
        /// Values used as failure payloads of purchase tokens; OnPurchaseFailed sends
        /// PurchaseAppStoreError for any store failure other than cancellation.
        /// </summary>
        public enum IAPError
        {
            None,
            PurchaseAppStoreError,
            PurchaseTimedOut,
            PurchaseReceiptInvalid
        };

        /// <summary>
        /// Set true by OnInitialized and false by OnInitializeFailed; purchases and price lookups
        /// need it true, since the store controller exists only after OnInitialized.
        /// </summary>
        public bool WasInitializedSuccessfully { get; private set; }

        /// <summary>
        /// Token for the most recent InitiatePurchase only; ProcessPurchase and OnPurchaseFailed
        /// resolve it once and then set it to null.
        /// </summary>
        private AsyncToken<bool> _curPurchaseToken;

        /// <summary>
        /// Context of the latest purchase request, read by LogPurchase for analytics; it is not
        /// reset after the purchase finishes.
        /// </summary>
        private string _curPurchaseLocation;
        private int _curPurchaseLevelIndex;

        //--------------------------------------------------------------------------
        private IStoreController _storeController;
        private IExtensionProvider _extensionProvider;

        //--------------------------------------------------------------------------
        public IAP()
        {
            WasInitializedSuccessfully = false;

            // This code initializes our product catalog
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Each product keeps its base ID on Google Play and an _ios-suffixed ID on the Apple
            // App Store; the base ID is the one the rest of the code compares and looks up.
            builder.AddProduct("com.lansalix.matchquest.currency_small", ProductType.Consumable, new IDs()
                                                             {
                                                                 {"com.lansalix.matchquest.currency_small", GooglePlay.Name},
															     {"com.lansalix.matchquest.currency_small_ios", AppleAppStore.Name}
                                                             });
            
            builder.AddProduct("com.lansalix.matchquest.currency_medium", ProductType.Consumable, new IDs()
                                                             {
                                                                 {"com.lansalix.matchquest.currency_medium", GooglePlay.Name},
                                                                 {"com.lansalix.matchquest.currency_medium_ios", AppleAppStore.Name}
                                                             });
            builder.AddProduct("com.lansalix.matchquest.currency_large", ProductType.Consumable, new IDs()
                                                             {
                                                                 {"com.lansalix.matchquest.currency_large", GooglePlay.Name},
                                                                 {"com.lansalix.matchquest.currency_large_ios", AppleAppStore.Name}
                                                             });
            builder.AddProduct("com.lansalix.matchquest.currency_majestic", ProductType.Consumable, new IDs()
                                                             {
                                                                 {"com.lansalix.matchquest.currency_majestic", GooglePlay.Name},
                                                                 {"com.lansalix.matchquest.currency_majestic_ios", AppleAppStore.Name}
                                                             });
            builder.AddProduct("com.lansalix.matchquest.pack_intro", ProductType.Consumable, new IDs()
                                                             {
                                                                 {"com.lansalix.matchquest.pack_intro", GooglePlay.Name},
                                                                 {"com.lansalix.matchquest.pack_intro_ios", AppleAppStore.Name}
															 });

            // call initialize with this instance and the catalog
            UnityPurchasing.Initialize(this, builder);
        }
        
        #region Pack Purchasing
        
        //--------------------------------------------------------------------------
        public IAsyncToken<bool> PurchaseCoinPack(CurrencyTuningData.CurrencyPackSize size, string purchaseLocation, int purchaseLevelIndex)
        {
            // Missing tuning data or size None returns a token that has already failed, and no
            // store purchase starts.
            var packData = AppConfig.Instance.DataManager.CurrencyData.GetCurrencyPackTuningData(size);

            if(packData != null && packData.Size != CurrencyTuningData.CurrencyPackSize.None)
            {
                return InitiatePurchase(packData.ProductId, purchaseLocation, purchaseLevelIndex);
            }
            
            var token = new AsyncToken<bool>();
            token.Fail("Could not find currency pack.");
            
            return token;
        }

        //--------------------------------------------------------------------------
        public IAsyncToken<bool> PurchaseSpecialPack(string specialPackId, string purchaseLocation, int purchaseLevelIndex)
        {
            // The special pack ID is a tuning-bag key whose string value is the store product ID;
            // a null value returns a failed token.
            string productId = AppConfig.Instance.DataManager.TuningBag.GetString(specialPackId);

            if(productId != null)
            {
                return InitiatePurchase(productId, purchaseLocation, purchaseLevelIndex);
            }

            var token = new AsyncToken<bool>();
            token.Fail("Could not find currency pack.");
			
			return token;
        }

        //--------------------------------------------------------------------------
        public string GetCurrencyPackCost(CurrencyTuningData.CurrencyPackSize size)
        {
            // Scans the initialized store catalog for the pack's product ID and returns its
            // localized price text, or an empty string when the size is None or no product
            // matches.
            var packData = AppConfig.Instance.DataManager.CurrencyData.GetCurrencyPackTuningData(size);

            if(packData.Size != CurrencyTuningData.CurrencyPackSize.None)
            {
                foreach(Product product in _storeController.products.all)
                {
                    if(product.definition.id == packData.ProductId)
                    {
                        return product.metadata.localizedPriceString;
                    }
                }
            }
            
            return string.Empty;
        }

        public decimal GetCurrencyPackCostDecimal(CurrencyTuningData.CurrencyPackSize size)
        {
            // Same lookup as GetCurrencyPackCost, but returns the numeric localized price, or 0
            // when nothing matches.
            var packData = AppConfig.Instance.DataManager.CurrencyData.GetCurrencyPackTuningData(size);

            if (packData.Size != CurrencyTuningData.CurrencyPackSize.None)
            {
                foreach (Product product in _storeController.products.all)
                {
                    if (product.definition.id == packData.ProductId)
                    {
                        return product.metadata.localizedPrice;
                    }
                }
            }

            return new decimal(0);
        }
        
        #endregion Pack Purchasing

        private IAsyncToken<bool> InitiatePurchase(string productId, string purchaseLocation, int purchaseLevelIndex)
        {
            // The token and analytics context are stored before the store call, because the store
            // answers through ProcessPurchase or OnPurchaseFailed, which read these fields; a
            // newer call replaces them.
            var token = new AsyncToken<bool>();
            _curPurchaseToken = token;
            _curPurchaseLocation = purchaseLocation;
            _curPurchaseLevelIndex = purchaseLevelIndex;

            _storeController.InitiatePurchase(productId);
            AppConfig.Instance.DataManager.SocialManager.LogInitiatedCheckout(productId);
            
            return token;
        }

        private void RewardPurchase(Product item)
        {
            if (item != null && item.definition.id != null)
            {
                var purchasedId = item.definition.id.ToLower();
                var packData = AppConfig.Instance.DataManager.CurrencyData.GetCurrencyPackTuningData(purchasedId);
                
                // Only packs with a positive Amount credit currency; the value credited is
                // TotalPackAmount, and the player is flagged as a payer and saved at once so the
                // reward persists.
                if(packData.Amount > 0)
                {
                    AppConfig.Instance.DataManager.LocalPlayerData.IsPayer = true;
                    AppConfig.Instance.DataManager.LocalPlayerData.AddCurrency(packData.TotalPackAmount);
                    AppConfig.Instance.DataManager.SaveLocalPlayer(false);
                }
            }
        }

        //--------------------------------------------------------------------------
        private void LogPurchase(Product item)
        {
            if (item != null && item.definition.id != null)
            {
                // A missing location is logged as the text "null", so the analytics dictionary
                // never holds a null value.
                string locationString = (_curPurchaseLocation == null) ? "null" : _curPurchaseLocation;
                AppConfig.Instance.Analytics.LogEvent("Monetization_InAppPurchaseSuccessful", new Dictionary<string, object> {{"ProductId", item.definition.id}, {"Location",locationString}, {"Level_Number", _curPurchaseLevelIndex.ToString()}});

                var purchasedId = item.definition.id.ToLower();
                var packData = AppConfig.Instance.DataManager.CurrencyData.GetCurrencyPackTuningData(purchasedId);
                
                decimal revenue = new decimal(0);
                // Revenue is a fixed USD figure per pack size, not the store's localized price;
                // e.g. a Medium pack reports 9.99, and any size not listed reports 0.
                switch (packData.Size)
                { 
                    case CurrencyTuningData.CurrencyPackSize.Small:
                        revenue = new decimal(2.99);
                        break;
                    case CurrencyTuningData.CurrencyPackSize.Medium:
                        revenue = new decimal(9.99);
                        break;
                    case CurrencyTuningData.CurrencyPackSize.Big:
                        revenue = new decimal(19.99);
                        break;
                    case CurrencyTuningData.CurrencyPackSize.Majestic:
                        revenue = new decimal(34.99);
                        break;
                    case CurrencyTuningData.CurrencyPackSize.Intro:
                        revenue = new decimal(4.99);
                        break;
                }

                // Receipt parsing or the analytics call may throw; the empty catch skips only the
                // transaction record, so the social purchase log below still runs.
                try
                {
                    AndroidReceiptUnibill receiptWrapper = Newtonsoft.Json.JsonConvert.DeserializeObject<AndroidReceiptUnibill>(item.receipt);
                    UnityEngine.Analytics.Analytics.Transaction(item.definition.id, revenue, "USD", receiptWrapper.Receipt, receiptWrapper.Signature);
                }
                catch{}

                AppConfig.Instance.DataManager.SocialManager.LogPurchase((float)revenue, item.definition.id);
            }
        }

        //--------------------------------------------------------------------------
        #region IStoreListener
        //--------------------------------------------------------------------------
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            WasInitializedSuccessfully = true;

            // Overall Purchasing system, configured with products for this application.
            _storeController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            _extensionProvider = extensions;
        }

        //--------------------------------------------------------------------------
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            WasInitializedSuccessfully = false;
        }

        //--------------------------------------------------------------------------
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            //purchase succeed!
            if(_curPurchaseToken != null)
            {
                // The token is resolved first when present; reward and logging run even without
                // one, so a purchase delivered without a request in this session is still
                // credited.
                _curPurchaseToken.Succeed(true);
            }
            RewardPurchase(e.purchasedProduct);
            LogPurchase(e.purchasedProduct);
            
            _curPurchaseToken = null;
            // Complete tells Unity IAP the purchase is finished, so this consumable is not handed
            // to ProcessPurchase again.
            return PurchaseProcessingResult.Complete;
        }

        //--------------------------------------------------------------------------
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if(_curPurchaseToken != null)
            {
                // User cancellation fails the token with false and any other reason with
                // IAPError.PurchaseAppStoreError, so callers can tell the two apart by the failure
                // value.
                if (p == PurchaseFailureReason.UserCancelled)
                {
                    _curPurchaseToken.Fail(false);
                }
                else
                {
                    _curPurchaseToken.Fail(IAPError.PurchaseAppStoreError);
                }
            }
            // Cleared even when no token was pending, so the next purchase starts fresh.
            _curPurchaseToken = null;
        }
        #endregion
    }
}
