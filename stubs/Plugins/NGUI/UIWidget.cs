// Stand-in for NGUI's UIWidget: colour and depth state only, nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
}
