// Stand-in for the Yerdy SDK's YerdyCallbacks: the reward (currency name -> amount) and message-dismissed events the SDK raises.
using System;
using System.Collections.Generic;

public static class YerdyCallbacks
{
	public static event Action<Dictionary<string, int>> HandleRewards;
	public static event Action<string> DidDismissMessage;

	internal static void RaiseRewards(Dictionary<string, int> rewards)
	{
		if (HandleRewards != null)
			HandleRewards(rewards);
	}

	internal static void RaiseDidDismissMessage(string placement)
	{
		if (DidDismissMessage != null)
			DidDismissMessage(placement);
	}
}
