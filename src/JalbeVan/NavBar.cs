using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using WinCE;

namespace JalbeVan
{
	public class NavAlphaBarChangedEventArgs
	{
		private AlphaBarElement m_element;

		public NavAlphaBarChangedEventArgs(AlphaBarElement element)
		{
			m_element = element;
		}

		public AlphaBarElement AlphaBarElement
		{
			get
			{
				return m_element;
			}
		}
	}

	/// <summary>
	/// The Navigation Bar. This is the thing that shows the alpha bar characters.
	/// </summary>
	public class NavBar : View
	{
		private AlphaBarThemeElement m_te;				// theme element for navigation bar
		private ArrayList m_elements;					// elements in navigation bar

		private AlphaBarTabType m_mode;					// bar mode - normal, active, or zoomed

		private bool m_left;							// on left side of screen?
		private bool m_right;							// on right side of screen?

		private ListBrowseItems m_host;					// host page
		private int m_topIndex;							// index we see at top of track bar
		private int m_topYPos;							//  drawn at this offset - if screen not evenly 
														// divisable

		private int m_selectedIndex;					// in zoomed mode, which one are we hiliting on? That's
														// the one that's zoomed.

		private IntPtr m_snapShotDC;					// DC with snap shot of window we are partially
														// hiding.
		private Timer m_timer;							// tick - move forward animations
		private int m_zoomTickCounter;					// delay from tap-down to zoom
		private int m_backToNormalTickCounter;			// delay from tap-up to zoom out

		private ThemeElement m_hintBox;					// hint box in center of screen
		private int m_mouseHitWidth;					// allow mouse hits on this far from x
		private int m_mouseDownIndex;					// where did we start


		ArrayList m_hintString;
		public event SayHintDelegate SayHintEvent;

		public event NavBarAlphaBarChangedDelegate NavBarAlphaBarChangedEvent;

		/// <summary>
		/// Constructor for the navigation bar.
		/// </summary>
		/// <param name="vc">Common information.</param>
		/// <param name="elements">The list of elements.</param>
		/// <param name="left">On the left side of the screen?</param>
		/// <param name="right">On the right side of the screen?</param>
		public NavBar(ViewCreate vc, ArrayList elements, bool left, bool right, ListBrowseItems host) : base(vc)
		{
			// If nav bar rendertype not explicitly set, use one arbitrarily
			if (vc.RenderType==(int)RenderTypes.Default) {vc.RenderType=(int)RenderTypes.AlphaBar;}

			m_hintString = new ArrayList();
			m_hintBox = Theme.ThemeElement((int)RenderTypes.HintBox);

			m_snapShotDC = IntPtr.Zero;
			m_topYPos = 0;
			m_topIndex = 0;
			m_selectedIndex = 0;
			m_zoomTickCounter = 0;
			m_backToNormalTickCounter = 0;

			m_host = host;						// remember my host browser
			m_left = left;						// on left of screen?
			m_right = right;					// on right of screen?
			
			m_te = (AlphaBarThemeElement) Theme.ThemeElement(vc.RenderType);	// construct theme element

			m_te.BuildCaches(elements);				// construct caches upon which menu is built
			m_elements = elements;					// keep items to us

			m_timer = vc.PelrorenPagesManager.Heartbeat10;	// heart beat to drive animations
			m_timer.Tick += new System.EventHandler(m_timer_Tick);	// fire it up

			m_mode = AlphaBarTabType.Normal;		// current mode - normal
			m_mouseHitWidth = 35;					// +/- x-pixels centered over bar still a hit for mouse

			ConstructorComplete();
		}

		/// <summary>
		/// On the left side of the screen?
		/// </summary>
		public bool OnLeft
		{
			get
			{
				return m_left;
			}
			set
			{
				m_left = value;
			}
		}

		/// <summary>
		/// On the right side of the screen?
		/// </summary>
		public bool OnRight
		{
			get
			{
				return m_right;
			}
			set
			{
				m_right = value;
			}
		}

		/// <summary>
		/// Return the width of the theme element.
		/// </summary>
		public int Width
		{
			get
			{
				return m_te.BarWidth(AlphaBarTabType.Normal);
			}
		}
		
