using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the offerwall and video providers found on its own object and children that support this
/// platform, credits what they report, and asks them for new currency when the app resumes.
/// </summary>
public class OfferwallManager : MonoBehaviour {

	private static OfferwallManager s_Instance;
	public static OfferwallManager Instance {
		get { return s_Instance; }
	}

	// Offerwall buttons, shown only while some provider has offers.
	public OfferwallButton[] offerwallButtons;

	private List<OfferwallProvider> providers = new List<OfferwallProvider>();
	private List<VideoProvider> videoProviders = new List<VideoProvider>();

	void Awake() {
		s_Instance = this;
		foreach (OfferwallProvider provider in GetComponentsInChildren<OfferwallProvider>(true)) {
			if (provider.SupportsPlatform(Application.platform)) {
				provider.Manager = this;
				providers.Add(provider);
			}
		}
		foreach (VideoProvider provider in GetComponentsInChildren<VideoProvider>(true)) {
			if (provider.SupportsPlatform(Application.platform)) {
				provider.Manager = this;
				videoProviders.Add(provider);
			}
		}
	}

	void Start() {
		foreach (OfferwallProvider provider in providers) {
			provider.Initialize();
		}
		foreach (VideoProvider provider in videoProviders) {
			provider.Initialize();
		}
		RefreshAvailability();
		CheckForNewCurrency();
	}

	void OnApplicationPause(bool paused) {
		// Offers are usually completed outside the app, so look for new currency on return.
		if (!paused) {
			CheckForNewCurrency();
		}
	}

	void CheckForNewCurrency() {
		foreach (OfferwallProvider provider in providers) {
			provider.CheckForNewCurrency();
		}
	}

	public void ShowOfferwall() {
		OfferwallProvider provider = providers.Find(p => p.HasOffers());
		if (provider != null) {
			provider.ShowOfferwall();
		} else {
			UtilScript.Log("OfferwallManager: no offerwall has offers on " + Application.platform);
			ShowDialog("No offers are available right now. Please try again later.");
		}
	}

	public void ShowVideo() {
		VideoProvider provider = videoProviders.Find(p => p.HasVideos());
		if (provider != null) {
			provider.ShowVideo();
		} else {
			UtilScript.Log("OfferwallManager: no video provider has videos on " + Application.platform);
			ShowDialog("No videos are available right now. Please try again later.");
		}
	}

	public void GotCurrency(InventoryManager.ComsumableType type, int amount) {
		if (amount <= 0) {
			return;
		}
		UtilScript.Log("OfferwallManager: got " + amount + " " + type);
		InventoryManager.instance.AddItemCount(type, amount, InventoryManager.TransactionType.Earned);
		if (type == InventoryManager.ComsumableType.Bucks) {
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + amount);
		}
		KeychainPrefs.Save();
		// Bucks are what the game shows as coins.
		string unit = type == InventoryManager.ComsumableType.Bucks ? "coins" : type.ToString().ToLower();
		ShowDialog("You earned " + amount + " " + unit + "!");
	}

	public void RefreshAvailability() {
		bool hasOffers = providers.Exists(p => p.HasOffers());
		foreach (OfferwallButton button in offerwallButtons) {
			if (button) {
				NGUITools.SetActive(button.gameObject, hasOffers);
			}
		}
	}

	void ShowDialog(string message) {
		if (GameHud.GetInstance && GameHud.GetInstance.offerwallDialog) {
			GameHud.GetInstance.offerwallDialog.ShowMessage(message);
		}
	}
}
