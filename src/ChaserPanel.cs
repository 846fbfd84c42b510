/*
 * Shows the panel, then fades its white background out step by step; once the background is fully
 * transparent, it hides the panel and restores the background's saved color.
 */
using UnityEngine;
using System.Collections;

public class ChaserPanel : MonoBehaviour 
{
    public SpriteSharesSheet whiteBackground;

    public IEnumerator Fade()
    {
        Color originalColor = whiteBackground.GetComponent<Renderer>().material.color;

        gameObject.SetActive(true);

        Material fadeMaterial = whiteBackground.GetComponent<Renderer>().material;
        Color fadeColor = fadeMaterial.color;

        while (true) 
		{
            fadeColor = fadeMaterial.color;
            fadeColor.a -= 0.05f;
            fadeMaterial.color = fadeColor;

            // Alpha drops by 0.05 every 0.1 seconds, so a fully opaque background reaches zero
            // after 20 steps, about two seconds.
            yield return new WaitForSeconds(.1f);

            if (fadeMaterial.color.a <= 0f)
            {
                gameObject.SetActive(false);
                fadeMaterial.color = originalColor;
                break;
            }
        }
    }
}
