using System;
using UnityEngine.Purchasing;

/// <summary>
/// What a PurchaserProducts entry pays out: a currency quantity, or an item named by a data string.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PayoutAttribute : Attribute
{
	public readonly PayoutType Type;
	public readonly string Subtype;
	public readonly int Quantity;
	public readonly string Data;

	public PayoutAttribute(PayoutType type, string subtype, int quantity)
	{
		Type = type;
		Subtype = subtype;
		Quantity = quantity;
	}

	public PayoutAttribute(PayoutType type, string subtype, string data)
	{
		Type = type;
		Subtype = subtype;
		Data = data;
	}
}
