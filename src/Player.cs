using UnityEngine;

/// <summary>
/// This enum enumerates the Player instances and is primary used to retrieve
/// the PlayerStat associated with that player.
/// </summary>
public enum Player {One, Two};
