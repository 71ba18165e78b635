/*
 * Presents the Contacts Database as records with named string fields. ContactsDb opens the
 * database sorted by FileAs with change notifications, and sets its property list to
 * ContactDb.PropIds so that each cursor move reads the contact fields. ContactDb then copies those
 * values from the DatabaseCE's current record when it is built. DbCeItem fetches further
 * properties later by swapping the database's property list for one read and then restoring it.
 */
using System;
using System.Collections.Specialized;

namespace WinCE.Database
{
	public class DbCeItem
	{
		private IntPtr				m_oid;
		private HybridDictionary	m_props;
		
		public DbCeItem(IntPtr oid)
		{
			m_oid = oid;
		}
		/// <summary>
		/// Swaps in propIds, and the PropIds setter clears the cached record id, so FindRecord
		/// seeks again and reads only these properties. Values are keyed by CePropId, and
		/// HybridDictionary.Add rejects a key already present, so each id can be loaded once. The
		/// old list is restored whether or not the record was found.
		/// </summary>
		public bool LoadExtraProperties(DatabaseCE db, params CePropId[] propIds)
		{
			CePropId [] oldIds = db.PropIds;
			db.PropIds = propIds;
			bool res = db.FindRecord(m_oid);
			if (res)
			{
				if (m_props == null)
					m_props = new HybridDictionary(propIds.Length);
				for (int i = 0; i < propIds.Length; i++)
					m_props.Add(propIds[i], db[propIds[i]]);
			}
			db.PropIds = oldIds;
			
			return res;
		}
		public bool	ExtraPropertiesLoaded
		{
			get
			{
				return m_props != null;
			}
		}
		public IntPtr Oid
		{
			get
			{
				return m_oid;
			}
		}
		/// <summary>
		/// Serves only properties fetched by LoadExtraProperties; before any load it throws, and an
		/// id that was never loaded returns null.
		/// </summary>
		public object this[CePropId propid]
		{
			get
			{
				if (m_props == null)
					throw new ArgumentOutOfRangeException();
				return m_props[propid];
			}
		}
	}

	public class ContactDb : DbCeItem
	{
		/// <summary>
		/// The order matches m_propids and therefore m_props, so GetProp uses the enum value as an
		/// array index.
		/// </summary>
		private enum EProp { FileAs = 0, WorkPhone, WorkPhone2, CellPhone, CarPhone, RadioPhone, HomePhone, HomePhone2, Email1, Email2, Email3 }
		static private CePropId	m_fileAs;
		static private CePropId	m_workPhone;
		static private CePropId	m_workPhone2;
		static private CePropId	m_cellPhone;
		static private CePropId	m_carPhone;
		static private CePropId	m_radioPhone;
		static private CePropId	m_homePhone;
		static private CePropId	m_homePhone2;
		static private CePropId	m_email1;
		static private CePropId	m_email2;
		static private CePropId	m_email3;
		static private CePropId	m_ringtoneId;
		
		static private CePropId[] m_propids;
		
		private string[]	m_props;
		private string		m_ringtone;
		
		private DatabaseCE	m_db;

		// the Contacts Database's property ids (all strings)
		static ContactDb()
		{
			m_fileAs		= new CePropId(EPropType.LPWSTR, 0x4013);
			m_workPhone		= new CePropId(EPropType.LPWSTR, 0x3A08);
			m_workPhone2	= new CePropId(EPropType.LPWSTR, 0x3A1B);
			m_cellPhone		= new CePropId(EPropType.LPWSTR, 0x3A1C);
			m_carPhone		= new CePropId(EPropType.LPWSTR, 0x3A1E);
			m_radioPhone	= new CePropId(EPropType.LPWSTR, 0x3A1D);
			m_homePhone		= new CePropId(EPropType.LPWSTR, 0x3A09);
			m_homePhone2	= new CePropId(EPropType.LPWSTR, 0x3A2F);
			m_email1		= new CePropId(EPropType.LPWSTR, 0x4083);
			m_email2		= new CePropId(EPropType.LPWSTR, 0x4093);
			m_email3		= new CePropId(EPropType.LPWSTR, 0x40A3);
			m_ringtoneId	= new CePropId(EPropType.LPWSTR, 0x4133);
			m_propids = new CePropId[] { m_fileAs, m_workPhone, m_workPhone2, m_cellPhone, m_carPhone, m_radioPhone,
				m_homePhone, m_homePhone2, m_email1, m_email2, m_email3 };
		}

