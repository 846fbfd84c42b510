// Stand-in for Unity IAP's UnityPurchasing entry point and its store controller (in-memory store, answers unpaid by default).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				Debug.Log("UnityIAP: initialize failed, no products");
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			List<Product> products = new List<Product>();
			foreach (ProductDefinition def in builder.products)
				products.Add(new Product(def, StandardPurchasingModule.MetadataFor(def)));
			Debug.Log("UnityIAP: initialized " + StandardPurchasingModule.StoreName + " with " + products.Count + " products");
			StoreController controller = new StoreController(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
		}
	}

	internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		internal StoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(Product product)
		{
			if (product == null)
			{
				Debug.Log("UnityIAP: purchase failed, product unavailable");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!StandardPurchasingModule.TestPays)
			{
				Debug.Log("UnityIAP: purchase of " + product.definition.storeSpecificId + " cancelled by the user");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
				return;
			}
			product.owned = true;
			Debug.Log("UnityIAP: purchased " + product.definition.storeSpecificId + " for " + product.metadata.localizedPriceString);
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		// Replays every owned non-consumable, as the store does on a restore.
		public void RestoreTransactions(Action<bool> callback)
		{
			foreach (Product p in products.list)
			{
				if (p.owned && p.definition.type != ProductType.Consumable)
					listener.ProcessPurchase(new PurchaseEventArgs(p));
			}
			Debug.Log("UnityIAP: restore finished");
			if (callback != null)
				callback(true);
		}
	}
}
