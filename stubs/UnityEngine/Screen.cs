// Stand-in for Unity's Screen: a fixed portrait screen.
namespace UnityEngine
{
	/// <summary>
	/// The screen values are fixed at 640×960, portrait.
	/// </summary>
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}
}
