/*
 * Shows an incoming call with two buttons, Answer and Ignore, over a looping animation. Both
 * buttons and the F3 key raise RingingScreenActionEvent with the chosen RingingActions value, and
 * the owner handles the call from there. A shared heartbeat timer moves the animation one frame
 * per tick while the screen is visible. The animation bitmaps are cached when the screen is shown
 * and uncached when it is hidden. The caller must assign PotentialCall before the screen paints.
 */
using System;
using System.Drawing;
using JalbeVan;
using WinCE;

namespace TellyPlugin
{
	/// <summary>
	/// The Calling Screen.
	/// </summary>
	public class RingingScreen : View
	{
		#region Enums
		#endregion

		#region Members
		Rectangle					m_rectTB;
		PhoneCalls					m_phoneCalls;
		/// <summary>
		/// The current animation frame, from 1 to the theme's NumberOfRingingPages. It starts at 1
		/// and is advanced by Heartbeat10_Tick.
		/// </summary>
		int							m_screenNum = 1;
		PotentialCall				m_incomingCall;
		#endregion

		#region Events
		public event RingingScreenActionDelegate RingingScreenActionEvent;
		#endregion

		#region Child Controls
		Button						m_AnswerButton;
		Button						m_IgnoreButton;
		#endregion

		public RingingScreen(ViewCreate vc, PhoneCalls phoneCalls) : base(vc)
		{
			m_phoneCalls = phoneCalls;

			// The child buttons are built from a separate ViewCreate whose Visible flag is set to
			// true.
			ViewCreate vc1 = vc.MakeCopy;
			vc1.Visible = true;

			// This button takes a tap-type ID as well as a render style. The ID is the value
			// passed back to the click handler.
			m_AnswerButton = new Button((int)TellyTapTypes.AnswerButton, (int)TellyRenderStyles.AnswerButton, vc1);
			m_AnswerButton.ButtonClickEvent += new ButtonClickDelegate(m_AnswerButton_ButtonClickEvent);
			AddChildView(m_AnswerButton);

			m_IgnoreButton = new Button((int)TellyTapTypes.IgnoreButton, (int)TellyRenderStyles.IgnoreButton, vc1);
			m_IgnoreButton.ButtonClickEvent += new ButtonClickDelegate(m_IgnoreButton_ButtonClickEvent);
			AddChildView(m_IgnoreButton);

			// The handler runs on every heartbeat tick, even when the screen is hidden. It checks
			// Visible itself.
			PelrorenPagesManager.Heartbeat10.Tick += new EventHandler(Heartbeat10_Tick);

			ConstructorComplete();
			// The buttons are sized once, here after ConstructorComplete, because RecalcSizes on
			// this screen does nothing.
			SizeView(m_AnswerButton, (int)TellySizesAndPositions.RingingScreenAnswerButton);
			SizeView(m_IgnoreButton, (int)TellySizesAndPositions.RingingScreenIgnoreButton);
		}

		#region Properties
		public PotentialCall PotentialCall
		{
			get{return m_incomingCall;}
			// This call is read directly by OnPaintClientArea, so it must be set before the first
			// paint.
			set{m_incomingCall = value;}
		}
		#endregion

		#region Member Functions
		#region Overrides of View
		/// <summary>
		/// Recalcs all the child view windows.
		/// </summary>
		override public void RecalcSizes()
		{

		}

		/// <summary>
		/// Our mouse button functions all just return true - this means that
		/// they have been handled.  If they are not handled then TapTap thinks
		/// it has to pass the event onto the telephone window itself.  This
		/// just messes things up, because all of the events are really
		/// just going to the control and not the main window.
		/// </summary>
		override public bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			switch (type)
			{
				default:
					return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
				case GestureTypes.MOUSEDOWN:
				case GestureTypes.MOUSEMOVE:
				case GestureTypes.MOUSEUP:
					// Mouse events are swallowed, as the summary above explains.
					return true;

				case GestureTypes.KEYDOWN:
					// Only F3 acts, and it answers the call. Every other key is still reported as
					// handled, so no key reaches the base view.
					if(Param1 == (int)Win32.VK.F3)
					{
						this.FireRingActionEvent(RingingActions.Answer);
					}
					return true;
			}
			
		}
		
