using System;
using UnityEngine;

// Attached to a player character instance.
//
// Exposes the player's 3D pieces so that:
//  - we can manipulate its visibility and
//  - in the player store, rotate the player

public class PlayerModelHooks : MonoBehaviour
{
	public Transform head;
	public Transform masterJoint;
	public Transform boardTransform;
	public SkinnedMeshRenderer bodyRenderer;
	public MeshFilter headMesh;
	public MeshFilter boardMesh;
	public Transform[] hands;
	
	[HideInInspector]
	public Renderer headRenderer
	{
		get { return headMesh.GetComponent<Renderer>(); }
	}
	[HideInInspector]
	public Renderer boardRenderer
	{
		get { return boardMesh.GetComponent<Renderer>(); }
	}

	void Awake()
	{
		// Instantiated copies carry "(Clone)" in their name, so only the prefab-named instance
		// gets the store setup below.
		if (name.Contains("Clone")) return;

		// Set up this character for the store

		MiniStoreAnimations miniStoreAnimations = bodyRenderer.gameObject.AddComponent<MiniStoreAnimations>();
		miniStoreAnimations.anim = GetComponent<Animation>();

		// Store clips are looked up by this object's name; if none exist the character keeps only
		// its own clips.
		Animation miniStoreAnims = (Animation)Resources.Load("Animations/StoreAnimations/" + name, typeof(Animation));
		if (miniStoreAnims != null)
		{
			foreach (AnimationState state in miniStoreAnims)
			{
				if (GetComponent<Animation>().GetClip(state.name) == null)
				{
					GetComponent<Animation>().AddClip(state.clip, state.name);
				}
				
				// Every store clip plays at two-thirds speed, including clips the model already
				// had.
				GetComponent<Animation>()[state.name].speed = 2.0f / 3.0f;
			}
		}
		
		miniStoreAnimations.streakerName = name;
		miniStoreAnimations.board = boardMesh.GetComponent<Renderer>();
	}

	public void Renderers(bool turnOn, bool isThirdPerson)
	{
		bodyRenderer.enabled = turnOn;
		boardRenderer.enabled = turnOn;
		HeadRenderer(turnOn, isThirdPerson);
	}

	public void HeadRenderer(bool turnOn, bool isThirdPerson)
	{
		
		// In first person the head stays hidden even when turnOn is true.
		if(!isThirdPerson)
			headRenderer.enabled = false;
		else
			headRenderer.enabled = turnOn;
	}
}
