using System.Reflection;

namespace FLU
{
	/// <summary>
	/// Facts about the installed app.
	/// </summary>
	public static class Platform
	{
		/// <summary>
		/// The version the app was built with (the game assembly's informational version).
		/// </summary>
		public static string getAppVersion()
		{
			var info = typeof(Platform).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
			return info != null ? info.InformationalVersion.Split('+')[0] : typeof(Platform).Assembly.GetName().Version.ToString(3);
		}
	}
}
