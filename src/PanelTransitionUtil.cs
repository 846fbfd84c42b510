using System.Collections;
using UnityEngine;

/// <summary>
/// Slides a panel between its scene position and a parking spot off to the right and down.
/// BringIn eases it home over bringInTime real seconds, then calls onBroughtIn.
/// </summary>
public class PanelTransitionUtil : MonoBehaviour {
	public delegate void AfterBringInDelegate();
	public AfterBringInDelegate onBroughtIn;

	public Vector3 dismissOffset = new Vector3(1000f, -1000f, 0f);
	public float bringInTime = 0.5f;

	private Vector3 homePosition;

	void Awake() {
		homePosition = transform.localPosition;
	}

	public void DismissRightDownImmediate() {
		StopCoroutine("BringInRoutine");
		transform.localPosition = homePosition + dismissOffset;
	}

	public void BringIn() {
		StopCoroutine("BringInRoutine");
		StartCoroutine("BringInRoutine");
	}

	/// <summary>
	/// Real time, so the slide finishes whatever Time.timeScale is.
	/// </summary>
	IEnumerator BringInRoutine() {
		Vector3 start = transform.localPosition;
		float startTime = Time.realtimeSinceStartup;
		float t = 0f;
		while (t < 1f) {
			t = bringInTime > 0f ? (Time.realtimeSinceStartup - startTime) / bringInTime : 1f;
			// Ease out: fast at first, slowing as it arrives.
			float p = Mathf.Clamp01(t);
			float eased = 1f - (1f - p) * (1f - p);
			transform.localPosition = Vector3.Lerp(start, homePosition, eased);
			yield return null;
		}
		transform.localPosition = homePosition;

		if (onBroughtIn != null) {
			onBroughtIn();
		}
	}
}
