using Xunit;

public class StoreTests
{
	const string Boards = "UI Root/BoardStore/Grid/";
	const string Store = "UI Root/Store/Grid/";

	[Fact]
	public void MainMenuShowsStartBucksAndTheStoreBackButtonReturnsToIt()
	{
		HostRun run = new HostRun().Play("wait 1\nshow\nclick OnStoreClicked\nwait 1\nshow\nclick OnBackClicked\nwait 1\nshow\nquit\n");

		string[] screens = run.Output.Split("--- screen: ");
		Assert.Equal(4, screens.Length);
		Assert.StartsWith("menu GameListMenuHandler", screens[1]);
		Assert.Contains("UI Root/MainMenu/CoinCountLable: 500", screens[1]);
		Assert.Contains(Store + "Yeti/Name: Yeti", screens[2]);
		// The store's rows have no 3D model; going back must not trip over them.
		Assert.StartsWith("menu GameListMenuHandler", screens[3]);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void BoardBoughtWithBucksIsEquippedKeptAndLoadedForTheRider()
	{
		HostRun run = new HostRun().Play("wait 1\nclick OnBoardStoreClicked\nwait 1\nclick " + Boards + "RedBoard/Buy\nwait 1\nshow\n" +
			"click " + Boards + "BasicBoard/Equip\nwait 1\nclick " + Boards + "RedBoard/Equip\nwait 1\nquit\n");

		// On sale in the cloud prices: 250 of the 500 start bucks.
		Assert.Contains("UI Root/BoardStore/Bucks: 250", run.Output);
		Assert.Contains(Boards + "RedBoard/Equipped: EQUIPPED", run.Output);
		Assert.Equal("250", run.Pref("Bucks"));
		Assert.Equal("1", run.Pref("RedBoard"));
		Assert.Equal("RedBoard", run.Pref("EQUIPPED.Board"));

		run.Play("wait 1\nquit\n");
		Assert.Contains("Resources: blank Material for SnowBoards/RedMaterial", run.Output);
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void TooFewOfTheItemsOwnCurrencyOpensTheInAppPanelAndChargesNothing()
	{
		// Gold Rush costs 1500 bucks; Extra Life costs 50 coins (also in the cloud prices), and the 500 bucks do not pay for it.
		HostRun run = new HostRun().Play("wait 1\nclick OnBoardStoreClicked\nwait 1\nclick " + Boards + "GoldBoard/Buy\nwait 1\nshow\n" +
			"click OnBackClicked\nwait 1\nclick OpenStorePanel\nwait 1\nclick " + Store + "ExtraLife/Buy\nwait 1\nshow\nquit\n");

		string[] screens = run.Output.Split("--- screen: ");
		Assert.Contains("UI Root/InApp/MegaCoins/Name: XL Coin Pack", screens[1]);
		Assert.Contains("UI Root/InApp/MegaCoins/Name: XL Coin Pack", screens[2]);
		Assert.Equal("500", run.Pref("Bucks"));
		Assert.Null(run.Pref("GoldBoard"));
		Assert.Null(run.Pref("Resurrects"));
	}

	[Fact]
	public void UpgradeStopsAtItsLastLevel()
	{
		string buy = "click " + Store + "UpgradeMower/Buy\nwait 1\n";
		HostRun run = new HostRun().Play("wait 1\nclick OnStoreClicked\nwait 1\n" + buy + buy + buy + "quit\n");

		Assert.Contains("click: no active button " + Store + "UpgradeMower/Buy", run.Output);
		Assert.Equal("2", run.Pref("MowerUpgrade"));
		Assert.Equal("2", run.Pref("MowerUpgradeValue"));
		Assert.Equal("250", run.Pref("Bucks"));
		Assert.DoesNotContain("Exception:", run.Output);
	}

	[Fact]
	public void AppActionItemOpensItsLinkInsteadOfBeingBought()
	{
		HostRun run = new HostRun().Play("wait 1\nclick OnStoreClicked\nwait 1\nclick " + Store + "RateUs/Buy\nwait 1\nquit\n");

		Assert.Contains("OpenURL market://details?id=snowracer", run.Output);
		Assert.Null(run.Pref("RateUs"));
	}

	[Fact]
	public void UnpaidBillingCreditsNothing()
	{
		HostRun run = new HostRun().Play("wait 1\nclick OnInAppClicked\nwait 1\nclick UI Root/InApp/MegaCoins/Buy\nwait 1\n" +
			"click UI Root/InApp/NoAds/Buy\nwait 1\nshow\nquit\n");

		Assert.Contains("UnityIAP: purchase of snowracer.hugecoins cancelled by the user", run.Output);
		Assert.Contains("UI Root/InApp/Bucks: 500", run.Output);
		Assert.Contains("UI Root/InApp/NoAds/Price: $0.99", run.Output);
		Assert.Equal("500", run.Pref("Bucks"));
		Assert.Null(run.Pref("NoAdsPurcashed"));
	}
}

/// Paid billing: only a test's own code may make the store stand-in pay, so this one builds the scene in its own process.
public class StorePaidTests
{
	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) UnityEngine.Runtime.Frame();
	}

	static void Click(string path)
	{
		Assert.True(UICamera.Click(UnityEngine.GameObject.Find(path)), path);
		Frames(15);
	}

	[Fact]
	public void PaidPurchasesAreCreditedAndARestoreBringsBackNonConsumables()
	{
		UnityEngine.Purchasing.StandardPurchasingModule.TestPays = true;
		new Options { Data = System.IO.Directory.CreateTempSubdirectory("snow-test-").FullName, Platform = "iOS-Free" }.Apply();
		Scenes.Register();
		UnityEngine.Runtime.LoadSceneNow(Scenes.First, false);
		Frames(60);

		Click("UI Root/MainMenu/OnInAppClicked");
		Click("UI Root/InApp/MegaCoins/Buy");
		Click("UI Root/InApp/Specials/BeginnerBundle/Buy");
		Click("UI Root/InApp/NoAds/Buy");
		// 500 to start, 10,000 from the pack and 10,000 with the bundle, which also gives the Yeti.
		Assert.Equal(20500, KeychainPrefs.GetInt("Bucks"));
		Assert.Equal(1, KeychainPrefs.GetInt("Yeti"));
		Assert.Equal(1, KeychainPrefs.GetInt("NoAdsPurcashed"));
		Assert.Null(UnityEngine.GameObject.Find("UI Root/InApp/NoAds"));

		// After a reinstall the no-ads flag is gone; the options panel's restore brings it back, and no coin pack again.
		KeychainPrefs.DeleteKey("NoAdsPurcashed");
		Click("UI Root/InApp/OnBackClicked");
		Click("UI Root/MainMenu/OnOptionsClicked");
		Click("UI Root/Options/OnRestoreClicked");
		Assert.Equal(1, KeychainPrefs.GetInt("NoAdsPurcashed"));
		Assert.Equal(20500, KeychainPrefs.GetInt("Bucks"));
	}
}
