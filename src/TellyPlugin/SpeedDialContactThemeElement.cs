/*
 * Draws a speed-dial entry while editing: the trimmed name on one line, then the number and its
 * type beneath it. Height is backed by m_height, the sum of the name and number font heights, so
 * the base class reads and writes that same value. Selected rows use the base RenderRawItem.
 * Unselected rows set fonts, erase and draw text directly here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class SpeedDialContactThemeElement : ThemeElement
	{
		FontGdi m_nameFont;
		FontGdi m_phonenumberFont;
		FontGdi m_phonenumberTypeFont;
		int m_height;
		
		public SpeedDialContactThemeElement(ThemeElementCreate tec):base(tec)
		{
			m_nameFont = CachedFonts.GetFont((int)TellyFonts.ConfigSpeedDialNameEntry);
			m_phonenumberFont = CachedFonts.GetFont((int)TellyFonts.ConfigSpeedDialNunberEntry);
			m_phonenumberTypeFont = CachedFonts.GetFont((int)TellyFonts.ConfigSpeedDialNumberTypeEntry);
			this.AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.EditSpeedDialUpButton));
			this.AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.EditSpeedDialDownButton));
			// The row is one name line plus one number line, measured against the window.
			m_height = Win32Bitmap.FontHeight(m_nameFont,tec.hWnd) +Win32Bitmap.FontHeight(m_phonenumberFont,tec.hWnd);
		}
		public int ItemHeight(IItem item)
		{
			return m_height;
		}
		/// <summary>
		/// Overriding Height makes it share m_height with ItemHeight, so setting Height also
		/// changes the reported item height.
		/// </summary>
		public override int Height
		{
			get{return m_height;}
			set{m_height = value;}
		}
		public override void DrawText(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{
			if(selected)
			{
				gdi.TextColor = ForeSelected;
			}
			else
			{
				gdi.TextColor = ForeNormal;
			}
			string name = item.Name.Trim();
			RECT rname = new RECT(r.X+30,r.Y,r.Width-25,r.Height);
			gdi.Font = m_nameFont;
			gdi.DrawText(name,rname,WinCE.Win32.DT.TOP);
			Size s = gdi.GetTextExtent(name);
			// The number line sits one measured name-line height below the top of the row.
			rname.Y +=s.Height;
			gdi.Font = m_phonenumberFont;
			gdi.DrawText(((SpeedDialEntry)item).Number,rname,WinCE.Win32.DT.TOP);
			// The number type goes at fixed x 145, not relative to r.X, so it lines up in a column
			// across rows.
			rname.X = 145;
			gdi.Font = m_phonenumberTypeFont;
			gdi.DrawText(((SpeedDialEntry)item).NumberType,rname,WinCE.Win32.DT.TOP);

		}
		public override void EraseBackground(Gdi gdi, bool selected, Rectangle r)
		{
			if(selected)
			{
				// Only selected rows get the selected background fill.
				Win32Bitmap.Fill(gdi.hDC,BackSelected,r.X,r.Y,r.Width,r.Height);
			}
		}
		public override void Render(JalbeVan.IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected,int tappedButton,bool pressed)
		{
			if(selected)
			{
				RenderRawItem(item,index,hDC,r,selected,tappedButton,pressed);
				return;
			}
			using(Gdi gdi = Gdi.FromHdc(hDC))
			{
				SelectFontsAndColors(gdi,selected);
				EraseBackground(gdi,selected,r);
				DrawText(gdi,index,selected,item,r);
			}
		}
	}
}
