using UnityEngine;

/// <summary>
/// A trigger on the tutorial track. Reaching it moves the tutorial to its state, makes it the
/// respawn point and shows its message; a fail trigger sends the rider back to the last respawn
/// point instead.
/// </summary>
public class TutorialTriggerMessage : MonoBehaviour
{
	public int tutorialState;
	public string message;
	public bool failTrigger;

	void OnTriggerEnter(Collider other)
	{
		TileGenerator tileGenerator = TileGenerator.GetInstance;
		PlayerController player = other.GetComponent<PlayerController>();
		if (!tileGenerator.tutorial || player == null)
			return;
		if (failTrigger)
		{
			player.TutorialReset();
			return;
		}
		tileGenerator.tutorialState = tutorialState;
		player.lastTutorialState = tutorialState;
		player.lastTutorialPosition = player.transform.position;
		GameHud.GetInstance.ShowText(message);
	}
}
