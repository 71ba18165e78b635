/*
 * Wraps phone contacts for list display. Number holds one typed phone number, matches numbers on
 * their trailing digits and formats numbers in a North American style. Contact reads its record
 * from ContactsDb through Decode, splits the FileAs name into last and first names, and collects
 * up to seven typed numbers. A selected-number index is moved by NextNumber, PrevNumber or a tap
 * position.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using WinCE.Database;

namespace JalbeVan
{
	public class Number
	{
		string m_number;
		NumberType m_type;

		public Number(string number, NumberType type)
		{
			m_number = number;
			m_type = type;
		}

		public NumberType Type
		{
			get { return m_type; }
		}

		/// <summary>
		/// Both numbers are stripped, and the longer one is cut from the left to the shorter one's
		/// length. For example, '5551234567' and '1234567' both compare as '1234567' and so match.
		/// </summary>
		public bool IsSameNumber(string number)
		{
			string s1 = StripPhoneNumber(number);
			string s2 = StripPhoneNumber(m_number);
			if (s1.Length > s2.Length)
				s1 = s1.Substring(s1.Length - s2.Length, s2.Length);
			if (s2.Length > s1.Length)
				s2 = s2.Substring(s2.Length - s1.Length, s1.Length);
			return (s1 == s2);
		}

		public string Text(NumberFormats format)
		{
			switch (format)
			{
				case NumberFormats.Plain:
					return m_number;
				case NumberFormats.Decorated:
					return m_number;
				case NumberFormats.Type:
					switch (m_type)
					{
						case NumberType.CarPhone:
							return "Car";
						case NumberType.CellPhone:
							return "Cell";
						case NumberType.HomePhone:
							return "Home";
						case NumberType.HomePhone2:
							return "Home 2";
						case NumberType.RadioPhone:
							return "Radio";
						case NumberType.WorkPhone:
							return "Work";
						case NumberType.WorkPhone2:
							return "Work 2";
					}
					return "Car";
			}
			return m_number;
		}

		/// <summary>
		/// Keeps only the digits. Longer results are cut to the first 11 digits, and then a leading
		/// 1 is dropped. For example, '1 555 123 4567 ext 89' gives '1555123456789', then
		/// '15551234567', then '5551234567'.
		/// </summary>
		public static string StripPhoneNumber(string number)
		{
			string s = "";
			for (int i = 0; i < number.Length; i++)
			{
				char c = number[i];
				if ((c >= '0' && c <= '9') || (c == 0))
					s += System.Convert.ToString(c);
			}// end of for loop
			#region get off the country code
			if (s.Length > 11)
			{
				s = s.Substring(0, 11);
				char c = s[10];
				//if the 11'th char is out of bounds
				if (c >= '0' && c <= '9')
				{
					//be sure the first part of the string is 1
					c = s[0];
					if (c == '1')
					{
						s = s.Substring(1, 10);
					}
				}
				else //strip off the 11th char
				{
					s = s.Substring(0, 10);
				}
			}
			#endregion
			return s;
		}

		public static string FormatPhoneNumber(string number)
		{
			if (number == null)
				return "Unknown";
			int iDigits = number.Length;
			if (iDigits == 0)
				return number;
			#region Split at comma
			// Everything from the first comma on is dropped, so '5551234567,22' is formatted as
			// '5551234567'.
			string[] sa = number.Split(new char[] { ',' });
			number = sa[0];
			iDigits = number.Length;
			if (iDigits == 0)
				return number;
			#endregion Split at comma
			//bail out if it's already formatted
			if (number.IndexOf("(") != -1)
				return number;
			#region get rid of anything but the numbers part
			string sNew = "";
			for (int i = 0; i < iDigits; i++)
			{
				char c = System.Convert.ToChar(number.Substring(i, 1));
				//if it's punctuation or whitespace, ignore it
				if ((c >= '0' && c <= '9') || (c == '*' || c == '#'))
				{
					sNew = sNew + System.Convert.ToString(c);
				}
			}//end of for
			number = sNew;
			iDigits = number.Length;
			#endregion get rid of anything but the numbers part
			#region get out if it's too short
			if (iDigits == 0)
				return number;
			#endregion get out if it's too short
			//get the star code part if it's there
			string sStarCode = "";
			// A three-character star code such as '*67' is split off and put back, with a trailing
			// space, in front of whatever format the rest gets.
			if (number[0] == '*' && iDigits > 3)
			{
				sStarCode = number.Substring(0, 3) + " ";
				number = number.Substring(3, iDigits - 3);
				iDigits = iDigits - 3;
			}
			#region fix up each type depending on length
			// Formats by the remaining length. For example, '15551234567' becomes '1 (555)
			// 123-4567', '5551234' becomes '555-1234' and '5551234567' becomes '(555) 123-4567'.
			// Three digits or fewer, and numbers too long for any pattern, come back as plain
			// digits.
			char cFirstChar = System.Convert.ToChar(number.Substring(0, 1));
			if (cFirstChar == '1')
			{//there is a country code to deal with
				if (iDigits <= 3)
					return sStarCode + number;
				else if (iDigits <= 4)
					return sStarCode + "1 (" + number.Substring(1, iDigits - 1) + ")";
				else if (iDigits <= 7)//case datasize of does 1111111
					return sStarCode + "1 (" + number.Substring(1, 3) + ") " + number.Substring(4, iDigits - 4);
				else if (iDigits <= 11)//1 123 1234567
					return sStarCode + "1 (" + number.Substring(1, 3) + ") " + number.Substring(4, 3) + "-" + number.Substring(7, iDigits - 7);
				else //long number
					return sStarCode + number;
			}
			else
			{ //no country code
				if (iDigits <= 3)
					return sStarCode + number;
				else if (iDigits <= 7)//case datasize of does 1111111
					return sStarCode + number.Substring(0, 3) + "-" + number.Substring(3, iDigits - 3);
				else if (iDigits <= 10)//1 123 1234567
					return sStarCode + "(" + number.Substring(0, 3) + ") " + number.Substring(3, 3) + "-" + number.Substring(6, iDigits - 6);
				else //long number
					return sStarCode + number;
			}
			#endregion fix up each type depending on length
		}
	}

	public class Contact : Item
	{
		ContactsDb m_cdb;
		ItemCollection m_ic;
		ArrayList m_numbers;
		string m_lastName;
		string m_firstName;
		string m_ringtone;
		int m_selectedNumber = 0;

		public Contact(int index, ItemCollection items, ContactsDb cdb)
			: base(index, true)
		{
			m_cdb = cdb;
			m_ic = items;
			m_numbers = null;
		}

		public Contact(int index, string number, ItemCollection items, ContactsDb cdb)
			: base(index, true)
		{
			m_cdb = cdb;
			m_ic = items;
			m_numbers = null;
		}

		/// <summary>
		/// Decodes at once; if that throws, Name is cleared to mark that no record was found.
		/// </summary>
		public Contact(int index)
			: base(index, true)
		{
			try
			{
				Decode();
			}
			catch
			{
				Name = null; //no record
			}
		}

		/// <summary>
		/// A contact with no numbers never matches.
		/// </summary>
		public bool HasPhoneNumber(string number)
		{
			Decode();
			if (m_numbers == null) //no phone number?
				return false;
			for (int i = 0; i < m_numbers.Count; i++)
			{
				if (((Number)m_numbers[i]).IsSameNumber(number))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Opens its own ContactsDb and looks the value up as an object ID. A null result or any
		/// exception counts as invalid, and the database is disposed either way.
		/// </summary>
		public static bool IsValidOID(int oid)
		{
			ContactsDb cdb = new ContactsDb();
			ContactDb contact;
			bool b;
			try
			{
				contact = cdb[(IntPtr)oid];
				b = (contact != null);
			}
			catch
			{
				b = false;
			}
			cdb.Dispose();
			return b;
		}

		public override Types Type
		{
			get { return Types.OutlookContact; }
		}

		/// <summary>
		/// Splits 'Last, First' at the comma. With no comma, or with more than one, the whole
		/// FileAs becomes the last name and the first name keeps what it held (DecodeItem passes
		/// null).
		/// </summary>
		void MakeFirstAndLastNames(string FileAs, ref string FirstName, ref string LastName)
		{
			string FirstAndLastName = FileAs;
			string[] sa;
			sa = FirstAndLastName.Split(new char[] { ',' });
			if (sa.Length != 2)
			{
				LastName = FileAs;
			}
			else
			{
				LastName = sa[0];
				FirstName = sa[1];
			}
			if (FirstName != null)
				FirstName = FirstName.Trim();
			LastName = LastName.Trim();
		}

		public override void DecodeItem()
		{
			ContactsDb cdb = null;
			try
			{
				cdb = new ContactsDb();
				ContactDb c = null;
				// A record number above the record count is looked up as an object ID. Otherwise
				// it is tried first as a position and then as an object ID.
				if (RecordNumber > cdb.Count)
				{
					try
					{
						c = cdb[(IntPtr)RecordNumber];
					}
					catch
					{
						Name = null; //no record
						Name = Name.ToUpper();
					}
				}
				else
				{
					try
					{
						c = cdb[RecordNumber];
					}
					catch
					{
						c = cdb[(IntPtr)RecordNumber];
					}
				}
				Name = c.FileAs;
				if (Name == null)
					Name = "(No Name)";
				//Deal with the last/first name
				m_firstName = null;
				m_lastName = null;
				MakeFirstAndLastNames(Name, ref m_firstName, ref m_lastName);
				// Name goes back to the raw FileAs, so a contact without one is null again; '(No
				// Name)' was only used for the split.
				Name = c.FileAs;//don't mess with this, only use the cached last name and first name
				m_ringtone = c.RingTone;
				m_numbers = new ArrayList();
				Expand(c);
				// From here on RecordNumber holds the object ID, which is why the RingTone setter
				// casts it to IntPtr.
				RecordNumber = (int)c.Oid;
				cdb.Dispose();
			}
			catch
			{
				if (cdb != null)
					cdb.Dispose();
				Name = "ERROR";
			}
		}

		public string RingTone
		{
			get { Decode(); return m_ringtone; }
			// Updates the cached value first, then writes it to the record found by object ID. A
			// failed write is swallowed, so the cache can differ from the stored value.
			set
			{
				Decode();
				m_ringtone = value;
				ContactsDb cdb = new ContactsDb();
				try
				{
					ContactDb c = cdb[(IntPtr)RecordNumber];
					c.RingTone = m_ringtone;
				}
				catch { }
				cdb.Dispose();
			}
		}

		/// <summary>
		/// Numbers are added in a fixed order (car, cell, home, home 2, radio, work, work 2), and
		/// null fields are skipped, so an entry's list position depends on which fields are set.
		/// </summary>
		void Expand(ContactDb contact)
		{
			AddExpandEntry(m_numbers, contact.CarPhone, NumberType.CarPhone);
			AddExpandEntry(m_numbers, contact.CellPhone, NumberType.CellPhone);
			AddExpandEntry(m_numbers, contact.HomePhone, NumberType.HomePhone);
			AddExpandEntry(m_numbers, contact.HomePhone2, NumberType.HomePhone2);
			AddExpandEntry(m_numbers, contact.RadioPhone, NumberType.RadioPhone);
			AddExpandEntry(m_numbers, contact.WorkPhone, NumberType.WorkPhone);
			AddExpandEntry(m_numbers, contact.WorkPhone2, NumberType.WorkPhone2);
		}

		void AddExpandEntry(ArrayList a, string number, NumberType t)
		{
			if (number != null)
				a.Add(new Number(number, t));
		}

		public int NumberCount
		{
			get
			{
				try
				{
					Decode();
					return m_numbers.Count;
				}
				catch
				{
					return 0;
				}
			}
		}

		public string Number(int index, NumberFormats format)
		{
			Decode();
			return ((Number)m_numbers[index]).Text(format);
		}

		public static string NumberTypeString(NumberType type)
		{
			Number n = new Number("", type);
			return n.Text(NumberFormats.Type);
		}

		/// <summary>
		/// This does not call Decode, so the contact must already be decoded before it is used.
		/// </summary>
		public NumberType CurrentNumberType
		{
			get { return ((Number)m_numbers[m_selectedNumber]).Type; }
		}

		public NumberType IndxedNumberType(int index)
		{
			return ((Number)m_numbers[index]).Type;
		}

		/// <summary>
		/// The argument is compared with the NumberType's integer value, not with a list position.
		/// The first number of that type is returned, or 'Unknown' if there is none.
		/// </summary>
		public string NumberFromType(int index, NumberFormats format)
		{
			for (int i = 0; i < m_numbers.Count; i++)
			{
				if ((int)((Number)m_numbers[i]).Type == index)
					return ((Number)m_numbers[i]).Text(format);
			}
			return "Unknown";
		}

		/// <summary>
		/// Handles only the two expanded scroll-contact layouts. The first number whose cumulative
		/// row height, te.ItemHeight(i + 1), reaches yPos becomes selected. A tap below every row,
		/// or any other render type, leaves the selection unchanged.
		/// </summary>
		public void SetSelectedNumberByPosition(int yPos, int rendertype, ITheme theme)
		{
			Decode();
			ScrollContactItemThemeElement te;
			switch (rendertype)
			{
				case (int)RenderTypes.ScrollContactLarge://big size expanded
				case (int)RenderTypes.ScrollContactSmall://medium size expanded
					te = (ScrollContactItemThemeElement)theme.ThemeElement(rendertype);
					for (int i = 0; i < m_numbers.Count; i++)
					{
						if (te.ItemHeight(i + 1) >= yPos)
						{
							m_selectedNumber = i;
							return;
						}// end of if found row in question
					}//end of for each number
					break;//end of cases
			}//end of switch on rendertype
		}

		/// <summary>
		/// The theme element sizes the item by how many numbers it lists.
		/// </summary>
		public override int ItemHeight(int rendertype, ITheme theme)
		{
			Decode();
			ThemeElement te = theme.ThemeElement(rendertype);
			return te.ItemHeight(m_numbers.Count);
		}

		public override bool DisplayThisItem
		{
			get { return CanSelectThisItem; }
		}

		public override bool CanSelectThisItem
		{
			get
			{
				Decode();
				if (NumberCount == 0)
					return false;
				return true;
			}
		}

		public int SelectedNumber
		{
			get { return m_selectedNumber; }
			set { m_selectedNumber = value; }
		}

		/// <summary>
		/// Cycles forward and wraps from the last number to the first; PrevNumber wraps the other
		/// way.
		/// </summary>
		public void NextNumber()
		{
			m_selectedNumber++;
			if (m_selectedNumber >= m_numbers.Count)
				m_selectedNumber = 0;
		}

		public void PrevNumber()
		{
			m_selectedNumber--;
			if (m_selectedNumber < 0)
				m_selectedNumber = m_numbers.Count - 1;
		}

		public string LastName
		{
			get { Decode(); return m_lastName; }
		}

		public string FirstName
		{
			get { Decode(); return m_firstName; }
		}
	}
}
