/*
 * Feeds synthetic mouse events to a GestureCore on a plain form and records the gestures it
 * raises, ignoring debug notices. The checks are that a short press is a tap, a press kept through
 * timer ticks is a press-and-hold, a bounce is not held, and a long move is a drag.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using JalbeVan;
using NUnit.Framework;

namespace Tests
{
	public class GestureTests
	{
		/// <summary>
		/// A form that exposes its protected mouse handlers; Up waits 40 ms before releasing, which
		/// Bounce does not.
		/// </summary>
		class Pad : Form
		{
			public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void Move(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void Up(int x, int y) { Thread.Sleep(40); OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void Bounce(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }		// within the debounce
		}

		[Test]
		public void GestureCore_TellsTapFromPressAndHoldAndDrag()
		{
			using (Pad pad = new Pad())
			{
				GestureCore core = new GestureCore(pad);
				List<GestureTypes> seen = new List<GestureTypes>();
				core.GestureEvent += (type, x, y, p1, p2) => { if (type != GestureTypes.DEBUGINFOCHANGED) seen.Add(type); };

				pad.Down(100, 100);
				pad.Up(103, 102);
				Assert.Contains(GestureTypes.TAP, seen);

				seen.Clear();
				pad.Down(100, 100);
				// Ten ticks are called directly in place of the gesture timer, standing in for the
				// time the pen is held.
				for (int i = 0; i < 10; i++)
					core.GestureTimerTick(null, null);
				Assert.Contains(GestureTypes.PUSHANDHOLD, seen);

				seen.Clear();
				pad.Down(100, 100);
				pad.Bounce(100, 100);		// the stylus is lifted at once: nothing is held
				for (int i = 0; i < 10; i++)
					core.GestureTimerTick(null, null);
				Assert.IsFalse(seen.Contains(GestureTypes.PUSHANDHOLD));

				seen.Clear();
				pad.Down(200, 100);
				pad.Move(120, 104);
				pad.Up(120, 104);
				Assert.Contains(GestureTypes.LEFTDRAG, seen);
				Assert.IsFalse(seen.Contains(GestureTypes.TAP));
				Assert.IsFalse(seen.Contains(GestureTypes.PUSHANDHOLD));
			}
		}
	}
}
