/*
 * Bobs the object up and down on a random timer: StartHopping schedules repeated Hop calls, each
 * starting a stepped rise-and-fall coroutine unless one runs, and StopHopping cancels it all and
 * resets local y to 0.
 */
using UnityEngine;
using System.Collections;

public class GnomeHop : MonoBehaviour
{
    Transform myTransform;
    public bool _enabled;
    public bool hopping;
    public bool chaser;

    private void Awake()
    {
        myTransform = transform;
    }

    public void StartHopping()
    {
        _enabled = true;
        // Resetting y after stopping a mid-hop routine lands the object on the ground.
        StopAllCoroutines();
        hopping = false;
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, 0f, myTransform.localPosition.z);
        // First delay (0.5–1.5 s) and repeat interval (0.25–1 s) are drawn once per call.
        InvokeRepeating("Hop", Random.Range(0.5f, 1.5f), Random.Range(0.25f, 1f));
    }

    public void StopHopping()
    {
        _enabled = false;
        StopAllCoroutines();
        hopping = false;
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, 0f, myTransform.localPosition.z);
        CancelInvoke("Hop");
    }

    void Hop()
    {
        if (!hopping) StartCoroutine(HopRoutine());
    }

    IEnumerator HopRoutine()
    {
        hopping = true;
        // Integer Range excludes 15, so 10–14 steps; 14 steps at up.y 1 rises 0.56.
        int hopSteps = Random.Range(10, 15);
        for (int x = 0; x < hopSteps; ++x)
        {
            // Scale is component-wise, so only up's y counts.
            myTransform.localPosition += Vector3.Scale(new Vector3(0f, 0.04f, 0f), myTransform.up);
            if(!chaser) yield return new WaitForSeconds(0.025f);
            else yield return new WaitForSeconds(0.0005f);
        }
        for (int x = 0; x < hopSteps; ++x)
        {
            myTransform.localPosition -= Vector3.Scale(new Vector3(0f, 0.04f, 0f), myTransform.up);
            if(!chaser) yield return new WaitForSeconds(0.025f);
            else yield return new WaitForSeconds(0.0005f);
        }
        hopping = false;
    }
}
