using System;
using System.Drawing;

namespace JalbeVan
{
	public enum GestureTypes
	{
		MOUSEDOWN,
		MOUSEMOVE,
		MOUSEUP,
		SECONDMOUSEUP,
		KEYDOWN,
		TAP,
		PUSHANDHOLD,
		LEFTDRAG,
		RIGHTDRAG,
		UPDRAG,
		DOWNDRAG,
		LASTDRAG,
		SPINUP,
		SPINDOWN,
		SPINLEFT,
		SPINRIGHT,
		DEBUGINFOCHANGED,
	}

	// What the mouse did during the last gesture, kept for the debugger view
	public class GestureDebugInfo
	{
		public Rectangle AllMouseActivity;
		public Point MouseDown;
		public Point MouseUp;
		public int MaxDeltaX;
		public int MaxDeltaY;
		public bool UserMovedTooMuch;
	}

	public enum AlphaBarTabType
	{
		Normal,
		Active,
		Zoomed,
	}

	public interface IDataCache
	{
	}
}
