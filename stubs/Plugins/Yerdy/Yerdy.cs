// Stand-in for the Yerdy analytics/currency SDK: prints what it would report, keeps the premium-user flag and the pull messages the host fills.
using System.Collections.Generic;
using UnityEngine;

public static class Yerdy
{
	// Yerdy's server marks a user premium after real-money purchases; here the host or a test sets it.
	public static bool PremiumUser;
	// Pull messages waiting on Yerdy's server, by placement, in the order they are shown, each with the rewards (currency -> amount) it grants.
	public static readonly Dictionary<string, List<Dictionary<string, int>>> Messages = new Dictionary<string, List<Dictionary<string, int>>>();

	public static bool IsPremiumUser()
	{
		return PremiumUser;
	}

	public static bool IsMessageAvailable(string placement)
	{
		List<Dictionary<string, int>> waiting;
		return Messages.TryGetValue(placement, out waiting) && waiting.Count > 0;
	}

	// The message is shown and the player takes it at once: its rewards are granted, then it is dismissed.
	public static bool ShowMessage(string placement)
	{
		if (!IsMessageAvailable(placement))
			return false;
		Dictionary<string, int> rewards = Messages[placement][0];
		Messages[placement].RemoveAt(0);
		Debug.Log("Yerdy: message shown at " + placement);
		if (rewards.Count > 0)
			YerdyCallbacks.RaiseRewards(rewards);
		YerdyCallbacks.RaiseDidDismissMessage(placement);
		return true;
	}

	public static void SetUserAsPreYerdy(Dictionary<string, int> currencies)
	{
		foreach (KeyValuePair<string, int> c in currencies)
			Debug.Log("Yerdy: pre-Yerdy user with " + c.Value + " " + c.Key);
	}

	public static void EarnedCurrency(string currency, int amount)
	{
		Debug.Log("Yerdy: earned " + amount + " " + currency);
	}

	public static void PurchasedItem(string item, string currency, int amount, bool onSale)
	{
		Debug.Log("Yerdy: purchased " + item + " for " + amount + " " + currency + (onSale ? " (on sale)" : ""));
	}

	public static void StartPlayerProgression(string category, string milestone)
	{
		Debug.Log("Yerdy: progression " + category + " started at " + milestone);
	}

	public static void LogPlayerProgression(string category, string milestone)
	{
		Debug.Log("Yerdy: progression " + category + " reached " + milestone);
	}
}
