/*
 * Draws the rows of the speed-dial browse list, which come in three kinds: category rows, contact
 * entries and alternate numbers. Each kind gets a frame bitmap, a left indent and its own text
 * layout. DrawText blits the frame for the item type and selection state, or falls back to a
 * filled box, then hands off to DrawCategory, DrawName or DrawAlternate. Fonts and colours for the
 * normal and selected states are loaded once in the constructor. Every row renders through the
 * base RenderRawItem.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class SpeedDialItemThemeElement : ThemeElement
	{
		private Win32Bitmap m_bitmapCategoryItem;
		private Win32Bitmap m_bitmapContactItem;
		private Win32Bitmap m_bitmapAlternateItem;

		private Win32Bitmap m_bitmapCategoryItemSelected;
		private Win32Bitmap m_bitmapContactItemSelected;
		private Win32Bitmap m_bitmapAlternateItemSelected;

		private Win32Bitmap m_bitmapExpandButton;

		private FontGdi m_listFont;
		private FontGdi m_nameFont;
		private FontGdi m_phonenumberFont;
		private FontGdi m_phonenumberTypeFont;

		private FontGdi m_listFontSelected;
		private FontGdi m_nameFontSelected;
		private FontGdi m_phonenumberFontSelected;
		private FontGdi m_phonenumberTypeFontSelected;

		private PenGdi m_pen;
		private int m_height;
		private Color m_listColor;
		private Color m_nameColor;
		private Color m_phonenumberColor;
		private Color m_phonenumberTypeColor;
		
		private Color m_listColorSelected;
		private Color m_nameColorSelected;
		private Color m_phonenumberColorSelected;
		private Color m_phonenumberTypeColorSelected;
		
		public SpeedDialItemThemeElement(ThemeElementCreate tec):base(tec)
		{

			// All three normal frames share one bitmap id and all three selected frames share
			// another, so the kinds differ in indent and text, not in artwork.
			m_bitmapCategoryItem = BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrame);
			m_bitmapContactItem = BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrame);
			m_bitmapAlternateItem = BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrame);

			m_bitmapCategoryItemSelected = BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrameSelected);
			m_bitmapContactItemSelected = BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrameSelected);
			m_bitmapAlternateItemSelected = BitmapCache.GetBitmap((int)TellyBitmaps.ItemFrameSelected);
			m_bitmapExpandButton  = BitmapCache.GetBitmap((int)PelrorenSubBitmaps.ExpandButton);
			m_listFont  = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryWhileInListBrowse);
			m_nameFont  = CachedFonts.GetFont((int)TellyFonts.SpeedDialNameEntry);
			m_phonenumberFont = CachedFonts.GetFont((int)TellyFonts.SpeedDialNunberEntry);
			m_phonenumberTypeFont = CachedFonts.GetFont((int)TellyFonts.SpeedDialNumberTypeEntry);
			m_listColor = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryWhileInListBrowse);
			m_nameColor = CachedColors.GetColor((int)TellyFonts.SpeedDialNameEntry);
			m_phonenumberColor = CachedColors.GetColor((int)TellyFonts.SpeedDialNunberEntry);
			m_phonenumberTypeColor = CachedColors.GetColor((int)TellyFonts.SpeedDialNumberTypeEntry);

			m_listFontSelected  = CachedFonts.GetFont((int)TellyFonts.SpeedDialCategoryWhileInListBrowseSelected);
			m_nameFontSelected  = CachedFonts.GetFont((int)TellyFonts.SpeedDialNameEntrySelected);
			m_phonenumberFontSelected = CachedFonts.GetFont((int)TellyFonts.SpeedDialNunberEntrySelected);
			m_phonenumberTypeFontSelected = CachedFonts.GetFont((int)TellyFonts.SpeedDialNumberTypeEntrySelected);

			m_listColorSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialCategoryWhileInListBrowseSelected);
			m_nameColorSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialNameEntrySelected);
			m_phonenumberColorSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialNunberEntrySelected);
			m_phonenumberTypeColorSelected = CachedColors.GetColor((int)TellyFonts.SpeedDialNumberTypeEntrySelected);
			// The fallback height is a name line plus a number line plus 5 pixels of padding.
			m_height = Win32Bitmap.FontHeight(m_nameFont,tec.hWnd) + Win32Bitmap.FontHeight(m_phonenumberFont,tec.hWnd) + 5;
		}
		~SpeedDialItemThemeElement()
		{
			if(m_pen != null)m_pen.Dispose();
		}

		/// <summary>
		/// The height comes from the selected frame, so a row keeps one size whether or not it is
		/// selected.
		/// </summary>
		public int ItemHeight(IItem item)
		{
			Win32Bitmap b = WhichBitmap(item,true);
			if(b != null)return b.Height;
			return m_height;
		}
		/// <summary>
		/// Returns the selected or normal frame by item type. Unknown types get the category frame.
		/// </summary>
		private Win32Bitmap WhichBitmap(IItem item,bool selected)
		{
			switch(item.Type)
			{
				case Types.StartHere:
					if(selected)return m_bitmapCategoryItemSelected;
					return m_bitmapCategoryItem;
				case Types.SpeedDialEntry:
					if(selected)return m_bitmapContactItemSelected;
					return m_bitmapContactItem;
				case Types.SpeedDialEntryAlt:
					if(selected)return m_bitmapAlternateItemSelected;
					return m_bitmapAlternateItem;

			}
			if(selected)return m_bitmapCategoryItemSelected;
			return m_bitmapCategoryItem;
	
		}
		public void DrawCategory(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{
			// Category text is inset 5 pixels on each side.
			RECT rtext = new RECT(r.X + 5,r.Y,r.Width - 10, r.Height);

			if(selected)
			{
				gdi.Font = m_listFontSelected;
				gdi.TextColor = m_listColorSelected;
			}
			else
			{
				gdi.Font = m_listFont;
				gdi.TextColor = m_listColor;
			}

			gdi.DrawText(item.Name,rtext,WinCE.Win32.DT.TOP);

		}
		public void DrawName(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{
			// The name is trimmed, so surrounding spaces neither shift the text nor add to the
			// measured height used for the next line.
			string name = item.Name.Trim();
			RECT rname = new RECT(r.X+10,r.Y,r.Width-15,r.Height);
			if(selected)
			{
				gdi.Font = m_nameFontSelected;
				gdi.TextColor = m_nameColorSelected;
			}
			else
			{
				gdi.Font = m_nameFont;
				gdi.TextColor = m_nameColor;
			}
			gdi.DrawText(name,rname,WinCE.Win32.DT.TOP);
			Size s = gdi.GetTextExtent(name);
			// The number line starts one measured name-line height below the top.
			rname.Y +=s.Height;
			if(selected)
			{
				gdi.Font = m_phonenumberFontSelected;
				gdi.TextColor = m_phonenumberColorSelected;
			}
			else
			{
				gdi.Font = m_phonenumberFont;
				gdi.TextColor = m_phonenumberColor;
			}
			
			gdi.DrawText(((SpeedDialEntry)item).Number,rname,WinCE.Win32.DT.TOP);
			// The type column is at fixed x 160, not relative to r.X, so types line up across
			// rows.
			rname.X = 160;
			if(selected)
			{
				gdi.Font = m_phonenumberTypeFontSelected;
				gdi.TextColor = m_phonenumberTypeColorSelected;
			}
			else
			{
				gdi.Font = m_phonenumberTypeFont;
				gdi.TextColor = m_phonenumberTypeColor;
			}
			gdi.DrawText(((SpeedDialEntry)item).NumberType,rname,WinCE.Win32.DT.TOP);
			// Entries that have child items show an expand button 8 pixels in from the right edge
			// and 8 pixels down.
			if(item.Children != null)
			{
				m_bitmapExpandButton.BitBlt(gdi.hDC,r.X+r.Width-m_bitmapExpandButton.Width-8,r.Y + 8);
			}
			

		}

		public void DrawAlternate(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{
			// Alternate numbers are indented 25 pixels, further than entry names, and drawn with
			// the VCENTER flag.
			RECT rname = new RECT(r.X+25,r.Y,r.Width-20,r.Height);
			if(selected)
			{
				gdi.Font = m_phonenumberFontSelected;
				gdi.TextColor = m_phonenumberColorSelected;
			}
			else
			{
				gdi.Font = m_phonenumberFont;
				gdi.TextColor = m_phonenumberColor;
			}
			gdi.DrawText(((SpeedDialAlternateNumbers)item).Number,rname,WinCE.Win32.DT.VCENTER);
			// The type uses the same fixed column at x 160 as in DrawName.
			rname.X = 160;
			if(selected)
			{
				gdi.Font = m_phonenumberTypeFontSelected;
				gdi.TextColor = m_phonenumberTypeColorSelected;
			}
			else
			{
				gdi.Font = m_phonenumberTypeFont;
				gdi.TextColor = m_phonenumberTypeColor;
			}
			gdi.DrawText(((SpeedDialAlternateNumbers)item).NumberType,rname,WinCE.Win32.DT.VCENTER);

		}

		public override void DrawText(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{

			// The indent grows with nesting: 0 for categories, 5 for entries and 10 for
			// alternates. The same value is both the blit x-offset and the width of the slice
			// removed.
			int width = 0;
			int xposition = 0;
			Win32Bitmap bitmap = WhichBitmap(item,selected);
			switch(item.Type)
			{
				case Types.SpeedDialEntry:
					width += 5;
					break;
				case Types.SpeedDialEntryAlt:
					width += 10;
					break;
				case Types.StartHere:
					break;
			}
			xposition = width;
			if(bitmap != null)
			{
				// A frame wider than the row adds the overflow to the removed slice. For example,
				// a 240-pixel frame in a 230-pixel entry row removes 15 pixels and draws at x + 5.
				if(bitmap.Width > r.Width)width += bitmap.Width-r.Width;
				bitmap.BltWithVertSliceRemoved(gdi.hDC,r.X+xposition ,r.Y ,width);
			}
			else
			{
				Win32Bitmap.Fill(gdi.hDC,Color.LightBlue,r);
				
				// The white pen is created once on the first fallback paint and reused; the
				// finalizer disposes it.
				if(m_pen == null)m_pen = gdi.CreatePen(Color.White,Gdi.PenMode.Solid);
				gdi.Pen = m_pen;
				gdi.DrawRectangle(r);
			}
			// The text layout follows the type: entries and alternates return after their own
			// layout, and every other type is drawn as a category.
			switch(item.Type)
			{
				case Types.SpeedDialEntry:
					DrawName(gdi,index,selected,item,r);
					return;
				case Types.SpeedDialEntryAlt:
					DrawAlternate(gdi,index,selected,item,r);
					return;
			}
			DrawCategory(gdi,index,selected,item,r);


		}

		/// <summary>
		/// Nothing is erased here; the background comes from the frame bitmap or the fill in
		/// DrawText.
		/// </summary>
		public override void EraseBackground(Gdi gdi, bool selected, Rectangle r)
		{
		}
		public override void Render(JalbeVan.IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected,int tappedButton,bool pressed)
		{
			base.RenderRawItem(item,index,hDC,r,selected,tappedButton,pressed);
		}

	}
}
