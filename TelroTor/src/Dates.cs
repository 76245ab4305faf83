namespace TelroTor {

	using System;

	public static class Dates {

		/// <summary>
		/// 7305 days: twenty years of 365 days plus five leap days.
		/// </summary>
		public const int TwentyYears = 20 * 365 + 5;

		/// <summary>
		/// Converts a date to a UINT32
		/// </summary>
		public static uint DateTimeToUInt32(DateTime date) {
			return (uint)date.Day + (uint)date.Month * 100 + (uint)date.Year * 10000;
		}

		/// <summary>
		/// Converts an UIN32 value to a date
		/// </summary>
		/// <param name="datevalue">The UINT32 value</param>
		public static DateTime UInt32ToDate(uint datevalue) {
			// 20240315 splits into 2024, 3 and 15; an impossible month or day makes DateTime
			// throw.
			int year = (int)(datevalue / 10000);
			int month = (int)((datevalue - (year * 10000)) / 100);
			int day = (int)(datevalue % 100);
			return new DateTime(year, month, day);
		}

		public static TimeSpan UInt32ToTimeSpan(uint timevalue) {
			// 134502 is 13:45:02. TimeSpanToUInt32 keeps only Hours, so whole days are lost.
			int hrs = (int)(timevalue / 10000);
			int mins = (int)((timevalue - (hrs * 10000)) / 100);
			int secs = (int)(timevalue % 100);
			return new TimeSpan(hrs, mins, secs);
		}

		public static uint TimeSpanToUInt32(TimeSpan time) {
			return (uint)time.Hours * 10000 + (uint)time.Minutes * 100 + (uint)time.Seconds;
		}
	}
}
