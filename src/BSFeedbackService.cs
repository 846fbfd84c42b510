using System;
using System.Collections.Generic;

/// <summary>
/// Posts a feedback message, stored on the server with the user who sent it (if any).
/// </summary>
public class BSFeedbackService : BSBaseService
{
    public Action OnFeedbackSuccess;
    public Action<BSError> OnFeedbackFailure;

    public void PostFeedback(BSUser user, string message)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body["userUuid"] = user != null ? user.Uuid : null;
        body["message"] = message;

        Send("POST", "/feedback", body, null,
             reply => () => { if (OnFeedbackSuccess != null) OnFeedbackSuccess(); },
             error => { if (OnFeedbackFailure != null) OnFeedbackFailure(error); });
    }
}
