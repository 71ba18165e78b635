/*
 * Lets the user pick each contact's ringtone from the .wav and .wma files in \windows and
 * \windows\rings, and hear it. A ListBrowse over the contacts' Everything collection reports taps
 * on each row's up, down and play controls. The tap handler moves the contact's RingTone through a
 * sorted file list, which FillItems rebuilds on every visibility, and then plays the result. WAV
 * files go to AddSysWave; other files go to a media player created on first visibility. The exit
 * button asks for the main settings screen.
 */
namespace TellyPlugin
{
    using JalbeVan;
    using System.IO;
    using System.Drawing;
    using System.Collections;
    using System;

    /// <summary>
	/// Summary description for RingToneChooserScreen.
	/// </summary>
	public class RingToneChooserScreen : View
	{
		public event GoToSettingsScreenDelegate GoToSettingsScreenEvent;

		Rectangle m_rectTB;
		ListBrowse m_browser;
		Contacts m_contacts;
		Button m_exitButton;

		/// <summary>
		/// Created once, on first visibility, and reused after that. PlayRingtone relies on it for
		/// files that are not WAV.
		/// </summary>
		JalbeVan.MediaPlayer m_mediaPlayer=null;
		/// <summary>
		/// Full paths of the candidate ringtones, sorted. NextString and PrevString step through
		/// this list and wrap at both ends.
		/// </summary>
		ArrayList m_filenames;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sph">SettingsPageHandler object</param>
		public RingToneChooserScreen(ViewCreate vc,Contacts contacts,SettingsPageHandler sph):base(vc)
		{
			m_contacts=contacts;
			m_filenames=new ArrayList();

			// The browser gets its own ViewCreate carrying the row render style and menu flags,
			// while the exit button is built from the unmodified vc.
			ViewCreate tmpViewCreate=vc.MakeCopy;
			
			tmpViewCreate.Visible=true;
			tmpViewCreate.RenderType=(int)TellyRenderStyles.RingtoneContactItem;
			tmpViewCreate.Style|=StyleType.LeftRightMenu | StyleType.CloseMenu | StyleType.MinimizeMenu;
			
			// Which side the alphabet bar appears on follows the settings handler. Both flags can
			// be set at once.
			if (sph.AlphabarOnLeft)
				tmpViewCreate.Style|=StyleType.AlphaBarLeft;
			if (sph.AlphabarOnRight)
				tmpViewCreate.Style|=StyleType.AlphaBarRight;

			m_browser=new ListBrowse(m_contacts.Everything,tmpViewCreate);
			m_browser.GestureActionEvent+=new GestureActionDelegate(m_browser_GestureActionEvent);
			m_browser.ItemTapEvent+=new ItemTapDelegate(this.m_browser_ItemTapEvent);
			AddChildView(m_browser);
			m_exitButton = new Button((int)TellyRenderStyles.VMExitButton,vc);
			m_exitButton.ButtonClickEvent+=new ButtonClickDelegate(this.m_exitButton_ButtonClickEvent);
			AddChildView(m_exitButton);
			ConstructorComplete();
		}

		/// <summary>
		/// Called just after this gets its visibility
		/// </summary>
		public override void OnGettingVisibility()
		{
			Win32Bitmap bmpMainTabs=BitmapCache.GetBitmap((int)TellyBitmaps.RingtonesBackground);
			if (bmpMainTabs!=null)
				bmpMainTabs.Cache();

			if (m_mediaPlayer == null) 
				m_mediaPlayer=new JalbeVan.MediaPlayer(PelrorenPagesManager.Dummy);

			// Rescanning on each visibility picks up ringtone files added while the screen was
			// hidden.
			FillItems();
		}

		public override void OnLosingVisibility()
		{
			Win32Bitmap bmpMainTabs=BitmapCache.GetBitmap((int)TellyBitmaps.RingtonesBackground);
			if (bmpMainTabs!=null)
				bmpMainTabs.UnCache();
		}

		private void FillFromDir(string folder,string extension)
		{
			// Adds the full path of every file in folder that matches the wildcard pattern.
			// Because FullName is stored, a RingTone value only matches an entry if it is the same
			// full path.
			DirectoryInfo di=new DirectoryInfo(folder.Replace('\\',Path.DirectorySeparatorChar));
			FileInfo[] fi=di.GetFiles(extension);
			for (int i=0;i<fi.Length;i++)
			{
				FileInfo fileInfo=fi[i];
				m_filenames.Add(fileInfo.FullName);
			}
		}

		/// <summary>
		/// Uses an exact, case-sensitive string match. A null key, or a RingTone not in the list,
		/// gives -1.
		/// </summary>
		private int FindString(string key)
		{
			if (key==null)
				return -1;
			
			for (int i=0;i<m_filenames.Count;i++)
			{
				if ((string)m_filenames[i]==key)
					return i;
			}
			return -1;		// none yet: the next one is the first
		}

		/// <summary>
		/// Example: with [a, b, c] and current c, the index goes from 2 to 3 and wraps to 0, giving
		/// a. With a null or unknown current, -1 becomes 0 and the first file is returned.
		/// </summary>
		private string NextString(string current)
		{
			int idx=FindString(current);
			idx++;
			if (idx>=m_filenames.Count)
				idx=0;
			return (string)m_filenames[idx];
		}


		/// <summary>
		/// With a null or unknown current, -1 becomes -2 and wraps to the last file. With current
		/// a, 0 becomes -1, which also wraps to the last file.
		/// </summary>
		private string PrevString(string current)
		{
			int idx=FindString(current);
			idx--;
			if (idx<0)
				idx=m_filenames.Count-1;
			return (string)m_filenames[idx];
		}

