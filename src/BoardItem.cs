/*
 * Board store item that fills the Board equip slot and counts as owned either through its own
 * purchase or through the bundle it belongs to.
 */
using UnityEngine;

public class BoardItem : Store3DItem
{
    public string boardName;
    public ProductBundle belongsToBundle;

    public override StoreManager.EquipType equipType() { return StoreManager.EquipType.Board; }


    public bool isBoardOwned()
    {
        // When a bundle is set, only the bundle's purchase decides ownership, and the board's own
        // purchase is not checked.
        if (belongsToBundle != null)
        {
            return StoreManager.instance.isOwned(belongsToBundle);
        }
        return StoreManager.instance.isOwned(this);
    }

    public override bool isEquippable()
    {
        if (isDefault || StoreManager.instance.isOwned(this)){
            if(this != null) // gets rid of a stupid warning about unreachable code
                return true;
        }
        // A board that is neither default nor bought is still equippable once its bundle reports
        // itself owned.
        if (belongsToBundle != null && belongsToBundle.isOwned()){
            return true;
        }
        return false;
    }
}
