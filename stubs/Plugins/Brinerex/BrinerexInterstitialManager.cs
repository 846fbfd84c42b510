// Stand-in for the maker's BrinerexInterstitialManager: tells the game when an interstitial was dismissed.
public class BrinerexInterstitialManager
{
	public delegate void DismissalDelegate();

	public static readonly BrinerexInterstitialManager instance = new BrinerexInterstitialManager();

	private DismissalDelegate dismissalDelegate;

	public void setDismissalDelegate(DismissalDelegate d)
	{
		dismissalDelegate = d;
	}

	// The delegate is called once per dismissal and then cleared.
	internal void Dismissed()
	{
		DismissalDelegate d = dismissalDelegate;
		dismissalDelegate = null;
		if (d != null)
			d();
	}
}
