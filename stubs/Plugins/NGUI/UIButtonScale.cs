// Stand-in for NGUI's UIButtonScale: scales its target by `pressed` while pressed (at once, no tween).
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 mScale;
	bool mStarted;

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Start();
		tweenTarget.localScale = isPressed ? new Vector3(mScale.x * pressed.x, mScale.y * pressed.y, mScale.z * pressed.z) : mScale;
	}
}
