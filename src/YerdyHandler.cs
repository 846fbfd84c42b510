using System;
using System.Collections;

/// <summary>
/// The game's side of Yerdy: which in-game currency Yerdy tracks (reported as "Coin") and the pull
/// messages Yerdy may have for the between-menus placement.
/// </summary>
public class YerdyHandler
{
	private const string PULL_PLACEMENT = "game_over";

	private static YerdyHandler s_Instance = new YerdyHandler();

	public static YerdyHandler Instance {
		get { return s_Instance; }
	}

	public InventoryManager.ComsumableType currencyType = InventoryManager.ComsumableType.Bucks;

	public bool ShouldRunPullMessaging()
	{
		return Yerdy.IsMessageAvailable(PULL_PLACEMENT);
	}

	/// <summary>
	/// Shows the pending message and calls done once the player has dismissed it (at once if it
	/// could not be shown).
	/// </summary>
	public IEnumerator RunPullMessaging(Action done)
	{
		bool dismissed = false;
		Action<string> onDismiss = delegate(string placement) { dismissed = true; };
		YerdyCallbacks.DidDismissMessage += onDismiss;
		if (Yerdy.ShowMessage(PULL_PLACEMENT))
		{
			while (!dismissed)
				yield return null;
		}
		YerdyCallbacks.DidDismissMessage -= onDismiss;
		done();
	}
}
