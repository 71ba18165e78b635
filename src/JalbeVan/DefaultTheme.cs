using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using WinCE;
using System.IO;
using System.Reflection;

namespace JalbeVan
{
	public class DefaultTheme : ITheme
	{
		private static ArrayList m_themeElements;
		private static PelrorenPagesManager m_PelrorenPagesManager;
		private static Win32Bitmap m_masterBitmap;

		public DefaultTheme()
		{
		}

		public void AddBitmapToCache(ResLoader rl, Win32Bitmap masterBitmap, int id)
		{
			Win32Bitmap subBitmap = rl.GetSubBitmap(masterBitmap,id);
			BitmapCache.AddBitmap(subBitmap,id);
		}

		public DefaultTheme(IntPtr hwnd, PelrorenPagesManager srm)
		{
			m_PelrorenPagesManager = srm;
			
			// Init Resources
			m_themeElements = new ArrayList();
			ResLoader rl = new ResLoader(srm.FullDir("jalbevantheme.dll"));
			Size s = rl.GetSize(0);
			m_masterBitmap = rl.GetBitmap(1, srm.hWnd, 0, 0, s.Width, s.Height, 255, 0, 255);
			AddBitmapToCache(rl, m_masterBitmap, 2);
			AddBitmapToCache(rl, m_masterBitmap, 3);
			AddBitmapToCache(rl, m_masterBitmap, 4);
			AddBitmapToCache(rl, m_masterBitmap, 5);
			AddBitmapToCache(rl, m_masterBitmap, 8);
			AddBitmapToCache(rl, m_masterBitmap, 7);
			AddBitmapToCache(rl, m_masterBitmap, 6);
			AddBitmapToCache(rl, m_masterBitmap, 11);
			AddBitmapToCache(rl, m_masterBitmap, 10);
			AddBitmapToCache(rl, m_masterBitmap, 9);
			AddBitmapToCache(rl, m_masterBitmap, 12);
			AddBitmapToCache(rl, m_masterBitmap, 13);
			AddBitmapToCache(rl, m_masterBitmap, 14);
			AddBitmapToCache(rl, m_masterBitmap, 15);
			AddBitmapToCache(rl, m_masterBitmap, 16);
			AddBitmapToCache(rl, m_masterBitmap, 17);
			AddBitmapToCache(rl, m_masterBitmap, 18);
			AddBitmapToCache(rl, m_masterBitmap, 19);
			AddBitmapToCache(rl, m_masterBitmap, 20);
			AddBitmapToCache(rl, m_masterBitmap, 21);
			AddBitmapToCache(rl, m_masterBitmap, 26);
			AddBitmapToCache(rl, m_masterBitmap, 22);
			AddBitmapToCache(rl, m_masterBitmap, 23);
			AddBitmapToCache(rl, m_masterBitmap, 24);
			AddBitmapToCache(rl, m_masterBitmap, 25);
			AddBitmapToCache(rl, m_masterBitmap, 27);
			AddBitmapToCache(rl, m_masterBitmap, 28);

			ThemeElementCreate tec = new ThemeElementCreate(this, hwnd);

			// menu_icon
			tec.RenderType = 1;
			tec.DrawBackgroundBitmap = true;
			tec.DrawBackground = false;
			tec.idBackground = 2;
			tec.idBackgroundSelected = 2;
			tec.BackgroundFileName = null;
			this.AddElement(new ThemeElement(tec));
			tec.FontSelectedStyle = FontStyle.Bold;			

			// menu_text
			tec.RenderType = 2;
			tec.BackgroundFileName = null;
			tec.idBackground = -1;
			this.AddElement(new ThemeElement(tec));

			// off_state
			tec.RenderType = 6;
			tec.DrawBackground = false;
			tec.idBackground = 2;
			this.AddElement(new ThemeElement(tec));

			// noicon_state
			tec.RenderType = 7;
			tec.DrawBackground = true;
			tec.BackgroundFileName = null;
			tec.idBackground = -1;
			this.AddElement(new ThemeElement(tec));
		
			// icon_state
			tec.RenderType = 8;
			this.AddElement(new ThemeElement(tec));

			// cal_page
			tec.RenderType = 9;
			tec.ForeNormal = Color.Yellow;
			tec.BackNormal = Color.Black;
			tec.ForeSelected = Color.White;
			tec.BackSelected = Color.DarkBlue;
			this.AddElement(new ThemeElement(tec));

			// clock_text
			tec.RenderType = 5;
			tec.ForeNormal = Color.Black;
			tec.BackNormal = Color.White;
			tec.ForeSelected = Color.White;
			tec.BackSelected = Color.Black;
			tec.FontNormalSize = 10;
			tec.FontSelectedSize = 10;
			this.AddElement(new ThemeElement(tec));

			// cal_button
			tec.RenderType = 10;
			tec.ForeNormal = Color.Yellow;
			tec.BackNormal = Color.Blue;
			tec.ForeSelected = Color.Yellow;
			tec.BackSelected = Color.Blue;
			tec.FontNormalSize = 16;
			tec.FontSelectedSize = 16;
			this.AddElement(new ThemeElement(tec));

			// hint_box
			tec.RenderType = 11;
			tec.BackNormal = Color.White;
			tec.FontNormalFamily = "Frutgier Lino";
			tec.FontNormalSize = 72;
			tec.ForeNormal = Color.Black;
			tec.FontNormalStyle = FontStyle.Bold;
			Size hintsize = rl.GetSize(1);
			tec.Width = hintsize.Width;
			tec.Height = hintsize.Height;
			tec.idBackground = -1;	// no background image on hint box.
			this.AddElement(new HintBoxThemeElement(tec));
			tec.FontNormalFamily = "Tahoma";
			
			// header_text
			tec.RenderType = 3;
			tec.BackNormal = Color.Black;
			tec.Width = -1; // -1 Means use width of the bitmap as the width of the element
			tec.Height = -1; // -1 Means use height of the bitmap as the height of the element
			tec.idBackground = 15;
			this.AddElement(new ThemeElement(tec));

			// footer_text
			tec.RenderType = 4;
			tec.idBackground = 14;
			this.AddElement(new ThemeElement(tec));

			// header
			tec.RenderType = 12;
			tec.idBackground = 16;
			this.AddElement(new ThemeElement(tec));
		
			// footer
			tec.RenderType = 13;
			tec.idBackground = 17;
			this.AddElement(new ThemeElement(tec));

			// names_page
			tec.RenderType = 14;
			tec.idBackground = 3;
			this.AddElement(new ThemeElement(tec));
																	
			// names_button
			// up/down-arrow scrollable specific.
			tec.RenderType = 16;
			tec.idBackground = 9;
			tec.idBackgroundSelected = 10;
			this.AddElement(new ThemeElement(tec));

			// names_name
			tec.RenderType = 18;
			tec.idBackground = 11;
			tec.idBackgroundSelected = -1;
			this.AddElement(new ThemeElement(tec));

			// hints_button
			// left/right-arrow specific.
			tec.RenderType = 15;
			tec.idBackground = 6;
			tec.idBackgroundSelected = 7;
			this.AddElement(new ThemeElement(tec));

			// hints_name
			tec.RenderType = 17;
			tec.idBackground = 8;
			tec.idBackgroundSelected = -1;
			this.AddElement(new ThemeElement(tec));

			// help_text
			tec.RenderType = 19;
			tec.ForeNormal = Color.White;
			tec.BackNormal = Color.Black;
			tec.ForeSelected = Color.White;
			tec.BackSelected = Color.Blue;			
			this.AddElement(new AlphaBarThemeElement(tec));
			
			// Close_button
			WinCE.FontGdi fg = (WinCE.FontGdi)FontCache.CreateFont("Tahoma",8,FontStyle.Regular);

			this.AddElement(new ButtonThemeElement(27,28,-1,fg,Color.White, "", 22,-1,0,0,-1,-1));

			rl.Dispose();


		}