		/// <summary>
		/// Given a y position, calculate an index that we will return. Clamp
		/// the index within valid range.
		/// </summary>
		/// <param name="y">The Y position.</param>
		/// <returns>The index for the given Y position.</returns>
		private int IndexFromYPos(int y)
		{
			y -= m_topYPos;			// math for clients area & index is 0-based

			// Example: with m_topYPos 0, item height 20, m_topIndex 0 and y 45, the index is 2.
			int index = m_topIndex + (y / m_te.ItemHeight(m_mode));

			// keep this element within valid range
			if (index < 0) 
				return 0;
			// With no elements, this returns -1.
			if (index >= m_elements.Count)
				return m_elements.Count-1;
			
			return index;
		}

		private void TakeSnapShot()
		{
			// if not already taken a snapshot
			if (m_snapShotDC==IntPtr.Zero)
			{
				IntPtr memDC = PelrorenPagesManager.GetOffScreenDC(DX, DY, "snapshot");

				// The host is captured as it looks beside a normal-width bar, whatever the current
				// mode.
				AlphaBarTabType saveMode = m_mode;			// save current mode

				m_mode = AlphaBarTabType.Normal;			// force into normal mode

				// Render the host's screen into the memory DC. This is the photo snapshot we
				// are capturing. But render it so that our thing is blit in the appropriate
				// position & size.
				if (m_right)
				{
					// On the right the host is drawn at x 0, and on the left it is shifted right
					// by the normal bar width. OnPaintClientArea blits with the same offset.
					PelrorenPagesManager.RenderViewToMemDC(
						memDC, 
						m_host, 
						0, 
						0, 
						DX, 
						DY);
				}
				else
				{
					PelrorenPagesManager.RenderViewToMemDC(
						memDC, 
						m_host, 
						m_te.BarWidth(AlphaBarTabType.Normal), 
						0, 
						DX, 
						DY);
				}
				m_mode = saveMode;							// restore current mode

				// The DC stays held until AlphaBarBackToNormal releases it. Later presses reuse it
				// instead of taking a new one.
				m_snapShotDC = memDC;						// remember DC with this thing
			}
		}

		public void HostIndexChanged(string newsymbol)
		{
			// if same index do not bother
			if (((AlphaBarElement)m_elements[m_selectedIndex]).Letter != newsymbol)
			{
				// If the symbol matches no element, the selection stays as it is and nothing is
				// repainted.
				for (int i=0;i<m_elements.Count;i++)
				{
					if (((AlphaBarElement)m_elements[i]).Letter == newsymbol)
					{
						m_selectedIndex = i;
						Refresh();
						return;
					}
				}
			}
		}


		private void SetSelectedIndex(int index)
		{
			if (m_selectedIndex != index)
			{
				// Each change restarts the zoom delay, so the bar zooms only after the finger
				// rests on one letter for 15 ticks.
				m_zoomTickCounter = 15;					// delay before zooming
				m_selectedIndex = index;				// the one we are hiliting
				Refresh();								// update selected index
				SayLetter(index);
			}
		}

		public void Next()
		{
			// With one element or fewer there is nothing to step to, so no speech or event is
			// produced.
			if (m_elements!=null && m_elements.Count>1)
			{
				m_selectedIndex++;
				// Stepping past the last element wraps to the first, and Prev wraps the other way.
				if (m_selectedIndex>=m_elements.Count) m_selectedIndex=0;
				Refresh();
				SayLetter(m_selectedIndex);
				FireSelchangedEvent(m_selectedIndex); 
			}
		}

		public void Prev()
		{
			if (m_elements!=null && m_elements.Count>1)
			{
				m_selectedIndex--;
				if (m_selectedIndex<0) m_selectedIndex=(m_elements.Count-1);
				Refresh();
				SayLetter(m_selectedIndex);
				FireSelchangedEvent(m_selectedIndex); 
			}
		}

		private void SayLetter(int index)
		{
			if (SayHintEvent!=null)
			{
				m_hintString.Clear();
				m_hintString.Add(((AlphaBarElement)m_elements[index]).Symbol);
				SayHintEvent(new SayHintArgs(m_hintString, 1, false, SayHintTypes.AlphaBarVertLetter));
			}
		}