		private void FillItems()
		{
			m_filenames.Clear();
			
			FillFromDir(@"\windows","*.wav");
			FillFromDir(@"\windows","*.wma");
			FillFromDir(@"\windows\rings","*.wma");
			FillFromDir(@"\windows\rings","*.wav");

			// Sorting fixes the order that up and down step through, whatever order the folders
			// were scanned in.
			m_filenames.Sort();
		}

		/// <summary>
		/// Gets called when this needs to paint its client area
		/// </summary>
		public override void OnPaintClientArea(IntPtr hdc, System.Drawing.Rectangle ClipRect, int StartX, int StartY)
		{
			// If the ringtone bitmap is unavailable, the settings background is tiled over the
			// whole DX by DY area.
			Win32Bitmap bmpMainTabs=BitmapCache.GetBitmap((int)TellyBitmaps.RingtonesBackground);
			if (bmpMainTabs!=null)
				bmpMainTabs.BitBlt(hdc,StartX,StartY);
			else
				BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground).TileBlt(hdc,StartX,StartY,DX,DY);
		}

		public override void RecalcSizes()
		{
			// Fixed pixel layout. The browser fills 240 by 260 below a 34-pixel strip, and the
			// exit button sits at (141, 3) inside that strip. m_rectTB is reused as scratch for
			// both rectangles.
			if (m_browser!=null)
			{
				m_rectTB.X=0;
				m_rectTB.Width=240;
				m_rectTB.Y=34;
				m_rectTB.Height=260;
				m_browser.Size=m_rectTB;
				// The browser's background offset is set to its top edge, 34.
				m_browser.BackgroundPixelOffset=m_rectTB.Y;
				m_rectTB.X=141;
				m_rectTB.Width=96;
				m_rectTB.Y=3;
				m_rectTB.Height=28;
				m_exitButton.Size=m_rectTB;
			}
		}
		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if (GoToSettingsScreenEvent!=null)
				GoToSettingsScreenEvent(new GoToSettingsScreenArgs(SettingsScreenMode.Main));
		}

		private void m_browser_SelChangedEvent(Item item)
		{
			m_browser.Refresh();
			string filename=item.Name;
			if (filename!=PelrorenPagesManager.DllThemeFileName)
			{
				string toWrite=PelrorenPagesManager.FullDir(@"theme.txt");
				StreamWriter	sw=new StreamWriter(toWrite);
				sw.WriteLine(PelrorenPagesManager.FullDir(@"themes\"+filename+".dll"));
				sw.Close();
				
				string strFullDllName=PelrorenPagesManager.FullDir(@"themes\"+filename+".dll");
				PelrorenPagesManager.NewTheme(strFullDllName);
			}
		}

		/// <summary>
		/// Marks the gesture as selected before passing it on to the browser.
		/// </summary>
		private void m_browser_GestureActionEvent(GestureActionArgs gaa)
		{
			gaa.Selected=true;
			m_browser.GestureActionEventReciever(gaa);
		}

		private void PlayRingtone(string tone)
		{
			// A null RingTone means the default ringtone. Its file name is read from the registry
			// and looked for first in \windows, then in \windows\rings. The recursive call plays
			// whichever path was chosen, and returns without playing if that file is missing too.
			if (tone==null)
			{
				//play default windows ringtone
				WinCE.Registry reg = new WinCE.Registry(WinCE.Registry.RootKey.HKEY_CURRENT_USER,@"\ControlPanel\Sounds\RingTone0");
				object obj=reg.GetValue("Sound");
				reg.Dispose();
				
				if (obj!=null)
				{
					string ringfile=(string)obj;
					string FullPath = System.IO.Path.Combine("\\windows\\".Replace('\\',Path.DirectorySeparatorChar), ringfile);
					if (!System.IO.File.Exists(FullPath))
						FullPath = System.IO.Path.Combine("\\windows\\rings\\".Replace('\\',Path.DirectorySeparatorChar), ringfile);

					PlayRingtone(FullPath);
				}
			}
			else
			{
				if (!System.IO.File.Exists(tone))
					return; //File not found
                                 
				// The extension is the text after the last dot, upper-cased. For example, Tone.wma
				// gives WMA and goes to the media player, while Alarm.Wav gives WAV and goes to
				// AddSysWave.
				string [] s=tone.Split('.');
				string extension=s[s.Length-1].ToUpper();
				
				if (extension=="WAV")
				{
					PelrorenPagesManager.AddSysWave(tone);
				}
				else
				{
                    m_mediaPlayer.Play(tone);
				}
			}
		}

		/// <summary>
		/// Each row is a contact. Down stores the next file in RingTone and up stores the previous
		/// one, then the new tone is played. The screen is refreshed after every tap, including
		/// taps of other types.
		/// </summary>
		private void m_browser_ItemTapEvent(TapArgs ta)
		{
			
			Contact c=(Contact)ta.Item;
			switch(ta.TapType)
			{
				case (int)TellyTapTypes.RingtoneDownButton:
					c.RingTone=NextString(c.RingTone);
					PlayRingtone(c.RingTone);
					break;
				case (int)TellyTapTypes.RingtoneUpButton:
					c.RingTone=PrevString(c.RingTone);
					PlayRingtone(c.RingTone);
					break;
				case (int)TellyTapTypes.RingtonePlayButton:
					PlayRingtone(c.RingTone);
					break;
			}
			Refresh();
		}
	}
}
