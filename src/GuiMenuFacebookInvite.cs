/*
 * Presents Facebook friends in two modes: Play lists friends who have the app, and Invite shows a
 * search box that filters friends who do not. Show picks the starting mode, which is Invite when
 * the handler came from leaderboards, and UpdateState picks Play or Invite once friend loading
 * ends. UpdateDisplayedList and UpdateListWithSearch both clear the panel and restart the ShowList
 * coroutine. ShowList adds a tab, the rows and a trailing spacer through AddItem, sharing the
 * yOffset cursor, rowIndex and scrollListItems with ClearList. A clicked row passes its Facebook
 * user to the handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuFacebookInvite : FacebookInviteMenuView
{
	public GameObject PlayerPrefab;
	public GameObject TabPrefab;

	public UILabel playerLabel;
	public UITextureHelper playerPortrait;
	public UIDraggablePanel ScrollListPanel;
	public GuiMenuWaiting waitingPanel;
	public UIButton PlayButton;
	public UIButton InviteButton;
	public UILabel errorLabel;
	public UIInput searchInput;
	public GameObject searchGroup;

	private FacebookInviteMenuHandler facebookInviteMenuHandler;
	private string errorMessage = string.Empty;
	private bool loading = false;

	private int rowIndex = 0;

	private List<FacebookUser> usersWithApp;
	private List<FacebookUser> usersWithoutApp;
	private List<GameObject> scrollListItems = new List<GameObject>();
	private CurrentList currentList;

	private int maxPortraits = 12;
	private int portraitsDrawn = 0;

	private float yOffset = 450.0f;
	private float initYOffset = 450.0f;

	private GameObject _spacer;
	private float tabSpace = 80.0f;
	
	/// <summary>
	/// Creates one spacer object on first use and reuses it. AddItem places a new child copy of it
	/// under the panel each time a list ends.
	/// </summary>
	private GameObject getSpacer()
	{
		if(_spacer == null)
		{
			_spacer = new GameObject("ListSpacerPrefab");
			BoxCollider _spacerCollider = _spacer.AddComponent<BoxCollider>();
			_spacerCollider.size = new Vector3(tabSpace, tabSpace, .1f);
		}		
		return _spacer;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	/// <summary>
	/// Coming from leaderboards opens directly in Invite mode. Otherwise the mode is None, which
	/// leaves the panel empty until UpdateState chooses a mode.
	/// </summary>
	public override void Show()
	{
		base.Show();
		if (facebookInviteMenuHandler.cameFromLeaderboards)
		{
			currentList = CurrentList.Invite;
		}
		else
		{
			currentList = CurrentList.None;
		}
		
		UpdatePlayerView();
		UpdateDisplayedList();
	}

	public override void SetFriendsWithApp(List<FacebookUser> friends)
	{
		usersWithApp = friends;
	}

	public override void SetFriendsWithoutApp(List<FacebookUser> friends)
	{
		usersWithoutApp = friends;
	}

	public override void SetHandler(FacebookInviteMenuHandler handler)
	{
		facebookInviteMenuHandler = handler;
	}

	/// <summary>
	/// The mode is chosen only while it is None: Play if at least one friend has the app, otherwise
	/// Invite, which also covers a null list. A non-null errorMessage overwrites the error label,
	/// and an empty one clears it.
	/// </summary>
	public override void UpdateState(bool refreshingFriends, string errorMessage)
	{
		loading = refreshingFriends;	

		
		if (loading)
		{
			GameHud.GetInstance.ShowLoadScreen ();
		} 
		else
		{
			GameHud.GetInstance.HideLoadScreen ();
		}


		if (loading) {
			currentList = CurrentList.None;
			UpdateDisplayedList ();
		} 
		else 
		{
			if (currentList == CurrentList.None) {
				if (usersWithApp != null && usersWithApp.Count > 0) {
					currentList = CurrentList.Play;
				} else {
					currentList = CurrentList.Invite;
				}

				UpdateDisplayedList ();
			}
		}

		if (errorMessage != null)
		{
			errorLabel.text = errorMessage;
		}
	}

	private void RepositionOnList(GameObject go, float height)
	{
		go.transform.localPosition = new Vector3(	go.transform.localPosition.x,
		                                         	go.transform.localPosition.y + yOffset,
		                                         	go.transform.localPosition.z);
			yOffset -= height;
	}
	
	private void UpdateDisplayedList()
	{
		ClearList();
		StopCoroutine("ShowList");

		// Play starts the list right away. Invite shows no rows until a search runs and focuses
		// the search field instead. None leaves the panel empty.
		if (currentList == CurrentList.Play)
		{
			StartCoroutine("ShowList", usersWithApp);
			searchGroup.SetActive(false);
		}
		else if(currentList == CurrentList.Invite)
		{
			searchGroup.SetActive(true);
			searchInput.selected = true;
		}

		// Each button is enabled only in the other mode, so the button for the current mode is
		// disabled. In None both are disabled.
		PlayButton.isEnabled = currentList == CurrentList.Invite;
		InviteButton.isEnabled = currentList == CurrentList.Play;
	}

	private void UpdateListWithSearch()
	{
		ClearList();

		StopCoroutine("ShowList");
		string search = searchInput.text;
		// Searches under two characters show a prompt and leave the list empty. Matching is a
		// case-insensitive substring test on the Facebook name, so "ob" matches any name
		// containing "Ob" or "OB".
		if (search.Length < 2)
		{
			errorLabel.text = "Please enter at least 2 letters";
		}
		else
		{
			errorLabel.text = string.Empty;
			List<FacebookUser> searchedUsers = new List<FacebookUser>();
			if (usersWithoutApp != null)
			{
				foreach(FacebookUser user in usersWithoutApp)
				{
					if (user.FacebookName.ToLower().Contains(search.ToLower()))
					{
						searchedUsers.Add(user);
					}
				}
			}
			StartCoroutine("ShowList", searchedUsers);
		}
	}

	/// <summary>
	/// A null list is logged as an error, and nothing is added, not even the spacer. The tab title
	/// depends on the current mode.
	/// </summary>
	IEnumerator ShowList(List<FacebookUser> users)
	{
		if(users == null)
		{
			Debug.LogError("Tried to show null users");
			yield break;
		}
		
		int i = 0;
		portraitsDrawn = 0;

		GameObject tab = null;

		if (users.Count > 0)
		{
			if (currentList == CurrentList.Play)
			{
				tab = AddTab(Strings.CHOOSE_FRIEND);
			}
			else
			{
				tab = AddTab (Strings.INVITE_FRIEND);
			}

			foreach(FacebookUser user in users)
			{
				GUIUserDescription gd = AddUser(user, tab);
				portraitsDrawn ++;
				i++;
				// Every second row swaps its background depths to alternate the shading.
				if (i % 2 == 0 && gd != null)
				{
					int depth = gd.backgroundDark.depth;
					gd.backgroundDark.depth = gd.backgroundLight.depth;
					gd.backgroundLight.depth = depth;
				}
				
				// The first 21 rows are added in one frame, and after that the coroutine waits one
				// frame per additional row.
				if (i > 20)
				{
					yield return null;
				}
			}
		}
		// An 80-unit spacer ends every non-null list, including an empty one, and leaves room
		// below the last row.
		AddItem(getSpacer(), tabSpace);
		
		ScrollListPanel.ResetPosition();
	}

	private GameObject AddTab(string title)
	{
		GameObject tab = AddItem(TabPrefab, 107.0f);
		GUISectionHeader tabHeader = tab.GetComponent<GUISectionHeader>();
		tabHeader.SetTitle(title);
		float newWidth = ((tabHeader.Label.relativeSize.x * tabHeader.Label.transform.localScale.x));
		float newHeight = tabHeader.labelBGSprite.localScale.y;
		float newZ = tabHeader.labelBGSprite.localScale.z;

		if (tabHeader.autoResizeLabelBG)
		{			
			tabHeader.labelBGSprite.localScale = new Vector3(newWidth + tabHeader.margins * 2, newHeight, newZ);
		}
		return tab;
	}

	public GUIUserDescription AddUser(FacebookUser user, GameObject tab)
	{
		if (!PlayerPrefab)
		{
			return null;
		}

		GameObject player = AddItem(PlayerPrefab, 120.0f);
		GUISectionHeader tabHeader = tab.GetComponent<GUISectionHeader>();
		if (tabHeader != null)
		{
			tabHeader.tabSprite.localScale = tabHeader.tabSprite.localScale + new Vector3(0f, 120f, 0f);
		}
		GUIUserDescription gd = player.GetComponent<GUIUserDescription>();
		if (gd)
		{
			// portraitsDrawn is counted after this call, so the first 12 rows pass true as
			// InitData's second argument, and from row 13 on it is false.
			gd.InitData(user, portraitsDrawn < maxPortraits);
		}
		return gd;
	}

	private GameObject AddItem(GameObject prefab, float height)
	{
		GameObject go = NGUITools.AddChild(ScrollListPanel.gameObject, prefab);
		RepositionOnList(go, height);
		go.name = string.Format("{0:00000} - {1}", rowIndex, go.name);
		rowIndex++;
		scrollListItems.Add(go);
		
		return go;
	}
	
	private void ClearList()
	{
		rowIndex = 0;
		yOffset = initYOffset;
		ScrollListPanel.ResetPosition();
		Debug.Log("Clearing list");
		foreach(GameObject go in scrollListItems)
		{
			Destroy(go);
		}
		scrollListItems = new List<GameObject>();
	}

	private void UpdatePlayerView()
	{
	}

	/// <summary>
	/// Clears at once, waits one frame for the destroyed rows to leave, then rebuilds for the mode
	/// the caller has already set.
	/// </summary>
	IEnumerator SwitchedList()
	{
		ClearList();
		yield return null;
		UpdateDisplayedList();
	}

	/// <summary>
	/// Clicks on rows with no GUIUserDescription or no Facebook user only play the sound.
	/// </summary>
	public void OnPlayerClicked(GameObject buttonClicked)
	{
		GameHud.GetInstance.PlayButtonSound();
		GUIUserDescription gd = buttonClicked.GetComponent<GUIUserDescription>();
		if (gd && gd.fbUser != null)
		{
			facebookInviteMenuHandler.SelectedUser(gd.fbUser);		
		}
	}

	public void OnBackClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		facebookInviteMenuHandler.GoBack();
	}

	public void OnPlayClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		currentList = CurrentList.Play;
		StartCoroutine(SwitchedList());
	}

	public void OnInviteClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		currentList = CurrentList.Invite;
		StartCoroutine(SwitchedList());
	}

	/// <summary>
	/// Forces Invite mode and runs a search with the current input text without changing the button
	/// states.
	/// </summary>
	public void onAF()
	{
		currentList = CurrentList.Invite;
		UpdateListWithSearch();
	}

	enum CurrentList
	{
		None,
		Play,
		Invite
	}
}
