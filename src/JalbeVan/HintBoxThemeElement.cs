using System;
using WinCE ;
using System.Drawing ;

namespace JalbeVan
{
	/// <summary>
	/// Summary description for HintBoxThemeElement.
	/// </summary>
	public class HintBoxThemeElement : ThemeElement
	{
		public HintBoxThemeElement ( ThemeElementCreate tec ) : base (tec)
		{}

		/// <summary>
		/// Fills the background, then draws only the first letter of text, centred. Example: "The
		/// Band" shows "B".
		/// </summary>
		public override void Render (string text, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
			if (Background == null)
				Win32Bitmap.Fill (hDC, this.BackNormal, r) ;
			else
				Background.BitBlt (hDC, r.X, r.Y) ;

			if (text == null || text.Length == 0)
				return ;		// a nameless item has no letter to show
				
			using (Gdi g = Gdi.FromHdc(hDC))
			{
				g.Font = this.FontNormal ;
				g.TextColor = this.ForeNormal ;

				// Hardcode skipping "THE XXX"
				if (text.Length > 4)
				{
					if (text.ToUpper().Substring(0,4) == "THE ")
						text = text.Substring (4, text.Length-4) ;
				}

				// display it in the middle

				// since the display is conceptually on layer ABOVE the alphabar, we don't have to clip,
				// because the IListControl always invalidates (and fully erases the update background) and 
				// this renders directly afterwards
				g.DrawText (text.Substring(0,1), new WinCE.Win32.RECT(r), WinCE.Win32.DT.VCENTER | WinCE.Win32.DT.CENTER) ;			
			}
		}
	}
}
