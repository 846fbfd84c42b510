/// <summary>
/// A FacebookUser that also holds an email; both constructors pass the id, name and picture URL to
/// the base and store the email as given.
/// </summary>
public class FacebookLocalUser : FacebookUser
{
	private string email;

	public FacebookLocalUser (ulong fbId, string fbName, string fbPicURL, string fbEmail) : base(fbId, fbName, fbPicURL)
	{
		this.email = fbEmail;
	}
	
	public FacebookLocalUser(FacebookUser user, string fbEmail) : base(user.FacebookId, user.FacebookName, user.FacebookProfilePicURL) {
		this.email = fbEmail;
	}

	public string Email {
		get {
			return email;
		}
	}
}
