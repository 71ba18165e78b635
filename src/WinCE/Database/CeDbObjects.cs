/*
 * Managed mirrors of the native Windows CE database structures, with helpers that pack and unpack
 * property values. A CePropVal carries a CePropId (type and numeric id) and a two-int union. The
 * constructors choose how a value is split across the two ints, and Value reverses that split
 * according to the id's type. DatabaseCE reads arrays of CePropVal out of native buffers and keeps
 * the decoded results as CeDbProperty pairs. CEGUID, CENOTIFYREQUEST and CENOTIFICATION are passed
 * to or received from the open and notification calls.
 */
using System;
using System.Runtime.InteropServices;

namespace WinCE.Database
{
	public class CeDbProperty
	{
		public CePropId	id;
		public object	val;
	}
	[StructLayout(LayoutKind.Sequential)]
	public class CEBLOB
	{
		public int		dwCount;
		public Pointer	lpBlob;
		public CEBLOB(int count, IntPtr pBlob)
		{
			dwCount = count;
			lpBlob = (Pointer)pBlob;
		}
	}
	[StructLayout(LayoutKind.Sequential)]
	public struct CEGUID
	{
		public uint Data1;
		public uint Data2;
		public uint Data3;
		public uint Data4;
		
		/// <summary>
		/// Sets every bit of all four words, which differs from the all-zero value a new CEGUID
		/// holds.
		/// </summary>
		public void SetInvalid()
		{
			Data1 = uint.MaxValue;
			Data2 = uint.MaxValue;
			Data3 = uint.MaxValue;
			Data4 = uint.MaxValue;
		}
	}
	[StructLayout(LayoutKind.Sequential)]
	public class CENOTIFYREQUEST
	{
		public int		dwSize;
		public IntPtr	hwnd;
		public int		dwFlags;
		public IntPtr	hHeap;
		public int		dwParam;
	}
	[StructLayout(LayoutKind.Sequential)]
	public class CENOTIFICATION
	{
		public int		dwSize;
		public int		dwParam;
		public uint		uType;
		public CEGUID	guid;
		public IntPtr	oid;
		public IntPtr	oidParent;
	}
	[StructLayout(LayoutKind.Sequential)]
	public class CePropVal
	{
		public CePropId		propid;
		public short		wLenData;
		public EPropFlag	wFlags;
		/// <summary>
		/// Two ints of storage: dw1 holds the low half, a pointer or a length, and dw2 the high
		/// half or a blob pointer, as the constructors below decide.
		/// </summary>
		CEVALUNION			val;
	
		[DllImport("coredll.dll")]
		static extern bool FileTimeToLocalFileTime(FileTime fileTime, FileTime localFileTime);
		[DllImport("coredll.dll")]
		static extern bool FileTimeToSystemTime(FileTime fileTime, SystemTime systemTime);
		[DllImport("coredll.dll")]
		static extern bool LocalFileTimeToFileTime(FileTime localFileTime, FileTime fileTime);
		[DllImport("coredll.dll")]
		static public extern bool SystemTimeToFileTime(SystemTime systemTime, FileTime fileTime);
		[DllImport("coredll.dll")]
		static extern int GetTimeZoneInformation(byte[] info);
		
		public CePropVal()
		{
		}
		public CePropVal(CePropId propid, int dw1, int dw2)
		{
			this.propid	 = propid;
			this.val.dw1 = dw1;
			this.val.dw2 = dw2;
		}
		public CePropVal(CePropId propid, int dw1)
		{
			this.propid	 = propid;
			this.val.dw1 = dw1;
			this.val.dw2 = 0;
		}
		/// <summary>
		/// For a BLOB the length goes in dw1 and the address in dw2, while any other type, such as
		/// LPWSTR, keeps only the address in dw1. The pointer is cast to int, so it must fit in 32
		/// bits.
		/// </summary>
		public CePropVal(CePropId propid, IntPtr pData, int length)
		{
			this.propid = propid;
			if (propid.Type == EPropType.BLOB)
			{
				this.val.dw1 = length;
				this.val.dw2 = (int)pData;
			}
			else
			{
				this.val.dw1 = (int)pData;
				this.val.dw2 = 0;
			}
		}
		/// <summary>
		/// Converts date with TimeZoneInformation.FromLocalTime and splits the result into
		/// SystemTime fields. The native call then builds the 64-bit FILETIME, whose low and high
		/// halves become dw1 and dw2.
		/// </summary>
		public CePropVal(CePropId propid, DateTime date)
		{
			this.propid = propid;
			
			DateTime localDate = TimeZoneInformation.FromLocalTime(date);
			
			SystemTime systemTime = new SystemTime();
			systemTime.wYear = (short)localDate.Year;
			systemTime.wMonth = (short)localDate.Month;
			systemTime.wDay = (short)localDate.Day;
			systemTime.wHour = (short)localDate.Hour;
			systemTime.wMinute = (short)localDate.Minute;
			systemTime.wSecond = (short)localDate.Second;
			systemTime.wMilliseconds = (short)localDate.Millisecond;
		
			FileTime fileTime = new FileTime();
			SystemTimeToFileTime(systemTime, fileTime);
			
			this.val.dw1 = (int)fileTime.lowDateTime;
			this.val.dw2 = (int)fileTime.highDateTime;
		}
		public object Value
		{
			get
			{
				switch (propid.Type)
				{
					case EPropType.I2:
						return (short)val.dw1;
					case EPropType.UI2:
						return (ushort)val.dw1;
					case EPropType.I4:
						return val.dw1;
					case EPropType.UI4:
						return (uint)val.dw1;
					case EPropType.BOOL:
						return val.dw1 != 0;
					case EPropType.R8:
						// Rebuilds the 64-bit pattern with dw2 as the high half; casting dw1 to
						// uint stops its sign bit from spreading into the high half. For example
						// dw2 = 0x3FF00000 with dw1 = 0 gives the bit pattern of 1.0.
						return BitConverter.Int64BitsToDouble(((long)val.dw2 << 32) | (uint)val.dw1);
					case EPropType.FILETIME:
						return new FileTime((uint)val.dw1, (uint)val.dw2).GetDate();
					case EPropType.LPWSTR:
						return Marshal.PtrToStringUni((IntPtr)val.dw1);
					case EPropType.BLOB:
						// Copies dw1 bytes from the address in dw2 into a new managed array, so
						// the result stays usable after the native buffer is freed.
						byte[] blob = new byte[val.dw1];
						Marshal.Copy((IntPtr)val.dw2, blob, 0, val.dw1);
						return blob;
				}
				// Types not listed above, including an unset type, decode to null.
				return null;
			}
		}
	}
	public struct CePropId
	{
		public CePropId(EPropType type, short id)
		{
			m_id = id;
			m_type = type;
			
		}
		
		public short ID
		{
			get { return m_id; }
			set { m_id = value; }
		}
		
		public EPropType Type
		{
			get { return m_type; }
			set { m_type = value; }
		}
		
		private EPropType	m_type;
		private short		m_id;
	}
	public class CeDbInfo
	{
		public string	Name;
		public int		DbType;
		public short	NumRecords;
		public short	NumSorts;
		public int		Size;
	}
}
