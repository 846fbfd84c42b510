/*
 * Store item for a stack of consumables of one type, flagged consumable on Awake.
 */
using UnityEngine;

public class ConsumableItem : StoreItem
{
    public InventoryManager.ComsumableType consumableType;
    public int numberOfConsumables;

	private void Awake()
	{
        isConsumable = true;
	}
}
