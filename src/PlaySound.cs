/*
 * Holds an audio clip reference; its start and collision handlers are empty.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioClip	soundToPlay;

	void Start () {
	
	}
	
	void  OnCollisionEnter (Collision collider) {
	}
}
