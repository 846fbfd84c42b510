using System;
using System.Collections.Generic;

/// <summary>
/// Sends the user's turn: the new state bytes and the time difference, and with status "Win" or
/// "Lose" the final result, which ends the game.
/// </summary>
public class BSUpdateGameService : BSBaseService
{
    public Action<BSGame> OnUpdateGameSuccess;
    public Action<BSError> OnUpdateGameFailure;

    public void UpdateGame(BSUser user, BSGame game, byte[] data, string status, string shortData)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body["data"] = BSUtil.PackData(data);
        body["status"] = status;
        body["shortData"] = shortData;

        Send("PUT", GamePath(user, game), body, null, reply => {
            BSGame updated = ReadGame(reply);
            return () => {
                RenmeNixManager.GameChanged(updated.Uuid, updated);
                if (OnUpdateGameSuccess != null) OnUpdateGameSuccess(updated);
            };
        }, error => { if (OnUpdateGameFailure != null) OnUpdateGameFailure(error); });
    }
}
