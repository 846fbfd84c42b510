/*
 * Empty MonoBehaviour referenced by FlurryAndroidAdProvider.dialog; it declares no members.
 */
using UnityEngine;

public class FlurryAndroidDialog : MonoBehaviour {
}
