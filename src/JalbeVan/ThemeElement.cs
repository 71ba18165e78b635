/*
 * Holds the colors, fonts, bitmaps, size and attached buttons for one themed list item, and draws
 * that item to a device context. An element is built either by copying another element or from a
 * ThemeElementCreate record. The record path gets fonts from FontCache and bitmaps from the same
 * theme's elements, from files or from BitmapCache, then picks a height and width from a size
 * code. Each Render overload wraps the caller's hDC in a Gdi, selects font and text color, erases
 * the background, draws buttons and then draws text, disposing the Gdi in a finally block. TapType
 * hit-tests a point against the buttons and returns 1 when none is hit.
 */
using System;
using System.Collections;
using System.Drawing;
using WinCE;

namespace JalbeVan
{
	public class ThemeElement : IThemeElement
	{
		// Rendering Type
		public int m_renderType;

		// Font and Color information
		public Color m_ForeNormal, m_BackNormal, m_ForeSelected, m_BackSelected;
		public FontGdi m_FontNormal, m_FontSelected;

		// Image Information
		public Win32Bitmap m_Background;
		public Win32Bitmap m_BackgroundSelected;
		public Win32Bitmap m_itemBitmap;
		public Win32Bitmap m_itemBitmapSelected;

		// Dimensions. -2: item height, -1: Background Height, 0: Automatic From Font, Normal [value]
		public int m_Height;
		public int m_Width;

		// Rendering Coordinates.

		public bool m_DrawBackground;
		public bool m_DrawBackgroundBitmap;
		public int m_RenderX;
		public int m_RenderY;

		//Related Button Themes
		ArrayList m_buttons;
		ITheme m_theme;

		/// <summary>
		/// Pixel inset where automatically placed buttons start; DrawButtons also uses it as the
		/// right-hand inset, and TapType uses the same start so hit-testing lines up with the
		/// left-to-right layout.
		/// </summary>
		private int m_autoButtonStartX = 1;


		/// <summary>
		/// Copies another element's settings; a null source leaves every field at its default, with
		/// no theme and no button list. Item bitmaps and m_autoButtonStartX are not copied. The
		/// copy's button list is a new ArrayList, so adding or removing buttons on one element does
		/// not change the other's list.
		/// </summary>
		public ThemeElement(ThemeElement StartingElementImage)
		{
			if(StartingElementImage != null)
			{
				m_theme = StartingElementImage.Theme;
				m_DrawBackground = StartingElementImage.DrawBackground;
				m_renderType = StartingElementImage.RenderType;
				m_ForeNormal = StartingElementImage.ForeNormal;
				m_BackNormal = StartingElementImage.BackNormal;
				m_ForeSelected = StartingElementImage.ForeSelected;
				m_BackSelected = StartingElementImage.BackSelected;
				m_FontNormal = StartingElementImage.FontNormal;
				m_FontSelected = StartingElementImage.FontSelected;
				m_Background = StartingElementImage.Background;
				m_BackgroundSelected = StartingElementImage.BackgroundSelected;
				m_Height = StartingElementImage.Height;
				m_Width = StartingElementImage.Width;
				m_RenderX = StartingElementImage.RenderX;
				m_RenderY = StartingElementImage.RenderY;
				m_DrawBackground = StartingElementImage.DrawBackground;
				m_DrawBackgroundBitmap = StartingElementImage.DrawBackgroundBitmap;
				if(StartingElementImage.Buttons != null)
				{
					m_buttons = new ArrayList();
					for(int i = 0; i < StartingElementImage.Buttons.Count; i++)
					{
						m_buttons.Add((ButtonThemeElement)StartingElementImage.Buttons[i]);
					}
				}
			}
		}

