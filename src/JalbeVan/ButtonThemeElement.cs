/*
 * Describes one themed button or checkbox: a normal and a pressed bitmap (plus a grayed one for
 * checkboxes), an optional label that is either a centered image or text, a placement rule and a
 * size. The constructors differ in whether the bitmaps arrive as objects or as BitmapCache ids,
 * and only the id forms are remembered so that ThemeChanged can reload them. RenderButton picks a
 * bitmap from the pressed and grayed flags, draws it through DrawButtonBitmap and then the label
 * through DrawLabel. When RenderX is -1 or -2 it also moves the caller's left or right layout
 * cursor by the drawn width. A size of -1 means the size comes from BitmapNormal: RenderButton
 * stores that size on its first call, and the Width and Height properties report it on read.
 */
using System;
using System.Drawing ;
using WinCE ;

namespace JalbeVan
{
	/// <summary>
	/// Summary description for ButtonThemeElement.
	/// </summary>
	public class ButtonThemeElement : IThemeElement
	{
		public Win32Bitmap BitmapNormal ;
		public Win32Bitmap BitmapPressed ;
		/// <summary>
		/// Set only for checkboxes, by their constructor and by ThemeChanged; RenderButton draws it
		/// instead of the normal or pressed bitmap when a checkbox is drawn grayed.
		/// </summary>
		public Win32Bitmap BitmapGrayed = null ;
		public Win32Bitmap BitmapImage ;
		
		/// <summary>
		/// BitmapCache ids of the three bitmaps, or -1 when the bitmap was passed in as an object;
		/// ThemeChanged reloads only the ones that are not -1.
		/// </summary>
		private int iBitmapNormal ;
		private int iBitmapPressed ;
		private int iBitmapImage ;

		int m_RenderType ;
		int m_TapType ;
		/// <summary>
		/// A RenderX of -1 places the button at the left layout cursor and -2 places it at the
		/// right one; any other value makes RenderButton draw at the x, y it is given.
		/// </summary>
		int m_RenderX ;
		int m_RenderY ;

		string m_text ;
		FontGdi m_font;
		Color m_color;

		/// <summary>
		/// Button size, where -1 means unset and Width, Height and RenderButton fall back to
		/// BitmapNormal's size; once set and different from the bitmap's size, DrawButtonBitmap
		/// stretches the bitmap to it.
		/// </summary>
		int m_dx ;
		int m_dy ;
		/// <summary>
		/// Makes ThemeChanged reload the three checkbox bitmaps even though their ids stay -1, and
		/// lets RenderButton swap in BitmapGrayed.
		/// </summary>
		bool m_isCheckBox = false;
		
		/// <summary>
		/// Bitmaps passed as objects keep id -1, so ThemeChanged leaves them as they are; with no
		/// text and no image, DrawLabel draws nothing.
		/// </summary>
		public ButtonThemeElement(Win32Bitmap buttonNormal, Win32Bitmap buttonPressed, int RenderType, int TapType, int x, int y)
		{
			BitmapNormal  = buttonNormal ;
			BitmapPressed = buttonPressed ;
			BitmapImage   = null ;
			iBitmapNormal  = -1 ;
			iBitmapPressed = -1 ;
			iBitmapImage   = -1 ;

			m_RenderX		= x ;
			m_RenderY		= y ;

			m_TapType		= TapType ;
			m_RenderType	= RenderType ;

			m_text	        = null		 ;

			m_dx	        = -1 ;
			m_dy  	        = -1 ;			
		}

