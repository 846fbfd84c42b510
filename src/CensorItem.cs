/*
 * Equipable store item whose only behavior is to report the Censor equip slot.
 */
using UnityEngine;

public class CensorItem : EquipableItem{
	public override StoreManager.EquipType equipType() { return StoreManager.EquipType.Censor; }
}
