// The start's "show": the open menu and every visible label, as text.
using System.Linq;
using UnityEngine;

public static class ScreenText
{
	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	public static void Show()
	{
		MenuManager menus = MenuManager.Instance;
		Debug.Output("--- screen: menu " + (menus != null && menus.currentMenu != null ? menus.currentMenu.GetType().Name : "none"));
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
		var buttons = Object.FindObjectsOfType<UIButtonMessage>().Where(b => b.GetComponent<Collider>() != null && b.GetComponent<Collider>().enabled);
		Debug.Output("buttons: " + string.Join(", ", buttons.Select(b => b.name).Distinct()));
		Debug.Output("---");
	}
}
