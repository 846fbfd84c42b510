using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class SpinnerTests
{
	const string Spin = "wait 1\nclick OnSpinnerClicked\nwait 1\nclick {0}\nwait 1\nshow\nwait 11\nshow\nclick winAcceptanceButton\nwait 1\nshow\nquit\n";

	/// A player past the first run, last given a free spin now, with these saved values (null: none), and the prizes
	/// file as the server tuned it (the shipped one, changed).
	static HostRun Player(Action<JsonObject> tune, params (string key, object value)[] prefs)
	{
		var run = new HostRun();
		var saved = new Dictionary<string, object> { ["pRfInitGoogle"] = 1, ["SpinnerManager.lastRewarded"] = DateTime.UtcNow.ToString("u") };
		foreach (var (key, value) in prefs) saved[key] = value;
		saved = saved.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value is int ? new { t = "i", v = p.Value } : (object)new { t = "s", v = p.Value });
		File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), JsonSerializer.Serialize(saved));
		if (tune != null)
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Resources/JSON/prizes.txt"))) dir = Path.GetDirectoryName(dir);
			JsonObject prizes = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "Resources/JSON/prizes.txt"))).AsObject();
			tune(prizes);
			File.WriteAllText(Path.Combine(run.Data, "prizes.txt"), prizes.ToJsonString());
		}
		return run;
	}

	static void Set(JsonObject prizes, string prize, string field, JsonNode value) { prizes[prize][field] = value; }

	static string Spins(HostRun run) { return run.Pref("Spins"); }

	/// What each "show" printed, in order.

	[Fact]
	public void SpinUsesAHeldSpinAndGrantsThePrizeAlsoAfterLeavingAndComingBack()
	{
		string again = "click Leave\nwait 1\nclick OnSpinnerClicked\nwait 1\nclick StartSpin\nwait 12\nclick winAcceptanceButton\nwait 1\nquit\n";
		HostRun run = Player(p => { Set(p, "Nothing", "available", false); Set(p, "FreeSpin", "available", false); }, ("Spins", 2))
			.Play(string.Format(Spin, "StartSpin").Replace("quit\n", again));

		// While the reels turn the held spin is gone and every button is off; then the win dialog offers the prize.
		string[] screens = run.Screens;
		Assert.Contains("spinsLeftLabel: 1 SPIN LEFT", screens[0]);
		Assert.Contains("buttons: \n", screens[0]);
		Assert.Contains("winDialog/prizeDescription: 25 Bucks", screens[1]);
		Assert.Contains("currencyCountLabel: 25\n", screens[2]);
		Assert.Contains("buttons: Leave, StartSpin, ViewAvailablePrizes", screens[2]);
		// The panel opened again spins the same way.
		Assert.Equal("0", Spins(run));
		Assert.Equal("50", run.Pref("Bucks"));
		Assert.Equal("2", run.Pref("SpinPrize.Bucks"));
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void DrawSkipsBigPrizesEarlyWeighsTheRestAndGivesFreeSpinsTheTrialPoolWithTheBoardNotYetOwned()
	{
		Action<JsonObject> bigJackpot = p => { Set(p, "Nothing", "weight", 0); Set(p, "GoldBoard", "weight", 0); Set(p, "Bucks", "weight", 1); Set(p, "FreeSpin", "available", false); Set(p, "Jackpot", "weight", 1000); };

		// Fewer than 25 spins so far: the jackpot (value level 2) is left out whatever its weight; a weight of 0 never wins.
		HostRun early = Player(bigJackpot, ("Spins", 1)).Play(string.Format(Spin, "StartSpin"));
		Assert.Contains("prizeDescription: 25 Bucks", early.Output);

		// From the 25th spin on it is in, and its weight carries it.
		HostRun later = Player(bigJackpot, ("Spins", 1), ("SpinPrize.Nothing", 25)).Play(string.Format(Spin, "StartSpin"));
		Assert.Contains("prizeDescription: Jackpot: 350 Bucks", later.Output);
		Assert.Equal("350", later.Pref("Bucks"));

		// A free spin draws from the prizes that are no consumable when the server's trial odds say so (1: always), the
		// least won first: the board, granted to own. Once owned it is left out.
		Action<JsonObject> trialOdds = p => { bigJackpot(p); Set(p, "Nothing", "weight", 1); Set(p, "GoldBoard", "weight", 1); p["meta"]["trialProb"] = 1; };
		HostRun trial = Player(trialOdds, ("Spins", 1), ("SpinnerManager.freeSpinCount", 1), ("SpinPrize.Nothing", 25)).Play(string.Format(Spin, "StartSpin"));
		Assert.Contains("prizeDescription: The Gold Rush board", trial.Output);
		Assert.Equal("1", trial.Pref("GoldBoard"));
		Assert.Equal("0", trial.Pref("SpinnerManager.freeSpinCount"));
		HostRun owned = Player(trialOdds, ("Spins", 1), ("SpinnerManager.freeSpinCount", 1), ("SpinPrize.Nothing", 25), ("GoldBoard", 1)).Play(string.Format(Spin, "StartSpin"));
		Assert.Contains("prizeDescription: No prize this time", owned.Output);

		// A featured prize wins once the draw reaches it, whatever its weight; the free spin it gives cannot draw another.
		Action<JsonObject> featured = p => { Set(p, "Nothing", "available", false); Set(p, "GoldBoard", "weight", 0); Set(p, "Bucks", "weight", 1); Set(p, "FreeSpin", "featured", true); p["meta"]["trialProb"] = 0; };
		HostRun twice = Player(featured, ("Spins", 1)).Play(string.Format(Spin, "StartSpin").Replace("quit\n", "click StartSpin\nwait 12\nshow\nquit\n"));
		Assert.Contains("prizeDescription: A free spin", twice.Screens[1]);
		Assert.Contains("prizeDescription: 25 Bucks", twice.Screens[3]);

		foreach (HostRun run in new[] { early, later, trial, owned, twice }) Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void BuyingASpinChargesItsPriceOrOpensTheInAppStore()
	{
		HostRun run = Player(p => { Set(p, "Bucks", "available", false); Set(p, "FreeSpin", "available", false); }, ("Bucks", 20), ("Spins", 0))
			.Play(string.Format(Spin, "StartNoSpin").Replace("quit\n", "click StartNoSpin\nwait 1\nshow\nclick OnBackClicked\nwait 1\nclick StartNoSpin\nwait 1\nshow\nquit\n"));

		// 15 Bucks paid, no held spin touched; with 5 left the same button opens the in-app store instead.
		Assert.Contains("currencyCountLabel: 5\n", run.Screens[0]);
		Assert.Contains("prizeDescription: No prize this time", run.Output);
		Assert.Equal("5", run.Pref("Bucks"));
		Assert.Equal("0", Spins(run));
		Assert.StartsWith("menu VanillaMenuHandler", run.Screens[3]);
		// Back on the spinner, the button answers again.
		Assert.StartsWith("menu VanillaMenuHandler", run.Screens[4]);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void FreeSpinsComeWithNetworkTimeByIntervalUpToTheCap()
	{
		// (hours since the last free spin, free spins held, spins then shown); none before means a first run.
		DateTime start = DateTime.UtcNow;
		var cases = new (int? hours, int held, string shown)[] { (null, 0, "1 SPIN LEFT"), (23, 0, "0 SPINS LEFT"), (121, 0, "3 SPINS LEFT"), (337, 1, "1 SPIN LEFT") };
		HostRun[] runs = cases.Select(c =>
		{
			string last = c.hours.HasValue ? DateTime.UtcNow.AddHours(-c.hours.Value).ToString("u") : null;
			return Player(null, ("Spins", c.held), ("SpinnerManager.freeSpinCount", c.held), ("SpinnerManager.lastRewarded", last)).Play("wait 20\nclick OnSpinnerClicked\nwait 2\nshow\nquit\n", "--speed", "10", "--ntp", "127.0.0.1");
		}).ToArray();

		for (int i = 0; i < cases.Length; i++)
		{
			Assert.Contains("spinsLeftLabel: " + cases[i].shown, runs[i].Output);
			Assert.DoesNotContain("Exception:", runs[i].Output);
		}
		// An hour to go, and the reminders are booked for when the spins come due.
		string left = runs[1].Output.Split('\n').First(l => l.Contains("Next Free Spin in ")).Split(" in ")[1];
		Assert.InRange(TimeSpan.Parse(left), TimeSpan.FromMinutes(58), TimeSpan.FromHours(1));
		Assert.Contains("You've earned a Free Spin", runs[1].Output);
		Assert.Contains("You've earned five free spins", runs[1].Output);
		// Given the first run's spin and still under a cap of five, the reminders count from that spin.
		HostRun capped = Player(p => p["meta"]["maxFreeSpinsAwarded"] = 5, ("SpinnerManager.lastRewarded", null)).Play("wait 20\nclick OnSpinnerClicked\nwait 2\nquit\n", "--speed", "10", "--ntp", "127.0.0.1");
		string[] booked = Regex.Matches(capped.Output, "scheduled for (\\S+ \\S+Z)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(3, booked.Length);
		Assert.All(booked, b => Assert.True(DateTime.Parse(b).ToUniversalTime() > start, b));
	}
}
