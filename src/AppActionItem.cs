using UnityEngine;

/// <summary>
/// Item that takes the player somewhere else outside the game (i.e. the apple store)
/// </summary>
public class AppActionItem : StoreItem
{
    /// <summary>
    /// Target address opened for this item.
    /// </summary>
    public string appActionURL;
}
