/*
 * Declares a component type with no members of its own beyond MonoBehaviour.
 */
using UnityEngine;

public class BucksWidget : MonoBehaviour {
}
