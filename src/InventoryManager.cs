/*
 * Persistent singleton that keeps the player's consumable counts, upgrade levels, ownership flags
 * and equipped items in KeychainPrefs, keyed by enum names or product keys. Purchases enter
 * through PurchaseItem, which branches on the item's subtype and calls the AddItemCount overloads.
 * The string overload writes the store and fires the consumable delegates; the enum overloads then
 * refresh registered labels and listeners, report earned currency to Yerdy, or fire the equip
 * delegate. Equipped state is built lazily from StoreManager.instance's product list by
 * InitializeEquipped, so StoreManager must exist before it can fill. On first run per platform,
 * Awake grants the starting balances.
 */
using System.Collections.Generic;
using UnityEngine;
using Hooks.Applovin;


public class InventoryManager : MonoBehaviour
{
	/// <summary>
	/// Set to 1 by PurchaseItem for a no-ads item; IsNoAdsPurchased accepts only the value 1.
	/// </summary>
	private static string NO_ADS_KEY = "NoAdsPurcashed";
	/// <summary>
	/// Combined with GamePlatform.app_platform, so the first-run grant in Awake happens once for
	/// each platform value.
	/// </summary>
	private static string PREFS_INITIALIZED_PREFIX  = "pRfInit";

	/// <summary>
	/// Each member's ToString is the KeychainPrefs key that holds its count, so renaming a member
	/// orphans the stored balance.
	/// </summary>
	public enum ComsumableType
	{
		Coins = 0,
		Spins = 1,
		Resurrects = 2,
		Bucks = 3
	}

	public enum NonStoreInventoryItems
	{
		Quarter = 0
	}

	/// <summary>
	/// As with consumables, each name is the key of the level count, and the name plus "Value"
	/// holds the boost saved for the latest level.
	/// </summary>
	public enum UpgradeableType
	{
		CoinBursts = 0,
		CoinVacuum = 1,
		ShadowMode = 2,
		Invulnerability = 3,
		TripleValueCoins = 4,
		MowerUpgrade = 5,
		PogoUpgrade = 6,
		SkateboardUpgrade = 7,
		TricycleUpgrade = 8
	}

	public enum TransactionType{
		Earned = 0,
		Spent = 1,
		IAP = 2
	}

	public enum PurchaseType
	{
		RealCash = 0,
		RestoredPurchase = 1,
		InGameCurrency = 2,
		Achievement = 3,
		Level = 4,
		SpinnerReward = 5,
		Bundle = 6
	}

	/// <summary>
	/// Pairs a currency with an int index and a ComsumableType, and converts implicitly to either.
	/// The two do not match numerically: Bucks converts to 0 as an int but to ComsumableType.Bucks
	/// (3) as the enum, so code must not mix the conversions.
	/// </summary>
	public sealed class CurrencyType
	{
		private readonly int Value;
		private readonly ComsumableType EnumValue;

		private CurrencyType(int val, ComsumableType enumVal)
		{
			Value = val;
			EnumValue = enumVal;
		}

		public static readonly CurrencyType Bucks = new CurrencyType(0, ComsumableType.Bucks);

		public static readonly CurrencyType Coins = new CurrencyType(1, ComsumableType.Coins);

		public static implicit operator int(CurrencyType value)
		{
			return value.Value;
		}

		public static implicit operator ComsumableType(CurrencyType value)
		{
			return value.EnumValue;
		}
	}

	/// <summary>
	/// Goes through the static instance, so calling it before Awake has run throws a
	/// NullReferenceException.
	/// </summary>
	public static int GetConsumableCount(ComsumableType key)
	{
		return instance.GetItemCount(key.ToString());
	}

	/// <summary>
	/// Every AddItemCount for a consumable type overwrites these labels with the new total.
	/// </summary>
	private Dictionary<ComsumableType, List<UILabel>> consumableDisplaysNGUI = new Dictionary<ComsumableType, List<UILabel>>();
	private Dictionary<ComsumableType, List<InventoryListener>> inventoryListeners = new Dictionary<ComsumableType, List<InventoryListener>>();
	public static InventoryManager instance;

