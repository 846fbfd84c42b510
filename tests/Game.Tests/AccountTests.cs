using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// The game-server account through the start: register, cached login, log out, password, stats, feedback, server down.
public class AccountTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture server;

	public AccountTests(GameServerFixture server)
	{
		this.server = server;
	}

	/// <summary>
	/// Script prefix that opens the email login form from the main menu, ready for typing into
	/// emailInput.
	/// </summary>
	const string OpenEmailLogin = "wait 2\nclick OnContactsInviteClicked\nwait 1\nclick OnEmailClicked\nwait 1\n";

	/// <summary>
	/// Any printed "Exception:" fails the test, even one the start caught and only logged.
	/// </summary>
	static HostRun Play(HostRun run, string commands, GameServerFixture server)
	{
		run.Play(commands, "--server", server.Url, "--speed", "10");
		Assert.DoesNotContain("Exception:", run.Output);
		return run;
	}


	[Fact]
	public void RegisterThenLoggedInFromCacheAtTheNextStartThenLogOutAndBackIn()
	{
		// With no saved preferences, typing just an email and a name creates a new account.
		HostRun run = Play(new HostRun(), OpenEmailLogin + "type emailInput a@b.com\ntype nameInput Al\nclick OnLoginClicked\nwait 5\nshow\nquit\n", server);

		// The server logs the same uuid the client saved, which ties the account to this data dir.
		Assert.Contains("user created: " + run.Pref("BSCurrentUserUuid") + " a@b.com", server.Output);
		Assert.StartsWith("menu GameListMenuHandler", run.Screens[0]);
		string uuid = run.Pref("BSCurrentUserUuid");

		// The next start logs in from cache, then logs out, opens feedback, and logs in again
		// without typing anything.
		Play(run, "wait 5\nclick OnOptionsClicked\nwait 1\nclick OnLogoutClicked\nwait 1\nclick OnCloseClicked\nwait 1\nclick OnFeedbackClicked\nwait 1\nshow\nclick UI Root/OK/OnCloseClicked\n"
			+ OpenEmailLogin + "click OnLoginClicked\nwait 5\nshow\nquit\n", server);

		// The cache message followed directly by the login POST shows that the login needed no
		// input.
		Assert.Contains("BSUserManager - cached creds found...\nBSBaseService - POST " + server.Url + "/users/login", run.Output);
		string[] screens = run.Screens;
		// Logged out, feedback asks for a login; the login form, filled from the last email login, logs in with its password.
		Assert.Contains("UI Root/OK/bodyLabel: You need to Login first so we know who you are", screens[0]);
		Assert.StartsWith("menu GameListMenuHandler", screens[1]);
		// No password screen means the stored password was sent.
		Assert.DoesNotContain("PasswordMenuHandler", run.Output);
		Assert.Equal(uuid, run.Pref("BSCurrentUserUuid"));
	}

	[Fact]
	public void AnExistingEmailOnANewDeviceAsksForItsPassword_BadEmailAndWrongPasswordRefused()
	{
		(string uuid, _) = server.NewUser("pw@b.com", "secret1");

		// "pw@" is refused, then the existing email asks for its password, a wrong one is refused,
		// and the right one logs in.
		HostRun run = Play(new HostRun(), OpenEmailLogin + "type emailInput pw@\nclick OnLoginClicked\nwait 1\nshow\nclick UI Root/Dialog/OnOkClicked\n"
			+ "type emailInput pw@b.com\nclick OnLoginClicked\nwait 5\nshow\ntype passwordInput wrong\nclick OnLoginClicked\nwait 5\nshow\n"
			+ "click UI Root/OK/OnCloseClicked\ntype passwordInput secret1\nclick OnLoginClicked\nwait 5\nshow\nquit\n", server);

		string[] screens = run.Screens;
		Assert.Contains("UI Root/Dialog/titleLabel: Invalid Email", screens[0]);
		// Splitting on the exact "/users" POST line counts registration requests. Exactly one
		// means the malformed email never reached the server.
		Assert.Single(run.Output.Split("POST " + server.Url + "/users\n").Skip(1));
		Assert.Contains("UI Root/Password/emailLabel: pw@b.com", screens[1]);
		Assert.Contains("UI Root/OK/bodyLabel: Invalid password", screens[2]);
		Assert.StartsWith("menu GameListMenuHandler", screens[3]);
		Assert.Equal(uuid, run.Pref("BSCurrentUserUuid"));
	}

	[Fact]
	public void StatsShowWinsAndLossesFromTheServerBesideTheLocalRecords()
	{
		(string me, string mySecret) = server.NewUser("stats@b.com", "pw");
		(string other, string otherSecret) = server.NewUser("rival@b.com", "pw");
		// Three games I started; the rival's last turn ends each: "Win" is a win for player one, "Lose" for player two.
		foreach (string status in new[] { "Win", "Lose", "Lose" })
		{
			// The game uuid from my POST reply names the game that the rival's PUT, signed with
			// the rival's secret, ends with a status.
			JsonObject game = server.Call("POST", "/users/" + me + "/games", new { opponent = new { uuid = other }, data = "x" }, mySecret);
			server.Call("PUT", "/users/" + other + "/games/" + game["game"]["uuid"], new { data = "y", status = status }, otherSecret);
		}
		HostRun run = new HostRun();
		// longestSolo is an int, so it is saved with type "i" as a local record.
		GameServerFixture.CacheLogin(run.Data, me, "pw", new Dictionary<string, object> { ["longestSolo"] = 1234 });

		Play(run, "wait 3\nclick OnStatsClicked\nwait 3\nshow\nquit\n", server);

		string stats = run.Screens[0];
		Assert.Contains("UI Root/Stats/victories: 1\n", stats);
		Assert.Contains("UI Root/Stats/losses: 2\n", stats);
		// friendRaced counts every finished game against a friend: 1 win + 2 losses = 3.
		Assert.Contains("UI Root/Stats/friendRaced: 3\n", stats);
		Assert.Contains("UI Root/Stats/longestSoloLabel: 1234 m", stats);
	}

	[Fact]
	public void FeedbackIsStoredWithItsUser_ARefusalShowsTheServersMessage()
	{
		(string uuid, _) = server.NewUser("talk@b.com", "pw");
		HostRun run = new HostRun();
		GameServerFixture.CacheLogin(run.Data, uuid, "pw");

		// The first send is empty and refused. The second sends text and closes its load screen.
		// The third closes the form while the send is still going.
		Play(run, "wait 3\nclick OnFeedbackClicked\nwait 1\nclick OnSendClicked\nwait 3\nshow\nclick UI Root/OK/OnCloseClicked\n"
			+ "type feedbackInput Great game\nclick OnSendClicked\nwait 3\nshow\nclick UI Root/Loading/OnCloseClicked\n"
			+ "click OnFeedbackClicked\nwait 1\ntype feedbackInput Again\nclick OnSendClicked\nclick UI Root/Feedback/OnCloseClicked\nwait 1\nclick UI Root/Loading/OnCloseClicked\nquit\n", server);

		string[] screens = run.Screens;
		Assert.Contains("UI Root/OK/bodyLabel: Feedback message is empty", screens[0]);
		Assert.Contains("UI Root/OK/titleLabel: Success!", screens[1]);
		Assert.Contains("feedback from " + uuid + ": Great game", server.Output);
		// The load screen went down with the sent feedback, and with the form closed while sending.
		Assert.Equal(2, run.Output.Split("click: no active button UI Root/Loading/OnCloseClicked").Length - 1);
	}

	[Fact]
	public void ServerDownShowsTheNetworkPanelWithTheLastFetchedServerMessage_RetryAsksAgain_OfflineGivesUp()
	{
		// This test gets its own server with this config, so stopping it leaves the shared fixture
		// running.
		string config = Directory.CreateTempSubdirectory("snow-config-").FullName;
		File.WriteAllText(Path.Combine(config, "settings.txt"), "{\"ServerMessage\": \"Servers napping, back soon\"}");
		HostRun run = new HostRun();
		// The using block disposes it a second time; Dispose returns early once the process has
		// exited.
		using (GameServerFixture own = GameServerFixture.WithConfig(config))
		{
			(string uuid, _) = own.NewUser("down@b.com", "pw");
			GameServerFixture.CacheLogin(run.Data, uuid, "pw");
			// This start logs in and caches the fetched settings, including ServerMessage.
			Play(run, "wait 3\nquit\n", own);
			Assert.Contains("BSUserManager - Login Successful", run.Output);
			// The server is stopped here; the next start finds only the copy of the settings it fetched.
			own.Dispose();
			// The Url still points at the stopped server, so every request is refused.
			Play(run, "wait 3\nshow\nclick OnRetryClicked\nwait 3\nshow\nclick OnOfflineClicked\nwait 1\nshow\nquit\n", own);
		}

		string[] screens = run.Screens;
		Assert.Contains("UI Root/NetworkFailure/label: Servers napping, back soon", screens[0]);
		// There are two login requests, one at the start and one on Retry; Offline sends none.
		Assert.Equal(2, run.Output.Split("/users/login\n").Length - 1);
		Assert.Contains("UI Root/NetworkFailure/label", screens[1]);
		Assert.DoesNotContain("UI Root/NetworkFailure/label", screens[2]);
		Assert.Contains("BSUserManager - Login failed: [BSError: Connection refused", run.Output);
	}
}
