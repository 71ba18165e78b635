/*
 * Declares the contract for a list item: its identity, its parent and children, and queries that
 * take a render type, such as height, tap action, background and rendered name. Queries whose
 * result depends on drawing also take the theme. CanSort goes together with SorterComparer, the
 * IComparer used to order the item's entries.
 */
namespace JalbeVan 
{
	using System;
	using System.Collections;
	using static WinCE.Win32;
	using wce = WinCE.Win32;
	using System.Drawing;

	/// <summary>
	/// Summary description for IItem.
	/// </summary>
	public interface IItem
	{
		void Dispose();
		Types Type { get;}
		string Name {get; set;}
		string NameDontDecode {get;}
		int RecordNumber {get;}
		ItemCollection Children { get;}
		Item Parent { get;}
		string RenderedName(int RenderType);
		int ItemHeight(int rt, ITheme theme);
		int DetermineTapAction(int rendertype, int x, int y, ITheme theme);
		Win32Bitmap BackGroundBitmap(int rendertype, ITheme theme);
		System.Drawing.Color BackGroundColor(int rendertype, ITheme theme);
		bool CanSort {get;}
		IComparer SorterComparer {get;}
		int ItemRenderType{get;set;}
		int GetCustomRenderType(int baseRt);
	}
}