		public ButtonThemeElement(int buttonNormal, int buttonPressed, int image, int RenderType, int TapType, int x, int y, bool alwaysfalse)
		{
			BitmapNormal  = BitmapCache.GetBitmap (buttonNormal) ;
			BitmapPressed = BitmapCache.GetBitmap (buttonPressed) ;
			BitmapImage   = BitmapCache.GetBitmap (image) ;
			iBitmapNormal  = buttonNormal ;
			iBitmapPressed = buttonPressed ;
			iBitmapImage   = image ;
			
			m_RenderX		= x ;
			m_RenderY		= y ;

			m_TapType		= TapType ;
			m_RenderType	= RenderType ;

			m_text	        = null		 ;

			m_dx	        = -1 ;
			m_dy  	        = -1 ;			
		}

		public ButtonThemeElement(Win32Bitmap buttonNormal, Win32Bitmap buttonPressed, FontGdi font, Color color, string text, int RenderType, int TapType, int x, int y)
		{
			BitmapNormal  = buttonNormal ;
			BitmapPressed = buttonPressed ;
			BitmapImage   = null ;
			iBitmapNormal  = -1 ;
			iBitmapPressed = -1 ;
			iBitmapImage   = -1 ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;

			m_text	        = text		 ;
			m_font	        = font		 ;			
			m_color	        = color		 ;

			m_dx	        = -1 ;
			m_dy  	        = -1 ;			
		}

		public ButtonThemeElement (Win32Bitmap buttonNormal, Win32Bitmap buttonPressed, Win32Bitmap buttonimage, FontGdi font, Color color, string text, int RenderType, int TapType, int x, int y)
		{
			BitmapNormal  = buttonNormal ;
			BitmapPressed = buttonPressed ;
			BitmapImage   = buttonimage ;
			iBitmapNormal  = -1 ;
			iBitmapPressed = -1 ;
			iBitmapImage   = -1 ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;

			m_text	        = text		 ;
			m_font	        = font		 ;			
			m_color	        = color		 ;

			m_dx	        = -1 ;
			m_dy  	        = -1 ;			
		}

		/// <summary>
		/// Standard up/down frame from the cache with a cached image on it; the empty text and the
		/// white bold font do not show, because DrawLabel draws the image whenever one is set.
		/// </summary>
		public ButtonThemeElement (int buttonimage, int RenderType, int TapType, int x, int y, int dx, int dy)
		{
			BitmapNormal  = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.ButtonUp) ;
			BitmapPressed = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.ButtonDown) ;
			BitmapImage   = BitmapCache.GetBitmap (buttonimage) ;
			iBitmapNormal  = (int) PelrorenSubBitmaps.ButtonUp ;
			iBitmapPressed = (int) PelrorenSubBitmaps.ButtonDown ;
			iBitmapImage   = buttonimage ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;
			
			m_text	        = ""	 ;
			m_font			= (FontGdi) FontCache.CreateFont ("Tahoma", 12, System.Drawing.FontStyle.Bold) ;			
			m_color	        = Color.White;

