using UnityEngine;

/// <summary>
/// The pursuer of the chase meter (left from the older game). targetStep counts the steps it is
/// behind the player; CalculateOffset turns that into the 0..1 gap the meter draws.
/// </summary>
public class Chaser : ChaseObject
{
	public static Chaser instance;

	public bool tackle;
	public float maxSteps = 6f;

	public ChaseMeterFaceGroup GetFaceGroup
	{
		get
		{
			if (face == null)
				face = GetComponent<ChaseMeterFaceGroup>();
			return face;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public float CalculateOffset()
	{
		return Mathf.Clamp01(targetStep / maxSteps);
	}
}
