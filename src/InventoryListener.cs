/*
 * Base for components that receive an inventory count through UpdateInventory.
 */
using UnityEngine;

public abstract class InventoryListener : MonoBehaviour {
	
	#region abstract functions
	abstract public void UpdateInventory(int count);
	#endregion
}
