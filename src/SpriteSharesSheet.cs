using UnityEngine;

/// <summary>
/// Marks a sprite drawn by the Renderer on the same object from a shared sprite-sheet material;
/// its users reach that Renderer through GetComponent.
/// </summary>
public class SpriteSharesSheet : MonoBehaviour
{
}
