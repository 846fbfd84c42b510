// Stand-in for Prime31's IABAndroidManager: the billing events the plugin raises.
using System;

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string, string> purchaseSignatureVerifiedEvent;

	internal static void RaiseBillingSupported(bool supported)
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent(supported);
	}

	internal static void RaisePurchaseSucceeded(string productId)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(productId);
	}

	internal static void RaisePurchaseCancelled(string productId)
	{
		if (purchaseCancelledEvent != null)
			purchaseCancelledEvent(productId);
	}

	internal static void RaisePurchaseSignatureVerified(string signedData, string signature)
	{
		if (purchaseSignatureVerifiedEvent != null)
			purchaseSignatureVerifiedEvent(signedData, signature);
	}
}
