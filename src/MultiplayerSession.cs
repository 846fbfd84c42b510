/*
 * Plain mutable data for one multiplayer session, with no logic or validation of its own.
 */
using UnityEngine;

public class MultiplayerSession
{
    public BSUser Opponent;

    public BSGame ChallengeGame;
    public BSGame Game;

    public State SessionState;

    public enum State : int
    {
        Inviting,
        Invited,
        Local,
        Solo
    }

    public bool IsMatchmaking;
}
