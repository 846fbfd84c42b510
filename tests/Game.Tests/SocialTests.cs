using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// Facebook through the start: login and its reward, friends, invites, the friends' board, log out. The friends file is friends.json.
public class SocialTests : IClassFixture<GameServerFixture>
{
	/// <summary>
	/// One server for the whole class, so its Output holds the log lines of every test; asserts
	/// look for user-specific ids and emails.
	/// </summary>
	readonly GameServerFixture server;

	public SocialTests(GameServerFixture server)
	{
		this.server = server;
	}

	/// <summary>
	/// Opens the contacts/invite panel from the main menu and presses its Facebook button, leaving
	/// time for the login to finish.
	/// </summary>
	const string FacebookLogin = "wait 2\nclick OnContactsInviteClicked\nwait 1\nclick OnFacebookClicked\nwait 3\n";

	/// friends.json as the Facebook user with that id and email, changed as a test needs, in a file of its own.
	static string Friends(string id, Action<JsonObject> change = null)
	{
		// Three levels up from the test binaries' directory.
		string source = Path.Combine(AppContext.BaseDirectory, "../../../friends.json");
		JsonObject friends = (JsonObject)JsonNode.Parse(File.ReadAllText(source));
		friends["me"]["id"] = id;
		friends["me"]["email"] = id + "@fb.example";
		change?.Invoke(friends);
		// A new temp directory per call keeps each test's file apart while its name stays
		// friends.json.
		string file = Path.Combine(Directory.CreateTempSubdirectory("snow-fb-").FullName, "friends.json");
		File.WriteAllText(file, friends.ToJsonString());
		return file;
	}

	HostRun Play(HostRun run, string friends, string commands)
	{
		// Output covers only this latest Play: the second half of the first test finds no award
		// line although the first half printed one.
		run.Play(commands, "--server", server.Url, "--speed", "10", "--facebook", friends);
		Assert.DoesNotContain("Exception:", run.Output);
		return run;
	}


	[Fact]
	public void CancelledLoginPaysNothing_LoginRegistersWithFacebookAndPaysOnce_NextStartLogsInFromCache_LogOutAndBackIn()
	{
		// cancelLogins 1 makes the first login fail, so the script's second Facebook click is the
		// one that succeeds.
		string friends = Friends("200001", f => f["cancelLogins"] = 1);
		HostRun run = Play(new HostRun(), friends, FacebookLogin + "show\nclick OnFacebookClicked\nwait 3\nshow\nquit\n");

		string[] screens = run.Screens;
		Assert.StartsWith("menu WelcomeMenuHandler", screens[0]);
		// Splitting on the award line gives one more piece than it has occurrences; after skipping
		// the first piece, Single demands exactly one award of 50.
		Assert.Single(run.Output.Split("Fb connected, awarding: 50\n").Skip(1));
		Assert.Contains("UI Root/MainMenu/CoinCountLable: 550", screens[1]);
		// A Facebook account: no password made and mailed.
		string uuid = run.Pref("BSCurrentUserUuid");
		Assert.Contains("user created: " + uuid + " 200001@fb.example", server.Output);
		Assert.DoesNotContain("mail to 200001@fb.example", server.Output);

		// A fresh file without cancelLogins: this start logs in from the cached credentials, then
		// logs out and back in; coins stay at 550 because the reward is paid only once.
		Play(run, Friends("200001"), "wait 3\nshow\nclick OnOptionsClicked\nwait 1\nclick OnLogoutClicked\nwait 1\nclick OnCloseClicked\nwait 1\n"
			+ "click OnContactsInviteClicked\nwait 1\nclick OnFacebookClicked\nwait 3\nshow\nquit\n");

		screens = run.Screens;
		Assert.Contains("BSUserManager - cached creds found...", run.Output);
		Assert.Contains("Suggested Games", screens[0]);
		Assert.Contains("FB: logged out", run.Output);
		Assert.Contains("UI Root/MainMenu/CoinCountLable: 550", screens[1]);
		Assert.DoesNotContain("awarding", run.Output);
		Assert.Equal(uuid, run.Pref("BSCurrentUserUuid"));
	}

