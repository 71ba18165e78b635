/*
 * Draws the header row of the speed-dial list: a frame bitmap or a grey box, the item name, and a
 * back-button image at the right. WhichBitmap chooses the frame by item type, and ItemHeight uses
 * that frame's height. If no frame is available, the height falls back to one font line. A white
 * pen is created on first need and kept for later paints, then disposed in the finalizer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinCE;
using static WinCE.Win32;
using JalbeVan;

namespace TellyPlugin
{
	public class SpeedDialHeaderThemeElement : ThemeElement
	{
		private Win32Bitmap m_bitmapCategoryHeader;
		private Win32Bitmap m_bitmapContactHeader;
		private Win32Bitmap m_backButton;
		private PenGdi m_pen;
		private int m_height;
		
		public SpeedDialHeaderThemeElement(ThemeElementCreate tec):base(tec)
		{
			// Both header frames load the same bitmap id, so the two types differ only in how
			// DrawText blits the frame.
			m_bitmapCategoryHeader = BitmapCache.GetBitmap((int)TellyBitmaps.HeaderFrame);
			m_bitmapContactHeader = BitmapCache.GetBitmap((int)TellyBitmaps.HeaderFrame);
			m_backButton = BitmapCache.GetBitmap((int)PelrorenSubBitmaps.BackButton);
			m_height  = Win32Bitmap.FontHeight(this.FontNormal,tec.hWnd) ;
		}
		~SpeedDialHeaderThemeElement()
		{
			if(m_pen != null)m_pen.Dispose();
		}

		/// <summary>
		/// The row is as tall as its frame bitmap, or one normal-font line if there is no bitmap.
		/// </summary>
		public int ItemHeight(IItem item)
		{
			Win32Bitmap b = WhichBitmap(item);
			if(b != null)return b.Height;
			return m_height;
		}
		private Win32Bitmap WhichBitmap(IItem item)
		{
			switch(item.Type)
			{
				case Types.StartHere:
					return m_bitmapCategoryHeader;
				case Types.SpeedDialEntry:
					return m_bitmapContactHeader;

			}
			// Any type other than the two listed falls back to the category frame.
			return m_bitmapCategoryHeader;
		}
		public override void DrawText(Gdi gdi,int index,bool selected,IItem item, Rectangle r)
		{
			Win32Bitmap bitmap = WhichBitmap(item);
			int width = 0;
			int xposition = 0;
			switch(item.Type)
			{
				case Types.StartHere:
					width = 0;
					break;
				case Types.SpeedDialEntry:
					width = 5;
					break;
			}
			xposition = width;
			if(bitmap != null)
			{
				// StartHere headers, and other types that leave width at 0, get the full frame.
				// SpeedDialEntry headers are blitted 5 pixels in with a 5-pixel vertical slice
				// removed.
				if(width == 0)
					bitmap.BitBlt(gdi.hDC,r.X,r.Y);
				else
					bitmap.BltWithVertSliceRemoved(gdi.hDC,r.X+xposition ,r.Y ,width);
			}
			else
			{
				Win32Bitmap.Fill(gdi.hDC,Color.LightGray,r);
				// The pen is created once on the first fallback paint and reused afterwards.
				if(m_pen == null)m_pen = gdi.CreatePen(Color.White,Gdi.PenMode.Solid);
				gdi.Pen = m_pen;
				gdi.DrawRectangle(r);
			}

			RECT rtext = new RECT(r.X + 10,r.Y,r.Width - 10, r.Height);
			gdi.TextColor = ForeNormal;
			gdi.Font = FontNormal;
			gdi.DrawText(item.Name,rtext,WinCE.Win32.DT.TOP);
			// The back button is placed 8 pixels in from the right edge and 8 pixels down.
			m_backButton.BitBlt(gdi.hDC,r.X+r.Width-m_backButton.Width-8,r.Y+8);
		}
		public override void EraseBackground(Gdi gdi, bool selected, Rectangle r)
		{
			if(selected)
			{
				Win32Bitmap.Fill(gdi.hDC,BackSelected,r.X,r.Y,r.Width,r.Height);
			}
		}
		public override void Render(JalbeVan.IItem item, int index,int selindex, IntPtr hDC, Rectangle r, bool selected,int tappedButton,bool pressed)
		{
			// Every header row, selected or not, goes through the base RenderRawItem.
			base.RenderRawItem(item,index,hDC,r,selected,tappedButton,pressed);
		}

	}
}
