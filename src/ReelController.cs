using UnityEngine;

/// <summary>
/// Possible ReelStates.
/// </summary>
public enum ReelState
{
	IDLE,
	SPINNING,
	FINISHED
}

/// <summary>
/// Possible SpinPrizeCharacteristics, these determine what happens
/// after by way of PrepareNextSpin() and SetReadyForNextSpin()
/// after a ReelController has completed its spin.
/// </summary>
public enum SpinPrizeCharacteristic {NORMAL, FREE_SPIN, MOUNT, NOTHING}

/// <summary>
/// Finer spin phases kept inside the reel; the public ReelState only reports idle, spinning or
/// finished.
/// </summary>
enum spinStateEnum {SPEEDUP, SLOWDOWN, IDLEING, LASTSPIN, BOUNCE}
