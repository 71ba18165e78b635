/*
 * Models speed dial lists: a SpeedDialList holds SpeedDialEntry items, and an entry may have
 * SpeedDialAlternateNumbers children, one per number of its contact. Lists and entries write
 * themselves as lines of text and are rebuilt from a StreamReader in the same order. An entry is
 * tied to a contact by record number and by name. When a list becomes visible with its check flag
 * set, each entry's contact is reloaded, and BuildRecord refreshes the name, number and
 * alternates, searching all contacts by first and last name when the stored name no longer
 * matches. An entry whose contact cannot be found is kept, marked not valid, and written with ? in
 * place of its record number.
 */
using System;
using System.IO;
using System.Windows.Forms;

using JalbeVan;

using WinCE;


using Microsoft.WindowsCE.Forms;

namespace TellyPlugin
{
	/// <summary>
	/// One of the numbers of a speed dial contact, shown below its entry
	/// </summary>
	public class SpeedDialAlternateNumbers:Item
	{
		Contact m_contact;
		/// <summary>
		/// Holds a number type value, not a position: it goes to NumberFromType and is cast to
		/// NumberType.
		/// </summary>
		int m_numberIndex;
		string m_number;

		public SpeedDialAlternateNumbers(Contact c, int index)
		{
			m_contact = c;
			m_numberIndex = index;
			
			Name = c.Name;
			m_number = c.NumberFromType(index, NumberFormats.Plain);
		}

		/// <summary>
		/// Used when loading from a file, where no Contact object exists.
		/// </summary>
		public SpeedDialAlternateNumbers(string name, string number, int index)
		{
			m_numberIndex = index;
			Name = name;
			m_number = number;
		}

		public string NumberType
		{
			get
			{
				return (Contact.NumberTypeString((NumberType)m_numberIndex));
			}
		}

		public string Number
		{
			get
			{
				return m_number;
			}
		}
		public int NumberTypeInt
		{
			get
			{
				return m_numberIndex;
			}
		}

		public override Types Type 
		{
			get {return (Types) TellyTypes.SpeedDialAlternate ;}
		}
	}

	/// <summary>
	/// This is an entry in the telephone speed dial list.
	/// It specifies a contact by name and phone number
	/// </summary>
	public class SpeedDialEntry:Item
	{
		string m_fileAs;
		string m_number;
		int m_numberType;
		Contact m_contact;
		ItemCollection m_parent;

		/// <summary>
		/// False when no contact matched; Write then stores ? in place of the record number.
		/// </summary>
		bool m_valid = true;

		/// <summary>
		/// Created only when the contact has more than one number, or when a file lists alternates.
		/// </summary>
		ItemCollection m_alternateNumbers = null; 

		public SpeedDialEntry(string name, Contact c, ItemCollection parent):base(name)
		{
			m_contact = c;
			m_parent = parent;
			// Starts from the contact's current number type, which BuildRecord then uses to pick
			// the number.
			m_numberType =  (int)c.CurrentNumberType;
			m_valid = true;

			RecordNumber = c.RecordNumber;

			BuildRecord(parent);
		}


		/// <summary>
		/// Reads the layout Write produces: record number or ?, then name, number, type, alternate
		/// count and the alternates.
		/// </summary>
		public SpeedDialEntry(StreamReader sr, ItemCollection parent)
		{
			m_parent = parent;
			RecordNumber = -1;

			string rec = sr.ReadLine();
			// A ? line marks an entry whose contact was not found, and RecordNumber stays -1.
			if (rec != "?")
			{
				RecordNumber = Convert.ToInt32(rec);
				m_valid = true;
			}
			else 
			{
				m_valid = false;
			}
			BuildEntry(sr, parent);	
		}

		/// <summary>
		/// BuildRecord returns true on both paths, so Valid is what tells whether a contact was
		/// found.
		/// </summary>
		public bool ValidateEntry(Contact c)
		{
			m_contact = c;
			return BuildRecord(m_parent);
		}

		void BuildEntry(StreamReader sr, ItemCollection parent)
		{	
			Name =  sr.ReadLine();
			m_number = sr.ReadLine();
			m_numberType = Convert.ToInt32(sr.ReadLine());
				
			int count = Convert.ToInt32(sr.ReadLine()); 
			if (count != 0)
			{
				m_alternateNumbers = new ItemCollection((int)TellyTypes.SpeedDialAlternate, "Alternates", parent);
				for (int i= 0 ; i< count; i++)
				{
					string s = sr.ReadLine();
					// Each alternate line holds the number, a null character, then the number type
					// as an integer, as written by Write.
					string[] parts = s.Split('\0');
					m_alternateNumbers.Add(new SpeedDialAlternateNumbers(Name, parts[0], Convert.ToInt32(parts[1]))); 
				}
				Children = m_alternateNumbers;
			}
		}

