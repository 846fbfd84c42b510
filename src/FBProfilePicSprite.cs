/*
 * Shows an image downloaded from a URL on the renderer of the sibling SpriteSharesSheet. LoadImage
 * cancels any running download before starting a new one. The currentTexture setter destroys the
 * old texture, shows the new one, and hides the renderer when it is null.
 */
using UnityEngine;
using System.Collections;

public class FBProfilePicSprite : MonoBehaviour
{
  SpriteSharesSheet sprite;

  Texture2D _currentTexture;
  Texture2D currentTexture
  {
    set
    {
      // Destroying the texture being replaced keeps each downloaded texture from leaking.
      if (_currentTexture != null)
        Destroy(_currentTexture);

      _currentTexture = value;

      sprite.GetComponent<Renderer>().material.mainTexture = _currentTexture;
      sprite.GetComponent<Renderer>().enabled = !(_currentTexture == null);
    }
    get
    {
      return _currentTexture;
    }
  }

  protected void Awake()
  {
    sprite = GetComponent<SpriteSharesSheet>();
  }

  protected void OnDestroy()
  {
    currentTexture = null;
  }

  public void LoadImage(string url)
  {
    // Stopping earlier downloads keeps a slower old request from replacing the newer image.
    StopAllCoroutines();

    if (url == null)
    {
      currentTexture = null;
    }
    else
    {
      StartCoroutine(LoadImageInternal(url));
    }
  }

  IEnumerator LoadImageInternal(string url)
  {
    Debug.Log("Loading Image URL: " + url);
    WWW request = new WWW(url);
    yield return request;

    if (request.error == null)
    {
      currentTexture = request.textureNonReadable;
    }
    else
    {
      Debug.Log("Loading Image URL: " + request.error);
      currentTexture = null;
    }
  }
}
