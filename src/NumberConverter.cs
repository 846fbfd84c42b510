using System;
using System.Globalization;

/// <summary>
/// Converts the numbers that JSON parsers and native plugins hand back (long, double, int...) to
/// the exact type a caller unboxes. Convert returns null when the value cannot be converted.
/// </summary>
public static class NumberConverter
{
	public static bool IsNumeric(Type type)
	{
		switch (Type.GetTypeCode(type))
		{
			case TypeCode.SByte:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
			case TypeCode.UInt64:
			case TypeCode.Single:
			case TypeCode.Double:
			case TypeCode.Decimal:
				return true;
		}
		return false;
	}

	public static object Convert(object value, Type type)
	{
		if (value == null)
			return null;
		if (value.GetType() == type)
			return value;
		try
		{
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
