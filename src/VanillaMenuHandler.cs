using UnityEngine;

/// <summary>
/// Plain menu for a panel with no handler of its own: it shows and hides the panel on its
/// GameObject (or the GameObject itself), with the three menu options set in the inspector. A
/// product panel is dismissed, so its return delegate runs when the menu is left.
/// </summary>
public class VanillaMenuHandler : MonoBehaviour, IMenuHandler {
	public bool showBanners = false;
	public bool canUseBackButton = true;
	public bool addToMenuStack = true;

	public bool ShowBanners {
		get {
			return showBanners;
		}
	}

	public bool CanUseBackButton {
		get {
			return canUseBackButton;
		}
	}

	public bool AddToMenuStack {
		get {
			return addToMenuStack;
		}
	}

	public void Activate() {
		UIPanelHelper panel = GetComponent<UIPanelHelper>();
		if (panel != null) {
			panel.Show();
		} else {
			NGUITools.SetActive(gameObject, true);
		}
	}

	public void Deactivate() {
		UIPanelHelper panel = GetComponent<UIPanelHelper>();
		ProductPanelParent productPanel = panel as ProductPanelParent;
		if (productPanel != null) {
			productPanel.DismissPanel();
		} else if (panel != null) {
			panel.Hide();
		} else {
			NGUITools.SetActive(gameObject, false);
		}
	}
}
