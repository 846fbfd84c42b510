// Stand-in for the FLIP SDK's FLIPCallbacks: the events its launch, messaging and restore services raise.
using System;

public static class FLIPCallbacks
{
	public enum MessageShowFailureReason { NoMessage }

	public static event Action<string> MessageAction;
	public static event Action<string> MessageShown;
	public static event Action<MessageShowFailureReason> MessageShowFailure;
	public static event Action<bool> MessageClosed;
	public static event Action<bool, bool, string> MessagingServiceFinished;
	public static event Action<bool, string> ABTagUpdated;
	public static event Action<bool> LaunchServiceFinished;
	public static event Action<bool> TokenAvailableChange;
	public static event Action<bool, FLIPCurrencyValues> RestorePurchases;
	public static event Action ResumeLaunchDetected;

	internal static void RaiseMessageAction(string action)
	{
		if (MessageAction != null)
			MessageAction(action);
	}

	internal static void RaiseMessageShown(string placement)
	{
		if (MessageShown != null)
			MessageShown(placement);
	}

	internal static void RaiseMessageShowFailure(MessageShowFailureReason reason)
	{
		if (MessageShowFailure != null)
			MessageShowFailure(reason);
	}

	internal static void RaiseMessageClosed(bool confirmed)
	{
		if (MessageClosed != null)
			MessageClosed(confirmed);
	}

	internal static void RaiseMessagingServiceFinished(bool hasMessage, bool error, string placement)
	{
		if (MessagingServiceFinished != null)
			MessagingServiceFinished(hasMessage, error, placement);
	}

	internal static void RaiseLaunchServiceFinished(bool success)
	{
		if (LaunchServiceFinished != null)
			LaunchServiceFinished(success);
	}
}
