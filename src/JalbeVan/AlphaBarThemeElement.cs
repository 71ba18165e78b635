using System;
using System.Collections ;
using System.Drawing ;
using WinCE ;

namespace JalbeVan
{
	/// <summary>
	/// Summary description for AlphaBarThemeElement.
	/// </summary>
	public class AlphaBarThemeElement : ThemeElement
	{
		/// <summary>
		/// Letters are drawn from six prebuilt strips, one row per alphabar element, stacked top to
		/// bottom in element order.
		/// </summary>
		FontGdi m_normalFont = (FontGdi) FontCache.CreateFont ("Tahoma", 8) ;	
		FontGdi m_zoomedFont = (FontGdi) FontCache.CreateFont ("Tahoma", 16) ;	

		Win32Bitmap m_leftTab ;									
		Win32Bitmap m_rightTab ;

		// We need 2 hDC's per letter:
		Win32Bitmap m_Normal	 , m_NormalSelected ;
		Win32Bitmap m_rightActive, m_leftActive ;
		Win32Bitmap m_rightZoomed, m_leftZoomed ;
		

		/// <summary>
		/// Render draws nothing until BuildCaches has set this.
		/// </summary>
		bool m_cachesBuilt = false ;
		IntPtr m_hwnd ;

		int m_ZoomedHeight ;
		int m_NormalHeight ;
	
		int m_normalWidth ;
		int m_ActiveWidth ;
		int m_ActiveSelectedWidth ;
		int m_indent ;

		int m_mouseHitWidth ;

		public AlphaBarThemeElement (ThemeElementCreate tec) : base (tec)
		{
			m_leftTab  = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.AlphabarTabLeft) ;
			m_rightTab = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.AlphabarTabRight) ;
							
			m_hwnd = tec.hWnd ;

			m_NormalHeight = m_leftTab.Height ;
			// Zoomed rows have a fixed height, while normal and active rows take the tab bitmap's
			// height.
			m_ZoomedHeight = 26 ;