		public PelrorenPagesManager PelrorenPagesManager
		{
			get {return m_PelrorenPagesManager;}
		}

		public int Count
		{
			get
			{
				return m_themeElements.Count;
			}
		}

		public virtual IThemeElement IThemeElementByIndex(int index)
		{
			return(IThemeElement)m_themeElements[index];
		}

		public void AddElement(object te)
		{
			//Replace an element if it exists, or add a new element.
			for(int i = 0; i < m_themeElements.Count; i++)
			{
				if(((IThemeElement)m_themeElements[i]).RenderType == ((IThemeElement)te).RenderType)
				{
					m_themeElements[i] = te;
					return;
				}
			}
			m_themeElements.Add(te);
		}

		public IThemeElement FindElement(int rt)
		{
			for(int i = 0; i < m_themeElements.Count; i++)
			{
				if(((IThemeElement)m_themeElements[i]).RenderType == rt)
					return (IThemeElement)m_themeElements[i];
			}
			return null;
		}

		public virtual ThemeElement ThemeElement(int rt)
		{
			return (ThemeElement)FindElement(rt);
		}

		public virtual ButtonThemeElement ButtonThemeElement(int rt)
		{
			return (ButtonThemeElement)FindElement(rt);
		}
	} // End class DefaultTheme
}
