using System;
using UnityEngine.Purchasing;

/// <summary>
/// Store identity of a PurchaserProducts entry: the generic id (the StoreItem productKey), the
/// Google SKU, the Apple SKUs of the free and the paid build, and the Unity IAP product type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SkuAttribute : Attribute
{
	public readonly string Id;
	public readonly string GoogleSku;
	public readonly string AppleFreeSku;
	public readonly string ApplePaidSku;
	public readonly ProductType Type;

	public SkuAttribute(string id, string googleSku, string appleFreeSku, string applePaidSku, ProductType type)
	{
		Id = id;
		GoogleSku = googleSku;
		AppleFreeSku = appleFreeSku;
		ApplePaidSku = applePaidSku;
		Type = type;
	}
}
