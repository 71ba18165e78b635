using System;
using System.Runtime.InteropServices;

namespace WinCE.Database
{
	/// <summary>
	/// A pointer as the device lays it out in a record: 32 bits.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Pointer
	{
		/// <summary>
		/// Both casts go through int, so the field stays 32 bits whatever the size of IntPtr.
		/// </summary>
		public int Address;

		public static explicit operator Pointer(IntPtr p)
		{
			Pointer pointer;
			pointer.Address = (int)p;
			return pointer;
		}

		public static explicit operator IntPtr(Pointer p)
		{
			return (IntPtr)p.Address;
		}
	}
}
