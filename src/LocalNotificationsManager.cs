/*
 * Keeps one persistent instance that refreshes notifications on start, on every pause or resume,
 * and on request. Each refresh calls AndroidNotificationBinding.PurgeNotifications and then raises
 * ScheduleNotificationEvent for subscribers, but only if the stored setting is enabled. The
 * setting is kept in KeychainPrefs under NOTIFICATION_KEY.
 */
using UnityEngine;

public class LocalNotificationsManager : MonoBehaviour
{
    public const string     NOTIFICATION_KEY = "LocalNotify";
	public delegate void ScheduleLocalNotificationDelegate();

    /// <summary>
    /// Starts with an empty handler, so raising the event never meets a null delegate.
    /// </summary>
    public static ScheduleLocalNotificationDelegate ScheduleNotificationEvent = delegate
	{
	};
    static LocalNotificationsManager sharedInstance = null;
	public static LocalNotificationsManager Instance { get { return sharedInstance; } }

    // Use this for initialization
    void Awake()
    {
        if (sharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sharedInstance = this;
        DontDestroyOnLoad(sharedInstance);
    }

    // Use this for initialization
    void Start()
    {
        UpdateNotifications();
    }

    void OnApplicationPause(bool paused)
    {
        UpdateNotifications();
    }

    void UpdateNotifications()
    {
        AndroidNotificationBinding.PurgeNotifications(1);

        if (IsLocalNotificationsEnabled() == false)
        {
            return;
        }

        ScheduleNotificationEvent();
    }

    public bool ToggleLocalNotificationsEnabled()
    {
        SetLocalNotificationsEnabled(IsLocalNotificationsEnabled() == false);
        return IsLocalNotificationsEnabled();
    }

    public void SetLocalNotificationsEnabled(bool enabled)
    {
        KeychainPrefs.SetInt(NOTIFICATION_KEY, enabled ? 1 : 0);
        KeychainPrefs.Save();
        UpdateNotifications();
    }

    public bool IsLocalNotificationsEnabled()
    {
        // A missing key reads as 1, so notifications count as enabled until the setting is stored
        // as 0.
        return (0 != KeychainPrefs.GetInt(NOTIFICATION_KEY, 1));
    }

    public void ForceReschedule()
    {
        UpdateNotifications();
    }
}
