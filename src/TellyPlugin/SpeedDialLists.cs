/*
 * Holds the speed-dial lists in an ItemCollection. A new set starts with three lists named in the
 * default language; a loaded set is read back from a stream and then checked against the contacts
 * on a background thread.
 */
using System;
using System.IO;
using JalbeVan;
using System.Threading;

namespace TellyPlugin
{
	/// <summary>
	/// Summary description for SpeedDialLists.
	/// </summary>
	public class SpeedDialLists 
	{
		private ItemCollection m_lists;

		public SpeedDialLists(PelrorenPagesManager ppm)
		{
			m_lists = new ItemCollection((int)TellyTypes.SpeedDialList, "Speed Dial Lists", null);

			Language lang = ppm.Language(ppm.DefaultLangauge);
			m_lists.Add(new SpeedDialList(lang.Text((int)TellyStrings.Friends), m_lists));
			m_lists.Add(new SpeedDialList(lang.Text((int)TellyStrings.Family), m_lists));
			m_lists.Add(new SpeedDialList(lang.Text((int)TellyStrings.Business), m_lists));
		}

		public ItemCollection Data
		{
			get
			{
				return m_lists;
			}
		}

		/// <summary>
		/// Returns null for an index past the end; a negative index is passed straight to the
		/// collection.
		/// </summary>
		public SpeedDialList SpeedDialListFromIndex(int index)
		{
			if (index < m_lists.Count)
				return (SpeedDialList)m_lists[index];
			else
				return null;
		}

		public void ListVisibilityChanged(bool visible, SpeedDialList sdl)
		{
			for (int i=0; i<m_lists.Count; i++)
			{
				SpeedDialList sdlt = SpeedDialListFromIndex(i);
				// Matches by reference, so only the given instance is changed.
				if (sdl == sdlt)
				{
					sdlt.Visible = visible;
					return;
				}
			}
		}

		public void UnderlyingDataChanged()
		{
			for (int i=0; i < m_lists.Count; i++)
			{
				SpeedDialListFromIndex(i).CheckDataAgainstContactsDB = true;
				// Assigns Visible to its own value so the setter runs again once the recheck flag
				// is set.
				SpeedDialListFromIndex(i).Visible = SpeedDialListFromIndex(i).Visible; 
			}
		}

		public void DeleteListFromIndex(int index)
		{
			m_lists.RemoveAt(index);
		}


		public SpeedDialLists(StreamReader sr)
		{
			// The version line is read but not used; Write emits version, then count, then each
			// list. Convert.ToInt32 of a null line gives 0, so a truncated file loads no lists.
			int version = Convert.ToInt32(sr.ReadLine());
			int count = Convert.ToInt32(sr.ReadLine());
			m_lists = new ItemCollection(0, "Speed Dial Lists", null);
			for (int i=0; i < count; i++)
			{
				m_lists.Add(new SpeedDialList(sr, m_lists));
			}
			ValidateSpeedDialListThread sw = new ValidateSpeedDialListThread(this);
			// The thread starts before the constructor returns, once all lists have been read, and
			// it runs at below-normal priority.
			Thread t = new Thread(new ThreadStart(sw.DoThread));
			t.Priority = ThreadPriority.BelowNormal;
			t.Start();
		}

		public void NewList(string name)
		{
			m_lists.Add(new SpeedDialList(name, m_lists));
		}


		public void Write(StreamWriter sw)
		{
			sw.WriteLine(1); // version
			sw.WriteLine(m_lists.Count);
			for (int i=0; i < m_lists.Count; i++)
			{
				SpeedDialListFromIndex(i).Write(sw);
			}
		}
	}
}
