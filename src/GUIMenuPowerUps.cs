/*
 * Runs the pre-round power-up picker. Button taps go through PickPowerUp, which checks the slot
 * limit, the once-per-round rule for BoltBuster and MegaBoost, and the balance shown in
 * coinsLabel, then fills the first empty of three slots. That label is only a running preview
 * balance: inventory bucks are deducted in OnPlayClicked from the number of picks, and
 * ClearPowerUp shifts later slots up and adds the refund back to the label. Prices come from
 * remote settings in SetPrices, which reads showCurrencyGUI from the handler, so SetHandler must
 * run before Start or Show. One instance survives scene loads and is reached through Instance.
 */
using System.Collections;
using UnityEngine;

public class GUIMenuPowerUps : PowerUpMenuView
{
	/// <summary>
	/// Slot indices used by ClearPowerUp; their values match the positions in the array returned by
	/// GetPickedPowerUps.
	/// </summary>
	public enum PickedPowerUps
	{
		PowerUp1 = 0,
		PowerUp2 = 1,
		PowerUp3 = 2
	}

	/// <summary>
	/// The three slots fill in order and stay packed, because ClearPowerUp shifts later slots up,
	/// so an empty slot is only ever followed by empty slots.
	/// </summary>
	public PowerUps powerUp1 = PowerUps.None;

	/// <summary>
	/// This is the cost of the first pick in a round, not of a particular power-up; the same holds
	/// for powerUp2Cost and powerUp3Cost, and SetPrices overwrites all three defaults from
	/// settings.
	/// </summary>
	public int powerUp1Cost = 10;

	public PowerUps powerUp2 = PowerUps.None;

	public int powerUp2Cost = 20;

	public PowerUps powerUp3 = PowerUps.None;

	public int powerUp3Cost = 30;

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own game object.
	/// </summary>
	private static GUIMenuPowerUps myInstance;

	/// <summary>
	/// Awake replaces this with the helper on buySlotButton; it is hidden once ExtraSlot is owned.
	/// </summary>
	public UIWidgetHelper extraSlotButton;

	public UIButton buySlotButton;

	public UIButton earnSlotButton;

	public UILabel earnDescriptionLabel;

	public UILabel earnProgressLabel;

	/// <summary>
	/// Supplies the unlock text and the target count that Show writes into the earn labels.
	/// </summary>
	public Achievement earnSlotAchievement;

	public GenericDialog dialog;

	public GUIIconHelper powerUp1Icon;

	public UILabel powerUp1Label;

	public GUIIconHelper powerUp2Icon;

	public UILabel powerUp2Label;

	public GUIIconHelper powerUp3Icon;

	public UILabel powerUp3Label;

	public UILabel coinsLabel;

	public GameObject coinWidget;

	public UIWidgetHelper descriptionPopup;

	public GUIIconHelper boltButton;

	public GUIIconHelper jumpStartButton;

	public UILabel descriptionLabel;

	public AudioClip selectSound;

	public AudioClip deselectSound;

	/// <summary>
	/// Number of filled slots. It also selects the cost of the next pick (0 uses powerUp1Cost, 1
	/// uses powerUp2Cost, 2 uses powerUp3Cost) and the cost refunded after a clear.
	/// </summary>
	private int powerUpsPicked;

	/// <summary>
	/// Hard cap on slots; without the ExtraSlot purchase, PickPowerUp stops at two.
	/// </summary>
	private static int MAXPOWERUPS = 3;

	/// <summary>
	/// True while BoltBuster is in a slot; it blocks a second pick and goes with the greyed button.
	/// MegaPicked does the same for MegaBoost.
	/// </summary>
	private bool BoltPicked;

	private bool MegaPicked;

	private PowerUpsMenuHandler powerUpsMenuHandler;

	private GuiMenuPowerUpCloudNames myCloudNames;

	/// <summary>
	/// Shared buffer for GetPickedPowerUps; every call overwrites and returns this same array, so a
	/// caller that keeps it sees later changes.
	/// </summary>
	private static PowerUps[] powerUpsCopy = new PowerUps[MAXPOWERUPS];

	public static GUIMenuPowerUps Instance
	{
		get
		{
			return myInstance;
		}
	}

