/*
 * Panel shown when a server call fails, offering retry and, when one is given, an offline choice
 * through callbacks passed to Show. Its message comes from a remote setting with a built-in
 * fallback and is refreshed while shown whenever the settings change.
 */
using UnityEngine;

public class GuiMenuNetworkFailure : UIPanelHelper
{

    public UILabel label;
    public UIButton retryButton;
    public UIButton offlineButton;

    public const string DEFAULT_MESSAGE = "Unable to connect to server, please check your connection and try again.";

    /// <summary>
    /// Each callback stays set after use and is replaced only by the next Show. The two-argument
    /// Show leaves any earlier offline callback in place.
    /// </summary>
    private System.Action retryClickDelegate;
    private System.Action offlineClickDelegate;

    public override void Show()
    {
        // Subscribe only while shown, once however often it is shown. Hide must unsubscribe, or a
        // hidden panel keeps receiving settings changes.
        FetchSettings.SettingsChangedEvent -= SettingsChanged;
        FetchSettings.SettingsChangedEvent += SettingsChanged;
        base.Show();
    }

    public override void Hide()
    {
        FetchSettings.SettingsChangedEvent -= SettingsChanged;
        base.Hide();
    }

    public void Show(BSError error, System.Action clickDelegate)
    {

        label.text = GetMessage();
        retryClickDelegate = clickDelegate;
        Show();
    }

    public void Show(BSError error, System.Action clickDelegate, System.Action offlineDelegate)
    {
        label.text = GetMessage();
        retryClickDelegate = clickDelegate;
        offlineClickDelegate = offlineDelegate;
        Show();
    }

    public void OnRetryClicked()
    {
        TriggerRetry();
    }

    public void OnOfflineClicked()
    {
        Hide();
        if (offlineClickDelegate != null)
        {
            offlineClickDelegate();
        }
    }

    /// <summary>
    /// Returning from a pause while the panel is active counts as pressing retry.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused == false && gameObject.activeSelf)
        {
            TriggerRetry();
        }
    }

    void TriggerRetry()
    {
        // Hides first, so a callback that shows the panel again is not undone by this method.
        Hide();
        if (retryClickDelegate != null)
        {
            retryClickDelegate();
        }
    }

    string GetMessage()
    {
        // Without a settings instance the fallback text is used.
        if (FetchSettings.GetInstance == null)
        {
            return DEFAULT_MESSAGE;
        }
        return FetchSettings.GetInstance.GetSetting<string>(DEFAULT_MESSAGE, "ServerMessage");
    }

    void SettingsChanged()
    {
        if (label.gameObject.activeSelf)
        {
            label.text = GetMessage();
        }
    }
}
