using UnityEngine;

/// <summary>
/// Panel contract for the solo briefing shown before an avalanche run.
/// </summary>
public abstract class SoloPreGameMenuView : UIPanelHelper {
	public abstract void SetHandler(SoloPreGameMenuHandler handler);
}
