// Stand-in for the iOSAdLib native interstitial manager: keeps the provider list, order and parameters it is given.
using System.Collections.Generic;

namespace iOSAdLib
{
	public class InterstitialManager
	{
		public class ProviderSettings
		{
			public string Name { get; set; }
			public Dictionary<string, object> Parameters { get; private set; }

			public ProviderSettings(string className)
			{
				Name = className;
				Parameters = new Dictionary<string, object>();
			}

			public void SetParameter(string key, object value)
			{
				Parameters[key] = value;
			}
		}

		public static readonly InterstitialManager Instance = new InterstitialManager();

		private List<ProviderSettings> providers = new List<ProviderSettings>();

		// True only while an interstitial is on screen; this stand-in never shows one.
		public bool IsRunning { get; private set; }

		public void Initialize(List<ProviderSettings> settings)
		{
			providers = new List<ProviderSettings>(settings);
		}

		public void SetOrder(List<string> names)
		{
			providers.Sort((a, b) => Rank(names, a.Name).CompareTo(Rank(names, b.Name)));
		}

		private static int Rank(List<string> names, string name)
		{
			int i = names.IndexOf(name);
			return i < 0 ? int.MaxValue : i;
		}

		public void SetParameterForAll(string key, object value)
		{
			foreach (ProviderSettings p in providers)
				p.SetParameter(key, value);
		}

		public void SetProviderParameter(string name, string key, object value)
		{
			ProviderSettings p = providers.Find(s => s.Name == name);
			if (p != null)
				p.SetParameter(key, value);
		}
	}
}
