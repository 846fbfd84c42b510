using UnityEngine;

/// <summary>
/// Forwards menu activation to the LeaderboardManager singleton.
/// </summary>
public class LeaderboardMenuHandler : MonoBehaviour, IMenuHandler
{
    public void Activate()
    {
        LeaderboardManager instance = LeaderboardManager.GetInstance;
        instance.Activate();
    }

    public void Deactivate()
    {
        LeaderboardManager instance = LeaderboardManager.GetInstance;
        instance.Deactivate();
    }

    #region IMenuHandler implementation
    public bool ShowBanners
    {
        get { return false; }
    }

    public bool CanUseBackButton
    {
        get { return true; }
    }
    public bool AddToMenuStack
    {
        get { return true; }
    }
    #endregion
}
