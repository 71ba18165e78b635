/*
 * Renders a contact in a scrolling list: the name line on top, then one line per phone number,
 * with the number on the left and its type on the right. The constructor picks fonts and colours
 * by render type, then measures one line height for names and one for numbers. ItemHeight and
 * DrawText both rely on those two heights, so the list's row sizes and the drawn lines match.
 * Render skips contacts with no numbers and otherwise goes through the base RenderRawItem, which
 * calls back into EraseBackground and DrawText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class ScrollContactItemThemeElement : ThemeElement
	{
		private FontGdi m_lastNameFont;
		private FontGdi m_firstNameFont;
		private FontGdi m_phoneNumberFont;
		private FontGdi m_phoneNumberTypeFont;
		private FontGdi m_lastNameFontSelected;
		private FontGdi m_firstNameFontSelected;
		private FontGdi m_phoneNumberFontSelected;
		private FontGdi m_phoneNumberTypeFontSelected;
		private Color  m_lastNameColor;
		private Color  m_firstNameColor;
		private Color  m_phoneNumberColor;
		private Color  m_phoneNumberTypeColor;
		private Color  m_lastNameColorSelected;
		private Color  m_firstNameColorSelected;
		private Color  m_phoneNumberColorSelected;
		private Color  m_phoneNumberTypeColorSelected;

		private int	m_nameHeight;
		private int m_numberHeight;

		public ScrollContactItemThemeElement(ThemeElementCreate tec):base(tec)
		{
			// The large style takes every font and colour, normal and selected, from the shared
			// caches keyed by TellyFonts ids.
			switch(tec.RenderType)
			{
				case (int)RenderTypes.ScrollContactLarge:
					{
						m_firstNameFont  = CachedFonts.GetFont((int)TellyFonts.Contact_firstNameFont);
						m_lastNameFont   = CachedFonts.GetFont((int)TellyFonts.Contact_lastNameFont);
						m_phoneNumberFont = CachedFonts.GetFont((int)TellyFonts.Contact_phoneNumberFont);
						m_phoneNumberTypeFont = CachedFonts.GetFont((int)TellyFonts.Contact_phoneNumberTypeFont);
						m_firstNameFontSelected = CachedFonts.GetFont((int)TellyFonts.Contact_firstNameFontSelected);
						m_lastNameFontSelected = CachedFonts.GetFont((int)TellyFonts.Contact_lastNameFontSelected);
						m_phoneNumberFontSelected = CachedFonts.GetFont((int)TellyFonts.Contact_phoneNumberFontSelected);
						m_phoneNumberTypeFontSelected = CachedFonts.GetFont((int)TellyFonts.Contact_phoneNumberTypeFontSelected);
						m_firstNameColor = CachedColors.GetColor((int)TellyFonts.Contact_firstNameFont);
						m_lastNameColor = CachedColors.GetColor((int)TellyFonts.Contact_lastNameFont);
						m_phoneNumberColor = CachedColors.GetColor((int)TellyFonts.Contact_phoneNumberFont);
						m_phoneNumberTypeColor = CachedColors.GetColor((int)TellyFonts.Contact_phoneNumberTypeFont);
						m_firstNameColorSelected = CachedColors.GetColor((int)TellyFonts.Contact_firstNameFontSelected);
						m_lastNameColorSelected = CachedColors.GetColor((int)TellyFonts.Contact_lastNameFontSelected);
						m_phoneNumberColorSelected = CachedColors.GetColor((int)TellyFonts.Contact_phoneNumberFontSelected);
						m_phoneNumberTypeColorSelected = CachedColors.GetColor((int)TellyFonts.Contact_phoneNumberTypeFontSelected);
					}	
					break;
				// The small style builds its normal fonts directly with fixed sizes and uses black
				// text normally and white text when selected.
				case (int)RenderTypes.ScrollContactSmall:
					{
						m_firstNameFont =  (FontGdi)FontCache.CreateFont("Tahoma",10,FontStyle.Regular);
						m_lastNameFont =  (FontGdi)FontCache.CreateFont("Tahoma",10,FontStyle.Bold);
						m_phoneNumberFont = (FontGdi)FontCache.CreateFont("Frutgier Lino",8,FontStyle.Regular);
						m_phoneNumberTypeFont = (FontGdi)FontCache.CreateFont("Frutgier Lino",8,FontStyle.Bold);
						m_firstNameColor = Color.Black;
						m_lastNameColor = Color.Black;
						m_phoneNumberColor = Color.Black;
						m_phoneNumberTypeColor = Color.Black;
						m_firstNameColorSelected = Color.White;
						m_lastNameColorSelected = Color.White;
						m_phoneNumberColorSelected = Color.White;
						m_phoneNumberTypeColorSelected = Color.White;
					}
					break;
			}
			// A temporary window DC is needed only to measure text. The Gdi wrapper is disposed in
			// finally before the DC is released.
			IntPtr hdc = Win32.GetDC(tec.hWnd);
			Gdi gdi = Gdi.FromHdc(hdc);
			try
			{
				gdi.Font = m_firstNameFont;
				// Measuring "HQ" gives the height of one line in the first-name font, which is
				// also used for the whole name line.
				m_nameHeight = gdi.GetTextExtent("HQ").Height;
				gdi.Font = m_phoneNumberFont;
				m_numberHeight = gdi.GetTextExtent("HQ").Height;
			}
			finally
			{
				gdi.Dispose(); 
			}
			Win32.ReleaseDC(tec.hWnd,hdc);
		}
		public override int ItemHeight(int NumberCount)
		{
			// One name line plus one line per number. For example, a name height of 16 with three
			// numbers of 12 gives 52.
			return m_nameHeight + NumberCount*m_numberHeight;
		}

		public override void DrawText(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{
			RECT rname = new RECT(r.X+5,r.Y,r.Width-10,m_nameHeight);
			Contact c = (Contact)item;
			if(selected)
			{
				gdi.Font = m_lastNameFontSelected;
				gdi.TextColor = m_lastNameColorSelected;
			}
			else
			{
				gdi.Font = m_lastNameFont;
				gdi.TextColor = m_lastNameColor;
			}
			// Without a first name the full Name is drawn in the last-name font. Otherwise the row
			// reads "Last, First" in two fonts.
			if(c.FirstName == null)
				gdi.DrawText(c.Name,rname,Win32.DT.TOP);
			else
			{
				// The last name is measured in its own font before switching, so the first name
				// can start exactly where it ends.
				int lastnamesize = gdi.GetTextExtent(c.LastName).Width;
				gdi.DrawText(c.LastName,rname,Win32.DT.TOP);
				if(selected)
				{
					gdi.Font = m_firstNameFontSelected;
					gdi.TextColor = m_firstNameColorSelected;
				}
				else
				{
					gdi.Font = m_firstNameFont;
					gdi.TextColor = m_firstNameColor;
				}
				
				// Shifts the rectangle past the last name for ", First" and then restores it, so
				// the number lines below start at the original left edge.
				rname.X += lastnamesize;
				rname.Width-=lastnamesize;
				gdi.DrawText(", "+c.FirstName,rname,Win32.DT.TOP);
				rname.X -= lastnamesize;
				rname.Width+=lastnamesize;
			}

			// Number lines start just below the name line, each one number-height tall.
			int current = ((Contact)item).SelectedNumber;
			rname.Height = m_numberHeight;
			rname.Y += m_nameHeight;
			for(int n=0;n<c.NumberCount;n++)
			{
				// In a selected contact, the currently chosen number gets a blue bar behind it.
				if(selected && n == current)
				{
					Win32Bitmap.Fill(gdi.hDC,Color.Blue,rname.X,rname.Y,rname.Width,rname.Height);
				}

				if(selected)
				{

					gdi.Font = m_phoneNumberFontSelected;
					gdi.TextColor = m_phoneNumberColorSelected;
				}
				else
				{
					gdi.Font = m_phoneNumberFont;
					gdi.TextColor = m_phoneNumberColor;
				}
				gdi.DrawText(c.Number(n,NumberFormats.Plain),rname,Win32.DT.TOP);
				if(selected)
				{
					gdi.Font = m_phoneNumberTypeFontSelected;
					gdi.TextColor = m_phoneNumberTypeColorSelected;
				}
				else
				{
					gdi.Font = m_phoneNumberTypeFont;
					gdi.TextColor = m_phoneNumberTypeColor;
				}
				// The type is drawn in the same rectangle as the number but right-aligned, so both
				// share one line.
				gdi.DrawText(c.Number(n,NumberFormats.Type),rname,Win32.DT.RIGHT);
				rname.Y += m_numberHeight;
			}
		}

		public override void EraseBackground(Gdi gdi, bool selected, Rectangle r)
		{
			if(selected)
			{
				// Only selected rows are filled; unselected rows leave whatever is already painted
				// behind them.
				Win32Bitmap.Fill(gdi.hDC,BackSelected,r.X,r.Y,r.Width,r.Height);
			}
		}
		public override void Render(JalbeVan.IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected,int tappedButton,bool pressed)
		{
			// Contacts without any phone number are not drawn at all.
			if(((Contact)item).NumberCount == 0) return;

			base.RenderRawItem(item, index, hDC, r, selected,tappedButton,pressed );
		}
	}
}
