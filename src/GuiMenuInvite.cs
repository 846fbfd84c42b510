/*
 * Invite screen view. UpdateState mirrors the loading flag onto the shared load screen and shows
 * the current user's name. The button methods forward each choice to the InviteListMenuHandler
 * given through SetHandler.
 */
using UnityEngine;

public class GuiMenuInvite : InviteListMenuView 
{
    public UIInput emailInput;
    public UILabel playerNameLabel;
    public GuiMenuWaiting waitingPanel;

    private InviteListMenuHandler inviteListMenuHandler;

    private bool loading;

    public override void SetHandler(InviteListMenuHandler handler)
    {
        inviteListMenuHandler = handler;
    }

    public override void UpdateState(bool newLoading)
    {
        Debug.LogError("GuiMenuInvite.UpdateState()");
        loading = newLoading;
        
        if (loading)
        {
            GameHud.GetInstance.ShowLoadScreen();
        }
        else
        {
            GameHud.GetInstance.HideLoadScreen();
        }

        if(playerNameLabel != null)
        {
            Debug.LogError("Set Player Name Label="+BSUserManager.Instance.CurrentUser.Name);
            // Names over 10 characters are cut to 8 plus "...". For example, a 12-character name
            // shows as its first 8 characters and the ellipsis, 11 in all, while a 9- or
            // 10-character name shows whole.
            if(BSUserManager.Instance.CurrentUser.Name.Length > 10)
            {
                playerNameLabel.text = BSUserManager.Instance.CurrentUser.Name.Substring(0,8) + "...";
            }
            else
            {
                playerNameLabel.text = BSUserManager.Instance.CurrentUser.Name;
            }
        }else{
            Debug.LogError("No Player Name Label??");   
        }

    }

    public void OnBackClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.inviteListMenuHandler.GoBack();
    }

    public void OnStartGameClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        // The typed address is passed on as entered, with no check here.
        this.inviteListMenuHandler.StartGame(this.emailInput.text);
    }

    public void OnRandomGameClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.inviteListMenuHandler.StartRandom();
    }

    public void OnContactsInviteClicked()
    {
        MenuManager.Instance.OpenContactsInviteMenu();
    }

}
