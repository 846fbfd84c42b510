using System;

/// <summary>
/// Looks up one account by uuid, with its win and loss counts.
/// </summary>
public class BSGetUserService : BSBaseService
{
    public delegate void GetUserSuccess(BSUser user);
    public delegate void GetUserFailure(BSError error);

    public GetUserSuccess OnGetUserSuccess;
    public GetUserFailure OnGetUserFailure;

    public void GetUserByUuid(string uuid)
    {
        Send("GET", "/users/" + Uri.EscapeDataString(uuid), null, null, reply => {
            BSUser user = ReadUser(reply);
            return () => { if (OnGetUserSuccess != null) OnGetUserSuccess(user); };
        }, error => { if (OnGetUserFailure != null) OnGetUserFailure(error); });
    }
}
