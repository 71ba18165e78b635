/*
 * Defines the render type codes shared across the framework, and the plugin contract. A plugin
 * gets a ViewCreate and a Control in Load, PostReadyLoad and Start. It reports through the chooser
 * and done-loading events, and it exposes a ChooserItem.
 */
namespace JalbeVan 
{
	using static WinCE.Win32;
	using System.Windows.Forms;
	
	/// <summary>
	/// Framework render types are 0 to 26. TellyRenderStyles begins at 10000, the same value as
	/// StartHere here, and ITheme mixes both kinds in one enum, so the two share one int space.
	/// </summary>
	public enum RenderTypes: int
	{
		Undefined = 0,
		Default = 1,
		ListBrowse = 2,
		ListBrowseCaretL = 3,
		ListBrowseCaretR = 4,
		TreeBrowse = 5,
		ChooserCaption = 6,
		ChooserItem = 7,
		MultiPage = 8,
		VertScrollListBrowse = 9,
		VertScrollTreeView = 10,
		HintBox = 11,
		MultiPageBar = 12,
		MultiPageBarSel = 13,
		VertScrollBar = 14,
		VertScrollPageUp = 15,
		VertScrollPageDown = 16,
		VertScrollPageUpPressed = 17,
		VertScrollPageDownPressed = 18,
		AlphaBar = 19,
		ScrollContactLarge = 20,
		ScrollContactSmall = 21,
		HelpButton = 22,
		HelpButtonPressed = 23,
		Tab = 24,
		LinearTab = 25,
		ActivityTab = 26,
		StartHere = 10000
	}
 	public interface IPlugIn
	{
		event AddChooserItemDelegate AddChooserItemEvent;
		event DeleteChooserItemDelegate DeleteChooserItemEvent;
		event RefreshChooserListDelegate RefreshChooserListEvent;
		event PluginDoneLoadingDelegate PlugInDoneLoadingEvent;
		
		/// <summary>
		/// Two display names: one for while the plugin loads and one for once it is ready.
		/// </summary>
		string PluginNameWhenReady{get;}
		string PluginNameWhenLoading{get;}
		void Load(ViewCreate vc, Control dummycontrol);
		void PostReadyLoad(ViewCreate vc, Control dummycontrol);
		ChooserItem ChooserItem{get;}

		void Start(ViewCreate vc, Control dummycontrol);
		
		void Unload(ChooserItem chooserItem);
		void Stop();
		void DoneLoading();
		void DonePostLoading();
	}
}
