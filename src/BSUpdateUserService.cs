using System;
using System.Collections.Generic;

/// <summary>
/// Logs a user in (returning the session secret the other services send) or changes the
/// account's name, email or userUniq.
/// </summary>
public class BSUpdateUserService : BSBaseService
{
    public Action<BSUser, string> OnUpdateUserSuccess;
    public Action<BSError> OnUpdateUserFailure;

    /// <summary>
    /// With no uuid the account is found by the identifier the credentials go with: the Facebook
    /// id for a Facebook token, the userUniq for a password.
    /// </summary>
    public void LoginUser(string userUuid, BSUserDetails details, string pushToken, BSCredentials credentials, float? rating)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        if (userUuid != null) { body["uuid"] = userUuid; }
        if (details != null && credentials.RequiresUserUniq && details.UserUniq != null) { body["userUniq"] = details.UserUniq; }
        if (details != null && credentials.RequiresUserId && details.UserId != null) { body["userId"] = details.UserId.Value.ToString(); }
        if (pushToken != null) { body["pushToken"] = pushToken; }
        if (rating != null) { body["rating"] = rating.Value; }

        Send("POST", "/users/login", body, credentials, reply => {
            BSUser user = ReadUser(reply);
            string secret = JsonString(reply, "secret");
            return () => Succeed(user, secret);
        }, Failed);
    }

    public void UpdateUser(string uuid, BSUserDetails changes)
    {
        Send("PUT", "/users/" + Uri.EscapeDataString(uuid), changes.ToJson(), null, reply => {
            BSUser user = ReadUser(reply);
            return () => Succeed(user, null);
        }, Failed);
    }

    private void Succeed(BSUser user, string secret)
    {
        if (OnUpdateUserSuccess != null) { OnUpdateUserSuccess(user, secret); }
    }

    private void Failed(BSError error)
    {
        if (OnUpdateUserFailure != null) { OnUpdateUserFailure(error); }
    }
}
