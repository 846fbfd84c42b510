/*
 * No-op banner provider that BannerAdManager uses on every platform other than Google.
 */
using UnityEngine;

public class EmptyBannerProvider : IBannerProvider {
	public void Initialize() { }
    public void Show() { }
    public void Hide() { }
}
