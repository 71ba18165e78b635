/*
 * Declares the plugin's shared numeric identifiers and callback signatures. One enum tags kinds of
 * list items and another tags tappable controls. Four delegate types describe handlers: three take
 * no arguments and one receives a VolumeChangedArgs. Both enums start at 10000, so their ranges
 * overlap and a bare int does not tell which enum it came from.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.WindowsCE.Forms;







namespace TellyPlugin
{
	/// <summary>
	/// Item kinds run from 10000 to 10004 with no gaps, so the next free value is 10005.
	/// </summary>
	public enum TellyTypes
	{ 
		SpeedDialList	= 10000,
		SpeedDialName	= 10001,
		SpeedDialAlternate = 10002,
		CallHistoryEntry = 10003,
		CallHistoryList	= 10004,
	}

	/// <summary>
	/// Each tappable control has its own id, from 10000 to 10076 with no gaps or repeats, so a new
	/// control takes 10077. Values 10000 to 10004 equal those of the item kinds, so the two enums
	/// must not be mixed in one switch.
	/// </summary>
	public enum TellyTapTypes
	{
		OKButton					= 10000,
		DoneButton					= 10001,
		CancelButton				= 10002,
		AddButton					= 10003,
		DeleteButton				= 10004,
		NewButton					= 10005,
		EditButton					= 10006,
		GearsButton					= 10007,
		StopSignButton				= 10008,
		RegisterButton				= 10009,
		RegsiterLaterButton			= 10010,
		/// <summary>
		/// Digits follow keypad order rather than numeric order. KeyPad_5 is 10015, which is 10010
		/// plus 5, and that rule holds for 1 to 9. KeyPad_0 sits at 10020, after 9, so it breaks
		/// the rule.
		/// </summary>
		KeyPad_1					= 10011,
		KeyPad_2					= 10012,
		KeyPad_3					= 10013,
		KeyPad_4					= 10014,
		KeyPad_5					= 10015,
		KeyPad_6					= 10016,
		KeyPad_7					= 10017,
		KeyPad_8					= 10018,
		KeyPad_9					= 10019,
		KeyPad_0					= 10020,
		KeyPad_Pound				= 10021,
		KeyPad_Star					= 10022,
		AnswerButton				= 10023,
		IgnoreButton				= 10024,
		VMEnterButton				= 10025,
		VMExitButton				= 10026,
		VMListenButton				= 10027,
		VMRecordButton				= 10028,
		VMGreetingsButton			= 10029,
		VMPersonalOptionsButton 	= 10030,
		VMBigExitButton				= 10031,
		VMStartOverButton			= 10032,
		VMMoveBackwardsInMessageButton	= 10033,
		VMPauseButton				= 10034,
		VMResumeButton				= 10035,
		VMMoveForwardInMessageButton= 10036,
		VMSkipMessageButton			= 10037,
		VMSaveMessageButton			= 10038,
		VMDeleteMessageButton		= 10039,
		VMReplyToMessageButton		= 10040,
		VMCallSenderButton			= 10041,
		KeyPadScreenBackSpaceButton	= 10042,
		KeyPadScreenClearButton		= 10043,
		KeyPadScreenTalkButton		= 10044,
		/// <summary>
		/// Settings entries fill the block from 10045 to 10062.
		/// </summary>
		Settings_ShowTabsOnTop		= 10045,
		Settings_MakeSounds			= 10046,
		Settings_ConfirmOutgoing	= 10047,
		Settings_Theme				= 10048,
		Settings_Ringtones			= 10049,
		Settings_ShowSpeedDial		= 10050,
		Settings_ShowCallHistory	= 10051,
		Settings_ShowVoiceMail		= 10052,
		Settings_ShowContactBrowser = 10053,
		Settings_ShowKeypad			= 10054,
		Settings_SettingsSpeedDial	= 10055,
		Settings_SettingsCallHistory = 10056,
		Settings_SettingsVoiceMail	= 10057,
		Settings_SettingsContactBrowser = 10058,
		Settings_SettingsKeypad		= 10059,
		Settings_KeyGaurd		    = 10060,
		Settings_Register			= 10061,
		Settings_TellAFriend		= 10062,
		Contacts_AlphabarLeft		= 10063,
		Contacts_AlphabarRight		= 10064,
		Contacts_ReadNames			= 10065,
		Contacts_ReadHints			= 10066,
		Contacts_HorizontalScroll	= 10067,
		Contacts_XYNav				= 10068,
		CallStatusForceDialButton	= 10069,
		RingtonePlayButton			= 10070,
		RingtoneUpButton			= 10071,
		RingtoneDownButton			= 10072,
		EditSpeedDialUpButton		= 10073,
		EditSpeedDialDownButton		= 10074,
		EditSpeedDialEditButton		= 10075,
		HelpButton					= 10076,
	}

	/// <summary>
	/// These signatures are parameterless, so a handler learns only that the mode changed and
	/// receives no detail.
	/// </summary>
	public delegate void VMSetToListenModeDelegate();
	public delegate void VMSetToManualModeDelegate();
	public delegate void VMSetConnectingCallModeDelegate();

	/// <summary>
	/// The handler receives the change as one VolumeChangedArgs object rather than as a sender and
	/// args pair.
	/// </summary>
	public delegate void VolumeChangedDelegate(VolumeChangedArgs vca);
}
