/*
 * Builds and runs the main settings page. On first visibility it creates the checkbox and
 * navigation buttons and lays them out from the theme's cached points and sizes. On every
 * visibility it counts the theme DLLs in the themes folder to decide whether the theme button is
 * shown. One handler turns each button tap into a GoToSettingsScreenEvent naming a sub-screen, or
 * into a SettingsChangedEvent carrying the tapped checkbox ID. The exit button has its own handler
 * that raises ExitSettingsEvent. The boolean properties keep their values in backing fields until
 * the checkboxes exist; after that the checkboxes themselves hold the state.
 */
namespace TellyPlugin
{
    using JalbeVan;
    using System.IO;
    using System.Drawing;
    using System.Collections;
    using System;

	/// <summary>
	/// Summary description for MainSettingsScreen.
	/// </summary>
	public class MainSettingsScreen:View
	{
		public event ExitSettingsDelegate ExitSettingsEvent;
		public event GoToSettingsScreenDelegate GoToSettingsScreenEvent;
		/// <summary>
		/// Raised with the tapped checkbox's ID only. A listener that needs the new state reads it
		/// back through the matching property, such as MakeNoises, which reads the checkbox.
		/// </summary>
		public event SettingsChangedDelegate SettingsChangedEvent;

		/// <summary>
		/// Only stores its collaborators and a copy of vc. No children are created here:
		/// BuildButtons creates them on first visibility, which m_needToInit tracks.
		/// </summary>
		public MainSettingsScreen(ViewCreate vc, PhoneCalls phoneCalls, Registration registration) : base(vc)
		{
			m_phoneCalls = phoneCalls;
			m_registration = registration;
			// This copy is what BuildButtons later marks Visible and hands to each child button it
			// creates.
			m_cachedViewCreate = vc.MakeCopy;
			m_needToInit = true;
			ConstructorComplete();
		}

		/// <summary>
		/// Gets called just after this view loses its visibility
		/// </summary>
		public override void OnLosingVisibility()
		{
		
			// Pairs with the Cache call in OnGettingVisibility, so the background bitmap is cached
			// only between becoming visible and losing visibility.
			Win32Bitmap bmpBackground=BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground);
			if (bmpBackground!=null)
				bmpBackground.UnCache();
		}

		/// <summary>
		/// Gets called just after this view gets its visibility
		/// </summary>
		public override void OnGettingVisibility()
		{
			// Must come first. On its first call it sets m_themeFolder and creates m_themesButton,
			// and the code below uses both. Later calls return at once.
			BuildButtons(m_cachedViewCreate);

			Win32Bitmap bmpBackground=BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground);
			if (bmpBackground!=null)
				bmpBackground.Cache();

