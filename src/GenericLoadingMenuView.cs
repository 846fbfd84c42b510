using UnityEngine;

/// <summary>
/// Panel contract for the loading screens of the server handlers: one progress or result message.
/// </summary>
public abstract class GenericLoadingMenuView : UIPanelHelper {
	public abstract void UpdateMessage(string message);
}
