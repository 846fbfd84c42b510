/*
 * Options panel that loads sound, music and notification preferences from the keychain store and
 * writes them back as the controls change. It also handles restoring purchases, logout and two
 * popups. OnEnable subscribes to the purchase-restore events and OnDisable unsubscribes, so
 * restore results are handled only while the panel is enabled. OnEnable also resets the controls
 * from stored values, closes both popups, and places the logout and account widgets by whether a
 * user is current and whether that user is a Facebook user.
 */
using UnityEngine;

public class GuiMenuOptions : UIPanelHelper {
    public UICheckbox notificationCheckBox;
    public UIFixedSpriteScrollBar soundSlider;
    public UIFixedSpriteScrollBar musicSlider;

    public GameObject musicCreditsPopup;
    public GameObject tutorialInfographicPopup;

    public GameObject accountWidget;
    public GameObject logoutWidget;
    /// <summary>
    /// The logout widget's scene position, captured in Awake so OnEnable can move it back after
    /// moving it away.
    /// </summary>
    Vector3 logoutPos;

    public UIButton restoreButton;

    private SoundManager soundManager;


	void Awake()
	{
		logoutPos = logoutWidget.transform.localPosition;
        // On the Google platform the restore button is destroyed at startup; OnRestoreClicked also
        // destroys it after one use.
        if(GameConstants.app_platform == "Google")
        {
            NGUITools.Destroy(restoreButton.gameObject);
        }
	}

    // Use this for initialization
    void Start()
    {
        soundManager = SoundManager.GetInstance;

        if (notificationCheckBox)
        {
            // Notifications count as on unless a stored value of exactly 0 exists, so a missing
            // key or any other value checks the box.
            if (KeychainPrefs.HasKey("LocalNotify") && KeychainPrefs.GetInt("LocalNotify") == 0)
            {
                notificationCheckBox.isChecked = false;
            }
            else
            {
                notificationCheckBox.isChecked = true;
            }
        }
    }

    /// <summary>
    /// Reapplies stored volumes to the sliders and re-sends the checkbox state. A slider keeps its
    /// current value when no volume is stored.
    /// </summary>
    public void refreshPreferences()
    {
        if(soundSlider && KeychainPrefs.HasKey(SoundManager.SOUND_PARAM))
        {
            soundSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.SOUND_PARAM);
        }

