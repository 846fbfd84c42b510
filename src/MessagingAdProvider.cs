/*
 * Game-over ad provider that shows a pending in-app message for the current placement through
 * FLIPUnityBinding. RunAd sets the status to Running and starts RunMessaging, which for the launch
 * placement first waits up to the timeout for a message or a service reply, then validates and
 * shows it. FLIPCallbacks events settle the status: a show failure sets Failed and a close sets
 * Success. The timeout comes from the "MessagingTimeout" setting and is reread on settings
 * changes.
 */
using UnityEngine;
using System.Collections;

public class MessagingAdProvider : GameOverAdProvider {

	const float DEFAULT_TIMEOUT = 3.0f;

	public const string LAUNCH_PLACEMENT = "launch";
	public const string GAME_OVER_PLACEMENT = "game_over";

	AdStatus currentStatus;
	/// <summary>
	/// Set by MessagingServiceFinished, so the launch wait can end before the timeout even when no
	/// message arrived.
	/// </summary>
	bool serviceResponded;

	float timeout = DEFAULT_TIMEOUT;
	string placement = LAUNCH_PLACEMENT;

	void Start() {
		FetchSettings.SettingsChangedEvent += SettingsChanged;
		timeout = FetchSettings.GetInstance.GetSetting<float>(DEFAULT_TIMEOUT, "MessagingTimeout");
		FLIPCallbacks.MessageShown += MessageShown;
		FLIPCallbacks.MessageShowFailure += MessageShowFailure;
		FLIPCallbacks.MessageClosed += MessageClosed;
		FLIPCallbacks.MessagingServiceFinished += MessagingServiceFinished;
	}

	void OnDestroy() {
		FetchSettings.SettingsChangedEvent -= SettingsChanged;
		FLIPCallbacks.MessageShown -= MessageShown;
		FLIPCallbacks.MessageShowFailure -= MessageShowFailure;
		FLIPCallbacks.MessageClosed -= MessageClosed;
		FLIPCallbacks.MessagingServiceFinished -= MessagingServiceFinished;
	}

	public string Placement {
		get { return this.placement; }
		set { this.placement = value; }
	}

	public override string GetAdTag() {
		return "Messaging";
	}

	public override AdStatus GetAdStatus() {
		return this.currentStatus;
	}

	public override bool RunAd() {
		currentStatus = AdStatus.Running;
		serviceResponded = false;
		StartCoroutine("RunMessaging");
		return true;
	}

	void SettingsChanged() {
		timeout = FetchSettings.GetInstance.GetSetting<float>(DEFAULT_TIMEOUT, "MessagingTimeout");
	}

	void MessagingServiceFinished(bool hasMessage, bool error, string receivedPlacement) {
		serviceResponded = true;
	}

	void MessageShown(string placement) {
		if (currentStatus != AdStatus.Running) {
			return;
		}
		
	}
	
	void MessageShowFailure(FLIPCallbacks.MessageShowFailureReason reason) {
		// Callbacks are ignored unless a run is in progress, so a late event cannot overwrite a
		// result that is already settled.
		if (currentStatus != AdStatus.Running) {
			return;
		}
		currentStatus = AdStatus.Failed;
	}

	void MessageClosed(bool confirmed) {
		if (currentStatus != AdStatus.Running) {
			return;
		}
		currentStatus = AdStatus.Success;
	}

	IEnumerator RunMessaging() {
		if (placement == LAUNCH_PLACEMENT) {
			float startTime = Time.realtimeSinceStartup;
			// Uses unscaled real time, so with a timeout of 3 the wait lasts about 3 seconds even
			// while the game is paused; Abs keeps the comparison positive.
			while (Mathf.Abs(Time.realtimeSinceStartup - startTime) < timeout) {
				if (FLIPUnityBinding.HasMessage(placement)) {
					break;
				}
				if (serviceResponded) {
					break;
				}
				yield return null;
			}
		} else {
			yield return null;
		}
		// Any placement other than launch skips the wait and only yields a single frame before the
		// message is checked.
		if (ValidateMessage(placement)) {
			FLIPUnityBinding.ShowMessage(placement);
		} else {
			currentStatus = AdStatus.Failed;
			yield break;
		}
		// Keeps the coroutine alive until a callback moves the status off Running.
		while (currentStatus == AdStatus.Running) {
			yield return null;
		}
	}

	bool ValidateMessage(string placement) {
		if (!FLIPUnityBinding.HasMessage(placement)) {
			return false;
		}
		string action = FLIPUnityBinding.GetMessageAppAction();
		if (string.IsNullOrEmpty(action)) {
			Debug.Log ("Some fool has sent a message with no action");
			return false;
		}
		// A "facebook" action is cancelled and rejected once SocialManager reports an earlier
		// connection.
		if (action == "facebook" && SocialManager.instance != null && SocialManager.instance.EverConnectedToFB()) {
			FLIPUnityBinding.CancelMessage(true, false);
			return false;
		}
		// The bundle key is the text after the colon, so "bundle:starter" gives "starter". An
		// owned bundle that cannot be bought twice is cancelled instead of shown.
		if (action.StartsWith("bundle") || action.StartsWith("bundle_notrack")) {
			int colon = action.IndexOf(':');
			if (colon < action.Length - 1) {
				string bundleKey = action.Substring(colon + 1);
				ProductBundle bundle = StoreManager.instance.GetBundleForKey(bundleKey);
				if (bundle != null && !bundle.canBuyMultiple && InventoryManager.instance && InventoryManager.instance.OwnsItem(bundle.productKey)) {
					Debug.Log ("Not showing already owned bundle: " + bundle.productKey);
					FLIPUnityBinding.CancelMessage(true, true);
					return false;
				}
			}
		}
		return true;
	}
}
