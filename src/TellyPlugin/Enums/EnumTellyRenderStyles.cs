/*
 * Numbers the phone plugin's render styles from 10000, which equals RenderTypes.StartHere, so
 * these codes sit above the framework's 0 to 26 in the same int space. Only the first member is
 * explicit. Every other value follows from its position, so inserting or reordering a member
 * renumbers everything after it, including styles that ITheme refers to.
 */
namespace TellyPlugin
{
	using JalbeVan;
	
	public enum TellyRenderStyles
	{
		SpeedDialStandardOKButton = 10000,
		SpeedDialStandardDoneButton,
		SpeedDialStandardCancelButton,
		SpeedDialStandardAddButton,
		SpeedDialStandardDeleteButton,
		SpeedDialStandardGearsButton,
		SpeedDialStadnardNewButton,
		SpeedDialStandardEditButton,

		RegisterButton,
		RegsiterLaterButton,

		SpeedDialCategoryHeader,
		SpeedDialCategoryItem,
		SpeedDialCategoryChoiceItem,
		SpeedDialContactItem,

		CallHistoryHeader,
		CallHistoryEntry,

		CallStatusInstructions,
		CallStatusName,
		CallStatusNumber,
		CallStatusTime,
		CallStatusStopButton,
		CallStatusForceDialButton,

		/// <summary>
		/// KeyPad_1 is 10022, and the twelve keypad styles run in keypad reading order (1 to 9,
		/// star, 0, pound) up to 10033. ITheme uses KeyPad_1 as the index of its first keypad
		/// button.
		/// </summary>
		KeyPad_1,
		KeyPad_2,
		KeyPad_3,
		KeyPad_4,
		KeyPad_5,
		KeyPad_6,
		KeyPad_7,
		KeyPad_8,
		KeyPad_9,
		KeyPad_Star,
		KeyPad_0,
		KeyPad_Pound,

		AnswerButton,
		IgnoreButton,

		/// <summary>
		/// The tab button styles are 10036 to 10040.
		/// </summary>
		TabButtonSpeedDial,
		TabButtonCallHistory,
		TabButtonBrowser,
		TabButtonVM,
		TabButtonKeypad,

		VMEnterButton,
		VMExitButton,
		VMListenButton,
		VMRecordButton,
		VMGreetingsButton,
		VMPersonalOptionsButton,
		VMBigExitButton,

		/// <summary>
		/// The voice-mail listen buttons are 10048 to 10057. Reply comes before CallSender here but
		/// after it in TellyBitmaps, so the two enums do not map member-for-member by a fixed
		/// offset.
		/// </summary>
		VMStartOverButton,
		VMMoveBackwardsInMessageButton,
		VMPauseButton,
		VMResumeButton,
		VMMoveForwardInMessageButton,
		VMSkipMessageButton,
		VMSaveMessageButton,
		VMDeleteMessageButton,
		VMReplyToMessageButton,
		VMCallSenderButton,

		VMConnectingScreen,

		KeyPadScreenBackSpaceButton,
		KeyPadScreenClearButton,
		KeyPadScreenTalkButton,

		/// <summary>
		/// The settings styles run from 10062 to 10079.
		/// </summary>
		Settings_ShowTabsOnTop,
		Settings_MakeSounds,
		Settings_ConfirmOutgoing,
		Settings_Theme,
		Settings_Ringtones,

		Settings_ShowSpeedDial,
		Settings_ShowCallHistory,
		Settings_ShowVoiceMail,
		Settings_ShowContactBrowser,
		Settings_ShowKeypad,

		Settings_SettingsSpeedDial,
		Settings_SettingsCallHistory,
		Settings_SettingsVoiceMail,
		Settings_SettingsContactBrowser,
		Settings_SettingsKeypad,

		Settings_KeyGaurd,
		Settings_Register,
		Settings_TellAFriend,

		/// <summary>
		/// The contact browser option styles are 10080 to 10085.
		/// </summary>
		Contacts_AlphabarLeft,
		Contacts_AlphabarRight,
		Contacts_ReadNames,
		Contacts_ReadHints,
		Contacts_HorizontalScroll,
		Contacts_XYNav,

		MainSettingsScreen,
		RingtonePlayButton,
		RingtoneUpButton,
		RingtoneDownButton,
		RingtoneContactItem,
		RingtonesBackground,
		EditSpeedDialUpButton,
		EditSpeedDialDownButton,
		EditSpeedDialEditButton,
		
		/// <summary>
		/// HelpButton is the last member, at 10095. It is a different code from
		/// RenderTypes.HelpButton (22).
		/// </summary>
		HelpButton,
	}
}
