using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One versus match of three rounds. Each round one player races a fresh track (its tile list,
/// time samples and stumbles are kept here) and the other replays it against that ghost.
/// Player one creates rounds 1 and 3, player two round 2. The static resets start the match
/// for each way of playing and set the session that the menus and game over read.
/// </summary>
public class GameState
{
	public enum WinState { Incomplete, Won, Lost, Tied }

	public static GameState instance = new GameState();
	public static MultiplayerSession multiplayerSession;

	const int ROUNDS = 3;
	// PlayerController records the race time every 25 m of distance.
	const float SAMPLE_DISTANCE = 25f;
	// TileGenerator puts a checkpoint on the track every 500 m.
	const float CHECKPOINT_DISTANCE = 500f;

	int[] tileList;
	float[] playerData;
	List<float> checkpointTimes;
	List<float> runTimesOne;
	List<float> runTimesTwo;
	float[] stumbleData;

	GameState() : this(null, null, new List<float>(), new List<float>(), new List<float>(), null) {
	}

	public GameState(int[] tiles, float[] playerData, List<float> checkpoints, List<float> runTimesOne, List<float> runTimesTwo, float[] stumbles) {
		this.tileList = tiles;
		this.playerData = playerData;
		this.checkpointTimes = checkpoints;
		this.runTimesOne = runTimesOne;
		this.runTimesTwo = runTimesTwo;
		this.stumbleData = stumbles;
	}

	// STATIC RESETS =========================================================

	public static void ResetForLocalPlay() {
		Begin(new GameState(), MultiplayerSession.State.Local, null);
	}

	public static void ResetCachedLocalGame(GameState cachedGame) {
		Begin(cachedGame, MultiplayerSession.State.Local, null);
	}

	public static void ResetForSoloPlay() {
		Begin(new GameState(), MultiplayerSession.State.Solo, null);
	}

	/// <summary>
	/// First turn of a matchmade game that has no opponent yet.
	/// </summary>
	public static void ResetForMatchmaking(BSGame game) {
		Begin(new GameState(), MultiplayerSession.State.Inviting, game);
		multiplayerSession.IsMatchmaking = true;
	}

	/// <summary>
	/// First turn of a rematch; the new game is created against the old game's opponent.
	/// </summary>
	public static void ResetForRechallenge(BSGame game) {
		Begin(new GameState(), MultiplayerSession.State.Inviting, null);
		multiplayerSession.ChallengeGame = game;
	}

	public static void ResetForInvite(BSUser opponent) {
		Begin(new GameState(), MultiplayerSession.State.Inviting, null);
		multiplayerSession.Opponent = opponent;
	}

	/// <summary>
	/// A turn in a game that exists on the server.
	/// </summary>
	public static void ResetWithActiveGame(BSGame game, GameState gameState) {
		Begin(gameState, MultiplayerSession.State.Invited, game);
		multiplayerSession.IsMatchmaking = game.isRandomGame;
	}

	static void Begin(GameState gameState, MultiplayerSession.State state, BSGame game) {
		instance = gameState;
		multiplayerSession = new MultiplayerSession();
		multiplayerSession.SessionState = state;
		multiplayerSession.Game = game;
	}

	// CURRENT RUN ===========================================================

	/// <summary>
	/// Clears the stored track, so the next run builds a fresh one instead of replaying it.
	/// </summary>
	public void ResetRunInfo() {
		tileList = null;
		playerData = null;
		checkpointTimes = new List<float>();
		stumbleData = null;
	}

	public void StoreTileList(List<int> tiles) {
		tileList = tiles.ToArray();
	}

	/// <summary>
	/// Keeps the run's time samples and, from them, the time at each checkpoint.
	/// </summary>
	public void StorePlayerData(List<float> samples) {
		playerData = samples.ToArray();
		checkpointTimes = new List<float>();
		int samplesPerCheckpoint = (int)(CHECKPOINT_DISTANCE / SAMPLE_DISTANCE);
		for (int i = samplesPerCheckpoint - 1; i < playerData.Length; i += samplesPerCheckpoint) {
			checkpointTimes.Add(playerData[i]);
		}
	}

	public void StorePlayerStumbleData(List<float> stumbles) {
		stumbleData = stumbles.ToArray();
	}

	/// <summary>
	/// Null when no track is stored, which makes the next run a fresh one.
	/// </summary>
	public int[] GetTileList() {
		return tileList;
	}

	public float[] GetPlayerData() {
		return playerData;
	}

	public List<float> GetAllCheckpointTimes() {
		return checkpointTimes;
	}

	public float[] GetPlayerStumbleData() {
		return stumbleData;
	}

	/// <summary>
	/// The stored run reached one time sample per 25 m, so it covered samples x 25 m.
	/// </summary>
	public float GetTrackLength() {
		return playerData != null ? playerData.Length * SAMPLE_DISTANCE : 0f;
	}

	/// <summary>
	/// The stored run's time at a checkpoint; past the last one, the last one's.
	/// </summary>
	public float GetCheckpointTime(int checkpoint) {
		if (checkpointTimes.Count == 0) {
			return 0f;
		}
		return checkpointTimes[Mathf.Clamp(checkpoint, 0, checkpointTimes.Count - 1)];
	}

	// ROUNDS ================================================================

	public List<float> GetRunTimes(Player player) {
		return player == Player.One ? runTimesOne : runTimesTwo;
	}

	public void AddRunTime(Player player, float time) {
		GetRunTimes(player).Add(time);
	}

	/// <summary>
	/// 1 to 3: the round being played, which is the first one a player has not run yet.
	/// </summary>
	public int GetCurrentRound() {
		return Mathf.Min(Mathf.Min(runTimesOne.Count, runTimesTwo.Count) + 1, ROUNDS);
	}

	/// <summary>
	/// Whoever is behind replays the other's round; when both have run the same rounds, the next
	/// round's creator plays: player one for rounds 1 and 3, player two for round 2.
	/// </summary>
	public Player GetTurn() {
		if (runTimesOne.Count != runTimesTwo.Count) {
			return runTimesOne.Count > runTimesTwo.Count ? Player.Two : Player.One;
		}
		return runTimesOne.Count % 2 == 0 ? Player.One : Player.Two;
	}

	/// <summary>
	/// Player one's total minus player two's over the rounds both have run, so a negative value
	/// means player one is ahead.
	/// </summary>
	public float GetRunTimeDifference() {
		float difference = 0f;
		int rounds = Mathf.Min(runTimesOne.Count, runTimesTwo.Count);
		for (int i = 0; i < rounds; i++) {
			difference += runTimesOne[i] - runTimesTwo[i];
		}
		return difference;
	}

	public bool IsFinished(out float runTimeDifference) {
		runTimeDifference = GetRunTimeDifference();
		return runTimesOne.Count >= ROUNDS && runTimesTwo.Count >= ROUNDS;
	}

	/// <summary>
	/// The result for the given player once all rounds are run; the lower total time wins.
	/// </summary>
	public WinState GetWinState(Player player) {
		float difference;
		if (!IsFinished(out difference)) {
			return WinState.Incomplete;
		}
		if (player == Player.Two) {
			difference = -difference;
		}
		return difference < 0f ? WinState.Won : (difference > 0f ? WinState.Lost : WinState.Tied);
	}
}
