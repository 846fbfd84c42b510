// Stand-in for NGUI 2.x's UIInput: text (shown on its label), selection, and OnSubmit telling eventReceiver's functionName(text).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (label != null) label.text = mText;
		}
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
		}
	}

	// The submit that NGUI runs on Enter. With the default receiver and name the message comes back
	// here, hence the current check.
	void OnSubmit()
	{
		if (current == this) return;
		current = this;
		if (eventReceiver == null) eventReceiver = gameObject;
		if (!string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
		selected = false;
	}
}
