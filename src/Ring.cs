using UnityEngine;

/// <summary>
/// One collectable bolt of a RingGroup: a trigger tagged "Ring" that RingCollect flies to the HUD
/// counter.
/// </summary>
public class Ring : MonoBehaviour
{
	public bool collected;
	public bool movedToHud;
	public Collider myCollider;
	public Renderer myRenderer;

	void Awake()
	{
		if (myCollider == null)
			myCollider = GetComponent<Collider>();
		if (myRenderer == null)
			myRenderer = GetComponent<Renderer>();
	}
}