	[Fact]
	public void FriendsAreSuggestedAndSubmitted_ProfileSynced_ANewFriendWithTheAppIsAnnouncedOnce_ARacedFriendIsChallengedOnTheServerAndPlaysIt()
	{
		HostRun run = Play(new HostRun(), Friends("200002"), FacebookLogin + "show\nquit\n");

		// The first shown screen after login is the game list with the suggested friends; the
		// cache keeps their ids comma-joined.
		string list = run.Screens[0];
		Assert.Contains("Label: Suggested Games", list);
		Assert.Contains("userLabel: Ann Slope", list);
		Assert.Contains("userLabel: Bob Powder", list);
		Assert.DoesNotContain("New Friend!", list);
		Assert.Equal("100002,100003", run.Pref("FrIndsCache"));
		Assert.Equal("1", run.Pref("FrIndsSBMted"));
		// Registered as "Sam R.", then renamed after the Facebook profile.
		Assert.Equal("Sam Rider", (string)server.Call("GET", "/users/" + run.Pref("BSCurrentUserUuid"))["user"]["name"]);

		// A third friend, Eve Carver, is added in a file of its own, so the next start finds a
		// friend it has not seen before.
		string more = Friends("200002", f => ((JsonArray)f["friends"]).Add(new JsonObject { ["id"] = "100004", ["name"] = "Eve Carver" }));
		Play(run, more, "wait 3\nshow\nclick OnCancelClicked\nquit\n");
		Assert.Contains("UI Root/Dialog/bodyLabel: Eve Carver is playing now. Challenge them to a race?", run.Screens[0]);

		// A suggested friend is raced: the power-ups screen opens, its Play starts the run, and its end sends the challenge.
		Play(run, more, "wait 3\nshow\nclick 00002 - UserRow(Clone)\nwait 1\nshow\nclick UI Root/PowerUps/OnPlayClicked\nwait 1\nshow\n"
			+ "wait 12\nclick OnResumeClicked\nwait 90\nshow\nquit\n");
		// Screens in order: the game list, where Eve is no longer announced; power-ups; the run
		// itself ("menu none"); and the versus screen after the run.
		string[] screens = run.Screens;
		Assert.DoesNotContain("New Friend!", screens[0]);
		Assert.Equal("100002,100003,100004", run.Pref("FrIndsCache"));
		Assert.StartsWith("menu PowerUpsMenuHandler", screens[1]);
		Assert.StartsWith("menu none", screens[2]);
		// Which friend row 00002 raced is read from the versus screen rather than assumed.
		string name = RunTests.Label(screens[3], "Versus/opponentLable");
		Assert.Equal("It's " + name + "'s turn!", RunTests.Label(screens[3], "Versus/turnLabel"));

		// The friend, unknown to the server until challenged, logs in with Facebook on a device of their own and plays the challenge.
		JsonNode friend = JsonNode.Parse(File.ReadAllText(more))["friends"].AsArray().First(f => (string)f["name"] == name);
		// The challenged friend's own file: their id and the raced name, split into first and last
		// at the space, with Sam Rider as their only friend.
		HostRun theirs = Play(new HostRun(), Friends((string)friend["id"], f =>
		{
			f["me"]["name"] = name;
			f["me"]["first_name"] = name.Split(' ')[0];
			f["me"]["last_name"] = name.Split(' ')[1];
			f["friends"] = new JsonArray(new JsonObject { ["id"] = "200002", ["name"] = "Sam Rider" });
		}), FacebookLogin + "show\nclick 00002 - GameRow(Clone)\nwait 3\nshow\nclick OnNextClicked\nwait 1\nshow\nclick OnPlayClicked\nwait 12\nshow\nquit\n");
		Assert.Contains("user created: " + theirs.Pref("BSCurrentUserUuid") + "  (invited)", server.Output);
		screens = theirs.Screens;
		// On the friend's device the game list shows Sam's challenge, the versus screen says it is
		// their turn, and the fourth screen is the running HUD.
		Assert.Contains("GameRow(Clone)/nameLabel: Sam Rider\nUI Root/MainMenu/ScrollList/00002 - GameRow(Clone)/statusLabel: has challenged you to a game!", screens[0]);
		Assert.Equal("It's your turn!", RunTests.Label(screens[1], "Versus/turnLabel"));
		Assert.Contains("GameHud/GuiHud/timeLabel", screens[3]);
	}

