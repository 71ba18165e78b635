/*
 * Draws a speed-dial category row as a folder icon followed by its name, showing the open folder
 * when the row is selected. Unselected rows are painted directly here with no background erase.
 * Selected rows go through the base RenderRawItem path. The row height is one line of the normal
 * font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class SpeedDialCategoryThemeElement : ThemeElement
	{
		private Win32Bitmap m_bitmapFolder;
		private Win32Bitmap m_bitmapFolderOpen;

		public SpeedDialCategoryThemeElement(ThemeElementCreate tec):base(tec)
		{
			m_bitmapFolder = BitmapCache.GetBitmap((int)PelrorenSubBitmaps.FolderClosed);
			m_bitmapFolderOpen = BitmapCache.GetBitmap((int)PelrorenSubBitmaps.FolderOpen);
			// The row is exactly one text line tall, measured against the window.
			this.Height = Win32Bitmap.FontHeight(this.FontNormal,tec.hWnd) ;
			this.AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.EditSpeedDialUpButton));
			this.AddButton(tec.Theme.ButtonThemeElement((int)TellyRenderStyles.EditSpeedDialDownButton));
		}
		public int ItemHeight(IItem item)
		{
			return Height;
		}
		public override void DrawText(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{

			// Centres the icon vertically: a 20-pixel row with a 16-pixel bitmap puts it at r.Y +
			// 2.
			int yBitmap = r.Y + r.Height / 2 - m_bitmapFolder.Height/2;
			if(selected)
			{
				m_bitmapFolderOpen.BitBlt(gdi.hDC,r.X+30,yBitmap);
				gdi.Font = FontSelected;
			}
			else
			{
				m_bitmapFolder.BitBlt(gdi.hDC,r.X+30,yBitmap);
				gdi.Font = FontNormal;
			}
			// Text starts 35 pixels plus the folder width from the left, which leaves 5 pixels
			// after the icon drawn at offset 30.
			RECT rtext = new RECT(r.X + m_bitmapFolder.Width+35,r.Y,r.Width - (m_bitmapFolder.Width+35), r.Height);
			gdi.DrawText(item.Name,rtext,WinCE.Win32.DT.TOP);
			
		}
		public override void EraseBackground(Gdi gdi, bool selected, Rectangle r)
		{
		}
		public override void Render(JalbeVan.IItem item, int index, int tapindex, IntPtr hDC, Rectangle r, bool selected,int tappedButton,bool pressed)
		{
			// Selected rows use the base rendering; unselected rows only set fonts and draw the
			// icon and text, since EraseBackground is empty.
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
