/*
 * Opens the call history database with a sort property and notifications, and can rewrite the call
 * type of the first record in that order.
 */
using System;

namespace WinCE.Database
{
	// Map to Call History 
	public class MyCallLog
	{
		private	enum ECallType { Missed = 4, Outgoing1 = 5, Incoming = 6, Outgoing2 = 7 }
		
		static private CePropId	m_startId;
		static private CePropId	m_endId;
		static private CePropId	m_typeId;
		static private CePropId	m_numberId;
		static private CePropId	m_nameId;
		static private CePropId	m_abbrevId;
		
		private DatabaseCE		m_db;
		
		public MyCallLog()
		{
			m_db = new DatabaseCE("clog.db", m_startId, true);
		}
		~MyCallLog()
		{
			Dispose();
		}
		/// <summary>
		/// Writes Incoming (6) to the type property of the record that MoveFirst lands on.
		/// </summary>
		public void UpdateIncoming()
		{
			if (!m_db.MoveFirst())
				return;		// no call to update
			IntPtr oid = m_db.RecordId;
			m_db.WriteProperty(oid, m_typeId, (int)ECallType.Incoming);
		}
		public void Dispose()
		{
			if (m_db != null)
			{
				m_db.Dispose();
				m_db = null;
				GC.SuppressFinalize(this);
			}
		}
	}
}