		/// <summary>
		/// Reads db's current record, so the cursor must already be on oid with ContactDb.PropIds
		/// as the property list. The strings are a snapshot, and a field the record lacks is stored
		/// as null.
		/// </summary>
		public ContactDb(DatabaseCE db, IntPtr oid) : base(oid)
		{
			m_db = db;
			
			m_props = new string[m_propids.Length];
			for (int i = 0; i < m_propids.Length; i++)
				m_props[i]	= GetField(m_propids[i], db);
		}
		static public CePropId[] PropIds
		{
			get { return m_propids; }
		}
		public string CarPhone
		{
			get { return GetProp(EProp.CarPhone); }
		}
		public string CellPhone
		{
			get { return GetProp(EProp.CellPhone); }
		}
		public string FileAs
		{
			get { return GetProp(EProp.FileAs); }
		}
		public string Email1
		{
			get { return GetProp(EProp.Email1); }
		}
		public string Email2
		{
			get { return GetProp(EProp.Email2); }
		}
		public string Email3
		{
			get { return GetProp(EProp.Email3); }
		}
		public string HomePhone
		{
			get { return GetProp(EProp.HomePhone); }
		}
		public string HomePhone2
		{
			get { return GetProp(EProp.HomePhone2); }
		}
		public string RadioPhone
		{
			get { return GetProp(EProp.RadioPhone); }
		}
		public string RingTone
		{
			// The first get loads the ring tone once. The setter writes straight to the database
			// and leaves that loaded value unchanged, so a later get still returns the old value.
			get
			{
				if (!ExtraPropertiesLoaded)
					LoadExtraProperties(m_db, m_ringtoneId);
				return (string)this[m_ringtoneId];
			}
			set
			{
				m_db.WriteProperty(Oid, m_ringtoneId, value);
			}
		}
		public string WorkPhone
		{
			get { return GetProp(EProp.WorkPhone); }
		}
		public string WorkPhone2
		{
			get { return GetProp(EProp.WorkPhone2); }
		}
		
		private string GetProp(EProp prop)
		{
			return m_props[(int)prop];
		}
		private string GetField(CePropId id, DatabaseCE db)
		{
			return (string)db[id];
		}
	}
	
	public class ContactsDb
	{
		DatabaseCE	m_db;
		
		static private CePropId	m_fileAs;
		static private CePropId	m_workPhone;
		static private CePropId	m_cellPhone;
		static private CePropId	m_homePhone;
		static private CePropId	m_email1;
		static private CePropId	m_email2;
		static private CePropId m_email3;
		
		public event DbMessageEventHandler ContactChanged;

		static ContactsDb()
		{
			CePropId[] ids = ContactDb.PropIds;	// in the order of ContactDb.EProp
			m_fileAs	= ids[0];
			m_workPhone	= ids[1];
			m_cellPhone	= ids[3];
			m_homePhone	= ids[6];
			m_email1	= ids[8];
			m_email2	= ids[9];
			m_email3	= ids[10];
		}
		
		public ContactsDb()
		{
			// With autoincrement, DatabaseCE.MoveNext reads the next record instead of seeking.
			// The FileAs sort order is what FileAsGreaterOrEqual's binary search relies on.
			m_db = new DatabaseCE("Contacts Database", true, m_fileAs, true);
			m_db.PropIds = ContactDb.PropIds;
			m_db.DbChanged += new DbMessageEventHandler(m_db_DbChanged);
		}
		~ContactsDb()
		{
			Dispose();
		}
		/// <summary>
		/// A second call finds m_db null and does nothing, and finalization is suppressed only
		/// after the handle is released.
		/// </summary>
		public void Dispose()
		{
			if (m_db != null)
			{
				m_db.Dispose();
				m_db = null;
				GC.SuppressFinalize(this);
			}
		}
		/// <summary>
		/// Binary search with case-insensitive comparison. It returns the index of an equal name,
		/// otherwise the smallest index sorting after target, or -1. For Adams, Baker, Clark and
		/// target Bell: middle 1 (Baker) is less, so left becomes 2; middle 2 (Clark) is greater,
		/// so result is 2 and right becomes 1, ending the loop. The cursor stays on the last record
		/// probed.
		/// </summary>
		public int FileAsGreaterOrEqual(string target)
		{
			int leftIndex  = 0;
			int rightIndex = Count - 1;
			int middleIndex = 0;
			int result = -1;

			if (Count == 0)
				return -1;
			while (leftIndex <= rightIndex)
			{
				middleIndex = (leftIndex + rightIndex) >> 1;
				
				m_db.MoveTo(middleIndex);
				string name = (string)m_db[m_fileAs];
				int compare = string.Compare(name, target, true);
				
				if (compare == 0)
					return middleIndex;
				else if (compare > 0)
				{
					result = middleIndex;
					rightIndex = middleIndex - 1;
				}
				else
					leftIndex = middleIndex + 1;
			}
			return result;
		}
		public ContactDb MoveNext()
		{
			if (m_db.MoveNext())
				return new ContactDb(m_db, m_db.RecordId);
			return null;
		}
		public bool RecordExists(IntPtr oid)
		{
			return m_db.FindRecord(oid);
		}
		public ContactDb this[int index]
		{
			get
			{
				m_db.MoveTo(index);
				return new ContactDb(m_db, m_db.RecordId);
			}
		}
		public ContactDb this[IntPtr oid]
		{
			get
			{
				if (!m_db.FindRecord(oid))
					return null;		// no such contact: not the one the cursor was on
				return new ContactDb(m_db, m_db.RecordId);
			}
		}
		/// <summary>
		/// Gives 0 after Dispose; otherwise it takes the record count from the database info.
		/// </summary>
		public int Count
		{
			get
			{
				if (m_db == null)
					return 0;
				return m_db.GetDbInfo().NumRecords;
			}
		}
		
		void m_db_DbChanged(object sender, DbMessageEventArgs e)
		{
			if (ContactChanged != null)
				ContactChanged(this, e);
		}
	}
}
