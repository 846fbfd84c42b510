/*
 * Base for store items that occupy an equip slot and carry coin, dollar and trophy bonuses.
 */
using UnityEngine;

public abstract class EquipableItem : StoreItem{
	public abstract StoreManager.EquipType equipType();
	public float coinMultiplier;
	public float chanceForDollar;
	public float chanceForTrophy;
}	
