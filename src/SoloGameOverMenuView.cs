using UnityEngine;

/// <summary>
/// Panel contract for the end-of-solo-run screen; the view reads the run figures from its handler.
/// </summary>
public abstract class SoloGameOverMenuView : UIPanelHelper {
	public abstract void SetHandler(SoloGameOverMenuHandler handler);
}
