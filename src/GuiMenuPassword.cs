/*
 * Password screen view for a known email. Show clears the password field each time. UpdateState
 * shows the email and any error and keeps the shared load screen in step with the loading flag.
 * The buttons forward to the PasswordMenuHandler set through SetHandler.
 */
using UnityEngine;

public class GuiMenuPassword : PasswordMenuView 
{
    public UILabel emailLabel;
    public UIInput passwordInput;
    public GuiMenuWaiting waitingPanel;
    public GuiMenuOK okPanel;

    private PasswordMenuHandler passwordMenuHandler;

    private string errorMessage;

    private bool loading;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Show()
    {
        base.Show();

        this.passwordInput.text = string.Empty;
    }

    public override void SetHandler(PasswordMenuHandler handler)
    {
        this.passwordMenuHandler = handler;
    }

    public override void UpdateState(string userEmail, bool newLoading, string newErrorMessage)
    {
        // A null email or error becomes empty text, and an empty error opens no dialog.
        this.emailLabel.text = userEmail ?? string.Empty;
        this.errorMessage = newErrorMessage ?? string.Empty;
        // Unlike the login screen, errors appear in the OK panel; the load screen follows the
        // loading flag either way.
        if (this.errorMessage != string.Empty)
        {
            this.okPanel.Show("Error!", this.errorMessage);
        }
        // The load screen is toggled only when the flag changes; a false after a false skips this
        // block.
        if (newLoading || this.loading)
        {
            if (this.loading && !newLoading)
            { 
                GameHud.GetInstance.HideLoadScreen();
            }

            if (newLoading && !this.loading)
            {
                GameHud.GetInstance.ShowLoadScreen();
            }

            this.loading = newLoading;
        }
    }

    public void OnCancelClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.passwordMenuHandler.Cancel();
    }

    public void OnLoginClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        // The password is passed as typed; the field is cleared only on the next Show.
        this.passwordMenuHandler.DoLogin(this.passwordInput.text);
    }

    public void OnForgotClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.passwordMenuHandler.ForgotPassword();
    }
}
