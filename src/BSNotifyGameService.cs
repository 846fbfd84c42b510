using System;

/// <summary>
/// Asks the server to remind the opponent that it is their turn; nobody waits for the answer.
/// </summary>
public class BSNotifyGameService : BSBaseService
{
    public void NotifyGame(BSUser user, BSGame game)
    {
        Send("POST", GamePath(user, game) + "/notify", null, null,
             reply => () => UtilScript.Log("BSNotifyGameService - opponent notified for " + game.Uuid),
             error => UtilScript.Log("BSNotifyGameService - notify failed: " + error));
    }
}
