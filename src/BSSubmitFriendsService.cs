/*
 * PUTs the id list to the user's friends path through Send; the reply's content is never read, so
 * success only fires OnNotifySubmitSuccess, while a failure hands its BSError to
 * OnNotifySubmitFailure.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sends the user's Facebook friend ids to the server.
/// </summary>
public class BSSubmitFriendsService : BSBaseService
{
    public Action OnNotifySubmitSuccess;
    public Action<BSError> OnNotifySubmitFailure;

    public void SubmitFriends(BSUser user, List<string> facebookFriendIds)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        // The list goes into the body as given, with no filtering.
        body["facebookIds"] = facebookFriendIds;

        Send("PUT", UserPath(user) + "/friends", body, null,
             reply => () => { if (OnNotifySubmitSuccess != null) OnNotifySubmitSuccess(); },
             error => { if (OnNotifySubmitFailure != null) OnNotifySubmitFailure(error); });
    }
}
