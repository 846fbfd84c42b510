/*
 * An empty component type with no fields or behavior of its own.
 */
using UnityEngine;

public class InGameHUD : MonoBehaviour {
}
