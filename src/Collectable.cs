using UnityEngine;

/// <summary>
/// Plain data holder with no behaviour of its own.
/// </summary>
public class Collectable : MonoBehaviour
{
	public string caption; // used when gathered
	public GameOverScript.DeathType myDeathType;
	public string validStreaker; // the character who can get this if they 'discover' it
	public Texture2D collectionTexture;
	public Texture2D inactiveCollectionTexture;
	
}
