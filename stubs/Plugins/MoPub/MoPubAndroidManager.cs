// Stand-in for the MoPub Android plugin's event component MoPubAndroidManager.
using System;
using UnityEngine;

public class MoPubAndroidManager : MonoBehaviour
{
	public static event Action onAdLoadedEvent;

	internal static void RaiseAdLoaded()
	{
		if (onAdLoadedEvent != null)
			onAdLoadedEvent();
	}
}
