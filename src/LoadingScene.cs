using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScene : MonoBehaviour
{
	public Transform loadingText;
	public GameHud gameHud;
	
	void Awake()
	{
	}

	void Start()
	{
		// A time scale above 1.5 takes the path that waits before showing the menu, so the hide
		// animation runs first.
		if(Time.timeScale > 1.5f)
		{
			StartCoroutine(RetryLoad());
		}
		else
		{
			StartCoroutine(Load());
		}
	}
	
	IEnumerator Load()
	{
		// show the game hud menu panel
		gameHud.HidePanel(GameHud.Panels.LoadingPanel);
		gameHud.ShowPanel(GameHud.Panels.MenuPanel, null, true);
		
		yield break;
	}
	
	IEnumerator RetryLoad()
	{
		// Hides the game hud loading panel
		gameHud.HidePanel(GameHud.Panels.LoadingPanel);
		
		// wait a frame so that the animations for the other panels to hide
		// actually happen and it lets us show the menu with the popping animation
		yield return new WaitForSeconds(0f);
		
		// show the main menu panel
		gameHud.ShowPanel(GameHud.Panels.MenuPanel, null, true);
	}
}
