using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of rings laid along the group's local x axis. The layout sets each ring's height, the
/// shift moves the whole row to another lane of its tile.
/// </summary>
public class RingGroup : MonoBehaviour
{
	public enum RingLayout { NoRings, OnlyFlat, OnlyJump, FlatAndJump, High }

	public bool on;
	public List<Ring> rings;
	public float jumpHeight = 1.2f;
	public float highHeight = 1.2f;

	private Vector3[] basePositions;

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (basePositions != null)
			return;
		if (rings == null || rings.Count == 0)
			rings = new List<Ring>(GetComponentsInChildren<Ring>(true));
		basePositions = new Vector3[rings.Count];
		for (int i = 0; i < rings.Count; i++)
			basePositions[i] = rings[i].transform.localPosition;
	}

	/// <summary>
	/// Shows every ring, flat.
	/// </summary>
	public void On()
	{
		gameObject.SetActive(true);
		ApplyLayout(RingLayout.OnlyFlat);
	}

	/// <summary>
	/// Hides every ring; used when the group goes back to the pool.
	/// </summary>
	public void Off()
	{
		ApplyLayout(RingLayout.NoRings);
	}

	/// <summary>
	/// OnlyJump puts the rings on a parabola peaking at jumpHeight, High lifts them all, FlatAndJump keeps the first half flat
	/// and arcs the rest. Every shown ring is reset to uncollected.
	/// </summary>
	public void ApplyLayout(RingLayout layout)
	{
		Init();
		on = layout != RingLayout.NoRings;
		for (int i = 0; i < rings.Count; i++)
		{
			Ring ring = rings[i];
			float t = (i + 1f) / (rings.Count + 1f);
			float arc = jumpHeight * 4f * t * (1f - t);
			float height = 0f;
			if (layout == RingLayout.OnlyJump || (layout == RingLayout.FlatAndJump && i >= rings.Count / 2))
				height = arc;
			else if (layout == RingLayout.High)
				height = highHeight;
			ring.transform.localPosition = new Vector3(basePositions[i].x, basePositions[i].y + height, basePositions[i].z);
			ring.collected = false;
			ring.movedToHud = false;
			ring.myRenderer.enabled = on;
			ring.myCollider.enabled = on;
		}
	}

	/// <summary>
	/// Moves the row sideways on its tile by shift units (lanes are at -2, 0 and 2).
	/// </summary>
	public void ApplyShift(Tile tile, int shift)
	{
		transform.localPosition = tile.originalRingPos + new Vector3(shift, 0f, 0f);
	}

	public static bool RingLayoutIncludesJump(RingLayout layout)
	{
		return layout == RingLayout.OnlyJump || layout == RingLayout.FlatAndJump;
	}
}
