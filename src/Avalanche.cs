using UnityEngine;
using System;
using System.Collections;

public class Avalanche : MonoBehaviour {
    private Transform myTransform;
    private bool active;                //so I can tell if I'm in avalanche mode
    public ParticleSystem snowPuffs;    //for the snow storm particles
    private Transform snowPuffsTransform;
    public ParticleSystem introParticles;
    public Transform deathPile;     //the snow pile that kills the player
    private Transform myJoint;          //the location to follow (comes from the path)
    private AudioSource avalancheLoop;


    /// <summary>
    /// Starts hidden; StartFollow or Toggle(true) must run before it shows.
    /// </summary>
    void Awake() {
        myTransform = transform;
        snowPuffsTransform = snowPuffs.transform;
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {

	}

    //enable or disable the gameobject
    public void Toggle(bool enabled) {
        //make the death pile disappear
        deathPile.GetComponent<Renderer>().enabled = false;
        // Resets the pile to its hidden start point, the same point MoveDeathPile starts from and
        // PullBackDeathPile returns to.
        deathPile.localPosition = new Vector3(0, 1.85f, -50);
        gameObject.SetActive(enabled);

        
        //Turn the snow particles on or off
        if(enabled) {
            snowPuffs.Play();
        } else {
            snowPuffs.Stop();
        }
    }

    //starts the avalanche following 
    public void StartFollow(Transform jointToFollow) {
        Toggle(true);
        myJoint = jointToFollow;
        // Started by name so StopFollow can stop it with StopCoroutine by the same string.
        StartCoroutine("FollowMyJoint");
    }

    private IEnumerator FollowMyJoint() {
        // Keeps the avalanche 4.2 units behind the joint on z while holding its own height.
        myTransform.position = new Vector3(myJoint.position.x, myTransform.position.y, myJoint.position.z - 4.2f);

        yield return new WaitForEndOfFrame();

        introParticles.Play(true);
        // The loop sound starts after one frame wait; StopFollow before then leaves avalancheLoop
        // unset or holding a previous source.
        avalancheLoop = SoundManager.GetInstance.PlayLoopingSoundFromResources("Sounds/Game/SndGame_Avalanche_loop", SoundManager.SoundType.Environment);
        while(true) {
            myTransform.position = new Vector3(myJoint.position.x, myTransform.position.y, myJoint.position.z - 4.2f);
            yield return new WaitForEndOfFrame();
        }
    }

    //stops the avalanche following
    public void StopFollow() {
        StopCoroutine("FollowMyJoint");
        StartCoroutine("FadeOutLoop");
    }

    /// <summary>
    /// Fades the loop to silence over one second, then restores the volume so the pooled source
    /// plays at full level next time.
    /// </summary>
    private IEnumerator FadeOutLoop() {
        float startVol = avalancheLoop.volume;
        float startTime = Time.time;


        while(Time.time < startTime + 1.0f) {
            // Lerp weight is elapsed seconds, so it reaches 1 exactly at the one-second mark.
            avalancheLoop.volume = Mathf.Lerp(startVol, 0.0f, Time.time - startTime);
            yield return new WaitForEndOfFrame();
        }
        avalancheLoop.Stop();
        avalancheLoop.volume = startVol;
    }

    public void Death() {
        StartCoroutine("MoveDeathPile");
    }

    public void CancelDeath() {
        StopCoroutine("MoveDeathPile");
        StartCoroutine("PullBackDeathPile");
    }

    /// <summary>
    /// Starts a fresh loop because StopFollow may already have faded and stopped the earlier one.
    /// </summary>
    private IEnumerator MoveDeathPile() {
        avalancheLoop = SoundManager.GetInstance.PlayLoopingSoundFromResources("Sounds/Game/SndGame_Avalanche_loop", SoundManager.SoundType.Environment);
        deathPile.GetComponent<Renderer>().enabled = true;
        float startTime = Time.time;
        while(Time.time < startTime + 5) {   
            // Sweeps the pile from z -50 to z 20 over five seconds, 14 units per second; e.g. at
            // 2.5 s it sits at z -15.
            deathPile.localPosition = Vector3.Lerp(new Vector3(0, 1.85f, -50), new Vector3(0, 1.85f, 20), (Time.time - startTime) / 5);
            yield return new WaitForEndOfFrame();
        }

        avalancheLoop.Stop();
        snowPuffs.Stop();
    }

    /// <summary>
    /// Returns from wherever MoveDeathPile left the pile, so it works mid-sweep as well as after
    /// it.
    /// </summary>
    private IEnumerator PullBackDeathPile() {
        //In this one we quickly move the death pile away
        float startTime = Time.time;
        Vector3 startPos = deathPile.localPosition;
        while(Time.time < startTime + 2) {
            deathPile.localPosition = Vector3.Lerp(startPos,  new Vector3(0, 1.85f, -50), (Time.time - startTime) / 2);
            yield return new WaitForEndOfFrame();
        }

        snowPuffs.Stop();
    }

    //This is to make the particle system back farther or closer based on how much
    //healthleft the player has. The results from this are based on where the
    //particle system is positioned in relationship to the player when the
    //avalanche is on speed (0,4.5,0) and off speed (0,3,0)
    public void SetParticleDistance(float healthLeft) {
        // Thresholds: above 50 gives z 1, above 25 up to 50 gives z 2.5, 25 or less gives z 3.5.
        if(healthLeft > 50) {   //fast speed
            snowPuffsTransform.localPosition = new Vector3(0, 2.1f, 1);
        } else if(healthLeft > 25) {    //medium speed
            snowPuffsTransform.localPosition = new Vector3(0, 2.1f, 2.5f);
        } else {                       //slowest speed
            snowPuffsTransform.localPosition = new Vector3(0, 2.1f, 3.5f);
        }
    }
}