		public ThemeElement(ThemeElementCreate tec)
		{
			m_theme = tec.Theme;
			// The record's list is kept as-is, not copied, so AddButton and RemoveButton on this
			// element also change tec.Buttons.
			m_buttons = tec.Buttons;
			m_renderType = tec.RenderType;
			m_DrawBackground = tec.DrawBackground;
			m_ForeNormal = tec.ForeNormal;
			m_BackNormal = tec.BackNormal;
			m_ForeSelected = tec.ForeSelected;
			m_BackSelected = tec.BackSelected;
			m_DrawBackground = tec.DrawBackground;
			m_DrawBackgroundBitmap = tec.DrawBackgroundBitmap;
			// An explicit, non-empty FontGdi wins; otherwise a font is built from the family, size
			// and style fields through FontCache.
			if(!tec.FontGdi_Normal.IsEmpty)
				m_FontNormal = tec.FontGdi_Normal;
			else
				m_FontNormal = (WinCE.FontGdi)FontCache.CreateFont(tec.FontNormalFamily,tec.FontNormalSize,tec.FontNormalStyle);
			if(!tec.FontGdi_Selected.IsEmpty)
				m_FontSelected = tec.FontGdi_Selected;
			else
				m_FontSelected = (WinCE.FontGdi)FontCache.CreateFont(tec.FontSelectedFamily,tec.FontSelectedSize,tec.FontSelectedStyle);
			m_RenderX = tec.RenderX;
			m_RenderY = tec.RenderY;

			// Normal, unselected Background bitmap
			if(tec.BackgroundFileName == null)
				Background = null;
			else
				Background = FindBitmap(tec, tec.BackgroundFileName);

			// Select background bitmap.
			if(tec.BackgroundSelectedFileName == null)
				BackgroundSelected = Background;
			else
				BackgroundSelected = FindBitmap(tec, tec.BackgroundSelectedFileName);


			// If another ID is provided for the background, use it instead of the supplied string (even if the string was supplied).
			// Normal, unselected Background bitmap
			if(tec.idBackground != -1)
			{
				// A cache id other than -1 replaces the file-based background only when the cache
				// returns a bitmap. BackgroundSelected was already set from the file-based
				// Background, so it does not follow this override.
				Win32Bitmap lb = BitmapCache.GetBitmap(tec.idBackground);
				if(lb != null)
					Background = lb;
			}

			// Select background bitmap.
			if(tec.idBackgroundSelected != -1)
			{
				Win32Bitmap lb = BitmapCache.GetBitmap(tec.idBackgroundSelected);
				if(lb != null)
					BackgroundSelected = lb;
			}


			// Search the bitmap cache for the next item bitmap.
			m_itemBitmap = BitmapCache.GetBitmap(tec.idItemBitmap);
			// Search the bitmap cache for the next selected item bitmap.
			m_itemBitmapSelected = BitmapCache.GetBitmap(tec.idItemBitmapSelected);
			// Size codes: -2 takes the item bitmap's size and -1 takes the background bitmap's
			// size. If that bitmap is null, the exception is swallowed and Height and Width stay
			// 0. 0 measures the fonts, and any other value is used directly.
			switch(tec.Height)
			{
				case -2:	// Use item height.
					// Until the item is sent to the renderer, we don't know the height, so use the height of the background bitmaps.
					try
					{
						Height = m_itemBitmap.Height;
						Width = m_itemBitmap.Width;
					}
					catch{}
					break;
				case -1:	// Use bitmap height.
					try
					{
						Height = Background.Height;
						Width = Background.Width;
					}
					catch{}
					break;
				case 0:		// Automatic Sizing.
					IntPtr hdc = WinCE.Win32.GetDC(tec.hWnd);
					Gdi gdi = Gdi.FromHdc(hdc);
					try
					{
						gdi.Font = FontNormal;
						// "Hgy" has both tall and descending letters, so its extent covers the
						// full line height; the larger result of the two fonts is kept, so a
						// selected item never clips.
						Height = gdi.GetTextExtent("Hgy").Height;
						gdi.Font = FontSelected;
						Height = Math.Max(Height,gdi.GetTextExtent("Hgy").Height);
					}
					finally
					{
						if(gdi != null)
							gdi.Dispose();
					}
					WinCE.Win32.ReleaseDC(tec.hWnd,hdc);
					// A width is measured only when tec.Width is also 0; otherwise Width is not
					// assigned in this case and keeps its default.
					if(tec.Width == 0)
					{
						hdc = WinCE.Win32.GetDC(tec.hWnd);
						Gdi gdiw = Gdi.FromHdc(hdc);
						try
						{
							gdiw.Font = FontNormal;
							Width = gdiw.GetTextExtent("W").Width;
							gdiw.Font = FontSelected;
							Width = Math.Max(Width,gdiw.GetTextExtent("W").Width);
						}
						finally
						{
							if(gdiw != null)
								gdiw.Dispose();
						}
						WinCE.Win32.ReleaseDC(tec.hWnd,hdc);

					}
					break;
				default: // Manually sized.
					// For example, tec.Height 24 with tec.Width 100 gives a 24-by-100 element with
					// no measuring.
					Height = tec.Height;
					Width = tec.Width;
					break;
			}
		}
		
