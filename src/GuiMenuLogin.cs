/*
 * Login screen view that forwards the entered email and name, or a Facebook choice, to a
 * LoginMenuHandler. It keeps the shared load screen in step with the handler's loading flag.
 * UpdateState toggles that screen only when the flag changes, so repeated true or repeated false
 * calls do nothing.
 */
using UnityEngine;

public class GuiMenuLogin : LoginMenuView 
{
    public UIInput emailInput;
    public UIInput nameInput;
    public GuiMenuWaiting waitingPanel;
    public GuiMenuOK okPanel;

    private LoginMenuHandler loginMenuHandler;

    private string email;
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

    public void Show()
    {
        base.Show();
    }

    public override void SetHandler(LoginMenuHandler handler)
    {
        loginMenuHandler = handler;
    }

    public override void UpdateState(bool newLoading, string newErrorMessage)
    {
        this.errorMessage = newErrorMessage ?? string.Empty;
        // The load screen follows the loading flag, with or without an error.
        if (this.errorMessage != string.Empty)
        {
        }
        // The remembered flag changes only here. When both old and new are false the block is
        // skipped, so an idle screen never touches the load screen. Example: true then true shows
        // it once; true then false hides it.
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

    public override void PrefillInput(string email, string name)
    {
        // A null argument leaves its field as it is, so a caller can prefill just one of the two.
        if (email != null)
        {
            this.emailInput.text = email;
        }

        if (name != null)
        {
            this.nameInput.text = name;
        }
    }

    public void OnCloseClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.loginMenuHandler.ExitForPassNPlay();
    }

    public void OnLoginClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.loginMenuHandler.DoLogin(this.emailInput.text, this.nameInput.text);
    }

    public void OnFacebookClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        this.loginMenuHandler.DoFacebookLogin();
    }
}
