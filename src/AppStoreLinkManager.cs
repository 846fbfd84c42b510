/*
 * Opens store pages for rating the app and for cross-promoted games, and fills a container with a
 * shuffled, capped row of game buttons built from fetched settings. prepareMoreGamesContainer
 * reads a list of dictionaries for the current platform, spawns one prefab child per entry and
 * copies its URLs into that child's MoreGamesButton. It then calls arrangeContainer to centre the
 * children on x=0. The click handler later reads storeURL back off those children, and a static
 * field set in Awake holds the instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppStoreLinkManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake only when no live instance is already held.
	/// </summary>
	public static AppStoreLinkManager 		instance;
	public static AppStoreLinkManager		GetInstance {
		get { return instance; }
	}

	public GameObject						MoreGamesButtonPrefab;

	public float							buttonYOffset = -13f;
	public float							horizontalSpacing = 24f;
	public int								maxButtons = 4;

	/// <summary>
	/// A later copy destroys its whole GameObject and returns before it can take the static slot.
	/// </summary>
	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}

		instance = this;
	}

	public void OnRateUsNowClicked() {
		// Looks up StoreURLs/<platform> with an empty string as the fallback, which the check
		// below treats as nothing to open.
		string URL = FetchSettings.GetInstance.GetSetting<string>(
			string.Empty, new string[] { "StoreURLs", GameConstants.app_platform });

		if (URL == null || URL.Length == 0) {
			return;
		}

		// Open the app store or google play URL
		Application.OpenURL(URL);
	}

	/// <summary>
	/// The clicked object must carry a MoreGamesButton with a non-empty storeURL; otherwise the
	/// click is ignored.
	/// </summary>
	public void OnMoreGamesButtonClicked(GameObject go) {
		MoreGamesButton moreGamesButton = go.GetComponent<MoreGamesButton>();
		if (moreGamesButton == null) {
			return;
		}

		string URL = moreGamesButton.storeURL;
		if (URL == null || URL.Length == 0) {
			return;
		}

		Application.OpenURL(URL);
	}

	public void prepareMoreGamesContainer(GameObject container) {
		string pathKey = null;
		string moreGamesDictionaries = "MoreGamesDictionaries";
		// Only Amazon and Google have a more-games list; any other platform logs and leaves the
		// container untouched.
		if ("Amazon" == GameConstants.app_platform) {
			pathKey = "Amazon";
		} else if ("Google" == GameConstants.app_platform) {
			pathKey = "Google";
		}

		if (pathKey == null) {
			Debug.Log("AppStoreLinkManager - pathKey null");
			return;
		}

		// Each entry is expected to be a Dictionary<string, object> describing one game.
		List<object> gameListRaw = FetchSettings.GetInstance.GetListSetting<object>(
			new List<object>(), new string[] { moreGamesDictionaries, GameConstants.app_platform });
		if (gameListRaw == null) {
			Debug.Log("AppStoreLinkManager - gamelistraw null");
			return;
		}
		
		// "Shuffle" list in place
		int n = gameListRaw.Count;  
		// Fisher-Yates: n walks down from Count-1 to 1 and swaps slot n with a random index in [0,
		// n], since the int overload of Random.Range excludes its max. With 3 games, n=2 picks k
		// from 0..2, then n=1 picks k from 0..1.
		while (n > 1) {  
			n--;  
			int k = Random.Range(0, n + 1);
			object tmp = gameListRaw[k];  
			gameListRaw[k] = gameListRaw[n];  
			gameListRaw[n] = tmp;  
		}
		
		int count = 0;
		foreach (object gameDicRaw in gameListRaw) {
			// Non-dictionary entries are skipped and do not count toward maxButtons.
			if (!(gameDicRaw is Dictionary<string, object>)) {
				Debug.Log("AppStoreLinkManager - gameDicRaw in gamelistraw is not a dic");
				continue;
			}
			
			Dictionary<string, object> gameDic = (Dictionary<string, object>)gameDicRaw;
			
			// Every button is given Universal; the type is never read from the dictionary.
			MoreGamesButton.iOSAppType appType = MoreGamesButton.iOSAppType.Universal;
			
			// create game container
			GameObject go = NGUITools.AddChild(container, MoreGamesButtonPrefab);
			// A spawned child without MoreGamesButton stays in the container but is not counted,
			// and arrangeContainer skips it.
			MoreGamesButton moreGamesButton = go.GetComponent<MoreGamesButton>();
			if (moreGamesButton == null) {
				continue;
			}

			moreGamesButton.appType = appType;

			// Missing keys leave the prefab's defaults in place; present values are cast straight
			// to string.
			if (gameDic.ContainsKey("iconURL")) {
				moreGamesButton.iconURL = (string)gameDic["iconURL"];
			}
			if (gameDic.ContainsKey("storeURL")) {
				moreGamesButton.storeURL = (string)gameDic["storeURL"];
			}
			if (gameDic.ContainsKey("appSchema")) {
				moreGamesButton.appSchema = (string)gameDic["appSchema"];
			}
			if (gameDic.ContainsKey("appIntent")) {
				moreGamesButton.appIntent = (string)gameDic["appIntent"];
			}

			// count rises only for configured buttons, so with maxButtons 4 and six valid entries,
			// four buttons are filled in.
			count++;

			if (count >= maxButtons) {
				break;
			}
		}

		// Arrangement covers every child that holds a MoreGamesButton, including any already in
		// the container before this call.
		arrangeContainer(container);
	}

	/// <summary>
	/// Lays the buttons out in one row centred on x=0, using each BoxCollider's width. Two widths
	/// of 100 with spacing 24 give a total of 224, so totalX starts at -112; the first centre lands
	/// at -62 and the second at 62. Y becomes buttonYOffset and z is kept.
	/// </summary>
	private void arrangeContainer(GameObject container) {

		int numButtons = 0;
		float totalSize = 0;
		
		foreach (Transform child in container.transform) {
			MoreGamesButton moreGamesButton = child.GetComponent<MoreGamesButton>();
			if (moreGamesButton == null) {
				continue;
			}
			
			BoxCollider collider = child.GetComponent<Collider>() as BoxCollider;
			
			totalSize += collider.size.x;
			numButtons += 1;
		}
		
		// Spacing applies only between buttons, hence numButtons - 1 gaps.
		totalSize = totalSize + ((numButtons - 1) * horizontalSpacing);
		
		float totalX = 0 - totalSize / 2;
		
		foreach (Transform child in container.transform) {
			MoreGamesButton moreGamesButton = child.GetComponent<MoreGamesButton>();
			if (moreGamesButton == null) {
				continue;
			}
			
			BoxCollider collider = child.GetComponent<Collider>() as BoxCollider;
			float width = collider.size.x;
			
			totalX += width/2; // go to middle of first button
			
			float oldzValue = child.localPosition.z;
			
			child.localPosition = new Vector3(totalX, buttonYOffset, oldzValue);
			totalX += width/2 + horizontalSpacing; // go to middle of next button
		}
	}
}
