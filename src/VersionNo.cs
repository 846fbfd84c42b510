using UnityEngine;
using FLU;

public class VersionNo : MonoBehaviour
{
	FetchTileWeights fetchWeights;
	
	static VersionNo myInstance;
	public static VersionNo GetInstance { get { return myInstance; } }
	
	void Awake()
	{
		myInstance = this;
		// Requires a UILabel on the same object; without one, Awake throws.
		GetComponent<UILabel>().text = "v" + Platform.getAppVersion();
	}
	
	void Start()
	{
		fetchWeights = FetchTileWeights.GetInstance;
	}
	
	// added so it can be called from the gui state changes for
	// proper positioning in different labels
	public void SetText()
	{
	}
}
