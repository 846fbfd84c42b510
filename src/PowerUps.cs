/// <summary>
/// Represents all possible powerups.
/// </summary>
public enum PowerUps {BoltBuster, BoltMagnet, MegaBoost, Shield, SpeedBoost, None}
