/*
 * Gives the Windows CE database constants and a raw value holder managed names. Each member
 * carries an explicit number so it matches the value the native database API uses.
 */
using System.Runtime.InteropServices;
namespace WinCE.Database
{
	public enum EPropFlag : short
	{
		None = 0,
		/// <summary>
		/// 256 is 0x100, so NotFound and Delete occupy separate bits.
		/// </summary>
		NotFound = 256,
		Delete = 0x200,
	}

	public enum ESeekType : int
	{
		/// <summary>
		/// Each seek type is a distinct single bit.
		/// </summary>
		CEOID					= 0x00000001,

		// SeekValue types
		Beginning				= 0x00000002,
		End						= 0x00000004,
		Current					= 0x00000008,
		ValueSmaller			= 0x00000010,
		ValueFirstEqual			= 0x00000020,
		ValueGreater			= 0x00000040,
		ValueNextEqual			= 0x00000080,
	}

	// open flags
	public  enum EOpenDbFlags : int
	{
		None = 0,
		CEDB_AUTOINCREMENT      = 0x00000001,
	}

	public enum EDbMessages : int
	{
		/// <summary>
		/// 1024 is WM_USER, the first application-defined window message, so these notifications
		/// run from WM_USER+1 to WM_USER+6.
		/// </summary>
		Created					= 1024 + 1,
		DatabaseDeleted			= 1024 + 2,
		Deleted					= 1024 + 3,
		FileDeleted				= 1024 + 4,
		DirectoryDeleted		= 1024 + 5,
		Changed					= 1024 + 6,
	}
	public enum EPropType : short
	{
		/// <summary>
		/// These codes match the VARENUM variant numbers, for example LPWSTR is 0x1F (31) and BLOB
		/// is 0x41 (65).
		/// </summary>
		I2              = 0x0002,
		UI2             = 0x0012,
		I4              = 0x0003,
		UI4             = 0x0013,
		FILETIME        = 0x0040,
		LPWSTR       	= 0x001F,
		BLOB            = 0x0041,
		BOOL            = 0x000B,
		R8				= 0x0005
	}

	/// <summary>
	/// Two 32-bit fields make an 8-byte block, wide enough to hold a FILETIME or an R8 double.
	/// </summary>
	public struct CEVALUNION
	{
		public int dw1;
		public int dw2;
	}

	public delegate void DbMessageEventHandler(object sender, DbMessageEventArgs e);
}