	[Fact]
	public void InviteListRacesFriendsWithTheAppAndSearchesTheOthersToSendAnAppRequest()
	{
		// Typing "a" is rejected as too short, and "CA" narrows the list to Carl Mogul; clicking
		// his row sends an app request to non-users, at most one.
		HostRun run = Play(new HostRun(), Friends("200003"), FacebookLogin + "click OnNewGameClicked\nwait 1\nshow\nclick OnInviteClicked\nwait 1\n"
			+ "type searchInput a\nshow\ntype searchInput CA\nshow\nclick 00001 - FriendRow(Clone)\nwait 1\nquit\n");

		string[] screens = run.Screens;
		Assert.Contains("FacebookInvite/ScrollList/00000 - Tab(Clone)/Label: CHOOSE FRIEND\n"
			+ "UI Root/FacebookInvite/ScrollList/00001 - FriendRow(Clone)/userLabel: Ann Slope\n"
			+ "UI Root/FacebookInvite/ScrollList/00002 - FriendRow(Clone)/userLabel: Bob Powder\n", screens[0]);
		Assert.Contains("errorLabel: Please enter at least 2 letters", screens[1]);
		Assert.Contains("ScrollList/00001 - FriendRow(Clone)/userLabel: Carl Mogul", screens[2]);
		Assert.DoesNotContain("Dana Ice", screens[2]);
		Assert.Contains("FB: app request titled \"Invite Friends\" \"You've been challenged to a race in Word Meister Friends!\" data \"\" "
			+ "filters [\"app_non_users\"] max 1 -> {\"request\":\"1000000001\",\"to\":[\"AVkT0kenCarl\"]}", run.Output);

		// Past 20 friends the list adds a row a frame; the invite list, opened meanwhile, gets none of them.
		string many = Friends("200004", f => { for (int i = 0; i < 30; i++) ((JsonArray)f["friends"]).Add(new JsonObject { ["id"] = (300000 + i).ToString(), ["name"] = "Zed " + i }); });
		// Thirty extra friends push the list past 20, so it fills a row per frame; after only 3
		// frames the invite list opens and shows no FriendRow.
		HostRun busy = Play(new HostRun(), many, FacebookLogin + "click OnNewGameClicked\nframes 3\nclick OnInviteClicked\nwait 1\nshow\nquit\n");
		Assert.DoesNotContain("FriendRow", busy.Screens[0]);
	}

	[Fact]
	public void FriendsBoardListsScoresHighestFirst_AlonePlayerIsAskedToInvite()
	{
		HostRun run = Play(new HostRun(), Friends("200004"), FacebookLogin + "click OnStatsClicked\nwait 2\nclick OnFBLeaderboardClicked\nwait 1\nshow\nquit\n");

		// Bob 900, Sam 300, Ann 250: the board is ordered by score, highest first.
		Assert.Contains("ScoreRow(Clone)/userLabel: Bob Powder\nUI Root/FBLeaderboard/ScrollList/00001 - ScoreRow(Clone)/scoreLabel: 900\n"
			+ "UI Root/FBLeaderboard/ScrollList/00002 - ScoreRow(Clone)/userLabel: Sam Rider\nUI Root/FBLeaderboard/ScrollList/00002 - ScoreRow(Clone)/scoreLabel: 300\n"
			+ "UI Root/FBLeaderboard/ScrollList/00003 - ScoreRow(Clone)/userLabel: Ann Slope\nUI Root/FBLeaderboard/ScrollList/00003 - ScoreRow(Clone)/scoreLabel: 250\n",
			run.Screens[0]);
		Assert.DoesNotContain("inviteMessage", run.Screens[0]);

		// Friends who never posted a score: the player is alone on the board; its invite opens the invite list's search.
		string alone = Friends("200004", f =>
		{
			// Removing every friend's score leaves only the player's row.
			foreach (JsonNode friend in (JsonArray)f["friends"]) friend.AsObject().Remove("score");
		});
		Play(run, alone, "wait 3\nclick OnStatsClicked\nwait 2\nclick OnFBLeaderboardClicked\nwait 1\nshow\nclick OnInviteClicked\nwait 1\nshow\nquit\n");

		string[] screens = run.Screens;
		Assert.Contains("00001 - ScoreRow(Clone)/userLabel: Sam Rider", screens[0]);
		Assert.DoesNotContain("00002 - ScoreRow", screens[0]);
		Assert.Contains("UI Root/FBLeaderboard/Invite/inviteMessage: Tired of racing alone?  Invite Friends!", screens[0]);
		Assert.StartsWith("menu FacebookInviteMenuHandler", screens[1]);
		Assert.Contains("buttons: OnBackClicked, OnPlayClicked", screens[1]);
	}

