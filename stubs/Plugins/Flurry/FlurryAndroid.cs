// Stand-in for Prime31's Flurry Android plugin: prints what it would enable.
using UnityEngine;

public static class FlurryAndroid
{
	public static void enableAppCircle(string intentName)
	{
		Debug.Log("Flurry: AppCircle enabled for " + intentName);
	}
}
