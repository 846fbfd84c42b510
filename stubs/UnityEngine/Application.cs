// Stand-in for Unity's Application: paths, platform, reachability, URLs, quitting and scene loading.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { English, French, German, Spanish, Italian, Japanese, Unknown }

	public static class Application
	{
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate = -1;
		public static bool isPlaying { get { return true; } }

		public static void OpenURL(string url) { Debug.Output("OpenURL " + url); }

		public static void Quit()
		{
			if (Runtime.QuitRequested) return;
			Runtime.QuitRequested = true;
			Runtime.ApplicationQuit();
		}

		public static void LoadLevel(string name) { Runtime.QueueLoad(name, false); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Runtime.QueueLoad(name, true); }
	}
}