		/// <summary>
		/// Reuses a bitmap already loaded for the same file so it is not loaded twice. The search
		/// stops at the first match and checks only each element's Background. Elements are matched
		/// by exact runtime type name, so subclasses are skipped. With no match, a new Win32Bitmap
		/// is loaded for tec.hWnd.
		/// </summary>
		public Win32Bitmap FindBitmap(ThemeElementCreate tec, string filename)
		{
			Win32Bitmap retVal = null;
			for(int i = 0; i < tec.Theme.Count && retVal == null; i++)
			{
				IThemeElement ite = tec.Theme.IThemeElementByIndex(i);
				string name = ite.GetType().Name;
				if(name == "ThemeElement")
				{
					ThemeElement te = (ThemeElement)ite;
					Win32Bitmap lb = te.Background;
					if(lb != null)
					{
						if(lb.HasSameFileName(filename))
						{
							retVal = lb;
						}
					}
				}
			}
			if(retVal == null)
				retVal = new Win32Bitmap(filename, tec.hWnd);

			return retVal;
		}


		#region ITheme Members
		public ITheme Theme
		{
			get{return m_theme;}
		}

		#endregion

		/// <summary>
		/// Sets only font and text color; background colors are applied in EraseBackground.
		/// </summary>
		public virtual void SelectFontsAndColors(Gdi gdi, bool selected)
		{
			if(selected == true)
				gdi.Font = FontSelected;
			else
				gdi.Font = FontNormal;

			if(selected == true)
				gdi.TextColor = ForeSelected;
			else
				gdi.TextColor = ForeNormal;
		}

		public virtual void EraseBackground(Gdi gdi, bool selected, Rectangle r)
		{
			// A solid fill is used when DrawBackground is set or there is no bitmap. Otherwise
			// Background is tiled only if DrawBackgroundBitmap is true, in both selected and
			// normal states. When that flag is false, nothing is painted.
			if(DrawBackground == true || Background == null)
			{
				if(selected == true)
					Win32Bitmap.Fill(gdi.hDC, BackSelected, r.Left, r.Top, r.Width, r.Height);
				else
					Win32Bitmap.Fill(gdi.hDC, BackNormal, r.Left, r.Top, r.Width, r.Height);
			}
			else
			{
				if(DrawBackgroundBitmap == true)
					Background.TileBlt(gdi.hDC, r.Left, r.Top, r.Width, r.Height);
			}
		}

		public virtual void DrawText(Gdi gdi, bool selected, IItem item, Rectangle r)
		{
			// An index of -1 stands for no particular row index.
			DrawText(gdi, -1, selected, item, r);
		}

		public virtual void DrawText(Gdi gdi, bool selected, string text, Rectangle r)
		{
			DrawText(gdi, -1, selected, text, r);
		}
		
		public virtual void DrawText(Gdi gdi, int index, bool selected, IItem item, Rectangle r)
		{
			// Draws item.Name, not RenderedName, starting 2 pixels right of r.X.
			gdi.DrawText(item.Name, new Win32.RECT(r.X+2,r.Y,r.Width-2,r.Height), Win32.DT.TOP);
		}
		
		public virtual void DrawText(Gdi gdi, int index, bool selected, string text, Rectangle r)
		{
			DrawText(gdi, index, selected, text, Win32.DT.TOP, r);
		}

		public virtual void DrawText(Gdi gdi, int index, bool selected, string text, Win32.DT DT, Rectangle r)
		{
			// Uses the same 2-pixel left inset as the IItem overload but lets the caller choose
			// the DT formatting flags.
			gdi.DrawText(text, new Win32.RECT(r.X+2,r.Y,r.Width-2,r.Height), DT);
		}

		public virtual void Render(IItem item, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			// Passes -1 for index and tapindex; the eight-argument Render does not use tapindex.
			Render(item, -1, -1, hDC, r, selected, tappedButton, pressed);
		}

		public virtual void Render(string text, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			Render(text, Win32.DT.TOP, hDC, r, selected, tappedButton, pressed);
		}

