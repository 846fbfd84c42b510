using System;
using System.Collections.Generic;

/// <summary>
/// Registers an account. An email account registered without credentials gets a password made
/// by the server (and mailed to the user), whose hash is handed back for the login that follows.
/// </summary>
public class BSCreateUserService : BSBaseService
{
    public Action<BSUser, string> OnCreateUserSuccess;
    public Action<BSError> OnCreateUserFailure;

    // invited: a placeholder account for a challenged opponent, made without credentials
    public void CreateUser(BSUserDetails details, BSCredentials credentials, bool invited)
    {
        string hashedPassword = credentials is BSPasswordCredentials ? ((BSPasswordCredentials)credentials).HashedPassword : null;

        Dictionary<string, object> body = details.ToJson();
        body["invited"] = invited;

        Send("POST", "/users", body, credentials, reply => {
            BSUser user = ReadUser(reply);
            string password = hashedPassword ?? JsonString(reply, "password");
            return () => { if (OnCreateUserSuccess != null) OnCreateUserSuccess(user, password); };
        }, error => { if (OnCreateUserFailure != null) OnCreateUserFailure(error); });
    }

    public void CreateInvitedUser(BSUserDetails details)
    {
        CreateUser(details, null, true);
    }
}
