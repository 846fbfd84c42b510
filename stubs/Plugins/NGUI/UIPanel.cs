// Stand-in for NGUI's UIPanel: nothing is drawn, so there are no draw calls to rebuild.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// NGUI rebuilds the panel's draw calls here; the stand-in draws nothing, so widget state is already current.
	public void Refresh()
	{
	}
}
