// Stand-in for NGUI 2.x's NGUITools: AddChild, SetActive (Unity 4 rules) and Destroy as NGUI writes them.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	// Activates t; if none of its children is active, they are all activated as well, and so on down.
	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}
		for (int i = 0; i < t.childCount; ++i)
		{
			Activate(t.GetChild(i));
		}
	}

	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.transform.parent = null;
			Object.Destroy(obj);
		}
	}
}