	public delegate void OnConsumableChanged();
	/// <summary>
	/// Kept as a list so Add/Remove can reject duplicates; each consumable change invokes every
	/// entry in insertion order.
	/// </summary>
	private List<OnConsumableChanged> consumableChangeDelegates = new List<OnConsumableChanged>();

	public delegate void OnEquipChanged(StoreItem item);
	/// <summary>
	/// Only one subscriber: SetEquipChangeDelegate replaces any earlier one. It receives the
	/// equipped item, or null after an upgrade level changes.
	/// </summary>
	private OnEquipChanged equipChangeDelegate;

	/// <summary>
	/// Holds the current item per slot, including trial equips; lastEquipped records only non-trial
	/// choices, so EquipDefault can restore the player's own pick after a trial.
	/// </summary>
	private Dictionary<StoreManager.EquipType, StoreItem> equipTypeToEquipped = new Dictionary<StoreManager.EquipType, StoreItem>();
	public Dictionary<StoreManager.EquipType, EquipableItem> defaultEquipment = new Dictionary<StoreManager.EquipType, EquipableItem>();
	public Dictionary<StoreManager.EquipType, EquipableItem> lastEquipped = new Dictionary<StoreManager.EquipType, EquipableItem>();
	public List<StoreItem> products;
	/// <summary>
	/// Makes the product scan in InitializeEquipped run once; it is set only when a StoreManager
	/// was found.
	/// </summary>
	private bool initialized = false;

	void Awake()
	{
		UnityEngine.Debug.Log("InventoryManager awake");
		// Later copies destroy themselves, so the first instance survives scene loads and stays
		// the only one.
		if (InventoryManager.instance != null)
		{
			GameObject.Destroy(gameObject);
		}
		else
		{
			InventoryManager.instance = this;
			GameObject.DontDestroyOnLoad(this);
			bool shouldBoostCurrency = false;

			if(!KeychainPrefs.HasKey(InventoryManager.PREFS_INITIALIZED_PREFIX + GamePlatform.app_platform))
			{
				// Give the starting currency on the user's first play
				AddItemCount(ComsumableType.Coins, GameConstants.START_COINS_AMOUNT, TransactionType.Earned);
				AddItemCount(ComsumableType.Spins, GameConstants.START_SPINS_AMOUNT, TransactionType.Earned);
				if (GameConstants.app_platform == "iOS-Payed")
				{
					AddItemCount(ComsumableType.Bucks, GameConstants.START_BUCKS_PAYED_AMOUNT, TransactionType.Earned);
				}
				else
				{
					AddItemCount(ComsumableType.Bucks, GameConstants.START_BUCKS_FREE_AMOUNT, TransactionType.Earned);
				}

				// Set the playerPrefs
				KeychainPrefs.SetInt(InventoryManager.PREFS_INITIALIZED_PREFIX + GamePlatform.app_platform, 1);
				// Marks a fresh install so the pre-existing user report below is skipped.
				shouldBoostCurrency = true;
			}


			// Runs once per install because of the PlayerPrefs flag: a player who already had data
			// is reported with the current balance of the tracked currency, while a fresh install
			// is not.
			if(!PlayerPrefs.HasKey("SetupYerdyUser"))
			{
				if(!shouldBoostCurrency)
				{
					int currencyCount = GetConsumableCount(YerdyHandler.Instance.currencyType);
					var gameBuckBalance = new Dictionary<string, int>()
					{
						{ "Coin", currencyCount },
					};

					Yerdy.SetUserAsPreYerdy(gameBuckBalance);
				}
				PlayerPrefs.SetInt("SetupYerdyUser", 1);
			}
		}
	}

	void Start()
	{
		InitializeEquipped();
		// Adding zero leaves the balance unchanged but pushes the stored coin total to labels and
		// listeners and fires the consumable delegates.
		AddItemCount(ComsumableType.Coins, 0, TransactionType.Earned);
		YerdyCallbacks.HandleRewards += HandleRewards;
	}

