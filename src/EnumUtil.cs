/*
 * Helpers that turn strings or integer positions into enum values, falling back to the first entry
 * of Enum.GetValues when the input doesn't match.
 */
using System;
using System.Reflection;

public static class EnumUtil {

    public static bool TryParse<TEnum>(string stringValue, out TEnum parsedValue) {
        // Enum.IsDefined is case-sensitive, so "Foo" and "foo" are treated as different names.
        if (!Enum.IsDefined(typeof(TEnum), stringValue)) {
            parsedValue = GetAnyValue<TEnum>();
            return false;
        }

        parsedValue = (TEnum)Enum.Parse(typeof(TEnum), stringValue);
        return true;
    }

    public static TEnum GetAnyValue<TEnum>() {
        Array enumValues = Enum.GetValues(typeof(TEnum));
        return (TEnum) enumValues.GetValue(0);
    }

    /// <summary>
    /// intVal is a position in Enum.GetValues order, not the underlying value; out-of-range
    /// positions such as -1 return the element at index 0.
    /// </summary>
    public static TEnum GetEnumFor<TEnum>(int intVal) {
        Array enumValues = Enum.GetValues(typeof(TEnum));
        if(intVal >= 0 && enumValues.Length > intVal) {
            return (TEnum)enumValues.GetValue(intVal);
        }
        return (TEnum)enumValues.GetValue(0);
    }
}
