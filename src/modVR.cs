/*
 * Rounds a float to the nearest int, with halves going to even: 2.5 gives 2.
 */
using System;

namespace LORDETRA
{
	internal static class modVR
	{
		public static int RoundToInt(float value)
		{
			return (int)Math.Round(value);
		}
	}
}
