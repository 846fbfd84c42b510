using UnityEngine;

/// <summary>
/// Panel contract for the password screen; the handler drives it through UpdateState.
/// </summary>
public abstract class PasswordMenuView : UIPanelHelper {
	public abstract void SetHandler(PasswordMenuHandler handler);
	public abstract void UpdateState(string userEmail, bool loading, string errorMessage);
}
