using System;

/// <summary>
/// Downloads a game's state bytes (GameStateSerializer format) for the current user.
/// </summary>
public class BSGetGameDataService : BSBaseService
{
    public Action<byte[]> OnGetGameDataSuccess;
    public Action<BSError> OnGetGameDataFailure;

    public void GetGameData(BSGame game)
    {
        Send("GET", GamePath(BSUserManager.Instance.CurrentUser, game) + "/data", null, null, reply => {
            byte[] data = BSUtil.UnpackData(JsonString(reply, "data"));
            return () => { if (OnGetGameDataSuccess != null) OnGetGameDataSuccess(data); };
        }, error => { if (OnGetGameDataFailure != null) OnGetGameDataFailure(error); });
    }
}
