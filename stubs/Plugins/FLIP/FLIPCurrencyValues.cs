// Stand-in for the FLIP SDK's FLIPCurrencyValues: an amount per currency index.
using System.Collections.Generic;

public class FLIPCurrencyValues
{
	private readonly SortedDictionary<int, int> amounts = new SortedDictionary<int, int>();

	public FLIPCurrencyValues() { }

	public FLIPCurrencyValues(int index, int amount)
	{
		SetAmount(index, amount);
	}

	public void SetAmount(int index, int amount)
	{
		amounts[index] = amount;
	}

	public int AmountAtIndex(int index)
	{
		int amount;
		return amounts.TryGetValue(index, out amount) ? amount : 0;
	}

	public override string ToString()
	{
		List<string> parts = new List<string>();
		foreach (KeyValuePair<int, int> a in amounts)
			parts.Add(a.Value + " of currency " + a.Key);
		return parts.Count == 0 ? "nothing" : string.Join(", ", parts);
	}
}
