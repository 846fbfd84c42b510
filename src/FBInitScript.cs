/*
 * Starts Facebook SDK initialization on Awake unless a static flag shows an earlier initialization
 * already finished.
 */
using UnityEngine;
using Facebook.Unity;

public class FBInitScript : MonoBehaviour
{
	public static bool isInited = false;

	void Awake ()
	{
		if (isInited) {
			return;
		}
		Debug.Log("FBInitScript.InitFB()");
		FB.Init(InitFinished);
	}

	void InitFinished()
	{
		Debug.Log("[FBInitScript] - InitFinished, logged in: " + FB.IsLoggedIn);
		isInited = true;

	}

}
