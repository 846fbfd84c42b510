using UnityEngine;

public static class BSUserExtensions
{

    //************ PUBLIC FUNCTIONS *************

    // return bool representing whether player is logged into facebook
    public static bool IsFacebookUser(this BSUser user)
    {
        // A user is a Facebook user exactly when UserId holds a value.
        return user.UserId.HasValue;
    }
}
