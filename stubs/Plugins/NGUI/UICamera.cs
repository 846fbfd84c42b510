// Stand-in for NGUI's UICamera: the current touch, the selected object, and a click delivered as NGUI delivers one.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	// The one pointer here is the mouse, whose touch record NGUI keeps for the whole session.
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject selectedObject;

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// Press, release and click on go, as NGUI's touch processing does for a tap. A disabled collider
	// is not hit, so nothing is sent and false is returned.
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		currentTouch.current = go;
		currentTouch.pressed = go;
		currentTouch.dragged = go;
		selectedObject = go;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		if (currentTouch.pressed == go) Notify(go, "OnClick", null);
		currentTouch.current = null;
		currentTouch.pressed = null;
		currentTouch.dragged = null;
		return true;
	}
}
