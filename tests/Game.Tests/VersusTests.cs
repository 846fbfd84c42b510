using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// A game server whose remote settings make every fresh track 1100 m: two checkpoints, a run of some 40 s.
public sealed class ShortTracks : IDisposable
{
	public const string Settings = "{\"minTrackLength\": 1100, \"maxTrackLength\": 1100}";
	public readonly GameServerFixture Server;

	public ShortTracks()
	{
		string config = Directory.CreateTempSubdirectory("snow-config-").FullName;
		File.WriteAllText(Path.Combine(config, "settings.txt"), Settings);
		Server = GameServerFixture.WithConfig(config);
	}

	public void Dispose() { Server.Dispose(); }
}

/// Online versus through the start: the game list, matchmaking, a match to its winner, invites, rematch; pass-and-play; the match rules.
public class VersusTests : IClassFixture<ShortTracks>
{
	readonly GameServerFixture server;

	public VersusTests(ShortTracks tracks)
	{
		server = tracks.Server;
	}

	// From a versus screen: its play button, then the power-ups screen's; the run ends at the finish line.
	const string Turn = "click OnNextClicked\nwait 1\nclick OnPlayClicked\nwait 60\n";
	const string FirstRow = "00002 - GameRow(Clone)";

	/// A data dir as a device that has run before: settings fetched, tutorial seen; logged in as a new user when an email is given.
	HostRun Device(string email, Dictionary<string, object> more = null)
	{
		var run = new HostRun();
		more = more ?? new Dictionary<string, object>();
		more["ShowTutorialPrompt"] = 1;
		if (email != null) GameServerFixture.CacheLogin(run.Data, server.NewUser(email, "pw").Uuid, "pw", more);
		else File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), "{\"ShowTutorialPrompt\": {\"t\": \"i\", \"v\": 1}}");
		File.WriteAllText(Path.Combine(run.Data, "settings.txt"), ShortTracks.Settings);
		return run;
	}

	HostRun Play(HostRun run, string commands)
	{
		run.Play(commands + "quit\n", "--server", server.Url);
		Assert.DoesNotContain("Exception:", run.Output);
		return run;
	}


	static string Label(string screen, string path)
	{
		Match m = Regex.Match(screen, Regex.Escape(path) + ": (.*)");
		return m.Success ? m.Groups[1].Value : null;
	}

	/// A versus time, "23.904" or "1:10.123", in seconds.
	static float Seconds(string time)
	{
		string[] parts = time.Split(':');
		return parts.Length == 1 ? float.Parse(time) : int.Parse(parts[0]) * 60 + float.Parse(parts[1]);
	}

	JsonObject Login(string email)
	{
		return server.Call("POST", "/users/login", new { userUniq = email }, password: "pw");
	}

	static string Uuid(JsonObject login) { return (string)login["user"]["uuid"]; }

	/// The serialized state a turn sends: the times of both players' rounds on a 50 m track.
	static string Data(float[] one, float[] two)
	{
		var state = new GameState(new int[] { 0, 0 }, new float[] { 1f, 2f }, new List<float>(), one.ToList(), two.ToList(), new float[0]);
		return BSUtil.PackData(GameStateSerializer.GetSerializer(state).Serialize(state));
	}

	[Fact]
	public void TwoUsersMatchmadeIntoOneGamePlayThreeRoundsToAWinnerOnTheServer()
	{
		HostRun a = Device("mm-a@x.com", new Dictionary<string, object> { ["dailyReward"] = 1 });
		HostRun b = Device("mm-b@x.com");

		// A finds no one waiting and plays the first round; the day's first race also pays the daily reward.
		Play(a, "wait 3\nclick OnRandomClicked\nwait 3\nclick OnPlayClicked\nwait 60\nshow\n");
		string first = a.Screens.Last();
		Assert.Equal("It's your opponent's turn!", Label(first, "Versus/turnLabel"));
		Assert.Equal("--", Label(first, "Versus/round1/opponent"));
		Assert.Equal("DAILY REWARD!", Label(first, "Versus/dailyReward/title"));
		Assert.Equal((500 + 15 + 500).ToString(), a.Pref("Bucks"));
		// A's time at each checkpoint, as the game on the server keeps it.
		JsonObject loginA = Login("mm-a@x.com");
		string path = "/users/" + Uuid(loginA) + "/games", secretA = (string)loginA["secret"];
		path += "/" + (string)server.Call("GET", path, secret: secretA)["games"][0]["uuid"] + "/data";
		byte[] bytes = BSUtil.UnpackData((string)server.Call("GET", path, secret: secretA)["data"]);
		List<float> checkpoints = GameStateDeserializer.GetDeserializer(bytes).Deserialize(bytes).GetAllCheckpointTimes();
		Assert.Equal(2, checkpoints.Count);

		// B joins A's game: races A's track against A's ghost, with the split at the checkpoint, then sets round 2.
		Play(b, "wait 3\nclick OnRandomClicked\nwait 3\nshow\n" + "click OnNextClicked\nwait 1\nclick OnPlayClicked\n"
			+ string.Concat(Enumerable.Repeat("wait 1\nshow\n", 55)) + Turn + "show\n");
		string[] screens = b.Screens, versus = screens.Where(s => s.StartsWith("menu VersusMenuHandler")).ToArray();
		Assert.Equal("It's your turn!", Label(versus[0], "Versus/turnLabel"));
		// The time travels packed to 1/255 s.
		Assert.Equal(Seconds(Label(first, "Versus/round1/player")), Seconds(Label(versus[0], "Versus/round1/opponent")), 0.005f);
		// At each checkpoint the split is A's time there less B's, B's lying between the times shown a second apart.
		int gate = 0;
		for (int i = 1; i < screens.Length; i++)
		{
			string split = Label(screens[i], "GameHud/GuiHud/split/label");
			if (split == null || Label(screens[i - 1], "GameHud/GuiHud/split/label") != null) continue;
			Assert.Matches("^[-+] \\d+\\.\\d{3} s$", split);
			float ahead = float.Parse(split.Substring(2, split.Length - 4)) * (split[0] == '-' ? 1 : -1);
			float before = Seconds(Label(screens[i - 1], "GameHud/GuiHud/timeLabel")), after = Seconds(Label(screens[i], "GameHud/GuiHud/timeLabel"));
			Assert.InRange(ahead, checkpoints[gate] - after - 0.05f, checkpoints[gate] - before + 0.05f);
			gate++;
		}
		Assert.Equal(2, gate);
		Assert.Equal("It's your turn!", Label(versus[1], "Versus/turnLabel"));
		Assert.Equal("It's mm-a@x.com's turn!", Label(versus.Last(), "Versus/turnLabel"));

		// A replays round 2 and sets round 3; B replays it and the game ends.
		Play(a, "wait 3\nclick " + FirstRow + "\nwait 3\n" + Turn + Turn + "show\n");
		Assert.Equal("It's mm-b@x.com's turn!", Label(a.Screens.Last(), "Versus/turnLabel"));
		Play(b, "wait 3\nclick " + FirstRow + "\nwait 3\n" + Turn + "show\n");

		string last = b.Screens.Last();
		float mine = Seconds(Label(last, "Versus/total/player")), theirs = Seconds(Label(last, "Versus/total/opponent"));
		float rounds = Enumerable.Range(1, 3).Sum(r => Seconds(Label(last, "Versus/round" + r + "/player")));
		Assert.Equal(rounds, mine, 0.005f);
		Assert.Equal(mine < theirs ? "You Win!" : "You Lost!", Label(last, "Versus/turnLabel"));
		Assert.Equal("REMATCH", Label(last, "Versus/OnNextClicked/label"));
		// On the server: player one (A) loses when player two was faster.
		loginA = Login("mm-a@x.com");
		JsonObject game = (JsonObject)server.Call("GET", "/users/" + Uuid(loginA) + "/games", secret: (string)loginA["secret"])["games"][0];
		Assert.Equal(mine < theirs ? "Lose" : "Win", (string)game["status"]);
		Assert.Equal(mine < theirs ? 1 : 0, (int)Login("mm-b@x.com")["user"]["wins"]);
	}

	[Fact]
	public void The25thOnlineRunUnlocksRubyWhoIsThenEquippedAndRidden()
	{
		HostRun me = Device("ruby@x.com", new Dictionary<string, object> { ["Achievement.snowracer.complete25runs"] = 24 });
		const string Ruby = "UI Root/Store/Grid/Ruby/";
		Play(me, "wait 3\nclick OnStoreClicked\nwait 1\nshow\nclick OnBackClicked\nwait 1\nclick OnRandomClicked\nwait 3\nclick OnPlayClicked\nwait 60\nshow\n"
			+ "click OnOkClicked\nclick OnBackClicked\nwait 1\nclick OnStoreClicked\nwait 1\nclick " + Ruby + "Equip\nwait 1\nshow\n"
			+ "click OnBackClicked\nwait 1\nclick OnSoloClicked\nwait 1\nclick OnNextClicked\nwait 1\nclick OnPlayClicked\nwait 2\n");
		string[] screens = me.Screens;
		// Locked, with its progress, until the 25th online run; then owned, shown by a dialog, and equipped for the next run.
		Assert.Contains(Ruby + "Unlock: Complete 25 online runs to unlock Ruby\n24/25", screens[0]);
		Assert.DoesNotContain(Ruby + "Equip", screens[0]);
		Assert.Contains("UI Root/Dialog/bodyLabel: You have unlocked Ruby, the fiery redhead!", screens[1]);
		Assert.Contains(Ruby + "Equipped: EQUIPPED", screens[2]);
		Assert.DoesNotContain("Dialog", screens[2]);
		Assert.Equal("FemaleRuby", Regex.Matches(me.Output, "Loading surfer: (.*)").Last().Groups[1].Value);
	}

	[Fact]
	public void GameListRowsNudgeOpenAFinishedGameAndForfeitAfterAConfirm()
	{
		HostRun me = Device("list-me@x.com");
		// A device that writes decimals with a comma reads the server's dot.
		me.Locale = "de_DE.UTF-8";
		JsonObject mine = Login("list-me@x.com");
		(string rival, string rivalSecret) = server.NewUser("list-rival@x.com", "pw");
		string uuid = Uuid(mine), secret = (string)mine["secret"];
		// Their turn: a game I started. My turn: one the rival started. Finished: the rival's, which I won in my last turn.
		server.Call("POST", "/users/" + uuid + "/games", new { opponent = new { uuid = rival }, data = Data(new[] { 20f }, new float[0]) }, secret);
		JsonObject challenge = server.Call("POST", "/users/" + rival + "/games", new { opponent = new { uuid = uuid }, data = Data(new[] { 20f }, new float[0]) }, rivalSecret);
		JsonObject done = server.Call("POST", "/users/" + rival + "/games", new { opponent = new { uuid = uuid }, data = Data(new[] { 20f }, new float[0]) }, rivalSecret);
		server.Call("PUT", "/users/" + uuid + "/games/" + done["game"]["uuid"],
			new { data = Data(new[] { 20f, 21f, 22f }, new[] { 19f, 20f, 21f }), status = "Lose", shortData = "3.5" }, secret);

		Play(me, "wait 3\nshow\nclick Nudge\nwait 1\nclick 00010 - GameRow(Clone)\nwait 2\nshow\nclick OnBackClicked\nwait 2\n"
			+ "click UI Root/MainMenu/ScrollList/" + FirstRow + "/Forfeit\nwait 1\nshow\nclick OnYesClicked\nwait 2\nshow\n");

		string[] screens = me.Screens;
		string[] tabs = Regex.Matches(screens[0], "Tab\\(Clone\\)/Label: (.*)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "Your Turn", "Their Turn", "Finished Games" }, tabs);
		Assert.Equal("has challenged you to a game!", Label(screens[0], FirstRow + "/statusLabel"));
		Assert.Equal("It's list-rival@x.com's turn to play", Label(screens[0], "00006 - GameRow(Clone)/statusLabel"));
		// The finished game: the difference the server keeps, 3.5 s in my favour.
		Assert.Equal("-3.500", Label(screens[0], "00010 - GameRow(Clone)/timeDifferenceLabel"));
		Assert.Contains("notify " + rival + " (push token none): list-me@x.com is waiting for you to play", server.Output);
		Assert.Equal("You Win!", Label(screens[1], "Versus/turnLabel"));
		Assert.Equal("1:00.000", Label(screens[1], "Versus/total/player"));
		Assert.Equal("Are you sure you wish to forfeit this game?", Label(screens[2], "Dialog/bodyLabel"));
		// The forfeited game leaves my list and is the rival's win.
		Assert.DoesNotContain("has challenged you", screens[3]);
		JsonObject rivalView = server.Call("GET", "/users/" + rival + "/games", secret: rivalSecret);
		JsonNode forfeited = ((JsonArray)rivalView["games"]).First(g => (string)g["uuid"] == (string)challenge["game"]["uuid"]);
		Assert.Equal("Win (forfeit)", (string)forfeited["status"]);
	}

	[Fact]
	public void ARematchAndAChallengeByEmailToSomeoneWithoutAnAccountEachSendTheFirstRoundAsANewGame()
	{
		HostRun me = Device("inv-me@x.com");
		JsonObject mine = Login("inv-me@x.com");
		(string rival, string rivalSecret) = server.NewUser("ir@x.com", "pw");
		JsonObject old = server.Call("POST", "/users/" + rival + "/games", new { opponent = new { uuid = Uuid(mine) }, data = Data(new[] { 20f }, new float[0]) }, rivalSecret);
		server.Call("PUT", "/users/" + Uuid(mine) + "/games/" + old["game"]["uuid"],
			new { data = Data(new[] { 20f, 21f, 22f }, new[] { 19f, 20f, 21f }), status = "Lose", shortData = "3" }, (string)mine["secret"]);

		// The finished game's REMATCH, then a new game against an email nobody has registered.
		Play(me, "wait 3\nclick " + FirstRow + "\nwait 2\n" + Turn + "show\nclick OnNextClicked\nwait 3\n"
			+ "click OnNewGameClicked\nwait 1\ntype emailInput nf@x.com\nclick OnStartGameClicked\nwait 1\nclick OnPlayClicked\nwait 60\nshow\n");

		string[] screens = me.Screens;
		Assert.Equal("It's ir@x.com's turn!", Label(screens[0], "Versus/turnLabel"));
		Assert.Equal("It's nf@x.com's turn!", Label(screens[1], "Versus/turnLabel"));
		Assert.Contains(" nf@x.com (invited)", server.Output);
		// The rival's list links the old game to the rematch, which waits for the rival's turn.
		JsonArray theirs = (JsonArray)server.Call("GET", "/users/" + rival + "/games", secret: rivalSecret)["games"];
		JsonNode rematch = theirs.First(g => (string)g["uuid"] == (string)old["game"]["uuid"])["challengeGame"];
		Assert.Equal(rival, (string)rematch["uuidTurn"]);
		Assert.Equal(Uuid(mine), (string)rematch["uuidOne"]);
	}

	[Fact]
	public void PassAndPlayIsCachedBetweenRoundsOnTheDeviceAndEndsWithTheFasterPlayer()
	{
		HostRun device = Device(null);
		string local = Path.Combine(device.Data, "CachedGames", "LOCAL");
		// The reset button drops the first try; round 1 is then played by both players, and the app closed.
		Play(device, "wait 2\nclick OnPlayClicked\nwait 1\nshow\n" + Turn + "show\nclick OnResetPNPClicked\nwait 1\nshow\n" + Turn + Turn + "show\n");
		string[] screens = device.Screens;
		Assert.Equal("It's Player 1's turn!", Label(screens[0], "Versus/turnLabel"));
		Assert.Equal("It's Player 2's turn!", Label(screens[1], "Versus/turnLabel"));
		Assert.Equal("--", Label(screens[2], "Versus/round1/player"));
		Assert.Equal("It's Player 1's turn!", Label(screens[2], "Versus/turnLabel"));
		// Player 2 sets round 2.
		Assert.Equal("It's Player 2's turn!", Label(screens[3], "Versus/turnLabel"));
		Assert.True(File.Exists(local));

		Play(device, "wait 2\nclick OnPlayClicked\nwait 1\nshow\n" + Turn + Turn + Turn + Turn + "show\nclick OnNextClicked\nwait 1\nshow\n");
		string[] before = screens;
		screens = device.Screens;
		// The cache keeps the times packed to 1/255 s.
		foreach (string side in new[] { "player", "opponent" })
		{
			Assert.Equal(Seconds(Label(before[3], "Versus/round1/" + side)), Seconds(Label(screens[0], "Versus/round1/" + side)), 0.005f);
		}
		Assert.Equal("It's Player 2's turn!", Label(screens[0], "Versus/turnLabel"));
		string result = screens[1];
		float one = Seconds(Label(result, "Versus/total/player")), two = Seconds(Label(result, "Versus/total/opponent"));
		Assert.Equal(one < two ? "Player 1 Wins!" : "Player 2 Wins!", Label(result, "Versus/turnLabel"));
		Assert.Equal("REMATCH", Label(result, "Versus/OnNextClicked/label"));
		Assert.False(File.Exists(local));
		// The next match starts from nothing.
		Assert.Equal("--", Label(screens[2], "Versus/total/player"));
		Assert.Equal("It's Player 1's turn!", Label(screens[2], "Versus/turnLabel"));
	}

	static GameState State(float[] one, float[] two)
	{
		return new GameState(null, null, new List<float>(), one.ToList(), two.ToList(), null);
	}

	[Fact]
	public void RoundsAlternateTheirCreatorAndTheOtherPlayerRacesEachRoundSecond()
	{
		// Run counts of players one and two before each turn of a match, and who plays it in which round.
		var turns = new (int One, int Two, Player Turn, int Round)[]
		{
			(0, 0, Player.One, 1), (1, 0, Player.Two, 1), (1, 1, Player.Two, 2), (1, 2, Player.One, 2), (2, 2, Player.One, 3), (3, 2, Player.Two, 3),
		};
		foreach (var t in turns)
		{
			GameState state = State(new float[t.One].Select(x => 10f).ToArray(), new float[t.Two].Select(x => 10f).ToArray());
			Assert.Equal(t.Turn, state.GetTurn());
			Assert.Equal(t.Round, state.GetCurrentRound());
			Assert.False(state.IsFinished(out _));
		}
		Assert.True(State(new[] { 1f, 1f, 1f }, new[] { 1f, 1f, 1f }).IsFinished(out _));
	}

	[Fact]
	public void TheLowerTotalOverThreeRoundsWinsNotTheMostRoundsAndOnlyRoundsBothRanCount()
	{
		// Player two wins two rounds of three, but loses on the total.
		GameState state = State(new[] { 20f, 20f, 10f }, new[] { 19f, 19f, 15f });
		Assert.Equal(GameState.WinState.Won, state.GetWinState(Player.One));
		Assert.Equal(GameState.WinState.Lost, state.GetWinState(Player.Two));
		Assert.Equal(-3f, state.GetRunTimeDifference(), 3);
		Assert.Equal(GameState.WinState.Tied, State(new[] { 10f, 11f, 12f }, new[] { 12f, 11f, 10f }).GetWinState(Player.Two));
		// Before the last run: no result yet, and player one's extra round is left out of the difference.
		GameState open = State(new[] { 20f, 20f, 10f }, new[] { 19f, 19f });
		Assert.Equal(GameState.WinState.Incomplete, open.GetWinState(Player.One));
		Assert.Equal(2f, open.GetRunTimeDifference(), 3);
	}

	[Fact]
	public void GameStateComesBackFromItsBytesWithTimesTo1Over255sAndUnknownVersionsReadAsNothing()
	{
		var state = new GameState(new[] { 3, 7, 12 }, new[] { 1.5f, 2.25f, 300f }, new List<float> { 2.2f },
			new List<float> { 21.3f, 19.7f }, new List<float> { 20.1f }, new[] { 4.4f });
		byte[] bytes = GameStateSerializer.GetSerializer(state).Serialize(state);
		GameState back = GameStateDeserializer.GetDeserializer(bytes).Deserialize(bytes);

		Assert.Equal(state.GetTileList(), back.GetTileList());
		// Times above 255 s are kept as 255.
		Assert.Equal(new[] { 1.5f, 2.25f, 255f }, back.GetPlayerData().Select(t => (float)Math.Round(t * 100) / 100));
		Assert.Equal(2.2f, back.GetAllCheckpointTimes().Single(), 2);
		Assert.Equal(new[] { 21.3f, 19.7f }, back.GetRunTimes(Player.One).Select(t => (float)Math.Round(t * 10) / 10));
		Assert.Equal(20.1f, back.GetRunTimes(Player.Two).Single(), 2);
		Assert.Equal(4.4f, back.GetPlayerStumbleData().Single(), 2);
		Assert.Equal(Player.Two, back.GetTurn());

		bytes[1] = 4;
		Assert.Null(GameStateDeserializer.GetDeserializer(bytes).Deserialize(bytes));
	}
}
