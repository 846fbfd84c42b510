// The start's "show": the open menu, every visible label, slider and checkbox, as text.
using System.Linq;
using UnityEngine;

public static class ScreenText
{
	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	/// A button a finger can reach: its collider is on, and it lies on the screen or in a list that scrolls.
	public static bool Offered(GameObject go)
	{
		Collider collider = go.GetComponent<Collider>();
		Vector3 at = go.transform.position - go.transform.root.position;
		bool onScreen = Mathf.Abs(at.x) <= Screen.width / 2f && Mathf.Abs(at.y) <= Screen.height / 2f;
		return collider != null && collider.enabled && (onScreen || go.GetComponentInParent<UIDraggablePanel>() != null ||
			go.GetComponentInParent<UIGrid>() != null);
	}

	public static void Show()
	{
		MenuManager menus = MenuManager.Instance;
		Debug.Output("--- screen: menu " + (menus != null && menus.currentMenu != null ? menus.currentMenu.GetType().Name : "none"));
		foreach (UIFixedSpriteScrollBar slider in Object.FindObjectsOfType<UIFixedSpriteScrollBar>()) Debug.Output(PathOf(slider.transform) + ": slider " + slider.scrollValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		foreach (UICheckbox box in Object.FindObjectsOfType<UICheckbox>()) Debug.Output(PathOf(box.transform) + ": " + (box.isChecked ? "checked" : "unchecked"));
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
		{
			if (!string.IsNullOrEmpty(label.text)) Debug.Output(PathOf(label.transform) + ": " + label.text);
		}
		// The 3D view during a run: the rider's lane (-2, 0, 2) and the clip it is playing.
		PlayerController rider = PlayerController.GetInstance;
		if (rider != null && GameHud.GetInstance != null && GameHud.GetInstance.hudScreen.activeInHierarchy)
		{
			Animation anim = rider.GetComponentInChildren<Animation>();
			string clips = anim == null ? "" : string.Join(" ", anim.Cast<AnimationState>().Where(s => s.enabled).Select(s => s.name));
			Debug.Output("rider: lane " + rider.transform.position.x.ToString("0.#") + (clips.Length > 0 ? ", playing " + clips : ""));
		}
		var buttons = Object.FindObjectsOfType<UIButtonMessage>().Where(b => Offered(b.gameObject));
		Debug.Output("buttons: " + string.Join(", ", buttons.Select(b => b.name).Distinct()));
		Debug.Output("---");
	}
}
