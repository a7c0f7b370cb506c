/*
 * Turns a DateTime into milliseconds since the Unix epoch, converting it to UTC first.
 */
using System;

namespace Garravel
{
	public static class TimeUtils
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static double DateTimeToTimestampInMiliseconds(DateTime dateTime)
		{
			return (dateTime.ToUniversalTime() - Epoch).TotalMilliseconds;
		}
	}
}
