/*
 * Hosts the settings area: it shows one settings screen at a time as its only child and persists
 * the settings values. The main and contact browser screens are built up front. The speed dial,
 * keyguard, theme and ringtone screens are built on first use from a shared view-create copy, and
 * the caller supplies the nag screen. Every sub-screen asks for navigation through
 * GoToSettingsScreenEvent, which lands in SetMode; the two exit modes raise ExitSettingsEvent
 * instead of showing a screen. The setting properties forward to the main and contact browser
 * screens, which hold the values that Save and Load write and read as a versioned text file with
 * one value per line.
 */
using System;
using System.Drawing;
using System.IO;
using WinCE;
using JalbeVan;

namespace TellyPlugin
{
	//===================================================================================
	public class SettingsPageHandler : View
	{
        /// <summary>
        /// Raised when settings are left; the argument says whether to go to the call history
        /// afterwards.
        /// </summary>
        public	event ExitSettingsDelegate  ExitSettingsEvent;
	    /// <summary>
	    /// Re-raises change notifications from the main and contact browser screens.
	    /// </summary>
	    public	event SettingsChangedDelegate SettingsChangedEvent;

		/// <summary>
		/// The single screen currently added as a child; SetMode swaps it.
		/// </summary>
		private	View m_currentView;
		private SpeedDialLists m_lists;
		private	Contacts m_contacts;
        private PhoneCalls m_phoneCalls;

		private	SettingsScreenMode m_mode;
						
		/// <summary>
		/// Visible copy of the creation settings, reused for every screen built later in SetMode.
		/// </summary>
		private ViewCreate m_cachedViewCreate;
		
		private MainSettingsScreen 			m_mainSettingsScreen;
		private SpeedDialConfigScreen 		m_speedDialConfigScreen;
		private ContactBrowserConfigScreen 	m_contactsBrowserConfigScreen;
		private ThemeChooserScreen 			m_themeChooserScreen;
		private KeyGaurdScreen				m_keyguardScreen;
        private	RingToneChooserScreen       m_ringTonesScreen;

        private Registration m_registration;
        private NagScreen m_nagScreen;
		
		//-------------------------------------------------------------------------
		public SettingsPageHandler(Contacts contacts, SpeedDialLists sdl, PhoneCalls pc, ViewCreate vc, Registration registration, 
            NagScreen nagscreen)
            : base(vc)
        {
			m_contacts = contacts;
			m_lists = sdl;
            m_phoneCalls = pc;
            m_registration = registration;
            m_nagScreen = nagscreen;

			//create
			ViewCreate vc_copy = vc.MakeCopy;
			vc_copy.Visible = true;
			m_cachedViewCreate = vc_copy;
			
			//the main screen:
			m_mainSettingsScreen = new MainSettingsScreen(vc_copy,pc,registration);
			m_mainSettingsScreen.ExitSettingsEvent += new ExitSettingsDelegate(OnExitSettingsEvent);
			m_mainSettingsScreen.GoToSettingsScreenEvent += new GoToSettingsScreenDelegate(OnGoToSettingsScreenEvent);
			m_mainSettingsScreen.SettingsChangedEvent += new SettingsChangedDelegate(OnSettingsChangedEvent);

			m_contactsBrowserConfigScreen = new ContactBrowserConfigScreen(vc_copy);
			m_contactsBrowserConfigScreen.GoToSettingsScreenEvent += new GoToSettingsScreenDelegate(OnGoToSettingsScreenEvent);
			m_contactsBrowserConfigScreen.SettingsChangedEvent += new SettingsChangedDelegate(OnSettingsChangedEvent);

            // The nag screen is optional, so its close event is wired only when one is given.
            if (m_nagScreen != null)
            {
                m_nagScreen.NagScreenClosedEvent += new NagScreenClosedDelegate(m_nagScreen_NagScreenClosedEvent);
            }
			//start off in main screen		
			m_currentView = m_mainSettingsScreen;

            m_mode = SettingsScreenMode.Main;

			// Only the current screen is a child; other screens stay detached until SetMode adds
			// them.
			AddChildView(m_currentView);
			
		    ConstructorComplete();
		}
		
