// Stand-in for NGUI's UIButton: the tween target and the enabled state, kept on the collider as NGUI does.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;

	// A button without an enabled collider cannot be hit, so NGUI keeps its enabled state there.
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}
}
