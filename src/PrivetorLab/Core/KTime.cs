/*
 * Holds time helpers; seconds beyond DateTime's range make AddSeconds throw
 * ArgumentOutOfRangeException.
 */
using System;

namespace PrivetorLab.Core
{
	public static class KTime
	{
		// unix seconds -> UTC DateTime
		public static DateTime FromUnixTime(long seconds)
		{
			return DateTime.UnixEpoch.AddSeconds(seconds);
		}
	}
}
