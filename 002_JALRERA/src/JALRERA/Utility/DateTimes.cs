/*
 * Date helpers: today's date in the culture's short format, the Unix epoch, and the current Unix
 * time.
 */
using System;

namespace JALRERA.Utility
{
    public static class DateTimes
    {
        public static string TodayShortString
		{
			get
			{
				return DateTime.Today.ToShortDateString();
			}
		}

        public static DateTime UnixOriginTime
		{
			get
			{
				return new DateTime(1970, 1, 1);
			}
		}

		public static long UnixTimeNow
		{
			get
			{
				// Both sides are shifted by the same nine hours, which cancel, so the result is
				// whole seconds since the UTC epoch, truncated.
				TimeSpan sinceEpoch = (DateTime.UtcNow.AddHours(9) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddHours(9));
				return (long)Math.Truncate(sinceEpoch.TotalSeconds);
			}
		}
    }
}
