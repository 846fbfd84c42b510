using UnityEngine;

/// <summary>
/// Item button.
/// use as a base component when a store item needs to appear in store, do not expose with more than UI visibility stuff.
/// </summary>
public class ItemButton : MonoBehaviour {
}