		public virtual void Render(string text, Win32.DT DT, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			Gdi gdi = Gdi.FromHdc(hDC);
			try
			{
				SelectFontsAndColors(gdi, selected);
				// Erasing comes before buttons and text so that they paint over the background
				// rather than under it.
				EraseBackground(gdi, selected, r);
				DrawButtons(hDC,r, tappedButton, pressed);
				DrawText(gdi, -1, selected, text, DT, r);
			}
			finally
			{
				if(gdi != null)
				{
					gdi.Dispose();
				}
			}
		}

		public virtual void Render(IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			Gdi gdi = Gdi.FromHdc(hDC);
			try
			{
				SelectFontsAndColors(gdi, selected);
				EraseBackground(gdi, selected, r);
				DrawButtons(hDC,r,tappedButton, pressed);
				// The displayed text comes from item.RenderedName with this element's render type.
				DrawText(gdi, index, selected, item.RenderedName(m_renderType), r);
			}
			finally
			{
				if(gdi != null)
				{
					gdi.Dispose();
				}
			}
		}

		public virtual void RenderRawItem(IItem item, int index, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			Gdi gdi = Gdi.FromHdc(hDC);
			try
			{
				SelectFontsAndColors(gdi, selected);
				EraseBackground(gdi, selected, r);
				DrawButtons(hDC,r,tappedButton, pressed);
				DrawText(gdi, index, selected, item, r);
			}
			finally
			{
				if(gdi != null)
				{
					gdi.Dispose();
				}
			}
		}


		public virtual void DrawButtons(IntPtr hdc, Rectangle r, int PressedButtonTapType, bool pressed)
		{
			// LeftPos and RightPos start inset from both edges and are passed by ref, so each
			// RenderButton call can move them for the next button.
			int LeftPos = m_autoButtonStartX;
			int RightPos = r.Width - m_autoButtonStartX;
			int CenterY;

			if(m_buttons != null)
			{
				for(int i = 0; i < m_buttons.Count; i++)
				{
					ButtonThemeElement bte = (ButtonThemeElement)m_buttons[i];
					// Button size is clamped to the row so a button never exceeds the rectangle.
					int btnWidth = Math.Min(bte.Width, r.Width);
					int btnHeight = Math.Min(bte.Height, r.Height);
					// Centers the button vertically, or top-aligns it when it is taller than the
					// row. For example, r.Y 10, row height 30 and button height 20 give CenterY 10
					// + 15 - 10 = 15.
					if(r.Height/2 < bte.Height/2)
						CenterY = r.Y;
					else
						CenterY = r.Y + r.Height/2 - bte.Height/2;
					// Only a button whose tap type matches PressedButtonTapType can be drawn
					// pressed.
					bte.RenderButton(hdc, ref LeftPos, ref RightPos, r.X, CenterY, btnWidth, btnHeight, bte.ButtonTapType == PressedButtonTapType?pressed:false, false);
				}
			}
		}

		public virtual void DrawText(Gdi gdi, string text, Rectangle r, bool selected)
		{
			// Draws at r's top-left corner with no inset or clipping rectangle, unlike the other
			// DrawText overloads.
			gdi.ExtTextOut(r.Left, r.Top, text);
		}

		public void DrawForeground(Gdi gdi, bool selected, int PressedButtonTapType, string text, Rectangle r, bool pressed)
		{
			// Draws no background and selects no font or colors, so the caller must have done that
			// already.
			DrawText(gdi, text, r, selected);
			DrawButtons(gdi.hDC, r, PressedButtonTapType, pressed);
		}

		/// Related ButtonThemeElements Collection.
		/// Because these can be modified at run-time,
		/// any class trying to control PTEs should use their
		/// functions to manipulate ButtonThemeElements.

		public ButtonThemeElement AddButton(ButtonThemeElement bte)
		{
			// The list is created on first use, so an element without buttons keeps a null list.
			if(m_buttons == null)
				m_buttons = new ArrayList();
			m_buttons.Add(bte);
			return bte;
		}


		public void RemoveButton(ButtonThemeElement bte)
		{
			if(m_buttons == null)
				return;
			for(int i = 0; i < m_buttons.Count; i++)
			{
				// Matches by reference and removes only the first occurrence.
				if(bte == (ButtonThemeElement)m_buttons[i])
				{
					m_buttons.RemoveAt(i);
					return;
				}
			}
		}

