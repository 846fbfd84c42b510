using UnityEngine;

/// <summary>
/// A UIGrid whose first cell sits at offset instead of at the grid's origin (set repositionNow to lay
/// the children out again).
/// </summary>
public class UIGridOffset : UIGrid
{
	public Vector3 offset;

	protected override Vector3 CellPosition(int col, int row, float depth)
	{
		Vector3 pos = base.CellPosition(col, row, depth);
		return new Vector3(pos.x + offset.x, pos.y + offset.y, pos.z);
	}
}
