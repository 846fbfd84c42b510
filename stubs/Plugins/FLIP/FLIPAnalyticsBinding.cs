// Stand-in for the FLIP SDK's FLIPAnalyticsBinding: prints the purchases it would report.
using UnityEngine;

public static class FLIPAnalyticsBinding
{
	public static void ItemPurchased()
	{
		Debug.Log("FLIP: item purchased");
	}

	public static void ReportVirtualPurchase(string itemName, FLIPCurrencyValues price)
	{
		Debug.Log("FLIP: virtual purchase " + itemName + " for " + price);
	}

	public static void ReportAmazonPurchase(FLIPCurrencyValues currency, string productId, string productValue, string receipt, string user, bool isSandboxed)
	{
		Debug.Log("FLIP: Amazon purchase " + productId + " (" + productValue + ") by " + user + " giving " + currency + (isSandboxed ? " [sandbox]" : ""));
	}

	public static void ReportGooglePurchase(FLIPCurrencyValues currency, string productId, string productValue, string signedData, string signature, bool isSandboxed)
	{
		Debug.Log("FLIP: Google purchase " + productId + " (" + productValue + ") giving " + currency + (isSandboxed ? " [sandbox]" : ""));
	}

	public static void ClearApp()
	{
		Debug.Log("FLIP: app data cleared");
	}
}
