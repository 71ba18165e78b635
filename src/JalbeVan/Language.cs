using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace JalbeVan
{
	public class Language
	{
		Symbols m_alphabet;
		Symbols m_numbers;
		Strings m_strings;
		LanguageTypes m_languageType;
		string m_folder;
		bool m_leftToRight;
		PelrorenPagesManager m_ppm;

		public Language(LanguageTypes type, string alphabet, string numbers, string langaugefolder, PelrorenPagesManager ppm, bool lefttoright)
		{
			m_languageType = type;
			m_ppm = ppm;
			m_alphabet = new Symbols(alphabet, langaugefolder, ppm);
			m_numbers = new Symbols(numbers, langaugefolder, ppm);
			m_folder = langaugefolder;
			m_leftToRight = lefttoright;
			m_strings = new Strings();
		}

		public void LoadStrings(string filename)
		{
			m_strings.AddStrings(filename, m_folder, m_ppm);
		}

		public string Text(int id)
		{
			return m_strings.Text(id);
		}

		public Symbols Alphabet
		{
			get { return m_alphabet; }
		}

		public Symbols Numbers
		{
			get { return m_numbers; }
		}

		public LanguageTypes Type
		{
			get { return m_languageType; }
		}

		public string Folder
		{
			get { return m_folder; }
		}
	}

	public class JalbeVanString
	{
		public string Text;
		public int ID;

		public JalbeVanString(string s, int id)
		{
			Text = s;
			ID = id;
		}
	}//end of string class

	public class Strings
	{
		ArrayList m_strings;

		public Strings()
		{
			m_strings = new ArrayList();
		}

		/// <summary>
		///  Load the strings resource (which has to be in Pelroren's resource 
		/// directory, the name of which can be different for each language installed on the PDA
		/// </summary>
		/// <param name="filename">the name of the file to load - full path will be constructed</param>
		/// <param name="languageFolder">The name of the folder for the current language where the file can be found</param>
		/// <param name="ppm">A reference to pelroren pages manager - used to find the executible path</param>
		public void AddStrings(string filename, string languageFolder, PelrorenPagesManager ppm)
		{
			string sd = "res\\" + languageFolder + "\\" + filename;
			sd = ppm.FullDir(sd);
			StreamReader sr = new StreamReader(sd);
			// The first line holds the record count; only that many lines are read and anything
			// after them is ignored.
			int recs = System.Convert.ToInt32(sr.ReadLine());
			for (int i = 0; i < recs; i++)
			{
				string s = sr.ReadLine();
				// Each record starts with a four-digit id followed by the text, so "0012Hello"
				// gives id 12 and text "Hello". A line shorter than four characters throws.
				int rid = System.Convert.ToInt32(s.Substring(0, 4));
				s = s.Remove(0, 4);
				// A repeated id overwrites the earlier text and keeps its position, so a file
				// loaded later overrides strings from earlier files.
				if (IndexOf(rid) == -1)
					m_strings.Add(new JalbeVanString(s, rid));
				else
					((JalbeVanString)m_strings[IndexOf(rid)]).Text = s;
			}
			sr.Close();
		}

		/// <summary>
		/// Find the string index for the speicified resource ID
		/// </summary>
		/// <param name="id">the resource id for the string</param>
		/// <returns>the index of the string or -1 if it is unknown.</returns>
		int IndexOf(int id)
		{
			for (int i = 0; i < m_strings.Count; i++)
			{
				if (((JalbeVanString)m_strings[i]).ID == id)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Return the string for the specified resource ID
		/// </summary>
		/// <param name="id">the resource id of the string to return</param>
		/// <returns>the string text or "ERROR...." if it is not found</returns>
		public string Text(int id)
		{
			// An id of -1 means "no string" and yields empty text rather than the error marker.
			if (id == -1)
				return "";
			int i = IndexOf(id);
			if (i == -1)
				return "(" + System.Convert.ToInt32(id) + ") ERROR- Invalid id";
			return ((JalbeVanString)m_strings[i]).Text;
		}
	}//end of Strings class

	public class Symbol
	{
		string m_symbol;
		string m_wave;
		PelrorenPagesManager m_ppm;

		public Symbol(string symbol, string wave, PelrorenPagesManager ppm)
		{
			m_symbol = symbol;
			m_wave = wave;
			m_ppm = ppm;
		}

		public string Text
		{
			get { return m_symbol; }
		}

		public string Wave
		{
			get { return m_wave; }
		}

		public void Say()
		{
			m_ppm.PlayWave(m_wave);
		}
	}

	public class Symbols
	{
		ArrayList m_symbols;
		PelrorenPagesManager m_ppm;

		public Symbols(string AllSymbols, string languageFolder, PelrorenPagesManager ppm)
		{
			m_ppm = ppm;
			m_symbols = new ArrayList();
			for (int i = 0; i < AllSymbols.Length; i++)
			{
				string s = AllSymbols.Substring(i, 1);
				// Each character becomes one symbol whose wave is "<folder>\<char>.wav", e.g. "a"
				// in folder "en" gives "en\a.wav". Repeated characters produce repeated entries.
				m_symbols.Add(new Symbol(s, languageFolder + "\\" + s + ".wav", ppm));
			}//end of for each symbol
		}

		public string Text(int index)
		{
			// Out-of-range indexes give "ERROR" here and null from the indexer instead of
			// throwing.
			if (index < 0 || index >= m_symbols.Count)
				return "ERROR";
			return ((Symbol)m_symbols[index]).Text;
		}

		public Symbol this[int index]
		{
			get
			{
				if ((index < 0) || (index >= m_symbols.Count))
					return null;
				return (Symbol)(m_symbols[index]);
			}
		}

		public Symbol FindSymbol(string text)
		{
			for (int i = 0; i < m_symbols.Count; i++)
			{
				// Returns the first match, so a duplicate character always resolves to its
				// earliest entry.
				if (((Symbol)m_symbols[i]).Text == text)
					return ((Symbol)m_symbols[i]);
			}//end of for
			return null;
		}//end of method

		public int Length
		{
			get { return m_symbols.Count; }
		}

		/// <summary>
		/// An unknown name plays nothing.
		/// </summary>
		public void SaySymbol(string name)
		{
			for (int i = 0; i < m_symbols.Count; i++)
			{
				if (((Symbol)m_symbols[i]).Text == name)
				{
					SaySymbol(i);
					return;
				}//end of if found
			}//end of for each, try to find the named symbol
		}

		/// <summary>
		/// The index must be within 0..Length-1.
		/// </summary>
		public void SaySymbol(int index)
		{
			((Symbol)m_symbols[index]).Say();
		}
	}
}
