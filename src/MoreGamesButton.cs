/*
 * Holds store link data for a promoted app; setting iconURL stores the address and asks
 * appIconTexture to load that image from the web.
 */
using UnityEngine;
using FLU;

public class MoreGamesButton : MonoBehaviour 
{
	public string storeURL;
	public string appSchema;
	public string appIntent;
	
	public enum iOSAppType
	{
		iPad = -1,
		Universal = 2,
		iPhone = 3
	};
	public iOSAppType appType;

	private string _iconURL;
	public string iconURL
	{
		get { return _iconURL; }
		set {
			_iconURL = value;
			appIconTexture.LoadImageFromWeb(value);
		}
	}
	public UITextureHelper appIconTexture;
}
