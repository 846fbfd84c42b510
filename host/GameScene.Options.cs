// The "Game" scene, options part: the options panel's sliders, checkbox and popups, the Android offerwall, and what the SDKs' servers hold for the run.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	static partial void BuildOptions()
	{
		MenuManager menus = (MenuManager)Singletons[typeof(MenuManager)];
		GuiMenuOptions options = menus.gameListMenu.view.GetComponent<GuiMainMenu>().optionsPanel;
		options.soundSlider = Slider(options, "soundSlider", "OnSoundScrollBarChange");
		options.musicSlider = Slider(options, "musicSlider", "OnMusicScrollBarChange");
		options.notificationCheckBox = Add<UICheckbox>("notificationCheckBox", options.transform);
		options.notificationCheckBox.gameObject.AddComponent<BoxCollider>();
		options.notificationCheckBox.eventReceiver = options.gameObject;
		options.notificationCheckBox.functionName = "OnNotificationClicked";
		Button(options.transform, "MusicCreditsClicked", options.gameObject, "MusicCreditsClicked");
		Button(options.transform, "HelpButtonClicked", options.gameObject, "HelpButtonClicked");
		// The logout button sits in the widget that the panel moves and hides.
		options.logoutWidget = Obj("logoutWidget", options.transform);
		options.transform.Find("OnLogoutClicked").SetParent(options.logoutWidget.transform, false);
		options.musicCreditsPopup = Popup(options, "musicCreditsPopup");
		options.tutorialInfographicPopup = Popup(options, "tutorialInfographicPopup");

		// A more-games entry: a tap opens its store page.
		var links = (AppStoreLinkManager)Singletons[typeof(AppStoreLinkManager)];
		links.MoreGamesButtonPrefab = Prefab("MoreGamesButton", go =>
		{
			go.AddComponent<MoreGamesButton>();
			go.AddComponent<BoxCollider>();
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = links.gameObject;
			message.functionName = "OnMoreGamesButtonClicked";
		});

		// The Android offerwall sits under the manager, which gathers its providers; Java calls it back by this name.
		Add<MultiWallAndroid>("MultiWallAndroid", Singletons[typeof(OfferwallManager)].transform);
		BrinerexCurrencyJava.Register();
	}

	static UIFixedSpriteScrollBar Slider(Component panel, string name, string function)
	{
		UIFixedSpriteScrollBar slider = Add<UIFixedSpriteScrollBar>(name, panel.transform);
		slider.eventReceiver = panel.gameObject;
		slider.functionName = function;
		// Full volume until the player moves it, as SoundManager assumes.
		slider.scrollValue = 1f;
		return slider;
	}

	static GameObject Popup(Component panel, string name)
	{
		GameObject popup = Obj(name, panel.transform);
		Button(popup.transform, "ClosePopup", panel.gameObject, "ClosePopup");
		return popup;
	}

	/// The `--sdk FILE` option: {"flip":{placement:action}, "yerdy":{placement:[{currency:amount}, ...]}, "offerwall":amount}.
	public static void LoadSdkData(string file)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
		{
			JsonElement root = doc.RootElement, part;
			if (root.TryGetProperty("flip", out part))
			{
				foreach (JsonProperty m in part.EnumerateObject()) FLIPUnityBinding.Messages[m.Name] = m.Value.GetString();
			}
			if (root.TryGetProperty("yerdy", out part))
			{
				foreach (JsonProperty m in part.EnumerateObject())
				{
					var messages = new List<Dictionary<string, int>>();
					foreach (JsonElement message in m.Value.EnumerateArray())
					{
						var rewards = new Dictionary<string, int>();
						foreach (JsonProperty r in message.EnumerateObject()) rewards[r.Name] = r.Value.GetInt32();
						messages.Add(rewards);
					}
					Yerdy.Messages[m.Name] = messages;
				}
			}
			if (root.TryGetProperty("offerwall", out part)) BrinerexCurrencyJava.OfferEarnings = part.GetInt32();
		}
	}
}
