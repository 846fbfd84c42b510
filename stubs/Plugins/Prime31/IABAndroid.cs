// Stand-in for Prime31's Google Play billing plugin IABAndroid: billing is up, and every purchase is cancelled unless a test sets TestPays.
using System;
using UnityEngine;

public static class IABAndroid
{
	// Only a test's own code sets this: while false every purchase ends as cancelled by the user.
	public static bool TestPays;

	private const string TestProduct = "android.test.purchased";

	public static void init(string publicKey)
	{
		Debug.Log("IABAndroid: billing service started");
		IABAndroidManager.RaiseBillingSupported(true);
	}

	public static void stopBillingService()
	{
		Debug.Log("IABAndroid: billing service stopped");
	}

	public static void testPurchaseProduct()
	{
		purchaseProduct(TestProduct);
	}

	public static void purchaseProduct(string productId)
	{
		if (!TestPays)
		{
			Debug.Log("IABAndroid: purchase of " + productId + " cancelled by the user");
			IABAndroidManager.RaisePurchaseCancelled(productId);
			return;
		}
		string orderId = Guid.NewGuid().ToString("N");
		string signedData = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0}";
		Debug.Log("IABAndroid: purchased " + productId);
		IABAndroidManager.RaisePurchaseSucceeded(productId);
		IABAndroidManager.RaisePurchaseSignatureVerified(signedData, Convert.ToBase64String(Guid.NewGuid().ToByteArray()));
	}
}
