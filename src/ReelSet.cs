using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Drives three reels as one set. It starts them in turn, lets each stop only after the reel to its
/// left, and reports to SpinnerManager once all three are done.
/// </summary>
public class ReelSet : MonoBehaviour
{
    //assign these three to be the reel objects
    public Reel leftReel, midReel, rightReel;

    //assign these three to be the highlight objects that sit behind our symbols
    public UISprite leftHighlight, midHighlight, rightHighlight;

    /// <summary>
    /// Seconds between the start of one reel and the start of the next.
    /// </summary>
    public float spinLatency = 0.28f;//How long to wait before starting to spin the next reel.

    private ReelState reelSetState = ReelState.IDLE;
    private float startSpinTime;

    /// <summary>
    /// Must hold three entries, indexed left, mid, right.
    /// </summary>
    private List<ReelOutcome> winningSymbols;

    private void Awake()
    {
        LoadReels();
    }

    // Update is called once per frame
    private void Update()
    {
        // UnLoadReels clears the references while this object keeps ticking.
        if (null == leftReel) //spinners are unloaded, this is still ticking
        {
            return;
        }

        // Each reel may stop only once the reel to its left has stopped.
        if (this.leftReel.state == ReelState.FINISHED)
        {
            this.midReel.bCanFinish = true;
        }
        if (this.midReel.state == ReelState.FINISHED)
        {
            this.rightReel.bCanFinish = true;
        }

        //once all reels are finished, reset them and finish the spin
        if (this.leftReel.state == ReelState.FINISHED &&
            this.midReel.state == ReelState.FINISHED &&
            this.rightReel.state == ReelState.FINISHED)
        {
            // Resetting to IDLE here means FinishSpin is called once per spin, not on every later
            // frame.
            leftReel.state = ReelState.IDLE;
            midReel.state = ReelState.IDLE;
            rightReel.state = ReelState.IDLE;
            SpinnerManager spinnerInstance = SpinnerManager.GetInstance;
            spinnerInstance.FinishSpin();
        }

        // The finish check above runs even after the set has gone IDLE, which happens once the
        // right reel has started.
        if (reelSetState == ReelState.IDLE)
        {
            return;
        }

        float time = Time.fixedTime;

        //We can't decide these on start because we don't have the outcome yet.
        if (ReelState.IDLE == this.leftReel.state)
        {
            // At most one reel is started per frame. The left reel starts on the first frame after
            // BeginSpin and may stop as soon as its symbol comes round.
            this.leftReel.bCanFinish = true;//The left reel holds the line right before the next one starts to spin.
            this.leftReel.startSpin(time, winningSymbols[0]);
        }

        else if (ReelState.IDLE == this.midReel.state)
        {
            if (this.spinLatency < (time - this.startSpinTime))
            {
                //The reel may only finish once the previous reel has finished,
                //otherwise it would be finishing while it's only started...
                this.midReel.bCanFinish = false;
                // Restarting the timer makes the right reel wait one more spinLatency after the
                // mid reel.
                this.startSpinTime = time;//Iterative updates purely for staggering the start of each reel
                this.midReel.startSpin(time, winningSymbols[1]);
            }
        }
        else if (ReelState.IDLE == this.rightReel.state)
        {
            if (this.spinLatency < (time - this.startSpinTime))
            {
                this.rightReel.bCanFinish = false;
                this.rightReel.startSpin(time, winningSymbols[2]);
                this.reelSetState = ReelState.IDLE;//Everything is spinning, we can stop tracking.
            }
        }
    }

    public void ActivateHighlights()
    {
        if (winningSymbols[0].winning)
        {
            this.leftHighlight.gameObject.SetActive(true);
            StartCoroutine(FlashHighlight(leftHighlight));
        }
        if (winningSymbols[1].winning)
        {
            this.midHighlight.gameObject.SetActive(true);
            StartCoroutine(FlashHighlight(midHighlight));
        }
        if (winningSymbols[2].winning)
        {
            this.rightHighlight.gameObject.SetActive(true);
            StartCoroutine(FlashHighlight(rightHighlight));
        }
    }

    /// <summary>
    /// Blinks with a 0.6 second period until DeactivateHighlights stops it.
    /// </summary>
    private IEnumerator FlashHighlight(UISprite highlightObject)
    {
        while (true)
        {
            highlightObject.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            highlightObject.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
        }
    }

    public void DeactivateHighlights()
    {
        this.leftHighlight.gameObject.SetActive(false);
        this.midHighlight.gameObject.SetActive(false);
        this.rightHighlight.gameObject.SetActive(false);

        // This stops every coroutine on this component, not just the flashing ones.
        StopAllCoroutines();
    }

    public void LoadReels()
    {
        // The prefab is loaded before the guard, so it is also loaded when the reels already
        // exist.
        GameObject reelBlueprint = (GameObject)Resources.Load("Reel");

        if (leftReel != null)
        {
            return;
        } //reels are already loaded

        leftReel = NGUITools.AddChild(this.gameObject, reelBlueprint).GetComponent<Reel>();
        leftReel.name = "LeftReel";
        midReel = NGUITools.AddChild(this.gameObject, reelBlueprint).GetComponent<Reel>();
        midReel.name = "MidReel";
        rightReel = NGUITools.AddChild(this.gameObject, reelBlueprint).GetComponent<Reel>();
        rightReel.name = "RightReel";

        Debug.Log("--A--");
        // Instantiated reels take this object's layer so the same camera renders them.
        UtilScript.SetLayerRecursively(gameObject, gameObject.layer);
        Debug.Log("--B--");

        leftReel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        if (leftHighlight)
        {
            // Each reel sits where its highlight sits, which keeps symbols and highlight aligned.
            leftReel.transform.localPosition = leftHighlight.transform.localPosition;
        }
        Debug.Log("--D--");
        midReel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        if (midHighlight)
        {
            midReel.transform.localPosition = midHighlight.transform.localPosition;
        }
        rightReel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        if (rightHighlight)
        {
            rightReel.transform.localPosition = rightHighlight.transform.localPosition;
        }
    }

    public void UnLoadReels()
    {
        leftReel.gameObject.SetActive(false);
        // The objects are hidden at once and destroyed 2 seconds later. Nulling the fields makes
        // Update return early in the meantime.
        GameObject.Destroy(leftReel.gameObject, 2.0f);
        leftReel = null;

        midReel.gameObject.SetActive(false);
        GameObject.Destroy(midReel.gameObject, 2.0f);
        midReel = null;

        rightReel.gameObject.SetActive(false);
        GameObject.Destroy(rightReel.gameObject, 2.0f);
        rightReel = null;
    }

    /// <summary>
    /// The reels start on the following Update calls, not here.
    /// </summary>
    public void BeginSpin(List<ReelOutcome> reelSymbols)
    {
        startSpinTime = Time.fixedTime;
        reelSetState = ReelState.SPINNING;
        winningSymbols = reelSymbols;
    }
}
