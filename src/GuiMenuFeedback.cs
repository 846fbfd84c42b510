/*
 * Collects feedback text and posts it through a BSFeedbackService component added to this object
 * for each request. A non-null feedbackService doubles as the in-flight flag: PostMessage will not
 * start while it is set, and RefreshView shows the load screen exactly while it is set. Success
 * shows a confirmation and closes the panel through Deactivate. Failure removes the service and
 * shows the error, so the user can send again.
 */
using UnityEngine;

public class GuiMenuFeedback : UIPanelHelper
{
	public UIInput feedbackInput;
	public GuiMenuOK okPanel;
	public GuiMenuWaiting waitingPanel;
	private BSFeedbackService feedbackService;

	private string currentErrorMessage;


	public void Show()
	{
		// Logged out, the form stays closed and a login prompt appears instead.
		if (!BSUserManager.Instance.LoggedIn)
		{
			okPanel.Show("Wait a Sec!", "You need to Login first so we know who you are");
		}
		else
		{
			base.Show();
		}
	}

	public void PostMessage(string message)
	{
		// A send is ignored while a post is still in progress. The callbacks are attached before
		// PostFeedback is called so no result arrives unobserved.
		if (feedbackService != null) { return;}
		currentErrorMessage = null;
		feedbackService = gameObject.AddComponent<BSFeedbackService>();
		ObserveFeedbackService();
		feedbackService.PostFeedback(BSUserManager.Instance.CurrentUser, message);
		RefreshView();
	}

	/// <summary>
	/// Deactivates the object, detaches the callbacks, destroys the service component and clears
	/// the reference, so a later PostMessage can start fresh.
	/// </summary>
	public void Deactivate()
	{
		gameObject.SetActive(false);
		UnobserveFeedbackService();
		Destroy(feedbackService);
		feedbackService = null;
		GameHud.GetInstance.HideLoadScreen();
		Hide();
	}

	private void RefreshView()
	{
		UpdateState(feedbackService != null, currentErrorMessage);
	}

	/// <summary>
	/// A null errorMessage hides the OK panel, and any other value shows it as an error dialog.
	/// </summary>
	public void UpdateState(bool loading, string errorMessage)
	{
		if (errorMessage != null)
		{
			okPanel.Show("Error!", errorMessage); 
		}
		else
		{
			okPanel.Hide();
		}
		
		if (loading)
		{
			GameHud.GetInstance.ShowLoadScreen();
		}
		else
		{
			GameHud.GetInstance.HideLoadScreen();
		}
	}

	private void ObserveFeedbackService()
	{
		if (!feedbackService) { return; }
		
		// Callbacks are assigned, replacing any earlier ones, and UnobserveFeedbackService removes
		// them again.
		feedbackService.OnFeedbackSuccess = FeedbackSuccess;
		feedbackService.OnFeedbackFailure = FeedbackFailure;
	}

	private void UnobserveFeedbackService()
	{
		if (!feedbackService) { return; }
		
		feedbackService.OnFeedbackSuccess -= FeedbackSuccess;
		feedbackService.OnFeedbackFailure -= FeedbackFailure;
	}

	/// <summary>
	/// The success dialog is shown first, and Deactivate then hides this panel and clears the
	/// service.
	/// </summary>
	private void FeedbackSuccess()
	{
		okPanel.Show("Success!", "Feedback recieved");
		GameHud.GetInstance.HideLoadScreen();
		Deactivate();
	}

	private void FeedbackFailure(BSError error)
	{
		Debug.Log("FeedbackHandler: Unable to send feedback: " + error);
		// Clearing the reference ends the loading state and lets PostMessage retry with a new
		// component once the failed one is gone.
		UnobserveFeedbackService();
		Destroy(feedbackService);
		feedbackService = null;
		currentErrorMessage = error.Message;
		RefreshView();
	}

	public void OnSendClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Debug.Log("FeedbackHandler : OnSendClicked [" + feedbackInput.text + "]");
		PostMessage(feedbackInput.text);
		// PostMessage already refreshes after a new send. This call also updates the view when a
		// send was ignored because a post was in flight.
		RefreshView();
	}

	public void OnCloseClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Deactivate();
	}
}
