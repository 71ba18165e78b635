/*
 * Holds four process-wide lookup tables keyed by integer id, one each for points, sizes, GDI fonts
 * and colors. Every table is a static ArrayList searched linearly. Adding an id that is already
 * present overwrites its value, so each id appears at most once. A lookup miss gives a fallback
 * value instead of an error: Point(-1,-1), Size(-1,-1), a newly created strikeout Tahoma font, or
 * White.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using WinCE;


namespace JalbeVan
{
	public class CachedPoint
	{
		int m_id;
		Point m_point;

		public CachedPoint(Point p , int id)
		{
			m_point = p;
			m_id = id;
		}
		public int ID
		{
			get
			{
				return m_id;
			}
			set
			{
				this.m_id = value;
			}
		}
		public Point Point
		{
			get
			{
				return m_point;
			}
			set
			{
				this.m_point = value;
			}
		}			
	}

	public class PointCache
	{
		/// <summary>
		/// This list is static, so every PointCache instance and caller shares it.
		/// </summary>
		static ArrayList m_points = new ArrayList();
		
		public PointCache() {}

		public static void AddPoint(Point pt, int id)
		{
			int index = PointCache.GetPointIndex(id);
			
			if (index == -1)
			{
				PointCache.m_points.Add (new CachedPoint(pt, id));
			}
			else
			{
				((CachedPoint)PointCache.m_points[index]).Point = pt;
			}
		    
		}

		public static Point GetPoint(int id)
		{
			int index = PointCache.GetPointIndex(id);
			
			if (index == -1)
			{
				// (-1,-1) marks an id that was never added, so callers must check for it before
				// using the point as a position.
				return new Point(-1,-1);
			}
		    
			return ((CachedPoint)PointCache.m_points[index]).Point;
		}

	   /// <summary>
	   /// Returns the index of the first entry with this id, or -1 if there is none.
	   /// </summary>
	   static int GetPointIndex(int id)
	   {
		   int size = PointCache.m_points.Count, i;

		   for (i = 0; i < size; ++i)
		   {

			   if (((CachedPoint)PointCache.m_points[i]).ID == id)
			   {
				   return i;
			   }
		   }
		   
		   return -1;
	   }
	}

	public class CachedSize
	{
		int m_id;
		Size m_size;

		public CachedSize(Size s, int id)
		{
			m_size = s;
			m_id = id;
		}
		public int ID
		{
			get
			{
				return m_id;
			}
			set
			{
				this.m_id = value;
			}
		}
		public Size Size
		{
			get
			{
				return m_size;
			}
			set
			{
				this.m_size = value;
			}
		}			
	}

	public class SizeCache
	{
		static ArrayList m_sizes = new ArrayList();
		
		public SizeCache() {}

		public static void AddSize(Size s, int id)
		{
			int index = SizeCache.GetSizeIndex(id);
			
			if (index == -1)
			{
				SizeCache.m_sizes.Add (new CachedSize(s, id));
			}
			else
			{
				((CachedSize)SizeCache.m_sizes[index]).Size = s;
			}
		    
		}

		public static Size GetSize(int id)
		{
			int index = SizeCache.GetSizeIndex(id);
			
			if (index == -1)
			{
				// (-1,-1) marks an id that was never added.
				return new Size(-1,-1);
			}
		    
			return ((CachedSize)SizeCache.m_sizes[index]).Size;
		}

		static int GetSizeIndex(int id)
		{
			int size = SizeCache.m_sizes.Count, i;

			for (i = 0; i < size; ++i)
			{

				if (((CachedSize)SizeCache.m_sizes[i]).ID == id)
				{
					return i;
				}
			}
			return -1;
		}

	}

	public class CachedFont
	{
		int m_id;
		FontGdi m_font;

		public CachedFont(FontGdi f, int id)
		{
			m_font = f;
			m_id = id;
		}
		public int ID
		{
			get
			{
				return m_id;
			}
			set
			{
				this.m_id = value;
			}
		}
		public FontGdi Font
		{
			get
			{
				return m_font;
			}
			set
			{
				this.m_font = value;
			}
		}			
	}

	public class CachedFonts
	{
		static ArrayList m_fonts = new ArrayList();
		
		public CachedFonts() {}

		public static void AddFont(FontGdi f, int id)
		{
			int index = CachedFonts.GetFontIndex(id);
			
			if (index == -1)
			{
				CachedFonts.m_fonts.Add (new CachedFont(f, id));
			}
			else
			{
				((CachedFont)CachedFonts.m_fonts[index]).Font = f;
			}
		    
		}

		public static FontGdi GetFont(int id)
		{
			int index = CachedFonts.GetFontIndex(id);
			
			if (index == -1)
			{
				// On every miss a new 8 pt strikeout Tahoma font is created and returned without
				// being stored, so repeated misses each create a fresh font.
				return (FontGdi)FontCache.CreateFont("Tahoma", 8.0f, FontStyle.Strikeout);
			}
		    
			return ((CachedFont)CachedFonts.m_fonts[index]).Font;
		}

		static int GetFontIndex(int id)
		{
			int size = CachedFonts.m_fonts.Count, i;

			for (i = 0; i < size; ++i)
			{

				if (((CachedFont)CachedFonts.m_fonts[i]).ID == id)
				{
					return i;
				}
			}
			
			return -1;

		}
	}

	public class CachedColor
	{
		int m_id;
		Color m_color;

		public CachedColor(Color c, int id)
		{
			m_color = c;
			m_id = id;
		}
		public int ID
		{
			get
			{
				return m_id;
			}
			set
			{
				this.m_id = value;
			}
		}
		public Color Color
		{
			get
			{
				return m_color;
			}
			set
			{
				this.m_color = value;
			}
		}			
	}

	public class CachedColors
	{
		static ArrayList m_colors = new ArrayList();
		
		public CachedColors() {}

		public static void AddColor(Color c, int id)
		{
			int index = CachedColors.GetColorIndex(id);
			
			if (index == -1)
			{
				CachedColors.m_colors.Add (new CachedColor(c, id));
			}
			else
			{
				((CachedColor)CachedColors.m_colors[index]).Color = c;
			}
		    
		}

		public static Color GetColor(int id)
		{
			int index = CachedColors.GetColorIndex(id);
			
			if (index == -1)
			{
				// An unknown id gets White instead of an error.
				return Color.White;
			}
		    
			return ((CachedColor)CachedColors.m_colors[index]).Color;
		}

		static int GetColorIndex(int id)
		{
			int size = CachedColors.m_colors.Count, i;

			for (i = 0; i < size; ++i)
			{

				if (((CachedColor)CachedColors.m_colors[i]).ID == id)
				{
					return i;
				}
			}
			
			return -1;

		}
	}
}
