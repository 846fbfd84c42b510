// Stand-in for NGUI 2.x's UICheckbox: OnClick toggles isChecked; a change tells eventReceiver's functionName(bool).
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public bool startsChecked = true;

	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

	void Awake()
	{
		mChecked = startsChecked;
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mStarted = true;
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	// Before Start the state is only stored, as in NGUI; afterwards a change is reported.
	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;
		mChecked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
