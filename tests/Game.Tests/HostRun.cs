using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// Runs the start (the Host program) as a user would: typed commands in, printed lines out.
public sealed class HostRun
{
	public readonly string Data;
	public string Output { get; private set; }
	public int ExitCode { get; private set; }
	/// The device's locale (LC_ALL), or null for the machine's.
	public string Locale;

	public HostRun(string data = null)
	{
		Data = data ?? Directory.CreateTempSubdirectory("snow-test-").FullName;
	}

	public HostRun Play(string commands, params string[] extraArgs)
	{
		if (extraArgs.Contains("--ntp")) LocalNtp.Ensure();
		string script = Path.Combine(Data, "commands.txt");
		File.WriteAllText(script, commands.Replace("\r", ""));
		string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
		var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		if (Locale != null) psi.Environment["LC_ALL"] = Locale;
		foreach (string a in new[] { host, "--data", Data, "--speed", "200", "--seed", "1", "--script", script }.Concat(extraArgs))
		{
			psi.ArgumentList.Add(a);
		}
		using (Process p = Process.Start(psi))
		{
			var stdout = p.StandardOutput.ReadToEndAsync();
			var stderr = p.StandardError.ReadToEndAsync();
			bool ended = p.WaitForExit(300000);
			if (!ended) p.Kill(true);
			p.WaitForExit();
			Output = stdout.Result + stderr.Result;
			File.WriteAllText(Path.Combine(Data, "output.txt"), Output);
			if (!ended) throw new TimeoutException("the start did not end within 5 minutes:\n" + Output);
			ExitCode = p.ExitCode;
		}
		return this;
	}

	/// What each "show" printed, in order: the open menu, then the labels and buttons.
	public string[] Screens
	{
		get { return Output.Split("--- screen: ").Skip(1).Select(s => s.Substring(0, s.IndexOf("\n---\n") + 1)).ToArray(); }
	}

	/// The value a key holds in the saved preferences, as text.
	public string Pref(string key)
	{
		string file = Path.Combine(Data, "PlayerPrefs.json");
		if (!File.Exists(file)) return null;
		using (var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
		{
			return doc.RootElement.TryGetProperty(key, out var v) ? v.GetProperty("v").ToString() : null;
		}
	}
}
