// The "Game" scene, store part: the store, board store and in-app panels with their product buttons, and the board model pool.
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	static partial void BuildStore()
	{
		GuiMainMenu main = s_Ui.Find("MainMenu").GetComponent<GuiMainMenu>();

		// Riders, game modes, upgrades and the rest in one panel; boards, with their models, in the other.
		ProductPanel store = main.storePanel;
		StorePanel(store, main, ProductButtonPrefab("ProductButton", false), "Streakers", "GameModes", "Upgrades", "Consumables", "Apps");
		Button(store.transform, "OpenBoardStorePanel", store.gameObject, "OpenBoardStorePanel");
		Button(store.transform, "OpenInAppPanel", store.gameObject, "OpenInAppPanel");
		ProductPanel boards = main.boardsStorePanel;
		StorePanel(boards, main, ProductButtonPrefab("BoardButton", true), "Boards");
		Button(boards.transform, "OpenStorePanel", boards.gameObject, "OpenStorePanel");
		Button(boards.transform, "OpenInAppPanel", boards.gameObject, "OpenInAppPanel");
		Transform pool = Obj("CharacterPool").transform;
		foreach (BoardItem board in Resources.LoadAll<BoardItem>("Products"))
		{
			Obj(board.objectName, pool).AddComponent<MeshRenderer>();
		}

		// The in-app panel's buttons carry their products, as set in the editor; the starter bundle sits on the specials tab.
		ProductInAppPanel inApp = main.inAppPanel;
		inApp.mainMenuHandler = main;
		((InAppPurchaseManager)Singletons[typeof(InAppPurchaseManager)]).inAppPanel = inApp;
		Button(inApp.transform, "OnBackClicked", null, "GoBack").AddComponent<BackButton>();
		Balance(inApp);
		foreach (string key in new[] { "SmallCoins", "MedCoins", "BigCoins", "MegaCoins", "SpinsPack", "NoAds", "ExtraSlot" })
		{
			InAppButton(inApp.transform, "Products/" + key);
		}
		inApp.specialsTab = Obj("Specials", inApp.transform);
		InAppButton(inApp.specialsTab.transform, "ProductBundles/BeginnerBundle");

		main.CoinCountLable = Balance(main, "CoinCountLable");
		main.bundleButton = Button(main.transform, "BuyBundle", main.gameObject, "BuyBundle").GetComponent<UIButton>();
		GameObject sale = Obj("SaleIcon", main.transform.Find("OnBoardStoreClicked"));
		sale.AddComponent<MeshRenderer>();
		sale.AddComponent<SaleIcon>().saleSectionName = "Boards";
	}

	static void StorePanel(ProductPanel panel, GuiMainMenu main, GameObject button, params string[] subcategories)
	{
		panel.mainMenuHandler = main;
		panel.buttonContainerPrefab = button;
		panel.addButtonTo = Obj("Grid", panel.transform);
		panel.addButtonTo.AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
		panel.buttonScroller = panel.addButtonTo.AddComponent<ButtonScrolling>();
		panel.categoriesToLoad.Add(StoreManager.CategoryType.InGameCurrency);
		panel.subcategoriesToLoad.AddRange(subcategories);
		Balance(panel);
	}

	/// The bucks balance, kept up to date by the inventory; tapping it opens the in-app panel.
	static UILabel Balance(Component panel, string name = "Bucks")
	{
		UILabel count = Add<UILabel>(name, panel.transform);
		count.gameObject.AddComponent<BoxCollider>();
		count.gameObject.AddComponent<UIButtonMessage>().functionName = "OpenInAppPanel";
		ConsumablesWidgetNGUI widget = count.gameObject.AddComponent<ConsumablesWidgetNGUI>();
		widget.countText = count;
		widget.consumableType = InventoryManager.ComsumableType.Bucks;
		return count;
	}

	static UILabel Label(GameObject parent, string name, string text = "", bool active = true)
	{
		UILabel label = Add<UILabel>(name, parent.transform, active);
		label.text = text;
		return label;
	}

	/// The button a product panel makes for each product: name, description, price, buy, equip, the equipped and sale marks.
	static GameObject ProductButtonPrefab(string name, bool withModel)
	{
		return Prefab(name, go =>
		{
			ProductButton button = go.AddComponent<ProductButton>();
			go.AddComponent<NamedAfterProduct>();
			button.nameTextOverlay = Label(go, "Name");
			button.descTextOverlay = Label(go, "Desc");
			button.costTextOverlay = Label(go, "Price");
			button.buyButton = Button(go.transform, "Buy", go, "HandleBuyClick").GetComponent<UIButton>();
			button.saleIcon = Label(go, "Sale", "SALE", false).gameObject;
			go.AddComponent<ProductButtonPrice>().priceText = button.costTextOverlay;
			ProdButEquipBehavior equip = go.AddComponent<ProdButEquipBehavior>();
			equip.equipButton = Button(go.transform, "Equip", go, "HandleEquipClicked").GetComponent<UIButton>();
			equip.equipButton.gameObject.SetActive(false);
			equip.equipMarkerSprite = Label(go, "Equipped", "EQUIPPED", false).gameObject;
			// An item that an achievement unlocks: locked, with the achievement's text and progress, until it is done.
			ProdButUnlockBehavior unlock = go.AddComponent<ProdButUnlockBehavior>();
			unlock.buyButton = button.buyButton;
			unlock.lockedSprite = Label(go, "Locked", "LOCKED", false).gameObject;
			unlock.unlockLabel = Label(go, "Unlock");
			if (withModel) go.AddComponent<ProdBut3DModel>();
		});
	}

	/// An in-app panel button with its product; the price comes from the store through InAppPriceDisplay.
	static void InAppButton(Transform parent, string path)
	{
		StoreItem item = Resources.Load<StoreItem>(path);
		GameObject go = Obj(item.productKey, parent);
		ProductButton button = go.AddComponent<ProductButton>();
		button.product = item;
		button.nameTextOverlay = Label(go, "Name");
		button.descTextOverlay = Label(go, "Desc");
		button.buyButton = Button(go.transform, "Buy", go, "HandleBuyClick").GetComponent<UIButton>();
		UILabel price = Label(go, "Price");
		go.AddComponent<ProductButtonPrice>().priceText = price;
		go.AddComponent<InAppPriceDisplay>().Target = price;
	}
}

/// Names a product panel's button after its product once the panel has set it, so a typed click can pick one
/// (in Unity the player picks it by sight).
sealed class NamedAfterProduct : MonoBehaviour
{
	void Start()
	{
		name = GetComponent<ProductButton>().product.productKey;
	}
}
