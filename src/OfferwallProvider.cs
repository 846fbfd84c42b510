using UnityEngine;

/// <summary>
/// Base of the offerwall sources (the Android multi-wall, Tapjoy on iOS). OfferwallManager sets
/// Manager, keeps the providers that support the platform and initializes them; a provider reports
/// earned currency back through offerwallManager.GotCurrency.
/// </summary>
public abstract class OfferwallProvider : MonoBehaviour {

	protected OfferwallManager offerwallManager;

	public OfferwallManager Manager {
		set { offerwallManager = value; }
	}

	public abstract bool SupportsPlatform(RuntimePlatform platform);
	public abstract void Initialize();
	public abstract bool HasOffers();
	public abstract void ShowOfferwall();
	public abstract void CheckForNewCurrency();
}
