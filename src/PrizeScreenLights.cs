using UnityEngine;

public class PrizeScreenLights : MonoBehaviour
{	
	public Renderer[] leftLights;
	public Renderer[] rightLights;
	
	private int currLight = 0;
	
	// Use this for initialization
	void Start ()
	{
		// The repeating call is not run synchronously, so the loops below switch every light off
		// before the first blink.
		InvokeRepeating("BlinkLights", 0.0f, 0.35f);
		
		for(int i = 0; i < leftLights.Length; i++)
		{
			leftLights[i].enabled = false;
		}
		
		for(int i = 0; i < rightLights.Length; i++)
		{
			rightLights[i].enabled = false;
		}
	}
		
	//Displays a set of lights, turns off the last set.
	void BlinkLights()
	{
		//gameObject.active added per customer reported bug where screen was not unloaded.
		if(gameObject.activeSelf == true)
		{
			// Both arrays share one index, so rightLights needs at least as many entries as
			// leftLights.
			leftLights[currLight].enabled = false;
			rightLights[currLight].enabled = false;
			
			currLight++;
			
			// Wraps on the length of leftLights; with 4 lights the lit pair cycles 1, 2, 3, 0.
			if(currLight >= leftLights.Length)
			{
				currLight = 0;
			}
			
			leftLights[currLight].enabled = true;
			rightLights[currLight].enabled = true;
		}
	}
}