		public bool KeygaurdLocked
		{
			get
			{
				// Reports unlocked while the keyguard screen has never been built.
				if(m_keyguardScreen == null)
					return false;
				return m_keyguardScreen.Locked;
			}
			
			set
			{
				// Builds the keyguard screen if needed. Setting true also switches to it, and
				// SetMode already locks it, so the assignment below only matters for false, which
				// unlocks without changing the visible screen.
				EnsurekeyGauardScreenVisible();
				//we need to jump to the key guard screen
				if(value == true)
				    SetMode(SettingsScreenMode.Keyguard);
				//set the value
				m_keyguardScreen.Locked = value;			
			}
		}

        /// <summary>
        /// Builds the speed dial config screen once and wires its navigation and its save request,
        /// which writes the speed dial file.
        /// </summary>
        private void EnsureSpeedDialConfigScreenVisible()
        {
		    if(m_speedDialConfigScreen == null)
		    {
			    m_speedDialConfigScreen = new SpeedDialConfigScreen(m_contacts, m_lists, m_cachedViewCreate);
			    m_speedDialConfigScreen.GoToSettingsScreenEvent += new GoToSettingsScreenDelegate(OnGoToSettingsScreenEvent);
			    m_speedDialConfigScreen.SaveSpeedDialListEvent += new SaveSpeedDialListDelegate(m_speedDialConfigScreen_SaveSpeedDialListEvent);
		    }
        }
		private void EnsurekeyGauardScreenVisible()
		{
			if(m_keyguardScreen == null)
			{
			    m_keyguardScreen = new KeyGaurdScreen(m_cachedViewCreate,m_phoneCalls);
				m_keyguardScreen.GoToSettingsScreenEvent += new GoToSettingsScreenDelegate(OnGoToSettingsScreenEvent);
			}
		}

		//-------------------------------------------------------------------------
		public void SetMode(SettingsScreenMode newmode)
		{
			m_mode = newmode;
			// The outgoing screen is hidden and detached before the new one is chosen, so exactly
			// one screen is a child after the switch.
			m_currentView.Visible = false;
			RemoveChildView(m_currentView);

			switch(m_mode)
			{
			    case SettingsScreenMode.Main:
				    m_currentView = m_mainSettingsScreen;
				    break;

			    case SettingsScreenMode.SpeedDial:
			        EnsureSpeedDialConfigScreenVisible();
				    m_currentView = m_speedDialConfigScreen;
				    break;

                // Switches to the nag screen passed to the constructor; nothing is built here.
                case SettingsScreenMode.Register:
                    m_currentView = m_nagScreen;
                    break;

			    case SettingsScreenMode.Keyguard:
				    EnsurekeyGauardScreenVisible();
				    // Entering keyguard mode always locks the screen.
				    m_keyguardScreen.Locked = true;
				    m_currentView = m_keyguardScreen;
				    break;
				    		
			    case SettingsScreenMode.Contacts:
				    m_currentView = m_contactsBrowserConfigScreen;
				    break;
				    
			    case SettingsScreenMode.Theme:
				    if(m_themeChooserScreen == null)
				    {
				        m_themeChooserScreen = new ThemeChooserScreen(m_cachedViewCreate);
					    m_themeChooserScreen.GoToSettingsScreenEvent += new GoToSettingsScreenDelegate(OnGoToSettingsScreenEvent);
				    }
				    m_currentView = m_themeChooserScreen;
				    break;
				    
			    // Both exit modes reattach the main screen but leave it hidden, so the main screen
			    // is the current child once settings are left.
			    case SettingsScreenMode.ExitSettings:
			    case SettingsScreenMode.ExitSettingsAndGoToCallHistory:
				    m_currentView = m_mainSettingsScreen;
				    break;
				    
			    case SettingsScreenMode.Ringtones:
				    if(m_ringTonesScreen == null)
				    {						
					    m_ringTonesScreen = new RingToneChooserScreen(m_cachedViewCreate, m_contacts, this);
					    m_ringTonesScreen.GoToSettingsScreenEvent += new GoToSettingsScreenDelegate(OnGoToSettingsScreenEvent);			
				    }
				    m_currentView = m_ringTonesScreen;	
				    break;
			}
			
			AddChildView(m_currentView);
			// Exit modes hand control back through ExitSettingsEvent, passing true only for the
			// call history variant. Every other mode shows, focuses, sizes and redraws the new
			// screen.
			if(m_mode == SettingsScreenMode.ExitSettings)
			{
				OnExitSettingsEvent(false);
			}
			else if(m_mode == SettingsScreenMode.ExitSettingsAndGoToCallHistory)
			{
				OnExitSettingsEvent(true);
			}
			else
			{
				m_currentView.Visible = true;
				PelrorenPagesManager.SetFocus(m_currentView);
				RecalcSizes();
				Refresh();
			}
		}
		
		
		//-------------------------------------------------------------------------
		public override void RecalcSizes()
		{
			// The current screen fills the whole client area; nothing else is laid out.
			if(m_currentView != null)
				m_currentView.Size = new System.Drawing.Rectangle(0, 0, ClientDX, ClientDY);
		}

		
		//-------------------------------------------------------------------------
		void OnExitSettingsEvent(bool ForceCallLog)
		{
			if(ExitSettingsEvent != null)
				ExitSettingsEvent(ForceCallLog);			
		}
		
