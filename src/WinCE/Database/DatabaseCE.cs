/*
 * Holds one open Windows CE database handle, a cursor and the property values of the current
 * record. Every seek, whether by position, object id or value, ends in ProcessSeekResult, which
 * stores the index and calls Read to fetch the properties listed in PropIds into m_props. The
 * indexers look values up there. m_oid caches the current record id so FindRecord can skip a seek,
 * and both a PropIds change and a change notification clear it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WinCE.Database
{
	public class DatabaseCE : IDisposable
	{
		[DllImport("coredll.dll")]
		static extern public bool CloseHandle(IntPtr handle);
		[DllImport("coredll.dll")]
		static extern public IntPtr CeFindFirstDatabaseEx(ref CEGUID pguid, uint dwClassID);
		[DllImport("coredll.dll")]
		static extern public IntPtr CeFindFirstDatabaseEx(object pguid, uint dwClassID);
		[DllImport("coredll.dll")]
		static extern public IntPtr CeFindNextDatabaseEx(IntPtr hEnum, ref CEGUID pceguid);
		[DllImport("coredll.dll")]
		static extern public bool CeOidGetInfo(IntPtr propid, byte[] poidinfo);
		[DllImport("coredll.dll", SetLastError = true)]
		static extern private IntPtr CeOpenDatabaseEx(ref CEGUID guid, ref IntPtr oid, string szName, IntPtr propid, int flags, CENOTIFYREQUEST request);
		[DllImport("coredll.dll", SetLastError = true)]
		static extern private IntPtr CeOpenDatabaseEx(ref CEGUID guid, ref IntPtr oid, string szName, CePropId propid, int flags, CENOTIFYREQUEST request);
		[DllImport("coredll.dll", SetLastError = true)]
		static extern private IntPtr CeSeekDatabase(IntPtr hDatabase, ESeekType seekType, int dwValue, out int dwIndex);
		[DllImport("coredll.dll", SetLastError = true)]
		static extern private IntPtr CeSeekDatabase(IntPtr hDatabase, ESeekType seekType, CePropVal dwValue, out int dwIndex);
		[DllImport("coredll.dll")]
		static extern private IntPtr CeReadRecordPropsEx(IntPtr hDbase, int dwFlags, ref int lpcPropID, CePropId[] rgPropID, ref IntPtr lplpBuffer, ref int lpcbBuffer, IntPtr hHeap);
		[DllImport("coredll.dll", SetLastError = true)]
		static extern private IntPtr CeWriteRecordProps(IntPtr hDbase, IntPtr oid, int numProps, CePropVal propVal);
		[DllImport("coredll")]
		static public extern IntPtr LocalAlloc(int flags, int size);
		[DllImport("coredll.dll")]
		static extern private IntPtr LocalFree(IntPtr hMem);
		
		static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
		IntPtr		m_dbOid = IntPtr.Zero;
		IntPtr		m_db = IntPtr.Zero;
		IntPtr		m_oid;
		/// <summary>
		/// -1 means the position is unknown, so MoveTo then seeks from the beginning.
		/// </summary>
		int			m_index = -1;
		/// <summary>
		/// Native buffer returned by CeReadRecordPropsEx; it is freed before each read and in
		/// Dispose.
		/// </summary>
		IntPtr		m_pBuffer = IntPtr.Zero;
		bool		m_autoIncrement = false;
		CeDbProperty[] m_props;
		CePropId[]	m_propIds;
		int 		CEDB_ALLOWREALLOC = 0x00000001; 
		DbMessages	m_messages;
		CENOTIFYREQUEST	m_request;
		
		public event DbMessageEventHandler DbChanged;
		
		private DatabaseCE()
		{
		}
		~DatabaseCE()
		{
			Dispose();
		}
		public DatabaseCE(string dbName)
		{
			DoOpen(dbName, false, null, false);
		}
		public DatabaseCE(string dbName, bool autoIncrement)
		{
			DoOpen(dbName, autoIncrement, null, false);
		}
		public DatabaseCE(string dbName, bool autoIncrement, CePropId sortId, bool notify)
		{
			DoOpen(dbName, autoIncrement, sortId, notify);
		}
		public DatabaseCE(string dbName, CePropId sortId, bool notify)
		{
			DoOpen(dbName, false, sortId, notify);
		}
		/// <summary>
		/// With notify, the DbMessages window is created first so its handle can go into the
		/// request. m_request is kept so the same object later reaches CeFreeNotification. A
		/// CePropId sortId picks the overload that passes the sort property; anything else passes
		/// zero.
		/// </summary>
		private void DoOpen(string dbName, bool autoIncrement, object sortId, bool notify)
		{
			m_autoIncrement = autoIncrement;
			CEGUID guid = new CEGUID();
			int autoInc = autoIncrement ? 1 : 0;
			m_request = null;
			if (notify == true)
			{
				m_request = new CENOTIFYREQUEST();
				
				m_messages = new DbMessages(m_request);
				m_messages.DbChanged += new DbMessageEventHandler(m_messages_DbChanged);
				
				m_request.dwSize = Marshal.SizeOf(typeof(CENOTIFYREQUEST));
				m_request.hwnd = m_messages.Hwnd;
				m_request.dwFlags = 1;
				m_request.hHeap = IntPtr.Zero;
				m_request.dwParam = 0x2;
			}
			if (sortId is CePropId)
				m_db = CeOpenDatabaseEx(ref guid, ref m_dbOid, dbName, (CePropId)sortId, autoInc, m_request);
			else
				m_db = CeOpenDatabaseEx(ref guid, ref m_dbOid, dbName, IntPtr.Zero, autoInc, m_request);
		}

		/// <summary>
		/// Each handle is zeroed after release, so repeated calls, including the finalizer's,
		/// release nothing twice.
		/// </summary>
		public void Dispose()
		{
			if (m_db != IntPtr.Zero)
			{
				CloseHandle(m_db);
				m_db = IntPtr.Zero;
			}
			if (m_pBuffer != IntPtr.Zero)
			{
				LocalFree(m_pBuffer);
				m_pBuffer = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
		public bool FindFirstEqual(CePropVal val)
		{
			return SeekValue(ESeekType.ValueFirstEqual, val);
		}
		public bool FindNextEqual(CePropVal val)
		{
			return SeekValue(ESeekType.ValueNextEqual, val);
		}
		public bool FindGreater(CePropVal val)
		{
			return SeekValue(ESeekType.ValueGreater, val);
		}
		/// <summary>
		/// Returns true without seeking when oid is already the cached record, reusing the values
		/// in m_props.
		/// </summary>
		public bool FindRecord(IntPtr oid)
		{
			if (m_oid == oid)
				return true;
			int index;
			IntPtr retOid = CeSeekDatabase(m_db, ESeekType.CEOID, (int)oid, out index);
			return ProcessSeekResult(retOid, index);
		}
		public int Index
		{
			get { return m_index; }
		}
		public bool MoveFirst()
		{
			return DoMove(ESeekType.Beginning, 0);
		}
		/// <summary>
		/// With autoincrement, Read alone moves to the next record and bumps m_index; otherwise the
		/// cursor seeks one step forward from the current record.
		/// </summary>
		public bool MoveNext()
		{
			if (m_autoIncrement)
				return Read();
			else
				return DoMove(ESeekType.Current, 1);
		}
		/// <summary>
		/// When the position is known and the target lies ahead, it seeks relative to the current
		/// record. From m_index 3, index 5 moves Current by 2, while index 2 moves Beginning by 2.
		/// </summary>
		public bool MoveTo(int index)
		{
			if (m_index >= 0 && index >= m_index)
				return DoMove(ESeekType.Current, index - m_index);
			return DoMove(ESeekType.Beginning, index);
		}
		public CePropId[] PropIds
		{
			get { return m_propIds; }
			set
			{
				m_propIds = value;
				m_oid = IntPtr.Zero;
			}
		}
		public IntPtr RecordId
		{
			get { return m_oid; }
		}
		void m_messages_DbChanged(object sender, DbMessageEventArgs e)
		{
			m_oid = IntPtr.Zero;
			if (DbChanged != null)
				DbChanged(this, e);
		}
		/// <summary>
		/// The value is copied into LocalAlloc memory, and that address, cast to int, is passed as
		/// the seek value. The memory is freed once the seek returns.
		/// </summary>
		bool SeekValue(ESeekType seekType, CePropVal val)
		{
			int index;
			IntPtr ptr = DatabaseCE.LocalAlloc((int)Win32.LocalAllocFlags.LPTR, Marshal.SizeOf(val));
			Marshal.StructureToPtr(val, ptr, false);
			IntPtr retOid = CeSeekDatabase(m_db, seekType, (int)ptr, out index);
			LocalFree(ptr);
			return ProcessSeekResult(retOid, index);
		}
		bool DoMove(ESeekType seekType, int distance)
		{
			int index;
			IntPtr retOid = CeSeekDatabase(m_db, seekType, distance, out index);
			return ProcessSeekResult(retOid, index);
		}
		/// <summary>
		/// A zero object id means the seek found nothing: the position becomes unknown, and m_props
		/// keeps the previous record's values.
		/// </summary>
		bool ProcessSeekResult(IntPtr oid, int index)
		{
			if (oid == IntPtr.Zero)
			{
				m_index = -1;
				return false;
			}
			else
			{
				m_index = index;
				return Read();
			}
		}
		public int Count
		{
			get
			{
				if (m_props != null)
					return m_props.Length;
				return 0;
			}
		}
		/// <summary>
		/// Matches on the id alone, ignoring the type, and returns null for an id not in the last
		/// read. A successful read must come first, since m_props starts null.
		/// </summary>
		public object this[CePropId propId]
		{
			get
			{
				for (int i = 0; i < m_props.Length; i++)
					if (m_props[i].id.ID == propId.ID)
						return m_props[i].val;
				return null;
			}
		}
		public object this[int index]
		{
			get { return m_props[index]; }
		}
		public CeDbInfo GetDbInfo()
		{
			if (m_dbOid == IntPtr.Zero)
				return null;
			return GetDbInfo(m_dbOid);
		}
		/// <summary>
		/// Reads fixed offsets of the 156-byte buffer: the name as 64 bytes of UTF-16 from offset 8
		/// with trailing NULs trimmed, then the type, record count, sort count and size at offsets
		/// 72, 76, 78 and 80. Returns null if the call fails.
		/// </summary>
		public CeDbInfo GetDbInfo(IntPtr oid)
		{
			byte[] buffer = new byte[156];
			bool res = CeOidGetInfo(oid, buffer);
			
			if (!res)
				return null;
			
			CeDbInfo dbInfo = new CeDbInfo();
			dbInfo.Name = System.Text.Encoding.Unicode.GetString(buffer, 8, 64).TrimEnd(new char[] { '\0' });
			dbInfo.DbType = BitConverter.ToInt32(buffer, 72);
			dbInfo.NumRecords = BitConverter.ToInt16(buffer, 76);
			dbInfo.NumSorts = BitConverter.ToInt16(buffer, 78);
			dbInfo.Size = BitConverter.ToInt32(buffer, 80);
			
			return dbInfo;
		}
		public CeDbProperty GetProperty(CePropId propId)
		{
			for (int i = 0; i < m_props.Length; i++)
				if (m_props[i].id.ID == propId.ID)
					return m_props[i];
			return null;
		}
		public int NumRecords
		{
			get
			{
				CeDbInfo info = GetDbInfo();
				return info.NumRecords;
			}
		}
		public void WriteProperty(IntPtr oid, CePropId propId, IntPtr pData, int length)
		{
			CePropVal val = new CePropVal(propId, pData, length);
			IntPtr ret = CeWriteRecordProps(m_db, oid, 1, val);

			if (ret == IntPtr.Zero)
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
		public void WriteProperty(IntPtr oid, CePropId propId, int val)
		{
			IntPtr ret = CeWriteRecordProps(m_db, oid, 1, new CePropVal(propId, val));
			if (ret == IntPtr.Zero)
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
		/// <summary>
		/// Appends a NUL and allocates two bytes per character, so "Ring" becomes 5 chars and 10
		/// bytes. The last error is read before LocalFree so the free cannot overwrite it.
		/// </summary>
		public void WriteProperty(IntPtr oid, CePropId propId, string val)
		{
			char[] str = (val + "\0").ToCharArray();
			
			IntPtr ptr = Win32.LocalAlloc(Win32.LocalAllocFlags.LPTR, Convert.ToUInt32(2 * str.Length));
			Marshal.Copy(str, 0, ptr, str.Length);
			
			CePropVal pval = new CePropVal(propId, (int)ptr);
			IntPtr ret = CeWriteRecordProps(m_db, oid, 1, pval);
			int error = Marshal.GetLastWin32Error();
			Win32.LocalFree(ptr);

			if (ret == IntPtr.Zero)
				throw new Win32Exception(error);
		}
		/// <summary>
		/// With CEDB_ALLOWREALLOC the call allocates the buffer itself, and returns its address in
		/// m_pBuffer and the property count in num. The buffer is then read as num consecutive
		/// CePropVal entries, and entries flagged NotFound become null.
		/// </summary>
		bool Read()
		{
			int num = 0;
			int buflen = 0;
			
			if (m_pBuffer != IntPtr.Zero)
			{
				LocalFree(m_pBuffer);
				m_pBuffer = IntPtr.Zero;
			}
			if (m_propIds != null)
				num = m_propIds.Length;
			m_oid = DatabaseCE.CeReadRecordPropsEx(m_db, CEDB_ALLOWREALLOC, ref num, m_propIds, ref m_pBuffer, ref buflen, IntPtr.Zero);
			if (m_oid == IntPtr.Zero)
				return false;
			if (m_autoIncrement)
				m_index++;
			m_props = new CeDbProperty[num];
			CePropVal val = new CePropVal();
			for (int i = 0; i < num; i++)
			{
				IntPtr ptr = (IntPtr)((int)m_pBuffer + (i * Marshal.SizeOf(typeof(CePropVal))));
				Marshal.PtrToStructure(ptr, val);
				CeDbProperty prop = new CeDbProperty();
				prop.id = val.propid;
				prop.val = (val.wFlags & EPropFlag.NotFound) != 0 ? null : val.Value;		// the record lacks it
				m_props[i] = prop;
			}
			return true;
		}
	}
}
