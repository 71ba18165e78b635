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
	/// <summary>
	/// Queues and plays sound files on a background loop.
	/// </summary>
	public class PelrorenPagesSoundThread
	{
		public enum ThreadStates { PreInit=-1, DoNothing=0, PlayingQueue=1, Death=2, Dead=3 };
		public ThreadStates m_ThreadState;

		private bool m_BeQuiet = false;
		public Queue m_wavesToPlay;
		public bool IsAlive;

		ManualResetEvent m_semaphore;

		public PelrorenPagesSoundThread ()
		{
			IsAlive = false;
			m_wavesToPlay = new Queue();
			m_ThreadState = ThreadStates.PreInit;
			m_semaphore = new ManualResetEvent(true);
		}

		public bool BeQuiet
		{
			set { m_BeQuiet = value; }
			get { return m_BeQuiet; }
		}

		public bool Pause
		{
			set
			{
				if(value)
					m_semaphore.Reset();
				else
					m_semaphore.Set();
			}
		}

		void PlayWave(string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			// IF the configuration said we can play sounds.
			if(!m_BeQuiet)
				Helpers.PlaySound(wavefn,(System.IntPtr)0,Helpers.PlaySoundFlags.SND_SYNC);
		}

		public void AddWaveFullFilename(bool silent, string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			lock(m_wavesToPlay)		// the loop takes them off on its own thread
			{
				m_wavesToPlay.Enqueue(wavefn);
				m_ThreadState = ThreadStates.PlayingQueue;
				Pause = false;
			}
		}

		public void AddWave(bool silent, string wavefn)
		{
			string spth = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			spth = Path.Combine(spth, "res\\" + wavefn);
			AddWaveFullFilename(silent, spth); // <-- Give disk, dir, fn for sounds at once.
		}

		// bool noise: ignored!
		public void PlayWaveAndWait(bool silent, string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			string spth = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			spth = Path.Combine(spth, "res\\" + wavefn);
			
			ClearWaves();
			PlayWave(spth);
		}

		public void AddSysWave(bool silent, string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			lock(m_wavesToPlay)		// the loop takes them off on its own thread
			{
				m_wavesToPlay.Enqueue(wavefn);
				m_ThreadState = ThreadStates.PlayingQueue;
				Pause = false;
			}
		}

		public void ClearWaves()
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			lock(m_wavesToPlay)
			{
				m_wavesToPlay.Clear();
				m_ThreadState = ThreadStates.DoNothing;
				Pause = true;
			}
		}

		public void DieDieDie()
		{
			Pause = false;
			if(m_ThreadState == ThreadStates.Dead)
				return;
			m_wavesToPlay.Clear();
			m_ThreadState = ThreadStates.Death;
			do
			{
				Pause = false;
				Thread.Sleep(5);
				if(m_ThreadState != ThreadStates.Death && m_ThreadState != ThreadStates.Dead)
					m_ThreadState = ThreadStates.Death;
			} while(m_ThreadState != ThreadStates.Dead);
		}

		public void SpinInLoop()
		{
			while(m_ThreadState != ThreadStates.Death)
			{
				m_semaphore.WaitOne();
				switch(m_ThreadState)
				{
					case ThreadStates.PreInit:
						m_ThreadState = ThreadStates.DoNothing;
						IsAlive = true;
						Pause = true;
						break;
					case ThreadStates.PlayingQueue:
						string wave = null;
						lock(m_wavesToPlay)		// cleared meanwhile: nothing to play
						{
							if(m_wavesToPlay.Count > 0)
								wave = (string)m_wavesToPlay.Dequeue();
						}
						if(wave != null)
							PlayWave(wave);
						lock(m_wavesToPlay)		// a wave queued while this one played is played next
						{
							if(m_wavesToPlay.Count == 0)
							{
								m_ThreadState = ThreadStates.DoNothing;
								Pause = true;
							}
						}
						break;
					default:
						break;
				}
			}
			m_ThreadState = ThreadStates.Dead;
			// We've died.
		}

		public bool SayLetter(bool silent, char Letter, Language langauge)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return false;

			if(Char.IsLetter(Letter))
			{
				AddWave(silent, langauge.Folder + Convert.ToString(Letter) + ".wav");
				return true;
			}
			switch(Letter)
			{
				case ' ':
				case '_':
				case '-':
					AddWave(silent, "silent.wav");
					return false; // Blanks can be clipped.
				default:
					// don't say anything.
					return false;
			}
		}

		/// If MaxLength is negative, trim the queue.
		/// Otherwise, clear the queue.
		private void MassageQueue(int MaxLen)
		{
			if(MaxLen >= 0)
			{
				ClearWaves();
				return;
			}
			MaxLen = -MaxLen;
			lock(m_wavesToPlay)
			{
				int len = m_wavesToPlay.Count;
				if(len > MaxLen)
				{
					len = MaxLen;
					Queue tq = new Queue();
					for(int i =0; i < len; i++)
						tq.Enqueue(m_wavesToPlay.Dequeue());
					m_wavesToPlay.Clear();
					while(tq.Count > 0)
						m_wavesToPlay.Enqueue(tq.Dequeue());
				}
			}
			
		}

		public void SayString(bool silent, SayHintArgs sha)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			int i;
			int len = sha.Symbols.Count;

			// Never walk off the write end of the queue.
			MassageQueue(sha.MaxSymbolsToSay);
			if(sha.MaxSymbolsToSay > 0 && len > sha.MaxSymbolsToSay)
				len = sha.MaxSymbolsToSay;

			for(i = 0; i < len; i++)
			{
				try
				{
					Symbol Sym = (Symbol) sha.Symbols[i];
					if(Sym != null)
						this.AddWave(silent, Sym.Wave);
					else
						AddWave(silent, "silent.wav");
				}
				catch
				{
				}
			}
			return;
		}

		public void SayName(bool silent, string Name, int MaxLen, Language langauge)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			int i;
			int len = Name.Length;

			// Never walk off the write end of the queue.
			MassageQueue(MaxLen);
			if(MaxLen != 0 && len > Math.Abs(MaxLen))		// negative: the queue is trimmed, the name is cut all the same
				len = Math.Abs(MaxLen);

			for(i = 0; i < len; i++)
			{
				if (!SayLetter(silent, Name[i], langauge) && len < Name.Length)
					len++; // If the last render wasn't really a character, step back.
			}
			return;
		}
	} // End class PelrorenPagesSoundThread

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

		private int m_autoButtonStartX = 1;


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
			m_buttons = tec.Buttons;
			m_renderType = tec.RenderType;
			m_DrawBackground = tec.DrawBackground;
			m_ForeNormal = tec.ForeNormal;
			m_BackNormal = tec.BackNormal;
			m_ForeSelected = tec.ForeSelected;
			m_BackSelected = tec.BackSelected;
			m_DrawBackground = tec.DrawBackground;
			m_DrawBackgroundBitmap = tec.DrawBackgroundBitmap;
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
					Height = tec.Height;
					Width = tec.Width;
					break;
			}
		}
		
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
			DrawText(gdi, -1, selected, item, r);
		}

		public virtual void DrawText(Gdi gdi, bool selected, string text, Rectangle r)
		{
			DrawText(gdi, -1, selected, text, r);
		}
		
		public virtual void DrawText(Gdi gdi, int index, bool selected, IItem item, Rectangle r)
		{
			gdi.DrawText(item.Name, new Win32.RECT(r.X+2,r.Y,r.Width-2,r.Height), Win32.DT.TOP);
		}
		
		public virtual void DrawText(Gdi gdi, int index, bool selected, string text, Rectangle r)
		{
			DrawText(gdi, index, selected, text, Win32.DT.TOP, r);
		}

		public virtual void DrawText(Gdi gdi, int index, bool selected, string text, Win32.DT DT, Rectangle r)
		{
			gdi.DrawText(text, new Win32.RECT(r.X+2,r.Y,r.Width-2,r.Height), DT);
		}

		public virtual void Render(IItem item, IntPtr hDC, Rectangle r, bool selected, int tappedButton, bool pressed)
		{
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
			int LeftPos = m_autoButtonStartX;
			int RightPos = r.Width - m_autoButtonStartX;
			int CenterY;

			if(m_buttons != null)
			{
				for(int i = 0; i < m_buttons.Count; i++)
				{
					ButtonThemeElement bte = (ButtonThemeElement)m_buttons[i];
					int btnWidth = Math.Min(bte.Width, r.Width);
					int btnHeight = Math.Min(bte.Height, r.Height);
					if(r.Height/2 < bte.Height/2)
						CenterY = r.Y;
					else
						CenterY = r.Y + r.Height/2 - bte.Height/2;
					bte.RenderButton(hdc, ref LeftPos, ref RightPos, r.X, CenterY, btnWidth, btnHeight, bte.ButtonTapType == PressedButtonTapType?pressed:false, false);
				}
			}
		}

		public virtual void DrawText(Gdi gdi, string text, Rectangle r, bool selected)
		{
			gdi.ExtTextOut(r.Left, r.Top, text);
		}

		public void DrawForeground(Gdi gdi, bool selected, int PressedButtonTapType, string text, Rectangle r, bool pressed)
		{
			DrawText(gdi, text, r, selected);
			DrawButtons(gdi.hDC, r, PressedButtonTapType, pressed);
		}

		/// Related ButtonThemeElements Collection.
		/// Because these can be modified at run-time,
		/// any class trying to control PTEs should use their
		/// functions to manipulate ButtonThemeElements.

		public ButtonThemeElement AddButton(ButtonThemeElement bte)
		{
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