		public void FireSelchangedEvent(int index)
		{
			if (NavBarAlphaBarChangedEvent!=null)
			{
				NavAlphaBarChangedEventArgs args = 
					new NavAlphaBarChangedEventArgs((AlphaBarElement)m_elements[index]);
				NavBarAlphaBarChangedEvent(args);
			}
		}

		/// <summary>
		/// Hook the gesture event. A mouse down near the bar activates it, mouse
		/// moves change the selection, and a mouse up starts the return to normal.
		/// </summary>
		/// <param name="type">Gesture type.</param>
		/// <param name="x">X position.</param>
		/// <param name="y">Y position.</param>
		/// <param name="Param1">Additional parameter.</param>
		/// <param name="Param2">Additional parameter.</param>
		/// <param name="MouseAbsX">Absolute mouse X position.</param>
		/// <param name="MouseAbsY">Absolute mouse Y position.</param>
		/// <returns>True if the event was consumed. False otherwise.</returns>
		public override bool OnGestureEvent(GestureTypes type, int x, int y,
			int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			// Adjust for 0-based. If top row should be index==0, if below should be
			// index==1, etc.
			int index = IndexFromYPos(y);

			switch (type)
			{
			case GestureTypes.MOUSEDOWN: 
				// Only concerned with mouse events near the bar on left/right sides of screen
				if ((m_left && x<m_mouseHitWidth)||(m_right && x>(DX-m_mouseHitWidth)))
				{
					TakeSnapShot();						// blit of screen we are hiding under us
					m_mode = AlphaBarTabType.Active;	// big style during this activity
					// The starting selection is kept so AlphaBarBackToNormal can skip the event
					// when the user ends on the same letter.
					m_mouseDownIndex = m_selectedIndex;
					// Setting -1 makes SetSelectedIndex treat even the current letter as a change,
					// so it is spoken and the zoom delay starts.
					m_selectedIndex = -1;				// force change
					SetSelectedIndex(index);
					return true;
				}
				break;
			case GestureTypes.MOUSEMOVE:
				SetSelectedIndex(index);
				return true;
			case GestureTypes.MOUSEUP:
				// Releasing cancels any pending zoom and returns the bar to normal 4 ticks later.
				m_zoomTickCounter = 0;
				m_backToNormalTickCounter = 4;
				return true;
			case GestureTypes.LEFTDRAG:
			case GestureTypes.RIGHTDRAG:
				// Drags are swallowed while the bar is active or zoomed, so they don't reach the
				// host while the user scrubs letters.
				if (m_mode != AlphaBarTabType.Normal) return true;
				return false;
			}
			return false;
		}

		/// <summary>
		/// Draw the client area.
		/// </summary>
		/// <param name="hdc">A device context of the client area.</param>
		/// <param name="ClipRect">A clipping rectangle.</param>
		/// <param name="StartX">The left edge.</param>
		/// <param name="StartY">The top edge.</param>
		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			// if there is a snapshot, blit it
			if (m_snapShotDC!=IntPtr.Zero)
			{
				if (m_left)
				{
					// The x offset matches the one TakeSnapShot used when rendering the host with
					// the bar on the left.
					WinCE.Win32.BitBlt(
						hdc,
						StartX + m_te.BarWidth(AlphaBarTabType.Normal),
						StartY,
						ClipRect.Width,
						ClipRect.Height,
						m_snapShotDC,
						0, 0, 
						WinCE.Win32.ERop.SRCCOPY);
				}
				else
				{
					WinCE.Win32.BitBlt(
						hdc,
						StartX,
						StartY,
						ClipRect.Width,
						ClipRect.Height,
						m_snapShotDC,
						0, 0, 
						WinCE.Win32.ERop.SRCCOPY);
				}
			}

			int IH = m_te.ItemHeight(m_mode);				// height of item in current mode
			if (IH==0) return;								// impossible to render no bar vertical space

			Rectangle vRect = new Rectangle(StartX, StartY, ClipRect.Width, IH);

			int top = m_topIndex;							// we start rendering from this index
			// calc bottom from top
			int bottom = m_topIndex + (this.ClientDY / IH);	// we stop rendering when we hit this index
			if (bottom > m_elements.Count) bottom = m_elements.Count;	// don't overflow

