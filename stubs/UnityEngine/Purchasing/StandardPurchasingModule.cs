// Stand-in for Unity IAP's StandardPurchasingModule: the in-process store; purchases are cancelled unless a test sets TestPays.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule
	{
		// Only a test's own code sets this: while false every purchase ends as cancelled by the user.
		public static bool TestPays;

		// Price per product id; a product not listed costs 0.99.
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

		private static StandardPurchasingModule s_Instance;

		public static StandardPurchasingModule Instance()
		{
			if (s_Instance == null)
				s_Instance = new StandardPurchasingModule();
			return s_Instance;
		}

		internal static string StoreName
		{
			get
			{
				RuntimePlatform p = Application.platform;
				return p == RuntimePlatform.IPhonePlayer || p == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
			}
		}

		internal static ProductMetadata MetadataFor(ProductDefinition def)
		{
			decimal price;
			if (!Prices.TryGetValue(def.id, out price))
				price = 0.99m;
			return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture));
		}
	}
}
