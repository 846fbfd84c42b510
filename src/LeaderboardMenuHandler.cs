/*
 * Forwards menu activation and deactivation to the leaderboard manager singleton and reports fixed
 * flags: no banners, back button allowed, and added to the menu stack.
 */
using UnityEngine;

public class LeaderboardMenuHandler : MonoBehaviour, IMenuHandler
{
    public void Activate()
    {
        LeaderboardManager.GetInstance.Activate();
    }

    public void Deactivate()
    {
        LeaderboardManager.GetInstance.Deactivate();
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
