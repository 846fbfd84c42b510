/*
 * Menu handler that forwards activation and deactivation to the shared achievements manager and
 * reports fixed flags: no banners, back button allowed, and it is pushed onto the menu stack.
 */
using UnityEngine;

public class AchievementMenuHandler : MonoBehaviour, IMenuHandler {


    public void Activate() {
        AchievementsManager manager = AchievementsManager.GetInstance;
        manager.Activate();
    }

    public void Deactivate() {
        AchievementsManager manager = AchievementsManager.GetInstance;
        manager.Deactivate();
    }

    public bool ShowBanners {
        get { return false; }
    }

    public bool CanUseBackButton {
        get { return true; }
    }

    public bool AddToMenuStack {
        get { return true; }
    }
}
