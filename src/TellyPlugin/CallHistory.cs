/*
 * Holds the phone call history as three item lists (missed, outgoing, incoming) gathered in one
 * ItemCollection. CallHistories reads every record from a CallLog, files each by call type into
 * one list, and stores them as CallHistoryEntry children of CallHistoryList items. Refresh runs at
 * construction and on AddNewCallEntry: it creates the lists once and afterwards clears and refills
 * them from the log. Every entry shares one CallHistoryTimeMode object, so a change to ShowTime
 * reaches all of them.
 */
using System;
using TapiLib;

using JalbeVan;

namespace TellyPlugin
{
	public class CallHistoryTimeMode
	{
		public CallHistoryTimeMode(bool showtime)
		{
			ShowTime = showtime;
		}
		
		public bool ShowTime = false;
	}

	public class CallHistoryEntry:Item
	{
		string m_phoneNumber;	
		string m_time;
		CallHistoryTimeMode m_chtm;

		public CallHistoryEntry(string name, string number, string time, CallHistoryTimeMode chtm):base(name)
		{	
			m_chtm = chtm;

			// A null number or name is shown as "Unknown".
			if (number == null)
				number = "Unknown";
			if (this.Name == null)
				this.Name = "Unknown";
			m_phoneNumber = number;
			m_time = time;
		}

		public CallHistoryTimeMode CallHistoryTimeMode
		{
			get
			{
				return m_chtm;
			}
		}

		public string Number
		{
			get
			{
				return m_phoneNumber;
			}
		}

		public string Time
		{
			get
			{
				return m_time;
			}
		}
		
		public override int ItemHeight(int rendertype, ITheme theme)
		{
			ThemeElement te = theme.ThemeElement(rendertype);
			// The theme element for the render type must be a CallHistoryItemThemeElement, or the
			// cast throws.
			return ((CallHistoryItemThemeElement)te).ItemHeight(this);			
		}

		public override Types Type 
		{
			get {return (Types) TellyTypes.CallHistoryEntry ;}
		}

	}

	public class CallHistoryList:Item
	{
		ItemCollection m_entries;

		public CallHistoryList(string name, ItemCollection parent):base(name)
		{
			// The entry list's parent is the collection holding all history lists.
			m_entries = new ItemCollection((int)Types.RegularList, "CallHistoryList: " + name, parent);
			Children = m_entries;
			ItemPressAndHoldAction = ItemPressAndHoldAction.SignalTap;
		}

		public ItemCollection Data
		{
			get
			{
				return m_entries;
			}
		}

		public CallHistoryEntry Entry(int index)
		{
			return (CallHistoryEntry)m_entries[index];
		}

	    public void Clear()
		{
			m_entries.Clear();
		}

		public  void DeleteEntryByIndex(int index) 
		{
			m_entries.RemoveAt(index);
		}

		public override JalbeVan.Types  Type 
		{
			get {return (Types) TellyTypes.CallHistoryList ;}
		}
	
		public void AddEntry(string name, string number, string time, CallHistoryTimeMode chtm) 
		{
			CallHistoryEntry entry = new CallHistoryEntry(name, number, time, chtm);
			m_entries.Add(entry);
		}


		public void AddEntryToStart(string name, string number, string time, CallHistoryTimeMode chtm) 
		{
			CallHistoryEntry entry = new CallHistoryEntry(name, number, time, chtm);
			m_entries.Insert(0, entry); 
		}
 
		public override int ItemHeight(int rendertype, ITheme theme)
		{
			ThemeElement te = theme.ThemeElement(rendertype);
			
			switch(rendertype)
			{
				// The header style uses the header theme element; every other style is treated as
				// an item element.
				case (int) TellyRenderStyles.CallHistoryHeader:
				return ((CallHistoryHeaderThemeElement)te).ItemHeight(this);	
			}

			return ((CallHistoryItemThemeElement)te).ItemHeight(this);	
		}
	}

	public class CallHistories
	{
		ItemCollection m_lists;
		CallHistoryList m_missedCalls, m_outgoingCalls, m_incomingCalls;

		CallHistoryTimeMode m_chtm;
		
		public CallHistories() 
		{
			m_chtm = new CallHistoryTimeMode(true);

			m_lists = new ItemCollection(0, "Call History Lists", null);
			Refresh();
		}

		public CallHistoryTimeMode CallHistoryTimeMode
		{
			get
			{
				return m_chtm;
			}
		}

		void Refresh() 
		{
			// The lists are created and added only on the first call, giving index order 0 missed,
			// 1 outgoing, 2 incoming. Later calls clear them in place, so references already
			// handed out stay valid.
			if (m_missedCalls == null)
			{
				m_missedCalls = new CallHistoryList("Missed Calls", m_lists);
				m_lists.Add(m_missedCalls);
			}
			else 
				m_missedCalls.Clear();

			if (m_outgoingCalls == null)
			{
				m_outgoingCalls = new CallHistoryList("Outgoing", m_lists);
				m_lists.Add(m_outgoingCalls);
			}
			else 
				m_outgoingCalls.Clear();

			if (m_incomingCalls == null)
			{
				m_incomingCalls = new CallHistoryList("Incoming", m_lists);
				m_lists.Add(m_incomingCalls);
			}
			else 
				m_incomingCalls.Clear();

			FillLists();
		}

		void AddEntryToList(CallLogEntry cle, bool atend)
		{
			if (cle != null) 
			{
				CallHistoryList list;
				
				// Get temporaries for our two elements
				string strTime = cle.Start.ToShortTimeString();
				string strDate = cle.Start.ToShortDateString();
				// Time and date are joined by a null character, so one string carries both parts.
				string strText = strTime +"\0" + strDate;

				switch(cle.iom)
				{
					case (ECallType)TapiLib.ECallType.Missed:
					list = m_missedCalls;
					break;

					// Incoming calls and any other call type go to the incoming list.
					case (ECallType)TapiLib.ECallType.Incoming:
					default:
					list = m_incomingCalls;
					break;

					case (ECallType)TapiLib.ECallType.Outgoing:
					list = m_outgoingCalls;
					break;
				}

				// true appends and keeps the log's order; false puts the entry first.
				if (atend)
					list.AddEntry(cle.Name, cle.Number, strText, m_chtm);
				else 
					list.AddEntryToStart(cle.Name, cle.Number, strText, m_chtm);
				
				// The log entry is disposed once it has been copied, so only its strings are kept.
				cle.Dispose();
			}
		}


		void FillLists() 
		{
			// Get CallLog Entry Objects
			CallLog cl = new CallLog();
			CallLogEntry  cle = null;
			// The loop stops after GetNext returns null; AddEntryToList ignores that final null.
			do
			{
				cle = cl.GetNext(); 
				AddEntryToList(cle, true);
			}
			while (cle != null);
			cl.Dispose();
		}

		public void AddNewCallEntry()
		{
			// Rereads the whole log rather than adding a single entry.
			Refresh();
		}

		public ItemCollection Data
		{
			get
			{
				return m_lists;
			}
		}

		public CallHistoryList CallHistoryListFromIndex(int index)
		{
			// An index at or past the count gives null.
			if (index < m_lists.Count)
				return (CallHistoryList)m_lists[index];
			return null;
		}

		public void DeleteListFromIndex(int index)
		{
			m_lists.RemoveAt(index);
		}
	}
}