		public override void OnLosingVisibility()
		{
			int numberOfRingingPages = ((DefaultTellyTheme)this.Theme).NumberOfRingingPages;	
			// Animation frames use bitmap IDs 400 + page. For example, with three pages the IDs
			// are 401, 402 and 403. This loop frees the same IDs that OnGettingVisibility caches.
			for(int page = 1;page <= numberOfRingingPages;page++)	
			{
				Win32Bitmap bm = BitmapCache.GetBitmap(400 + page);
				if(bm != null)
					bm.UnCache();
			}
		}

		public override void OnGettingVisibility()
		{
			int numberOfRingingPages = ((DefaultTellyTheme)this.Theme).NumberOfRingingPages;	
			for(int page = 1;page <= numberOfRingingPages;page++)	
			{
				Win32Bitmap bm = BitmapCache.GetBitmap(400 + page);
				if(bm != null)
					bm.Cache();
			}
		}

		/// <summary>
		/// Handles painting the client area.
		/// </summary>
		override public void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			// The screen paints in layers: the full background, then the current animation frame,
			// then the caller's text. A missing background falls back to a black fill of the clip
			// area.
			Win32Bitmap b = BitmapCache.GetBitmap((int)TellyBitmaps.Ringing);
			if (b != null)
			{
				b.BitBlt(hdc, StartX, StartY);
			} 
			else
			{
				Win32Bitmap.Fill(hdc, Color.Black, StartX, StartY, ClipRect.Width, ClipRect.Height);
			}

			// Picks the frame for m_screenNum, with the same 400 + page numbering used for
			// caching. If the bitmap is missing, that frame is simply skipped.
			b = BitmapCache.GetBitmap(400 + m_screenNum);
			
			if(b != null)
			{
				b.BitBlt(hdc, StartX + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenAnimationPosition).X, 
					StartY + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenAnimationPosition).Y);
			}

			using (Gdi gdi = WinCE.Gdi.FromHdc(hdc))
			{
				gdi.TextColor = CachedColors.GetColor((int)TellyFonts.RingingText);
				gdi.Font = CachedFonts.GetFont((int)TellyFonts.RingingText);
				Win32.RECT r = new WinCE.Win32.RECT(StartX + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenPrompt).X,
					StartY + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenPrompt).Y,
					SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenPrompt).Width,
					SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenPrompt).Height);

				// The same RECT is reused for each text field, taking each field's cached point
				// and size.
				r.X = StartX + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenName).X;
				r.Y = StartY + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenName).Y;
				r.Width = SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenName).Width;
				r.Height = SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenName).Height;
				// The name is centered both ways in its box. The number below is centered only
				// horizontally.
				gdi.DrawText(m_incomingCall.Name, r, Win32.DT.CENTER|Win32.DT.VCENTER);


				r.X = StartX + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenNumber).X;
				r.Y = StartY + PointCache.GetPoint((int)TellySizesAndPositions.RingingScreenNumber).Y;
				r.Width = SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenNumber).Width;
				r.Height = SizeCache.GetSize((int)TellySizesAndPositions.RingingScreenNumber).Height;
				gdi.DrawText(m_incomingCall.Phone, r, Win32.DT.CENTER);
			}
		}
		#endregion

		#region Event Handlers
		private void Heartbeat10_Tick(object sender, System.EventArgs e)
		{
			// This is a security precaution right here.  If for some reason it
			// gets through the call screens or some other window that's screwed up,
			// we'll just do nothing.  This should never happen
			if(this.Visible)
			{
				// The frame wraps after the last page. For example, with 3 pages the sequence is
				// 1, 2, 3, 1, and each step repaints the screen.
				m_screenNum++;
				if(m_screenNum > ((DefaultTellyTheme)this.Theme).NumberOfRingingPages)
				{
					m_screenNum = 1;
				}
				Refresh();
			}
		}


		/// <summary>
		/// This is public so the key handler and both buttons share one path. It does nothing if no
		/// one has subscribed.
		/// </summary>
		public void FireRingActionEvent(RingingActions action)
		{
			if(RingingScreenActionEvent != null)
				RingingScreenActionEvent(action);
		}
		#endregion

		private void m_AnswerButton_ButtonClickEvent(int ID)
		{
			FireRingActionEvent(RingingActions.Answer);
		}

		private void m_IgnoreButton_ButtonClickEvent(int ID)
		{
			FireRingActionEvent(RingingActions.Ignore);
		}
		#endregion
	}
}
