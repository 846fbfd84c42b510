/*
 * Banner provider whose three methods do nothing.
 */
using UnityEngine;

public class iPhoneBannerProvider : IBannerProvider {
	public void Initialize() {
	}

	public void Show() {
	}

	public void Hide() {
	}
}
