/*
 * Turns mouse and key events on a host control into GestureTypes events, all raised through
 * Gesture, which drops them while Enabled is false. MouseDown records the start point and time and
 * arms a hold countdown that a 100 ms timer runs down to PUSHANDHOLD. Each MouseMove raises a drag
 * gesture whenever the pointer has moved more than MouseSensitivity pixels from the last drag
 * point. MouseUp closes a drag with LASTDRAG, adds spin gestures for presses shorter than 200 ms,
 * and raises TAP if the pointer stayed near where it went down. Alongside this, GestureDebugInfo
 * gathers the press's extent and is announced with DEBUGINFOCHANGED.
 */
using System;
using System.Windows.Forms;


namespace JalbeVan
{
	public delegate void GestureDelegate(GestureTypes Type, int x, int y, int param1, int param2);
	
	// GestureCore: This translates mouse input into Gesture Events
	#region GestureCore
	public class GestureCore
	{
		private int m_originalMouseX;
		private int m_originalMouseY;
		/// <summary>
		/// Tick count at mouse down. The flick test in GestureMouseUp times the whole press from
		/// this value.
		/// </summary>
		private int m_originalTickCount;
		/// <summary>
		/// Tick count of the last drag gesture. Together with m_originalMouseX/Y, which move to
		/// each drag point, it is the baseline for the next drag.
		/// </summary>
		private int m_tickCount;
		private int m_lastSpeed;
		private int m_mouseSensitivity;
		private int m_timeSensitivity;
		private bool m_enabled;
		private Control m_host;
		private Timer m_timer;
		private Form m_parentForm;
		public event GestureDelegate GestureEvent;
		private int m_mouseDownX;
		private int m_mouseDownY;
		/// <summary>
		/// A tap, and a still-pending hold, need the pointer to stay within fewer than this many
		/// pixels of the mouse-down point on each axis.
		/// </summary>
		private int m_tapBoxSize;
		/// <summary>
		/// Counts timer ticks until a press-and-hold. Mouse down sets it to 10, and at 100 ms per
		/// tick that is about one second; 0 means no hold is pending.
		/// </summary>
		private int m_holdTickCount;
		private GestureTypes m_lastgesture;
		private bool m_cantSendTap;
		private int m_debounceCount;
		private GestureDebugInfo m_gestureDebugInfo;
		private bool m_dragGestureSent = false;
		/// <summary>
		/// A flick needs more than this many pixels of travel on at least one axis.
		/// </summary>
		private int m_flickThreshold = 20;
		public GestureDebugInfo GestureDebugInfo
		{
			get{return m_gestureDebugInfo;}
		}
		
		public int MouseSensitivity
		{
			get{return m_mouseSensitivity;}
			set{m_mouseSensitivity = value;}
		}
		
		public int TimeSensitivity
		{
			get{return m_timeSensitivity;}
			set{m_timeSensitivity = value;}
		}
		
		public bool Enabled
		{
			get{return m_enabled;}
			set{m_enabled = value;}
		}

		public void Gesture(GestureTypes Type, int x, int y, int p1, int p2)
		{
			m_lastgesture = Type;
			if (m_enabled)
			{
				if (GestureEvent != null)
				{
					GestureEvent(Type, x, y, p1, p2);
				}
			}
		}


		public GestureCore(Control host)
		{	
			TimeSensitivity = 150;
			MouseSensitivity = 50;
			m_tickCount = Environment.TickCount;
			m_lastSpeed = 100;
			m_tapBoxSize = 24;
			m_host = host;
			// The host must be a Form, because it is cast to one here.
			m_parentForm = (Form) host;
			m_host.MouseDown += new MouseEventHandler(m_host_MouseDown);
			m_host.MouseUp += new MouseEventHandler(m_host_MouseUp);
			m_host.MouseMove += new MouseEventHandler(m_host_MouseMove);
			m_host.KeyDown += new KeyEventHandler(m_host_KeyDown);
			
			m_timer = new Timer();
			m_timer.Interval = 100;
			m_timer.Enabled = true;
			m_timer.Tick += new System.EventHandler(this.GestureTimerTick);
			
			m_enabled = true;
			m_gestureDebugInfo = new GestureDebugInfo();

		}

