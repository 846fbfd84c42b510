using UnityEngine;

/// <summary>
/// Sorted by name so each reel lays out its symbols in the same order.
/// </summary>
public class ReelSymbol : MonoBehaviour, System.IComparable<ReelSymbol>
{
    public bool isFiller;

    public UISprite sprite
    {
        get
        {
            return GetComponent<UISprite>();
        }
    }

    // this should sort the symbols by name, which is all you need
    // because it's a mono behaviour you can sort it like so
    //
    // symbols.Sort();
    //
    // before doing your stuff
    public int CompareTo(ReelSymbol obj)
    {
        // Culture-sensitive string comparison of the GameObject names.
        return this.name.CompareTo(obj.name);
    }
}
