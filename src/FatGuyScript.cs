using UnityEngine;

/// <summary>
/// Marks the character figure of a tile accessory (left from the older game).
/// </summary>
public class FatGuyScript : MonoBehaviour
{
}
