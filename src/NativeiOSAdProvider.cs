/*
 * Configures a native interstitial manager from the "iOSNativeAds" settings under the game-over ad
 * tag "NativeAds". GetProviders builds settings for each provider from the "providers" dictionary
 * and orders them by the "order" list. RefreshProvidersInternal waits until the manager is idle,
 * then either reinitializes it or only updates parameters and order, as RequiresFullRefresh
 * decides. DisableAllBut and EnableAllBut set the "enabled" parameter on every provider except the
 * listed names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using iOSAdLib;

public class NativeiOSAdProvider : GameOverAdProvider {
	
	AdStatus currentStatus;
	List<InterstitialManager.ProviderSettings> currentProviders;

	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy() {
	}
	
	void InterstitialManagerFinished(bool success) {
		currentStatus = success ? AdStatus.Success : AdStatus.Failed;
	}
	
	public override string GetAdTag() {
		return "NativeAds";
	}
	
	public override AdStatus GetAdStatus() {
		return AdStatus.Failed;
	}
	
	public override bool RunAd() {
		return false;
	}
	
	/// <summary>
	/// The blanket change must run first so that the per-name loop can override it for the listed
	/// names.
	/// </summary>
	public void DisableAllBut(List<string> names) {
		InterstitialManager.Instance.SetParameterForAll("enabled", false);
		foreach (string s in names) {
			InterstitialManager.Instance.SetProviderParameter(s, "enabled", true);
		}
	}
	
	public void EnableAllBut(List<string> names) {
		InterstitialManager.Instance.SetParameterForAll("enabled", true);
		foreach (string s in names) {
			InterstitialManager.Instance.SetProviderParameter(s, "enabled", false);
		}
	}
	
	void RefreshProviders() {
		StopCoroutine("RefreshProvidersInternal");
		StartCoroutine("RefreshProvidersInternal");
	}

	IEnumerator RefreshProvidersInternal() {
		// Waits at least one frame, then until the manager stops running, then one more frame
		// before reading settings.
		yield return null;
		while (InterstitialManager.Instance.IsRunning) {
			yield return null;
		}
		yield return null;
		List<InterstitialManager.ProviderSettings> newProviders = GetProviders();
		bool fullRefresh = RequiresFullRefresh(newProviders);
		// A full refresh reinitializes the manager with the new list. Otherwise each parameter is
		// pushed by provider name and the order is reset to the new list's names.
		if (fullRefresh) {
			InterstitialManager.Instance.Initialize(newProviders);
		} else {
			InterstitialManager manager = InterstitialManager.Instance;
			foreach (InterstitialManager.ProviderSettings settings in newProviders) {
				Dictionary<string, object> param = settings.Parameters;
				foreach (KeyValuePair<string, object> kvp in param) {
					manager.SetProviderParameter(settings.Name, kvp.Key, kvp.Value);	
				}
			}
			List<string> order = new List<string>(newProviders.Count);
			foreach (InterstitialManager.ProviderSettings settings in newProviders) {
				order.Add(settings.Name);
			}
			manager.SetOrder(order);
		}
	}

	/// <summary>
	/// Needs a full refresh when the counts differ or any new name is missing from the current set.
	/// The same names in another order only need an order update, so current [A,B] and new [B,A]
	/// gives false.
	/// </summary>
	bool RequiresFullRefresh(List<InterstitialManager.ProviderSettings> newProviders) {
		if (currentProviders.Count != newProviders.Count) {
			return true;
		}
		List<string> currentProvidersStrings = new List<string>();
		foreach (InterstitialManager.ProviderSettings settings in currentProviders) {
			currentProvidersStrings.Add(settings.Name);
		}
		foreach (InterstitialManager.ProviderSettings settings in newProviders) {
			if (!currentProvidersStrings.Contains(settings.Name)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Providers missing from the order list are left out, and order names with no valid entry are
	/// skipped; for example, providers {A,B} with order [B,C] gives [B].
	/// </summary>
	List<InterstitialManager.ProviderSettings> GetProviders() {
		FetchSettings fs = FetchSettings.GetInstance;
		List<string> order = fs.GetListSetting<string>(new List<string>(), "iOSNativeAds", "order");
		Dictionary<string, object> providers = fs.GetSetting<Dictionary<string, object>>(new Dictionary<string, object>(), "iOSNativeAds", "providers");
		Dictionary<string, InterstitialManager.ProviderSettings> unorderedProviders = new Dictionary<string, InterstitialManager.ProviderSettings>();
		foreach (KeyValuePair<string, object> kvp in providers) {
			UtilScript.Log(kvp.Key);
			if (kvp.Value is Dictionary<string, object>) {
				InterstitialManager.ProviderSettings settings  = BuildProviderSetting((Dictionary<string, object>)kvp.Value);
				if (settings != null) {
					settings.Name = kvp.Key;
					// The provider name comes from the dictionary key, not from the entry's
					// contents.
					unorderedProviders[kvp.Key] = settings;
				}
			}
		}
		List<InterstitialManager.ProviderSettings> resultList = new List<InterstitialManager.ProviderSettings>();
		foreach (string s in order) {
			UtilScript.Log(s);
			InterstitialManager.ProviderSettings foundSettings = null;
			if (unorderedProviders.TryGetValue(s, out foundSettings)) {
				resultList.Add(foundSettings);
			}
		}
		return resultList;
	}

	InterstitialManager.ProviderSettings BuildProviderSetting(Dictionary<string, object> dict) {
		object className = null;
		// An entry needs a string "class" value. All of its keys, "class" included, are then
		// copied as parameters.
		if (!dict.TryGetValue("class", out className) || className == null || !(className is string)) {
			return null;
		}
		InterstitialManager.ProviderSettings result = new InterstitialManager.ProviderSettings((string)className);
		foreach (KeyValuePair<string, object> kvp in dict) {
			result.SetParameter(kvp.Key, kvp.Value);
		}
		return result;
	}
}
