/*
 * Binds a leaderboard panel to the menu system: Awake passes this handler to its view, Activate
 * and Deactivate show and hide that view, and the next button runs whatever action the caller
 * assigned.
 */
using UnityEngine;
using System;

public abstract class FBLeaderboardMenuView : UIPanelHelper
{
	public abstract void SetHandler(FBLeaderboardHandler handler);
}

public class FBLeaderboardHandler : MonoBehaviour, IMenuHandler
{
	public Action buttonAction;
	public Action backButtonAction;
	public FBLeaderboardMenuView view;
	public bool goBackNormally = false;
	
	[HideInInspector]
	public bool isGameOver;
	
	
	public bool ShowBanners
	{
		get { return true; }
	}
	
	public bool CanUseBackButton
	{
		get { return true; }
	}

	public bool AddToMenuStack
	{
		get { return true; }
	}

	private void Awake()
	{
		if(view != null)
		{
			view.SetHandler(this);
		}
	}

	public void Activate()
	{
		view.Show();
	}

	public void Deactivate()
	{
		view.Hide();
	}

	public void NextPressed()
	{
		buttonAction ();
	}

	public void BackPressed()
	{
		// With goBackNormally false, back reopens the solo game-over menu, and both of its
		// callbacks show an interstitial before opening the game list.
		if (goBackNormally) {
			MenuManager.Instance.GoBack ();
		} else {
			MenuManager.Instance.OpenSoloGameOverMenu (true, () => {
				MenuManager.Instance.ShowInterstitial (() => {
					MenuManager.Instance.OpenGameList ();
				});
			}, () => {
				MenuManager.Instance.ShowInterstitial (() => {
					MenuManager.Instance.OpenGameList ();
				});
			});
		}
	}
}