		public void Write(StreamWriter sw) 
		{
			// Write out contact refernece
			if (m_valid == true)
				sw.WriteLine(RecordNumber);
			else
				sw.WriteLine("?");

			// Now write out number, type 
			sw.WriteLine(Name);
			sw.WriteLine(m_number);
			sw.WriteLine(m_numberType);

			// Without alternates a count of 0 is written, which BuildEntry reads back as no
			// children.
			if (m_alternateNumbers != null)
			{
				sw.WriteLine(m_alternateNumbers.Count);
				for (int i= 0; i < m_alternateNumbers.Count; i++)
				{
					SpeedDialAlternateNumbers ap = (SpeedDialAlternateNumbers)m_alternateNumbers[i];
					sw.WriteLine(ap.Number + "\0" + ap.NumberTypeInt);
				}
			}
			else
				sw.WriteLine("0");
		}

		string HumanizedName(Contact c)
		{
			// A missing part leaves a stray space; for example, first name "Ann" with a null last
			// name gives "Ann ".
			string fname = c.FirstName + " " + c.LastName;
			return fname;
		}

		Contact FindTheRightContact()
		{
			return FindTheRightContact(this);
		}

		public Contact FindTheRightContact(SpeedDialEntry sde)
		{ 
			// Compares the entry's Name, ignoring case, with each contact's first-plus-last name.
			// The first match wins, and null means no match.
			string nn = sde.Name.ToUpper();

			Contacts c = TellyApp.Contacts;

			for (int i = 0; i < c.Everything.Count; i++)
			{
				Contact test = (Contact)c.Everything[i];
				
				string fname = HumanizedName(test).ToUpper();
			
				if (fname == nn)
				{
					return test;
				}
			}
			return null;
		}

		bool BuildRecord(ItemCollection parent)
		{
			// if the contact's first and last name are not specified
			// then we need to go find this guy or gal
			bool redo = false;
			// A contact with both names null, or one whose name differs from the stored Name
			// ignoring case, triggers a search.
			if (m_contact.FirstName == null && m_contact.LastName == null)
				redo = true;
			
			if (redo == false)
				if (Name.ToUpper() != HumanizedName(m_contact).ToUpper())
					redo = true;
			
			if (redo == true)
			{
				m_contact = FindTheRightContact();
				if (m_contact == null)
				{
					// We have an invalid record, examine m_valid to see
					m_valid = false;
					// The entry keeps its previous name, number and children, and still returns
					// true.
					return true;
				}
			}
			m_valid = true;		// a contact was found: the entry is valid again
			
			// Name is rewritten to the first-plus-last form that FindTheRightContact compares
			// against.
			Name = HumanizedName(m_contact);
			m_fileAs = m_contact.Name;
			m_number = m_contact.NumberFromType(m_numberType, NumberFormats.Plain);
			
			if (m_number == "Unknown")
			{
				//OK, this number type isn't there anymore, use the primary number and its type that are around 
				m_number = m_contact.Number(0, NumberFormats.Plain);
				m_numberType = (int) m_contact.IndxedNumberType(0);
			}
			
			RecordNumber = m_contact.RecordNumber;
			
			// The alternates are rebuilt with one item per contact number, keyed by its number
			// type. An existing collection is cleared in place rather than replaced.
			if (m_contact.NumberCount > 1)
			{
				if (m_alternateNumbers != null)
				{
					m_alternateNumbers.Clear();
				}
				else
				{
					m_alternateNumbers = new ItemCollection((int)TellyTypes.SpeedDialAlternate, "Alternates", parent);
				}
				for (int i = 0 ; i< m_contact.NumberCount; i++)
				{
					m_alternateNumbers.Add(new SpeedDialAlternateNumbers(m_contact, (int)m_contact.IndxedNumberType(i)));
				}
				
				Children = m_alternateNumbers;
			}
			else
			{
				// A single-number contact shows no alternates.
				Children = null;
			}
			
			return true;
		}
		
		public string Number
		{
			get
			{
				return  m_number;
			}
		}
		public string NumberType
		{
			get
			{
				return (Contact.NumberTypeString((NumberType)m_numberType));
			}
		}

		public bool Valid
		{
			get
			{
				return m_valid;
			}
		}

		public override int ItemHeight(int rendertype, ITheme theme)
		{
			ThemeElement te;
			
			// Category header and item styles use their own theme elements; other styles fall back
			// to Item's default.
			switch(rendertype)
			{
				case (int) TellyRenderStyles.SpeedDialCategoryHeader:
					te = theme.ThemeElement(rendertype);
					return ((SpeedDialHeaderThemeElement)te).ItemHeight(this);	
				case (int) TellyRenderStyles.SpeedDialCategoryItem:
					te = theme.ThemeElement(rendertype);
					return ((SpeedDialItemThemeElement)te).ItemHeight(this);	
				default:
					return base.ItemHeight(rendertype, theme);
			}
		}

