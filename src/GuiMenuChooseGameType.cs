/*
 * Screen for choosing the kind of game to start. It forwards each choice to the menu manager. Show
 * greys out the friend and random buttons while offline, and their click handlers return early in
 * that state.
 */
using UnityEngine;


public class GuiMenuChooseGameType : ChooseGameView 
{
	public GameListMenuHandler gameListMenuHandler;
	public GameObject gameMenuHandler;
	public UISprite fbOrEmailSprite;	
	public UISprite friendButtonBG;
	public UIButtonScale friendButtonScale;
	public UISprite friendButtonIcon;
	public UISprite randomButtonBG;
	public UIButtonScale randomButtonScale;
	public UISprite randomButtonIcon;
	private const string FACEBOOK_SPRITENAME = "fbicon";	
	private const string EMAIL_SPRITENAME = "gui_email_icon";		
	
	private ChooseGameHandler chooseGameHandler;
		
	private string errorMessage;
	private bool loading;
	
	private void Awake() {		
	}	
	// Update is called once per frame
	private void Update () {
	}

	protected override void OnEnable()
	{
		base.OnEnable();		
	}
	
	public override void Show() {
		base.Show();
		// The icon shows one sprite for a Facebook login and the email sprite for any other login
		// type.
		if(MenuManager.Instance.CurrentLoginType == MenuManager.LoginType.Facebook) {
			fbOrEmailSprite.spriteName = FACEBOOK_SPRITENAME;
		} else {
			fbOrEmailSprite.spriteName = EMAIL_SPRITENAME;
		}

		// While offline, both buttons turn grey, their press scale stays at one, and the button
		// tween is moved to the icon. When online, they turn white and grow to 1.05 when pressed.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			friendButtonBG.color = Color.grey;
			friendButtonScale.pressed = Vector3.one;
			friendButtonScale.GetComponent<UIButton>().tweenTarget = friendButtonIcon.gameObject;
			
			randomButtonBG.color = Color.grey;
			randomButtonScale.pressed = Vector3.one;
			randomButtonScale.GetComponent<UIButton>().tweenTarget = randomButtonIcon.gameObject;
		} else {
			friendButtonBG.color = Color.white;
			friendButtonScale.pressed = Vector3.one * 1.05f;
			friendButtonScale.GetComponent<UIButton>().tweenTarget = friendButtonBG.gameObject;
			
			randomButtonBG.color = Color.white;
			randomButtonScale.pressed = Vector3.one * 1.05f;
			randomButtonScale.GetComponent<UIButton>().tweenTarget = randomButtonScale.gameObject;
		}
	}
	
	public override void SetHandler(ChooseGameHandler handler ) {
		chooseGameHandler = handler;
	}
	
	public override void UpdateState(bool newLoading, string newErrorMessage) {		
	}
	
	public void OnCloseClicked()
    {
			GameHud.GetInstance.PlayButtonSound();
			MenuManager.Instance.GoBack();
    }
	
	public void OnRandomClicked()
	{
		// Offline clicks do nothing, not even the button sound, which matches the greyed-out
		// buttons.
		if(Application.internetReachability == NetworkReachability.NotReachable) return;
		GameHud.GetInstance.PlayButtonSound();
		MenuManager.Instance.StartMatchmaking();
	}
	
	public void OnNewGameClicked()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable) return;
		
		GameHud.GetInstance.PlayButtonSound();
		MenuManager.Instance.StartNewGame();
	}
	
	public void OnPlayClicked()
	{
		MenuManager.Instance.GoToPassAndPlay();
	}
	
	public void OnSoloClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        GameState.ResetForSoloPlay();
        // The solo state is reset before the pre-game menu opens, and the HUD's play action runs
        // only from that menu's callback.
        MenuManager.Instance.OpenSoloPreGameMenu(delegate()
        {
            GameHud.GetInstance.DoPlayButtonStuff();
        });
    }
	
	public void OnContactsInviteClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		
		// If you're not logged in, open the login menu first
		if(MenuManager.Instance.CurrentLoginType == MenuManager.LoginType.None) {
			// When not logged in, the login menu opens instead of the contacts invite menu.
			MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.None);
		} else {			
			MenuManager.Instance.OpenContactsInviteMenu();
		}
	}
}
