// Stand-in for Prime31's Amazon in-app purchasing plugin AmazonIAP: a sandbox store; every purchase fails unless a test sets TestPays.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class AmazonIAP
{
	// Only a test's own code sets this: while false every purchase ends as failed (cancelled).
	public static bool TestPays;

	// Price per sku; a sku not listed costs 0.99.
	public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

	private static bool available;

	// The SDK reports itself available (in sandbox mode) before it answers the first request.
	private static void Connect()
	{
		if (available)
			return;
		available = true;
		Debug.Log("AmazonIAP: sdk available (sandbox)");
		AmazonIAPManager.RaiseSdkAvailable(true);
	}

	public static void initiateItemDataRequest(string[] skus)
	{
		Connect();
		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in skus)
		{
			decimal price;
			if (!Prices.TryGetValue(sku, out price))
				price = 0.99m;
			items.Add(new AmazonItem(sku, price.ToString("0.00", CultureInfo.InvariantCulture)));
		}
		AmazonIAPManager.RaiseItemDataRequestFinished(new List<string>(), items);
	}

	public static void initiateGetUserIdRequest()
	{
		Connect();
		AmazonIAPManager.RaiseGetUserIdResponse("sandbox-" + Environment.UserName);
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Connect();
		if (!TestPays)
		{
			Debug.Log("AmazonIAP: purchase of " + sku + " cancelled by the user");
			AmazonIAPManager.RaisePurchaseFailed("purchase of " + sku + " cancelled");
			return;
		}
		Debug.Log("AmazonIAP: purchased " + sku);
		AmazonIAPManager.RaisePurchaseSuccessful(new AmazonReceipt(sku, Guid.NewGuid().ToString("N")));
	}
}
