/*
 * Game mode store item that equips into the GameMode slot and exposes its run tuning through
 * getters. Each getter returns the value FetchPrices parsed for this item's mode when such an
 * entry exists, and otherwise the field set on the item itself. Which source is used depends on
 * the shared static gameModeDetails at the moment of the call, so results can change after a new
 * price file is parsed.
 */
using UnityEngine;

public class GameModeItem : EquipableItem {
    public enum GameMode { Normal, Hard, Insane, Experienced };
    /// <summary>
    /// This mode is the key looked up in FetchPrices.gameModeDetails, so two items with the same
    /// mode read the same remote values.
    /// </summary>
    public GameMode myGameMode;
    /// <summary>
    /// These serialized fields are used only while no remote entry exists for myGameMode.
    /// </summary>
    public int startDistance;
    public float multiplier;
    public float startSpeed;
    public float speedIncrease;
    public float speedMax;
    public float stumbleReduction;
    public float stumbleRecovery;
    public int yardMin;
    public int yardMax;
    public int roofMin;
    public int roofMax;
    public int carMin;
    public int carMax;
    public int trenchMin;
    public int trenchMax;

    public override StoreManager.EquipType equipType() { return StoreManager.EquipType.GameMode; }

    /// <summary>
    /// When a remote entry exists it is used even for fields it lacked; for example, a mode entry
    /// without startDistance gives 1 here, not the item's own value.
    /// </summary>
    public int GetStartDistance(){
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].startDistance;
        return startDistance;
    }

    public float GetMultiplier()
    {
        // A remote multiplier missing from the mode entry comes back as -1 rather than the item's
        // field.
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].multiplier;
        return multiplier;
    }
    public float GetStartSpeed()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].startSpeed;
        return startSpeed;
    }
    public float GetSpeedIncrease()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].speedIncrease;
        return speedIncrease;
    }
    public float GetSpeedMax()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].speedMax;
        return speedMax;
    }
    public float GetStumbleReduction()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].stumbleReduction;
        return stumbleReduction;
    }
    public float GetStumbleRecovery()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].stumbleRecovery;
        return stumbleRecovery;
    }
    /// <summary>
    /// Min and max getters check the same key, so at any given moment a pair comes entirely from
    /// the remote entry or entirely from the item; nothing here checks that min is at most max.
    /// </summary>
    public int GetYardMin()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].yardMin;
        return yardMin;
    }
    public int GetYardMax()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].yardMax;
        return yardMax;
    }
    public int GetRoofMin()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].roofMin;
        return roofMin;
    }
    public int GetRoofMax()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].roofMax;
        return roofMax;
    }
    public int GetCarMin()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].carMin;
        return carMin;
    }
    public int GetCarMax()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].carMax;
        return carMax;
    }
    public int GetTrenchMin()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].trenchMin;
        return trenchMin;
    }
    /// <summary>
    /// This follows the same fallback as the other getters: a missing trenchMax in a remote entry
    /// gives 1.
    /// </summary>
    public int GetTrenchMax()
    {
        if (FetchPrices.gameModeDetails.ContainsKey(myGameMode))
            return FetchPrices.gameModeDetails[myGameMode].trenchMax;
        return trenchMax;
    }
}