		//-------------------------------------------------------------------------
		void OnGoToSettingsScreenEvent(GoToSettingsScreenArgs gtsca)
		{	
			// Single entry point for navigation from every sub-screen.
			SetMode(gtsca.Mode);
		}
		//-------------------------------------------------------------------------
		void m_speedDialConfigScreen_SpeedDialScreenCloseEvent(SpeedDialScreenCloseEventArgs sdscea)
		{
			// Only Done returns to the main screen; any other button leaves the mode unchanged.
			if(sdscea.PressedButton == TellyTapTypes.DoneButton)
			{			
				SetMode(SettingsScreenMode.Main);
			}
		}				
		//-------------------------------------------------------------------------
		public void SaveSpeedDial()
		{
			StreamWriter sw;  
			
			// Speed dial lists go to their own file, separate from the settings file written by
			// Save.
			string filename = PelrorenPagesManager.FullDir("speeddial.txt");
			sw = new StreamWriter(filename);
			
			// The finally block closes the file even if writing the lists throws.
			try
			{
				m_lists.Write(sw);
			}
			finally
			{
				sw.Close();
			}

			
		}
		//-------------------------------------------------------------------------
		public void Save(string filename)
		{			
			// Creates or overwrites the file; the writer is closed even if writing fails.
			StreamWriter sw = new StreamWriter(filename);
					
			try
			{
				Save(sw);

				sw.Flush();
			}
			finally
			{
				sw.Close();
			}
		}
		//-------------------------------------------------------------------------
        public	void Save(StreamWriter sw)
		{
            // Version 102 layout: the version line, twelve booleans in the order LoadVer102 reads
            // them, then the volume. Booleans are written as True or False, which ReadBool parses
            // back.
            sw.WriteLine("102");
		    sw.WriteLine(MakeNoises);
		    sw.WriteLine(ShowCallHistory);
		    sw.WriteLine(ShowContacts);
		    sw.WriteLine(ShowVoicemail);
		    sw.WriteLine(ShowManualDial);

		    sw.WriteLine(AlphabarOnLeft);
		    sw.WriteLine(AlphabarOnRight);
		    sw.WriteLine(ReadNames);
		    sw.WriteLine(ReadHints);
		    sw.WriteLine(HorizontalScrollbar);
		    sw.WriteLine(XYNavigation);
		    sw.WriteLine(ConfirmOutgoing);

            // Volume goes last; only version 102 files carry it.
            sw.WriteLine(m_phoneCalls.Volume);
		}

        private bool ReadBool(StreamReader sr)
        {
            try
            {
                // At end of file ReadLine gives null, which converts to false. Text that is not a
                // boolean is caught and also gives false, so a short or damaged file never throws
                // here.
                return Convert.ToBoolean(sr.ReadLine());
            }
            catch
            {
                return false;
            }
        }

