using UnityEngine;

/// <summary>
/// Marker for the old Facebook connect screen object that SocialManager.fbConnectScreen points at;
/// no code drives it.
/// </summary>
public class FBConnectScreen : MonoBehaviour
{
}
