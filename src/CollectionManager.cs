/*
 * An empty MonoBehaviour; attaching it adds no behaviour to a GameObject.
 */
using UnityEngine;

public class CollectionManager : MonoBehaviour
{
}
