using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RunTests
{
	// Main menu -> solo briefing -> power-ups (none picked) -> run; the first run stops at once for the tutorial pause.
	const string StartSolo = "wait 2\nclick OnSoloClicked\nwait 1\nclick OnNextClicked\nwait 1\nclick OnPlayClicked\nwait 12\nclick OnResumeClicked\nwait 4\n";

	/// The text of the last shown label of that name.
	internal static string Label(string output, string name)
	{
		return Regex.Matches(output, "/" + name + ": (.*)").Last().Groups[1].Value.Trim();
	}

	[Fact]
	public void SoloRunEndsByTheAvalancheAndPaysABuckPerFull100Metres()
	{
		HostRun run = new HostRun().Play(StartSolo + "wait 60\nshow\nclick OnNextClicked\nwait 3\nshow\nquit\n");

		Assert.DoesNotContain("Exception:", run.Output);
		Assert.Contains("menu SoloGameOverMenuHandler", run.Output);
		int metres = int.Parse(Label(run.Output, "distanceLabel").Replace(" m", ""));
		Assert.True(metres > 100, run.Output);
		Assert.Equal((metres / 100).ToString(), Label(run.Output, "coinsEarnedLabel"));
		Assert.Equal("NEW HIGHSCORE!", Label(run.Output, "highscoreLabel"));
		// Next goes through the interstitial back to the game list.
		Assert.Equal("GameListMenuHandler", Regex.Matches(run.Output, "--- screen: menu (.*)").Last().Groups[1].Value);

		// The next start keeps the bucks and the longest solo run.
		HostRun again = new HostRun(run.Data).Play("wait 2\nclick OnStatsClicked\nwait 1\nshow\nquit\n");
		Assert.Equal((500 + metres / 100).ToString(), Label(again.Output, "CoinCountLable"));
		Assert.Equal(metres + " m", Label(again.Output, "longestSoloLabel"));
		Assert.Equal(Label(run.Output, "topSpeedLabel"), Label(again.Output, "lastRaceMaxSpeed"));
	}

	[Fact]
	public void SoloRunStartedRightAfterAQuitPlaysToTheAvalanche()
	{
		HostRun run = new HostRun().Play(StartSolo + "click OnPauseClicked\nclick OnQuitClicked\nclick OnYesClicked\nwait 1\n" +
			"click OnSoloClicked\nwait 1\nclick OnNextClicked\nwait 1\nclick OnPlayClicked\nwait 60\nshow\nquit\n");

		Assert.Contains("menu SoloGameOverMenuHandler", run.Output);
		Assert.True(int.Parse(Label(run.Output, "distanceLabel").Replace(" m", "")) > 100, run.Output);
	}

	[Fact]
	public void HighScoreIsKeptUntilBeaten()
	{
		var run = new HostRun();
		File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), "{\"longestSolo\": {\"t\": \"i\", \"v\": 100000}}");
		run.Play(StartSolo + "wait 60\nshow\nquit\n");

		Assert.Contains("menu SoloGameOverMenuHandler", run.Output);
		Assert.DoesNotContain("NEW HIGHSCORE!", run.Output);
		Assert.Equal("100000", run.Pref("longestSolo"));
	}

	[Fact]
	public void SwipesChangeLaneJumpAndStumbleAtTheEdge()
	{
		HostRun run = new HostRun().Play(StartSolo + "show\nswipe left\nwait 0.5\nshow\nswipe left\nwait 0.2\nshow\n" +
			"swipe right\nwait 0.5\nshow\nswipe up\nwait 0.2\nshow\nquit\n");

		string[] views = Regex.Matches(run.Output, "rider: (.*)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(5, views.Length);
		Assert.StartsWith("lane 0", views[0]);
		Assert.StartsWith("lane -2", views[1]);
		// Swiping past the left edge stumbles the rider where he is.
		Assert.Equal("lane -2, playing stumbleLeft", views[2]);
		Assert.StartsWith("lane 0", views[3]);
		Assert.Equal("lane 0, playing jump", views[4]);
	}

	[Fact]
	public void ObstaclesTumbleTheRiderAndBoltsSpeedHimUp()
	{
		HostRun run = new HostRun().Play(StartSolo + string.Concat(Enumerable.Repeat("wait 0.3\nshow\n", 60)) + "wait 30\nshow\nquit\n");

		Assert.Contains(Regex.Matches(run.Output, "rider: (.*)").Select(m => m.Groups[1].Value), v => v.Contains("playing tumble"));
		Assert.NotEqual("0", Label(run.Output, "stumblesLabel"));
		// Only bolts raise the top speed above the start speed (15 m/s, 33.56 MPH); after the run they are rung up into coins.
		Assert.True(float.Parse(Label(run.Output, "topSpeedLabel")) > 33.56f, run.Output);
		Assert.NotEqual("0", run.Pref("Coins"));
	}
}