			DirectoryInfo di=new DirectoryInfo(m_themeFolder);
			FileInfo[] fi=di.GetFiles();
			// With zero or one file the button is removed. With two or more files, each file is
			// opened to count the real themes. If fewer than two turn out to be themes, the button
			// is neither added nor removed here.
			if (fi.Length>1)
			{
				ResLoader rlThemedll;
				
				//First, find out how many theme*.dlls there are
				int cnt = 0;
				for (int i=0;i<fi.Length;i++)
				{
					rlThemedll=new ResLoader(fi[i].DirectoryName + "\\" + fi[i].Name);
					// A file counts as a theme when its TYPE integer is 100, the same test
					// ThemeChooserScreen uses to list themes. Example: with three files of which
					// two report 100, cnt ends at 2 and the button is added.
					if (rlThemedll.GetInteger((int)ThemeIDInts.TYPE)==100)
						cnt++;
					rlThemedll.Dispose();
				}
				if (cnt>1)
				{
					AddChildView(m_themesButton);
				}
			}
			else
				RemoveChildView(m_themesButton);
		}

		/// <summary>
		/// Creates every child exactly once, guarded by m_needToInit. It then copies the values
		/// held in the backing bools onto the new checkboxes and lays everything out.
		/// </summary>
		void BuildButtons(ViewCreate vc)
		{
			if (!m_needToInit)
				return;

			// Here vc is m_cachedViewCreate itself, so Visible is set before any Button is
			// constructed from it, and each Button is built from a ViewCreate with Visible on.
			m_cachedViewCreate.Visible = true;
			
			m_themeFolder=vc.PelrorenPagesManager.FullDir(@"themes\");
			m_pagesButtons=new ArrayList();
			m_pagesCheckBoxes=new ArrayList();
			m_needToInit=false;

			// Buttons built with a TellyTapTypes value as well as a render style are the
			// checkboxes. Their Checked state is what the properties below read and write.
			m_makeSoundsCheckBox = new Button( (int)TellyTapTypes.Settings_MakeSounds,false,(int)TellyRenderStyles.Settings_MakeSounds,vc);
			m_makeSoundsCheckBox.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			m_confirmOutgoingCheckBox=new Button((int)TellyTapTypes.Settings_ConfirmOutgoing,false,(int)TellyRenderStyles.Settings_ConfirmOutgoing,vc);
			m_confirmOutgoingCheckBox.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			// Created here but not added as a child. OnGettingVisibility adds or removes it
			// according to the theme count.
			m_themesButton = new Button( (int)TellyRenderStyles.Settings_Theme,vc);
			m_themesButton.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			m_ringTonesButton = new Button( (int)TellyRenderStyles.Settings_Ringtones,vc);
			m_ringTonesButton.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			m_tellAFriendButton = new Button( (int)TellyRenderStyles.Settings_TellAFriend,vc);
			m_tellAFriendButton.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			m_registerButton = new Button( (int)TellyRenderStyles.Settings_Register,vc);
			m_registerButton.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			m_keyGuardButton = new Button( (int)TellyRenderStyles.Settings_KeyGaurd,vc);
			m_keyGuardButton.ButtonClickEvent+=new ButtonClickDelegate(OnButtonClickEvent);

			m_exitButton=new Button((int)TellyRenderStyles.VMExitButton,vc);
			m_exitButton.ButtonClickEvent+=new ButtonClickDelegate(this.m_exitButton_ButtonClickEvent);

			// construct the list of buttons
			m_pagesButtons.Add(m_editSpeedDialButton = new Button((int)TellyRenderStyles.Settings_SettingsSpeedDial,vc));
			m_pagesButtons.Add(m_editContactsButton = new Button((int)TellyRenderStyles.Settings_SettingsContactBrowser,vc));

			AddChildView(m_makeSoundsCheckBox);
			AddChildView(m_confirmOutgoingCheckBox);

			AddChildView(m_ringTonesButton);
			AddChildView(m_exitButton);
			AddChildView(m_keyGuardButton);
		    // Registration is checked only at this point. Whether the register button is shown is
		    // therefore fixed when the screen is first shown.
		    if (!m_registration.IsFullyRegistered)
				AddChildView(m_registerButton);
			AddChildView(m_tellAFriendButton);

			// The edit-page buttons get the shared click handler here, not where they were
			// created.
			for (int i=0;i<m_pagesButtons.Count;i++)
			{
				if (m_pagesButtons[i]!=null)
				{
					AddChildView((View)m_pagesButtons[i]);
					((Button)m_pagesButtons[i]).ButtonClickEvent+=new ButtonClickDelegate(this.OnButtonClickEvent);
				}
			}

			// the list of tabs to show
			m_pagesCheckBoxes.Add(m_showContactsCheckBox=new Button((int)TellyTapTypes.Settings_ShowContactBrowser,false,(int)TellyRenderStyles.Settings_ShowContactBrowser,vc));
			m_pagesCheckBoxes.Add(m_showCallHistoryCheckBox=new Button((int)TellyTapTypes.Settings_ShowCallHistory,false,(int)TellyRenderStyles.Settings_ShowCallHistory,vc));
			m_pagesCheckBoxes.Add(m_showVoicemailCheckBox=new Button((int)TellyTapTypes.Settings_ShowVoiceMail,false,(int)TellyRenderStyles.Settings_ShowVoiceMail,vc));
			m_pagesCheckBoxes.Add(m_showManualDialCheckBox=new Button((int)TellyTapTypes.Settings_ShowKeypad,false,(int)TellyRenderStyles.Settings_ShowKeypad,vc));
			for (int i=0;i<m_pagesCheckBoxes.Count;i++)
			{
				AddChildView((View)m_pagesCheckBoxes[i]);
				((Button)m_pagesCheckBoxes[i]).ButtonClickEvent+=new ButtonClickDelegate(this.OnButtonClickEvent);
			}
			// Copies values that were set through the properties before the checkboxes existed
			// onto the checkboxes. From here on those properties read and write the checkboxes
			// instead of the bools.
			MakeNoises=m_makeSoundsBool;
			ConfirmOutgoing=m_confirmOutgoingBool;			
			ShowSpeedDial=m_showSpeedDialBool;
			ShowCallHistory=m_showCallHistoryBool;
			ShowContacts=m_showContactsBool;
			ShowVoicemail=m_showVoicemailBool;
			ShowManualDial=m_showManualDialBool;
			RecalcSizes();
		}

		/// <summary>
		/// Gets called when this needs to paint its client area
		/// </summary>
		public override void OnPaintClientArea(IntPtr hdc, System.Drawing.Rectangle ClipRect, int StartX, int StartY)
		{
			// The theme element supplies the fallback background colour and the font and colour of
			// the instruction text.
			ThemeElement	e=Theme.ThemeElement((int)TellyRenderStyles.MainSettingsScreen);
		
			Win32Bitmap bmpBackground=BitmapCache.GetBitmap((int)TellyBitmaps.SettingsBackground);
			// If the bitmap is not available, a rectangle the size of the clip area, starting at
			// StartX, StartY, is filled with the theme's normal background colour.
			if (bmpBackground!=null)
				bmpBackground.BitBlt(hdc,StartX,StartY);
			else
				Win32Bitmap.Fill(hdc,e.BackNormal,new Rectangle(StartX,StartY,ClipRect.Width,ClipRect.Height));

			using (WinCE.Gdi gdi=WinCE.Gdi.FromHdc(hdc))
			{
				gdi.Font=e.FontNormal;
				gdi.TextColor=e.ForeNormal;
				// The instruction box's position comes from the point cache, offset by StartX and
				// StartY. Its extent comes from the size cache under the same key.
				WinCE.Win32.RECT rectText = new WinCE.Win32.RECT(StartX+PointCache.GetPoint((int)TellySizesAndPositions.MainSettingsInstructions).X,StartY+PointCache.GetPoint((int)TellySizesAndPositions.MainSettingsInstructions).Y,SizeCache.GetSize((int)TellySizesAndPositions.MainSettingsInstructions).Width,SizeCache.GetSize((int)TellySizesAndPositions.MainSettingsInstructions).Height);
				// The text comes from the default language and wraps at word boundaries inside
				// rectText.
				gdi.DrawText(PelrorenPagesManager.Language(PelrorenPagesManager.DefaultLangauge).Text((int)TellyStrings.Instructions_MainSettings),rectText,WinCE.Win32.DT.WORDBREAK);
			}
		}
		/// <summary>
		/// Called when this object needs to recalc its size and position
		/// </summary>
		public override void RecalcSizes()
		{
			// Each SizeView call places one child using the cached size and position stored under
			// the given key.
			SizeView(m_makeSoundsCheckBox,(int)TellySizesAndPositions.MainSettingsScreenMakeNoises);
			SizeView(m_confirmOutgoingCheckBox,(int)TellySizesAndPositions.MainSettingsScreenConfirm);
			SizeView(m_exitButton,(int)TellySizesAndPositions.MainSettingsExit);
			SizeView(m_keyGuardButton,(int)TellySizesAndPositions.MainSettingsKeygaurd);
			SizeView(m_themesButton,(int)TellySizesAndPositions.MainSettingsTheme);
			SizeView(m_editContactsButton,(int)TellySizesAndPositions.MainSettingsEditContacts);
			SizeView(m_editSpeedDialButton,(int)TellySizesAndPositions.MainSettingsEditSpeedDial);
			SizeView(m_ringTonesButton,(int)TellySizesAndPositions.MainSettingsRingtone);
			SizeView(m_tellAFriendButton,(int)TellySizesAndPositions.MainSettingsTellAFriend);
			SizeView(m_registerButton,(int)TellySizesAndPositions.MainSettingsRegister);
			// The checkbox list exists only after BuildButtons has run, so a layout pass before
			// first visibility skips the stacked checkboxes.
			if (m_pagesCheckBoxes!=null)
			{
				Rectangle rect=new Rectangle(PointCache.GetPoint((int)TellySizesAndPositions.MainSettingsPagesCheckBoxes),SizeCache.GetSize((int)TellySizesAndPositions.MainSettingsPagesCheckBoxes));
				for (int i=0;i<m_pagesCheckBoxes.Count;i++)
				{
					((Button)m_pagesCheckBoxes[i]).Size=rect;
					// Each checkbox sits one row pitch below the previous one, with the same X,
					// width and height. Example: with a start Y of 100 and a pitch of 40, the four
					// checkboxes land at Y 100, 140, 180 and 220.
					rect.Y+=SizeCache.GetSize((int)TellySizesAndPositions.MainSettingsPagesCheckBoxesHeightIncludingWhiteSpace).Height;
				}
			}
		}

		#region Events
		/// <summary>
		/// Raises ExitSettingsEvent with false. If nothing is subscribed, the tap has no effect.
		/// </summary>
		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if (ExitSettingsEvent!=null)
			{
				ExitSettingsEvent(false);
			}
		}

		/// <summary>
		/// Raises the GoToSettingsScreenEvent event
		/// </summary>
		/// <param name="mode"></param>
		private void FireGoToSettingsScreenEvent(SettingsScreenMode mode)
		{
			if (GoToSettingsScreenEvent!=null)
			{
				GoToSettingsScreenEvent(new GoToSettingsScreenArgs(mode));
			}
		}

		/// <summary>
		/// Raises the SettingsChangedEvent event
		/// </summary>
		/// <param name="ID"></param>
		private void FireSettingsChangedEvent(TellyTapTypes ID)
		{
			if (SettingsChangedEvent!=null)
			{
				SettingsChangedEvent(ID);
			}
		}

		/// <summary>
		/// Handles every click on this screen except exit. Navigation IDs raise
		/// GoToSettingsScreenEvent with the matching mode. Checkbox IDs are forwarded unchanged as
		/// SettingsChangedEvent. Any other ID is ignored.
		/// </summary>
		private void OnButtonClickEvent(int ID)
		{
			switch ((TellyTapTypes)ID)
			{
				case TellyTapTypes.Settings_SettingsSpeedDial:
					FireGoToSettingsScreenEvent(SettingsScreenMode.SpeedDial);
					break;
				case TellyTapTypes.Settings_SettingsCallHistory:
					FireGoToSettingsScreenEvent(SettingsScreenMode.History);
					break;
				case TellyTapTypes.Settings_SettingsContactBrowser:
					FireGoToSettingsScreenEvent(SettingsScreenMode.Contacts);
					break;
				case TellyTapTypes.Settings_SettingsVoiceMail:
					FireGoToSettingsScreenEvent(SettingsScreenMode.VoiceMail);
					break;
				case TellyTapTypes.Settings_SettingsKeypad:
					FireGoToSettingsScreenEvent(SettingsScreenMode.Keypad);
					break;
				case TellyTapTypes.Settings_Ringtones:
					FireGoToSettingsScreenEvent(SettingsScreenMode.Ringtones);
					break;
				case TellyTapTypes.Settings_Theme:
					FireGoToSettingsScreenEvent(SettingsScreenMode.Theme);
					break;
				case TellyTapTypes.Settings_KeyGaurd:
					FireGoToSettingsScreenEvent(SettingsScreenMode.Keyguard);
					break;
				case TellyTapTypes.Settings_TellAFriend:
					TellAFriend();
					break;
				case TellyTapTypes.Settings_Register:
					Register();
					break;
				//Checkboxes
				case TellyTapTypes.Settings_ShowTabsOnTop:	//Can't actually change this setting at this stage
				case TellyTapTypes.Settings_MakeSounds:
				case TellyTapTypes.Settings_ConfirmOutgoing:
				case TellyTapTypes.Settings_ShowSpeedDial:
				case TellyTapTypes.Settings_ShowCallHistory:
				case TellyTapTypes.Settings_ShowVoiceMail:
				case TellyTapTypes.Settings_ShowContactBrowser:
				case TellyTapTypes.Settings_ShowKeypad:
					FireSettingsChangedEvent((TellyTapTypes)ID);
					break;
			}
		}

		private void Register()
		{
			FireGoToSettingsScreenEvent(SettingsScreenMode.Register);
		}
		/// <summary>
		/// Resolves the page file through FullDir and passes both the bare name and the full path
		/// to SendFile. The wait cursor is on for the duration of that call.
		/// </summary>
		private void TellAFriend()
		{
			string filename		= "MellaTo.htm";
			string path			= PelrorenPagesManager.FullDir(filename);
			PelrorenPagesManager.WaitCursor=true;
			HacksAndHelpers.Helpers.SendFile(filename, path);
			PelrorenPagesManager.WaitCursor=false;
		}
		#endregion

		#region Properties
		public bool ShowTabsOnTop
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// The getter reads the checkbox once BuildButtons has created it, and the backing bool
		/// before that. The setter writes to the same place, so a value set before first visibility
		/// is copied onto the checkbox by BuildButtons. The other checkbox-backed properties below
		/// follow the same pattern.
		/// </summary>
		public bool MakeNoises
		{
			get
			{
				if (m_makeSoundsCheckBox!=null)
					return m_makeSoundsCheckBox.Checked;
				
				return m_makeSoundsBool;
			}
			set
			{
				if (m_makeSoundsCheckBox!=null)
					m_makeSoundsCheckBox.Checked=value;
				else
					m_makeSoundsBool=value;
			}
		}

		public bool ShowSpeedDial
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public bool ShowCallHistory
		{
			get
			{
				if (m_showCallHistoryCheckBox!=null)
					return m_showCallHistoryCheckBox.Checked;
				
				return m_showCallHistoryBool;
			}
			set
			{
				if (m_showCallHistoryCheckBox!=null)
					m_showCallHistoryCheckBox.Checked=value;
				else
					m_showCallHistoryBool=value;
			}
		}

		public bool ShowContacts
		{
			get
			{
				if (m_showContactsCheckBox!=null)
					return m_showContactsCheckBox.Checked;
				
				return m_showContactsBool;
			}
			set
			{
				if (m_showContactsCheckBox!=null)
					m_showContactsCheckBox.Checked=value;
				else
					m_showContactsBool=value;
			}
		}

		public bool ShowVoicemail
		{
			get
			{
				if (m_showVoicemailCheckBox!=null)
					return m_showVoicemailCheckBox.Checked;
				
				return m_showVoicemailBool;
			}
			set
			{
				if (m_showVoicemailCheckBox!=null)
					m_showVoicemailCheckBox.Checked=value;
				else
					m_showVoicemailBool=value;
			}
		}

		public bool ShowManualDial
		{
			get
			{
				if (m_showManualDialCheckBox!=null)
					return m_showManualDialCheckBox.Checked;
				
				return m_showManualDialBool;
			}
			set
			{
				if (m_showManualDialCheckBox!=null)
					m_showManualDialCheckBox.Checked=value;
				else
					m_showManualDialBool=value;
			}
		}

		public bool ConfirmOutgoing
		{
			get
			{
				if (m_confirmOutgoingCheckBox!=null)
					return m_confirmOutgoingCheckBox.Checked;
				
				return m_confirmOutgoingBool;
			}
			set
			{
				if (m_confirmOutgoingCheckBox!=null)
					m_confirmOutgoingCheckBox.Checked=value;
				else
					m_confirmOutgoingBool=value;
			}
		}
		#endregion

		PhoneCalls m_phoneCalls;

		Rectangle m_rectTB;
		Button m_makeSoundsCheckBox;
		Button m_confirmOutgoingCheckBox;
		Button m_showSpeedDialCheckBox;
		Button m_showCallHistoryCheckBox;
		Button m_showContactsCheckBox;
		Button m_showVoicemailCheckBox;
		Button m_showManualDialCheckBox;
		Button m_tellAFriendButton;
		Button m_registerButton;
	
		/// <summary>
		/// Backing values for the checkbox properties. They are read or written only while the
		/// matching checkbox is still null.
		/// </summary>
		bool m_makeSoundsBool;
		bool m_confirmOutgoingBool;
		bool m_showSpeedDialBool;
		bool m_showCallHistoryBool;
		bool m_showContactsBool;
		bool m_showVoicemailBool;
		bool m_showManualDialBool;
		Button m_themesButton;
		Button m_ringTonesButton;
		Button m_editSpeedDialButton;
		Button m_editContactsButton;
		Button m_exitButton;
		Button m_keyGuardButton;
		/// <summary>
		/// Null until BuildButtons runs. RecalcSizes uses that to skip the checkbox stack.
		/// </summary>
		ArrayList m_pagesCheckBoxes;
		ArrayList m_pagesButtons;
		

		/// <summary>
		/// Set by BuildButtons and read by OnGettingVisibility when counting theme DLLs.
		/// </summary>
		string m_themeFolder;

		/// <summary>
		/// True until BuildButtons first runs, so the children are created only once.
		/// </summary>
		bool m_needToInit;
		
		ViewCreate m_cachedViewCreate;

		Registration m_registration;
	}
}