	void OnDestroy()
	{
		YerdyCallbacks.HandleRewards -= HandleRewards;
	}

	/// <summary>
	/// Only "Coin" entries are applied, credited to the tracked currency type as Earned; any other
	/// key is ignored.
	/// </summary>
	private void HandleRewards(Dictionary<string, int> rewards)
	{
		foreach(var kv in rewards)
		{
			string key = kv.Key;
			int amount = kv.Value;
			if(key == "Coin")
			{
				instance.AddItemCount(YerdyHandler.Instance.currencyType, amount, TransactionType.Earned);
			}
		}
	}

	public void InitializeEquipped()
	{
		if (StoreManager.instance)
		{
			if (initialized)
			{
				return;
			}

			initialized = true;

			// For each equipable product the default is recorded. If a saved key exists for its
			// type, only the product whose productKey matches is equipped, and a default is used
			// only when nothing was ever saved for that type. So a slot whose saved key matches no
			// product stays empty here.
			var products = StoreManager.instance.GetProductList();
			foreach (var kv in products)
			{
				var storeItem = kv.Value;
				if (storeItem is EquipableItem)
				{
					var item = (EquipableItem)storeItem;

					if (item.isDefault)
					{
						defaultEquipment[item.equipType()] = item;
					}

					if (KeychainPrefs.HasKey(EquippedKey(item.equipType())))
					{
						string prodKey = KeychainPrefs.GetString(EquippedKey(item.equipType()));
						if (prodKey == item.productKey)
						{
							if (equipTypeToEquipped.ContainsKey(item.equipType()))
							{
								equipTypeToEquipped.Remove(item.equipType());
							}
							equipTypeToEquipped.Add(item.equipType(), storeItem);
						}
					}
					else if (item.isDefault)
					{
						if (!equipTypeToEquipped.ContainsKey(item.equipType()))
						{
							equipTypeToEquipped.Add(item.equipType(), storeItem);
						}
					}
				}
			}
		}
		else
		{
			UtilScript.LogError("Couldn't initialize equipped items as i couldn't find a StoreManager instance");
		}
	}

	public void AddConsumableChangeDelegate(OnConsumableChanged del)
	{
		if (!consumableChangeDelegates.Contains(del))
		{
			consumableChangeDelegates.Add(del);
		}
	}

	public void RemoveConsumableChangeDelegate(OnConsumableChanged del)
	{
		if (consumableChangeDelegates.Contains(del))
		{
			consumableChangeDelegates.Remove(del);
		}
	}

	public void SetEquipChangeDelegate(OnEquipChanged del)
	{
		equipChangeDelegate = del;
	}

	/// <summary>
	/// Retries initialization when the slot is empty, which covers a StoreManager that was not
	/// ready at Start; returns null if the slot is still missing.
	/// </summary>
	public StoreItem GetCurrentlyEquipped(StoreManager.EquipType equipType)
	{
		if (!equipTypeToEquipped.ContainsKey(equipType))
		{
			InitializeEquipped();
		}

		if (equipTypeToEquipped.ContainsKey(equipType))
		{
			return equipTypeToEquipped[equipType];
		}
		else
		{
			UtilScript.Log("No equipped item of type " + equipType + " found!");
			return null;
		}
	}

	/// <summary>
	/// Restores the last non-trial choice, otherwise the default; throws KeyNotFoundException when
	/// neither dictionary has the type.
	/// </summary>
	public void EquipDefault(StoreManager.EquipType equipType)
	{
		if (equipTypeToEquipped.Count == 0)
		{
			InitializeEquipped();
		}
		if (lastEquipped.ContainsKey(equipType))
		{
			EquipItem(lastEquipped[equipType]);
		}
		else
		{
			EquipItem(defaultEquipment[equipType]);
		}
	}