        private int ReadInt(StreamReader sr)
        {
            try
            {
                // Non-numeric or out-of-range text gives -1. At end of file ReadLine returns null,
                // which Convert turns into 0, so a truncated version 102 file sets the volume to
                // 0.
                return Convert.ToInt32(sr.ReadLine());
            }
            catch
            {
                //assume garbage
                return -1;
            }
        }

		//-------------------------------------------------------------------------
		public void Load(string filename)
		{
			// Without a file, these defaults apply: MakeNoises, the four Show flags set here,
			// AlphabarOnRight, ReadHints and ConfirmOutgoing are true, the rest false, and volume
			// is 65000. ShowTabsOnTop and ShowSpeedDial keep their current values.
			if(!File.Exists(filename))
            {
                MakeNoises			    = true;
	            ShowCallHistory		    = true;
		        ShowContacts		    = true;
		        ShowVoicemail		    = true;
		        ShowManualDial		    = true;
		        AlphabarOnLeft		    = false;
			    AlphabarOnRight		    = true;
			    ReadNames			    = false;
			    ReadHints			    = true;
			    HorizontalScrollbar	    = false;
			    XYNavigation		    = false;
			    ConfirmOutgoing		    = true;

			    m_phoneCalls.Volume	    = 65000;
				return;
            }

			StreamReader sr = new StreamReader(filename);
						
		    Load(sr);
		    sr.Close();
		}
		
		//-------------------------------------------------------------------------
        public	void Load(StreamReader sr)
		{
		    // The first line selects the layout. An unreadable or unknown version, such as -1 or 0
		    // from ReadInt, matches no case, so every setting keeps its current value.
		    int ver = ReadInt(sr);

		    switch (ver)
            {
                case 100:
				    LoadVer100(sr);
				    break;
				    
		        case 101:
				    LoadVer101(sr);
				    break;

				case 102:
				    LoadVer102(sr);
				    break;
            }
		}

		//-------------------------------------------------------------------------
		public void LoadVer100(StreamReader sr)
		{			
			// Version 100 holds fourteen booleans, including ShowTabsOnTop and ShowSpeedDial,
			// which later versions neither write nor read; the volume is left unchanged.
			ShowTabsOnTop		= ReadBool(sr);
			MakeNoises			= ReadBool(sr);
			ShowSpeedDial		= ReadBool(sr);
			ShowCallHistory		= ReadBool(sr);
			ShowContacts		= ReadBool(sr);
			ShowVoicemail		= ReadBool(sr);
			ShowManualDial		= ReadBool(sr);
			AlphabarOnLeft		= ReadBool(sr);
			AlphabarOnRight		= ReadBool(sr);
			ReadNames			= ReadBool(sr);
			ReadHints			= ReadBool(sr);
			HorizontalScrollbar	= ReadBool(sr);
			XYNavigation		= ReadBool(sr);
			ConfirmOutgoing		= ReadBool(sr);
		}
		
		//-------------------------------------------------------------------------
		public void LoadVer101(StreamReader sr)
		{			
			// Version 101 is the version 102 layout without the volume line, so the volume keeps
			// its current value.
			MakeNoises			= ReadBool(sr);
			ShowCallHistory		= ReadBool(sr);
			ShowContacts		= ReadBool(sr);
			ShowVoicemail		= ReadBool(sr);
			ShowManualDial		= ReadBool(sr);
			AlphabarOnLeft		= ReadBool(sr);
			AlphabarOnRight		= ReadBool(sr);
			ReadNames			= ReadBool(sr);
			ReadHints			= ReadBool(sr);
			HorizontalScrollbar	= ReadBool(sr);
			XYNavigation		= ReadBool(sr);
			ConfirmOutgoing		= ReadBool(sr);
		}

        //-------------------------------------------------------------------------
		public void LoadVer102(StreamReader sr)
		{			
			MakeNoises			= ReadBool(sr);
			ShowCallHistory		= ReadBool(sr);
			ShowContacts		= ReadBool(sr);
			ShowVoicemail		= ReadBool(sr);
			ShowManualDial		= ReadBool(sr);
			AlphabarOnLeft		= ReadBool(sr);
			AlphabarOnRight		= ReadBool(sr);
			ReadNames			= ReadBool(sr);
			ReadHints			= ReadBool(sr);
			HorizontalScrollbar	= ReadBool(sr);
			XYNavigation		= ReadBool(sr);
			ConfirmOutgoing		= ReadBool(sr);

            // Read after the twelve booleans, matching the order Save writes.
            m_phoneCalls.Volume = ReadInt(sr);
		}
		
