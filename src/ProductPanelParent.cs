using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Base class for product panels; doesn't instantiate buttons.
//For those with instantiation and/or sub category selection functionality, see subclass ProductPanel.cs and SubcategorizedProductPanel.cs
public abstract class ProductPanelParent : UIPanelHelper {
	public delegate void OnReturn();
	public OnReturn 				onReturnDelegate;
	
	//Animated panel tweens which are slideables from an off the screen position.
	public UITweener[]				animatedPanelTweens;
	public GuiMainMenu 				mainMenuHandler;
	[HideInInspector]
	public List<ProductButton> productButtons;
	
	private UIAnchor[] 				anchors;
	
	public abstract void UpdateButtons();
	
	/// <summary>
	/// Anchors are cached, but the lookup repeats while none are found.
	/// </summary>
	private UIAnchor[] GetAnchors() {
		if (anchors == null || anchors.Length == 0) {
			anchors = gameObject.GetComponentsInChildren<UIAnchor>();
		}
		
		return anchors;
	}
	
	public override void Show() {
		base.Show();
		// Started by name, so it can only be stopped by that same name.
		StartCoroutine("UpdateButtonsDelay");
	}
	
	//Just wait for a frame then update buttons.
	//Note this may be an anti-pattern.
	IEnumerator UpdateButtonsDelay() {
		yield return new WaitForEndOfFrame();
		UpdateButtons();
	}
	
	public void DismissPanel() {
		// The panel is hidden before the delegate runs, so the callback sees it hidden.
		Hide();
		if (onReturnDelegate != null) {	
			onReturnDelegate();
		}
	}
}
