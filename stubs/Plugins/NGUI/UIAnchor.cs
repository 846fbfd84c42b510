// Stand-in for NGUI's UIAnchor: the component type only (src only collects them; no screen layout here).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
