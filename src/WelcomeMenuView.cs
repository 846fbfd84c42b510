using UnityEngine;

/// <summary>
/// Panel contract for the welcome screen; the handler drives it through UpdateState.
/// </summary>
public abstract class WelcomeMenuView : UIPanelHelper {
	public abstract void SetHandler(WelcomeMenuHandler handler);
	public abstract void UpdateState(bool loading, string errorMessage);
}
