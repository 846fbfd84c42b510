using System.Collections;
using UnityEngine;

/// <summary>
/// Puts an image on the UITexture of this object, from the web or from Resources. A newer load
/// cancels a download still running, so an old picture cannot replace a newer one.
/// </summary>
public class UITextureHelper : MonoBehaviour
{
	public void LoadImageFromWeb(string url)
	{
		StopCoroutine("LoadFromWeb");
		StartCoroutine("LoadFromWeb", url);
	}

	public void LoadImageFromResources(string name)
	{
		StopCoroutine("LoadFromWeb");
		Texture texture = Resources.Load(name, typeof(Texture2D)) as Texture;
		if (texture == null)
		{
			UtilScript.Log("UITextureHelper: no texture in Resources named " + name);
			return;
		}
		SetTexture(texture);
	}

	private IEnumerator LoadFromWeb(string url)
	{
		WWW request = new WWW(url);
		yield return request;
		if (string.IsNullOrEmpty(request.error))
		{
			SetTexture(request.texture);
		}
		else
		{
			UtilScript.Log("UITextureHelper: loading " + url + " failed: " + request.error);
		}
	}

	private void SetTexture(Texture texture)
	{
		UITexture uiTexture = GetComponent<UITexture>();
		if (uiTexture)
		{
			uiTexture.mainTexture = texture;
		}
	}
}
