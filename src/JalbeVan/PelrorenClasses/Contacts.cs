/*
 * Builds an "All Contacts" ItemCollection that holds one Contact per record of a ContactsDb, along
 * with alphabet-bar entries that point at where each letter starts. Whenever the database reports
 * a change, the whole collection is rebuilt and the event is passed on through
 * ContactChangedEvent.
 */
using System.Collections;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using WinCE;
using WinCE.Database;

namespace JalbeVan
{
	public delegate void ContactChangedDelegate(DbMessageEventArgs e);

	public class Contacts : IDataCache
	{
		private ItemCollection m_everything;
		private WinCE.Database.ContactsDb m_contacts;
		private Language m_language;
		private ArrayList m_elements;
		
		public event ContactChangedDelegate ContactChangedEvent;

 
		public Contacts(ref int percentLoaded, PelrorenPagesManager ppm) :base()
		{
			m_elements = new ArrayList();
			m_everything = new ItemCollection(3, "All Contacts", null, false);
			m_contacts = new ContactsDb();
			m_contacts.ContactChanged += new DbMessageEventHandler(m_contacts_ContactChanged);
			m_language = ppm.Language(ppm.DefaultLangauge);
			BuildDataFromCache(ref percentLoaded);
		}

		~Contacts()
		{
			m_contacts.Dispose();
		}
		
		public Symbol FindSymbol(string letter)
		{
			Symbols syms = m_language.Alphabet;
			return syms.FindSymbol(letter);
		}
		
		private void BuildDataFromCache(ref int percentLoaded)
		{
			m_everything.Clear();
			m_elements.Clear();

			int count,
			    i;

			count = m_contacts.Count;
			for (i = 0; i < count; ++i)
			{
				m_everything.Add(new Contact(i, m_everything, m_contacts));
			}

			Symbols syms = m_language.Alphabet;
			
			// Each symbol of the default language's alphabet maps to the index of the first
			// contact whose file-as text is greater than or equal to that symbol's text.
			for (i = 0; i < syms.Length; ++i)
			{
				int index = m_contacts.FileAsGreaterOrEqual(syms.Text(i));
				// When no contact matches, the letter points at the first contact.
				if (index < 0)
				{
					index = 0;
				}
				
				m_elements.Add(new AlphaBarElement(syms[i], true, index));
			}
			
			m_everything.AlphaBarElements = m_elements;
		}
		
		public ItemCollection Everything
		{
			get{return m_everything;}
		}
		
		private void m_contacts_ContactChanged(object sender, DbMessageEventArgs e)
		{
			// Rebuilding needs a ref argument, and the progress value it receives here is not
			// used.
			int dummy = 0; 
			BuildDataFromCache(ref dummy);
			if (ContactChangedEvent != null)
			{
				ContactChangedEvent(e);
			}
		}
	}
}
