// Stand-in for the FLIP SDK's FLIPUnityBinding: launch service (at start and each resume) and server messages (placement -> app action) that the host fills; answers arrive a frame later, a fetched message is shown at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FLIPUnityBinding
{
	// Messages waiting on the server, by placement; the value is the message's app action (e.g. "coins:100").
	public static readonly Dictionary<string, string> Messages = new Dictionary<string, string>();
	// The A/B test tag the server put this user in; null when in none.
	public static string ABTag;

	private static string currentPlacement;
	private static Native native;

	// The native plugin answers through the player loop: its callbacks reach the game on a later frame.
	private class Native : MonoBehaviour
	{
		public readonly Queue<Action> replies = new Queue<Action>();

		void Update()
		{
			while (replies.Count > 0)
				replies.Dequeue()();
		}

		// A return to the app is a new launch for the SDK.
		void OnApplicationPause(bool paused)
		{
			if (!paused)
				Reply(Launch);
		}
	}

	private static void Reply(Action reply)
	{
		if (native == null)
		{
			GameObject go = new GameObject("FLIPNative");
			UnityEngine.Object.DontDestroyOnLoad(go);
			native = go.AddComponent<Native>();
		}
		native.replies.Enqueue(reply);
	}

	private static void Launch()
	{
		Debug.Log("FLIP: launch registered");
		FLIPCallbacks.RaiseLaunchServiceFinished(true);
	}

	public static void Start()
	{
		Reply(Launch);
	}

	// The first waiting message is fetched; the SDK shows it as soon as it arrives.
	public static void FetchMessage()
	{
		Reply(delegate
		{
			string placement = null;
			foreach (string p in Messages.Keys)
			{
				placement = p;
				break;
			}
			Debug.Log("FLIP: fetched messages, " + Messages.Count + " waiting");
			FLIPCallbacks.RaiseMessagingServiceFinished(placement != null, false, placement);
			if (placement != null)
				ShowMessage(placement);
		});
	}

	public static bool HasMessage(string placement)
	{
		if (!Messages.ContainsKey(placement))
			return false;
		currentPlacement = placement;
		return true;
	}

	public static string GetMessageAppAction()
	{
		string action;
		return currentPlacement != null && Messages.TryGetValue(currentPlacement, out action) ? action : null;
	}

	// The message is shown and the user takes its action at once: shown, action, closed (confirmed).
	public static void ShowMessage(string placement)
	{
		string action;
		if (!Messages.TryGetValue(placement, out action))
		{
			FLIPCallbacks.RaiseMessageShowFailure(FLIPCallbacks.MessageShowFailureReason.NoMessage);
			return;
		}
		Messages.Remove(placement);
		currentPlacement = null;
		Debug.Log("FLIP: showing message at " + placement + " with action " + action);
		FLIPCallbacks.RaiseMessageShown(placement);
		FLIPCallbacks.RaiseMessageAction(action);
		FLIPCallbacks.RaiseMessageClosed(true);
	}

	public static void CancelMessage(bool cancel, bool report)
	{
		if (currentPlacement == null)
			return;
		Debug.Log("FLIP: message at " + currentPlacement + " cancelled" + (report ? " and reported" : ""));
		Messages.Remove(currentPlacement);
		currentPlacement = null;
	}

	public static bool InABTest()
	{
		return !string.IsNullOrEmpty(ABTag);
	}

	public static string GetABTag()
	{
		return ABTag;
	}

	public static void ReportMessageActionOutcome(bool success)
	{
		Debug.Log("FLIP: message action " + (success ? "succeeded" : "failed"));
	}
}
