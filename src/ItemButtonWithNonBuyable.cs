/*
 * Empty ItemButton subclass with no members of its own.
 */
using UnityEngine;

public class ItemButtonWithNonBuyable : ItemButton {
}
