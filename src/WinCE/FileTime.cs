/*
 * A sequential two-word FILETIME for native calls, with conversions to and from DateTime.
 */
using System;
using System.Runtime.InteropServices;

namespace WinCE
{
	[StructLayout(LayoutKind.Sequential)]
	public class FileTime
	{
		public uint lowDateTime;
		public uint highDateTime;
		
		public FileTime()
		{
		}
		public FileTime(uint low, uint high)
		{
			this.lowDateTime = low;
			this.highDateTime = high;
		}
		/// <summary>
		/// Treats date as local time: it fills a SystemTime, converts that to a FILETIME, and then
		/// converts the local FILETIME to UTC in place. wDayOfWeek is left at 0.
		/// </summary>
		public FileTime(DateTime date)
		{
			SystemTime systemTime = new SystemTime();
			systemTime.wYear = (short)date.Year;
			systemTime.wMonth = (short)date.Month;
			systemTime.wDay = (short)date.Day;
			systemTime.wHour = (short)date.Hour;
			systemTime.wMinute = (short)date.Minute;
			systemTime.wSecond = (short)date.Second;
			systemTime.wMilliseconds = (short)date.Millisecond;
			
			FileTime fileTime = new FileTime();
			Win32.SystemTimeToFileTime(systemTime, fileTime);
			Win32.LocalFileTimeToFileTime(fileTime, fileTime);
			this.lowDateTime = fileTime.lowDateTime;
			this.highDateTime = fileTime.highDateTime;
		}
		/// <summary>
		/// Treats the stored value as UTC. It splits the value into fields through the native call,
		/// builds a DateTime in the current culture's calendar, and converts it to local time.
		/// </summary>
		public DateTime GetDate()
		{
			SystemTime systemTime = new SystemTime();
			Win32.FileTimeToSystemTime(this, systemTime);
			DateTime date = new DateTime(systemTime.wYear, systemTime.wMonth, systemTime.wDay, systemTime.wHour, systemTime.wMinute, systemTime.wSecond, systemTime.wMilliseconds, System.Globalization.CultureInfo.CurrentCulture.Calendar);
			return TimeZone.CurrentTimeZone.ToLocalTime(date);
		}
	}
}
