using UnityEngine;
using MiniJSON;

public class VersusStoreManager : StoreManager
{
  public VersusStoreManager()
  {
  }

  #region Initialization
  public override string STORE_ROOT_PATH()
  {
    return "Products";
  }

  public override string DLC_CLOUD_BUCKET()
  {
#if UNITY_ANDROID
    return "Streaker";
#else
    return "Streaker";
#endif
  }

  public override bool DLC_ENABLED()
  {
    return GameConstants.downloadContentEnabled;
  }

  public override string CURRENCY_NAME()
  {
    return "Rings";
  }

  void Start()
  {
    InitStoreManager();
  }

  protected override void InitializePreview()
  {
  }

  public override void UpdateConsumableValues()
  {
  }
  #endregion Initialization

  #region Get Data
  public override int GetCurrentBalance()
  {
    return InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Coins);
  }

  public override bool isOwned(StoreItem storeItem)
  {
    if (storeItem is ConsumableItem || storeItem is UpgradeItem)
      return false;
    return InventoryManager.instance.GetItemCount(storeItem.productKey) > 0;
  }

  public override bool canPurchase(StoreItem storeItem)
  {
    if (storeItem.isConsumable)
    {
      return true;
    }
    if (isOwned(storeItem))
      return false;
    return true;
  }

  public override bool isEquipped(StoreItem storeItem)
  {
    return InventoryManager.instance.IsEquipped(storeItem);
  }
  #endregion Get Data

  #region Purchase And Restore
  public override void purchaseItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType)
  {
    CheckStoreAchievements(storeItem, purchaseType);

    if (storeItem.usesInGameCurrency)
    {
      int cost = storeItem.GetCurrentPrice(this);
      InventoryManager.ComsumableType currencyType = storeItem.GetCurrencyUsed();

      InventoryManager.instance.AddItemCount(currencyType, -cost, InventoryManager.TransactionType.Spent);

      if (currencyType == YerdyHandler.Instance.currencyType)
      {
        Yerdy.PurchasedItem(storeItem.name, "Coin", cost, false);
      }

      string itemID = storeItem.productKey;
      if (storeItem is UpgradeItem)
      {
        UpgradeItem upgradeItem = (UpgradeItem)storeItem;
        int curUpgradeLevel = upgradeItem.GetCurrentUpdateLevel();
        itemID = itemID + "_" + curUpgradeLevel;
      }
    }

    InventoryManager.instance.PurchaseItem(storeItem, purchaseType);
  }
  #endregion Purchase And Restore

  public override void SaveEquippedItem(StoreItem storeItem)
  {
    if (storeItem is EquipableItem)
    {
      InventoryManager.instance.EquipItem(storeItem);
    }
  }

  private void CheckStoreAchievements(StoreItem storeItem, InventoryManager.PurchaseType purchaseType)
  {
  }


}
