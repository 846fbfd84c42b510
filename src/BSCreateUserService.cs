using System;
using System.Collections.Generic;

/// <summary>
/// Registers an account. An email account registered without credentials gets a generated
/// password, whose hash is handed back for the login that follows.
/// </summary>
public class BSCreateUserService : BSBaseService
{
    public Action<BSUser, string> OnCreateUserSuccess;
    public Action<BSError> OnCreateUserFailure;

    // invited: a placeholder account for a challenged opponent, made without credentials
    public void CreateUser(BSUserDetails details, BSCredentials credentials, bool invited)
    {
        if (credentials == null && !invited)
        {
            credentials = BSPasswordCredentials.CreateFromRawPassword(Guid.NewGuid().ToString("N"));
        }
        string hashedPassword = credentials is BSPasswordCredentials ? ((BSPasswordCredentials)credentials).HashedPassword : null;

        Dictionary<string, object> body = details.ToJson();
        body["invited"] = invited;

        Send("POST", "/users", body, credentials, reply => {
            BSUser user = ReadUser(reply);
            return () => { if (OnCreateUserSuccess != null) OnCreateUserSuccess(user, hashedPassword); };
        }, error => { if (OnCreateUserFailure != null) OnCreateUserFailure(error); });
    }

    public void CreateInvitedUser(BSUserDetails details)
    {
        CreateUser(details, null, true);
    }
}
