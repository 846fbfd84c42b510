/*
 * Consumable store item that pairs an upgrade item with a power-up type.
 */
using UnityEngine;

public class MountItem : ConsumableItem
{
	public UpgradeItem mountUpgrade;

	public PowerupManager.PowerupType mountType;
}
