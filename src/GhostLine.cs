using UnityEngine;

/// <summary>
/// The rival's marker in a replayed race. From StartLine on it moves down the track as the
/// rival did: GameState holds the rival's race time at every 25 m (in time/1.5 units, as
/// PlayerController records them), and the marker is placed between the two samples around the
/// current race time.
/// </summary>
public class GhostLine : MonoBehaviour
{
	const float SAMPLE_DISTANCE = 25f;

	private float[] samples;
	private float startTime;
	private float startZ;

	public void StartLine(float startTime)
	{
		Profile.StartProfile("GhostLine StartLine");
		this.startTime = startTime;
		samples = GameState.instance.GetPlayerData();
		startZ = transform.position.z;
	}

	void Update()
	{
		if (samples == null || samples.Length == 0)
			return;
		Vector3 position = transform.position;
		position.z = startZ + DistanceAt((Time.time - startTime) / 1.5f);
		transform.position = position;
	}

	/// <summary>
	/// Sample i is the time at (i + 1) * 25 m; past the last sample the marker stays at the end.
	/// </summary>
	float DistanceAt(float raceTime)
	{
		float previous = 0f;
		for (int i = 0; i < samples.Length; i++)
		{
			if (raceTime < samples[i])
			{
				float span = samples[i] - previous;
				float part = span > 0f ? (raceTime - previous) / span : 1f;
				return SAMPLE_DISTANCE * (i + Mathf.Clamp01(part));
			}
			previous = samples[i];
		}
		return SAMPLE_DISTANCE * samples.Length;
	}
}
