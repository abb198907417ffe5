// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing store that answers unpaid. Initialize reports the
// products that the builder named, none owned; InitiatePurchase answers OnPurchaseFailed. Only a test's own call
// (UnityPurchasing.ApproveNextPurchase) makes the next purchase complete, with a receipt that carries a
// purchaseToken; the project's own server verification still decides. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
	public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(string price) { localizedPriceString = price; }
		public string localizedPriceString { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, string receipt)
		{
			this.definition = definition;
			// Every product reports the same price, storePrice, unlike Unity IAP, where each price
			// comes from the platform store.
			metadata = new ProductMetadata(UnityPurchasing.storePrice);
			this.receipt = receipt;
			if (receipt != null) transactionID = "transaction-" + definition.id;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; internal set; }
		public string transactionID { get; private set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; private set; }

		public Product WithStoreSpecificID(string id)
		{
			foreach (Product p in all)
			{
				if (p.definition.storeSpecificId == id) return p;
			}
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; private set; }
	}

	/// <summary>The receipt that the store hands over: Payload holds a UnityChannelPurchaseReceipt as JSON.</summary>
	[Serializable]
	public class UnifiedReceipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}

	[Serializable]
	public class UnityChannelPurchaseReceipt
	{
		public string json;
		public string signature;
	}

	public static class UnityPurchasing
	{
		/// <summary>The price that the store reports for every product.</summary>
		public static string storePrice = "$0.01";
		/// <summary>When set, initialization fails with this reason.</summary>
		public static InitializationFailureReason? initializationFailure;
		static bool approveNext;
		static Dictionary<string, string> owned = new Dictionary<string, string>();

		/// <summary>A test's own call: the next purchase completes instead of failing. It is used up at once.</summary>
		public static void ApproveNextPurchase() { approveNext = true; }

		/// <summary>Forgets what the store has sold and the test settings.</summary>
		public static void ResetStore()
		{
			approveNext = false;
			owned.Clear();
			initializationFailure = null;
			storePrice = "$0.01";
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (initializationFailure.HasValue)
			{
				listener.OnInitializeFailed(initializationFailure.Value);
				return;
			}
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.products)
			{
				string receipt;
				owned.TryGetValue(d.id, out receipt);
				products.Add(new Product(d, receipt));
			}
			Store store = new Store(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			IStoreListener listener;
			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(string productId)
			{
				Product p = products.WithStoreSpecificID(productId);
				// A purchase that ApproveNextPurchase did not approve ends in OnPurchaseFailed
				// with PaymentDeclined, and an unknown id passes a null product, unlike Unity IAP,
				// where the platform store takes the payment.
				if (p == null || !approveNext)
				{
					Debug.Log("Store: purchase of " + productId + " not paid");
					listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				approveNext = false;
				string token = Guid.NewGuid().ToString("N");
				string inner = "{\"orderId\":\"order-" + token + "\",\"productId\":\"" + productId + "\",\"purchaseToken\":\"" + token + "\"}";
				string payload = "{\"json\":" + Quote(inner) + ",\"signature\":\"signature-" + token + "\"}";
				// Only receipt changes here; transactionID keeps what construction gave it, null
				// for a product not owned at initialization, unlike Unity IAP, which sets it on
				// purchase.
				p.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"order-" + token + "\",\"Payload\":" + Quote(payload) + "}";
				if (p.definition.type != ProductType.Consumable) owned[productId] = p.receipt;
				// The returned PurchaseProcessingResult is ignored, so Pending does not keep the
				// purchase open, unlike Unity IAP, which holds it until ConfirmPendingPurchase.
				listener.ProcessPurchase(new PurchaseEventArgs(p));
			}

			static string Quote(string s) { return System.Text.Json.JsonSerializer.Serialize(s); }

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

			public void RestoreTransactions(Action<bool> callback)
			{
				foreach (Product p in products.all)
				{
					if (p.receipt != null) listener.ProcessPurchase(new PurchaseEventArgs(p));
				}
				if (callback != null) callback(true);
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	/// <summary>Imported by the project, never called: it makes the namespace exist.</summary>
	public interface IPurchaseReceipt { }
}
