/*
 * Pairs a letter Symbol with an Active flag and a HostIndex. Letter exposes the symbol's text, Say
 * forwards to the symbol, and the flag and index can change after construction.
 */
using System;

namespace JalbeVan
{
	public class AlphaBarElement
	{
	    Symbol m_letter;
	    bool m_active;
	    Int32 m_hostIndex;

		public AlphaBarElement(Symbol letter, bool active, Int32 hostIndex)
		{
		    m_letter=letter;
		    m_active=active;
		    m_hostIndex = hostIndex;
		}
		public String Letter
		{
		    get {return m_letter.Text;}
		}
		public Symbol Symbol
		{
		    get {return m_letter;}
		}
		public void Say()
		{
		    m_letter.Say();
		}
		public bool Active
		{
		    get {return m_active;}
		    set {m_active = value;}
		}
		public Int32 HostIndex
		{
		    get {return m_hostIndex;}
		    set {m_hostIndex = value;}
		}
	}
}
