// The "Game" scene, spinner part: the slot machine panel's buttons, reels, dialogs and lights, and the prize table.
using UnityEngine;
using static SceneKit;

public static partial class GameScene
{
	static partial void BuildSpinner()
	{
		MenuManager menus = (MenuManager)Singletons[typeof(MenuManager)];
		SpinnerManager spinner = menus.spinner;
		GameObject panel = spinner.gameObject;
		UIButton SpinnerButton(Transform parent, string function) { return Button(parent, function, panel, function).GetComponent<UIButton>(); }

		spinner.leaveButton = SpinnerButton(panel.transform, "Leave");
		spinner.spinButton = SpinnerButton(panel.transform, "StartSpin");
		spinner.noSpinButton = SpinnerButton(panel.transform, "StartNoSpin");
		spinner.buySpinButtonLabel = Child<UILabel>(spinner.noSpinButton, "buySpinButtonLabel");
		spinner.prizeListingButton = SpinnerButton(panel.transform, "ViewAvailablePrizes");
		// Shown while there is no network time, so no free spins.
		spinner.spinDisclaimerLabel = Child<UILabel>(spinner, "spinDisclaimerLabel");
		spinner.spinDisclaimerLabel.text = "Free spins need network time";

		// The win dialog: the prize's text and the accept button, which PresentPrize points at the prize.
		spinner.winDialog = Obj("winDialog", panel.transform, false);
		spinner.prizeDescription = Child<UILabel>(spinner.winDialog.transform, "prizeDescription");
		spinner.winAcceptanceButton = Button(spinner.winDialog.transform, "winAcceptanceButton", null, null).GetComponent<UIButton>();
		Child<UILabel>(spinner.winAcceptanceButton, "Label");

		spinner.reelSet = Part<ReelSet>("ReelSet", panel.transform);
		spinner.wildCard = ((GameObject)Resources.Load("Reel")).transform.Find("Wild").GetComponent<ReelSymbol>();
		spinner.ringer = Part<ConsumableRinger>("Ringer", panel.transform);
		spinner.spinToWinLights = Part<SpinToWinLights>("Lights", panel.transform);
		spinner.spinToWinLights.lights = new[] { Obj("Bulb0", spinner.spinToWinLights.transform), Obj("Bulb1", spinner.spinToWinLights.transform) };
		spinner.spinToWinLights.titleLetters = new[] { Obj("Spin", spinner.spinToWinLights.transform), Obj("ToWin", spinner.spinToWinLights.transform) };

		// The prize table is a menu of its own: opening it leaves the spinner, its back button returns there.
		GameObject payout = Obj("Payout", s_Ui, false);
		spinner.payoutDialog = payout;
		Vanilla(payout.transform);
		PayoutItemList list = Part<PayoutItemList>("PrizeList", payout.transform);
		list.gameObject.AddComponent<UIGridOffset>();
		list.backButton = Button(payout.transform, "GoBack", menus.gameObject, "GoBack").GetComponent<UIButton>();
	}
}
