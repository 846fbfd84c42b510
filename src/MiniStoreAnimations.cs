using UnityEngine;

/// <summary>
/// Sits on the body mesh of a store preview rider: while the mesh is on screen the rider plays its
/// store idle ("storeIdle" + name) with the board hidden.
/// </summary>
public class MiniStoreAnimations : MonoBehaviour
{
	public Animation anim;
	public string streakerName;
	public Renderer board;

	void OnBecameVisible()
	{
		if (anim == null || anim["storeIdle" + streakerName] == null)
			return;
		board.enabled = false;
		anim.Play("storeIdle" + streakerName);
	}

	void OnBecameInvisible()
	{
		if (anim == null)
			return;
		anim.Stop();
		board.enabled = true;
	}
}
