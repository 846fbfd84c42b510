using UnityEngine;

/// <summary>
/// One user row of the friend, invite and leaderboard lists: name, portrait and, for a leaderboard
/// row, the score. The lists swap the background depths for alternate shading and read fbUser on a
/// click.
/// </summary>
public class GUIUserDescription : MonoBehaviour {
	public FacebookUser fbUser;
	public UILabel userLabel;
	public UILabel scoreLabel;
	public UITextureHelper portrait;
	public UIWidget backgroundDark;
	public UIWidget backgroundLight;

	private const string DEFAULT_PORTRAIT = "gui_sprite_defaultportrait";

	public void InitData(FacebookUser user, bool loadPortrait) {
		fbUser = user;
		userLabel.text = user.FacebookName;
		if (scoreLabel) {
			scoreLabel.text = string.Empty;
		}

		string url = user.FacebookProfilePicURL;
		if (string.IsNullOrEmpty(url)) {
			url = PortraitUrl(user.FacebookId.ToString());
		}
		SetPortrait(loadPortrait ? url : null);
	}

	public void InitData(FBScore score, bool loadPortrait) {
		fbUser = null;
		userLabel.text = score.player.name;
		if (scoreLabel) {
			scoreLabel.text = score.score.HasValue ? score.score.Value.ToString() : string.Empty;
		}

		string url = score.player.profilePicUrl;
		if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(score.player.facebookId)) {
			url = PortraitUrl(score.player.facebookId);
		}
		SetPortrait(loadPortrait ? url : null);
	}

	private static string PortraitUrl(string facebookId) {
		return string.Format("https://graph.facebook.com/{0}/picture?type=large", facebookId);
	}

	/// <summary>
	/// Rows past the portrait allowance, or without a picture, show the bundled default.
	/// </summary>
	private void SetPortrait(string url) {
		if (!portrait) {
			return;
		}
		if (string.IsNullOrEmpty(url)) {
			portrait.LoadImageFromResources(DEFAULT_PORTRAIT);
		} else {
			portrait.LoadImageFromWeb(url);
		}
	}
}