			// if shown on left side
			Rectangle rectLeft;
			if (m_left)
			{
				rectLeft = new Rectangle(StartX, StartY, m_te.BarWidth(AlphaBarTabType.Normal), ClipRect.Height);
				Win32Bitmap.Fill(hdc, m_te.BackNormal, rectLeft);
			}

			// if shown on right side
			Rectangle rectRight;
			if (m_right)
			{
				rectRight = new Rectangle(StartX+DX-m_te.BarWidth(AlphaBarTabType.Normal), StartY, m_te.BarWidth(AlphaBarTabType.Normal), ClipRect.Height);
				Win32Bitmap.Fill(hdc, m_te.BackNormal, rectRight);
			}

			for (int i=top; i<bottom; i++)
			{
				if (m_right)
				{
					// render them right side
					m_te.Render(hdc, vRect, i, (i==m_selectedIndex), false, m_mode);
				}

				if (m_left)
				{
					// render on left side			
					m_te.Render(hdc, vRect, i, (i==m_selectedIndex), true, m_mode);
				}
				
				vRect.Y += IH;								// advance draw to next bar
			}

			if (m_mode!=AlphaBarTabType.Normal)
			{
				string text = ((AlphaBarElement)m_elements[m_selectedIndex]).Letter;

				// The hint box is fetched from the theme on every paint, not only once in the
				// constructor.
				m_hintBox = Theme.ThemeElement((int)RenderTypes.HintBox);	// construct theme element

				Rectangle r = new Rectangle(
					StartX+DX/2-m_hintBox.Width/2,
					StartY+ClientDY/2-m_hintBox.Height/2,
					m_hintBox.Width,
					m_hintBox.Height);

				m_hintBox.Render(text, hdc, r, false, 0, false);
			}
		}

		private void Zoom()
		{
			if (m_mode==AlphaBarTabType.Zoomed) return;
			m_mode=AlphaBarTabType.Zoomed;

			// Calculate m_topIndex. This number is the index of the item at the
			// top of the screen when zoomed. It keeps the alpha bar element of
			// interest at the same screen position it had before zooming.
			int halfDeviceHeightInPixels = m_selectedIndex*m_te.ItemHeight(AlphaBarTabType.Active);
			// Example: selected index 5, active height 30 and zoomed height 60 give 150 pixels, 2
			// items, and m_topIndex 3. The selected item then moves from y 150 to y 120, near its
			// old spot.
			int halfDeviceHeightInItems = halfDeviceHeightInPixels / m_te.ItemHeight(AlphaBarTabType.Zoomed);
			m_topIndex = m_selectedIndex-halfDeviceHeightInItems;
			Refresh();

			// The early return above means the sound plays only on entering zoom, not on every
			// tick.
			PelrorenPagesManager.AddSysWave("alarm3.wav");
		}

		private void AlphaBarBackToNormal()
		{
			m_topIndex = 0;
			m_mode = AlphaBarTabType.Normal;
			Refresh();
			PelrorenPagesManager.ReleaseOffScreenDC(m_snapShotDC);
			m_snapShotDC = IntPtr.Zero;

			// The selection event fires only if the letter differs from the one selected at mouse
			// down.
			if (m_selectedIndex != m_mouseDownIndex)
			{
				FireSelchangedEvent(m_selectedIndex);
			}
		}

		private bool TimesUp(ref int tick)
		{
			// A zero counter means the timer is disarmed. It never fires and is not decremented.
			if (tick==0) 
				return false;

			tick--;
			// This is true exactly once, on the tick the counter reaches zero. A count of 4 fires
			// on the fourth tick.
			if (tick == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Hook the timer to manage zooming effect.
		/// </summary>
		/// <param name="sender">Timer.</param>
		/// <param name="e">Event args.</param>
		private void m_timer_Tick(object sender, System.EventArgs e)
		{
			// Both counters advance on every heartbeat, independently of each other.
			if (TimesUp(ref m_zoomTickCounter)) Zoom();
			if (TimesUp(ref m_backToNormalTickCounter)) AlphaBarBackToNormal();
		}


	} // end class
} // end namespace