		public override Types Type 
		{
			get {return (Types) TellyTypes.SpeedDialName ;}
		}
	}

	public class SpeedDialList:Item
	{
		ItemCollection m_entries;
		bool m_visible;
		
		/// <summary>
		/// Starts true so the first showing checks the entries against the contacts. The check
		/// clears the flag, so later showings skip it until it is set again.
		/// </summary>
		bool m_needToCheckAgainstDB = true;
	    
		public SpeedDialList(string name, ItemCollection parent):base(name)
		{
			// Build a list of speed dials
			m_entries = new ItemCollection((int)Types.RegularList, "nSpeed Dial List: " + name, parent);
			Children = m_entries;
			ItemPressAndHoldAction = ItemPressAndHoldAction.SignalTap;
		}

		/// <summary>
		/// Reads the name and the entry count, then that many entries in the layout SpeedDialEntry
		/// reads.
		/// </summary>
		public SpeedDialList(StreamReader sr, ItemCollection parent)
		{
			Name =  sr.ReadLine();
			
			ItemPressAndHoldAction = ItemPressAndHoldAction.SignalTap;
			int count = Convert.ToInt32(sr.ReadLine()); 
			
			m_entries = new ItemCollection((int)Types.RegularList, "Speed Dial List: " + Name, parent);
			Children = m_entries;

			for (int i= 0 ; i< count; i++)
			{
				SpeedDialEntry se = new SpeedDialEntry(sr, m_entries);
				m_entries.Add(se);
			}
		}
		public ItemCollection Data
		{
			get
			{
				return m_entries;
			}
		}

		public bool CheckDataAgainstContactsDB
		{
			get
			{
				return m_needToCheckAgainstDB;
			}

			set
			{
				m_needToCheckAgainstDB = value;
			}
		}

		public bool Visible
		{
			get
			{
				return m_visible;
			}

			set
			{
				m_visible = value;
				// Setting true, even when already true, calls VerifyUnderlyingData, which does
				// work only while the check flag is set.
				if (m_visible)
				{
					VerifyUnderlyingData(); 
				}
			}
		}

		public void VerifyUnderlyingData()
		{
			if (CheckDataAgainstContactsDB == false)
				return;
			CheckDataAgainstContactsDB = false;
			// Each entry's contact is loaded by its stored record number and passed to
			// ValidateEntry, which may search by name instead.
			for (int i = m_entries.Count -1; i >= 0; i--)
			{
				SpeedDialEntry e = Entry(i);
				int rn = e.RecordNumber;
				Contact c = new Contact(rn);
				e.ValidateEntry(c);
			}
		}

		public SpeedDialEntry Entry(int index)
		{
			return (SpeedDialEntry)m_entries[index];
		}
	    
		public void DeleteEntryByIndex(int index) 
		{
			m_entries.RemoveAt(index);
		}

		public void Write(StreamWriter sw)
		{
			// The name and count come first, matching the order the StreamReader constructor
			// reads.
			sw.WriteLine(Name);
			sw.WriteLine(m_entries.Count);		 
				
			// write out our entries
			for(int i= 0 ; i< m_entries.Count; i++)
			{
				Entry(i).Write(sw);
			}
		}
		public override Types Type 
		{
			get {return Types.StartHere;}
		}

		public void AddEntry(string name, Contact c)
		{
			SpeedDialEntry e = new SpeedDialEntry(name, c, m_entries);
			m_entries.Add(e); 
		}
 
		public override int ItemHeight(int rendertype, ITheme theme)
		{
			ThemeElement te;

			// Four render styles each pick their own theme element; other styles use Item's
			// default height.
			switch(rendertype)
			{
				case (int) TellyRenderStyles.SpeedDialCategoryChoiceItem:
					te = theme.ThemeElement(rendertype);
					return ((SpeedDialCategoryThemeElement)te).ItemHeight(this);	
				case (int) TellyRenderStyles.SpeedDialCategoryHeader:
					te = theme.ThemeElement(rendertype);
					return ((SpeedDialHeaderThemeElement)te).ItemHeight(this);	
				case (int) TellyRenderStyles.SpeedDialContactItem:
					te = theme.ThemeElement(rendertype);
					return ((SpeedDialContactThemeElement)te).ItemHeight(this);	
				case (int) TellyRenderStyles.SpeedDialCategoryItem:
					te = theme.ThemeElement(rendertype);
					return ((SpeedDialItemThemeElement)te).ItemHeight(this);	
				default:
					return base.ItemHeight(rendertype, theme);
			}
		}

	}
}
