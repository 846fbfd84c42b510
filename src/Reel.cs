using UnityEngine;
using System.Collections.Generic;

//Class to accomodate functionality 
//of a single reel (spinning thing with symbols on it) in a slot machine

public class Reel : MonoBehaviour
{
    /// <summary>
    /// Vertical spacing between neighbouring symbols. Start lays them out this far apart, and
    /// Update wraps positions in multiples of it.
    /// </summary>
    public float symbolHeight = 0.4f; //scaling factors for distance between symbols (dependent on graphic size)
    public float symbolWidth = 0.4f;

    /// <summary>
    /// Counted from Start, so timePerFrame in Update is an average over the reel's whole life, not
    /// the last frame's delta.
    /// </summary>
    private int knownFrames; //frames since start
    private float earliestTime; //Time.fixedTime when knownFrames was 0

    private float startSpinTime;
    private float peakSpinTime; //time by which reel must be at full speed
    private float stopSpinTime; //time by which the reel must have decelerated to a stop
    public float spinDuration = 5.6f;
    public float startDuration = 1.6f;
    public float maxSpinSpeed = 220.0f; //arbitrary max speed (changing it changes the relative speeds)

    public ReelState state = ReelState.IDLE; //current state of the reel's readiness
    private ReelSymbol stopSymbol;
    private bool bStopNext = false;

    public float idleSpinSpeed = 0.04f;//velocity of scroll after SLOWDOWN a bit to create double stop.
    public float minSpinSpeed = 0.015f; //velocity when down to it's last spin.
    private float idleStopTime;
    private bool lastSpin = true;
    public float lastSpinSlowDownDuration = 1.75f;//Time for last spin (down to min velocity).
    public bool bCanFinish = false;//Parent reel set is allowed to finish this reel
    private spinStateEnum spinPhase; //The phase of the reels motion

    public List<ReelSymbol> symbols = new List<ReelSymbol>();
    private float bottomOffset; //y distance from center to put bottom-most symbol
    private float topOffset; //y distance from center to put top-most symbol
    private float velocity = 0f; //current scroll rate (symbols per second)
    public AudioClip stopSpinSound;
    private float travelled = 0.0f; //distance travelled by the reel during the spin

    // Use this for initialization
    private void Start()
    {
        knownFrames = 0;
        earliestTime = Time.fixedTime;
        // The first symbol (lowest by name) sits two spacings below centre. With 0.4 that is -0.8.
        bottomOffset = symbolHeight * -2;

        Vector3 currentPosition = new Vector3(0.0f, bottomOffset, 0.0f);
        Vector3 symbolOffset = new Vector3(0.0f, symbolHeight, 0.0f);
        foreach (Transform child in transform)
        {
            ReelSymbol sym = child.GetComponent<ReelSymbol>();
            symbols.Add(sym);
        }
            
        // Sorting by name gives every reel built from the same children the same symbol order,
        // whatever the hierarchy order is.
        symbols.Sort();

        //The child symbols are laid out in a row in the order given by their names,
        //so the reel can be populated from that row instead of placing each symbol by hand.
        Queue<ReelSymbol> queue = new Queue<ReelSymbol>();
        for (int i = 0; i < symbols.Count; i++)
        {
            queue.Enqueue(symbols[i]);
        }
        while (queue.Count > 0)
        {
            ReelSymbol symbol = queue.Dequeue();
            symbol.gameObject.SetActive(true);
            symbol.transform.localPosition = currentPosition;
            currentPosition += symbolOffset;
        }

        // With n symbols the strip spans from -2h to (n-2)h, so yDifference in Update is n*h. With
        // 10 symbols of 0.4, that runs from -0.8 to 3.2 with a 4.0 wrap, and wrapping keeps the
        // spacing even.
        this.topOffset = (symbols.Count - 2) * symbolHeight;
    }

