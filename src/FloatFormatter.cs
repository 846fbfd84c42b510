using System;

public static class FloatFormatter {
	/// <summary>
	/// Cuts the invariant string form by character count, not by decimal places; 3.14159 with length
	/// 4 gives "3.14".
	/// </summary>
	public static string FormatFloat(float floatValue, int length) {
		string floatString = floatValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return floatString.Substring(0, Math.Min(length, floatString.Length));
	}
	
	/// <summary>
	/// 75.5 gives "1:15.500"; under a minute, 9.25 gives "9.250"; -1.28 gives "-1.280".
	/// </summary>
	public static string FormatTime(float newTime) {
		string sign = newTime < 0f ? "-" : string.Empty;
		newTime = Math.Abs(newTime);
		long millis = ((long) (newTime * 1000)) % 1000;
		long seconds = ((long) newTime) % 60;
		long minutes = ((long) newTime) / 60;
		string time;
		if (minutes > 0) {
			time = string.Format("{0}:{1:00}.{2:000}", minutes, seconds, millis);
		} else {
			time = string.Format("{0}.{1:000}", seconds, millis);
		}
		return sign + time;
	}
}
