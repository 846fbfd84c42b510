using UnityEngine;

/// <summary>
/// Base of the NGUI panels: Show and Hide switch the panel's GameObject on and off.
/// </summary>
public class UIPanelHelper : MonoBehaviour
{
	public virtual void Show()
	{
		NGUITools.SetActive(gameObject, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	// Hook for panels that refresh their contents each time they are shown; the base has nothing to set up.
	protected virtual void OnEnable()
	{
	}
}
