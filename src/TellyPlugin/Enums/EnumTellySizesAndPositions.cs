/*
 * Numbers the size and position resource ids of the phone plugin's screens, starting at 100.
 * Explicit values start most screens' groups at a round number and leave gaps between groups.
 * Implicit members count up by one from the last explicit value. Some groups step by two and leave
 * the ids between them unnamed, so a new member placed after an explicit one takes the next
 * integer, whatever gap was intended.
 */
using JalbeVan;

namespace TellyPlugin
{	
	public enum TellySizesAndPositions
	{
		
		// These sizes are loaded Permanently
		Start = 100,

		/// <summary>
		/// ConnectConfirmStopButton shares 100 with Start, and the connect and confirm ids run to
		/// ForceDial at 105.
		/// </summary>
		ConnectConfirmStopButton = Start,
		ConnectConfirmVol,
		ConnectConfirmInstructions,
		ConnectConfirmName,
		ConnectConfirmNumber,
		ConnectConfirmForceDial,

		TalkingScreenVol = 110,
		TalkingScreenKeyPad,
		TalkingScreenGears,
		TalkingScreenName1,
		/// <summary>
		/// Pinning this at 115 skips 114. Name1 is 113, and the ids after this continue to
		/// SpeedDialScreenTBPos at 121.
		/// </summary>
		TalkingScreenNumber1 = 115,
		TalkingScreenTime1,
		TalkingScreenName2,
		TalkingScreenNumber2,
		TalkingScreenTime2,

		CallHistoryScreen,

		SpeedDialScreenTBPos,
		
		/// <summary>
		/// The ExitButton is 130 and ShakingBitmap is 132, so ConnectingText follows as 133.
		/// </summary>
		VMConnectingScreenExitButton = 130,
		VMConnectingScreenShakingBitmap = 132,
		VMConnectingScreenConnectingText,

		/// <summary>
		/// The listen screen ids step by two from 140 to 156. ExitButton then follows implicitly at
		/// 157.
		/// </summary>
		VMListenScreenStartOver = 140,
		VMListenScreenMoveBackwards = 142,
		VMListenScreenMoveForwards = 144,
		VMListenScreenSkipMessage = 146,
		VMListenScreenSave = 148,
		VMListenScreenDelete = 150,
		VMListenScreenCallSender = 152,
		VMListenScreenReply = 154,
		VMListenScreenPlayorResume = 156,
		VMListenScreenExitButton,

		VMMainMenu = 170,
		VMMainMenuButtonHeightWithWhiteSpace = 172,

		VMManualScreenKeyPad = 180,

		/// <summary>
		/// The ringing screen ids run from 190 to 195 in declared order.
		/// </summary>
		RingingScreenName = 190,
		RingingScreenNumber,
		RingingScreenPrompt,
		RingingScreenAnimationPosition,
		RingingScreenAnswerButton,
		RingingScreenIgnoreButton,

		ContactBrowserConfigScreenButtonsList = 200,
		ContactBrowserConfigScreenButtonsHeightWithWhiteSpace = 202,
		ContactBrowserConfigScreenExitButton,

		KeyPadSpacing = 210,

		VolumeGaugeFluid = 220,

		/// <summary>
		/// KeyGaurdButtons follows VolumeGaugeFluid as 221, and the date, time and text ids step by
		/// two to 227.
		/// </summary>
		KeyGaurdButtons,
		KeyGaurdDate = 223,
		KeyGaurdTime = 225,
		KeyGaurdText = 227,

		ManualKeypadScreenKeyPad = 230,
		ManualKeypadScreenKeyPadNumber,
		/// <summary>
		/// BackSpaceR is 233, which skips 232. The R and L pairs follow up to DialL at 238.
		/// </summary>
		ManualKeypadScreenKeyPadBackSpaceR = 233,
		ManualKeypadScreenKeyPadBackSpaceL,
		ManualKeypadScreenKeyPadClearR,
		ManualKeypadScreenKeyPadClearL,
		ManualKeypadScreenKeyPadDialR,
		ManualKeypadScreenKeyPadDialL,

		/// <summary>
		/// The main settings ids step by two from 250 to 265, then Theme, Ringtone, TellAFriend and
		/// Register follow as 266 to 269.
		/// </summary>
		MainSettingsScreenMakeNoises = 250,
		MainSettingsScreenConfirm = 252,
		MainSettingsPagesCheckBoxes = 254,
		MainSettingsPagesCheckBoxesHeightIncludingWhiteSpace = 256,
		MainSettingsEditSpeedDial,
		MainSettingsEditContacts = 259,
		MainSettingsInstructions = 261,
		MainSettingsExit = 263,
		MainSettingsKeygaurd = 265,
		MainSettingsTheme,
		MainSettingsRingtone,
		MainSettingsTellAFriend,
		MainSettingsRegister,
		
		/// <summary>
		/// These follow MainSettingsRegister without an explicit value, so VMScreenAMPicture is 270
		/// and VMScreenEnterButton is 271.
		/// </summary>
		VMScreenAMPicture,
		VMScreenEnterButton,
		

		/// <summary>
		/// The master sizes are 280 to 282.
		/// </summary>
		MasterPreloadSize = 280,
		MasterPostLoadOpaqueSize,
		MasterPostLoadTransparentSize,
		/// <summary>
		/// The ids from 290 to 299 have the same numbers as the matching TellyDisposableBitmaps
		/// members. From 300 on, the implicit order here is different, and only 304 to 306 line up
		/// again.
		/// </summary>
		BitmapTalking = 290,
		BitmapConnectAndConfirm,
		BitmapVoieceMailPane,
		RingingScreenPage,
		RingingScreenAnimationBitmapSize,
		BitmapContacts,
		BitmapHistory,
		BitmapSpeedDial,
		BitmapBigLetter,
		BitmapSettings,

		RingtonesBackground, // should only by used for size info.  The bitmap and positions are different
		KeypadBackground, // should only by used for size info.  The bitmap and positions are different
		TalkingScreenOnCallHoldBk,
		TakeCallOffHoldButton,

		EditSpeedDialBackground, // should only by used for size info.  The bitmap and positions are different

		KeygaurdScreenSize,

		MissedCallIcon,
		/// <summary>
		/// Finish is 307, one past MissedCallIcon at 306.
		/// </summary>
		Finish
	}

}
