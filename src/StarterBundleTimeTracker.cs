/*
 * Tracks a limited-time starter bundle window that runs from a stored start time in Unix seconds.
 * Start stores that time and the app version only if they are absent, then Refresh runs now and on
 * each settings change; with the remote PerVersion flag on, a new app version resets the start
 * time. GetTimeLeft compares elapsed time with the remote Duration, and ShouldDisplay and
 * TimeLeftString build on its result.
 */
using UnityEngine;
using FLU;

public class StarterBundleTimeTracker : MonoBehaviour
{
	const string INSTALL_DATE_KEY = "StarterBundleTimeTracker.InstallDate";
	const string LAST_VERSION_KEY = "StarterBundleTimeTracker.LastVersion";
	const string SETTINGS_OBJECT = "StarterBundles";
	const string SETTINGS_BUNDLE_DURATION = "Duration";
	const string SETTINGS_BUNDLE_PER_VERSION = "PerVersion";
	
	const float SECOND = 1f;
	const float MINUTE = 60f;
	const float HOUR = 3600f;
	const float DAY = 86400f;
	
	/// <summary>
	/// Two days, 172800 seconds, used when settings give no Duration.
	/// </summary>
	const float DEFAULT_DURATION = DAY * 2f;
	
	static StarterBundleTimeTracker myInstance;
	public static StarterBundleTimeTracker GetInstance { get { return myInstance; } }
	
	void Awake()
	{
		myInstance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		if (!KeychainPrefs.HasKey(INSTALL_DATE_KEY))
		{
			KeychainPrefs.SetFloat(INSTALL_DATE_KEY, UtilScript.CurrentUnixTime());
		}
		
		if (!KeychainPrefs.HasKey(LAST_VERSION_KEY))
		{
			KeychainPrefs.SetString(LAST_VERSION_KEY, Platform.getAppVersion());
		}
		
		// Removed again in OnDestroy.
		FetchSettings.SettingsChangedEvent += Refresh;
		
		Refresh();
	}
	
	void OnDestroy ()
	{
		FetchSettings.SettingsChangedEvent -= Refresh;
	}
	
	void Refresh ()
	{
		// we aren't loaded yet!
		if (FetchSettings.GetInstance == null) { return; }
		
		bool perVersion = FetchSettings.GetInstance.GetSetting<bool>(false, SETTINGS_OBJECT, SETTINGS_BUNDLE_PER_VERSION);
		if (perVersion)
		{
			string curVersion = Platform.getAppVersion();
			string lastVersion = KeychainPrefs.GetString(LAST_VERSION_KEY);
			
			if (curVersion != lastVersion)
			{
				// set the new install time and updated the last version
				KeychainPrefs.SetString(LAST_VERSION_KEY, curVersion);
				KeychainPrefs.SetFloat(INSTALL_DATE_KEY, UtilScript.CurrentUnixTime());
			}
		}
	}
	
	float? GetTimeLeft()
	{
		if (FetchSettings.GetInstance == null) { return null; }
		
		float bundleDuration = FetchSettings.GetInstance.GetSetting<float>(DEFAULT_DURATION, SETTINGS_OBJECT, SETTINGS_BUNDLE_DURATION);
		// A zero or negative Duration switches the window off entirely.
		if (bundleDuration <= 0) { return null; }
		
		float installDate = KeychainPrefs.GetFloat(INSTALL_DATE_KEY);
		float elapsedTime = UtilScript.CurrentUnixTime() - installDate;
		
		// Negative elapsed time, from a clock behind the stored start, also counts as no time
		// left.
		if (elapsedTime < bundleDuration && elapsedTime >= 0f)
		{
			return bundleDuration - elapsedTime;
		}
		
		return null;
	}
	
	public bool ShouldDisplay()
	{
		// we aren't loaded yet!
		if (FetchSettings.GetInstance == null) { return false; }
		// A value of 1 forces display even after the window has run out.
		int overrideShowBeginnerBundles = FetchSettings.GetInstance.GetSetting<int>(0, "overrideShowBeginnerBundles");
		return GetTimeLeft() != null || overrideShowBeginnerBundles == 1;
	}
	
	public string TimeLeftString()
	{
		float? tempTimeLeft = GetTimeLeft();
		if (tempTimeLeft == null) { return string.Empty; }
		float timeLeft = (float)tempTimeLeft;
		
		string timeLeftText = "Only ";
		int d = Mathf.FloorToInt(timeLeft / DAY);
		if (d > 0)
		{
			timeLeft -= (DAY * d);
			// Example: 90061 seconds gives 1 day, leaving 3661; then 1 hour, leaving 61; then 1
			// minute, so "Only 1 day 1 hour 1 minute left!".
			timeLeftText += string.Format("{0} {1} ", d, d == 1 ? "day" : "days" );
		}
		
		int h = Mathf.FloorToInt(timeLeft / HOUR);
		// Once a larger unit is shown, smaller ones appear even at zero, e.g. 86430 seconds gives
		// "Only 1 day 0 hours 0 minutes left!".
		if (h > 0 || d > 0)
		{
			timeLeft -= (HOUR * h);
			timeLeftText += string.Format("{0} {1} ", h, h == 1 ? "hour" : "hours" );
		}
		
		int m = Mathf.FloorToInt(timeLeft / MINUTE);
		if (m > 0 || d > 0 || h > 0)
		{
			timeLeft -= (MINUTE * m);
			timeLeftText += string.Format("{0} {1} ", m, m == 1 ? "minute" : "minutes" );
		}
		
		// Under a minute left, the whole text becomes "1 minute left!" without the "Only " prefix.
		if (d == 0 && h == 0 && m == 0)
		{
			timeLeftText = "1 minute left!";
		}
		else
		{
			timeLeftText += "left!";
		}
		return timeLeftText;
	}
}
