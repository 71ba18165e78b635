/*
 * Draws one contact row in a scrolling list. The first line shows the last name in bold followed
 * by ", " and the first name; each phone number then gets its own line, with the plain number at
 * the left and its type right-aligned. The constructor picks large or small fonts from the render
 * type and measures the name and number line heights once, and ItemHeight adds them up so that the
 * rows DrawText draws fit. Render skips contacts with no numbers and otherwise passes the row to
 * the base class's RenderRawItem, while EraseBackground fills the row only when it is selected.
 */
using System;
using WinCE ;
using System.Windows.Forms ;
using System.Drawing      ;

namespace JalbeVan
{
	/// <summary>
	/// Summary description for ScrollContactItemThemeElement.
	/// </summary>
	public class ScrollContactItemThemeElement : ThemeElement
	{
		// Fonts
		FontGdi m_lastNameFont ;
		FontGdi m_firstNameFont ;
		FontGdi m_phoneNumberFont ;
		FontGdi m_phoneNumberTypeFont ;

		int     m_nameHeight ;
		int		m_numberHeight ;
		/// <summary>
		/// Constructs the ThemeElement, RenderType indicates the "small" or the "big" rendering.
		/// </summary>
		/// <param name="tec"></param>
		public ScrollContactItemThemeElement ( ThemeElementCreate tec ) : base (tec)
		{
			// Render types other than the two listed leave all four fonts null.
			switch (tec.RenderType)
			{
				case (int)RenderTypes.ScrollContactLarge: //CtRenderBigCondensedItem:
				{
					m_firstNameFont = (FontGdi) FontCache.CreateFont ("Tahoma", 14) ;
					m_lastNameFont = (FontGdi) FontCache.CreateFont ("Tahoma", 14, System.Drawing.FontStyle.Bold) ;
					m_phoneNumberFont = (FontGdi) FontCache.CreateFont ("Frutgier Lino", 12) ;
					m_phoneNumberTypeFont = (FontGdi) FontCache.CreateFont ("Frutgier Lino", 12, System.Drawing.FontStyle.Bold) ;
					break ;
				}

				case (int)RenderTypes.ScrollContactSmall: //CtRenderSmallCondensedItem:
				{
					m_firstNameFont = (FontGdi) FontCache.CreateFont ("Tahoma", 10) ;
					m_lastNameFont = (FontGdi) FontCache.CreateFont ("Tahoma", 10, System.Drawing.FontStyle.Bold) ;					
					m_phoneNumberFont = (FontGdi) FontCache.CreateFont ("Frutgier Lino", 8) ;
					m_phoneNumberTypeFont = (FontGdi) FontCache.CreateFont ("Frutgier Lino", 8, System.Drawing.FontStyle.Bold) ;
					break ;
				}
			}

			// Heights first name, number
			IntPtr hDC = Win32.GetDC (tec.hWnd) ;
			// Line heights come from measuring "HQ" with a temporary DC of the window, which is
			// released right after the measuring.
			using (Gdi g = Gdi.FromHdc (hDC))
			{
				g.Font = m_firstNameFont ;
				m_nameHeight = g.GetTextExtent ("HQ").Height ;

				g.Font = m_phoneNumberFont ;
				m_numberHeight = g.GetTextExtent ("HQ").Height ;
			}
			Win32.ReleaseDC (tec.hWnd, hDC) ;
		}

		public override int ItemHeight (int NumberCount)
		{
			return m_nameHeight + NumberCount * (m_numberHeight) ;
		}
 
		public override void DrawText (Gdi gdi, int index, bool selected, IItem item, Rectangle r)
		{	
			// The text area is inset 5 pixels on each side and is one name line tall.
			WinCE.Win32.RECT rC = new WinCE.Win32.RECT (r.X + 5, r.Y, r.Width - 10, this.m_nameHeight) ;

			Contact c = (Contact) item ;

			// Last name, first name

			gdi.Font = this.m_lastNameFont ;
			// Without a first name, the whole Name is drawn in the bold last-name font.
			if (c.FirstName == null)
			{
				gdi.DrawText (c.Name, rC, WinCE.Win32.DT.TOP) ;
			}
			else
			{
				int lastWidth = gdi.GetTextExtent (c.LastName).Width ;
				
				// Last name
				gdi.DrawText (c.LastName, rC, WinCE.Win32.DT.TOP) ;	

				// First name				
				gdi.Font = this.m_firstNameFont ;
				// The first name starts where the measured last name ends, and the width shrinks
				// to match; both are restored afterward so the number lines use the full inset
				// width.
				rC.X += lastWidth ;	
				rC.Width -= lastWidth ;									
				gdi.DrawText (", " + c.FirstName, rC, WinCE.Win32.DT.TOP) ;

				// restore
				rC.X -= lastWidth ;	
				rC.Width += lastWidth ;					
			}

			int selectedNumber = ((Contact) item).SelectedNumber ;

			rC.Height = this.m_numberHeight ;
			rC.Y = r.Y + this.m_nameHeight ;
			
			for (int i = 0 ; i < c.NumberCount ; i++)
			{
				// Only the contact's selected number gets the blue band, and only when the row
				// itself is selected.
				if (selected && i == selectedNumber)
					Win32Bitmap.Fill (gdi.hDC, Color.Blue, rC.X, rC.Y, rC.Width, rC.Height) ;
					
				gdi.Font = this.m_phoneNumberFont ;			
				gdi.DrawText (c.Number (i, NumberFormats.Plain), rC, WinCE.Win32.DT.TOP) ;		

				gdi.Font = this.m_phoneNumberTypeFont ;
				// The type is drawn in the same rectangle, right-aligned, so it shares the line
				// with the number.
				gdi.DrawText (c.Number (i, NumberFormats.Type), rC, WinCE.Win32.DT.TOP|WinCE.Win32.DT.RIGHT) ;						

				rC.Y += this.m_numberHeight ;
			}
		}
		
		public override void EraseBackground (Gdi gdi, bool selected, Rectangle r)
		{
			// Unselected rows are left untouched.
			if (selected)
				Win32Bitmap.Fill (gdi.hDC, this.BackSelected, r.X, r.Y, r.Width, r.Height) ;
		}

		public override void Render (
			IItem item, 
			int index, int tapindex,
			IntPtr hDC,
			Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			// A contact with no numbers draws nothing, not even its name.
			if (((Contact) item).NumberCount == 0)
				return ;

			this.RenderRawItem (item, index, hDC, r, selected, tappedButton, pressed) ;
		}
	}
}
