/*
 * Collects the Win32 structures, flag sets and coredll entry points used for drawing, memory and
 * time conversion. RECT stores edges as Windows does, but it is built and resized in terms of
 * position and size. The enums carry the raw values that the native calls expect.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WinCE
{
	/// <summary>
	/// The coredll calls the program makes, as declared on the device.
	/// </summary>
	public class Win32
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			/// <summary>
			/// Takes width and height, not right and bottom: RECT(10, 20, 30, 40) gives Left 10,
			/// Top 20, Right 40, Bottom 60.
			/// </summary>
			public RECT(int x, int y, int dx, int dy)
			{
				Left = x; Top = y; Right = x + dx; Bottom = y + dy;
			}
			public RECT(Rectangle r) : this(r.X, r.Y, r.Width, r.Height)
			{
			}
			/// <summary>
			/// Setting X or Y moves the rectangle and keeps its size: with Left 10 and Right 40, X
			/// = 5 gives Right 35.
			/// </summary>
			public int X { get { return Left; } set { Right += value - Left; Left = value; } }
			public int Y { get { return Top; } set { Bottom += value - Top; Top = value; } }
			/// <summary>
			/// Setting Width or Height moves only the right or bottom edge.
			/// </summary>
			public int Width { get { return Right - Left; } set { Right = Left + value; } }
			public int Height { get { return Bottom - Top; } set { Bottom = Top + value; } }
		}

		[Flags]
		public enum DT : uint
		{
			/// <summary>
			/// TOP and LEFT are zero, the defaults when no vertical or horizontal flag is set, so a
			/// bitwise AND cannot test for them.
			/// </summary>
			TOP = 0x0000,
			LEFT = 0x0000,
			CENTER = 0x0001,
			RIGHT = 0x0002,
			VCENTER = 0x0004,
			BOTTOM = 0x0008,
			WORDBREAK = 0x0010,
			SINGLELINE = 0x0020,
			NOCLIP = 0x0100,
			CALCRECT = 0x0400,
		}

		public enum ERop : uint
		{
			/// <summary>
			/// Raster operation codes for BitBlt and StretchBlt: SRCCOPY copies the source, and
			/// SRCAND combines source and destination with AND.
			/// </summary>
			SRCCOPY = 0x00CC0020,
			SRCPAINT = 0x00EE0086,
			SRCAND = 0x008800C6,
			SRCINVERT = 0x00660046,
		}

		public enum VK : int
		{
			F3 = 0x72,
			F4 = 0x73,
		}

		[Flags]
		public enum LocalAllocFlags : uint
		{
			LMEM_FIXED = 0x0000,
			LMEM_ZEROINIT = 0x0040,
			/// <summary>
			/// LPTR gives fixed memory cleared to zero, so the pointer LocalAlloc returns can be
			/// used directly.
			/// </summary>
			LPTR = LMEM_FIXED | LMEM_ZEROINIT,
		}

		/// <summary>
		/// A DC from GetDC is given back with ReleaseDC; a DC from CreateCompatibleDC is freed with
		/// DeleteDC instead.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern IntPtr GetDC(IntPtr hwnd);
		[DllImport("coredll.dll")]
		public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);
		[DllImport("coredll.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("coredll.dll")]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);
		[DllImport("coredll.dll")]
		public static extern bool DeleteDC(IntPtr hdc);
		[DllImport("coredll.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		/// <summary>
		/// Returns the object previously selected, which callers keep so they can put it back, as
		/// Gdi does.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);
		[DllImport("coredll.dll")]
		public static extern IntPtr CreateSolidBrush(int crColor);
		[DllImport("coredll.dll")]
		public static extern int FillRect(IntPtr hdc, ref RECT rect, IntPtr hbrush);
		[DllImport("coredll.dll")]
		public static extern int SetBkColor(IntPtr hdc, int crColor);
		[DllImport("coredll.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, ERop rop);
		[DllImport("coredll.dll")]
		public static extern bool StretchBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int widthSrc, int heightSrc, ERop rop);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SHLoadDIBitmap(string fileName);
		[DllImport("coredll.dll")]
		public static extern IntPtr GetCapture();
		[DllImport("coredll.dll")]
		public static extern bool SetViewportOrgEx(IntPtr hdc, int x, int y, IntPtr oldOrigin);
		/// <summary>
		/// Memory from LocalAlloc is released with LocalFree.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern IntPtr LocalAlloc(LocalAllocFlags flags, uint size);
		[DllImport("coredll.dll")]
		public static extern IntPtr LocalFree(IntPtr hMem);
		[DllImport("coredll.dll")]
		public static extern bool SystemTimeToFileTime(SystemTime systemTime, FileTime fileTime);
		[DllImport("coredll.dll")]
		public static extern bool LocalFileTimeToFileTime(FileTime localFileTime, FileTime fileTime);
		[DllImport("coredll.dll")]
		public static extern bool FileTimeToSystemTime(FileTime fileTime, SystemTime systemTime);
	}
}
