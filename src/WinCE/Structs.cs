/*
 * Managed copies of the Win32 date-time layout and a set of shell folder ids.
 */
namespace WinCE
{
	/// <summary>
	/// Eight 16-bit fields in Win32 SYSTEMTIME order.
	/// </summary>
	public struct SYSTEMTIME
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

	/// <summary>
	/// The ids skip numbers, so each keeps its explicit value.
	/// </summary>
	public enum SpecialFolders : int
	{
		Desktop = 0,
		Programs = 2,
		Personal = 5,
		Startup = 7,
		StartMenu = 11,
		Fonts = 20,
		Favorites = 22,
	}
}
