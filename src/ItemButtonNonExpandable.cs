/*
 * Empty subclass of ItemButtonWithNonBuyable with no members of its own.
 */
using UnityEngine;

public class ItemButtonNonExpandable : ItemButtonWithNonBuyable {
}
