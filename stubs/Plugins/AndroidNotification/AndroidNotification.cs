// Stand-in for the Android local-notification plugin's AndroidNotification: one notification to schedule.
public class AndroidNotification
{
	public int notificationId;
	public string title;
	public string tickerText;
	public string alertBody;
	// Milliseconds since the Unix epoch (UTC).
	public long notifyTime;
}
