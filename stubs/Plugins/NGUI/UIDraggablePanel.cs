// Stand-in for NGUI's UIDraggablePanel: nothing is dragged here; ResetPosition puts the panel back where it started.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	Vector3 mStartPosition;
	bool mStarted;

	void Awake()
	{
		mStartPosition = transform.localPosition;
		mStarted = true;
	}

	public void ResetPosition()
	{
		if (mStarted) transform.localPosition = mStartPosition;
	}
}
