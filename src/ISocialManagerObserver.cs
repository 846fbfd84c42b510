/// <summary>
/// Callbacks an observer implements to hear of Facebook login and logout.
/// </summary>
public interface ISocialManagerObserver
{
	void LoggedIntoFacebook();
	void LoggedOutOfFacebook();
}
