/*
 * Equipable store item that reports the Fun equip slot and nothing else.
 */
using UnityEngine;

public class FunItem : EquipableItem {
	public override StoreManager.EquipType equipType() { return StoreManager.EquipType.Fun; }
}
