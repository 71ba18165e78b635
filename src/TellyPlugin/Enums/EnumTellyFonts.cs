/*
 * Numbers the phone plugin's font ids from Start = 1 up to Finish. Finish aliases the last member,
 * so a loop from Start to Finish inclusive covers all 59 ids. Every member after
 * SpeedDialCategoryHeader is implicit, so inserting one shifts every later value by one.
 */
using System;
using JalbeVan;

namespace TellyPlugin
{	
	public enum TellyFonts
	{
		
		Start = 1,

		/// <summary>
		/// SpeedDialCategoryHeader shares 1 with Start. Each later member adds one, so ButtonFont
		/// is 9 and CallHistoryHeader is 14.
		/// </summary>
		SpeedDialCategoryHeader=Start,
		SpeedDialCategoryHeaderSel,
		SpeedDialCategoryItem,
		SpeedDialCategoryItemSel,
		SpeedDialCategoryChoiceItem,
		SpeedDialCategoryChoiceItemSel,
		SpeedDialContactItem,
		SpeedDialContactItemSel,
		ButtonFont,
		SettingsCheckboxFont,
		EditPanelSettingsFont,
		SettingsInstructionsFont,
		BigLetterHintFont,
		CallHistoryHeader,

		// Edit Panel - Index, Contact and History Entries
		SpeedDialNameEntry,
		/// <summary>
		/// SpeedDialNameEntry is 15, so this is 16. The speed dial, config and history entry fonts
		/// run on to 25.
		/// </summary>
		SpeedDialNunberEntry,
		SpeedDialNumberTypeEntry,
		SpeedDialCategoryWhileInListBrowse,
		ConfigSpeedDialNameEntry, // this is for the edit panel.  There are many ones
		ConfigSpeedDialNunberEntry, 
		ConfigSpeedDialNumberTypeEntry,
		CallHistoryNameEntry, // this is for the edit panel. There are many ones
		CallHistoryNunberEntry,
		CallHistoryNumberTypeEntry,
		CallHistoryCategoryWhileInListBrowse,


		// The notification screens (Talking, etc)
		TalkingScreenNameActive,
		/// <summary>
		/// TalkingScreenNameActive is 26, so the active talking fonts are 26 to 28 and the call
		/// status fonts are 29 to 31.
		/// </summary>
		TalkingScreenNumberActive,
		TalkingScreenTimeActive,
		CallStatusInstructions,
		CallStatusName,
		CallStatusNumber,
		RingingText,
		KeygaurdText,

		ConfigSpeedDialGeneral,

		/// <summary>
		/// The contact fonts run from 35 to 42, with plain forms first and selected forms after.
		/// Each selected font is its plain one plus four, so lastNameFont 35 pairs with
		/// lastNameFontSelected 39.
		/// </summary>
		Contact_lastNameFont,
		Contact_firstNameFont,
		Contact_phoneNumberFont,
		Contact_phoneNumberTypeFont,
		Contact_lastNameFontSelected,
		Contact_firstNameFontSelected,
		Contact_phoneNumberFontSelected,
		Contact_phoneNumberTypeFontSelected,

		Ringtone_Name,
		Ringtone_Tone,

		/// <summary>
		/// The on-hold talking fonts are 45 to 47, apart from the active ones at 26 to 28.
		/// </summary>
		TalkingScreenNameOnHold,
		TalkingScreenNumberOnHold,
		TalkingScreenTimeOnHold,

		/// <summary>
		/// The selected history fonts are 48 to 51, which is 26 above their plain forms at 22 to
		/// 25.
		/// </summary>
		CallHistoryNameEntrySelected,
		CallHistoryNunberEntrySelected,
		CallHistoryNumberTypeEntrySelected,
		CallHistoryCategoryWhileInListBrowseSelected,

		/// <summary>
		/// The selected speed dial and config fonts are 52 to 58, which is 37 above their plain
		/// forms at 15 to 21.
		/// </summary>
		SpeedDialNameEntrySelected,
		SpeedDialNunberEntrySelected,
		SpeedDialNumberTypeEntrySelected,
		SpeedDialCategoryWhileInListBrowseSelected,
		ConfigSpeedDialNameEntrySelected,
		ConfigSpeedDialNunberEntrySelected,
		ConfigSpeedDialNumberTypeEntrySelected,

		Keyguard123ToExit,

		/// <summary>
		/// Finish equals Keyguard123ToExit (59) and adds no id. If fonts are appended, Finish must
		/// be set to alias the new last member, or loops up to Finish will miss them.
		/// </summary>
		Finish = Keyguard123ToExit
	}

}
