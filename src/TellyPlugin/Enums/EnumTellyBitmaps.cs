using JalbeVan;

namespace TellyPlugin
{	
	/// <summary>
	/// Values run on from 100 without gaps up to HelpButton at 164, so inserting a member anywhere
	/// shifts every member after it.
	/// </summary>
	public enum TellyBitmaps
	{
		TabButtonSpeedDial = 100,
		TabButtonSpeedDialPressed,
		TabButtonBackground,
		ItemFrame, // used in a special spot before the item.  Think candy bar wrappers

		LoadTimer1,
		LoadTimer2,
		LoadTimer3,
		LoadTimer4,

		TabButtonBrowser,
		TabButtonBrowserPressed,
		TabButtonCallHistory,
		TabButtonCallHistoryPressed,
		TabButtonVM,
		TabButtonVMPressed,
		TabButtonKeypad,
		TabButtonKeypadPressed,
		ThermometerFull,
		ThermometerEmpty,
		StopSign,

		AnsweringMachine,
		VMStartOverButton,
		VMMoveBackwardsInMessageButton,
		VMPauseButton,
		VMResumeButton,
		VMMoveForwardInMessageButton,
		VMSkipMessageButton,
		VMSaveMessageButton,
		VMDeleteMessageButton,
		VMCallSenderButton,
		VMReplyToMessageButton,
		KeyPadScreenBackSpaceButton,
		KeyPadScreenClearButton,
		KeyPadScreenTalkButton,
		GearsButton,
		GearsButtonPressed,
		HeaderFrame, // > frame at the end of a tab button
		RingtonePlayButton,
		RingtoneUpButton,
		RingtoneDownButton,
		RingToneLittleButtonUp,
		RingToneLittleButtonDown,
		Keypad_number_up,
		Keypad_number_down,
		Keypad_talk_up,
		Keypad_talk_down,
		Keypad_backspace_up,
		Keypad_backspace_down,
		ItemFrameSelected, // selected version of ItemFrame
		ThermometerThumb,

		// RingingScreen Background
		ContactBackGround,
		CallHistoryBackGround,
		ConfirmAndConnectBackground,
		Talking,
		SpeedDialBackground,
		VoiceMail,
		HintBox,
		SettingsBackground,
		
		Ringing,
		RingtonesBackground,
		KeypadBackground,
		OnHoldCallBackground,
		EditSpeedDialBackground,
		KeyguardBackground,
		MissedCallIcon,
		HelpButton,
		/// <summary>
		/// Set apart at 400, clear of the 100 to 164 run. C# accepts duplicate values silently, so
		/// at most 235 more members can be appended before this one without reaching 400.
		/// </summary>
		PhoneRingingAnimationFrameCount = 400
	}

	/// <summary>
	/// Talking to Settings (290 to 292, then 295 to 299) have the same numbers as BitmapTalking to
	/// BitmapSettings in TellySizesAndPositions; 293 and 294 are unused here.
	/// </summary>
	public enum TellyDisposableBitmaps
	{
		// These bitmaps are loaded and discarded as necessary
		Talking = 290,
		ConnectAndConfirm = 291,
		VoieceMailPane = 292,

		Contacts = 295,
		History = 296,
		SpeedDial = 297,
		BigLetter = 298,
		Settings = 299,
		RingingBackground = 300,
		RingtonesBackground = 301,
		KeypadBackground = 302,
		OnHoldCallBackground = 303,
		EditSpeedDialBackground = 304,
		KeyguardBitmap    =305,
		MissedCallIcon=306
	}

	public enum TellyFixedBitmaps
	{
		// These bitmaps are always supposed to be the same size.

		Preload = 101, // resource index
		/// <summary>
		/// Values 101 to 103 also occur in TellyBitmaps (TabButtonSpeedDialPressed to ItemFrame).
		/// The enums are separate types, so only int comparisons can mix them.
		/// </summary>
		PostloadOpaque,
		PostloadTransparent
	}
}
