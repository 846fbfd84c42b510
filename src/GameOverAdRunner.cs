/*
 * Plays at most one game-over ad by trying the GameOverAdProvider components on this GameObject in
 * a configured order until one succeeds. Start collects the providers and builds the default order
 * from the "GameOverAdOrder" setting, and rebuilds it whenever settings change. Run starts the
 * RunLoop coroutine, optionally with a one-off order, and callers poll Running or Finished, then
 * read LastResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOverAdRunner : MonoBehaviour {

	List<GameOverAdProvider> providers;
	List<GameOverAdProvider> providerOrder;
	
	/// <summary>
	/// One-off order from Run(List&lt;string&gt;); when it is null, RunLoop uses providerOrder
	/// instead.
	/// </summary>
	List<GameOverAdProvider> tempOrder;

	bool running;

	public bool Running {
		get { return running; }
	}

	public bool Finished {
		get { return !running; }
	}

	AdStatus lastResult;

	public AdStatus LastResult {
		get { return lastResult; }
	}

	void Start() {
		GameOverAdProvider[] components = GetComponents<GameOverAdProvider>();
		providers = new List<GameOverAdProvider>();
		foreach (GameOverAdProvider component in components) {
			providers.Add(component);
		}
		// Removing the handler before adding it keeps it from being subscribed twice.
		FetchSettings.SettingsChangedEvent -= UpdateOrder;
		FetchSettings.SettingsChangedEvent += UpdateOrder;
		UpdateOrder();
	}

	void OnDestroy() {
		FetchSettings.SettingsChangedEvent -= UpdateOrder;
	}

	void UpdateOrder() {
		FetchSettings fs = FetchSettings.GetInstance;
		List<string> newOrder = fs.GetListSetting<string>(new List<string>(), "GameOverAdOrder");
		providerOrder = BuildOrder(newOrder);
	}

	/// <summary>
	/// Maps tags to providers in list order. Unknown tags are dropped, and a repeated tag adds the
	/// same provider again; for example, ["Messaging","X"] with only a Messaging provider gives one
	/// entry.
	/// </summary>
	List<GameOverAdProvider> BuildOrder(List<string> stringOrder) {
		List<GameOverAdProvider> correctOrder = new List<GameOverAdProvider>();
		foreach (string tag in stringOrder) {
			GameOverAdProvider settingProvider = providers.Find(provider => provider.GetAdTag() == tag);
			if (settingProvider != null) {
				correctOrder.Add(settingProvider);
			}
		}
		return correctOrder;
	}

	public void Run() {
		// Cancels any loop in progress so that two loops never write running and lastResult at
		// once.
		StopCoroutine("RunLoop");
		tempOrder = null;
		StartCoroutine("RunLoop");
	}

	public void Run(List<string> order) {
		StopCoroutine("RunLoop");
		tempOrder = BuildOrder(order);
		StartCoroutine("RunLoop");
	}

	IEnumerator RunLoop() {
		lastResult = AdStatus.Running;
		running = true;
		List<GameOverAdProvider> order = tempOrder != null ? tempOrder : this.providerOrder;
		// Each provider whose RunAd returns true is polled once per frame until it leaves Running.
		// The first Success ends the loop, and any other final status is logged as a failure
		// before the next provider is tried.
		foreach (GameOverAdProvider curProvider in order) {
			if (!curProvider.RunAd()) {
				continue;
			}
			AdStatus currentStatus = curProvider.GetAdStatus();
			while (currentStatus == AdStatus.Running) {
				yield return null;
				currentStatus = curProvider.GetAdStatus();
			}
			if (currentStatus == AdStatus.Success) {
				lastResult = AdStatus.Success;
				StatsTracking.logEvent("Saw Advertisement", "Ad Network", curProvider.GetAdTag());
				break;
			} else {
				StatsTracking.logEvent("Failed Advertisement", "Ad Network", curProvider.GetAdTag());
				continue;
			}
		}
		StatsTracking.CommitLogTransaction();
		// A status still at Running means no provider succeeded, which includes an empty order.
		if (lastResult == AdStatus.Running) {
			lastResult = AdStatus.Failed;
		}
		running = false;
	}
}
