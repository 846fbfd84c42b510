using UnityEngine;

/// <summary>
/// Panel contract for the head-to-head results screen; the opponent user is given when the game
/// record does not exist yet.
/// </summary>
public abstract class VersusMenuView : UIPanelHelper {
	public abstract void SetHandler(VersusMenuHandler handler);
	public abstract void UpdateDisplay(BSGame game, GameState gameState, BSUser oppUser);
}