    // Update is called once per frame
    private void Update()
    {
        ++this.knownFrames;
        if (this.state != ReelState.SPINNING) { return; }

        float now = Time.fixedTime;
        float yDifference = topOffset - bottomOffset;
        float totalSlowDownDuration = this.stopSpinTime - this.peakSpinTime;

        // Average seconds per frame since Start. Each velocity below is multiplied by this to get
        // a per-frame distance.
        float timePerFrame = (now - this.earliestTime) / this.knownFrames;

        //Make sure the phase isn't having problems keeping up with the last spin.
        if ((Time.fixedTime - this.startSpinTime) > 6.0f) { this.spinPhase = spinStateEnum.LASTSPIN; }

        //This switch block is dealing with changes in velocity based on the phase of play.
        switch (this.spinPhase)
        {
            case spinStateEnum.SPEEDUP://Parabolic slope.
                if (now <= this.peakSpinTime)
                {
                    // Squared ramp from 0 up to maxSpinSpeed over startDuration. Halfway, at 0.8
                    // of 1.6 s, velocity is 0.25 * 220 = 55.
                    this.velocity = (now - this.startSpinTime) / this.startDuration;
                    this.velocity *= this.velocity;//x^2 created a nice sweet gradual and slow acceleration
                    this.velocity *= this.maxSpinSpeed;
                }
                else
                {
                    this.spinPhase = spinStateEnum.SLOWDOWN;
                }
                break;
            case spinStateEnum.SLOWDOWN://Parabolic slope
                if (this.velocity > idleSpinSpeed)
                {
                    // Falls from maxSpinSpeed at peakSpinTime towards 0 at stopSpinTime, so speed
                    // does not jump at the switch. It is floored at idleSpinSpeed so the reel
                    // keeps creeping while waiting for the stop symbol.
                    this.velocity = (this.stopSpinTime - now) / totalSlowDownDuration;
                    this.velocity *= this.velocity;
                    this.velocity *= this.maxSpinSpeed;
                    if (this.velocity < idleSpinSpeed) { this.velocity = idleSpinSpeed; }
                }
                else
                {
                    this.spinPhase = spinStateEnum.IDLEING;
                }
                break;
            case spinStateEnum.IDLEING://Constant Velocity
                        //Check to see if the stop symbol has come into the viewing area...
                if (this.stopSymbol.transform.localPosition.y < (this.velocity * timePerFrame))
                {
                    if (this.stopSymbol.transform.localPosition.y > -(this.velocity * timePerFrame)
                        && this.bCanFinish)
                    {
                        this.spinPhase = spinStateEnum.LASTSPIN;
                        this.idleStopTime = now + this.lastSpinSlowDownDuration;
                        this.lastSpin = false;
                    }
                }
                break;
            case spinStateEnum.LASTSPIN://Parabolic
                if (this.velocity > this.minSpinSpeed)
                {
                       // Same squared fall-off, scaled from idleSpinSpeed and floored at
                       // minSpinSpeed. It reaches the floor after lastSpinSlowDownDuration.
                       this.velocity = (this.idleStopTime - now) / this.lastSpinSlowDownDuration;
                       this.velocity *= this.velocity;
                       this.velocity *= this.idleSpinSpeed;
                    if (this.velocity < this.minSpinSpeed) { this.velocity = this.minSpinSpeed; }
                }
                else
                {
                    // lastSpin is cleared on entering LASTSPIN and set again by the symbol loop
                    // below. This skips the frame in which LASTSPIN was entered.
                    if (this.lastSpin)
                    {
                        if (this.stopSymbol.transform.localPosition.y < (this.velocity * timePerFrame))
                        {
                            if (this.stopSymbol.transform.localPosition.y> -(this.velocity * timePerFrame))
                            {
                                this.bStopNext = false;
                                this.spinPhase = spinStateEnum.BOUNCE;
                            }
                        }
                    }
                }
                break;
            case spinStateEnum.BOUNCE:
                // Velocity keeps falling below zero, so the strip moves back up for a short
                // overshoot before it stops.
                this.velocity -= this.minSpinSpeed * timePerFrame * 6.0f;//subtract to create a bounce.
                if (this.velocity <= 0) { this.bStopNext = true; }
                if (this.stopSymbol.transform.localPosition.y > 0
                    && this.bStopNext)
                {
                    // The final velocity is chosen so this frame moves the strip by exactly the
                    // stop symbol's height. That lands the symbol at 0.
                    this.velocity = this.stopSymbol.transform.localPosition.y / timePerFrame;//This conditional ensures the symbol gets all the way to the halt line
                    this.state = ReelState.FINISHED;
                    SoundManager soundMngr = SoundManager.GetInstance;
                    soundMngr.PlaySoundNoSource(this.stopSpinSound, soundMngr.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
                }
                break;
        }
        
        foreach (ReelSymbol symbol in symbols)
        {
            float yPosActual = symbol.transform.localPosition.y;
            yPosActual -= this.velocity * timePerFrame;
            // Symbols that fall below the bottom jump up by the full strip height. Only downward
            // motion wraps here.
            while (yPosActual < bottomOffset)
            { yPosActual += yDifference; }
            
            //The stop symbol has been passed during the last spin.
            if (symbol.name == stopSymbol.name
                && this.spinPhase == spinStateEnum.LASTSPIN
                && !this.lastSpin)
            { this.lastSpin = true; }
            symbol.transform.localPosition = new Vector3(0.0f, yPosActual, 0.0f);
        }

        //Safety net to free reel if something is wrong with states etc.
        //Return the freed reel to next spin position...
        if ((Time.fixedTime - this.startSpinTime) > 8.0f
            && this.state != ReelState.FINISHED)
        {
            float diff;
            float stopSymOffset;
            stopSymOffset = this.stopSymbol.transform.localPosition.y;
            // The stop symbol's height is brought to 0 or above first, so the shift below moves
            // the strip downward and the bottom wrap applies.
            while (stopSymOffset < 0.0f) { stopSymOffset += yDifference; }

            foreach (ReelSymbol symbol in this.symbols)
            {
                diff = symbol.transform.localPosition.y;
                diff -= stopSymOffset;
                while (diff < bottomOffset) { diff += yDifference; }

                symbol.transform.localPosition = new Vector3(0.0f, diff, 0.0f); 
            }
            SoundManager soundMngr = SoundManager.GetInstance;
            soundMngr.PlaySoundNoSource(stopSpinSound, soundMngr.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
            this.state = ReelState.FINISHED;
            return;
        }
    }//END UPDATE

    //Tell the reel how to spin.
    public void startSpin(float now,
        ReelOutcome outcomeSymbol)
    {
        this.startSpinTime = now;
        this.peakSpinTime = now + this.startDuration;
        this.stopSpinTime = now + this.spinDuration;
        this.spinPhase = spinStateEnum.SPEEDUP;
        // If no child has the outcome's name, stopSymbol keeps its value from the previous spin.
        foreach (ReelSymbol symbol in symbols)
        {
            if (symbol.name == outcomeSymbol.symbolName)
            {
                this.stopSymbol = symbol;//tell the reel what symbol to stop on
                break;
            }
        }
        this.state = ReelState.SPINNING;
    }

    /// <summary>
    /// Picks a random filler symbol whose name differs from winningSymbol. The loop only ends if at
    /// least one such filler exists on the reel.
    /// </summary>
    public string RandomFiller(string winningSymbol = "")
    {
        bool adjacent = false;
        if(adjacent)
        {
            for (int i = 0; i < symbols.Count; i++)
            {
                if (symbols[i].name == winningSymbol)
                {
                    if(i > 0)
                    {
                        return symbols[i - 1].name;
                    }
                    else if(i < symbols.Count + 1)
                    {
                        return symbols[i + 1].name;
                    }
                    else
                    {
                        return symbols[i].name;
                    }
                }
            }
        }
        else
        { 
            while (true)
            { 
                ReelSymbol aSymbol = symbols[Random.Range(0, symbols.Count)];
                if (aSymbol.name != winningSymbol && aSymbol.isFiller)
                {
                    return aSymbol.name;
                }
            }
        }
        return string.Empty;
    }
}

//The symbol a reel should land on, and whether it counts towards the win.

    public class ReelOutcome
    {
        public string symbolName; // identify which symbol (assigned to the prize) the reel should attempt to land on.
        /// <summary>
        /// ReelSet flashes the highlight behind this reel only when this is true.
        /// </summary>
        public bool winning; // whether or not the provided symbol should halt on the highlight

        public ReelOutcome(string symbolName, bool winning)
        {
            this.symbolName = symbolName;
            this.winning = winning;
        }
    }
