/*
 * Hosts the phone app as a tab collection of speed dial, contacts, call log, voicemail and keypad
 * pages, plus one dialog view that can replace the tabs. Unless the user is registered or on the
 * first day, the nag screen is shown first and StartApp waits for it to close. StartApp loads
 * speed dials, builds the tabs with only the speed dial page, and starts a background load thread
 * with ThreadLockSemaphore raised. BuildOptionalPages creates the settings and call status screens
 * and adds the enabled tabs, built on demand; DoneLoading lowers the semaphore. DialogStart and
 * DialogEnd swap dialogs in, and idle time shows settings as a keyguard.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using JalbeVan;

namespace TellyPlugin
{
	public class TellyApp : View
	{
		private SpeedDialScreen   m_speedDialScreen;
		private ContactBrowser    m_contactBrowserScreen;
		private CallHistoryScreen m_callHistoryScreen;
		private VoiceMailScreen   m_voiceMailScreen;
		private KeyPadScreen      m_keyPadScreen;

		private Button m_speedDialScreenTab;
		private Button m_contactBrowserScreenTab;
		private Button m_callHistoryScreenTab;
		private Button m_voiceMailScreenTab;
		private Button m_keyPadScreenTab;

		/// <summary>
		/// Static so the Contacts property can return the list given to the most recent
		/// constructor.
		/// </summary>
		private static JalbeVan.Contacts m_contacts;
		private CallHistories        m_callHistories;
		private SpeedDialLists       m_speedDialLists;
		private TabbedViewCollection m_tabbedViewCollection;
		private SettingsPageHandler  m_settingsPageHandler;
		private PhoneCalls           m_phoneCalls;
		private CallStatusScreen     m_callStatusScreen;
		private ViewCreate           m_cachedViewCreate;
		private DefaultTellyTheme    m_tellyTheme;
		private Button               m_gearsButton;
		private string               m_settingsFileName;
		private JalbeVan.PelrorenPagesManager m_ppm;
		private string               m_themeDLLName;
		private bool                 m_keyguardLockState;
		private NagScreen            m_nagScreen;
		private Registration         m_registration;
		private HacksAndHelpers.BubbleKiller m_bk;

		[DllImport( "ImageLoader.dll", EntryPoint = "SystemBytesFree", CharSet = CharSet.Unicode )]
		public static extern int SystemBytesFree();

		/// <summary>
		/// The view shown in place of the tabs, or null while the tabs are showing.
		/// </summary>
		private View m_dialogView         = null;
		/// <summary>
		/// The dialog that was up when the call status screen opened, so it can be reopened when
		/// that screen closes.
		/// </summary>
		private View m_previousDialogView = null;
		private bool m_loading            = true;
		private int  m_showWhichLoad      = 0;
		private bool m_nagScreenDisplayedOnLoad   = false;
		/// <summary>
		/// Heartbeat10 ticks left before a call-history entry is added; 0 means no update is
		/// pending.
		/// </summary>
		private int  m_ticksUntilUpdateCallHistory = 0;
		private int  m_ticksUntilResizeWindow      = 0;

		public static string Version = "1.00";

		/// <summary>
		/// The values double as the page IDs handed to the tab collection and as loop bounds;
		/// ContactList through Keypad are the optional pages, so they must stay contiguous.
		/// </summary>
		public enum TellyTabPages : int
		{
			SpeedDial   = 0,
			ContactList = 1,
			CallLog     = 2,
			VoiceMail   = 3,
			Keypad      = 4,
		}

		public TellyApp( JalbeVan.Contacts contacts, ViewCreate vc, DefaultTellyTheme TellyTheme, HacksAndHelpers.BubbleKiller bk ) : base( vc )
		{
			m_bk = bk;
			PelrorenPagesManager.DisposingEvent += new DisposingDelegate( PelrorenPagesManager_DisposingEvent );
			PelrorenPagesManager.IdleEvent      += new IdleDelegate( PelrorenPagesManager_IdleEvent );

			m_contacts         = contacts;
			m_registration     = new Registration();
			m_cachedViewCreate = vc.MakeCopy;
			m_themeDLLName     = vc.PelrorenPagesManager.DllThemeFileName;
			m_tellyTheme       = TellyTheme;
			m_tellyTheme.TellyThemePreLoad();

			m_nagScreen = new NagScreen( m_cachedViewCreate, m_registration );
			m_nagScreen.NagScreenClosedEvent += new NagScreenClosedDelegate( m_nagScreen_NagScreenClosedEvent );

			// Otherwise the nag screen fills the view as the dialog, and StartApp waits until
			// NagScreenClosedEvent fires.
			if( m_registration.IsFullyRegistered || m_registration.FirstDay )
			{
				StartApp();
			}
			else
			{
				m_nagScreenDisplayedOnLoad = true;
				m_dialogView = m_nagScreen;
				AddChildView( m_nagScreen );
				m_nagScreen.Visible = true;
			}

			ConstructorComplete();
		}

		public static JalbeVan.Contacts Contacts
		{
			get { return m_contacts; }
		}

		public DefaultTellyTheme TellyTheme
		{
			get { return m_tellyTheme; }
		}

		private void m_nagScreen_NagScreenClosedEvent()
		{
			// Unhooks itself first, so this handler runs once for this subscription.
			m_nagScreen.NagScreenClosedEvent -= new NagScreenClosedDelegate( m_nagScreen_NagScreenClosedEvent );

			// At load the nag screen stands in for the whole app, so closing it starts the app
			// rather than returning to tabs, which do not exist yet.
			if( m_nagScreenDisplayedOnLoad )
			{
				m_nagScreen.Visible = false;
				RemoveChildView( m_nagScreen );
				m_dialogView = null;
				m_nagScreenDisplayedOnLoad = false;
				StartApp();
				return;
			}

			DialogEnd( true );
		}

		private void StartApp()
		{
			m_contacts.ContactChangedEvent += new ContactChangedDelegate( m_contacts_ContactChangedEvent );

			m_ppm = m_cachedViewCreate.PelrorenPagesManager;
			m_cachedViewCreate.Visible = true;
			// The settings path is kept for the later Load and Save calls in BuildOptionalPages,
			// DialogEnd and the settings-changed handler.
			m_settingsFileName = m_cachedViewCreate.PelrorenPagesManager.FullDir( "settings.txt" );

			string speedDialFile = PelrorenPagesManager.FullDir( "speeddial.txt" );
			// Saved speed dials are read from speeddial.txt when it exists; otherwise the list is
			// built from the pages manager.
			if( File.Exists( speedDialFile ) )
			{
				using( StreamReader streamReader = new StreamReader( speedDialFile ) )
					m_speedDialLists = new SpeedDialLists( streamReader );
			}
			else
			{
				m_speedDialLists = new SpeedDialLists( m_cachedViewCreate.PelrorenPagesManager );
			}

			m_phoneCalls = new PhoneCalls( m_cachedViewCreate.PelrorenPagesManager );
			m_phoneCalls.PhoneCallsEvent += new PhoneCallsEventDelegate( m_phoneCalls_PhoneCallsEvent );

			// Only the speed dial page is built now; the other tabs are added by
			// BuildOptionalPages.
			BuildRequiredPages( m_cachedViewCreate );
			m_cachedViewCreate.Visible = true;
			Refresh();

			PelrorenPagesManager.NewThemeEvent += new NewThemeDelegate( PelrorenPagesManager_NewThemeEvent );

			BackgroundLoadThread loader = new BackgroundLoadThread( this, m_themeDLLName );
			Thread loadThread = new Thread( new ThreadStart( loader.DoThread ) );
			loadThread.Priority = ThreadPriority.BelowNormal;
			// The semaphore is raised before the loader starts and is lowered again in
			// DoneLoading.
			PelrorenPagesManager.ThreadLockSemaphore = true;
			loadThread.Start();

			PelrorenPagesManager.Heartbeat1.Tick  += new EventHandler( Heartbeat1_Tick );
			PelrorenPagesManager.Heartbeat10.Tick += new EventHandler( Heartbeat10_Tick );
		}

		private void BuildRequiredPages( ViewCreate newvc )
		{
			m_tabbedViewCollection = new TabbedViewCollection( newvc, BitmapCache.GetBitmap( (int)TellyBitmaps.TabButtonBackground ) );
			m_tabbedViewCollection.TabsOnTop = true;
			m_tabbedViewCollection.ViewCollectionViewChangedEvent += new ViewCollectionViewChangedDelegate( m_tabbedViewCollection_ViewCollectionViewChangedEvent );
			m_tabbedViewCollection.ClickedOnTabEvent += new ClickedOnTabDelegate( m_tabbedViewCollection_ClickedOnTabEvent );
			m_tabbedViewCollection.BuildPageEvent    += new BuildPageDelegate( m_tabbedViewCollection_BuildPageEvent );
			AddChildView( m_tabbedViewCollection );
			RecalcSizes();

			// Speed dial is always the first page and is built at once, not on demand.
			AddOrDeleteTellyTabPage( true, TellyTabPages.SpeedDial );
		}

		public void BuildOptionalPages()
		{
			// Heartbeat1_Tick counts this down by one per tick.
			m_ticksUntilResizeWindow = 4;

			m_settingsPageHandler = new SettingsPageHandler( m_contacts, m_speedDialLists, m_phoneCalls, m_cachedViewCreate, m_registration, m_nagScreen );
			m_settingsPageHandler.ExitSettingsEvent    += new ExitSettingsDelegate( m_settingsPageHandler_ExitSettingsEvent );
			m_settingsPageHandler.SettingsChangedEvent += new SettingsChangedDelegate( m_settingsPageHandler_SettingsChangedEvent );
			// Settings must be loaded before the loop below reads the Show flags.
			m_settingsPageHandler.Load( m_settingsFileName );

			m_callStatusScreen = new CallStatusScreen( m_cachedViewCreate, m_phoneCalls, m_contacts, m_bk );
			m_callStatusScreen.CallStatusScreenOpeningEvent += new CallStatusScreenOpeningDelegate( m_callStatusScreen_CallStatusScreenOpeningEvent );
			m_callStatusScreen.CallStatusScreenClosingEvent += new CallStatusScreenClosingDelegate( m_callStatusScreen_CallStatusScreenClosingEvent );
			m_callStatusScreen.CheckForTalkingCallsAtStartup();

			// Starts at ContactList because BuildRequiredPages already added speed dial; each of
			// the four values hits a case, so show's initial true is never used.
			for( TellyTabPages page = TellyTabPages.ContactList; page <= TellyTabPages.Keypad; page++ )
			{
				bool show = true;
				switch( page )
				{
					case TellyTabPages.ContactList:
						show = m_settingsPageHandler.ShowContacts;
						break;
					case TellyTabPages.CallLog:
						show = m_settingsPageHandler.ShowCallHistory;
						break;
					case TellyTabPages.VoiceMail:
						show = m_settingsPageHandler.ShowVoicemail;
						break;
					case TellyTabPages.Keypad:
						show = m_settingsPageHandler.ShowManualDial;
						break;
				}

				if( show )
					AddOrDeleteTellyTabPage( true, page );
			}

			m_tabbedViewCollection.RecalcAndRefresh();
		}

		private void EnsureSettingsPagesAreLoaded()
		{
		}

		private void RebuildTabs()
		{
			bool show = true;

			// Every optional page is removed first, so re-adding them in enum order keeps the tabs
			// in TellyTabPages order behind speed dial.
			for( TellyTabPages page = TellyTabPages.ContactList; page <= TellyTabPages.Keypad; page++ )
			{
				AddOrDeleteTellyTabPage( false, page );
			}

			for( TellyTabPages page = TellyTabPages.ContactList; page <= TellyTabPages.Keypad; page++ )
			{
				switch( page )
				{
					case TellyTabPages.ContactList:
						show = m_settingsPageHandler.ShowContacts;
						break;
					case TellyTabPages.CallLog:
						show = m_settingsPageHandler.ShowCallHistory;
						break;
					case TellyTabPages.VoiceMail:
						show = m_settingsPageHandler.ShowVoicemail;
						break;
					case TellyTabPages.Keypad:
						show = m_settingsPageHandler.ShowManualDial;
						break;
				}
				AddOrDeleteTellyTabPage( show, page );
			}

			m_tabbedViewCollection.RecalcSizes();
			// Selects tab 0, the speed dial page.
			m_tabbedViewCollection.ForceButtonClick( 0 );
		}

		/// <summary>
		/// Adds or removes one tab. A page object that already exists is added or removed directly.
		/// Otherwise the page is registered under its TellyTabPages ID, so the tab collection can
		/// request it later through BuildPageEvent, and it is removed by that ID. Speed dial is the
		/// exception: adding it builds it at once, while removing it always goes by ID. Example:
		/// adding ContactList before the browser exists calls AddPage(1, tab), and BuildPageEvent
		/// with ID 1 later makes BuildTellyTabPage create the ContactBrowser.
		/// </summary>
		private void AddOrDeleteTellyTabPage( bool add, TellyTabPages type )
		{
			bool   buildLater = true;
			View   page       = null;
			Button tab        = null;

			switch( type )
			{
				case TellyTabPages.SpeedDial:
					if( add )
					{
						buildLater = false;
						if( m_speedDialScreen == null )
						{
							m_speedDialScreen = new SpeedDialScreen( m_cachedViewCreate, m_speedDialLists );
							m_speedDialScreen.MakeACallEvent         += new MakeACallDelegate( OnMakeACallEvent );
							m_speedDialScreen.SaveSpeedDialListEvent += new SaveSpeedDialListDelegate( m_speedDialScreen_SaveSpeedDialListEvent );
						}
						if( m_speedDialScreenTab == null )
							m_speedDialScreenTab = new Button( (int)TellyRenderStyles.TabButtonSpeedDial, m_cachedViewCreate );
					}
					page = m_speedDialScreen;
					tab  = m_speedDialScreenTab;
					break;

				case TellyTabPages.ContactList:
					// The tab button is created on the first add, or when the page already exists,
					// and is kept for later re-adds.
					if( add || m_contactBrowserScreen != null )
					{
						if( m_contactBrowserScreen != null )
						{
							page = m_contactBrowserScreen;
							buildLater = false;
						}
						if( m_contactBrowserScreenTab == null )
							m_contactBrowserScreenTab = new Button( (int)TellyRenderStyles.TabButtonBrowser, m_cachedViewCreate );
					}
					tab = m_contactBrowserScreenTab;
					break;

				case TellyTabPages.CallLog:
					if( add || m_callHistoryScreen != null )
					{
						if( m_callHistoryScreen != null )
						{
							page = m_callHistoryScreen;
							buildLater = false;
						}
						if( m_callHistoryScreenTab == null )
							m_callHistoryScreenTab = new Button( (int)TellyRenderStyles.TabButtonCallHistory, m_cachedViewCreate );
					}
					tab = m_callHistoryScreenTab;
					break;

				case TellyTabPages.VoiceMail:
					if( add || m_voiceMailScreen != null )
					{
						if( m_voiceMailScreen != null )
						{
							page = m_voiceMailScreen;
							buildLater = false;
						}
						if( m_voiceMailScreenTab == null )
							m_voiceMailScreenTab = new Button( (int)TellyRenderStyles.TabButtonVM, m_cachedViewCreate );
					}
					tab = m_voiceMailScreenTab;
					break;

				case TellyTabPages.Keypad:
					if( add || m_keyPadScreen != null )
					{
						if( m_keyPadScreen != null )
						{
							page = m_keyPadScreen;
							buildLater = false;
						}
						if( m_keyPadScreenTab == null )
							m_keyPadScreenTab = new Button( (int)TellyRenderStyles.TabButtonKeypad, m_cachedViewCreate );
					}
					tab = m_keyPadScreenTab;
					break;
			}

			if( add )
			{
				if( buildLater )
				{
					m_tabbedViewCollection.AddPage( (int)type, tab );
					return;
				}
				m_tabbedViewCollection.AddPage( page, tab );
				return;
			}

			if( page != null || buildLater )
			{
				if( buildLater )
				{
					m_tabbedViewCollection.RemovePage( (int)type );
					return;
				}
				m_tabbedViewCollection.RemovePage( page );
			}
		}

		private void m_tabbedViewCollection_BuildPageEvent( BuildPageArgs bpa )
		{
			bpa.NewView = BuildTellyTabPage( (TellyTabPages)bpa.ID );
		}

		/// <summary>
		/// The default also covers SpeedDial, which is never built here because
		/// AddOrDeleteTellyTabPage builds it itself.
		/// </summary>
		private View BuildTellyTabPage( TellyTabPages type )
		{
			switch( type )
			{
				case TellyTabPages.ContactList:
					if( m_contactBrowserScreen == null )
					{
						m_contactBrowserScreen = new ContactBrowser( m_cachedViewCreate, m_settingsPageHandler, m_contacts );
						m_contactBrowserScreen.MakeACallEvent += new MakeACallDelegate( OnMakeACallEvent );
						m_contactBrowserScreen.SayHintEvent   += new SayHintDelegate( OnSayHintEvent );
					}
					return m_contactBrowserScreen;

				case TellyTabPages.CallLog:
					// The call history store may already exist, because Heartbeat10_Tick also
					// creates it on demand.
					if( m_callHistories == null )
						m_callHistories = new CallHistories();
					if( m_callHistoryScreen == null )
					{
						m_callHistoryScreen = new CallHistoryScreen( m_cachedViewCreate, m_callHistories );
						m_callHistoryScreen.MakeACallEvent += new MakeACallDelegate( OnMakeACallEvent );
					}
					return m_callHistoryScreen;

				case TellyTabPages.VoiceMail:
					if( m_voiceMailScreen == null )
					{
						m_voiceMailScreen = new VoiceMailScreen( m_cachedViewCreate, m_phoneCalls );
						m_voiceMailScreen.MakeACallEvent += new MakeACallDelegate( OnMakeACallEvent );
					}
					return m_voiceMailScreen;

				case TellyTabPages.Keypad:
					if( m_keyPadScreen == null )
					{
						m_keyPadScreen = new KeyPadScreen( m_cachedViewCreate, m_phoneCalls );
						m_keyPadScreen.MakeACallEvent += new MakeACallDelegate( OnMakeACallEvent );
					}
					return m_keyPadScreen;

				default:
					return null;
			}
		}

		public override void RecalcSizes()
		{
			// Either view may still be null, for instance while the nag screen is shown at load
			// before StartApp has built the tabs.
			if( m_tabbedViewCollection != null )
			{
				m_tabbedViewCollection.X  = 0;
				m_tabbedViewCollection.Y  = 0;
				m_tabbedViewCollection.DX = ClientDX;
				m_tabbedViewCollection.DY = ClientDY;
			}
			if( m_dialogView != null )
			{
				m_dialogView.X  = 0;
				m_dialogView.Y  = 0;
				m_dialogView.DX = ClientDX;
				m_dialogView.DY = ClientDY;
			}
		}

		private void DialogStart( View dialog )
		{
			// A locked settings screen is dropped first, without a refresh. m_keyguardLockState is
			// set only afterwards, because DialogEnd(false) can clear it, and DialogEnd later uses
			// it to put the lock back.
			if( m_settingsPageHandler.KeygaurdLocked )
			{
				m_settingsPageHandler.KeygaurdLocked = false;
				DialogEnd( false );
				m_keyguardLockState = true;
			}

			if( m_dialogView != null )
				RemoveChildView( m_dialogView );

			m_dialogView = dialog;
			AddChildView( m_dialogView );
			RemoveChildView( m_tabbedViewCollection );
			m_dialogView.Visible = true;
			m_tabbedViewCollection.Visible = false;
			// Unlike RecalcSizes, this sizes the dialog to DX and DY rather than to the client
			// size.
			m_dialogView.Size = new System.Drawing.Rectangle( 0, 0, DX, DY );
			PelrorenPagesManager.SetFocus( m_dialogView );
			m_bk.BringTellyToTop();
			Refresh();
		}

		private void EnterKeyGaurd()
		{
			// Redraw is off while DialogStart runs. The lock is set only afterwards, because
			// DialogStart unlocks a settings screen that is already locked.
			m_settingsPageHandler.Redraw = false;
			DialogStart( m_settingsPageHandler );
			m_settingsPageHandler.Redraw = true;
			m_settingsPageHandler.KeygaurdLocked = true;
			m_keyguardLockState = true;
			Refresh();
		}

		private void DialogEnd( bool refresh )
		{
			AddChildView( m_tabbedViewCollection );

			if( m_dialogView != null )
			{
				RemoveChildView( m_dialogView );
				m_dialogView.Visible = false;
				if( m_dialogView == m_settingsPageHandler )
					m_keyguardLockState = false;
			}

			m_tabbedViewCollection.Visible = true;

			// This is set when DialogStart displaced the locked settings screen. Instead of
			// returning to the tabs, the settings screen is reopened and relocked, and
			// m_dialogView stays pointing at it.
			if( m_keyguardLockState )
			{
				DialogStart( m_settingsPageHandler );
				m_settingsPageHandler.KeygaurdLocked = m_keyguardLockState;
				m_keyguardLockState = false;
				Refresh();
				return;
			}

			if( refresh )
			{
				m_bk.BringTellyToTop();
				Refresh();
			}

			// Settings are saved on every return to the tabs, so the settings handler from
			// BuildOptionalPages must exist by now.
			m_dialogView = null;
			PelrorenPagesManager.SetFocus( m_tabbedViewCollection );
			m_settingsPageHandler.Save( m_settingsFileName );
		}

		private void OnMakeACallEvent( MakeACallArgs mca )
		{
			PotentialCall call = new PotentialCall( mca.Name, mca.Number );
			m_phoneCalls.MakeCall( call, m_settingsPageHandler.ConfirmOutgoing );
		}

		private void m_callStatusScreen_CallStatusScreenOpeningEvent()
		{
			// Repeated opening events while the screen is up are ignored, so m_previousDialogView
			// is not overwritten with the call screen itself.
			if( m_dialogView == m_callStatusScreen )
				return;

			m_previousDialogView = m_dialogView;
			DialogStart( m_callStatusScreen );
		}

		private void m_callStatusScreen_CallStatusScreenClosingEvent()
		{
			// Returns to whatever dialog was up when the call screen opened, or to the tabs if
			// there was none.
			if( m_previousDialogView != null )
			{
				DialogStart( m_previousDialogView );
				return;
			}
			DialogEnd( true );
		}

		private void Heartbeat1_Tick( object sender, EventArgs e )
		{
			if( m_ticksUntilResizeWindow > 0 )
				m_ticksUntilResizeWindow--;
		}

		private void Heartbeat10_Tick( object sender, EventArgs e )
		{
			// Example: a call going idle sets 20, so the entry is added on the twentieth
			// Heartbeat10 tick; another idle event before then restarts the count at 20.
			if( m_ticksUntilUpdateCallHistory > 0 )
			{
				m_ticksUntilUpdateCallHistory--;
				if( m_ticksUntilUpdateCallHistory == 0 )
				{
					if( m_callHistories == null )
						m_callHistories = new CallHistories();
					m_callHistories.AddNewCallEntry();
					Refresh();
				}
			}
		}

		public void DoneLoading()
		{
			m_gearsButton = new Button( (int)TellyRenderStyles.SpeedDialStandardGearsButton, m_cachedViewCreate );
			m_gearsButton.ButtonClickEvent += new ButtonClickDelegate( m_gearsButton_ButtonClickEvent );
			m_loading = false;
			// Clears the status bitmap shown during loading and adds the gears button that opens
			// settings; lowering the semaphore pairs with StartApp raising it.
			m_tabbedViewCollection.StatusBitmap = null;
			m_tabbedViewCollection.AddButton( m_gearsButton );
			PelrorenPagesManager.ThreadLockSemaphore = false;
			PelrorenPagesManager.ResetIdle();
		}

		private void m_gearsButton_ButtonClickEvent( int ID )
		{
			DialogStart( m_settingsPageHandler );
		}

		private void m_tabbedViewCollection_ViewCollectionViewChangedEvent( ViewChangedArgs vca )
		{
		}

		private void m_phoneCalls_PhoneCallsEvent( PhoneCallsEventArgs pcea )
		{
			// Only a change to Idle schedules a call-history update.
			if( pcea.Type != PhoneCallEventType.Idle )
				return;

			m_ticksUntilUpdateCallHistory = 20;
			Refresh();
		}

		private void m_settingsPageHandler_ExitSettingsEvent( bool ForceCallLog )
		{
			// Example: with contacts hidden, the index is 1, because the call log follows speed
			// dial directly.
			if( ForceCallLog && m_settingsPageHandler.ShowCallHistory )
			{
				// the call history's tab follows the speed dial's and, when shown, the contacts'
				m_tabbedViewCollection.ForceButtonClick( m_settingsPageHandler.ShowContacts ? 2 : 1 );
				m_callHistoryScreen.ForceToMissedCalls();
			}
			DialogEnd( true );
		}

		private void m_settingsPageHandler_SettingsChangedEvent( TellyTapTypes ID )
		{
			// Every setting change is saved immediately, before it is applied.
			m_settingsPageHandler.Save( m_settingsFileName );

			switch( ID )
			{
				case TellyTapTypes.Contacts_AlphabarLeft:
					// Alphabar changes are pushed only if the browser has been built.
					if( m_contactBrowserScreen != null )
						m_contactBrowserScreen.AlphaBarOnLeft = m_settingsPageHandler.AlphabarOnLeft;
					break;
				case TellyTapTypes.Contacts_AlphabarRight:
					if( m_contactBrowserScreen != null )
						m_contactBrowserScreen.AlphaBarOnRight = m_settingsPageHandler.AlphabarOnRight;
					break;
				// Any tab visibility switch rebuilds all optional tabs and returns to the first
				// tab.
				case TellyTapTypes.Settings_ShowSpeedDial:
				case TellyTapTypes.Settings_ShowCallHistory:
				case TellyTapTypes.Settings_ShowVoiceMail:
				case TellyTapTypes.Settings_ShowContactBrowser:
				case TellyTapTypes.Settings_ShowKeypad:
					RebuildTabs();
					break;
				case TellyTapTypes.Settings_ShowTabsOnTop:
					m_tabbedViewCollection.ShowTabs = m_settingsPageHandler.ShowTabsOnTop;
					break;
			}
		}

		private void PelrorenPagesManager_NewThemeEvent( string newdllname )
		{
			// A null name leaves the current theme in place; otherwise the theme is pointed at the
			// new DLL and both load steps run again.
			if( newdllname != null )
			{
				m_themeDLLName = newdllname;
				m_tellyTheme.ThemeDLL = m_themeDLLName;
				m_tellyTheme.TellyThemePreLoad();
				m_tellyTheme.TellyThemePostLoad();
			}
		}

		public override void OnNewTheme()
		{
			if( m_tabbedViewCollection != null )
				m_tabbedViewCollection.ButtonBarBitmap = BitmapCache.GetBitmap( (int)TellyBitmaps.TabButtonBackground );
		}

		private void m_tabbedViewCollection_ClickedOnTabEvent( ClickedOnTabArgs args )
		{
		}

		private void OnSayHintEvent( SayHintArgs sha )
		{
			bool say = false;

			// Letter hints are spoken only when ReadHints is set, Other hints only when ReadNames
			// is set, and any other hint type is never spoken.
			switch( sha.SayHintType )
			{
				case SayHintTypes.AlphaBarVertLetter:
				case SayHintTypes.AlphaBarHorizLetter:
					if( m_settingsPageHandler.ReadHints )
						say = true;
					break;
				case SayHintTypes.Other:
					if( m_settingsPageHandler.ReadNames )
						say = true;
					break;
			}

			if( say )
				PelrorenPagesManager.PlayString( sha );
		}

		private void m_contacts_ContactChangedEvent( WinCE.Database.DbMessageEventArgs dbmea )
		{
			// Contact changes are forwarded only to pages that have been built.
			if( m_speedDialScreen != null )
				m_speedDialScreen.UnderlyingDataChanged();
			if( m_contactBrowserScreen != null )
				m_contactBrowserScreen.UnderlyingDataChanged();
		}

		private void m_speedDialScreen_SaveSpeedDialListEvent()
		{
			// This is null until BuildOptionalPages runs, so speed dial saves before then are
			// dropped.
			if( m_settingsPageHandler != null )
				m_settingsPageHandler.SaveSpeedDial();
		}

		private void PelrorenPagesManager_DisposingEvent()
		{
		}

		private void PelrorenPagesManager_IdleEvent()
		{
			// Idle time locks only while the tabs are showing, so an open dialog, including the
			// nag screen at load, is never covered by the keyguard.
			if( m_dialogView != null )
				return;

			EnterKeyGaurd();
		}
	}
}
