// Stand-in for Unity IAP's ConfigurationBuilder, IDs and store names: the product catalogue the game declares.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		// The store-specific id is the one given for the store this device uses, else the generic id.
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			if (storeIDs != null && storeIDs.ids.ContainsKey(StandardPurchasingModule.StoreName))
				storeId = storeIDs.ids[StandardPurchasingModule.StoreName];
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		internal readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				ids[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return ids.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}
}
