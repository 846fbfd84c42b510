using UnityEngine;

/// <summary>
/// Counts rendered frames against real time; StopAndGetAverage returns the frames per second
/// since the last call (NaN when no time has passed) and starts a new count.
/// </summary>
public class HUDFPS : MonoBehaviour
{
	public static HUDFPS instance;

	private int frames;
	private float startTime;

	void Awake()
	{
		instance = this;
		startTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		frames++;
	}

	public float StopAndGetAverage()
	{
		float average = frames / (Time.realtimeSinceStartup - startTime);
		frames = 0;
		startTime = Time.realtimeSinceStartup;
		return average;
	}
}