		//=============================================================
		// MainSettingsScreen
		//=============================================================
		public	bool ShowTabsOnTop
		{
			// These properties store nothing here; they forward to the main settings screen, which
			// the constructor builds so they work at any time.
			get{return m_mainSettingsScreen.ShowTabsOnTop;}
			set{m_mainSettingsScreen.ShowTabsOnTop = value;}			
		}
		//-------------------------------------------------------------------------
		public bool MakeNoises
		{
			get{return m_mainSettingsScreen.MakeNoises;}
			set{m_mainSettingsScreen.MakeNoises = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ConfirmOutgoing
		{
			get{return m_mainSettingsScreen.ConfirmOutgoing;}
			set{m_mainSettingsScreen.ConfirmOutgoing = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ShowSpeedDial
		{
			get{return m_mainSettingsScreen.ShowSpeedDial;}
			set{m_mainSettingsScreen.ShowSpeedDial = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ShowCallHistory
		{
			get{return m_mainSettingsScreen.ShowCallHistory;}
			set{m_mainSettingsScreen.ShowCallHistory = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ShowContacts
		{
			get{return m_mainSettingsScreen.ShowContacts;}
			set{m_mainSettingsScreen.ShowContacts = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ShowVoicemail
		{
			get{return m_mainSettingsScreen.ShowVoicemail;}
			set{m_mainSettingsScreen.ShowVoicemail = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ShowManualDial
		{
			get{return m_mainSettingsScreen.ShowManualDial;}
			set{m_mainSettingsScreen.ShowManualDial = value;}			
		}

		//=============================================================
		// ContactBrowserConfigScreen
		//=============================================================
		public bool AlphabarOnLeft
		{
			// These forward to the contact browser config screen, which is also built in the
			// constructor.
			get{return m_contactsBrowserConfigScreen.AlphabarOnLeft;}
			set{m_contactsBrowserConfigScreen.AlphabarOnLeft = value;}			
		}
		//-------------------------------------------------------------------------
		public bool AlphabarOnRight
		{
			get{return m_contactsBrowserConfigScreen.AlphabarOnRight;}
			set{m_contactsBrowserConfigScreen.AlphabarOnRight = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ReadNames
		{
			get{return m_contactsBrowserConfigScreen.ReadNames;}
			set{m_contactsBrowserConfigScreen.ReadNames = value;}			
		}
		//-------------------------------------------------------------------------
		public bool ReadHints
		{
			get{return m_contactsBrowserConfigScreen.ReadHints;}
			set{m_contactsBrowserConfigScreen.ReadHints = value;}			
		}
		//-------------------------------------------------------------------------
		public bool HorizontalScrollbar
		{
			get{return m_contactsBrowserConfigScreen.HorizontalScrollbar;}
			set{m_contactsBrowserConfigScreen.HorizontalScrollbar = value;}			
		}

		//-------------------------------------------------------------------------
		public bool XYNavigation
		{
			get{return m_contactsBrowserConfigScreen.XYNavigation;}
			set{m_contactsBrowserConfigScreen.XYNavigation = value;}			
		}
		//=============================================================================
        void OnSettingsChangedEvent(TellyTapTypes ID)
        {
            // The notification is dropped when no listener is attached.
            if (SettingsChangedEvent != null)
            {
                SettingsChangedEvent(ID);
            }
        }

        //=============================================================================
        void m_speedDialConfigScreen_SaveSpeedDialListEvent()
        {
            // Triggered by the speed dial config screen; writes all speed dial lists to disk.
            SaveSpeedDial();
        }

        //=============================================================================
        void m_nagScreen_NagScreenClosedEvent()
        {
            // Closing the nag screen returns to the main settings screen.
            SetMode(SettingsScreenMode.Main);
        }

	}
}
