using UnityEngine;

/// <summary>
/// Switches the tile weighting as the run goes on: dictionary i applies from
/// dictionaryDistances[i] metres and sets how many ringless tiles must come between ring tiles.
/// </summary>
public class TileWeightManager : MonoBehaviour
{
	/// <summary>
	/// The dictionary in use; -1 before the first one of a run is chosen.
	/// </summary>
	public static int currentDictionary = -1;

	public int[] dictionaryDistances = { 0, 500, 1000 };
	public int[] noRingsPerDictionary = { 1, 2, 3 };
	[HideInInspector]
	public int noRings;

	public void SetDictionaries()
	{
		float distance = PlayerController.GetInstance.Distance;
		int index = 0;
		while (index + 1 < dictionaryDistances.Length && distance >= dictionaryDistances[index + 1])
			index++;
		if (index == currentDictionary)
			return;
		currentDictionary = index;
		noRings = noRingsPerDictionary[index];
		UtilScript.Log("Tile weights: dictionary " + index + " from " + dictionaryDistances[index] + " m");
	}
}
