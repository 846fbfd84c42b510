using UnityEngine;

/// <summary>
/// Sits on the body mesh of a store button's 3D rider and starts the button's animations while
/// the mesh is on screen.
/// </summary>
public class Prod3DAnimCtrl : MonoBehaviour
{
	public ProdBut3DModel button3D;

	void OnBecameVisible()
	{
		button3D.PlayAnimations();
	}

	void OnBecameInvisible()
	{
		button3D.StopAnimations();
	}
}