        if(musicSlider && KeychainPrefs.HasKey(SoundManager.MUSIC_PARAM))
        {
            musicSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.MUSIC_PARAM);
        }

        if(notificationCheckBox)
        {
            // DontRequireReceiver lets this pass silently when nothing handles OnActivate.
            notificationCheckBox.SendMessage("OnActivate", notificationCheckBox.isChecked, SendMessageOptions.DontRequireReceiver);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    void OnDisable()
    {
        Purchaser.purchaseRestoredEvent -= purchaseSuccessful;
        Purchaser.restoreTransactionsFailedEvent -= restoreTransactionsFailed;
        Purchaser.restoreTransactionsFinishedEvent -= restoreTransactionsFinished;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Purchaser.purchaseRestoredEvent += purchaseSuccessful;
        Purchaser.restoreTransactionsFailedEvent += restoreTransactionsFailed;
        Purchaser.restoreTransactionsFinishedEvent += restoreTransactionsFinished;
        if(soundSlider && KeychainPrefs.HasKey(SoundManager.SOUND_PARAM))
        {
            soundSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.SOUND_PARAM);
        }

        if(musicSlider && KeychainPrefs.HasKey(SoundManager.MUSIC_PARAM))
        {
            musicSlider.scrollValue = KeychainPrefs.GetFloat(SoundManager.MUSIC_PARAM);
        }

        if (notificationCheckBox)
        {
            if (KeychainPrefs.HasKey("LocalNotify") && KeychainPrefs.GetInt("LocalNotify") == 0)
            {
                notificationCheckBox.isChecked = false;
            }
            else
            {
                notificationCheckBox.isChecked = true;
            }
        }

        musicCreditsPopup.SetActive(false);        
		tutorialInfographicPopup.SetActive(false);
		
        bool isFacebookUser = false;
        if (BSUserManager.Instance.CurrentUser != null)
        {
            Debug.Log("BS Current user is NOT null, show logout");
            this.logoutWidget.transform.localPosition = logoutPos;
            this.logoutWidget.SetActive(true);
            isFacebookUser = BSUserManager.Instance.CurrentUser.IsFacebookUser();
        }
        else
        {
            Debug.Log("BS Current user is null, hide logout");
            // When no user is current, the logout widget is only moved to y -1340; its active
            // state is left as it was.
            this.logoutWidget.transform.localPosition = new Vector3(0, -1340, 0);
        }
        
        // A Facebook user's account widget goes to y -1340, the same spot the logout widget is
        // moved to; for others it sits at y -340.
        if (isFacebookUser)
		{
			accountWidget.transform.localPosition = new Vector3(0, -1340, 0);
		}
        else
		{
			accountWidget.transform.localPosition = new Vector3(0, -340, 0);
		}

        this.GetComponent<UIPanel>().Refresh();
    }
    private void purchaseSuccessful(string productIdentifier, string receipt, int quantity)
    {
		Debug.Log("restoring product: " + productIdentifier + ", quantity: " + quantity);

        // Looks up the restored product by its store id; an unknown id is logged and skipped.
        StoreItem product = StoreManager.instance.GetInAppProduct(productIdentifier);
		if(product == null)
		{
			Debug.LogError("Coudln't find product on restore with id: " + productIdentifier);
			return;
		}

		// A bundle completes its own purchase; any other product goes to the inventory marked as
		// restored.
		if(product is ProductBundle)
		{
			((ProductBundle)product).CompletePurchase();
		}
		else
		{
			InventoryManager.instance.PurchaseItem(product, InventoryManager.PurchaseType.RestoredPurchase);
		}
    }

    private void restoreTransactionsFailed(string error)
    {
        GameHud.GetInstance.HideLoadScreen();
        GameHud.GetInstance.dialog.ShowOk("Error Restoring Purchase", "An error occurred connecting to iTunes.", "OK", null);
    }

    private void restoreTransactionsFinished()
    {
        GameHud.GetInstance.HideLoadScreen();
    }

    #region button handlers
    public void OnCloseClicked()
    {
        GameHud.GetInstance.PlayButtonSound();

        MenuManager.Instance.GoBack();
    }

    public void OnRestoreClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        // The load screen is shown and hidden around RestorePurchases within this call, and the
        // restore events hide it again when they arrive.
        GameHud.GetInstance.ShowLoadScreen();
        Purchaser.instance.RestorePurchases();
        GameHud.GetInstance.HideLoadScreen();
        NGUITools.Destroy(restoreButton.gameObject);
    }

    public void OnNotificationClicked(bool isChecked)
    {
        GameHud.GetInstance.PlayButtonSound();
        // Stored as 1 or 0, matching the load check that treats only 0 as off.
        KeychainPrefs.SetInt("LocalNotify", isChecked ? 1 : 0);

        notificationCheckBox.SendMessage("OnActivate", isChecked, SendMessageOptions.DontRequireReceiver);
    }

    public void OnSoundScrollBarChange(float NewValue)
    {
        // The slider value times volumeScalingFactor sets the volume, while the raw slider value
        // is stored, so it reloads straight into the slider. Example: slider 0.5 with factor 0.8
        // sets volume 0.4 and stores 0.5.
        soundManager.SetSoundVol(NewValue * soundManager.volumeScalingFactor);

        KeychainPrefs.SetFloat(SoundManager.SOUND_PARAM, NewValue);
    }

    public void OnMusicScrollBarChange(float NewValue)
    {
        soundManager.SetMusicVol(NewValue * soundManager.volumeScalingFactor);

        KeychainPrefs.SetFloat(SoundManager.MUSIC_PARAM, NewValue);
    }

    public void OnFacebookLogin()
    {
        GameHud.GetInstance.PlayButtonSound();
        // Logs out the current account before opening the Facebook login.
        BSUserManager.Instance.Logout();
        MenuManager.Instance.OpenLoginMenu(MenuManager.LoginType.Facebook);
    }

    public void MusicCreditsClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        musicCreditsPopup.SetActive(true);
    }

    public void ClosePopup()
    {
        GameHud.GetInstance.PlayButtonSound();
        musicCreditsPopup.SetActive(false);
        tutorialInfographicPopup.SetActive(false);
    }

    public void OnLogoutClicked()
    {
        // Without network reachability the click does nothing, not even the click sound.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        GameHud.GetInstance.PlayButtonSound();

        if (SocialManager.instance.IsConnectedToFB()) 
        {
            SocialManager.instance.DoFacebookLogout(null);
        }

        BSUserManager.Instance.Logout();
        // The widget stays active only if a user is still current after logout.
        logoutWidget.SetActive(BSUserManager.Instance.CurrentUser != null);
    }

	public void HelpButtonClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		tutorialInfographicPopup.SetActive(true);
	}
    #endregion
}