		public void GestureMouseDown(int x, int y)
		{
			m_tickCount = Environment.TickCount;
			m_originalTickCount = m_tickCount;
			m_originalMouseX = x;
			m_originalMouseY = y;
			m_dragGestureSent = false;
			m_mouseDownX = x;
			m_mouseDownY = y;
			m_cantSendTap = false;
			m_holdTickCount = 10;
		}

		/// <summary>
		/// Returns elapsed milliseconds. A result of 0 becomes 1, so GestureMouseUp can divide by
		/// it safely. A negative result, as when the tick counter wraps, falls back to the last
		/// drag interval.
		/// </summary>
		private  int FigureTimeInterval(int newTickCount, int oldTickCount)
		{
			int result = newTickCount - oldTickCount;
			if (result == 0) {result = 1;}
			if (result < 0) {result = m_lastSpeed;}
			return result;
		}

		public void HorizDragGesture(int x, int y, int delta, int speed, int newtick, int momentum)
		{
			m_originalMouseX = x;
			m_originalMouseY = y;
			m_tickCount = newtick;
			m_dragGestureSent = true;
			m_lastSpeed = speed;
			if (delta < 0)
			{
				Gesture(GestureTypes.LEFTDRAG, x, y, speed, momentum);
			}
			else
			{
				Gesture(GestureTypes.RIGHTDRAG, x, y, speed, momentum);
			}
		}
		
		public void VertDragGesture(int x, int y, int delta, int speed, int newtick, int momentum)
		{		
			
			m_originalMouseX = x;
			m_originalMouseY = y;
			m_tickCount = newtick;
			m_dragGestureSent = true;
			m_lastSpeed = speed;
			if (delta < 0)
			{
				Gesture(GestureTypes.UPDRAG, x, y, speed, momentum);
			}
			else
			{
				Gesture(GestureTypes.DOWNDRAG, x, y, speed, momentum);
			}
		}
		

		/// <summary>
		/// Deltas are measured from the last drag point, and horizontal movement wins over
		/// vertical. For example, with a sensitivity of 50 and a press at x=10, a move to x=70
		/// gives deltaX 60 and a RIGHTDRAG; the baseline then becomes 70, so the next drag needs x
		/// above 120 or below 20.
		/// </summary>
		private bool HandleMoveOrUp(int x, int y, int momentum, int tick)
		{
			int deltaX = x - m_originalMouseX;
			int deltaY = y - m_originalMouseY;
			bool dragGestureSent = false;
			int speed = FigureTimeInterval(tick, m_tickCount);
			if (Math.Abs(deltaX) > this.MouseSensitivity)
			{
				HorizDragGesture(x,y, deltaX, speed, tick, momentum);
				dragGestureSent = true;
			}
			else if (Math.Abs(deltaY) > this.MouseSensitivity)
			{
				VertDragGesture(x, y, deltaY, speed, tick, momentum);
				dragGestureSent = true;
			}
			return dragGestureSent;
		}

		public void GestureMouseMove(int x, int y)
		{
			int tick = Environment.TickCount;
			int deltaX = Math.Abs(x - m_mouseDownX);
			int deltaY = Math.Abs(y - m_mouseDownY);

			// Leaving the tap box cancels any pending press-and-hold.
			if (deltaX >= m_tapBoxSize || deltaY >= m_tapBoxSize) 
			{
				m_gestureDebugInfo.UserMovedTooMuch = true;
				m_holdTickCount = 0;
			}
			if (HandleMoveOrUp(x, y, 0, tick))
			{
				m_tickCount = tick;
			}

			//DEBUG INFO
			if (deltaX > m_gestureDebugInfo.MaxDeltaX)
			{
				m_gestureDebugInfo.MaxDeltaX = deltaX;
			}
			if (deltaY > m_gestureDebugInfo.MaxDeltaY)
			{
				m_gestureDebugInfo.MaxDeltaY = deltaY;
			}
			// Once the pointer leaves the box, a tap is barred for the rest of this press, even if
			// the pointer comes back.
			if (deltaX >= m_tapBoxSize || deltaY >= m_tapBoxSize) 
			{
				m_cantSendTap = true;
				m_gestureDebugInfo.UserMovedTooMuch = true;
			}
		}

