using UnityEngine;

/// <summary>
/// Small notice panel for the offerwall: currency earned, or nothing on offer. Its OK button sends
/// OnOkClicked.
/// </summary>
public class OfferwallDialog : UIPanelHelper
{
	public UILabel messageLabel;

	public void ShowMessage(string message)
	{
		messageLabel.text = message;
		Show();
	}

	public void OnOkClicked()
	{
		Hide();
	}
}
