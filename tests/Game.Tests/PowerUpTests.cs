using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PowerUpTests
{
	// Main menu -> solo briefing -> the power-ups screen (500 bucks at the first start; picks cost 20, 40, 40).
	const string OpenPowerUps = "wait 2\nclick OnSoloClicked\nwait 1\nclick OnNextClicked\nwait 1\n";

	static string Menu(string output)
	{
		return Regex.Matches(output, "--- screen: menu (.*)").Last().Groups[1].Value;
	}

	[Fact]
	public void TwoPicksAreChargedAndTheRunStartsWithThemOnTheHud()
	{
		HostRun run = new HostRun().Play(OpenPowerUps + "click OnShieldClicked\nclick OnBoostClicked\nshow\nclick OnPlayClicked\nwait 12\n" +
			"click OnResumeClicked\nwait 4\nshow\nclick ActivePowerup0\nwait 0.5\nshow\nclick OnPauseClicked\nclick OnQuitClicked\nclick OnYesClicked\nwait 1\nshow\nquit\n");

		Assert.DoesNotContain("Exception:", run.Output);
		string[] screens = run.Output.Split("--- screen:");
		Assert.Contains("PowerUps/coinsLabel: 440", screens[1]);
		Assert.Contains("ActivePowerup0/badge/count: 1", screens[2]);
		Assert.Contains("PassivePowerup0/badge/count: 1", screens[2]);
		// The speed boost is used up: its count goes and the rider speeds past the start speed (33.56 MPH).
		Assert.DoesNotContain("ActivePowerup0/badge/count", screens[3]);
		Assert.True(float.Parse(RunTests.Label(screens[3], "speedlabel")) > 40f, screens[3]);
		Assert.Contains("PassivePowerup0/badge/count: 1", screens[3]);
		Assert.Contains("MainMenu/CoinCountLable: 440", screens[4]);
		Assert.Equal("440", run.Pref("Bucks"));
	}

	[Fact]
	public void PicksAreLimitedBySlotsAndBucks()
	{
		// Two slots: a third pick opens the in-app store instead.
		HostRun run = new HostRun().Play(OpenPowerUps + "click OnShieldClicked\nclick OnBoostClicked\nshow\nclick OnBoltMagnetClicked\nwait 1\nshow\nquit\n");
		Assert.Equal("440", RunTests.Label(run.Output, "coinsLabel"));
		Assert.Equal("VanillaMenuHandler", Menu(run.Output));
		Assert.Contains("InApp/ExtraSlot/Name", run.Output);

		// With the extra slot owned the third pick is open, and only the bucks refuse it.
		var owner = new HostRun();
		File.WriteAllText(Path.Combine(owner.Data, "PlayerPrefs.json"),
			"{\"pRfInitGoogle\": {\"t\": \"i\", \"v\": 1}, \"Bucks\": {\"t\": \"i\", \"v\": 60}, \"ExtraSlot\": {\"t\": \"i\", \"v\": 1}}");
		owner.Play(OpenPowerUps + "click OnShieldClicked\nclick OnBoostClicked\nclick OnBoltMagnetClicked\nshow\nclick OnYesClicked\nwait 1\nshow\nquit\n");
		string[] screens = owner.Output.Split("--- screen:");
		Assert.Contains("PowerUps/coinsLabel: 0", screens[1]);
		Assert.Contains("PowerUps/powerUp3Label: <40", screens[1]);
		Assert.Contains("Dialog/titleLabel: Not Enough Coins", screens[1]);
		Assert.StartsWith(" menu VanillaMenuHandler", screens[2]);
	}
}
