namespace JalbeVan 
{
	using WinCE.Win32;

	public delegate void IdleDelegate();
	
	public delegate void GestureActionDelegate(GestureActionArgs gaa);
	public delegate void ItemChangedEventDelegate(Item item);
	public delegate void ItemPressAndHoldDelegate(PushAndHoldArgs paha);
	
	public delegate void ViewHideDelegate(View view);
	public delegate void ViewFocusChangedDelegate(FocusChangedArgs fca);

	public delegate void SelChangedViaScrollDelegate(Item item);
	public delegate void UpdateCaptionDelegate(UpdateCaptionArgs uca);
	public delegate void NewThemeDelegate(string newdllname);
	public delegate void ItemTapDelegate(TapArgs ta);
	public delegate void SelChangedDelegate(Item item);
	public delegate void NavBarAlphaBarChangedDelegate(NavAlphaBarChangedEventArgs nabc);
	public delegate void ViewCollectionViewChangedDelegate(ViewChangedArgs vca);
	public delegate void SayHintDelegate(SayHintArgs sha);
	public delegate void TreeNodeChangingDelegate( TreeNodeChangingArgs tnca );
	public delegate void TreeBrowseQueryEmptyStringDelegate(TreeBrowseQueryEmptyStringArgs tbqsa);
	public delegate void RenderItemDelegate(RenderItemArgs ria);
	public delegate void RefreshChooserListDelegate();
	public delegate void PluginDoneLoadingDelegate();
}
