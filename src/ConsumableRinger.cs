using UnityEngine;

public class ConsumableRinger : MonoBehaviour
{	
    public AudioClip		ringLoopSound;
    private AudioSource ringLoopSource;
    private float       stopTime;
	public float 		playForDuration = 1.3f;
	public float 		notfyInterval = 0.06f;
	public UILabel		labelToUpdate;
	
	private int			totalAwarded;
	private int			currencyAmountDisplayed;
	private DoneRingDelegate	doneRing;
	
	//These are calculated in RingUpConsumable
	private int 				currencyRemaining;
	private int					currencyPerRing;
	private InventoryManager.ComsumableType	type;

	void Start ()
	{
	}

    /// <summary>
    /// Rings up a bunch of consumable coins over one or more seconds
    /// </summary>
    /// <param name="awarded"></param>
    /// <param name="consumableType"></param>
    /// <param name="doneRingDelegate"></param>
	public void RingUpConsumable(int awarded, InventoryManager.ComsumableType consumableType = InventoryManager.ComsumableType.Coins, DoneRingDelegate doneRingDelegate = null)
	{
		totalAwarded = awarded;
		currencyRemaining = awarded;

        type = consumableType;
		doneRing = doneRingDelegate;
		
		// Counting starts from the current inventory count. The award is only added to inventory
		// after the last ring.
		currencyAmountDisplayed = InventoryManager.instance.GetItemCount(consumableType);
		
        //Coin value
        //Base on how often we're going to draw and the duration we've requested
		currencyPerRing = (int)((awarded * notfyInterval)/playForDuration);

        if (currencyPerRing == 0)
        {
            // Small awards truncate to 0, which would never reach the final ring. At 1 per ring
            // they take longer than playForDuration, e.g. 40 coins take 2.4 s.
            currencyPerRing = 1;
        }

        // Play loop sound
        SoundManager.GetInstance.PlaySoundNoSource(ringLoopSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1, 0);
        
		Invoke("NextRing", notfyInterval);
	}
	
	private void NextRing()
	{
		// The last ring adds whatever is left, so the label ends at the start count plus awarded.
		if(currencyRemaining > currencyPerRing)
		{			
			currencyAmountDisplayed += currencyPerRing;
			labelToUpdate.text = "" + currencyAmountDisplayed;
			currencyRemaining -= currencyPerRing;
			Invoke("NextRing", notfyInterval);
		}
		else
		{
			currencyAmountDisplayed += currencyRemaining;
			labelToUpdate.text = "" + currencyAmountDisplayed;
			
			InventoryManager.instance.AddItemCount(type, totalAwarded, InventoryManager.TransactionType.Earned);
	
			Complete();
		}
	}
	
	private void Complete()
	{
		if(doneRing!=null)
			doneRing();
		
		// Cleared so the delegate fires once per RingUpConsumable call.
		doneRing = null;
	}	
}
