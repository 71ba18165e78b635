/*
 * The eight-field SYSTEMTIME layout in order, declared as a class so it is passed by reference to
 * native time calls.
 */
using System.Runtime.InteropServices;


namespace WinCE
{
	[StructLayout(LayoutKind.Sequential)]
	public class SystemTime
	{
		public short wYear;
		public short wMonth;
		public short wDayOfWeek;
		public short wDay;
		public short wHour;
		public short wMinute;
		public short wSecond;
		public short wMilliseconds;
	}
}
