/*
 * Declares the callback signatures used for events across the view framework. Most take one
 * argument object that carries the event's details. The idle, chooser-refresh, plugin-done-loading
 * and disposing delegates take no arguments. The delegates hold no state. IView and
 * IItemCollection declare events of these types, and a handler must match the signature exactly.
 */
namespace JalbeVan 
{
	using static WinCE.Win32;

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

namespace JalbeVan
{
	public delegate void AddChooserItemDelegate(ChooserItem item);
	public delegate void DeleteChooserItemDelegate(ChooserItem item);
	/// <summary>
	/// BoolEventHandler follows the sender-plus-arguments pattern of the standard event handlers,
	/// unlike the single-argument delegates around it.
	/// </summary>
	public delegate void BoolEventHandler(object sender, BoolEventArgs e);
	public delegate void BuildPageDelegate(BuildPageArgs args);
	public delegate void ClickedOnTabDelegate(ClickedOnTabArgs args);
	/// <summary>
	/// ButtonClickDelegate and ButtonClickReturnRenderTypeDelegate have the same int signature. Any
	/// method taking one int can be attached to either, so only the delegate type shows whether an
	/// id or a render type is passed.
	/// </summary>
	public delegate void ButtonClickDelegate(int id);
	public delegate void ButtonClickReturnRenderTypeDelegate(int renderType);
	public delegate void DataChangedDelegate(Item item);
	public delegate void DisposingDelegate();
	public delegate void FocusChangedDelegate(MultiPageFocusChangedArgs args);
	public delegate void FigureResizeBrowserDelegate(MultiPageFigureResizeBrowserArgs args);
}
