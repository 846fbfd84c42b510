// Stand-in for the FLIP SDK's FLIPAppSettings: the settings the game hands the SDK at start.
public class FLIPAppSettings
{
	private static FLIPAppSettings s_Instance;

	public static FLIPAppSettings Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new FLIPAppSettings();
			return s_Instance;
		}
	}

	public string AccountName;
	public string AccessGroup;
	public int CurrencyCount;
	public bool HandlesAppActionReporting;
	public string AppID;
	public string BuildPlatform;
	public bool TestMessages;
}
