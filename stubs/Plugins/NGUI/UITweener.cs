// Stand-in for NGUI's UITweener: the base type only (src keeps arrays of them and never drives them).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
}
