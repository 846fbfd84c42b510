/*
 * Empty MonoBehaviour; the class declares no members.
 */
using UnityEngine;

public class CollectionItemList : MonoBehaviour {
}
