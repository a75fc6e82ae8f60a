// Stand-in for Unity IAP (UnityEngine.Purchasing): the products configured by the game, and a store that
// answers unpaid: every purchase fails (PaymentDeclined) unless a test sets StandInStore.Pays. No network.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { ProductUnavailable, UserCancelled, PaymentDeclined }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	/// <summary>Test hooks of the stand-in store.</summary>
	public static class StandInStore
	{
		/// <summary>False: every purchase is declined. A test sets it true to have purchases paid.</summary>
		public static bool Pays;
		/// <summary>Prices by product id; a product without one shows an empty price.</summary>
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly List<KeyValuePair<string, string>> mIds = new List<KeyValuePair<string, string>>();
		public void Add(string id, params string[] stores) { foreach (string store in stores) mIds.Add(new KeyValuePair<string, string>(store, id)); }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return mIds.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> mProducts = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// The product type and the store IDs are dropped here; the real builder keeps them
			// with the product.
			mProducts.Add(new ProductDefinition(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id) { this.id = id; }
		public string id { get; private set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; private set; }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; private set; }
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Here the listener is called back before Initialize returns; real Unity IAP answers
			// later, from the store.
			if (builder.mProducts.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			Controller controller = new Controller(listener, builder.mProducts);
			listener.OnInitialized(controller, controller);
		}

		class Controller : IStoreController, IExtensionProvider
		{
			readonly IStoreListener mListener;
			int mTransactions;

			public Controller(IStoreListener listener, List<ProductDefinition> definitions)
			{
				mListener = listener;
				products = new ProductCollection(definitions.Select(d => {
					decimal price;
					bool priced = StandInStore.Prices.TryGetValue(d.id, out price);
					return new Product(d, new ProductMetadata { localizedPrice = price, localizedPriceString = priced ? "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : string.Empty });
				}).ToArray());
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(string productId)
			{
				Product product = products.all.FirstOrDefault(p => p.definition.id == productId);
				if (product == null) { mListener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
				if (!StandInStore.Pays) { mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
				product.receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string> {
					{ "Store", "StandInStore" }, { "TransactionID", "StandInStore." + (++mTransactions) }, { "Payload", productId } });
				// The value ProcessPurchase returns is ignored, so a Pending result is never
				// delivered again; real Unity IAP redelivers a pending purchase until it is
				// confirmed.
				mListener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}
