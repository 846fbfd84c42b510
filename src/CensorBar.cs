using UnityEngine;

public class CensorBar : MonoBehaviour
{
    public Camera mainCam;

    private Transform myParentTransform;
    private Transform mainCamTransform;
    private PlayerController playerController;

    [HideInInspector]
    public bool _enabled = false;

    void Start()
    {
        myParentTransform = transform.parent.transform;
        playerController = PlayerController.GetInstance;
        // Advances the dither frame every 0.1 seconds, independent of frame rate.
        InvokeRepeating("DitherCensor", 0f, .1f);
    }
	
	void LateUpdate ()
	{
        // Cached lazily; the public mainCam field is never read.
        if (mainCamTransform == null)
            mainCamTransform = Camera.main.transform;

        Vector3 cameraPosition = mainCamTransform.position;     // bar and camera are at the same height, so object should be rotated towards camera's x and z components
        // The parent is rotated, so the bar and any siblings turn together.
        myParentTransform.LookAt(cameraPosition);           
	}

    int xCounter = 0;
    int yCounter = 0;
    void DitherCensor()
    {
        // Column alternates each tick; row is 0 for two ticks, then 0.5 for two, giving a
        // four-tick cycle.
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(((xCounter++) % 2) * .5f, (yCounter++ <= 1) ? 0f : .5f);   // counter affects the row and column selected
        if (yCounter >= 4)
            yCounter = 0;
    }


    #region Public Function
    public void ActivateBox()
    {
        _enabled = true;
        GetComponent<Renderer>().enabled = true;
    }

    public void DeactivateBox()
    {
        _enabled = false;
        GetComponent<Renderer>().enabled = false;
    }
    #endregion

}
