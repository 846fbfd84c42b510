using UnityEngine;


//Specialzied UI Panel class for IAP related in game purchases.
public class ProductInAppPanel : ProductPanelParent {

	public  GameObject 	specialsTab;

	private bool  		bundleAvail	= false;
	private bool		_configured = false;

	void Start() {
		// Setup waits for Purchaser to initialise. Update retries every frame until _configured is
		// set.
		if (!_configured && Purchaser.instance.IsInitialized())  {
			SetupStoreButtons();
			AddressBundles();
		}
	}

	private void Update() {
		// A bit of a hack to setup the panel as soon as possible
		// If the store is open sometime later than GameController's first awake, it should be configured before the panel is shown
		if (!_configured && Purchaser.instance.IsInitialized())  {
			SetupStoreButtons();
			AddressBundles();
		}
	}

	// Need buttons to be set up at different times so that we can access them
	public void SetupStoreButtons() {
		// Set first so Update stops retrying and setup runs once.
		_configured = true;

		ProductButton[] buttons = GetComponentsInChildren<ProductButton>();

		foreach (ProductButton button in buttons) {
			Debug.Log("Setting up store button: " + button.product.productKey);

			// NoAds shows only on iOS-Free and Google, and only while unowned. Removed buttons
			// never enter productButtons.
			if ("NoAds" == button.product.productKey && "iOS-Free" != GameConstants.app_platform && "Google" != GameConstants.app_platform) {
				Debug.Log("Disabling NoAds button for curr platform");
				NGUITools.SetActive(button.gameObject, false);
				Destroy(button.gameObject);
				continue;
			}

			if ("NoAds" == button.product.productKey && InventoryManager.instance.IsNoAdsPurchased()) {
				Debug.Log("Own no-ads, so hide NoAds button");
				NGUITools.SetActive(button.gameObject, false);
				Destroy(button.gameObject);
				continue;
			}

			// The specials tab shows only if at least one visible bundle button exists.
			if (button.product is ProductBundle && button.product.isVisible)
			    bundleAvail = true;

			Debug.Log("Adding button " + button.name);
			productButtons.Add(button);
			button.InitButton(this);
		}
	}


	public override void UpdateButtons() {
		if (productButtons != null) {
			foreach (ProductButton button in productButtons) {
				if ( button == true && button != null ) {
					button.UpdateButtonState();
				}
				// hide the NoAds button if it's been purchased
				if ("NoAds" == button.product.productKey && InventoryManager.instance.IsNoAdsPurchased()) {
					NGUITools.SetActive(button.gameObject, false);
				}
			}
		}
	}

	protected void AddressBundles() {
		// The specials tab is hidden when the time tracker says not to display it or no bundle is
		// available.
		if(!StarterBundleTimeTracker.GetInstance.ShouldDisplay() || !bundleAvail)
		{
			if(specialsTab != null){
				Debug.Log("Disable bundle, bundle avail: " + bundleAvail + ", time left should display: " + StarterBundleTimeTracker.GetInstance.ShouldDisplay());
				NGUITools.SetActive(specialsTab, false);
			}
		}
		else
		{
			NGUITools.SetActive(specialsTab, true);
		}
	}
}
