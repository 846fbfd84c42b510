using System;
using UnityEngine;

/// <summary>
/// One prize of the spinner, an asset in Resources/Prizes. Award counts the win and shows it; the
/// win dialog's button then calls AcceptPrize, which grants the prize and returns the spinner to
/// its idle state. The base prize grants prizeItem when set (a mount, a board...) and nothing
/// otherwise, which is what a NOTHING prize is.
/// </summary>
public class SpinPrize : MonoBehaviour, IComparable<SpinPrize>
{
	// Key of this prize in the prizes JSON; the asset name when left empty.
	public string prizeTag;
	public string description;
	public string buttonText = "OK";
	public ReelSymbol reelSymbol;
	public int symbolCountRequrement = 3;
	public SpinPrizeCharacteristic prizeCharacteristic;
	public int weight = 1;
	public int valueLevel;
	public bool available = true;
	public bool featured;
	public StoreItem prizeItem;

	/// <summary>
	/// Called by hand on the loaded asset, which gets no Start of its own.
	/// </summary>
	public void Start()
	{
		if (string.IsNullOrEmpty(prizeTag))
		{
			prizeTag = name;
		}
		if (reelSymbol == null)
		{
			UtilScript.LogError("SpinPrize " + name + " has no reel symbol");
		}
	}

	/// <summary>
	/// KeychainPrefs count of how many times this prize was won.
	/// </summary>
	public string PrefsKey()
	{
		return "SpinPrize." + prizeTag;
	}

	/// <summary>
	/// Switched off from the server, or an item the player already owns.
	/// </summary>
	public virtual bool Unavailable()
	{
		return !available || (prizeItem != null && prizeItem.isOwned());
	}

	public void Award()
	{
		KeychainPrefs.SetInt(PrefsKey(), KeychainPrefs.GetInt(PrefsKey(), 0) + 1);
		SpinnerConsumeables.GetInstance.totalSpins++;
		SpinnerManager.GetInstance.PresentPrize(description, buttonText, gameObject, "AcceptPrize");
	}

	public void AcceptPrize()
	{
		Grant();
		SpinnerManager.GetInstance.PrizeBack();
	}

	protected virtual void Grant()
	{
		if (prizeItem != null)
		{
			InventoryManager.instance.PurchaseItem(prizeItem, InventoryManager.PurchaseType.SpinnerReward);
		}
	}

	/// <summary>
	/// Biggest prizes first, then by name, so the payout list reads from the top prize down.
	/// </summary>
	public int CompareTo(SpinPrize other)
	{
		if (valueLevel != other.valueLevel)
		{
			return other.valueLevel.CompareTo(valueLevel);
		}
		return string.CompareOrdinal(name, other.name);
	}
}