			m_indent = 10 ;
			m_mouseHitWidth = 20 ;
		}

		/// <summary>
		/// Active tabs share the normal row height. Any unknown type yields 1.
		/// </summary>
		public int ItemHeight (AlphaBarTabType type)
		{
			switch (type)
			{
				case AlphaBarTabType.Normal:	return m_NormalHeight ;
				case AlphaBarTabType.Active:	return m_NormalHeight ;
				case AlphaBarTabType.Zoomed:	return m_ZoomedHeight ;
				default:						return 1 ;
			}
		}

		public int BarWidth (AlphaBarTabType type)
		{
			switch (type)
			{
				case AlphaBarTabType.Normal:	return m_normalWidth ;
				case AlphaBarTabType.Active:	return m_ActiveWidth ;
				case AlphaBarTabType.Zoomed:	return m_ActiveWidth ;
				default:						return 1 ;
			}
		}

		/// <summary>
		/// Draws one letter into row index of all six strips. A row starts at index times the row
		/// height, so index 3 with 20-pixel rows starts at y 60.
		/// </summary>
		void BuildLetterCache (int index, string letter)
		{
			
			// The bitmaps we want to create

			// Couple of alignment functions
			int UpOffset = 2 ;							// Some letters use more vertical space -> move up & render clipped

			int y = index * m_NormalHeight - UpOffset ;	// Normal & active is the same height
			Rectangle r = new Rectangle (0, index * m_NormalHeight, m_normalWidth, m_NormalHeight) ;
			WinCE.Win32.RECT rC = new WinCE.Win32.RECT (r) ;
			
			// Normal diagonal fill
			Win32Bitmap.Fill (m_Normal.hMemDC, this.BackNormal, r) ;

			using (Gdi g = Gdi.FromHdc (m_Normal.hMemDC))
			{
				g.Font = m_normalFont ;
				g.TextColor = this.ForeNormal ;

				g.ExtTextOut (1, y, letter) ;
			}

			// Selected diagonal fill
			Win32Bitmap.Fill (m_NormalSelected.hMemDC, this.BackSelected, r) ;
			
			using (Gdi g = Gdi.FromHdc (m_NormalSelected.hMemDC))
			{
				g.Font = m_normalFont ;
				g.TextColor = this.ForeSelected ;

				g.ExtTextOut (1, y, letter) ;
			}

			// From here on the active and zoomed strips are drawn, and they are as wide as the tab
			// bitmap.
			r.Width	= m_ActiveSelectedWidth ;
			rC.Width = r.Width ;

			// Right part of the tab
			m_rightTab.BitBlt (m_rightActive.hMemDC, 0, r.Y) ;

			using (Gdi g = Gdi.FromHdc (m_rightActive.hMemDC))
			{				
				g.Font = m_normalFont ;
				g.TextColor = Color.Black ;

				g.ExtTextOut (2, y, letter) ;
			}

			// Left part of the tab
			m_leftTab.BitBlt (m_leftActive.hMemDC, 0, r.Y) ;

			using (Gdi g = Gdi.FromHdc (m_leftActive.hMemDC))
			{				
				g.Font = m_normalFont ;
				g.TextColor = Color.Black ;

				int extX = g.GetTextExtent (letter).Width ;

				// Right-aligns the letter on the left tab, 3 pixels in from the edge.
				g.ExtTextOut (this.m_ActiveSelectedWidth - extX - 3, y, letter) ;
			}

			// Normalize for greater heights
			r.Height = m_ZoomedHeight ;
			// Zoomed strips use their own row height, so row 3 starts at 78 rather than at 3 × the
			// normal height.
			r.Y = m_ZoomedHeight * index ;
			rC.Height = r.Height ;
			rC.Y = r.Y ;

			y = r.Y - UpOffset ;	// Shift to the new Y-pos

			// Right & Zoomed
			m_rightTab.StretchBlt (m_rightZoomed.hMemDC, 0, r.Y, 0, 0, this.m_ActiveSelectedWidth, this.m_ZoomedHeight, m_rightTab.Width, m_rightTab.Height) ;

			using (Gdi g = Gdi.FromHdc (m_rightZoomed.hMemDC))
			{				
				g.Font = m_zoomedFont ;
				g.TextColor = Color.Black ;

				g.ExtTextOut (2, y, letter) ;
			}

			// Left & Zoomed
			m_leftTab.StretchBlt (m_leftZoomed.hMemDC, 0, r.Y, 0, 0, this.m_ActiveSelectedWidth, this.m_ZoomedHeight, m_leftTab.Width, m_leftTab.Height) ;

			using (Gdi g = Gdi.FromHdc (m_leftZoomed.hMemDC))
			{				
				g.Font = m_zoomedFont ;
				g.TextColor = Color.Black ;

				int extX = g.GetTextExtent (letter).Width ;

				g.ExtTextOut (this.m_ActiveSelectedWidth-extX-4, y, letter) ;
			}
		}

		/// <summary>
		/// Every element must be an AlphaBarElement. The strips are sized from the element count,
		/// so rows beyond that count are never drawn.
		/// </summary>
		public void BuildCaches (ArrayList alphabarElements)
		{
			m_cachesBuilt = true ;

			// Two settings we need

			// Settings
			m_normalWidth = 10 ;
			m_ActiveSelectedWidth = this.m_leftTab.Width ;
			// For example, a 40-pixel tab bitmap gives a 30-pixel unselected active tab with the
			// indent of 10.
			m_ActiveWidth = m_ActiveSelectedWidth - m_indent ;		// When indenting it is the width of every normal element			

			// Create our memory bitmaps for each letter in the index listing
			m_Normal			= new Win32Bitmap (m_hwnd, m_normalWidth, m_NormalHeight * alphabarElements.Count) ;
			m_NormalSelected	= new Win32Bitmap (m_hwnd, m_normalWidth, m_NormalHeight * alphabarElements.Count) ;

			m_rightActive		= new Win32Bitmap (m_hwnd, m_ActiveSelectedWidth, m_NormalHeight * alphabarElements.Count) ;
			m_leftActive		= new Win32Bitmap (m_hwnd, m_ActiveSelectedWidth, m_NormalHeight * alphabarElements.Count) ;

			m_rightZoomed		= new Win32Bitmap (m_hwnd, m_ActiveSelectedWidth, m_ZoomedHeight * alphabarElements.Count) ;
			m_leftZoomed		= new Win32Bitmap (m_hwnd, m_ActiveSelectedWidth, m_ZoomedHeight * alphabarElements.Count) ;
			
			// Render text & buttons into them
			for (int index = 0 ; index < alphabarElements.Count ; index++)
			{
				BuildLetterCache (index, ((AlphaBarElement) alphabarElements[index]).Letter) ;
			}
		}

		/// <summary>
		/// Copies r.Height rows of one letter's strip row into hDC. Normal tabs use the narrow
		/// strips, and active or zoomed tabs use the tab strips.
		/// </summary>
		public void Render (
			IntPtr hDC,
			Rectangle r,
			int index, bool selected, bool left, AlphaBarTabType tabType)
		{
			if (m_cachesBuilt == false)
				return ;
			
			Win32Bitmap bm ;
			int y, xSource, xOffset, xCount ;	// Location and stuff

						
			y = index * m_NormalHeight ;

			// Smaller widths -> make the bar show indents
			switch (tabType)
			{
				// We have two widhts, normal : We only need normal & selected
				case AlphaBarTabType.Normal:
				default:
					if (selected)
						bm = m_NormalSelected ;
					else	
						bm = m_Normal ;
					
					// just render from the left
					if (left)
						{
						xSource = r.X ;
						xOffset = 0 ;
						xCount = m_normalWidth ;
						}
					// render it aligned to the right groundline
					else
						{
						xSource = r.X + r.Width - m_normalWidth ;
						xOffset = 0 ;
						xCount = m_normalWidth ;
						}

					break ;

				// 2 widths: active&zoomed
				case AlphaBarTabType.Zoomed:
				case AlphaBarTabType.Active:

					// Zoomed strips use taller rows, so the row offset must be recomputed.
					if (tabType == AlphaBarTabType.Zoomed)
						y = index * m_ZoomedHeight ;

					if (left )
					{					
						// left/right
						if (tabType == AlphaBarTabType.Active)
							bm = m_leftActive ;
						else
							bm = m_leftZoomed ;
					
						// big or small?
						if (selected)
						{
							xSource = r.X ; 							
							xOffset = 0 ;
							xCount = m_ActiveSelectedWidth ;	       
						}
						else
						{
							// An unselected left tab skips the first indent columns of its strip.
							// This keeps the right-aligned letter and drops part of the tab's left
							// side.
							xOffset = m_ActiveSelectedWidth-m_ActiveWidth ; 							
							xSource = r.X ;
							xCount = m_ActiveWidth ;	       
						}						
					}
					else
					{
						// left/right
						if (tabType == AlphaBarTabType.Active)
							bm = m_rightActive ;
						else
							bm = m_rightZoomed ;
					
						// big or small?
						if (selected)
							xCount = m_ActiveSelectedWidth ;
						else
							xCount = m_ActiveWidth ;

						xOffset = 0 ;

						// Places the xCount columns flush against the right edge of r, whether or
						// not the tab is selected.
						xSource = r.X + r.Width - xCount ; 							
					}

					break ;
			}

			bm.BitBlt (hDC, xSource, r.Y, xOffset, y, xCount, r.Height) ;
		}
	}
}
