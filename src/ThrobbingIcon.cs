/*
 * Sets up a scale pulse for an icon. Throb records the current scale and a scaled target, works
 * out how many oscillations fit and how long each lasts, and marks the icon as throbbing.
 * StopThrob restores the original scale and tag. A static list of live instances lets
 * StopAllThrobs end every pulse; instances join on Start and leave on OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThrobbingIcon : MonoBehaviour {
	private int oscillations;
	private int currOscillation;
	private float oscilDuration;

	public bool isThrobbing = false;
	public Vector3 startScale = new Vector3(1, 1, 1);
	private Vector3 targetScale = new Vector3(1, 1, 1);
	public string myTag;
	static List<ThrobbingIcon> allThrobbables = new List<ThrobbingIcon>();

	// Use this for initialization
	void Start () {
		transform.gameObject.tag = "THROB";
		startScale = transform.localScale;
		allThrobbables.Add(this);
	}

	void OnDestroy()
	{
		StopThrob();
		allThrobbables.Remove(this);
	}
	
	public static void StopAllThrobs()
	{
		foreach (ThrobbingIcon throb in allThrobbables)
		{
			throb.StopThrob();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Throb(float duration, float speed, float throbSize)
	{
		StopThrob ();

		startScale = transform.localScale;
		targetScale = new Vector3(transform.localScale.x * throbSize, transform.localScale.y * throbSize, transform.localScale.z * throbSize);
		// For example, speed 4 and duration 1.5 give 6 oscillations of 0.25 s each; a product
		// under 1 gives 0 oscillations.
		oscillations = (int)(speed * duration);
		oscilDuration = duration / oscillations;
		currOscillation = 0;
		if (isThrobbing == false)
		{
			isThrobbing = true;
			DoThrob();
		}
		else 
		{
			UtilScript.LogError("Already throbbing?!");
		}
	}
	
	public void StopThrob()
	{
		if (isThrobbing == false) return;

		// Pushes the counter past any oscillation count so DoThrob stops.
		currOscillation = 9999;
		transform.localScale = startScale;
		gameObject.tag = myTag;
		isThrobbing = false;
	}
	
	private void DoThrob()
	{
		try {
			if (gameObject != null && transform != null && (currOscillation < oscillations || transform.localScale.x != startScale.x))
		{
			Vector3 throbScale = targetScale;
			if (currOscillation % 2 != 0) throbScale = startScale;
			currOscillation++;
		}
		else
		{
			transform.localScale = startScale;
			isThrobbing = false;
		}
		} catch(System.Exception problem) {
			UtilScript.Log(problem.Message);
		}
	}

	private void ResetScale()
	{
		isThrobbing = false;
		transform.localScale = startScale;
	}
}
