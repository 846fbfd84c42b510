/*
 * Shows a scrollable high-score list. Show hides the invite button and error message, then
 * UpdateDisplayedList clears the panel and asks the score manager for a presentable score list. A
 * null list reveals the error message. Otherwise the ShowList coroutine adds a "High Scores" tab
 * and one row per score through AddTab, AddUser and AddItem, which share the yOffset cursor,
 * rowIndex and scrollListItems that ClearList resets. When exactly one score exists, an invite
 * prompt and button appear. Next, Back and Invite hide the view and hand control to the handler or
 * the menu manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuFBLeaderboard : FBLeaderboardMenuView
{
	public GameObject PlayerPrefab;
	public GameObject TabPrefab;

	public UIDraggablePanel ScrollListPanel;

	public UIWidgetHelper inviteButton;
	public UILabel inviteMessage;

	public UIWidgetHelper errorMessage;

	private FBLeaderboardHandler myHandler;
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

	private GameObject spacer;
	private float tabSpace = 80.0f;


	public override void SetHandler(FBLeaderboardHandler handler)
	{
		myHandler = handler;
	}

	public override void Show()
	{
		inviteButton.ControlVisible = false;
		inviteButton.ActivateChildren(false);

		errorMessage.ControlVisible = false;

		base.Show();
		currentList = CurrentList.None;
		
		UpdatePlayerView();
		UpdateDisplayedList();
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

		// Any running build is stopped before a new list is fetched, so rows from an earlier build
		// cannot follow the cleared panel.
		StopCoroutine("ShowList");
		List<FBScore> scores = SocialManager.instance.scoreManager.BuildPresentableScoreList();
		if (scores == null)
		{
			errorMessage.ControlVisible = true;
		}
		else 
		{
			StartCoroutine("ShowList", scores);
		}
	}

	IEnumerator ShowList(List<FBScore> scores)
	{
		if (scores == null)
		{
			yield break;
		}

		int i = 0;
		portraitsDrawn = 0;

		GameObject tab = null;

		// An empty list adds no tab and no rows, though the scroll position is still reset.
		if (scores.Count > 0)
		{
			tab = AddTab("High Scores");

			foreach(FBScore score in scores)
			{
				GUIUserDescription gd = AddUser(score, tab);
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
		// With exactly one score, the invite prompt text is read from settings and the invite
		// button and its children are shown again after Show hid them.
		if (scores.Count == 1)
		{
			inviteMessage.text = FetchSettings.GetInstance.GetSetting("Tired of racing alone?  Invite Friends!", "fbLeaderboardInviteMessage");
			inviteButton.ControlVisible = true;
			inviteButton.ActivateChildren(true);
		}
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

	public GUIUserDescription AddUser(FBScore score, GameObject tab)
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
			// portraitsDrawn is incremented only after AddUser returns, so the first 12 rows
			// (counts 0 to 11) pass true as InitData's second argument, and from row 13 on it is
			// false.
			gd.InitData(score, portraitsDrawn < maxPortraits);
		}
		return gd;
	}

	/// <summary>
	/// Unlike the contacts view, no button message target is set on the new item.
	/// </summary>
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

	IEnumerator SwitchedList()
	{
		ClearList();
		yield return null;
		UpdateDisplayedList();
	}

	/// <summary>
	/// Each navigation handler hides this view before handing off to the handler or the menu
	/// manager.
	/// </summary>
	public void OnNextClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Hide();
		myHandler.NextPressed();
	}

	public void OnBackClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Hide();
		myHandler.BackPressed();
	}

	public void OnInviteClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Hide();
		MenuManager.Instance.OpenInviteListFromFBLeaderboard();
	}

	enum CurrentList
	{
		None,
		Play,
		Invite
	}
}