			m_dx	        = dx ;
			m_dy  	        = dy ;			
		}

		public ButtonThemeElement (Language langauge, int textid, int RenderType, int TapType, int x, int y, int dx, int dy, FontGdi font, Color color)
		{
			BitmapNormal  = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.ButtonUp) ;
			BitmapPressed = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.ButtonDown) ;
			BitmapImage   = null ;
			iBitmapNormal  = (int) PelrorenSubBitmaps.ButtonUp ;
			iBitmapPressed = (int) PelrorenSubBitmaps.ButtonDown ;
			iBitmapImage   = -1 ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;
			
			m_text	        = langauge.Text (textid)	 ;
			m_font			= font ;			
			m_color	        = color;

			m_dx	        = dx ;
			m_dy  	        = dy ;			
		}

		public ButtonThemeElement (Language langauge, int normalid, int pressedid, int textid, int RenderType, int TapType, int x, int y, int dx, int dy, FontGdi font, Color color)
		{
			BitmapNormal  = BitmapCache.GetBitmap (normalid) ;
			BitmapPressed = BitmapCache.GetBitmap (pressedid) ;
			BitmapImage   = null ;
			iBitmapNormal  = normalid ;
			iBitmapPressed = pressedid ;
			iBitmapImage   = -1 ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;
			
			m_text	        = langauge.Text (textid)	 ;
			m_font			= font ;			
			m_color	        = color ;

			m_dx	        = dx ;
			m_dy  	        = dy ;			
		}

		/// <summary>
		/// The clear bitmap serves as the normal state and the checked bitmap as the pressed state,
		/// so the caller passes the checked state as pressed.
		/// </summary>
		public ButtonThemeElement (bool tagforcheckbox, Language langauge, int textid, int RenderType, int TapType, int x, int y, int dx, int dy, FontGdi font, Color color)
		{
			BitmapNormal  = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.CheckboxClear) ;
			BitmapPressed = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.CheckboxChecked) ;
			BitmapGrayed  = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.CheckboxGrayed) ;
			BitmapImage   = null ;
			m_isCheckBox = true;
			iBitmapNormal  = -1 ;
			iBitmapPressed = -1 ;
			iBitmapImage   = -1 ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;
			
			m_text	        = langauge.Text (textid)	 ;
			m_font			= font ;			
			m_color	        = color ;

			m_dx	        = dx ;
			m_dy  	        = dy ;						
		}

		public ButtonThemeElement (int buttonNormal, int buttonPressed, int buttonimage, FontGdi font, Color color, string text, int RenderType, int TapType, int x, int y, int dx, int dy)
		{
			iBitmapNormal  = buttonNormal ;
			iBitmapPressed = buttonPressed ;
			iBitmapImage   = buttonimage ;

			BitmapNormal  = BitmapCache.GetBitmap (buttonNormal) ;
			BitmapPressed = BitmapCache.GetBitmap (buttonPressed) ;
			BitmapImage   = BitmapCache.GetBitmap (buttonimage) ;

			m_RenderX		= x ;
			m_RenderY		= y ;
			
			m_TapType		= TapType ;
			m_RenderType	= RenderType ;

			m_text	        = text		 ;
			m_font	        = font		 ;			
			m_color	        = color		 ;

			m_dx	        = dx ;
			m_dy  	        = dy ;			

			// override sizes
			if (dx == -1)
			{
				// Only dx is tested, so a dx of -1 replaces both sizes: for example dx -1 and dy
				// 30 end with m_dy equal to BitmapNormal.Height, not 30.
				m_dx = BitmapNormal.Width ;
				m_dy = BitmapNormal.Height ;
			}						
		}

		/// <summary>
		/// Re-reads bitmaps from BitmapCache after a theme switch so that buttons built from ids
		/// show the new theme.
		/// </summary>
		public void ThemeChanged ()
		{
			if (iBitmapNormal != -1)  BitmapNormal  = BitmapCache.GetBitmap (iBitmapNormal) ;
			if (iBitmapPressed != -1) BitmapPressed = BitmapCache.GetBitmap (iBitmapPressed) ;
			if (iBitmapImage != -1)   BitmapImage   = BitmapCache.GetBitmap (iBitmapImage) ;	

			if(m_isCheckBox)
			{
				BitmapNormal = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.CheckboxClear) ;
				BitmapPressed = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.CheckboxChecked) ;
				BitmapGrayed = BitmapCache.GetBitmap ((int) PelrorenSubBitmaps.CheckboxGrayed) ;
			}
		}

		public int RenderX
		{
			get { return m_RenderX ;}
			set { m_RenderX = value ; }
		}
		public int RenderY
		{
			get { return m_RenderY ;}
			set { m_RenderY = value ; }
		}

		public Size Size
		{
			// Unlike Width and Height, this returns the raw -1 values while the size is unset.
			get { return new Size (m_dx, m_dy) ; }
			set { m_dx = value.Width ; m_dy = value.Height ; }
		}

		public int RenderType
		{
			get { return m_RenderType ; }
			set { m_RenderType = value ; }
		}

		public int ButtonTapType
		{
			get { return m_TapType ; }
			set { m_TapType = value ; }
		}

		public string Text
		{
			get { return m_text ; }
			set { m_text = value ; }
		}

		public Color Color
		{
			get { return m_color ; }
		}

		protected virtual void DrawLabel (IntPtr hDC, int x, int y, int dx, int dy, bool center, bool pressed)
		{			
			// There is nothing to draw without text and without an image; an empty string still
			// counts as text.
			if (m_text == null && BitmapImage == null)
				return ;
			
			// The 2-pixel shift down and right makes the label move with the pressed bitmap.
			if (pressed)
			{
				x += 2 ;
				y += 2 ;
			}

			if (BitmapImage == null)
			{	using (Gdi g = Gdi.FromHdc (hDC))
				{
					WinCE.Win32.RECT rC = new WinCE.Win32.RECT (x, y, dx, dy) ;
					
					g.Font = m_font ;
					g.TextColor = m_color ;

					if (center)
						g.DrawText (m_text, rC, WinCE.Win32.DT.VCENTER | WinCE.Win32.DT.CENTER) ;							
					else
						g.DrawText (m_text, rC, WinCE.Win32.DT.VCENTER) ;
				}
			}		
			else
			{
				// Centers the image in the button's own size m_dx by m_dy, not in the dx, dy
				// passed in: for example m_dx 40 with an image 24 wide moves x right by 8.
				x += (m_dx - BitmapImage.Width) / 2;
				y += (m_dy - BitmapImage.Height) / 2 ;

				BitmapImage.BitBlt (hDC, x, y) ;
				
			}
		}

		private void DrawButtonBitmap (IntPtr hDC, Win32Bitmap bm, int x, int y, int dx, int dy)
		{
			// Negative dx and dy together mark an unscaled draw: they are made positive for the
			// gray fill, and the stretch below is skipped, so the bitmap appears at its own size.
			bool fillOnly = false ;
			if (dx < 0 && dy < 0)
			{
				fillOnly = true ;
				dx = -dx ;
				dy = -dy ;
			}

			// Without a bitmap, a light gray block of size dx by dy stands in for it.
			if (bm == null)
			{
				Win32Bitmap.Fill (hDC, Color.LightGray, x, y, dx, dy) ;
				return ;
			}

			// The bitmap is stretched only when the button has its own size and that size differs
			// from the bitmap's; otherwise it is copied at its natural size.
			if (!fillOnly && m_dx != -1 && m_dy != -1)
			{
				if (m_dx != bm.Width || m_dy != bm.Height)
				{					
					bm.StretchBlt (hDC, x, y, 0, 0, m_dx, m_dy, bm.Width, bm.Height) ;
					return ;
				}
			}

			bm.BitBlt (hDC, x, y) ;
		}

		public virtual void RenderButton (IntPtr hDC, ref int renderx, ref int renderxright, int x, int y, int maxDX, int maxDY, bool pressed, bool grayed)
		{
			Win32Bitmap bm ;

			if (pressed) 
				bm = this.BitmapPressed ;
			else
				bm = this.BitmapNormal ;

			// Overwriting bitmapnormal with graybitmap if checkbox is diabled
			if(grayed == true && m_isCheckBox == true)
				bm = this.BitmapGrayed;

			// Dynamic size
			if (BitmapNormal != null)
			{
				// Stores BitmapNormal's size once, so later stretch checks and label centering use
				// a real size.
				if (m_dx == -1)
					m_dx = BitmapNormal.Width ;

				if (m_dy == -1)
					m_dy = BitmapNormal.Height ;
			}

			int dx = maxDX ;
			int dy = maxDY ;

			// Small exception
			if (renderx != -3)
			{
				// dx and dy become the smaller of the bitmap's size and the space given; they set
				// the cursor step and the label box. A renderx of -3 skips this and keeps the full
				// maxDX by maxDY for the checkbox row.
				dx = Math.Min (bm.Width, maxDX) ;
				dy = Math.Min (bm.Height, maxDY) ;
			}

			// renderx == -3: we have to render a checkbox here
			switch (this.m_RenderX)
			{
				// Left-flowing placement draws at the left cursor and advances it by the drawn
				// width: for example a cursor of 0 and dx of 40 put the next such button at 40.
				case -1:
					DrawButtonBitmap (hDC, bm, renderx + x, this.m_RenderY + y, dx, dy) ;
					DrawLabel (hDC, renderx+x, this.m_RenderY+y, dx, dy, true, pressed) ;
					
					renderx = renderx +  dx ;
					break ;

				// Right-flowing placement puts the button's right edge at the right cursor, then
				// moves the cursor left: for example a cursor of 240 and dx of 40 draw at 200 and
				// leave the cursor at 200.
				case -2:
					DrawButtonBitmap (hDC, bm, renderxright + x - dx, this.m_RenderY + y, dx, dy) ;
					DrawLabel (hDC, renderxright + x - dx, this.m_RenderY + y, dx, dy, true, pressed) ;					
					
					renderxright = renderxright - dx ;
					break ;
																						
				default:
					// We need to make a correction for the checkboxes here
					if (renderx == -3)
					{
						// dy still equals maxDY here, so this centers the box vertically in the
						// row: for example a row 30 high and a box 16 high give an offset of 7.
						int height = (dy-bm.Height) / 2 ;
						int addX  = bm.Width+2 ;
						
						dx = bm.Width ;
						dy = bm.Height ;

						// Negative sizes draw the box unscaled. The label starts 2 pixels right of
						// the box, fills the rest of the row, is left-aligned and never takes the
						// pressed shift.
						DrawButtonBitmap (hDC, bm, x, y + height, -dx, -dy) ;
						DrawLabel (hDC, x + addX, y, maxDX-addX, maxDY, false, false);

						renderxright = renderxright - dx ;
					}
					else
					{
						// Absolute placement at x, y does not use m_RenderX, and the label box
						// uses the button's own size rather than the clamped one.
						DrawButtonBitmap (hDC, bm, x, y, dx, dy) ;
						DrawLabel (hDC, x, y, this.m_dx, this.m_dy, true, pressed) ;
					}
					break ;
			}			
		}

		public virtual int TapType ( IItem item, int RenderType, int x, int y, bool selected )
		{
			// Every point counts as tap type 1, whatever the arguments.
			return 1;
		}

		public void Render (
			IItem item, 
			int index, int tapindex,
			IntPtr hDC,
			Rectangle r, bool selected, int TappedType, bool pressed)
		{}

		public void Render (
			IItem item, 
			IntPtr hDC,
			Rectangle r, bool selected, int TappedType, bool pressed)
		{
			// One local serves as both the left and the right cursor, starting at 0, so a -1
			// button lands at r.X and the cursor moves are discarded.
			int x=0;
			this.RenderButton (hDC, ref x, ref x, r.X, r.Y, r.Width, r.Height, pressed, false) ;
		}

		public virtual void Render (
			string text,
			IntPtr hDC,
			Rectangle r, bool selected, int tappedButton, bool pressed)
		{
		}

		public virtual void Render (
			string text,
			WinCE.Win32.DT DT,
			IntPtr hDC,
			Rectangle r, bool selected, int tappedButton, bool pressed)
		{
		}

		public int Width
		{
			get
			{
				// Reports BitmapNormal's size while no size is set.
				if (BitmapNormal != null && m_dx == -1)
					return BitmapNormal.Width ;
				else
					return m_dx ;
			}
		}

		public int Height
		{
			get
			{
				if (BitmapNormal != null && m_dy == -1)
					return BitmapNormal.Height ;
				else
					return m_dy ;
			}
		}

		public FontGdi Font
		{
			get { return m_font ; }
		}
	}
}
