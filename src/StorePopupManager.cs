/*
 * SlideUpPanelScript subclass that adds only a static origin string, null by default.
 */
using UnityEngine;

public class StorePopupManager : SlideUpPanelScript {
	public static string origin = null;
}
