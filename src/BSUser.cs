using System;
using System.Collections.Generic;

/// <summary>
/// A game-server account as the server reports it. A partial user is an opponent picked in the
/// app (by email or Facebook id) whose Uuid is not known yet.
/// </summary>
public class BSUser
{
    public string Uuid;
    public string Name;
    public ulong? UserId;
    public string UserUniq;
    public string Email;
    public int Wins;
    public int Losses;

    public static BSUser PartialUser(string uuid, string name, string userUniq, ulong? userId = null)
    {
        BSUser user = new BSUser();
        user.Uuid = uuid;
        user.Name = name;
        user.UserUniq = userUniq;
        user.UserId = userId;
        return user;
    }

    public static BSUser FromJson(Dictionary<string, object> json)
    {
        if (json == null)
        {
            return null;
        }

        BSUser user = new BSUser();
        user.Uuid = BSBaseService.JsonString(json, "uuid");
        user.Name = BSBaseService.JsonString(json, "name");
        user.UserId = BSBaseService.JsonULong(json, "userId");
        user.UserUniq = BSBaseService.JsonString(json, "userUniq");
        user.Email = BSBaseService.JsonString(json, "email");
        user.Wins = (int)BSBaseService.JsonLong(json, "wins");
        user.Losses = (int)BSBaseService.JsonLong(json, "losses");
        return user;
    }

    public override string ToString()
    {
        return String.Format("[BSUser: {0} \"{1}\" uniq={2} id={3}]", Uuid, Name, UserUniq, UserId);
    }
}
