/*
 * Declares a view in a tree of parent and child views. Each view has its own coordinates plus
 * absolute ones, paints itself and its caption into a device context, takes gestures through
 * HandleGesture, and raises render, gesture, tap and selection events. A view also carries a
 * theme, style flags tested with HasStyle, focus notifications and a pages manager.
 */
namespace JalbeVan 
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Summary description for IView.
	/// </summary>
	public interface IView
	{
		event RenderItemDelegate RenderItemEvent;
		event GestureActionDelegate GestureActionEvent;
		event ItemTapDelegate ItemTapEvent;
		event SelChangedDelegate SelChangedEvent;

		void Dispose();
		bool Pressed { get; }
		int X { get; set; }
		int Y { get; set; }
		int DX { get; set; }
		int DY { get; set; }
		/// <summary>
		/// Size is a Rectangle, so it holds an origin as well as an extent, next to the separate X,
		/// Y, DX and DY values.
		/// </summary>
		System.Drawing.Rectangle Size { get; set;}
		int AbsX {get;} 
		int AbsY {get;} 
		int AbsDX {get;} 
		int AbsDY {get;} 
		bool PaintsClient {get;}
		ItemCollection Items { get; set; }
		/// <summary>
		/// Receives the gesture point and two parameters, and also the mouse's absolute position,
		/// so a handler has both coordinate frames without converting.
		/// </summary>
		bool HandleGesture(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY);
		IView Parent { get; set;}
		void AddChildView(IView view);
		void RemoveChildView(IView view);
		void OnLoseFocus(View view);
		void OnGetFocus(View view);
		void Refresh();
		
		int CaptionHeight { get;} 
		void onPaintCaption(IntPtr hdc, int x, int y, int dx, int dy);
		void PaintView(IntPtr hdc, int x, int y, int dx, int dy);
		void PaintViewToMemDC(IntPtr hdc, int x, int y, int dx, int dy);
		bool Visible {get; set;}
		int ClientOrgX {get;}
		int ClientOrgY {get;}
		ITheme Theme { get; set; }
		StyleType Style {get;set;}
		bool HasStyle(StyleType style);
		PelrorenPagesManager PelrorenPagesManager{get;}
		/// <summary>
		/// RecalcSizes and OnMoveOrResize are the hooks to call after geometry changes.
		/// </summary>
		void RecalcSizes();
		void OnMoveOrResize();

		string Name{get;set;}
	}
}
