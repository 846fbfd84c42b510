using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class OptionsTests
{
	static HostRun WithSdk(string json)
	{
		var run = new HostRun();
		File.WriteAllText(Path.Combine(run.Data, "sdk.json"), json);
		return run;
	}

	static string LastBanner(string output) { return output.Substring(output.LastIndexOf("BrinerexAds: banner ") + 20).Split('\n')[0]; }

	static string Sdk(HostRun run) { return Path.Combine(run.Data, "sdk.json"); }

	[Fact]
	public void OptionsSlidersAndNotificationSwitchAreKeptAcrossARestart()
	{
		var run = new HostRun().Play("wait 1\nclick OnOptionsClicked\nwait 0.2\ntype soundSlider 0.25\ntype musicSlider 0.5\n" +
			"click notificationCheckBox\nclick HelpButtonClicked\nwait 0.2\nshow\nclick ClosePopup\nclick OnCloseClicked\nwait 0.2\nshow\nquit\n");

		Assert.Contains("SoundManager: sound volume 0.25", run.Output);
		Assert.Contains("SoundManager: music volume 0.5", run.Output);
		string[] screens = run.Output.Split("--- screen: ");
		Assert.Contains("ClosePopup", screens[1]);
		Assert.StartsWith("menu GameListMenuHandler", screens[2]);
		Assert.Equal("0", run.Pref("LocalNotify"));

		run.Play("wait 1\nclick OnOptionsClicked\nwait 0.2\nshow\nquit\n");

		Assert.Contains("SoundManager: sound volume 0.25, music volume 0.5", run.Output);
		Assert.Contains("Options/soundSlider: slider 0.25", run.Output);
		Assert.Contains("Options/musicSlider: slider 0.5", run.Output);
		Assert.Contains("Options/notificationCheckBox: unchecked", run.Output);
		// No one is logged in: no logout button.
		Assert.DoesNotContain("OnLogoutClicked", run.Screens.Last());
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void NotificationSwitchStopsTheSpinRemindersAndBringsThemBackAtTheNextPause()
	{
		var run = new HostRun();
		File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), "{\"pRfInitGoogle\":{\"t\":\"i\",\"v\":1},\"SpinnerManager.lastRewarded\":" +
			"{\"t\":\"s\",\"v\":\"" + System.DateTime.UtcNow.AddHours(-1).ToString("u") + "\"}}");
		const string toggle = "click OnOptionsClicked\nwait 0.2\nclick notificationCheckBox\nclick OnCloseClicked\nwait 0.2\n";
		run.Play("wait 20\nclick OnSpinnerClicked\nwait 1\nclick Leave\nwait 1\n" + toggle + "pause\nresume\nwait 1\nshow\n" + toggle + "pause\nquit\n",
			"--speed", "10", "--ntp", "127.0.0.1");

		string[] parts = run.Output.Split("--- screen: ");
		// Reminders booked while the spinner opened; switched off, a pause only clears them; switched on, the next pause books them again.
		Assert.Contains("scheduled for", parts[0].Substring(0, parts[0].IndexOf("Notifications 1 purged: 3")));
		Assert.DoesNotContain("scheduled for", parts[0].Substring(parts[0].IndexOf("Notifications 1 purged: 3")));
		Assert.Contains("You've earned a Free Spin", parts[1]);
		Assert.Equal("1", run.Pref("LocalNotify"));
	}

	[Fact]
	public void OfferwallCurrencyEarnedOutsideTheAppIsCreditedAsBucksOnReturn()
	{
		var run = WithSdk("{\"offerwall\":40}");
		run.Play("wait 1\nclick OnPHOfferWallClicked\nwait 0.2\npause\nresume\nwait 0.2\nshow\nquit\n", "--sdk", Sdk(run));

		Assert.Contains("Offerwall: shown (flurry,tapjoy,sponsorpay,aarki)", run.Output);
		Assert.Contains("OfferwallDialog/messageLabel: You earned 40 coins!", run.Output);
		Assert.Contains("MainMenu/CoinCountLable: 540", run.Output);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void ServerMessagesDoWhatTheirActionSaysOneAtEachLaunch()
	{
		var run = WithSdk("{\"flip\":{\"launch\":\"coins:100\",\"a\":\"spins:3\",\"b\":\"spins:x\",\"c\":\"inapp:snowracer.noads\"," +
			"\"d\":\"bundle:BeginnerBundle\",\"e\":\"store:board\"}}");
		string again = "pause\nresume\nwait 0.5\n";
		run.Play("wait 1\nshow\n" + again + again + again + again + again + "show\nquit\n", "--sdk", Sdk(run));

		Assert.Contains("MainMenu/CoinCountLable: 600", run.Output);
		Assert.Equal("3", run.Pref("Spins"));
		// A value that is no number grants nothing, but the action still counts as done; purchases report their own outcome.
		Assert.Contains("FLIP: showing message at b with action spins:x\nFLIP: message action succeeded\n", run.Output);
		Assert.Contains("IABAndroid: purchase of snowracer.noads cancelled by the user\nFLIP: message action failed\n", run.Output);
		Assert.Contains("IABAndroid: purchase of snowracer.beginnersale cancelled by the user\nFLIP: message action failed\n", run.Output);
		Assert.Null(run.Pref("NoAdsPurcashed"));
		Assert.Contains("UI Root/BoardStore/Grid/BasicBoard/Name: Basic Board", run.Output.Substring(run.Output.LastIndexOf("--- screen: ")));
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void YerdyPullMessagesShowOnTheGameListAtLaunchAndOnReturn()
	{
		var run = WithSdk("{\"yerdy\":{\"game_over\":[{\"Coin\":50},{\"Coin\":20}]}}");
		run.Play("wait 1\nshow\npause\nresume\nwait 1\nshow\nquit\n", "--sdk", Sdk(run));

		string[] screens = run.Output.Split("--- screen: ");
		Assert.Contains("MainMenu/CoinCountLable: 550", screens[1]);
		Assert.Contains("MainMenu/CoinCountLable: 570", screens[2]);
		Assert.StartsWith("menu GameListMenuHandler", screens[2]);
	}

	// One solo run from the game list to its results, then Next (the first run stops once for the tutorial).
	const string SoloRun = "wait 2\nclick OnSoloClicked\nwait 1\nclick OnNextClicked\nwait 1\nclick OnPlayClicked\nwait 12\nclick OnResumeClicked\nwait 64\nshow\nclick OnNextClicked\nwait 3\n";

	/// A player with these saved values and the remote settings cached from an earlier start.
	static HostRun Player(string prefs, string settings)
	{
		var run = new HostRun();
		if (prefs != null) File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), prefs);
		if (settings != null) File.WriteAllText(Path.Combine(run.Data, "settings.txt"), settings);
		return run;
	}

	/// For each solo run, what came between its results and the next screen.
	static string[] AfterResults(HostRun run)
	{
		return run.Output.Split("--- screen: menu SoloGameOverMenuHandler").Skip(1).ToArray();
	}

	[Fact]
	public void InterstitialShowsBetweenTheSoloResultsAndTheGameList()
	{
		HostRun run = new HostRun().Play(SoloRun + "show\nquit\n");

		string after = AfterResults(run).Single();
		Assert.Contains("BrinerexAds: interstitial shown\nBrinerexAds: interstitial closed\n", after);
		Assert.StartsWith("menu GameListMenuHandler", after.Substring(after.IndexOf("--- screen: ") + 12));
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void InterstitialWaitsForTheLaunchesRunsAndTimeTheSettingsAsk()
	{
		const string settings = "{\"AdProfiles\":{\"Regular\":{\"launchesBeforeAds\":1,\"runsBeforeAds\":1,\"timeBetweenAds\":600}}}";

		// First launch: one launch is not more than one.
		HostRun first = Player(null, settings).Play(SoloRun + "quit\n");
		Assert.DoesNotContain("interstitial shown", AfterResults(first).Single());

		// A launch counted before (written through PlayerPrefs, read through KeychainPrefs): the first run of the session is not
		// more than one, the second is, and the third comes within the time asked between ads.
		HostRun later = Player("{\"LaunchCountForAds\":{\"t\":\"i\",\"v\":1}}", settings).Play(SoloRun + SoloRun + SoloRun + "quit\n");
		Assert.Equal(new[] { false, true, false }, AfterResults(later).Select(a => a.Contains("interstitial shown")).ToArray());
		Assert.Equal("2", later.Pref("LaunchCountForAds"));
	}

	[Fact]
	public void InterstitialGivesWayToNoAdsAndToAWaitingPullMessage()
	{
		HostRun noAds = Player("{\"NoAdsPurcashed\":{\"t\":\"i\",\"v\":1}}", null).Play(SoloRun + "quit\n");
		Assert.Contains("no ads is purchased", AfterResults(noAds).Single());
		Assert.DoesNotContain("interstitial shown", noAds.Output);

		// The game list takes the first message at launch; the second waits for the interstitial and pays its reward.
		HostRun message = WithSdk("{\"yerdy\":{\"game_over\":[{\"Coin\":50},{\"Coin\":20}]}}");
		message.Play(SoloRun + "quit\n", "--sdk", Sdk(message));
		string after = AfterResults(message).Single();
		Assert.Contains("Yerdy: message shown at game_over\nAddItemCount Bucks,20\n", after);
		Assert.DoesNotContain("interstitial shown", message.Output);
	}

	[Fact]
	public void DailyRewardIsPaidOnTheFirstSoloResultsOfTheDay()
	{
		string closePopup = SoloRun.Replace("show\n", "show\nclick CloseDailyPopupClicked\nshow\n");
		HostRun run = new HostRun().Play("wait 18\n" + closePopup + SoloRun + "quit\n", "--speed", "20", "--ntp", "127.0.0.1");

		string[] screens = run.Output.Split("--- screen: menu SoloGameOverMenuHandler");
		Assert.Equal(4, screens.Length);
		// The starting bucks, then the day's reward (dailyRewardVal's default) with the first results, and its popup until closed;
		// none with the second.
		Assert.Equal(2, screens[0].Split("AddItemCount Bucks,500\n").Length - 1);
		Assert.Contains("dailyReward/title: DAILY REWARD!", screens[1]);
		Assert.DoesNotContain("DAILY REWARD!", screens[2] + screens[3]);
		Assert.DoesNotContain("AddItemCount Bucks,500", screens[2] + screens[3]);
		Assert.Equal("0", run.Pref("dailyReward"));
		// The day's distance is kept for the next start.
		Assert.True(float.Parse(run.Pref("dailyRunsTotal")) > 0);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void BannersShowOnTheGameListAfterItsDelayHideInOptionsAndNeverWithNoAds()
	{
		const string script = "wait 14\nshow\nwait 2\nshow\nclick OnOptionsClicked\nwait 0.2\nshow\nclick OnCloseClicked\nwait 0.2\nshow\nquit\n";
		string[] screens = new HostRun().Play(script).Output.Split("--- screen: ");

		Assert.DoesNotContain("banner shown", screens[0]);
		Assert.Equal("shown", LastBanner(screens[1]));
		Assert.Equal("hidden", LastBanner(screens[2]));
		Assert.Equal("shown", LastBanner(screens[3]));

		var noAds = new HostRun();
		File.WriteAllText(Path.Combine(noAds.Data, "PlayerPrefs.json"), "{\"NoAdsPurcashed\":{\"t\":\"i\",\"v\":1}}");
		Assert.DoesNotContain("banner shown", noAds.Play(script).Output);
	}
}

/// The game list's rate-us and more-games rows, which come with games on the server.
public class OptionsLinksTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture server;

	public OptionsLinksTests(GameServerFixture server)
	{
		this.server = server;
	}

	/// A logged-in player with a game waiting for them (more games follow "Your Turn") and one waiting for the opponent (rate us follows "Their Turn").
	HostRun PlayerWithGames(string name)
	{
		var me = server.NewUser(name + "@me", "pw");
		var other = server.NewUser(name + "@other", "pw");
		server.Call("POST", "/users/" + me.Uuid + "/games/matchmaking", secret: me.Secret);
		server.Call("POST", "/users/" + me.Uuid + "/games", new { opponent = new { uuid = other.Uuid }, data = "turn" }, me.Secret);
		var run = new HostRun();
		GameServerFixture.CacheLogin(run.Data, me.Uuid, "pw");
		return run;
	}

	[Fact]
	public void RateUsAndMoreGamesOpenTheStorePagesFromSettings()
	{
		HostRun run = PlayerWithGames("links").Play("wait 5\nclick OnRateUsNowClicked\nclick MoreGamesButton(Clone)\nquit\n", "--server", server.Url, "--speed", "10");

		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.brinerex.SnowRacer\n", run.Output);
		Assert.Matches("OpenURL https://play.google.com/store/apps/details\\?id=com.example.(downhill|puzzle)\n", run.Output);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void MoreGamesShuffleCanLeaveAGameInPlace()
	{
		HostRun run = PlayerWithGames("shuffle");
		var seen = new HashSet<string>();
		for (int seed = 1; seed <= 8 && seen.Count < 2; seed++)
		{
			string output = run.Play("wait 5\nclick MoreGamesButton(Clone)\nquit\n", "--server", server.Url, "--speed", "10", "--seed", seed.ToString()).Output;
			seen.Add(output.Substring(output.IndexOf("OpenURL ")).Split('\n')[0]);
		}
		Assert.Equal(2, seen.Count);
	}
}
