/*
 * Builds one button per store item that passes this panel's category, subcategory, ownership and
 * visibility filters, using the item's own prefab or a default one, and has a UIGrid reposition
 * them. Navigation methods first return any 3D models held by the buttons to a scene object named
 * CharacterPool, then ask MenuManager to switch panels.
 */
using UnityEngine;
using System.Collections.Generic;

//Specialzied UI Panel class for in game purchases which instantiates all the buttons and passes data to them.
public class ProductPanel : ProductPanelParent {

	public GameObject			buttonContainerPrefab;
	public GameObject			addButtonTo;
	public ButtonScrolling		buttonScroller;

	/// <summary>
	/// An empty list means no filtering on that field; otherwise the item's value must match one
	/// entry.
	/// </summary>
	public List<StoreManager.CategoryType> categoriesToLoad = new List<StoreManager.CategoryType>();
	public List<string>			subcategoriesToLoad	= new List<string>();
	[HideInInspector]
	public Dictionary<StoreManager.EquipType, ProdButEquipBehavior> typeToEquippedNGUI
				= new Dictionary<StoreManager.EquipType, ProdButEquipBehavior>();

	public ProductPanelName		panelName;

	public enum ProductPanelName {
		InGamePurchase,
		InAppPurchase,
	}

	void Start() {
		// Buttons are built once here from the store's item list as it stands at that moment.
		LoadProductsIntoList(StoreManager.instance.GetStoreItems());
	}


	private void LoadProductsIntoList(List<StoreItem> storeItems) {
		foreach (StoreItem product in storeItems) {
			// update the prices
			StoreManager.instance.UpdateCloudPrices(product);
			if (ShouldSkipProduct(product)) continue;

			GameObject buttonPrefab = product.buttonPrefab;
			if (!buttonPrefab) {
				buttonPrefab = buttonContainerPrefab;
			}
			
			GameObject newButtonObj = NGUITools.AddChild(addButtonTo, buttonPrefab);
			ProductButton prodButSc = newButtonObj.GetComponent<ProductButton>();

			prodButSc.InitButton(product, this);
			productButtons.Add(prodButSc);

		}

		// repositionNow asks the UIGrid to lay out the new children, and the scroller's counts are
		// set to the number of buttons built.
		addButtonTo.GetComponent<UIGrid>().repositionNow = true;
		if (buttonScroller) {
			buttonScroller.numberOfItems = productButtons.Count;
			buttonScroller.numberOfElements = productButtons.Count;
			buttonScroller.startOnElement = 0;
		}
	}

	/// <summary>
	/// Checks run in order: category, subcategory, owned-and-hidden, then visibility. With
	/// categoriesToLoad empty and subcategoriesToLoad holding "Boards", a visible item in
	/// subcategory "Boards" is kept unless it is owned and marked hidden-if-owned.
	/// </summary>
	public bool ShouldSkipProduct(StoreItem product) {
		if (categoriesToLoad.Count > 0 && ! categoriesToLoad.Contains(product.myCategory)) return true;
		if (subcategoriesToLoad.Count > 0 && ! subcategoriesToLoad.Contains(product.subCategory)) return true;
		if (product.isHiddenIfOwned && product.isOwned()) return true;
		if (!product.isVisible) return true;
		return false;
	}

	public override void UpdateButtons() {
		if (productButtons != null) {
			foreach (ProductButton button in productButtons) {
				button.UpdateButtonState();
			}
		}
	}

	public void OnBackClicked() {
		PutModelsBackInPool();
		MenuManager.Instance.GoBack();

	}

	//All items that were loaded and show a 3D model get moved to the model pool here
	private void PutModelsBackInPool() {
		GameObject characterPool = GameObject.Find("CharacterPool");
		if (productButtons != null) {
			foreach (ProductButton button in productButtons) {
				// Buttons without a ProdBut3DModel, or whose model is not loaded, are skipped.
				if (button.GetComponent<ProdBut3DModel>() == null || button.GetComponent<ProdBut3DModel>().GetModel() == null) continue;
				GameObject thisButtonsModel = button.GetComponent<ProdBut3DModel>().GetModel();
				// The model is reparented to CharacterPool and set to layer 0 recursively before
				// the button's ResetModel is called.
				thisButtonsModel.transform.parent = characterPool.transform;
				UtilScript.SetLayerRecursively(thisButtonsModel, 0);

				button.GetComponent<ProdBut3DModel>().ResetModel();
			}
		}
	}
	
	public void OpenStorePanel() {
		//Don't want players bouncing between cafes and new characters
		if (subcategoriesToLoad.Contains("Streakers")) {
			return;
		}

		PutModelsBackInPool();
		MenuManager mm = MenuManager.Instance;
		mm.OpenStorePanel();
	}

	public void OpenInAppPanel() {
		// The flag is stored on the first visit, so VisitedIAPStore is logged only once for as
		// long as the key persists.
		if (!KeychainPrefs.HasKey("hasVisitedIAPStore")) {
			// first time player visits store - track it
			KeychainPrefs.SetInt("hasVisitedIAPStore", 1);
			StatsTracking.logEvent("VisitedIAPStore");
		}

		PutModelsBackInPool();
		MenuManager mm = MenuManager.Instance;
		mm.OpenInAppPanel();
	}

	public void OpenBoardStorePanel() {
		// Stays put when this panel already shows Boards.
		if (subcategoriesToLoad.Contains("Boards")) {
			return;
		}

		PutModelsBackInPool();
		MenuManager mm = MenuManager.Instance;
		mm.OpenBoardStorePanel();
	}
}
