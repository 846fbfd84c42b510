using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides or shows a control without deactivating it: ControlVisible switches off the widgets and
/// colliders under it (so a hidden button cannot be hit) and restores exactly those it switched off.
/// ActivateChildren switches the child objects themselves on or off.
/// </summary>
public class UIWidgetHelper : MonoBehaviour
{
	private bool controlVisible = true;
	private List<UIWidget> hiddenWidgets = new List<UIWidget>();
	private List<Collider> hiddenColliders = new List<Collider>();

	public bool ControlVisible
	{
		get { return controlVisible; }
		set
		{
			controlVisible = value;
			if (value)
			{
				foreach (UIWidget widget in hiddenWidgets)
				{
					if (widget) widget.enabled = true;
				}
				foreach (Collider col in hiddenColliders)
				{
					if (col) col.enabled = true;
				}
				hiddenWidgets.Clear();
				hiddenColliders.Clear();
			}
			else
			{
				foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
				{
					if (widget.enabled)
					{
						widget.enabled = false;
						hiddenWidgets.Add(widget);
					}
				}
				foreach (Collider col in GetComponentsInChildren<Collider>(true))
				{
					if (col.enabled)
					{
						col.enabled = false;
						hiddenColliders.Add(col);
					}
				}
			}
		}
	}

	public void ActivateChildren(bool activate)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			NGUITools.SetActive(transform.GetChild(i).gameObject, activate);
		}
	}
}
