// Stand-in for the Java side of the maker's currency and multi-wall plugins (and the Unity activity handed to them): a wall shown earns the offers' currency, a balance check reports it.
using UnityEngine;

public static class BrinerexCurrencyJava
{
	// What the player earns by doing the wall's offers this run (the host sets it); it reaches the balance once the wall was shown.
	public static int OfferEarnings;

	private static float balance;
	private static string callbackObject;
	private static string callbackMethod;

	public static void Register()
	{
		AndroidJavaObject.Classes["com.unity3d.player.UnityPlayer"] = (o, method, args) =>
			method == "currentActivity" ? new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : null;
		AndroidJavaObject.Classes["com.unity3d.player.UnityPlayerActivity"] = (o, method, args) => null;
		AndroidJavaObject.Classes["com.brinerex.currency.CurrencyManager"] = CurrencyManager;
		AndroidJavaObject.Classes["com.brinerex.unityplugin.multiwall.WallManager"] = WallManager;
	}

	// new CurrencyManager(context, objectName, method, ...): tells objectName.method when the balance checked holds currency.
	private static object CurrencyManager(AndroidJavaObject o, string method, object[] args)
	{
		switch (method)
		{
			case "<init>":
				callbackObject = (string)args[1];
				callbackMethod = (string)args[2];
				return null;
			case "startCheckingForBalanceUpdate":
				GameObject target = balance > 0f ? GameObject.Find(callbackObject) : null;
				if (target != null)
					target.SendMessage(callbackMethod);
				return null;
			case "requestCurrentBalance":
				return balance;
			case "consumeCurrency":
				float amount = (float)args[0];
				if (amount <= 0f || amount > balance)
					return false;
				balance -= amount;
				return true;
		}
		return null;
	}

	// new WallManager(order, udid, context, ...): the wall opens over the game; the offers done there are credited on the server.
	private static object WallManager(AndroidJavaObject o, string method, object[] args)
	{
		if (method == "<init>")
		{
			Debug.Log("Offerwall: shown (" + args[0] + ")");
			balance += OfferEarnings;
			OfferEarnings = 0;
		}
		return null;
	}
}
