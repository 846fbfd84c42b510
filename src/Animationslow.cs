using UnityEngine;

/// <summary>
/// Empty behaviour with no state; attaching it has no effect.
/// </summary>
public class Animationslow : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
