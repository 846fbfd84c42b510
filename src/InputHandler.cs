using UnityEngine;

/// <summary>
/// Turns a finger swipe into one pending InputEvent that the player reads once.
/// A swipe counts as soon as the finger has moved minSwipeDistance pixels from where it touched
/// down; its main axis gives the direction.
/// </summary>
public class InputHandler : MonoBehaviour
{
	public enum InputEvent { None, SwipeLeft, SwipeRight, SwipeUp, SwipeDown }

	public static InputHandler instance;

	public float minSwipeDistance = 40f;

	private InputEvent pendingEvent = InputEvent.None;
	private Vector2 touchStart;
	private bool tracking;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (Input.touchCount == 0)
			return;
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			touchStart = touch.position;
			tracking = true;
		}
		else if (tracking)
		{
			float dx = touch.position.x - touchStart.x;
			float dy = touch.position.y - touchStart.y;
			if (dx * dx + dy * dy >= minSwipeDistance * minSwipeDistance)
			{
				if (Mathf.Abs(dx) > Mathf.Abs(dy))
					pendingEvent = dx < 0f ? InputEvent.SwipeLeft : InputEvent.SwipeRight;
				else
					pendingEvent = dy > 0f ? InputEvent.SwipeUp : InputEvent.SwipeDown;
				tracking = false;
			}
		}
		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			tracking = false;
	}

	/// <summary>
	/// Returns the pending event and clears it.
	/// </summary>
	public InputEvent GetInputEvent()
	{
		InputEvent inputEvent = pendingEvent;
		pendingEvent = InputEvent.None;
		return inputEvent;
	}

	/// <summary>
	/// Drops whatever was swiped or touched during the intro, so it does not steer the run.
	/// </summary>
	public void CancelInputFromIntro()
	{
		pendingEvent = InputEvent.None;
		tracking = false;
	}
}
