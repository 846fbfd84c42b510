/*
 * Steps all six arrow sprite animations together, first after rate seconds and then every rate
 * seconds, starting from Start.
 */
using UnityEngine;

public class ArrowAnimator : MonoBehaviour
{
	public UIManualSpriteAnimation 	leftArrow1, leftArrow2, leftArrow3;
	public UIManualSpriteAnimation 	rightArrow1, rightArrow2, rightArrow3;
	public float					rate = 0.15f;
	
	void Start ()
	{
		InvokeRepeating("Flash", rate, rate);
	}
	
	void Flash()
	{
		leftArrow1.Step();
		leftArrow2.Step();
		leftArrow3.Step();
		rightArrow1.Step();
		rightArrow2.Step();
		rightArrow3.Step();
	}
}
