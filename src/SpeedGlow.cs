using UnityEngine;

/// <summary>
/// The glow drawn around the rider at boost speed; ToggleGlow shows or hides its renderers.
/// </summary>
public class SpeedGlow : MonoBehaviour
{
	public void ToggleGlow(bool turnOn)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = turnOn;
	}
}
