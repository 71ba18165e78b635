/*
 * Lists the theme DLLs in the themes folder and switches to the one the user taps. FillItems runs
 * on each visibility: it opens every file there, keeps those whose TYPE integer is 100, and
 * preselects the current theme. Each kept theme's display name goes into m_items and its full path
 * into m_filenames at the same index. A tap maps the item back to its path, writes that path to
 * theme.txt and calls NewTheme, unless it is already the current theme.
 */
namespace TellyPlugin
{
    using JalbeVan;
    using System.IO;
    using System.Drawing;
    using System.Collections;
    using System;

    /// <summary>
	/// Summary description for ThemeChooserScreen.
	/// </summary>
	public class ThemeChooserScreen : View
	{
		#region Events
		public event GoToSettingsScreenDelegate GoToSettingsScreenEvent;
		#endregion

		Rectangle m_rectTB;
		ListBrowse m_browser;
		ItemCollection m_items;
		/// <summary>
		/// Parallel to m_items: entry i is the file behind item i. The tap handler depends on the
		/// two lists staying in step.
		/// </summary>
		ArrayList m_filenames;
		Button m_exitButton;

		/// <summary>
		/// Constructor
		/// </summary>
		public ThemeChooserScreen(ViewCreate vc):base(vc)
		{
			m_items=new ItemCollection(0,"themes",null,false);
			m_filenames=new ArrayList();

			ViewCreate tmpViewCreate=vc.MakeCopy;
			tmpViewCreate.Visible=true;
			m_browser=new ListBrowse(m_items,tmpViewCreate);
			m_browser.ItemTapEvent+=new ItemTapDelegate(this.m_browser_ItemTapEvent);
			AddChildView(m_browser);
			m_exitButton = new Button((int)TellyRenderStyles.VMExitButton,vc);
			m_exitButton.ButtonClickEvent+=new ButtonClickDelegate(this.m_exitButton_ButtonClickEvent);
			AddChildView(m_exitButton);
			ConstructorComplete();
		}

		public override void OnGettingVisibility()
		{
			FillItems();
		}

		private void FillItems() 
		{
			ResLoader rl;
		
			string strThemeFolder = PelrorenPagesManager.FullDir(@"themes\");
			// Both lists are cleared together so their indexes keep matching.
			m_items.Clear();
            m_filenames.Clear();

			DirectoryInfo di=new DirectoryInfo(strThemeFolder);
			FileInfo[] fi=di.GetFiles();
			for (int i=0;i<fi.Length;i++)
			{
				FileInfo fileInfo=fi[i];
				// Every file in the folder is opened as a resource loader. The finally block
				// disposes it even if reading its values throws.
				rl=new ResLoader(fileInfo.FullName);
				try
				{
					if (rl.GetInteger((int)ThemeIDInts.TYPE)==100)
					{
						m_items.Add(new Item(rl.GetString((int)ThemeIDInts.NAME,32)));
						m_filenames.Add(fileInfo.FullName);
					
						if (m_browser!=null)
						{
							string currentTheme=PelrorenPagesManager.DllThemeFileName;
							if (currentTheme==fileInfo.FullName)
							{
								// The item just added is the last one, so Count-1 is its index.
								// For example, if the current theme is the third one found, index
								// 2 is selected.
								m_browser.SelectedIndex=m_items.Count-1;
							}
						}
					}
				}
				finally
				{
					rl.Dispose();
				}
			}
		}

		/// <summary>
		/// The layout uses fixed positions, so a theme change only needs them applied again.
		/// </summary>
		public override void OnNewTheme()
		{
			RecalcSizes();
		}

		/// <summary>
		/// Gets called when this needs to paint its client area
		/// </summary>
		public override void OnPaintClientArea(IntPtr hdc, System.Drawing.Rectangle ClipRect, int StartX, int StartY)
		{
			// Tiles the settings background over the whole view, then draws the heading 5 pixels
			// in from the top-left corner.
			BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground).TileBlt(hdc,StartX,StartY,DX,DY);
			using (WinCE.Gdi g=WinCE.Gdi.FromHdc(hdc))
			{
				g.TextColor=Color.Black;
				g.Font=(WinCE.FontGdi)WinCE.FontCache.CreateFont("Tahoma",14,FontStyle.Bold);
				g.ExtTextOut(StartX+5,StartY+5,"Choose a Theme");
			}
		}

		/// <summary>
		/// Fixed pixels: a 200 by 100 list at (20, 30), with the exit button below it at (20, 140).
		/// </summary>
		public override void RecalcSizes()
		{
			if (m_browser!=null)
			{
				m_rectTB.X=20;
				m_rectTB.Width=200;
				m_rectTB.Y=30;
				m_rectTB.Height=100;
				m_browser.Size=m_rectTB;
				m_rectTB.X=20;
				m_rectTB.Width=96;
				m_rectTB.Y=140;
				m_rectTB.Height=36;
				m_exitButton.Size=m_rectTB;
			}
		}
		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if (GoToSettingsScreenEvent!=null)
				GoToSettingsScreenEvent(new GoToSettingsScreenArgs(SettingsScreenMode.Main));
		}

		private void m_browser_ItemTapEvent(TapArgs ta)
		{
			string filename=(string)m_filenames[m_items.IndexOf(ta.Item)];		// the theme's file, whatever its name
			// Tapping the current theme does nothing. Otherwise theme.txt is overwritten with the
			// new path before the theme is loaded.
			if (filename!=PelrorenPagesManager.DllThemeFileName)
			{
				string toWrite=PelrorenPagesManager.FullDir(@"theme.txt");
				StreamWriter	sw=new StreamWriter(toWrite);
				sw.WriteLine(filename);
				sw.Close();
				
				PelrorenPagesManager.NewTheme(filename);
			}
		}
	}
}
