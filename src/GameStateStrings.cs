/*
 * Builds the title and message pairs shown after a run, between rounds and at game end, as
 * GameState extension methods that return both strings through out parameters. Each method reads
 * recorded run times from the game state. Where the viewer matters, it compares the current user's
 * id with player one's id in the static multiplayer session to find the user's side. Time gaps
 * come from GetRunTimeDifference and are sign-flipped when the user is player two, so in both
 * places a negative value is read as the user leading.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class GameStateStrings
{
    /// <summary>
    /// Indexed by player one's run count: one run selects the round-two text and two runs the
    /// final-round text. The first entry is reached only with zero runs.
    /// </summary>
    private static readonly string[] ROUND_MESSAGES = {
		"<never shown>",
		"Get ready for round two!",
		"Get ready for the third and final round!"
	};

    public static void BuildRunFinishedStrings(this GameState gameState, out string title, out string message)
    {
        List<float> p1Times = gameState.GetRunTimes(Player.One);
        List<float> p2Times = gameState.GetRunTimes(Player.Two);
        float time = 0f;
        // The player with more recorded runs is the one who just finished; e.g. counts of 2 and 1
        // pick player one's second time. Equal counts leave the time at 0.
        if (p1Times.Count > p2Times.Count) {
            time = p1Times[p1Times.Count - 1];
        } else if (p2Times.Count > p1Times.Count) {
            time = p2Times[p2Times.Count - 1];
        }
        title = "Nice run";
        message = string.Format("You finished with a time of {0}! It's your opponents turn to go.", FloatFormatter.FormatTime(time));
    }

    public static void BuildPreviousRoundResultStrings(this GameState gameState, out string title, out string message)
    {
        bool userIsPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == GameState.multiplayerSession.Game.UuidOne;
        Player userPlayer = (userIsPlayerOne ? Player.One : Player.Two);
        Player opponentPlayer = (userIsPlayerOne ? Player.Two : Player.One);
        List<float> userTimes = gameState.GetRunTimes(userPlayer);
        List<float> opponentTimes = gameState.GetRunTimes(opponentPlayer);

        // Both players need at least one recorded run, or the last-index lookup throws.
        float userLastRunTime = userTimes[userTimes.Count - 1];
        float opponentLastRunTime = opponentTimes[opponentTimes.Count - 1];
        string otherPlayerName = GameState.multiplayerSession.Game.OtherName;
        
        // A tie counts as too slow, since only a strictly smaller time takes the first branch.
        if (userLastRunTime < opponentLastRunTime) {
            message = string.Format("Your time of {0} was faster than {2}'s time of {1}! ",
                                    FloatFormatter.FormatTime(userLastRunTime),
                                    FloatFormatter.FormatTime(opponentLastRunTime),
                                    otherPlayerName);
        } else {
            message = string.Format("Your time of {0} was too slow to beat {2}'s time of {1}. ",
                                    FloatFormatter.FormatTime(userLastRunTime),
                                    FloatFormatter.FormatTime(opponentLastRunTime),
                                    otherPlayerName);
        }
        float timeDiff = gameState.GetRunTimeDifference();
        // After this flip the code reads a negative value as the user leading; e.g. 1.5 for a user
        // who is player two becomes -1.5 and prints as winning by 1.500 seconds.
        if (userPlayer == Player.Two) {
            timeDiff *= -1;
        }
        // A zero difference falls to the losing text and prints as 0.000 seconds.
        if (timeDiff < 0) {
            message += string.Format("You are winning by {0:F3} seconds!",
                                     Mathf.Abs(timeDiff));
        } else {
            message += string.Format("You are losing by {0:F3} seconds.",
                                     Mathf.Abs(timeDiff));
        }

        title = "Round over";
    }

    public static void BuildNextRoundStrings(this GameState gameState, out string title, out string message)
    {
        List<float> p1Times = gameState.GetRunTimes(Player.One);
        int runNumber = p1Times.Count;
        title = "Next Round";
        // Player one's run count must be 0, 1 or 2 to stay inside the three-entry array.
        message = ROUND_MESSAGES[runNumber];
    }

    public static void BuildGameOverStrings(this GameState gameState, out string title, out string message)
    {
        BSGame currGame = GameState.multiplayerSession.Game;
        float timeDiff = gameState.GetRunTimeDifference();
        // Delegates to the overload, so game-over text can also be built from a game record and a
        // difference without a GameState.
        BuildGameOverStrings(currGame, timeDiff, out title, out message);
    }

    public static void BuildGameOverStrings(BSGame game, float timeDiff, out string title, out string message)
    {
        bool userIsPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == game.UuidOne;
        Player userPlayer = (userIsPlayerOne ? Player.One : Player.Two);
        // Same sign rule as the round result: after the flip only a strictly negative difference
        // is a win, so a zero difference shows as a loss.
        if (userPlayer == Player.Two) {
            timeDiff *= -1;
        }
        string otherPlayerName = game.OtherName;
        if (timeDiff < 0) {
            title = "You win!";
            message = string.Format("You beat {0}'s total time by {1:F3} seconds! Would you like to challenge them again?",
                                     otherPlayerName, Mathf.Abs(timeDiff));
        } else {
            title = "You lose.";
            message = string.Format("{0} beat your total time by {1:F3} seconds. Would you like challenge them to a rematch?",
                                     otherPlayerName, Mathf.Abs(timeDiff));
        }
    }
}
