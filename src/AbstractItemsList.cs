/*
 * Abstract base for store item lists. Subclasses load and unload ItemButton entries, either from a
 * predefined id list or by category, keep them in storeItemButtons and raise onFinishedLoading
 * when done; typeToEquipped maps an equip type to a button.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractItemsList : MonoBehaviour {
	public OnFinishedLoading onFinishedLoading;
	public List<ItemButton>   storeItemButtons;
	public abstract void LoadListItems(List<int> predefinedList = null);
	public abstract void LoadListItemsByCategory(params StoreManager.CategoryType[] categories);
	public abstract void UnloadListItems();
	public Dictionary<StoreManager.EquipType, ItemButton> typeToEquipped = new Dictionary<StoreManager.EquipType, ItemButton>();

	public delegate void OnFinishedLoading();

	public void UpdateAffordability() {
		if (storeItemButtons != null) {
			foreach (ItemButton ib in storeItemButtons) {
			}
		}
	}

	/// <summary>
	/// Optional hooks with empty default bodies, so a subclass overrides only the ones it needs.
	/// </summary>
	public virtual void LoadListItemsBySubCategory(string[] subCategory) {}
	public virtual void ListItemResized() {}
	public virtual void CancelLoad() {}
	public virtual void ResetIsLoading() {}
}
