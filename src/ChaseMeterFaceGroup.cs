/*
 * Start hides all three face renderers, so no face shows until the first ActivateFace call. Each
 * ActivateFace call then shows the requested face and hides the other two.
 */
using UnityEngine;

public class ChaseMeterFaceGroup : MonoBehaviour
{
    public enum Face { close, medium, far };

    public MeshRenderer closeFace;
    public MeshRenderer medFace;
    public MeshRenderer farFace;
    
    private void Start()
    {
        closeFace.GetComponent<Renderer>().enabled = false;
        medFace.GetComponent<Renderer>().enabled = false;
        farFace.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Returns early when the requested face is already visible, so repeated calls with the same
    /// value change nothing. Any value other than close or medium takes the far branch.
    /// </summary>
    public void ActivateFace(Face toActivate)
    {
        if (toActivate == Face.close)
        {
            if (closeFace.GetComponent<Renderer>().enabled)
                return;

            closeFace.GetComponent<Renderer>().enabled = true;
            medFace.GetComponent<Renderer>().enabled = false;
            farFace.GetComponent<Renderer>().enabled = false;
        }
        else if(toActivate == Face.medium)
        {
            if (medFace.GetComponent<Renderer>().enabled)
                return;

            closeFace.GetComponent<Renderer>().enabled = false;
            medFace.GetComponent<Renderer>().enabled = true;
            farFace.GetComponent<Renderer>().enabled = false;
        }
        else // far
        {
            if (farFace.GetComponent<Renderer>().enabled)
                return;

            closeFace.GetComponent<Renderer>().enabled = false;
            medFace.GetComponent<Renderer>().enabled = false;
            farFace.GetComponent<Renderer>().enabled = true;
        }
    }
}
