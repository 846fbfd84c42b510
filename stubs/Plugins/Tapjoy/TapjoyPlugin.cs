// Stand-in for the legacy Tapjoy plugin TapjoyPlugin: connects at once and keeps a tap-point balance the host can fill; answers go to the callback object by SendMessage.
using UnityEngine;

public static class TapjoyPlugin
{
	// Tap points the user has earned on the offerwall and not yet spent.
	public static int TapPoints;

	private static string handlerName;

	private static void Answer(string method, string message)
	{
		GameObject handler = handlerName == null ? null : GameObject.Find(handlerName);
		if (handler != null)
			handler.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
	}

	public static void SetCallbackHandler(string gameObjectName)
	{
		handlerName = gameObjectName;
	}

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		Debug.Log("Tapjoy: connected as " + appId);
		Answer("TapjoyConnectSuccess", appId);
	}

	public static void ShowOffers()
	{
		Debug.Log("Tapjoy: offerwall shown");
	}

	public static void GetTapPoints()
	{
		Answer("TapPointsLoaded", TapPoints.ToString());
	}

	public static int QueryTapPoints()
	{
		return TapPoints;
	}

	public static void SpendTapPoints(int points)
	{
		if (points <= 0 || points > TapPoints)
		{
			Answer("TapPointsSpendError", "cannot spend " + points + " of " + TapPoints);
			return;
		}
		TapPoints -= points;
		Debug.Log("Tapjoy: spent " + points + " tap points");
		Answer("TapPointsSpent", TapPoints.ToString());
	}
}
