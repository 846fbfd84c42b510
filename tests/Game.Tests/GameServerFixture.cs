using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

/// The game server stand-in (stubs/GameServer, built with the tests) on a free loopback port; Dispose stops its process.
public sealed class GameServerFixture : IDisposable
{
	public readonly string Url;
	readonly Process process;
	readonly List<string> lines = new List<string>();
	static readonly HttpClient client = new HttpClient();

	public GameServerFixture() : this(null) { }

	/// A server whose remote config files come from configDir instead of the repo's Resources/JSON.
	public static GameServerFixture WithConfig(string configDir) { return new GameServerFixture(configDir); }

	GameServerFixture(string configDir)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		// tests/Game.Tests/bin/<configuration>/net10.0/ -> stubs/GameServer/bin/<configuration>/net10.0/
		string bin = AppContext.BaseDirectory.TrimEnd('/', '\\');
		string configuration = Path.GetFileName(Path.GetDirectoryName(bin));
		string dll = Path.GetFullPath(Path.Combine(bin, "../../../../..", "stubs/GameServer/bin", configuration, "net10.0/GameServer.dll"));
		var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		foreach (string a in new[] { dll, "--urls", Url }) psi.ArgumentList.Add(a);
		if (configDir != null)
		{
			psi.ArgumentList.Add("--config");
			psi.ArgumentList.Add(configDir);
		}
		var listening = new ManualResetEventSlim();
		process = new Process { StartInfo = psi };
		process.OutputDataReceived += (s, e) =>
		{
			if (e.Data == null) return;
			lock (lines) lines.Add(e.Data);
			if (e.Data.Contains("Now listening on")) listening.Set();
		};
		process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		process.Start();
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		if (!listening.Wait(TimeSpan.FromSeconds(60))) throw new Exception("game server did not start: " + Output);
	}

	/// What the server printed so far.
	public string Output
	{
		get { lock (lines) return string.Join("\n", lines); }
	}

	public static string Hash(string password)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();
	}

	/// A request as the game sends it; returns the reply, or throws with the server's error.
	public JsonObject Call(string method, string path, object body = null, string secret = null, string password = null)
	{
		var msg = new HttpRequestMessage(new HttpMethod(method), Url + path);
		if (body != null) msg.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
		if (secret != null) msg.Headers.Add("X-Secret", secret);
		if (password != null) msg.Headers.Add("X-Password", Hash(password));
		using (HttpResponseMessage reply = client.Send(msg))
		{
			string text = reply.Content.ReadAsStringAsync().Result;
			if (!reply.IsSuccessStatusCode) throw new Exception((int)reply.StatusCode + " " + text);
			return (JsonObject)JsonNode.Parse(text);
		}
	}

	/// An email account with that password, logged in: its uuid and login secret.
	public (string Uuid, string Secret) NewUser(string email, string password)
	{
		Call("POST", "/users", new { name = email, email = email, userUniq = email }, password: password);
		JsonObject login = Call("POST", "/users/login", new { userUniq = email }, password: password);
		return ((string)login["user"]["uuid"], (string)login["secret"]);
	}

	/// Saved preferences in a data dir as after a login with that password, so the next start logs in from cache; plus more keys.
	public static void CacheLogin(string dataDir, string uuid, string password, Dictionary<string, object> more = null)
	{
		var prefs = new Dictionary<string, object>
		{
			["BSCurrentUserUuid"] = new { t = "s", v = uuid },
			["BSLoginType"] = new { t = "i", v = 1 },
			["BSCurrentPassword"] = new { t = "s", v = Hash(password) },
		};
		foreach (var p in more ?? new Dictionary<string, object>())
		{
			prefs[p.Key] = new { t = p.Value is int ? "i" : p.Value is float ? "f" : "s", v = p.Value };
		}
		File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
	}

	/// Stops the server (again: nothing).
	public void Dispose()
	{
		if (process.HasExited) return;
		process.Kill(true);
		process.WaitForExit();
	}
}
