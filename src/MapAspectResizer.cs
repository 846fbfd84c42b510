/*
 * Rescales the object whenever the screen's width-to-height ratio changes, checking once at Awake
 * and then every frame, and shrinks it on narrow screens relative to its scale at Awake.
 */
using UnityEngine;

public class MapAspectResizer : MonoBehaviour 
{
    private float _aspect = 1.0f;
    private Vector3 _baseLocalScale = Vector3.one;

    public void Awake()
    {
        _baseLocalScale = transform.localScale;

        validateScale();
    }

    private void Update () 
    {
        validateScale();
    }

    private void validateScale()
    {
        float currentAspect = (float)Screen.width / (float)Screen.height;

        if (currentAspect != _aspect)
            adjustScale(currentAspect);
    }

    private void adjustScale(float newAspect)
    {
        _aspect = newAspect;

        float x = _baseLocalScale.x;
        float y = _baseLocalScale.y;

        // Below 0.6, both axes shrink by (0.65 minus aspect) of the base scale, so aspect 0.5
        // keeps 85%; at 0.6 or wider, the base scale is used.
        if (_aspect < .6f)
        {
            x -= (.65f - _aspect) * x;
            y -= (.65f - _aspect) * y;
        }

        transform.localScale = new Vector3 (x, y, _baseLocalScale.z);
    }

}
