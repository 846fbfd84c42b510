/*
 * Empty MonoBehaviour that requires a MoPubManager on the same GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(MoPubManager))]
public class MoPubHandler : MonoBehaviour {
}
