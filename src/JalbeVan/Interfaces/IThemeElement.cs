/*
 * Declares the drawing element that a theme supplies for one render type. It reports the tap type
 * hit at a point, and it renders an item or plain text into a device context within a rectangle.
 * One overload adds an item index and a tap index, and another adds DT text-format flags. The
 * selected, tappedButton and pressed arguments let one element draw its highlighted and
 * button-down states.
 */
namespace JalbeVan 
{
	using System;
	using System.Drawing;
	using static WinCE.Win32;
	/// <summary>
	/// Summary description for IThemeElement.
	/// </summary>


	public interface IThemeElement
	{
		int TapType(IItem item, int RenderType, int x, int y, bool selected);

		void Render(
			IItem item, 
			IntPtr hDC, 
			Rectangle r, 
			bool selected, 
			int tappedButton,
			bool pressed);
		void Render(
			IItem item, 
			int index,
			int tapindex,
			IntPtr hDC,
			Rectangle r, 
			bool selected,
			int tappedButton,
			bool pressed);
		void Render(
			string text, 
			IntPtr hDC, 
			Rectangle r, 
			bool selected, 
			int tappedButton,
			bool pressed);
		void Render(
			string text, 
			DT DT,
			IntPtr hDC, 
			Rectangle r, 
			bool selected,
			int tappedButton,
			bool pressed);
		int RenderType{get;}
	}
}
