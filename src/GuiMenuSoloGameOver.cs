/*
 * Builds the end-of-run screen for solo play. Show clears the power-up picks and fills in run
 * stats from the handler. It credits bucks for distance, plus any pending daily reward, to both
 * the inventory and a lifetime counter, and shows the player's name and portrait.
 * SetUpStorePreview then finds the cheapest unowned board or streaker item and borrows its scene
 * object as a posed preview. Each exit path (next, back, leaderboard, store shortfall) moves that
 * object back to layer 0 and restores its rotation before hiding.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuSoloGameOver : SoloGameOverMenuView
{
	private SoloGameOverMenuHandler myHandler;

	public UILabel distanceTitleLabel;

	public UILabel distanceLabel;

	public UILabel stumblesLabel;

	public UILabel topSpeedLabel;

	public UILabel checkPointsLabel;

	public UILabel coinsEarnedLabel;

	public UILabel highscoreLabel;

	public UITextureHelper playerPortrait;

	public UILabel playerName;

	public UIWidgetHelper winnerGroup;

	public UIWidgetHelper fbLeaderboardButton;

	public UILabel storePreviewLabel;

	public UIWidgetHelper storePreviewPriceBG;

	public UIWidgetHelper dailyRewardPopup;

	/// <summary>
	/// Cheapest unowned item found by SetUpStorePreview; it is null when no item qualifies or once
	/// it has been bought here.
	/// </summary>
	private StoreItem cheapeastAvailableItem;

	private GameObject storePreviewObj;

	/// <summary>
	/// The preview object's rotation before posing, put back on each exit.
	/// </summary>
	private Quaternion previewObjOrigRotation;

	public override void SetHandler(SoloGameOverMenuHandler handler)
	{
		myHandler = handler;
	}

	public override void Show()
	{
		fbLeaderboardButton.ControlVisible = false;
		fbLeaderboardButton.ActivateChildren(false);
		if (SocialManager.instance.IsConnectedToFB())
		{
			fbLeaderboardButton.ControlVisible = true;
			fbLeaderboardButton.ActivateChildren(true);
		}
		dailyRewardPopup.ControlVisible = false;
		dailyRewardPopup.ActivateChildren(false);
		// Empties the power-up slots without refund, so the next round starts with nothing picked.
		GUIMenuPowerUps.Instance.ClearPowerUps();
		winnerGroup.ActivateChildren(myHandler.isGameOver);
		base.Show();
		highscoreLabel.text = string.Empty;
		distanceTitleLabel.text = FetchSettings.GetInstance.GetSetting("You made it", "soloDistanceTitleLabel");
		// Distance is floored to whole metres, so 1234.7 gives 1234; a new best is stored only
		// when strictly greater than the saved one.
		int metres = Mathf.FloorToInt(myHandler.distance);
		if (metres > KeychainPrefs.GetInt(GuiMenuStats.LONGEST_SOLO_KEY, 0))
		{
			highscoreLabel.text = "NEW HIGHSCORE!";
			KeychainPrefs.SetInt(GuiMenuStats.LONGEST_SOLO_KEY, metres);
		}
		distanceLabel.text = metres + " m";
		stumblesLabel.text = myHandler.stumbleCount.ToString();
		topSpeedLabel.text = (2.237f * myHandler.topSpeed).ToString("0.00");
		// One checkpoint per 500 of distance, so 1234.7 gives 2.
		int checkpoints = Mathf.FloorToInt(myHandler.distance / 500f);
		checkPointsLabel.text = checkpoints.ToString();
		// One buck per 100 metres, truncated, so 1234 m earns 12; the amount is added to both the
		// inventory and the lifetime coin total.
		int earnedBucks = (int)(metres / 100f);
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, earnedBucks, InventoryManager.TransactionType.Earned);
		KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + earnedBucks);
		coinsEarnedLabel.text = earnedBucks.ToString();
		// The dailyReward flag is reset here, so each setting of the flag pays the reward and
		// shows its popup once.
		if (KeychainPrefs.GetInt("dailyReward") == 1)
		{
			KeychainPrefs.SetInt("dailyReward", 0);
			int dailyReward = FetchSettings.GetInstance.GetSetting(500, "dailyRewardVal");
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, dailyReward, InventoryManager.TransactionType.Earned);
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + dailyReward);
			dailyRewardPopup.ControlVisible = true;
			dailyRewardPopup.ActivateChildren(true);
		}
		if (BSUserManager.Instance.CurrentUser != null)
		{
			playerName.text = BSUserManager.Instance.CurrentUser.Name;
		}
		else
		{
			playerName.text = "Player 1";
		}
		// The portrait is loaded from the web only when the current user has an id; otherwise the
		// bundled default sprite is used.
		if (BSUserManager.Instance.CurrentUser != null && BSUserManager.Instance.CurrentUser.UserId.HasValue)
		{
			string url = string.Format("https://graph.facebook.com/{0}/picture?type=large", BSUserManager.Instance.CurrentUser.UserId.Value);
			playerPortrait.LoadImageFromWeb(url);
		}
		else
		{
			playerPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
		}
		SetUpStorePreview();
		PlayerController.GetInstance.CheckForNewLevelEvent();
	}

	private void SetUpStorePreview()
	{
		// The starting value is above any expected price, so the first qualifying item wins. Sale
		// items are compared at salePrice, and other items only when regularPrice is positive.
		int cheapestPrice = 10000000;
		cheapeastAvailableItem = null;
		StoreManager storeManager = StoreManager.instance;
		Dictionary<string, StoreItem> productList = storeManager.GetProductList();
		foreach (string key in productList.Keys)
		{
			StoreItem storeItem = productList[key];
			storeManager.UpdateCloudPrices(storeItem);
			if (storeItem == null)
			{
				continue;
			}
			if (!(storeItem is BoardItem) && !(storeItem is StreakerItem))
			{
				continue;
			}
			if (!storeItem.isOwned() && !storeItem.isDefault)
			{
				if (storeItem.isOnSale && storeItem.salePrice < cheapestPrice)
				{
					cheapestPrice = storeItem.salePrice;
					cheapeastAvailableItem = storeItem;
				}
				else if (!storeItem.isOnSale && storeItem.regularPrice > 0 && storeItem.regularPrice < cheapestPrice)
				{
					cheapestPrice = storeItem.regularPrice;
					cheapeastAvailableItem = storeItem;
				}
			}
		}
		storePreviewPriceBG.ControlVisible = false;
		storePreviewLabel.text = string.Empty;
		if (cheapeastAvailableItem == null)
		{
			storePreviewLabel.transform.localPosition = new Vector3(0f, 10f, storePreviewLabel.transform.localPosition.z);
			storePreviewLabel.text = "You own everything,\nyou are awesome!";
			return;
		}
		storePreviewLabel.transform.localPosition = new Vector3(74f, 5f, storePreviewLabel.transform.localPosition.z);
		// The chosen item is cast to Store3DItem to get the name of its object in the scene.
		Store3DItem store3DItem = (Store3DItem)cheapeastAvailableItem;
		Debug.LogError("TRY FIND OBJECT NAMED - " + store3DItem.objectName);
		storePreviewObj = GameObject.Find(store3DItem.objectName);
		if (storePreviewObj == null)
		{
			Debug.LogError("COULD NOT FIND OBJECT NAMED - " + store3DItem.objectName);
			return;
		}
		// The object moves to this menu's layer and is briefly parented here, so scale, position
		// and rotation are set in menu space; setting transform.parent back keeps that world
		// placement.
		SetLayerRecursively(storePreviewObj, base.gameObject.layer);
		Transform parent = storePreviewObj.transform.parent;
		previewObjOrigRotation = storePreviewObj.transform.localRotation;
		// On screens narrower than 0.6 width/height the vertical offset shrinks; an aspect of
		// 0.5625 gives a scale of 0.9125 and a y of about -205.3.
		float aspect = (float)Screen.width / (float)Screen.height;
		float scale = 1f;
		if (aspect < 0.6f)
		{
			scale -= (0.65f - aspect) * scale;
		}
		storePreviewObj.transform.parent = base.transform;
		storePreviewObj.transform.localScale = new Vector3(80f, 80f, 80f);
		storePreviewObj.transform.localPosition = new Vector3(-140f, -225f * scale, -200f);
		storePreviewObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));
		storePreviewObj.transform.parent = parent;
		int itemCount = InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks);
		// Affordable items show "Buy it now!"; otherwise the gap is shown, so a price of 300 with
		// 120 bucks gives "Only 180 to go!".
		if (cheapestPrice <= itemCount)
		{
			storePreviewPriceBG.ControlVisible = true;
			storePreviewLabel.text = cheapeastAvailableItem.productName + "\n\n\n<[000000]" + cheapestPrice + " [FFFFFF]\n\n\nBuy it now!";
		}
		else
		{
			storePreviewLabel.text = string.Concat(cheapeastAvailableItem.productName, "\n\n\n<[000000]", cheapestPrice, " [FFFFFF]\n\n\nOnly ", (cheapestPrice - itemCount).ToString(), " to go!");
		}
	}

	/// <summary>
	/// Walks the hierarchy depth-first; a null object does nothing, so exits also work when no
	/// preview was found.
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (!(obj == null))
		{
			obj.layer = newLayer;
			foreach (Transform child in obj.transform)
			{
				SetLayerRecursively(child.gameObject, newLayer);
			}
		}
	}

	public void OnNextClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		SetLayerRecursively(storePreviewObj, 0);
		if (storePreviewObj != null)
		{
			storePreviewObj.transform.localRotation = previewObjOrigRotation;
		}
		Hide();
		myHandler.NextPressed();
	}

	public void OnBackClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		SetLayerRecursively(storePreviewObj, 0);
		if (storePreviewObj != null)
		{
			storePreviewObj.transform.localRotation = previewObjOrigRotation;
		}
		Hide();
		myHandler.BackPressed();
	}

	public void OnFBLeaderboardClicked()
	{
		if (SocialManager.instance.IsConnectedToFB())
		{
			// The visit event is logged only the first time, with the key kept as a marker.
			if (!KeychainPrefs.HasKey("FBLeaderboardsFromGameOver"))
			{
				KeychainPrefs.SetInt("FBLeaderboardsFromGameOver", 1);
				StatsTracking.logEvent("VisitedFBLeaderboardsFromGameOver");
			}
			GameHud.GetInstance.PlayButtonSound();
			SetLayerRecursively(storePreviewObj, 0);
			if (storePreviewObj != null)
			{
				storePreviewObj.transform.localRotation = previewObjOrigRotation;
			}
			Hide();
			MenuManager.Instance.OpenFBLeaderboard(true);
		}
	}

	public void StorePreviewClicked()
	{
		if (cheapeastAvailableItem == null)
		{
			return;
		}
		GameHud.GetInstance.PlayButtonSound();
		int itemCount = InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks);
		int num = 0;
		// The price is recomputed from the sale flag, the same choice made when the item was
		// selected.
		num = ((!cheapeastAvailableItem.isOnSale) ? cheapeastAvailableItem.regularPrice : cheapeastAvailableItem.salePrice);
		if (itemCount >= num)
		{
			StoreManager.instance.purchaseAndEquipItem(cheapeastAvailableItem, InventoryManager.PurchaseType.InGameCurrency);
			storePreviewLabel.text = "[FFFFFF]Purchased!";
			// Clearing the item makes later taps return early.
			cheapeastAvailableItem = null;
		}
		else
		{
			// When bucks are short, the preview is released and the in-app panel opens.
			SetLayerRecursively(storePreviewObj, 0);
			if (storePreviewObj != null)
			{
				storePreviewObj.transform.localRotation = previewObjOrigRotation;
			}
			Hide();
			MenuManager.Instance.OpenInAppPanel();
		}
	}

	public void CloseDailyPopupClicked()
	{
		dailyRewardPopup.ControlVisible = false;
		dailyRewardPopup.ActivateChildren(false);
	}
}
