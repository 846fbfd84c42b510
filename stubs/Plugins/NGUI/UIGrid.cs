// Stand-in for NGUI's UIGrid: lays its active children out in one row or column of cellWidth x cellHeight cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) children.Add(t);
		}
		if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ? CellPosition(i, 0, depth) : CellPosition(0, i, depth);
		}
	}

	// Local position of the cell in column col and row row.
	protected virtual Vector3 CellPosition(int col, int row, float depth)
	{
		return new Vector3(cellWidth * col, -cellHeight * row, depth);
	}
}
