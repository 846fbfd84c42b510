/// <summary>
/// Executes when a user's prize data becomes available.
/// </summary>

public delegate void PrizeDataDelegate(string prizeData);