		public void GestureMouseUp(int x, int y)
		{
			// Releasing always cancels a press-and-hold that has not fired yet.
			m_holdTickCount = 0;
			if (m_dragGestureSent)
			{
				// make sure to send one more drag gesture after the last mousemove to match the last
				// actual mouse movement.  This will help make it so that when a drag stops the sent events
				// come where the user is actually dragging and not say 20 pixels before they stop dragging.
				Gesture(GestureTypes.LASTDRAG, x, y, 0, 0);
			}
			int intervalDown = FigureTimeInterval(Environment.TickCount, m_originalTickCount);

			// if its a flick, send spin gestures in the direction of the flick:
			if (intervalDown < 200)
			{
				int deltaX = x - m_mouseDownX;
				int deltaY = y - m_mouseDownY;
				int absDeltaX = Math.Abs(deltaX);
				int absDeltaY = Math.Abs(deltaY);

				// For example, a move of 60 px right in 100 ms gives speedX = 60*200/100 = 120.
				// Both axes are then reported, so one flick raises one horizontal spin and one
				// vertical spin. When deltaY is 0, that second spin is SPINUP with speed 0.
				if (absDeltaX > m_flickThreshold || absDeltaY > m_flickThreshold)
				{
					int speedX = (absDeltaX * 200) / intervalDown;
					if (deltaX > 0)
					{
						Gesture(GestureTypes.SPINRIGHT, x, y, speedX, 0);
					}
					else
					{
						Gesture(GestureTypes.SPINLEFT, x, y, speedX, 0);
					}
				
					int speedY = (absDeltaY * 200) / intervalDown;
					if (deltaY > 0)
					{
						Gesture(GestureTypes.SPINDOWN, x, y, speedY, 0);
					}
					else
					{
						// Upward spins get 1.5 times the speed, so speedY 40 becomes 60.
						Gesture(GestureTypes.SPINUP, x, y, (speedY*3)/2, 0);
					}
				}
			}

			// A tap needs three things: no drag was sent, the pointer never left the tap box, and
			// the release is inside it.
			if (m_dragGestureSent == false && m_cantSendTap == false
				&& Math.Abs(x - m_mouseDownX) < m_tapBoxSize
				&& Math.Abs(y - m_mouseDownY) < m_tapBoxSize)
			{
				Gesture(GestureTypes.TAP, x, y, 0, 0);
			}
			// These flags are cleared so the next press starts without a leftover drag or tap ban.
			m_dragGestureSent = false;
			m_cantSendTap = false;
		}

		public void GestureTimerTick(object sender, System.EventArgs e)
		{
			// Because 0 means no hold is pending, PUSHANDHOLD fires once per press and then stays
			// silent until the next mouse down rearms it.
			if (m_holdTickCount != 0)
			{
				m_holdTickCount--;
				if (m_holdTickCount <= 0)
				{
					Gesture(GestureTypes.PUSHANDHOLD, m_mouseDownX, m_mouseDownY,0, 0);
				}
			}
		}

