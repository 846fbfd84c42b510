// The start's command line: where the data lives and which outside services the run points at.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each flag takes the following argument as its value. Flags may come in any order, and a repeated
/// flag keeps its last value.
/// </summary>
public sealed class Options
{
	/// <summary>
	/// Game data directory; when null, Apply uses a "game-data" folder under the system temp path.
	/// </summary>
	public string Data;
	public string Server;
	public string Ntp;
	public string Facebook;
	public string Platform = "Google";
	public string Script;
	public string Sdk;
	/// <summary>
	/// Stays null unless --seed is given, and then Apply seeds UnityEngine.Random with it.
	/// </summary>
	public int? Seed;
	/// <summary>
	/// Program divides each frame's length by this. With 2.0, a 1/60 s frame is paced at 1/120 s of
	/// wall time, except while a network request is in flight.
	/// </summary>
	public double Speed = 1.0;

	public static Options Parse(string[] args)
	{
		var o = new Options();
		for (int i = 0; i < args.Length; i++)
		{
			// The next argument, or null when the flag is the last argument; each case then
			// advances i past it.
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--data": o.Data = value; i++; break;
				case "--server": o.Server = value; i++; break;
				case "--ntp": o.Ntp = value; i++; break;
				case "--facebook": o.Facebook = value; i++; break;
				case "--platform": o.Platform = value; i++; break;
				case "--script": o.Script = value; i++; break;
				case "--sdk": o.Sdk = value; i++; break;
				case "--seed": o.Seed = int.Parse(value); i++; break;
				case "--speed": o.Speed = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
				// Any argument that isn't a known flag prints the usage and returns null, which
				// Main turns into exit code 2.
				default:
					Console.Error.WriteLine("usage: Host [--data DIR] [--server URL] [--ntp HOST] [--facebook FILE] [--platform Google|Amazon|iOS-Free] [--seed N] [--speed K] [--script FILE] [--sdk FILE]");
					return null;
			}
		}
		// Only the free builds: the paid one is what the app store sells.
		if (Array.IndexOf(new[] { "Google", "Amazon", "iOS-Free" }, o.Platform) < 0)
		{
			Console.Error.WriteLine("--platform: " + o.Platform + " is not a free build (Google, Amazon, iOS-Free)");
			return null;
		}
		return o;
	}

	/// The repo's Resources/ folder, found upwards from the program.
	static string FindResources()
	{
		// Walks up from the program's directory; the first folder holding both Resources and src
		// wins, otherwise a relative "Resources" is used.
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string candidate = Path.Combine(d.FullName, "Resources");
			if (Directory.Exists(candidate) && Directory.Exists(Path.Combine(d.FullName, "src"))) return candidate;
		}
		return "Resources";
	}

	public void Apply()
	{
		GamePlatform.app_platform = Platform;
		// The iOS builds run on an iPhone, the others on Android.
		Application.platform = Platform.StartsWith("iOS") ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
		Application.persistentDataPath = Path.GetFullPath(Data ?? Path.Combine(Path.GetTempPath(), "game-data"));
		Directory.CreateDirectory(Application.persistentDataPath);
		UnityEngine.Resources.Root = FindResources();
		if (Facebook != null) global::Facebook.Unity.FB.DataFile = Path.GetFullPath(Facebook);
		if (Sdk != null) GameScene.LoadSdkData(Sdk);
		if (Seed.HasValue) UnityEngine.Random.InitState(Seed.Value);
		if (Ntp != null) FetchTime.TIME_SERVER = Ntp;
		if (Server != null)
		{
			BSBaseService.ServerUrl = Server.TrimEnd('/');
			FetchService.ConfigUrl = Server.TrimEnd('/');
		}
	}
}
