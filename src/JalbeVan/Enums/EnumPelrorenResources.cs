/*
 * Declares the resource id enums for each kind of resource. Each one reserves StartHere = 100, so
 * base ids stay below 100 and values from 100 up are left free.
 */
using static WinCE.Win32;
namespace JalbeVan
{

	
	public enum PelrorenBitmaps
	{
		JalbeVanBitmap = 1,
		StartHere = 100
	}
	
	public enum PelrorenSubBitmaps
	{
		/// <summary>
		/// Background = 2 makes every later member count up by one, so VertScrollBar is 3 and
		/// HelpButtonPressed is 28. Inserting a member mid-list shifts every value after it.
		/// </summary>
		Background = 2,
		VertScrollBar,
		AlphabarTabRight,
		AlphabarTabLeft,
		PageUpButton,
		PageUpButtonGrey,
		PageUpButtonHot,
		PageDownButton,
		PageDownButtonGrey,
		PageDownButtonHot,
		ChooserExpandButton,
		ChooserCollapseButton,
		RightCaret,
		LeftCaret,
		MultiPageBar,
		MultiPageBarSel,
		ButtonUp,
		ButtonDown,
		CheckboxClear,
		CheckboxChecked,
		BackButton,
		ExpandButton,
		FolderClosed,
		FolderOpen,
		CheckboxGrayed,
		HelpButton,
		HelpButtonPressed,
		StartHere = 100
	}
	
	public enum PelrorenStrings
	{
		StartHere = 100
	}

	public enum PelrorenColors
	{
		StartHere = 100	
	}

	public enum PelrorenIntegers
	{
		StartHere = 100
	}

	public enum PelrorenLocations
	{
		StartHere = 100
	}

	public enum PelrorenSizes
	{
		/// <summary>
		/// HintBoxWidth follows MasterBitmapSize implicitly as 1.
		/// </summary>
		MasterBitmapSize = 0,
		HintBoxWidth,
		StartHere = 100
	}

	public enum PelrorenTapTypes
	{
		/// <summary>
		/// HelpButton is -1, below both the zero-based default numbering and StartHere.
		/// </summary>
		HelpButton = -1,
		StartHere = 100
	}

	public enum PelrorenFonts
	{
		StartHere = 100
	}
	
}