	[Fact]
	public void SoloRunPassesAFriendsTombstoneAndPostsItsDistanceToTheFriendsBoard()
	{
		// The player has no score, the first friend (Ann) has 40 and the second has none, so Ann's
		// tombstone is the one on the track.
		string friends = Friends("200005", f =>
		{
			f["me"].AsObject().Remove("score");
			f["friends"][0]["score"] = 40;
			f["friends"][1].AsObject().Remove("score");
		});
		// Sixteen shows half a second apart sample the start of the run for the tombstone marker.
		HostRun run = Play(new HostRun(), friends, FacebookLogin + "click OnSoloClicked\nwait 1\nclick OnNextClicked\nwait 1\nclick OnPlayClicked\n"
			+ "wait 12\nclick OnResumeClicked\n" + string.Concat(Enumerable.Repeat("wait 0.5\nshow\n", 16)) + "wait 60\nshow\n"
			+ "click OnFBLeaderboardClicked\nwait 1\nshow\nquit\n");

		string[] screens = run.Screens;
		Assert.Contains(screens, s => s.Contains("World/Tombstone/marker/name: Ann Slope"));
		// The second-last show is the game over screen and the last one is the friends' board
		// opened from it.
		string gameOver = screens[screens.Length - 2];
		Assert.StartsWith("menu SoloGameOverMenuHandler", gameOver);
		string metres = RunTests.Label(gameOver, "distanceLabel").Replace(" m", "");
		// No score of the player's own yet: the run's distance is posted and heads the board above Ann's 40.
		Assert.Contains("FB: POST /me/scores", run.Output);
		Assert.Contains("00001 - ScoreRow(Clone)/userLabel: Sam Rider\nUI Root/FBLeaderboard/ScrollList/00001 - ScoreRow(Clone)/scoreLabel: " + metres + "\n",
			screens[screens.Length - 1]);
	}

	[Fact]
	public void ScoresParseOnlyEntriesWithAUserAndANumberFirstOfEachUserLowestFirst()
	{
		// Ann at 250 is kept and her second entry is dropped; Cy's non-numeric score and the entry
		// without a user are skipped. Long, double and int scores are all accepted, so 40, 250 and
		// 900 remain and are sorted lowest first.
		var response = new Dictionary<string, object>
		{
			["data"] = new List<object>
			{
				Entry("1", "Ann", 250L),
				Entry("2", "Bob", 900.0),
				Entry("1", "Ann again", 10L),
				Entry("3", "Cy", "lots"),
				new Dictionary<string, object> { ["score"] = 5L },
				Entry("4", "Di", 40),
			},
		};
		FBScoresParser parser = new FBScoresParser();

		Assert.True(parser.ParseScoresResponse(response));
		Assert.Equal(new[] { "Di 40", "Ann 250", "Bob 900" }, parser.scoreList.Select(s => s.player.name + " " + s.score));
		// A response without data parses as false.
		Assert.False(parser.ParseScoresResponse(new Dictionary<string, object> { ["error"] = "x" }));
	}

	/// <summary>
	/// Builds one entry in the shape the parser reads: a user object with id and name, and a score
	/// of any type.
	/// </summary>
	static Dictionary<string, object> Entry(string id, string name, object score)
	{
		return new Dictionary<string, object> { ["user"] = new Dictionary<string, object> { ["id"] = id, ["name"] = name }, ["score"] = score };
	}
}
