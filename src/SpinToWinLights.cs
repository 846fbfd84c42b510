using System.Collections;
using UnityEngine;

/// <summary>
/// Marquee lights of the spinner. SpinnerManager runs Lights and Title as coroutines while its
/// panel is up, and AwardPrize once per win; each loop ends when this object goes inactive.
/// </summary>
public class SpinToWinLights : MonoBehaviour
{
	// Bulbs around the machine; odd and even bulbs take turns.
	public GameObject[] lights;
	// Title letters, lit one by one and then all together.
	public GameObject[] titleLetters;
	public float lightInterval = 0.3f;
	public float titleInterval = 0.15f;
	public int awardFlashes = 6;
	public float awardFlashInterval = 0.1f;

	private bool awarding;

	public IEnumerator Lights()
	{
		int phase = 0;
		// A flash cut short by the panel closing must not hold the bulbs on the next opening.
		awarding = false;
		while (gameObject.activeInHierarchy)
		{
			if (!awarding)
			{
				for (int i = 0; i < lights.Length; i++)
				{
					NGUITools.SetActive(lights[i], i % 2 == phase);
				}
				phase = 1 - phase;
			}
			yield return new WaitForSeconds(lightInterval);
		}
	}

	public IEnumerator Title()
	{
		int lit = 0;
		while (gameObject.activeInHierarchy)
		{
			// Letters up to lit are on; one step past the last letter all stay on for a beat.
			for (int i = 0; i < titleLetters.Length; i++)
			{
				NGUITools.SetActive(titleLetters[i], i < lit);
			}
			lit = lit > titleLetters.Length ? 0 : lit + 1;
			yield return new WaitForSeconds(titleInterval);
		}
	}

	/// <summary>
	/// Flashes every bulb on and off together, then hands the bulbs back to Lights.
	/// </summary>
	public IEnumerator AwardPrize()
	{
		awarding = true;
		for (int n = 0; n < awardFlashes * 2; n++)
		{
			foreach (GameObject bulb in lights)
			{
				NGUITools.SetActive(bulb, n % 2 == 0);
			}
			yield return new WaitForSeconds(awardFlashInterval);
		}
		awarding = false;
	}
}
