// Stand-in for the MoPub iOS plugin's event component MoPubManager (the game only requires it on its object).
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
}
