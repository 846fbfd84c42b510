/*
 * Declares a component type with no members of its own beyond MonoBehaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferwallButton : MonoBehaviour {
}
