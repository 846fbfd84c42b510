using System;
using System.Collections.Generic;

/// <summary>
/// Starts a game against a chosen opponent with the creator's first turn. The opponent may be
/// partial (no uuid): the server finds them by Facebook id or userUniq. A rematch names the old
/// game, which then links to the new one as its ChallengeGame.
/// </summary>
public class BSCreateGameService : BSBaseService
{
    public Action<BSGame> OnCreateGameSuccess;
    public Action<BSError> OnCreateGameFailure;

    public void CreateGame(BSUser me, BSUser opponent, BSGame challengeGame, byte[] firstTurnData)
    {
        Dictionary<string, object> other = new Dictionary<string, object>();
        if (opponent.Uuid != null) { other["uuid"] = opponent.Uuid; }
        if (opponent.UserId != null) { other["userId"] = opponent.UserId.Value.ToString(); }
        if (opponent.UserUniq != null) { other["userUniq"] = opponent.UserUniq; }

        Dictionary<string, object> body = new Dictionary<string, object>();
        body["opponent"] = other;
        body["challengeGame"] = challengeGame != null ? challengeGame.Uuid : null;
        body["data"] = BSUtil.PackData(firstTurnData);

        Send("POST", UserPath(me) + "/games", body, null, reply => {
            BSGame game = ReadGame(reply);
            return () => {
                RenmeNixManager.GameChanged(game.Uuid, game);
                if (OnCreateGameSuccess != null) OnCreateGameSuccess(game);
            };
        }, error => { if (OnCreateGameFailure != null) OnCreateGameFailure(error); });
    }
}
