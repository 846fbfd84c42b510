/*
 * Abstract panel that ChooseGameHandler drives with its handler reference and with loading and
 * error state.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ChooseGameView : UIPanelHelper {
    public abstract void SetHandler(ChooseGameHandler handler);
	public abstract void UpdateState(bool loading, string errorMessage);
}
