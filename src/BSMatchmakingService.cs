using System;

/// <summary>
/// Joins a random opponent's waiting game (hasOpponent true) or opens a new game that waits for
/// one, in which this user plays first.
/// </summary>
public class BSMatchmakingService : BSBaseService
{
    public Action<BSGame, bool> OnMatchmakingSuccess;
    public Action<BSError> OnMatchmakingFailure;

    public void StartMatchmaking(BSUser user)
    {
        Send("POST", UserPath(user) + "/games/matchmaking", null, null, reply => {
            BSGame game = ReadGame(reply);
            bool hasOpponent = true.Equals(reply["hasOpponent"]);
            return () => {
                RenmeNixManager.GameChanged(game.Uuid, game);
                if (OnMatchmakingSuccess != null) OnMatchmakingSuccess(game, hasOpponent);
            };
        }, error => { if (OnMatchmakingFailure != null) OnMatchmakingFailure(error); });
    }
}
