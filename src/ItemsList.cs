/*
 * Empty MonoBehaviour; the class declares no members.
 */
using UnityEngine;

public class ItemsList : MonoBehaviour {
}
