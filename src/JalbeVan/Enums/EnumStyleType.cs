namespace JalbeVan
{
	/// <summary>
	/// Values are reused across control kinds: 64 is StartHere, CollapseExpandBox,
	/// ShowSelectedIndex and TabsonTop, and 0x20000 is both TreeBrowseStartHere and
	/// SnappySelections. A bit's meaning depends on the control reading it.
	/// </summary>
	public enum StyleType
	{
		Default=0x000 /* no flags */, 
		ThinBorder=0x01, 
		Caption=0x02, 
		CloseBox=0x04,
		SendMouseEvents=0x08 , 
		SendRenderEvents=0x10,
		NoSounds=0x20,
		// generic StartHere is in case we need to add something here in the future without
		// renumbering other values.
		StartHere=0x40,
		CollapseExpandBox=64,
		// TreeBrowse styles
		TreeBrowseStartHere=0x20000,
		// ListBrowse styles
		ShowSelectedIndex=64,
		VertScroll=128,
		ScrollOnLeft=256,
		Sorted=512,
		ShowSelectedCaret=1024,
		// TreeBrowse Styles
		PartofTreeBrowse=2048,
		NoDataScrollRollover=4096,
		ShowHintsWhileSpinning=8192,
		VariableHeight=16384,
		AlphaBarLeft=32768,
		AlphaBarRight=65536,
		SnappySelections=0x20000,
		AllowSpin=0x40000,
		ListBrowseStartHere=0x80000, // 512K
		// Tabbed Browse Types Styles
		TabsonTop = 64,
		TabsonTopStartHere=128,
		// Styles of the Telly views
		ItemDividerLines=0x100000,
		AutoHighlightSelectedItem=0x200000,
		LeftRightMenu=0x400000,
		CloseMenu=0x800000,
		MinimizeMenu=0x1000000,
		ShrinksToOueue=0x2000000,
		ExpandsToFullScreen=0x4000000
	}

}
