/*
 * Turns this object toward the main camera after each frame's updates while its parent Tile is
 * unavailable; it needs a parent carrying a Tile.
 */
using UnityEngine;

public class LookAtScript : MonoBehaviour
{
	public Camera mainCamera;
	Transform myTransform;
	Transform mainCamTransform;
	Tile parent;

	void Start ()
	{
		parent = transform.parent.GetComponent<Tile>();
		mainCamera = Camera.main;
		myTransform = gameObject.transform;
	}

	void LateUpdate(){
		if(!parent.available)
			myTransform.LookAt(Camera.main.transform.position);
	}
}
