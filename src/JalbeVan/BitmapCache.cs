/*
 * Keeps one list of Win32Bitmap objects for the whole process, keyed by an integer id and searched
 * linearly. Adding an id that is already present swaps in the new bitmap instead of adding a
 * second entry, and GetBitmap returns null for an unknown id.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using WinCE;

namespace JalbeVan
{
	public class CachedBitmap
	{
		private Win32Bitmap m_bitmap;
		private int m_id;
		public CachedBitmap(Win32Bitmap bm, int id)
		{
			m_bitmap = bm;
			m_id = id;
		}

		public int Id
		{
			get
			{
				return m_id;
			}
		}

		public Win32Bitmap Bitmap
		{
			get
			{
				return m_bitmap;
			}

			set
			{
				m_bitmap = value;
			}
		}
	}

	public class BitmapCache
	{
		/// <summary>
		/// This list is static, so every BitmapCache instance shares it. Ids stay unique because
		/// AddBitmap replaces an existing entry rather than appending another.
		/// </summary>
		static private ArrayList m_bitmaps = new ArrayList();
		public BitmapCache()
		{
			
		}
		
		static public void AddBitmap(Win32Bitmap bm, int id)
		{
			int index = GetBitmapindex(id);
			if (index == -1)
			{
				m_bitmaps.Add(new CachedBitmap(bm, id)); 
			}
			else
			{
				// The cache holds the old bitmap, so it is disposed before being replaced. Any
				// exception from Dispose is swallowed, and the new bitmap is stored either way.
				try
				{
					((CachedBitmap)m_bitmaps[index]).Bitmap.Dispose();
				}
				catch{}
				((CachedBitmap)m_bitmaps[index]).Bitmap = bm;
			}
		}
		
		static public int GetBitmapindex(int id)
		{
			int size = m_bitmaps.Count, i;
		    
			for (i = 0; i < size; i++)
			{
				if (((CachedBitmap)m_bitmaps[i]).Id == id)
				{
					return i;
				}
			}
		    
			return -1;
		}
		
		static public Win32Bitmap GetBitmap(int id)
		{
			int index = GetBitmapindex(id);

			if (index != -1)
			{
				return ((CachedBitmap)m_bitmaps[index]).Bitmap;
			}
		    
			return null;
		}

	}

}
