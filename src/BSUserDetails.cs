using System;
using System.Collections.Generic;

/// <summary>
/// Account fields sent to the server when registering or updating a user; a null field is not
/// sent, which leaves it unchanged on an update.
/// </summary>
public class BSUserDetails
{
    public string Name;
    public string Email;
    public string UserUniq;
    public ulong? UserId;

    public Dictionary<string, object> ToJson()
    {
        Dictionary<string, object> json = new Dictionary<string, object>();
        if (Name != null) { json["name"] = Name; }
        if (Email != null) { json["email"] = Email; }
        if (UserUniq != null) { json["userUniq"] = UserUniq; }
        if (UserId != null) { json["userId"] = UserId.Value.ToString(); }
        return json;
    }

    public override string ToString()
    {
        return String.Format("[BSUserDetails: \"{0}\" email={1} uniq={2} id={3}]", Name, Email, UserUniq, UserId);
    }
}
