/*
 * Lets code find key scene objects by enum value through a static map, which each instance fills
 * in Awake with its own game object. Because the map is static, all instances share it, and
 * entries outlive scene loads until their owner is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectFinder : MonoBehaviour
{
    public enum ObjectName
    {
        GirlfriendAnimation,
        HouseAnimation,
        WindowSmash,
        Tiles,
        TutorialTriggers,
        Pool,
        ClothesDrop,
        AccessoryPool,
        RingDestination,
        WindowNotSmash

    }

    public ObjectName myKey;

    public static Dictionary<ObjectName, GameObject> mapping = new Dictionary<ObjectName, GameObject>();

    void Awake()
    {
        // The first object to wake with a key keeps it, and later duplicates are not registered.
        // Once the first is destroyed, the key stays absent until another object with that key
        // wakes.
        if (!mapping.ContainsKey(myKey))
        {
            mapping.Add(myKey, gameObject);
        }
    }

    void OnDestroy()
    {
        // Only the registrant removes its key, so a later duplicate cannot unregister a live object.
        if (mapping.ContainsKey(myKey) && mapping[myKey] == gameObject)
        {
            mapping.Remove(myKey);
        }
    }
}
