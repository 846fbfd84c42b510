/*
 * Builds a scrollable list of contact rows under one section tab, driven by the menu handler
 * through the view overrides. Show and UpdateState pick a list mode and call UpdateDisplayedList,
 * which clears the panel and restarts the ShowList coroutine. ShowList adds a tab through AddTab
 * and one row per contact name through AddUser, and both go through AddItem. AddItem and ClearList
 * share rowIndex, yOffset and scrollListItems, so each rebuild starts with ClearList to reset the
 * layout cursor and destroy the old rows. Button handlers play a sound and then leave the menu,
 * return to the full list or switch modes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuContactsInvite : ContactsInviteMenuView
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
	public GuiMenuOKCancel dialog;

	private ContactsInviteMenuHandler contactsInviteMenuHandler;
	private string errorMessage = string.Empty;
	private bool loading = false;

	private int rowIndex = 0;

	private List<FacebookUser> usersWithApp;
	private List<FacebookUser> usersWithoutApp;
	/// <summary>
	/// Every tab and row created by AddItem, in creation order. ClearList destroys them and
	/// replaces the list.
	/// </summary>
	private List<GameObject> scrollListItems = new List<GameObject>();
	private CurrentList currentList;

	private int maxPortraits = 12;
	private int portraitsDrawn = 0;

	/// <summary>
	/// Layout cursor for the next item. Each added item is shifted up by the current value, and
	/// then the value drops by that item's height. Starting at 450, a tab (107) lands at +450 and
	/// the first row after it (120) at +343.
	/// </summary>
	private float yOffset = 450.0f;
	private float initYOffset = 450.0f;

	private GameObject _spacer;
	private float tabSpace = 80.0f;

	private string contactsString;
	private List<string> contactNames = null;
	private string SMS_MESSAGE;
	private string EMAIL_SUBJECT;
	private string EMAIL_MESSAGE;
	private string emailTarget = string.Empty;

	private bool viewingFullContactList;

	/// <summary>
	/// Creates one empty object with an 80 by 80 box collider on first use and returns that same
	/// object on every later call.
	/// </summary>
	private GameObject getSpacer ()
	{
		if (_spacer == null) {
			_spacer = new GameObject ("ListSpacerPrefab");
			BoxCollider _spacerCollider = _spacer.AddComponent<BoxCollider> ();
			_spacerCollider.size = new Vector3 (tabSpace, tabSpace, .1f);
		}
		return _spacer; 
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	/// <summary>
	/// Names are sorted before the rebuild so the rows appear in alphabetical order.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		viewingFullContactList = true;
		if (contactNames != null) {
			contactNames.Sort ();
		}
		currentList = CurrentList.None;
		UpdateDisplayedList ();

		SMS_MESSAGE = FetchSettings.GetInstance.GetSetting("Default SMS message", "SMSMessageText");
		EMAIL_SUBJECT = FetchSettings.GetInstance.GetSetting("Snow Racer Friends", "emailSubjectText");
		EMAIL_MESSAGE = FetchSettings.GetInstance.GetSetting("Default Email Message", "emailMessageText");
	}

	public override void SetFriendsWithApp (List<FacebookUser> friends)
	{
		usersWithApp = friends;
	}

	public override void SetFriendsWithoutApp (List<FacebookUser> friends)
	{
		usersWithoutApp = friends;
	}

	public override void SetHandler (ContactsInviteMenuHandler handler)
	{
		contactsInviteMenuHandler = handler;
	}

	/// <summary>
	/// While friends refresh, the load screen is shown and the list is emptied by resetting the
	/// mode to None. When loading ends and no mode is set yet, the mode becomes Play if any friend
	/// has the app, otherwise Invite. A mode that is already chosen is kept, and the list is not
	/// rebuilt.
	/// </summary>
	public override void UpdateState (bool refreshingFriends, string errorMessage)
	{
		loading = refreshingFriends;	

		if (loading) {
			GameHud.GetInstance.ShowLoadScreen ();
		} else {
			GameHud.GetInstance.HideLoadScreen ();
		}

		if (loading) {
			currentList = CurrentList.None;
			UpdateDisplayedList ();
		} else {
			if (currentList == CurrentList.None) {
				if (usersWithApp.Count > 0) {
					currentList = CurrentList.Play;
				} else {
					currentList = CurrentList.Invite;
				}
				UpdateDisplayedList ();
			}
		}
	}

	/// <summary>
	/// Adds yOffset to the item's own local y, so the prefab's y offset is kept, then moves the
	/// cursor down by the height.
	/// </summary>
	private void RepositionOnList (GameObject go, float height)
	{
		go.transform.localPosition = new Vector3 (go.transform.localPosition.x, go.transform.localPosition.y + yOffset, go.transform.localPosition.z);
		yOffset -= height;
	}

	/// <summary>
	/// Stopping by name first means a build still in progress cannot keep adding rows to the panel
	/// that ClearList has just emptied.
	/// </summary>
	private void UpdateDisplayedList ()
	{
		ClearList ();

		StopCoroutine ("ShowList");
		StartCoroutine ("ShowList");
	}

	/// <summary>
	/// Returns without adding anything, not even the tab, when no contact names are set. Each name
	/// becomes a FacebookUser with id 0 and an empty third argument.
	/// </summary>
	IEnumerator ShowList ()
	{
		if (contactNames == null) {
			yield break;
		}

		int i = 0;
		portraitsDrawn = 0;

		GameObject tab = AddTab (viewingFullContactList ? "Contact List" : "Info");

		foreach (string contactName in contactNames) {
			FacebookUser user = new FacebookUser(0, contactName, string.Empty);
			GUIUserDescription gd = AddUser(user, tab);
			portraitsDrawn++;
			i++;
			// Every second row swaps its dark and light background depths, so rows 2, 4, 6 and so
			// on show the other background on top and the shading alternates.
			if (i % 2 == 0 && gd != null) {
				int depth = gd.backgroundDark.depth;
				gd.backgroundDark.depth = gd.backgroundLight.depth;
				gd.backgroundLight.depth = depth;
			}
			
			// i is counted before this check, so the first 21 rows are added in one frame, and
			// after that the coroutine waits one frame after each further row.
			if (i > 20) {
				yield return null;
			}
		}

		ScrollListPanel.ResetPosition ();
	}

	/// <summary>
	/// A tab takes 107 units of list height. When the header asks for auto resize, its label
	/// background is widened to the label's rendered width (relative size times scale) plus a
	/// margin on each side, and its height and depth are kept.
	/// </summary>
	private GameObject AddTab (string title)
	{
		GameObject tab = AddItem (TabPrefab, 107.0f);
		GUISectionHeader tabHeader = tab.GetComponent<GUISectionHeader> ();
		tabHeader.SetTitle (title);
		float newWidth = ((tabHeader.Label.relativeSize.x * tabHeader.Label.transform.localScale.x));
		float newHeight = tabHeader.labelBGSprite.localScale.y;
		float newZ = tabHeader.labelBGSprite.localScale.z;

		if (tabHeader.autoResizeLabelBG) {
			tabHeader.labelBGSprite.localScale = new Vector3 (newWidth + tabHeader.margins * 2, newHeight, newZ);
		}
		return tab;
	}

	/// <summary>
	/// Returns null when no player prefab is assigned, and ShowList checks for that before touching
	/// the row. Each row takes 120 units and grows the tab sprite by the same 120 in y, so the tab
	/// backdrop keeps spanning its rows.
	/// </summary>
	public GUIUserDescription AddUser (FacebookUser user, GameObject tab)
	{
		if (!PlayerPrefab) {
			return null;
		}

		GameObject player = AddItem (PlayerPrefab, 120.0f);
		GUISectionHeader tabHeader = tab.GetComponent<GUISectionHeader> ();
		if (tabHeader != null) {
			tabHeader.tabSprite.localScale = tabHeader.tabSprite.localScale + new Vector3 (0f, 120f, 0f);
		}
		GUIUserDescription gd = player.GetComponent<GUIUserDescription> ();
		if (gd) {
			gd.InitData (user, false);
		}
		return gd;
	}

	/// <summary>
	/// Points any UIButtonMessage on the new item at this object so its clicks reach this view's
	/// handlers. The name gets a five-digit row prefix, e.g. row 3 of a clone named X becomes
	/// "00003 - X".
	/// </summary>
	private GameObject AddItem (GameObject prefab, float height)
	{
		GameObject go = NGUITools.AddChild (ScrollListPanel.gameObject, prefab);
		if (go.GetComponent<UIButtonMessage> () != null) {
			go.GetComponent<UIButtonMessage> ().target = this.gameObject;
		}
		RepositionOnList (go, height);
		go.name = string.Format ("{0:00000} - {1}", rowIndex, go.name);
		rowIndex++;
		scrollListItems.Add (go);
		return go;
	}

	/// <summary>
	/// Resets the row counter and cursor so the next item lands at the top again. Destroy completes
	/// at the end of the frame, which is why SwitchedList waits one frame before rebuilding.
	/// </summary>
	private void ClearList ()
	{
		rowIndex = 0;
		yOffset = initYOffset;
		ScrollListPanel.ResetPosition ();
		Debug.Log ("Clearing list");
		foreach (GameObject go in scrollListItems) {
			Destroy (go);
		}
		scrollListItems = new List<GameObject> ();
	}

	IEnumerator SwitchedList ()
	{
		ClearList ();
		yield return null;
		UpdateDisplayedList ();
	}

	public void OnPlayerClicked (GameObject buttonClicked)
	{
	}

	/// <summary>
	/// From the full contact list, Back leaves the menu. From any other view it returns to the full
	/// list and rebuilds it.
	/// </summary>
	public void OnBackClicked ()
	{
		GameHud.GetInstance.PlayButtonSound ();
		if (viewingFullContactList) {
			MenuManager.Instance.GoBack ();
		} else {
			viewingFullContactList = true;
			currentList = CurrentList.None;
			UpdateDisplayedList ();
		}
	}

	public void OnPlayClicked ()
	{
		GameHud.GetInstance.PlayButtonSound ();
		currentList = CurrentList.Play;
		StartCoroutine (SwitchedList ());
	}

	public void OnInviteClicked ()
	{
		GameHud.GetInstance.PlayButtonSound ();
		currentList = CurrentList.Invite;
		StartCoroutine (SwitchedList ());
	}

	public void onAF ()
	{
		currentList = CurrentList.Invite;
	}

	enum CurrentList
	{
		None,
		Play,
		Invite
	}

	/// <summary>
	/// Replaces the row label for two seconds, then restores the text captured before the change.
	/// </summary>
	IEnumerator InviteSent (GUIUserDescription userData)
	{
		string oldString = userData.userLabel.text;
		userData.userLabel.text = "INVITE SENT!";
		yield return new WaitForSeconds (2.0f);
		userData.userLabel.text = oldString;
	}

	/// <summary>
	/// Error code 400 is handled as the user already existing and offers to start a game with
	/// emailTarget. Any other code shows its number and message.
	/// </summary>
	void HandleEmailInviteFailure (BSError error)
	{
		if (error.ErrorCode == 400) {
			dialog.ShowYesNo ("User Already Exists!", "Would you like to start a game with them now?", string.Empty, string.Empty, StartGameWithInvite, null);
		} 
		else {
			dialog.Show ("ERROR " + error.ErrorCode, error.Message, null, string.Empty);  
		}
	}

	void StartGameWithInvite()
	{
		MenuManager.Instance.inviteListMenu.StartGame(emailTarget);
	}
}
