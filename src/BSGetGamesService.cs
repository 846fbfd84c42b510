using System;
using System.Collections.Generic;

/// <summary>
/// Lists the user's games: all of them, or with changedSince only those changed after that
/// server time. lastUpdated is the server time to pass as changedSince next.
/// </summary>
public class BSGetGamesService : BSBaseService
{
    public Action<List<BSGame>, bool, DateTime?> OnGetGamesSuccess;
    public Action<BSError> OnGetGamesFailure;

    public void GetGames(BSUser user, DateTime? changedSince)
    {
        string path = UserPath(user) + "/games";
        if (changedSince != null)
        {
            path += "?changedSince=" + Uri.EscapeDataString(FormatDate(changedSince.Value));
        }

        Send("GET", path, null, null, reply => {
            List<BSGame> games = new List<BSGame>();
            foreach (object entry in (List<object>)reply["games"])
            {
                games.Add(BSGame.FromJson((Dictionary<string, object>)entry));
            }
            DateTime? lastUpdated = JsonDate(reply, "lastUpdated");
            return () => { if (OnGetGamesSuccess != null) OnGetGamesSuccess(games, changedSince != null, lastUpdated); };
        }, error => { if (OnGetGamesFailure != null) OnGetGamesFailure(error); });
    }
}
