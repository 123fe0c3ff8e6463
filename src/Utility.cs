/*
 * Rounds floats with midpoints going away from zero, so 2.5 gives 3 and -2.5 gives -3, where
 * Math.Round's default would give 2 and -2.
 */
using System;

namespace Jalsato.Service.Noraneco
{
	public static class Utility
	{
		public static double Round(float value, int digits = 0)
		{
			return Math.Round((double)value, digits, MidpointRounding.AwayFromZero);
		}

		public static int RoundToInt(float value)
		{
			return (int)Utility.Round(value, 0);
		}
	}
}
