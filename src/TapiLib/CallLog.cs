using System;
using System.Runtime.InteropServices;

namespace TapiLib
{
	/// <summary>
	/// enumerates the call log
	/// </summary>
	public class CallLog : IDisposable
	{
		/// <summary>
		/// handle to the call log
		/// </summary>
		private IntPtr	m_log;

		/// <summary>
		/// open the phone call log
		/// </summary>
		/// <param name="ph">handle of the call log</param>
		/// <returns>0 if success</returns>
		[DllImport("phone")]
		private static extern int PhoneOpenCallLog( out IntPtr ph );

		/// <summary>
		/// close the log
		/// </summary>
		/// <param name="ph">handle of the call log</param>
		/// <returns>should be 0</returns>
		[DllImport("phone")]
		private static extern int PhoneCloseCallLog( IntPtr ph );

		/// <summary>
		/// get an entry
		/// </summary>
		/// <param name="h">call log handle</param>
		/// <param name="pentry">call log entry</param>
		/// <returns>0 if success</returns>
		[DllImport("phone")]
		private static extern int PhoneGetCallLogEntry( IntPtr h, CallLogEntry pentry );

		/// <summary>
		/// constructor of the log
		/// </summary>
		/// <remarks>Opens the call log</remarks>
		public CallLog()
		{
			PhoneOpenCallLog( out m_log );
		}

		/// <summary>
		/// Dispose the handle
		/// </summary>
		public void Dispose()
		{
			// skip if not open
			if( m_log == IntPtr.Zero )
			{
				return;
			}
			PhoneCloseCallLog( m_log );
			// Zeroing the handle makes a second Dispose do nothing.
			m_log = IntPtr.Zero;
		}

		/// <summary>
		/// get the next call log entry
		/// </summary>
		/// <returns>the entry, null if we're at the end</returns>
		public CallLogEntry GetNext()
		{
			if( m_log == IntPtr.Zero )
			{
				return null;
			}
			// A fresh entry per call, since each entry owns its own native strings.
			CallLogEntry entry = new CallLogEntry();
			int res = PhoneGetCallLogEntry( m_log, entry );
			if( res != 0 )
			{
				// Any non-zero result, including reaching the end, closes the log; every later
				// call returns null.
				Dispose();
				return null;
			}

			return entry;
		}
	}

	/// <summary>
	/// one log entry
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class CallLogEntry
	{
		private class FILETIME
		{
			private uint dwLowDateTime;
			private uint dwHighDateTime;
		}
		/// <summary>
		/// size of this structure
		/// </summary>
		public Int32 cbSize;
		/// <summary>
		/// start time
		/// </summary>
		public uint ftStartTime1;
		/// <summary>
		/// Each time is two uint fields in this order, not a nested object, because the sequential
		/// layout must match the native structure field for field.
		/// </summary>
		public uint ftStartTime2;
		/// <summary>
		/// end time
		/// </summary>
		public uint ftEndTime1;
		public uint ftEndTime2;
		/// <summary>
		/// type of call outgoing or incoming
		/// </summary>
		public ECallType iom;
		/// <summary>
		/// flags
		/// </summary>
		public Int32 flags;
		/// <summary>
		/// type of caller ID
		/// </summary>
		public ECallerIdType cidt;
		/// <summary>
		/// These pointers are filled by the native call; Dispose releases them with LocalFree, so
		/// read the string properties before calling it.
		/// </summary>
		private IntPtr pszNumber;
		private IntPtr pszName;
		private IntPtr pszNameType;
		private IntPtr pszNote;

		/// <summary>
		/// release memory
		/// </summary>
		/// <param name="h">handle of memory block</param>
		/// <returns></returns>
		[DllImport("coredll")]
		private static extern IntPtr LocalFree( IntPtr h );

		/// <summary>
		/// constructor sets size of structure
		/// </summary>
		public CallLogEntry()
		{
			// cbSize is the marshaled size of this class, so the native call sees the layout this
			// class declares; adding, removing or reordering fields changes it.
			this.cbSize = Marshal.SizeOf( typeof(CallLogEntry) );
		}

		public void Dispose()
		{
			Free( ref pszNumber );
			Free( ref pszName );
			Free( ref pszNameType );
			Free( ref pszNote );
		}
		/// <summary>
		/// telephone number
		/// </summary>
		public string Number
		{
			get
			{
				return GetString( pszNumber );
			}
		}

		/// <summary>
		/// name
		/// </summary>
		public string Name
		{
			get
			{
				return GetString( pszName );
			}
		}

		/// <summary>
		/// type of name
		/// </summary>
		public string NameType
		{
			get
			{
				return GetString( pszNameType );
			}
		}
		/// <summary>
		/// note
		/// </summary>
		public string Note
		{
			get
			{
				return GetString( pszNote );
			}
		}

		/// <summary>
		/// start time
		/// </summary>
		public DateTime Start
		{
			get
			{
				WinCE.FileTime ft = new WinCE.FileTime( ftStartTime1, ftStartTime2 );
				return ft.GetDate();
			}
		}
		/// <summary>
		/// end time
		/// </summary>
		public DateTime End
		{
			get
			{
				WinCE.FileTime ft = new WinCE.FileTime( ftEndTime1, ftEndTime2 );
				return ft.GetDate();
			}
		}

		private string GetString( IntPtr var )
		{
			if( var == IntPtr.Zero )
			{
				return null;
			}
			// The text is copied into a managed string, which stays valid after Dispose.
			return Marshal.PtrToStringUni( var );
		}

		private void Free( ref IntPtr var )
		{
			if( var != IntPtr.Zero )
			{
				LocalFree( var );
				// Reset so a repeated Dispose never frees the same block twice.
				var = IntPtr.Zero;
			}
		}
	}
}
