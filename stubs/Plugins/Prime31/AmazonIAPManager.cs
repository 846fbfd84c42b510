// Stand-in for Prime31's AmazonIAPManager: the events the Amazon plugin raises.
using System;
using System.Collections.Generic;

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;

	internal static void RaiseSdkAvailable(bool isTestMode)
	{
		if (onSdkAvailableEvent != null)
			onSdkAvailableEvent(isTestMode);
	}

	internal static void RaiseItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> items)
	{
		if (itemDataRequestFinishedEvent != null)
			itemDataRequestFinishedEvent(unavailableSkus, items);
	}

	internal static void RaiseGetUserIdResponse(string userId)
	{
		if (onGetUserIdResponseEvent != null)
			onGetUserIdResponseEvent(userId);
	}

	internal static void RaisePurchaseFailed(string reason)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(reason);
	}

	internal static void RaisePurchaseSuccessful(AmazonReceipt receipt)
	{
		if (purchaseSuccessfulEvent != null)
			purchaseSuccessfulEvent(receipt);
	}
}
