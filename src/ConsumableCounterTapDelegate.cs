/// <summary>
/// Executes the power up action.
/// </summary>
	using UnityEngine;

	/// <summary>
	/// Callback for a tap on a consumable counter; it hands a bool result back to the caller.
	/// </summary>
	public delegate bool ConsumableCounterTapDelegate();
