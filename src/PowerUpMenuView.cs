using UnityEngine;

/// <summary>
/// Panel contract for the power-up picker shown before a run.
/// </summary>
public abstract class PowerUpMenuView : UIPanelHelper {
	public abstract void SetHandler(PowerUpsMenuHandler handler);
}
