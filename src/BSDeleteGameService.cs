using System;

/// <summary>
/// Removes a game from the user's list; a game still running is forfeited to the opponent.
/// </summary>
public class BSDeleteGameService : BSBaseService
{
    public Action<string> OnDeleteGameSuccess;
    public Action<BSError> OnDeleteGameFailure;

    public void DeleteGame(BSUser user, BSGame game)
    {
        string uuid = game.Uuid;
        Send("DELETE", GamePath(user, game), null, null, reply => () => {
            RenmeNixManager.GameChanged(uuid, null);
            if (OnDeleteGameSuccess != null) OnDeleteGameSuccess(uuid);
        }, error => { if (OnDeleteGameFailure != null) OnDeleteGameFailure(error); });
    }
}
