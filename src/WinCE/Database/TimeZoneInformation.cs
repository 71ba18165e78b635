using System;

namespace WinCE.Database
{
	/// <summary>
	/// The device's time zone: the database keeps times as UTC.
	/// </summary>
	public class TimeZoneInformation
	{
		/// <summary>
		/// Treats date as local time and gives it back as UTC in the device's current zone.
		/// </summary>
		public static DateTime FromLocalTime(DateTime date)
		{
			return TimeZone.CurrentTimeZone.ToUniversalTime(date);
		}
	}
}