	/// <summary>
	/// Keeps only the first instance across scene loads; the earn-slot button is destroyed, leaving
	/// the buy button as the route to the extra slot.
	/// </summary>
	private void Awake()
	{
		if (myInstance != null)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			myInstance = this;
			Object.DontDestroyOnLoad(base.gameObject);
			myCloudNames = GetComponent<GuiMenuPowerUpCloudNames>();
			extraSlotButton = buySlotButton.GetComponent<UIWidgetHelper>();
			NGUITools.Destroy(earnSlotButton.gameObject);
			earnSlotButton = null;
		}
	}

	private void Start()
	{
		// SetPrices reads powerUpsMenuHandler, so the handler must already be assigned when Start
		// runs.
		SetPrices();
		descriptionPopup.ControlVisible = false;
		descriptionPopup.ActivateChildren(false);
	}

	private void SetPrices()
	{
		// The setting defaults 20, 40 and 40 replace the field values each time SetPrices runs.
		powerUp1Cost = FetchSettings.GetInstance.GetSetting(20, "powerUp1Cost");
		powerUp2Cost = FetchSettings.GetInstance.GetSetting(40, "powerUp2Cost");
		powerUp3Cost = FetchSettings.GetInstance.GetSetting(40, "powerUp3Cost");
		// Local sessions make every pick free; in Solo, a soloPowerupsFree setting of 1 makes them
		// free, and otherwise the currency GUI is switched on.
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
		{
			powerUp1Cost = 0;
			powerUp2Cost = 0;
			powerUp3Cost = 0;
		}
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Solo)
		{
			if (FetchSettings.GetInstance.GetSetting(0, "soloPowerupsFree") == 1)
			{
				powerUp1Cost = 0;
				powerUp2Cost = 0;
				powerUp3Cost = 0;
			}
			else
			{
				powerUpsMenuHandler.showCurrencyGUI = true;
			}
		}
		// Each price is shown as this prefix followed by the number, so a cost of 40 becomes
		// "<40"; when the currency GUI is off, the labels are left blank.
		string bucksSymbol = "<";
		bool showCurrencyGUI = powerUpsMenuHandler.showCurrencyGUI;
		if (powerUp1Label)
		{
			powerUp1Label.text = ((!showCurrencyGUI) ? string.Empty : (bucksSymbol + powerUp1Cost));
		}
		if (powerUp2Label)
		{
			powerUp2Label.text = ((!showCurrencyGUI) ? string.Empty : (bucksSymbol + powerUp2Cost));
		}
		// Slot 3 shows its price only once ExtraSlot is owned; until then the extra-slot button is
		// shown instead.
		if (InventoryManager.instance.IsPurchased("ExtraSlot"))
		{
			extraSlotButton.ControlVisible = false;
			powerUp3Label.text = ((!showCurrencyGUI) ? string.Empty : (bucksSymbol + powerUp3Cost));
		}
		else
		{
			extraSlotButton.ControlVisible = true;
			powerUp3Label.text = string.Empty;
		}
	}

	public void ClearPowerUps()
	{
		// Clearing from slot 3 down means each clear hits a slot with nothing behind it to shift,
		// and with refund off coinsLabel is left alone.
		ClearPowerUp(PickedPowerUps.PowerUp3, false);
		ClearPowerUp(PickedPowerUps.PowerUp2, false);
		ClearPowerUp(PickedPowerUps.PowerUp1, false);
	}

	public PowerUps[] GetPickedPowerUps()
	{
		powerUpsCopy[0] = powerUp1;
		powerUpsCopy[1] = powerUp2;
		powerUpsCopy[2] = powerUp3;
		return powerUpsCopy;
	}

	public int GetPowerUpsCount()
	{
		return powerUpsPicked;
	}

	public override void SetHandler(PowerUpsMenuHandler handler)
	{
		powerUpsMenuHandler = handler;
	}

	public override void Show()
	{
		base.Show();
		// Recomputes prices, resets the description, reloads coinsLabel from the real bucks count
		// and empties every slot without refund, because nothing has been charged yet.
		SetPrices();
		StopAllCoroutines();
		StartCoroutine(ShowDescription(PowerUps.None));
		descriptionPopup.ControlVisible = false;
		descriptionPopup.ActivateChildren(false);
		GetComponent<GuiMenuPowerUpCloudNames>().SetPowerUpNames();
		// coinsLabel becomes the working balance that PickPowerUp parses and ClearPowerUp refunds
		// into.
		coinsLabel.text = string.Empty + InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks);
		ClearPowerUp(PickedPowerUps.PowerUp3, false);
		ClearPowerUp(PickedPowerUps.PowerUp2, false);
		ClearPowerUp(PickedPowerUps.PowerUp1, false);
		coinWidget.SetActive(powerUpsMenuHandler.showCurrencyGUI);
		bool showCurrencyGUI = powerUpsMenuHandler.showCurrencyGUI;
		if (InventoryManager.instance.IsPurchased("ExtraSlot"))
		{
			extraSlotButton.ControlVisible = false;
			powerUp3Label.text = ((!showCurrencyGUI) ? string.Empty : ("<" + powerUp3Cost));
		}
		else
		{
			extraSlotButton.ControlVisible = true;
			powerUp3Label.text = string.Empty;
		}
		earnDescriptionLabel.text = earnSlotAchievement.unlockButtonText;
		// The progress text reads as count/target, for example "3/10".
		earnProgressLabel.text = string.Concat(string.Empty, AchievementsManager.GetInstance.GetProgressCount(earnSlotAchievement), "/", earnSlotAchievement.targetEventCount);
	}

	private void PickPowerUp(PowerUps newPowerUp)
	{
		// BoltBuster and MegaBoost may fill only one slot per round; other power-ups can be picked
		// repeatedly.
		if (newPowerUp == PowerUps.BoltBuster && BoltPicked)
		{
			return;
		}
		if (newPowerUp == PowerUps.MegaBoost && MegaPicked)
		{
			return;
		}
		// Without ExtraSlot, an attempt at a third pick (two already made) opens the in-app panel
		// instead.
		if (MAXPOWERUPS - 1 <= powerUpsPicked && !InventoryManager.instance.IsPurchased("ExtraSlot"))
		{
			OnInAppClicked();
			return;
		}
		// With ExtraSlot owned, three picks is the limit.
		if (MAXPOWERUPS <= powerUpsPicked)
		{
			return;
		}
		// The balance is parsed back from the label, so it already includes earlier deductions.
		// For example, with 100 bucks and costs of 20, 40 and 40, the label reads 40 after two
		// picks, which is enough for the third.
		int balance = int.Parse(coinsLabel.text);
		// The cost checked depends on the pick index, not on the power-up; when the balance is
		// short, a yes/no dialog offers the in-app panel and the slots stay unchanged.
		if (powerUpsPicked == 0 && balance < powerUp1Cost)
		{
			Debug.Log("Not enough coins 0");
			GameHud.GetInstance.dialog.ShowYesNo("Not Enough Coins", "Would you like to get more?", "yes", "no", delegate
			{
				OnInAppClicked();
			}, null);
			return;
		}
		if (powerUpsPicked == 1 && balance < powerUp2Cost)
		{
			Debug.Log("Not enough coins 1");
			GameHud.GetInstance.dialog.ShowYesNo("Not Enough Coins", "Would you like to get more?", "yes", "no", delegate
			{
				OnInAppClicked();
			}, null);
			return;
		}
		if (powerUpsPicked == 2 && balance < powerUp3Cost)
		{
			GameHud.GetInstance.dialog.ShowYesNo("Not Enough Coins", "Would you like to get more?", "yes", "no", delegate
			{
				OnInAppClicked();
			}, null);
			return;
		}
		Debug.Log("PickPowerUp : " + newPowerUp);
		switch (newPowerUp)
		{
		case PowerUps.BoltBuster:
			if (BoltPicked)
			{
				return;
			}
			boltButton.frame.color = Color.grey;
			boltButton.icon.color = Color.grey;
			BoltPicked = true;
			break;
		case PowerUps.MegaBoost:
			if (MegaPicked)
			{
				return;
			}
			jumpStartButton.frame.color = Color.grey;
			jumpStartButton.icon.color = Color.grey;
			MegaPicked = true;
			break;
		}
		// Stopping the earlier coroutine keeps its pending 5-second reset from replacing the new
		// description too soon.
		StopAllCoroutines();
		StartCoroutine(ShowDescription(newPowerUp));
		// Only the label balance is lowered here; the inventory is charged in OnPlayClicked.
		if (powerUpsPicked == 0)
		{
			balance -= powerUp1Cost;
			Yerdy.PurchasedItem("Powerup", "Coin", powerUp1Cost, false);
		}
		if (powerUpsPicked == 1)
		{
			balance -= powerUp2Cost;
			Yerdy.PurchasedItem("Powerup", "Coin", powerUp2Cost, false);
		}
		if (powerUpsPicked == 2)
		{
			balance -= powerUp3Cost;
			Yerdy.PurchasedItem("Powerup", "Coin", powerUp3Cost, false);
		}
		coinsLabel.text = string.Empty + balance;
		powerUpsPicked++;
		// Fills the first empty slot, which, with slots kept packed, is the slot at the old pick
		// count.
		if (powerUp1 == PowerUps.None)
		{
			powerUp1 = newPowerUp;
			if (powerUp1Icon)
			{
				powerUp1Icon.SetIcon(newPowerUp);
			}
		}
		else if (powerUp2 == PowerUps.None)
		{
			powerUp2 = newPowerUp;
			if (powerUp2Icon)
			{
				powerUp2Icon.SetIcon(newPowerUp);
			}
		}
		else if (powerUp3 == PowerUps.None)
		{
			powerUp3 = newPowerUp;
			if (powerUp3Icon)
			{
				powerUp3Icon.SetIcon(newPowerUp);
			}
		}
	}

	/// <summary>
	/// Shows the chosen power-up's name, with an NGUI colour tag, and its description at scale 24,
	/// then after 5 seconds restores the default prompt at scale 35. None shows the prompt at 35
	/// straight away, and a power-up with no case keeps the prompt at scale 24.
	/// </summary>
	private IEnumerator ShowDescription(PowerUps powerUp)
	{
		string description = "PICK YOUR POWER-UPS\nFOR THIS ROUND!";
		descriptionLabel.transform.localScale = new Vector3(24f, 24f, 1f);
		switch (powerUp)
		{
		case PowerUps.BoltBuster:
			description = "[C78BDC]" + myCloudNames.boltBoosterNameLabel.text + "\n";
			description += myCloudNames.boltBoosterDescriptionLabel.text;
			break;
		case PowerUps.BoltMagnet:
			description = "[C78BDC]" + myCloudNames.magnetNameLabel.text + "\n";
			description += myCloudNames.magnetDescriptionLabel.text;
			break;
		case PowerUps.MegaBoost:
			description = "[13D2E6]" + myCloudNames.jumpStartNameLabel.text + "\n";
			description += myCloudNames.jumpStartDescriptionLabel.text;
			break;
		case PowerUps.Shield:
			description = "[13D2E6]" + myCloudNames.shieldNameLabel.text + "\n";
			description += myCloudNames.shieldDescriptionLabel.text;
			break;
		case PowerUps.SpeedBoost:
			description = "[8DCA48]" + myCloudNames.boostNameLabel.text + "\n";
			description += myCloudNames.boostDescriptionLabel.text;
			break;
		case PowerUps.None:
			description = "PICK YOUR POWER-UPS\nFOR THIS ROUND!";
			descriptionLabel.transform.localScale = new Vector3(35f, 35f, 1f);
			break;
		}
		descriptionLabel.text = description;
		yield return new WaitForSeconds(5f);
		descriptionLabel.text = "PICK YOUR POWER-UPS\nFOR THIS ROUND!";
		descriptionLabel.transform.localScale = new Vector3(35f, 35f, 1f);
	}

	/// <summary>
	/// Removes one slot's power-up, shifts later slots up, and re-enables the BoltBuster or
	/// MegaBoost button if that was the one removed. An empty slot returns before the count
	/// changes.
	/// </summary>
	private void ClearPowerUp(PickedPowerUps powerup, bool refund = true)
	{
		PowerUps clearedPowerUp = PowerUps.None;
		switch (powerup)
		{
		case PickedPowerUps.PowerUp1:
			clearedPowerUp = powerUp1;
			powerUp1 = powerUp2;
			powerUp1Icon.SetIcon(powerUp1);
			powerUp2 = powerUp3;
			powerUp2Icon.SetIcon(powerUp2);
			powerUp3 = PowerUps.None;
			powerUp3Icon.SetIcon(PowerUps.None);
			break;
		case PickedPowerUps.PowerUp2:
			clearedPowerUp = powerUp2;
			powerUp2 = powerUp3;
			powerUp2Icon.SetIcon(powerUp2);
			powerUp3 = PowerUps.None;
			powerUp3Icon.SetIcon(PowerUps.None);
			break;
		case PickedPowerUps.PowerUp3:
			clearedPowerUp = powerUp3;
			powerUp3 = PowerUps.None;
			powerUp3Icon.SetIcon(PowerUps.None);
			break;
		}
		switch (clearedPowerUp)
		{
		case PowerUps.None:
			return;
		case PowerUps.BoltBuster:
			if (BoltPicked)
			{
				boltButton.frame.color = Color.white;
				boltButton.icon.color = Color.white;
				BoltPicked = false;
			}
			break;
		case PowerUps.MegaBoost:
			if (MegaPicked)
			{
				jumpStartButton.frame.color = Color.white;
				jumpStartButton.icon.color = Color.white;
				MegaPicked = false;
			}
			break;
		}
		// Costs follow pick order, so the refund is the cost tied to the new count. With three
		// picks, clearing slot 1 drops the count to 2 and refunds powerUp3Cost, leaving
		// powerUp1Cost plus powerUp2Cost owed for the two picks that remain.
		powerUpsPicked--;
		if (refund)
		{
			if (powerUpsPicked == 2)
			{
				coinsLabel.text = string.Empty + (int.Parse(coinsLabel.text) + powerUp3Cost);
			}
			if (powerUpsPicked == 1)
			{
				coinsLabel.text = string.Empty + (int.Parse(coinsLabel.text) + powerUp2Cost);
			}
			if (powerUpsPicked == 0)
			{
				coinsLabel.text = string.Empty + (int.Parse(coinsLabel.text) + powerUp1Cost);
			}
		}
	}

	public void OnBoltClicked()
	{
		SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.BoltBuster);
	}

	public void OnBoltMagnetClicked()
	{
		SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.BoltMagnet);
	}

	public void OnBoostClicked()
	{
		SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.SpeedBoost);
	}

	public void OnBuySlotClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		// OnExtraSlotPurchased is passed as the callback for the in-app flow.
		MenuManager.Instance.ShowInApp(OnExtraSlotPurchased);
	}

	public void OnExtraSlotPurchased()
	{
		// Slot 3 is revealed only if the inventory records the purchase.
		if (InventoryManager.instance.IsPurchased("ExtraSlot"))
		{
			bool showCurrencyGUI = powerUpsMenuHandler.showCurrencyGUI;
			extraSlotButton.ControlVisible = false;
			powerUp3Label.text = ((!showCurrencyGUI) ? string.Empty : ("<" + powerUp3Cost));
		}
	}

	public void OnMegaBoostClicked()
	{
		SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.MegaBoost);
	}

	public void OnPlayClicked()
	{
		// Keeps the screen awake during the run.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		GameHud.GetInstance.PlayButtonSound();
		// For n picks, the sum of the first n costs is charged; two picks at 20 and 40 deduct 60
		// bucks, and zero picks charge nothing.
		if (powerUpsPicked == 3)
		{
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -1 * (powerUp1Cost + powerUp2Cost + powerUp3Cost), InventoryManager.TransactionType.Spent);
		}
		if (powerUpsPicked == 2)
		{
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -1 * (powerUp1Cost + powerUp2Cost), InventoryManager.TransactionType.Spent);
		}
		if (powerUpsPicked == 1)
		{
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -1 * powerUp1Cost, InventoryManager.TransactionType.Spent);
		}
		powerUpsMenuHandler.PlayPressed();
	}

	public void OnBackClicked()
	{
		powerUpsMenuHandler.BackPressed();
	}

	public void OnShieldClicked()
	{
		SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.Shield);
	}

	public void OnPowerUp1Clicked()
	{
		// The deselect sound plays only when the slot holds something; ClearPowerUp refunds by
		// default.
		if (powerUp1 != PowerUps.None)
		{
			SoundManager.GetInstance.PlaySoundNoSource(deselectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		}
		ClearPowerUp(PickedPowerUps.PowerUp1);
	}

	public void OnPowerUp2Clicked()
	{
		if (powerUp2 != PowerUps.None)
		{
			SoundManager.GetInstance.PlaySoundNoSource(deselectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		}
		ClearPowerUp(PickedPowerUps.PowerUp2);
	}

	public void OnPowerUp3Clicked()
	{
		if (powerUp3 != PowerUps.None)
		{
			SoundManager.GetInstance.PlaySoundNoSource(deselectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		}
		ClearPowerUp(PickedPowerUps.PowerUp3);
	}

	public void OpenDescriptionPopup()
	{
		GameHud.GetInstance.PlayButtonSound();
		descriptionPopup.ControlVisible = true;
		descriptionPopup.ActivateChildren(true);
	}

	public void CloseDescriptionPopup()
	{
		GameHud.GetInstance.PlayButtonSound();
		descriptionPopup.ControlVisible = false;
		descriptionPopup.ActivateChildren(false);
	}

	/// <summary>
	/// Also called by PickPowerUp when the player lacks a slot or enough coins.
	/// </summary>
	public void OnInAppClicked()
	{
		MenuManager.Instance.OpenInAppPanel();
	}
}
