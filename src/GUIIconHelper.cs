/*
 * Shows an icon sprite inside a frame, either from a given sprite name or by mapping a PowerUps
 * value to its sprite; PowerUps.None hides both the icon and the frame, and each other listed
 * value shows both.
 */
using UnityEngine;

public class GUIIconHelper : MonoBehaviour
{
	public UISprite icon;

	public UISlicedSprite frame;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
	}

	public void SetIcon(string iconName)
	{
		if (icon)
		{
			icon.spriteName = iconName;
		}
	}

	public void SetIcon(PowerUps powerupType)
	{
		if (!icon)
		{
			return;
		}
		// Both are re-enabled first so that an earlier None call does not leave the icon hidden
		// for a real power-up.
		icon.enabled = true;
		frame.enabled = true;
		switch (powerupType)
		{
		case PowerUps.None:
			frame.enabled = false;
			icon.enabled = false;
			icon.spriteName = "gui_icon_pu_none";
			break;
		case PowerUps.Shield:
			icon.spriteName = "gui_icon_pu_shield";
			break;
		case PowerUps.SpeedBoost:
			icon.spriteName = "gui_icon_pu_speed";
			break;
		case PowerUps.MegaBoost:
			icon.spriteName = "gui_icon_pu_mega";
			break;
		case PowerUps.BoltBuster:
			icon.spriteName = "gui_icon_pu_bolt";
			break;
		case PowerUps.BoltMagnet:
			icon.spriteName = "gui_icon_pu_magnet";
			break;
		}
	}
}
