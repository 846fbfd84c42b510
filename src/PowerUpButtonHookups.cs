using UnityEngine;

/// <summary>
/// One HUD power-up button: the widgets GameHud drives and the power-up it currently stands for.
/// </summary>
public class PowerUpButtonHookups : MonoBehaviour {
	public UIWidgetHelper widgetHelper;
	public UIWidgetHelper badgeWidgetHelper;
	public GUIIconHelper iconHelper;
	public UIButtonMessage buttonControl;
	public UILabel label;

	private PowerUps powerUpType = PowerUps.None;

	public void SetType(PowerUps type) {
		powerUpType = type;
	}

	/// <summary>
	/// Hides object.GetType on purpose: GameHud compares the result with a PowerUps value.
	/// </summary>
	public new PowerUps GetType() {
		return powerUpType;
	}
}
