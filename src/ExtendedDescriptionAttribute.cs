using System;

/// <summary>
/// Shop title and description of a PurchaserProducts entry.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ExtendedDescriptionAttribute : Attribute
{
	public readonly string Title;
	public readonly string Description;

	public ExtendedDescriptionAttribute(string title, string description)
	{
		Title = title;
		Description = description;
	}
}
