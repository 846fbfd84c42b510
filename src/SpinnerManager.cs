using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SpinnerManager : MonoBehaviour
{	
	//SpinnerManager only manages the display of spin slot panel + resolution of the spin screen
	//all allocation of count is handled by the consumeables manager.

	private static SpinnerManager myInstance;
	/// <summary>
	/// The first instance to wake wins. Later instances leave this unchanged.
	/// </summary>
	public static SpinnerManager GetInstance
	{
		get{ return myInstance; }
	}
	
	public UIButton leaveButton;
	public UIButton spinButton;
	public UIButton noSpinButton;
	public UIButton buyBucksButton;
	public UIButton buyCurrencyButton;
    public UIButton prizeListingButton;
	public UIButton winAcceptanceButton;

	public ReelSet reelSet;

    public UILabel currencyCountLabel;
	public UILabel maxPrizeLabel;
	public UILabel freeSpinCountdownLabel;
	public UILabel spinsLeftLabel;
    public UILabel buySpinButtonLabel;

    public GameObject payoutDialog;//Has the list of possible prizes on it.
    public GameObject winDialog;//Has the button to close the win screen on it with congrats and win description.
	public GameObject spinArrows;//little indicators to tell players, where to spin

    public UILabel prizeDescription;
    public ConsumableRinger ringer;
    public UILabel spinDisclaimerLabel;
    public SpinToWinLights spinToWinLights;

	string localizedBucks = "<"; // this symbol is used in english. 
	private string spinProdKey = "Spin";
	InventoryManager.ComsumableType spinCurrency = InventoryManager.ComsumableType.Bucks;
	private bool isForeground;

    public AudioClip startSpinSound;
    public AudioClip spinLoopSound;
    private AudioSource spinLoopSource;
    public ParticleSystem starFlareParticles;
    public ParticleSystem starBurstParticles;


    public delegate void SpinCountDelegate(int spinCount);
    SpinCountDelegate spinCountDelegate;

	/// <summary>
	/// Spins required before prizes with valueLevel 2 or more can be drawn. InitSpinProduct
	/// replaces it from remote settings, defaulting to 25.
	/// </summary>
	int bigWinBlackOut = 25;

    public delegate void SpinerDeactivateDelegate ();
    SpinerDeactivateDelegate spinerDeactivateDelegate;

	public ReelSymbol wildCard;
	
	SpinPrize winningPrize;
	
	private bool isSpinning;

	private string localized;//Temp variable for currency calculation

    private void Awake()
    {  
        if (myInstance == null)
        {
            myInstance = this; 
        }
		Back();
      
        // The countdown label is refreshed every second for as long as this object is enabled.
        InvokeRepeating("UpdateSpinCountDown", 1.0f, 1.0f);//update counter once per second
    }
    private void UpdateSpinCountDown()
    {
        DateTime lastRewardDateTime = new DateTime();

        if (KeychainPrefs.HasKey(SpinnerConsumeables.LAST_REWARDED_KEY))
        {
            lastRewardDateTime = DateTime.Parse(KeychainPrefs.GetString(SpinnerConsumeables.LAST_REWARDED_KEY));
            // FreeSpinRate is read as hours after the last reward.
            DateTime nextFreeSpin = lastRewardDateTime.Add(new TimeSpan(SpinnerConsumeables.GetInstance.FreeSpinRate, 0, 0));
            // Drops the sub-second part so the countdown shows whole seconds. For example,
            // 12:00:00.7 becomes 12:00:00.
            nextFreeSpin = new DateTime(nextFreeSpin.Ticks - nextFreeSpin.Ticks % TimeSpan.TicksPerSecond, nextFreeSpin.Kind);
            DateTime currentNTP = FetchTime.GetInstance().GetNtpTime();

            // A MinValue result means network time could not be read. No countdown is shown and
            // the disclaimer appears instead.
            if (DateTime.MinValue == currentNTP)
            {
                //default to resetting the value
                UpdateCountLabels();
                freeSpinCountdownLabel.text = string.Empty;
                NGUITools.SetActive(spinDisclaimerLabel.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(spinDisclaimerLabel.gameObject, false);
                //truncate to whole seconds to match the resolution of the next free spin time.
                currentNTP = new DateTime(currentNTP.Ticks - currentNTP.Ticks % TimeSpan.TicksPerSecond, currentNTP.Kind);
                TimeSpan timeRemaining = nextFreeSpin.Subtract(currentNTP);
                freeSpinCountdownLabel.text = "Next Free Spin in " + timeRemaining.ToString();
                // Once the time has passed, consumables are recalculated and the buttons
                // refreshed. This repeats every second while the time stays in the past.
                if (timeRemaining.TotalSeconds < 0)
                {
                    SpinnerConsumeables.GetInstance.CalculateConsumables();
                    UpdateSpinButtons();

                    ringer.RingUpConsumable(0, InventoryManager.ComsumableType.Coins);
                }
            }
        }
        else
        {
            //default to resetting the value
            UpdateCountLabels();
            freeSpinCountdownLabel.text = string.Empty;
        }
    }

	void InitSpinProduct()
	{
		if(maxPrizeLabel)
		{
			maxPrizeLabel.text = SpinnerConsumeables.GetInstance.MaxPrizeDesc;
		}
		buySpinButtonLabel.text = "SPIN FOR " + localizedBucks + SpinnerConsumeables.GetInstance.SpinPrice;
		bigWinBlackOut = FetchSettings.GetInstance.GetSetting<int>(25, "bigWinBlackOut");	
	}

    public void StartSpin()
	{
		// Only the first click per spin gets through. FinishSpinRoutine resets the counter, as does
		// StartNoSpin when there are too few Bucks.
		spinClickCounter++;
		if(spinClickCounter != 1)
		{
			return;
		}
		StartSpin(false);
	}

    private int spinClickCounter = 0;
	public void StartNoSpin()
	{
		spinClickCounter++;
		if(spinClickCounter != 1)
		{
			return;
		}

		if(InventoryManager.GetConsumableCount(spinCurrency) < SpinnerConsumeables.GetInstance.SpinPrice)
		{
			spinClickCounter = 0;
			MenuManager.Instance.OpenInAppPanel();
		}
		else
		{
			// The price is charged here, so the spin below passes true and does not also use up a
			// spin.
			InventoryManager.instance.AddItemCount(spinCurrency, -SpinnerConsumeables.GetInstance.SpinPrice, InventoryManager.TransactionType.Spent);
            if (spinCurrency == YerdyHandler.Instance.currencyType)
            {
                Yerdy.PurchasedItem(spinProdKey, "Coin", SpinnerConsumeables.GetInstance.SpinPrice, false);
            }
			StartSpin(true);
		}
	}

	public void StartSpin(bool boughtOnTheFly)
	{
		// A second guard, because StartSpin(bool) is public and can be called directly.
		if(isSpinning)
		{
			return;
		}
		isSpinning = true;
		spinButton.isEnabled = false;
		noSpinButton.isEnabled = false;
		leaveButton.isEnabled = false;
		if(null != buyBucksButton)
		{
			buyBucksButton.isEnabled = false;
		}
		if(null != buyCurrencyButton)
		{
			buyCurrencyButton.isEnabled = false;
		}
        prizeListingButton.isEnabled = false;

		// This must run before the outcomes are built, because they read winningPrize.
		DeterminePrize();

		NGUITools.SetActive(spinArrows, false);

		List<ReelOutcome> symbolsList = new List<ReelOutcome>(3);
		//even if we didn't win we need to determine what symbols should stop where so the player
		//can't manipulate the outcome so that they won
		if(winningPrize.prizeCharacteristic == SpinPrizeCharacteristic.NOTHING)
		{
			ReelOutcome aSymbol = null;
			for(int i = 0; i < 3; i++)
			{
				if(i == 0)
				{
					// The fillers come from the mid reel's list. All three reels are built from
					// the same prefab, so they share those names.
					aSymbol = new ReelOutcome(reelSet.midReel.RandomFiller(winningPrize.reelSymbol.name), false);
				}
				else
				{
					// Each reel's filler differs from the reel before it, and the first differs
					// from the prize symbol. No two neighbouring reels show the same symbol on a
					// losing spin.
					aSymbol = new ReelOutcome(reelSet.midReel.RandomFiller(aSymbol.symbolName), false);
				}
				symbolsList.Add(aSymbol);
			}
		}
		else
		{
			for(int i = 0; i < 3; i++)
			{
				ReelOutcome symbol;
				if(i < winningPrize.symbolCountRequrement)
				{
					//winning symbols
					string tempSymbol = winningPrize.reelSymbol.name;
					if(winningPrize.symbolCountRequrement == 1)
					{
						symbol = new ReelOutcome(tempSymbol, true);
					}
					else if(i == 0 || UnityEngine.Random.Range(0, reelSet.midReel.symbols.Count) > 0)
					{
						symbol = new ReelOutcome(tempSymbol, true);
					}
					else
					{
						symbol = new ReelOutcome(wildCard.name, true);
					}
				}
				//non-winning symbols
				else if(winningPrize.symbolCountRequrement == 1)
				{
					symbol = new ReelOutcome(reelSet.midReel.RandomFiller(winningPrize.reelSymbol.name), false);
				}
				else
				{
					// Fillers here may match the prize symbol. Only single-symbol prizes exclude
					// it.
					symbol = new ReelOutcome(reelSet.midReel.RandomFiller(), false);
				}
				
				symbolsList.Add(symbol);
			}
            //Shuffle full win for some balance... 
            for(int i = symbolsList.Count; i > 1; i--)
            {
                int r = UnityEngine.Random.Range(0, i);
                ReelOutcome tmp = symbolsList[i-1];
                symbolsList[i-1] = symbolsList[r];
                symbolsList[r] = tmp;
            }
		}

		if(!boughtOnTheFly)
		{
			// Free spins are counted against the player only after the outcome is fixed.
			UseUpASpin();
		}

		reelSet.BeginSpin(symbolsList);

        SoundManager.GetInstance.PlaySoundNoSource(startSpinSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);

        // The loop starts 0.1 seconds after the start sound ends, so the two do not overlap.
        Invoke("DeferLoopAudio", startSpinSound.length + 0.1f);

	}

    public void DeferLoopAudio()
    {
        spinLoopSource = SoundManager.GetInstance.PlaySoundLoopingNoSource(spinLoopSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
    }

	public void FinishSpin()
	{
		reelSet.ActivateHighlights();
		StartCoroutine(FinishSpinRoutine());
	}

	IEnumerator FinishSpinRoutine()
	{
		// The highlights flash for one second before the prize is handed out.
		yield return new WaitForSeconds(1.0f);

        spinLoopSource.Stop();

		StartCoroutine (spinToWinLights.AwardPrize());

		winningPrize.Award();

		// The spin only becomes available again after the prize has been awarded.
		isSpinning = false;
        spinClickCounter = 0;
	}
	
	void UseUpASpin()
	{
		SpinnerConsumeables.GetInstance.UseUpASpin();
		UpdateCountLabels();
	}
	void UpdateSpinButtons()
	{
		// This refreshes the count before SpinCount is read below.
		SpinnerConsumeables.GetInstance.GetSpinCount();
		
		UpdateCountLabels();

		if(0 < SpinnerConsumeables.GetInstance.SpinCount)
		{
			if(this.gameObject.activeSelf)
			{
				NGUITools.SetActive(spinButton.gameObject, true);
				spinButton.isEnabled = true;
			}
			NGUITools.SetActive(noSpinButton.gameObject, false);
		}
		else
		{
			if(this.gameObject.activeSelf)
			{
				NGUITools.SetActive(noSpinButton.gameObject, true);
				noSpinButton.isEnabled = true;
			}
			NGUITools.SetActive(spinButton.gameObject, false);
		}
	}
	
	
	void EnableButtons()
	{
		UpdateSpinButtons();

		if(0 < SpinnerConsumeables.GetInstance.SpinCount)
		{
			spinButton.isEnabled = true;
		}
		else
		{
			noSpinButton.isEnabled = true;
		}
		leaveButton.isEnabled = true;
		if(null != buyBucksButton)
		{
			buyBucksButton.isEnabled = true;
		}
		if(null != buyCurrencyButton)
		{
			buyCurrencyButton.isEnabled = true;
		}
        prizeListingButton.isEnabled = true;
	}
    private void UpdateCountLabels()
	{
		if(0 >= SpinnerConsumeables.GetInstance.SpinCount)
		{
			spinsLeftLabel.text = "0 SPINS LEFT";
		}
		else if(SpinnerConsumeables.GetInstance.SpinCount == 1)
		{
			spinsLeftLabel.text = "1 SPIN LEFT";
		}
		else
		{
			spinsLeftLabel.text = SpinnerConsumeables.GetInstance.SpinCount.ToString() + " SPINS LEFT";
		}
		if(null != currencyCountLabel)
		{
			currencyCountLabel.text = SpinnerConsumeables.GetInstance.CurrencyCount.ToString();
		}
	}

	private SpinPrizeCharacteristic lastPrizeCharacteristic;
	/// <summary>
	/// With free spins, a draw above TrialProb picks from the consumable pool and otherwise from
	/// the rest. Without free spins, the consumable pool is always used.
	/// </summary>
	private void DeterminePrize()
	{
		if(SpinnerConsumeables.GetInstance.HasFreeSpins())
		{
			double prob = UnityEngine.Random.Range(0.0f, 1.0f);
			
			if(prob > (SpinnerConsumeables.GetInstance.TrialProb))
			{ 
				DeterminePrize(true);
			}
			else
			{
				DeterminePrize(false);
			}
		}
		else
		{
			DeterminePrize(true);
		}
	}
	
	
	//this implementing a blackout on the good prizes until at least bigWinBlackOut spins have been used.
	//the filtering is that we check all of the remaining prizes before determining which subset
	//to use.
	
	void DeterminePrize(bool isConsumable)
	{
		int totalWeight = 0;
		// Starts at the maximum so the first eligible prize sets the real minimum.
		int minimumAwards = Int32.MaxValue;
		List<SpinPrize> availablePrizes = new List<SpinPrize>();
		foreach(SpinPrize prize in SpinnerConsumeables.GetInstance.SpinPrizes)
		{
			//the filtering pass must exclude prizes that we can't give out due to other overriding conditions
			//and prizes that are the wrong types of prize
			
			//we can't win two free spins or two mounts in a row
			if(prize.prizeCharacteristic == SpinPrizeCharacteristic.FREE_SPIN && lastPrizeCharacteristic == SpinPrizeCharacteristic.FREE_SPIN)
			{
				continue;
			}
			if(prize.prizeCharacteristic == SpinPrizeCharacteristic.MOUNT && lastPrizeCharacteristic == SpinPrizeCharacteristic.MOUNT)
			{
				continue;
			}
			//If a prize hits 0, it's technically unavailable.
			if(prize.Unavailable())
			{
				continue;
			}
			//consumable prizes are only allowed when we are looking for consumables
            if (prize is SpinPrizeConsumable && !isConsumable)
            {
                continue;
            }

			//blackout condition
			if(SpinnerConsumeables.GetInstance.totalSpins < this.bigWinBlackOut
				&& prize.valueLevel >= 2)
			{
				continue;
			}
			
			//conditionals complete, and it passes all the checks...
			availablePrizes.Add(prize);
			
			//update totalWeight for later
			totalWeight += prize.weight;
			
			int numAwarded = KeychainPrefs.GetInt(prize.PrefsKey(), 0);

			//part of the filtering pass is also looking at all of the count values for all of the
			//rewards that passed the prior conditionals and finding the minimum value
			if(numAwarded < minimumAwards)
			{
				minimumAwards = numAwarded;
			}

        }//for

		UtilScript.LogWarning("bigWinBlackOut : "+ this.bigWinBlackOut +" totalSpins : "+ SpinnerConsumeables.GetInstance.totalSpins +"totalWeight :" +totalWeight);

		List<SpinPrize> filteredPrizes;
		// Non-consumable draws are limited to the prizes awarded the fewest times so far. This
		// spreads rare prizes evenly before any of them repeats.
		if (!isConsumable)
		{

			//reset these, since filtering has now removed some items this is a pragmatic necessity
			totalWeight = 0;
			filteredPrizes = new List<SpinPrize>();

            //present only items that have the minimum count associated
            //(by removing those with higher counts, creating a list that has those with the lowest count)
            //this is the first half of the random weighting based on awarded counts
            foreach (SpinPrize prize in availablePrizes)
            {
                int numAwarded = KeychainPrefs.GetInt(prize.PrefsKey(), 0);
                if (numAwarded == minimumAwards)
                {
                    filteredPrizes.Add(prize);
                    totalWeight += prize.weight;
                }//if()
            }//for
            //and if there are no prizes already..
			if(filteredPrizes.Count == 0)
			{
				DeterminePrize(true);
				return;
			}
		}//if(!isConsumable)
		else
		{
            //carry the whole set forward
            filteredPrizes = availablePrizes;
		}//if(isConsumable)

        //this is the second half of the random weighting calculation.
        //each prize occupies a range of size weight on a spectrum from 0 to totalWeight,
        //and one value is randomly selected on that range, so prizes are picked
        //with odds relative to their weight.
        int randomPull = UnityEngine.Random.Range(0, totalWeight); // biased on totalWeight found for this reward array

		winningPrize = null;
		foreach (SpinPrize prize in filteredPrizes)
		{
			// A featured prize ends the search as soon as it is reached, whatever the pull.
			if (prize.featured)
			{
				winningPrize = prize;
				lastPrizeCharacteristic = winningPrize.prizeCharacteristic;
				return;//for
			}
			if (randomPull < prize.weight)
			{
				winningPrize = prize;
				lastPrizeCharacteristic = winningPrize.prizeCharacteristic;
				break;
			}
			randomPull -= prize.weight;

		}//for
	}

    public void PresentPrize(string description, string buttonText, GameObject clickBehaviourScript, string clickMethodName)
    {
        prizeDescription.text = description;
        NGUITools.SetActive(winDialog, true);

        winAcceptanceButton.gameObject.GetComponentInChildren<UILabel>().text = buttonText;

        // The accept button is pointed at the method of whatever prize is being shown.
        UIButtonMessage acceptMessage = winAcceptanceButton.gameObject.GetComponent<UIButtonMessage>();
        acceptMessage.target = clickBehaviourScript;
        acceptMessage.functionName = clickMethodName;
        
		if(winningPrize.valueLevel < 2)
		{
			starBurstParticles.Clear();
			starBurstParticles.Play();
		}
		else if(winningPrize.valueLevel == 2)
		{
			starFlareParticles.Clear();
			starFlareParticles.Play();
		}
    }

    public void ViewAvailablePrizes()
    {
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.currentMenu = payoutDialog.GetComponent<VanillaMenuHandler>();
    }//This is only used by the show prizes button

    public void PrizeBack()
    {
        GameHud.GetInstance.PlayButtonSound();
        Back();
    }

    public void Back()
    {
		// Persists the keychain values, such as award counts and the last reward time, each time
		// the panel returns to its base state.
		KeychainPrefs.Save();
		ActivateSpinnerElements();
    }

	void ActivateSpinnerElements()
	{
		NGUITools.SetActive(winDialog, false);
		NGUITools.SetActive(spinArrows, true);
		EnableButtons();
		reelSet.DeactivateHighlights();
	}

	public bool IsSpinnerForegroundPanel()
	{
		return isForeground;
	}
	
	public void Activate(bool slide = true)
	{
		//Set Button Callbacks
		if(null != InventoryManager.instance)
		{
			// This is removed again in DeactivateWithUnload, so consumable changes only refresh
			// the panel while it is shown.
			InventoryManager.instance.AddConsumableChangeDelegate(CalculateSpinnnerConsumeables);
		}
        NGUITools.SetActive(this.gameObject, true); 
		reelSet.LoadReels();
		InitSpinProduct();
		CalculateSpinnnerConsumeables();
		ActivateSpinnerElements();
        StartCoroutine(spinToWinLights.Lights());
        StartCoroutine(spinToWinLights.Title());
		isForeground = true;
		//update everything
		UpdateCountLabels();

        SoundManager.GetInstance.MuteGameSound();
    }

    public void CalculateSpinnnerConsumeables()
    {
        bool isFree = SpinnerConsumeables.GetInstance.CalculateConsumables();
        NGUITools.SetActive(spinDisclaimerLabel.gameObject, isFree);
        UpdateSpinButtons();
    }

    public void Leave()
    {
		MenuManager.Instance.GoBack();
    }

	public void Deactivate()
	{
		isForeground = false;
        if (null != spinCountDelegate)
        {
            // Listeners receive the spin count left at the moment the panel closes.
            spinCountDelegate(SpinnerConsumeables.GetInstance.SpinCount);
        }
        this.StartCoroutine("DeactivateWithUnload");
	}

    public void SetSpinerDeactivateDelegate(SpinerDeactivateDelegate del)
    {
        this.spinerDeactivateDelegate += del;
    }

    public void UnsetSpinerDeactivateDelegate(SpinerDeactivateDelegate del)
    {
        this.spinerDeactivateDelegate -= del;
    }

	IEnumerator DeactivateWithUnload()
	{
        SoundManager.GetInstance.UnmuteGameSound();
        // The reels are unloaded before the panel object is disabled.
        reelSet.UnLoadReels();
        if (null != spinerDeactivateDelegate)
        {
            spinerDeactivateDelegate();
        }
		if(null != InventoryManager.instance)
		{
            InventoryManager.instance.RemoveConsumableChangeDelegate(CalculateSpinnnerConsumeables);
		}
        NGUITools.SetActive(this.gameObject, false);
        yield return new WaitForSeconds(0.1f);
	}

}