	public bool IsEquipped(StoreItem storeItem)
	{
		if (equipTypeToEquipped.Count == 0)
		{
			InitializeEquipped();
		}

		if (equipTypeToEquipped.ContainsValue(storeItem))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Non-equipable items are ignored. A trial replaces the current slot but leaves lastEquipped
	/// untouched.
	/// </summary>
	public void EquipItem(StoreItem storeItem, bool isTrial = false)
	{
		if (storeItem is EquipableItem)
		{
			var item = (EquipableItem)storeItem;

			if (equipTypeToEquipped.ContainsKey(item.equipType()))
			{
				equipTypeToEquipped.Remove(item.equipType());
			}
			equipTypeToEquipped.Add(item.equipType(), storeItem);

			if (!isTrial)
			{
				if (lastEquipped.ContainsKey(item.equipType()))
				{
					lastEquipped.Remove(item.equipType());
				}
				lastEquipped.Add(item.equipType(), item);
			}
			// Saved even for trials, so InitializeEquipped restores a trial item on the next
			// launch.
			KeychainPrefs.SetString(EquippedKey(item.equipType()), storeItem.productKey);

			if (equipChangeDelegate != null)
			{
				equipChangeDelegate(storeItem);
			}
		}
	}

	private string EquippedKey(StoreManager.EquipType equipType)
	{
		return "EQUIPPED." + equipType;
	}

	public int GetItemCount(ComsumableType key)
	{
		return GetItemCount(key.ToString());
	}

	public int GetItemCount(UpgradeableType key)
	{
		return GetItemCount(key.ToString());
	}

	/// <summary>
	/// A missing key counts as 0.
	/// </summary>
	public int GetItemCount(string prodKey)
	{
		if (KeychainPrefs.HasKey(prodKey))
		{
			return KeychainPrefs.GetInt(prodKey);
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Needs a positive count, whereas IsPurchased accepts any nonzero value, so a negative stored
	/// value is purchased but not owned.
	/// </summary>
	public bool OwnsItem(string prodKey)
	{
		if (KeychainPrefs.HasKey(prodKey))
		{
			return KeychainPrefs.GetInt(prodKey) > 0;
		}
		else
		{
			return false;
		}
	}

	public void RegisterConsumableText(ComsumableType cType, UILabel spriteText)
	{
		if(!consumableDisplaysNGUI.ContainsKey(cType))
		{
			consumableDisplaysNGUI.Add(cType, new List<UILabel>());
		}

		if(!consumableDisplaysNGUI[cType].Contains(spriteText))
		{
			consumableDisplaysNGUI[cType].Add(spriteText);
			spriteText.text = GetConsumableCount(cType).ToString();
		}
	}


	public void RegisterInventoryListener(ComsumableType cType, InventoryListener invListener)
	{
		if(!inventoryListeners.ContainsKey(cType))
		{
			inventoryListeners.Add(cType, new List<InventoryListener>());
		}

		if(!inventoryListeners[cType].Contains(invListener))
		{
			inventoryListeners[cType].Add(invListener);
			invListener.UpdateInventory(GetConsumableCount(cType));
		}
	}
	/*
	 * Returns the amount of item after add count. Not the old amount. The total amount
	 */
	public int AddItemCount(ComsumableType key, int count, TransactionType transactionType)
	{
		// Passing true makes the consumable delegates fire inside the store write, before the
		// labels and listeners below see the new total.
		int returnVal = AddItemCount(key.ToString(), count, true);

		if(consumableDisplaysNGUI.ContainsKey(key))
		{
			foreach(UILabel spriteText in consumableDisplaysNGUI[key])
			{
				spriteText.text = returnVal.ToString();
			}
		}

		if(inventoryListeners.ContainsKey(key))
		{
			foreach(InventoryListener invListener in inventoryListeners[key])
			{
				invListener.UpdateInventory(returnVal);
			}
		}

		// Only Earned changes to the tracked currency are reported, and with the delta rather than
		// the total; Spent and IAP changes are not.
		if(key == YerdyHandler.Instance.currencyType && transactionType == TransactionType.Earned)
		{
			UnityEngine.Debug.Log("AddItemCount " + key.ToString() + "," + count.ToString());
			Yerdy.EarnedCurrency("Coin", count);
		}

		return returnVal;
	}

	/*
	 * Returns the amount of item after add count. Not the old amount. The total amount
	 */
	public int AddItemCount(UpgradeableType key, int count)
	{
		// Upgrades fire no consumable delegates; the equip delegate gets null instead, as a
		// refresh signal.
		int returnVal = AddItemCount(key.ToString(), count, false);

		if (equipChangeDelegate != null)
		{
			equipChangeDelegate(null);
		}

		return returnVal;
	}

	/*
	 * Returns the amount of item after add count. Not the old amount. The total amount
	 */
	public int AddItemCount(string inventoryItemType, int count, bool isConsumable)
	{
		// Read-modify-write with no clamping: 50 plus -20 stores and returns 30, and a large
		// enough negative count drives the total below zero.
		int current = GetItemCount(inventoryItemType);
		KeychainPrefs.SetInt(inventoryItemType, current + count);

		if (isConsumable)
		{
			if (consumableChangeDelegates != null)
				foreach (var del in consumableChangeDelegates)
				{
					del();
				}
		}

		return current + count;
	}

	private void SaveNewUpgradeValue(UpgradeableType key, float val)
	{
		KeychainPrefs.SetFloat(key.ToString() + "Value", val);
	}

	/// <summary>
	/// Checks the level count key rather than the value key, so it returns 0 until at least one
	/// level has been bought.
	/// </summary>
	public float GetUpgradeValue(UpgradeableType key)
	{
		if (KeychainPrefs.HasKey(key.ToString()))
		{
			return KeychainPrefs.GetFloat(key.ToString() + "Value");
		}
		else
		{
			return 0.0f;
		}
	}

	/// <summary>
	/// Flags for no-ads and simple on/off items are set first, then the subtype decides the rest.
	/// For an UpgradeItem at level 2, AddItemCount returns 3 and levelBoosts[2] is saved as its
	/// value. RealCash and RestoredPurchase become IAP, so they are not reported as earned
	/// currency. Save flushes every write at the end.
	/// </summary>
	public void PurchaseItem(StoreItem item, PurchaseType purchaseType)
	{
		if(item.isNoAds)
		{
			KeychainPrefs.SetInt(NO_ADS_KEY, 1);
		}
		else if (item.isSimpleOffOn)
		{
			KeychainPrefs.SetInt(item.productKey, 1);
		}

		if (item is EquipableItem)
		{	
			KeychainPrefs.SetInt(item.productKey, 1);
		}
		else if (item is ConsumableItem)
		{
			var consumableItem = (ConsumableItem)item;
			var transactionType = TransactionType.Earned;
			if (purchaseType == PurchaseType.RealCash || purchaseType == PurchaseType.RestoredPurchase)
			{
				transactionType = TransactionType.IAP;
			}
			AddItemCount(consumableItem.consumableType, consumableItem.numberOfConsumables, transactionType);
		}
		else if (item is UpgradeItem)
		{
			var upgradeItem = (UpgradeItem)item;
			int newLevel = AddItemCount(upgradeItem.upgradableType, 1);
			SaveNewUpgradeValue(upgradeItem.upgradableType, upgradeItem.levelBoosts[newLevel - 1]);
		}
		else
		{
			KeychainPrefs.SetInt(item.productKey, 1);
		}

		KeychainPrefs.Save();
	}

	public bool IsPurchased(string key)
	{
		if(KeychainPrefs.HasKey(key))
		{
			return !(KeychainPrefs.GetInt(key) == 0);
		}

		return false;
	}

	public bool IsNoAdsPurchased()
	{
		if(KeychainPrefs.HasKey(NO_ADS_KEY))
		{
			return KeychainPrefs.GetInt(NO_ADS_KEY) == 1;
		}

		return false;
	}

	public void AchievementComplete(StoreItem item)
	{
		// Consumables are granted every time; other items only while not yet owned.
		if (item.isConsumable || !OwnsItem(item.productKey))
		{
			PurchaseItem(item, PurchaseType.Achievement);
		}

		if("Amazon" == GameConstants.app_platform)
		{
			System.GC.Collect();
		}
	}
}