		public ButtonThemeElement ButtonThemeElement(int RenderType)
		{
			if(m_buttons == null)
				return null;
			// Returns the first button with that render type, or null if there is none.
			for(int i = 0; i < m_buttons.Count; i++)
			{
				if(((ButtonThemeElement)m_buttons[i]).RenderType == RenderType)
					return(ButtonThemeElement)m_buttons[i];
			}
			return null;
		}

		// Returns the tap type of the button under the given position, or the background.
		public virtual int TapType(IItem item, int RenderType, int x, int y, bool selected)
		{
			ButtonThemeElement bte;
			int Left;
			int btnX;
			int btnY;
			// Coordinates are relative to the element, with y checked against the element's own
			// Height. A button with RenderX -1 is auto-placed left to right from
			// m_autoButtonStartX; other buttons use their RenderX and RenderY.
			if(m_buttons != null)
			{
				Left = m_autoButtonStartX;
				for(int i = 0; i < m_buttons.Count; i++)
				{
					bte = (ButtonThemeElement)m_buttons[i];
					btnX = bte.RenderX;
					if(btnX == -1)
					{
						btnX = Left;
						// For example, with a start of 1, a first auto button 20 wide spans x 1
						// through 21 and the next one starts at 21.
						Left += bte.Width;
						if(Height/2 < bte.Height/2)
							btnY = 0;
						else
							btnY = Height/2 - bte.Height/2;
					}
					else
						btnY = bte.RenderY;

					// See if we've hit this button
					int btnBottom = btnY + bte.Height;
					// Both edges are inclusive, so a point on a shared edge goes to the earlier
					// button in the list.
					if(x >= btnX && x <= btnX+bte.Width && y >= btnY && y <= btnBottom)
						return bte.ButtonTapType;
				}
			}
			return 1;
		}

		public virtual int RenderType
		{
			get{return m_renderType;}
			set{m_renderType = value;}
		}

		public virtual ArrayList Buttons
		{
			get{return m_buttons;}
			// Replaces the list by reference, so the caller and this element share it afterwards.
			set{m_buttons = value;}
		}

		// Font and Color information
		public virtual Color ForeNormal
		{
			get{return m_ForeNormal;}
			set{m_ForeNormal = value;}
		}
		public virtual Color BackNormal
		{
			get{return m_BackNormal;}
			set{m_BackNormal = value;}
		}
		public virtual Color ForeSelected
		{
			get{return m_ForeSelected;}
			set{m_ForeSelected = value;}
		}
		public virtual Color BackSelected
		{
			get{return m_BackSelected;}
			set{m_BackSelected = value;}
		}
		public virtual WinCE.FontGdi FontNormal
		{
			get{return m_FontNormal;}
			set{m_FontNormal = value;}
		}
		public virtual WinCE.FontGdi FontSelected
		{
			get{return m_FontSelected;}
			set{m_FontSelected = value;}
		}

		// Image Information
		public virtual Win32Bitmap Background
		{
			get{return m_Background;}
			set{m_Background = value;}
		}
		public virtual Win32Bitmap BackgroundSelected
		{
			get{return m_BackgroundSelected;}
			set{m_BackgroundSelected = value;}
		}
		public virtual Win32Bitmap ItemBitmap
		{
			get{return m_itemBitmap;}
			set{m_itemBitmap = value;}
		}
		public virtual Win32Bitmap ItemBitmapSelected
		{
			get{return m_itemBitmapSelected;}
			set{m_itemBitmapSelected = value;}
		}

		

		// Dimensions. -2: item height, -1: Background Height, 0: Automatic From Font, Normal [value]
		public virtual int Height
		{
			get{return m_Height;}
			set{m_Height = value;}
		}

		public virtual int ItemHeight(int namecount)
		{
			// namecount is ignored here; every item gets the element's fixed Height.
			return Height;
		}
		public virtual int Width
		{
			get{return m_Width;}
			set{m_Width = value;}
		}

		// Rendering Coordinates.
		public virtual int RenderX // Where to render ourself on the destination window.
		{
			get{return m_RenderX;}
			set{m_RenderX = value;}
		}
		public virtual int RenderY
		{
			get{return m_RenderY;}
			set{m_RenderY = value;}
		}
		public virtual bool DrawBackground
		{
			get{return m_DrawBackground;}
			set{m_DrawBackground = value;}
		}
		public virtual bool DrawBackgroundBitmap
		{
			get{return m_DrawBackgroundBitmap;}
			set{m_DrawBackgroundBitmap = value;}
		}
	}
}
