using UnityEngine;

/// <summary>
/// A slider over a fixed-size thumb sprite. scrollValue runs from 0 to 1; once started, a change is
/// sent to eventReceiver as functionName(float), e.g. GuiMenuOptions.OnSoundScrollBarChange.
/// </summary>
public class UIFixedSpriteScrollBar : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName;

	private float scroll;
	private bool started;

	public float scrollValue
	{
		get { return scroll; }
		set
		{
			float newValue = Mathf.Clamp01(value);
			if (newValue == scroll)
			{
				return;
			}
			scroll = newValue;
			// Values set before Start (the owner's first OnEnable) only set the position.
			if (started && eventReceiver && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, scroll, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void Start()
	{
		started = true;
	}
}