		private void m_host_MouseDown(object sender, MouseEventArgs e)
		{
			// The mouse-down time is saved so m_host_MouseUp can spot a release that comes too
			// soon after it.
			m_debounceCount = Environment.TickCount;
			//DEBUG INFO:
			m_gestureDebugInfo.MouseDown.X = e.X;
			m_gestureDebugInfo.MouseDown.Y = e.Y;
			m_gestureDebugInfo.MouseUp.X = e.X;
			m_gestureDebugInfo.MouseUp.Y = e.Y;
			m_gestureDebugInfo.AllMouseActivity.X = e.X;
			m_gestureDebugInfo.AllMouseActivity.Y = e.Y;
			m_gestureDebugInfo.AllMouseActivity.Width = 1;
			m_gestureDebugInfo.AllMouseActivity.Height = 1;
			m_gestureDebugInfo.MaxDeltaX = 1;
			m_gestureDebugInfo.MaxDeltaY = 1;
			m_gestureDebugInfo.UserMovedTooMuch = false;
			// Listeners get DEBUGINFOCHANGED and MOUSEDOWN before GestureMouseDown resets the
			// press state.
			Gesture(GestureTypes.DEBUGINFOCHANGED,0,0,0,0);
			//debuginfo
			Gesture(GestureTypes.MOUSEDOWN,e.X,e.Y,0,0);
			GestureMouseDown(e.X, e.Y);
		}

		private void m_host_MouseUp(object sender, MouseEventArgs e)
		{
			//DEBUG INFO:
			m_gestureDebugInfo.MouseUp.X = e.X;
			m_gestureDebugInfo.MouseUp.Y = e.Y;
			FigureDebugThreshholds(e.X, e.Y);

			Gesture(GestureTypes.DEBUGINFOCHANGED,0,0,0,0);
			//debuginfo
			Gesture(GestureTypes.MOUSEUP,e.X,e.Y,0,0);

			m_holdTickCount = 0;		// the stylus is up: no press-and-hold, even for a bounce
			int tickCount = Environment.TickCount;
			// A release within 30 ms of the press is treated as a bounce. MOUSEUP is still raised,
			// but there is no LASTDRAG, flick, tap or SECONDMOUSEUP.
			if (FigureTimeInterval(tickCount, m_debounceCount) > 30)
			{
				GestureMouseUp(e.X, e.Y);
				Gesture(GestureTypes.SECONDMOUSEUP,e.X,e.Y,0,0);
			}
		}

		/// <summary>
		/// Grows AllMouseActivity until it contains the point. For example, a rectangle at X=100
		/// with Width 1 and a point at x=80 becomes X=80 with Width 21.
		/// </summary>
		private void FigureDebugThreshholds(int x, int y)
		{
			if (m_gestureDebugInfo.AllMouseActivity.X > x)
			{
				m_gestureDebugInfo.AllMouseActivity.Width += m_gestureDebugInfo.AllMouseActivity.X - x;
				m_gestureDebugInfo.AllMouseActivity.X = x;
			}
			if (m_gestureDebugInfo.AllMouseActivity.Y > y)
			{
				m_gestureDebugInfo.AllMouseActivity.Height += m_gestureDebugInfo.AllMouseActivity.Y - y;
				m_gestureDebugInfo.AllMouseActivity.Y = y;
			}
			if (m_gestureDebugInfo.AllMouseActivity.Right < x)
			{
				m_gestureDebugInfo.AllMouseActivity.Width = x - m_gestureDebugInfo.AllMouseActivity.X;
			}
			if (m_gestureDebugInfo.AllMouseActivity.Bottom < y)
			{
				m_gestureDebugInfo.AllMouseActivity.Height = y - m_gestureDebugInfo.AllMouseActivity.Y;
			}
		}

		private void m_host_MouseMove(object sender, MouseEventArgs e)
		{
			// Moves with no button down are ignored, so only pressed movement feeds the gesture
			// logic.
			if (e.Button == MouseButtons.None)	// a pointer hovering: a stylus only moves on the screen
				return;
			FigureDebugThreshholds(e.X, e.Y);
			Gesture(GestureTypes.DEBUGINFOCHANGED,0,0,0,0);
			Gesture(GestureTypes.MOUSEMOVE,e.X,e.Y,0,0);
			GestureMouseMove(e.X, e.Y);
		}

		private void m_host_KeyDown(object sender, KeyEventArgs e)
		{
			// The key code travels in param1; the coordinates are left at 0.
			Gesture(GestureTypes.KEYDOWN,0,0,(int)e.KeyCode,0);
		}
	}
	#endregion //GestureCore
}
