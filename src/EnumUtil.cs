/*
 * Adds a HasFlag extension for boxed enums: both values are widened to ulong, and the result is
 * true when every bit of value is also set in variable. For example, 6 tested against flag 4 gives
 * true.
 */
using System;

public static class EnumUtil
{
	public static bool HasFlag(this Enum variable, Enum value)
	{
		if (variable == null)
		{
			return false;
		}
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}
		if (!Enum.IsDefined(variable.GetType(), value))
		{
			throw new ArgumentException(string.Format("Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.", value.GetType(), variable.GetType()));
		}
		ulong num = Convert.ToUInt64(value);
		return (Convert.ToUInt64(variable) & num) == num;
	}
}
