/*
 * Shows a voicemail connecting screen with an exit button that reports
 * ConfirmWindowCloseEvent(false). Each Heartbeat10 tick advances a four-step shake of the
 * answering-machine bitmap. Every fourth tick it also adds a dot to the "Connecting" text, cycling
 * from zero to three dots, and then repaints.
 */
using System;
using System.Drawing;

using JalbeVan;
using WinCE;

namespace TellyPlugin
{
	public class VMConnectingScreen : JalbeVan.View
	{
		public event ConfirmWindowCloseDelegate ConfirmWindowCloseEvent;

		private Rectangle m_rectTB;
		private JalbeVan.Button m_exitButton;
		private PhoneCalls m_phoneCalls;
		/// <summary>
		/// Shake phase 0..3, advanced on each heartbeat tick and used as an offset index when
		/// painting.
		/// </summary>
		private int m_timerCount;
		/// <summary>
		/// Number of dots after "Connecting", 0..3, advanced once per full shake cycle.
		/// </summary>
		private int m_dots;

		public VMConnectingScreen(ViewCreate vc, PhoneCalls phoneCalls) : base(vc)
		{
			m_phoneCalls = phoneCalls;

			ViewCreate vc1 = vc.MakeCopy;
			vc1.Visible = true;
			m_exitButton = new JalbeVan.Button((int)TellyRenderStyles.VMExitButton, vc1);
			m_exitButton.ButtonClickEvent += new ButtonClickDelegate(m_exitButton_ButtonClickEvent);
			AddChildView(m_exitButton);

			PelrorenPagesManager.Heartbeat10.Tick += new EventHandler(Heartbeat10_Tick);

			ConstructorComplete();
		}

		public override void RecalcSizes()
		{		
			SizeView(m_exitButton,(int)TellySizesAndPositions.VMConnectingScreenExitButton);
		}

		public override void OnPaintClientArea(IntPtr hdc,Rectangle ClipRect,int StartX, int StartY)
		{
			Win32Bitmap bmp;
			
			bmp=BitmapCache.GetBitmap((int)TellyBitmaps.VoiceMail);

			if (bmp!=null)
				bmp.BitBlt(hdc,StartX,StartY);
			else
				Win32Bitmap.Fill(hdc,Color.Black,StartX,StartY,ClipRect.Width,ClipRect.Height);

			int offxDots=0;
			int offyDots=0;
			// Phases move the bitmap around a 2-pixel square: (0,0), (-2,0), (-2,-2), (0,-2).
			switch (m_timerCount)
			{
				case 0:
					offxDots=0;
					offyDots=0;
					break;

				case 1:
					offxDots=-2;
					offyDots=0;
					break;
				
				case 2:
					offxDots=-2;
					offyDots=-2;
					break;

				case 3:
					offxDots=0;
					offyDots=-2;
					break;
			}

			bmp=BitmapCache.GetBitmap((int)TellyBitmaps.AnsweringMachine);

			if (bmp!=null)
				bmp.BitBlt(hdc,StartX+offxDots					+
					PointCache.GetPoint((int)TellySizesAndPositions.VMConnectingScreenShakingBitmap).X,
					StartY+offyDots+
					PointCache.GetPoint((int)TellySizesAndPositions.VMConnectingScreenShakingBitmap).Y);

			WinCE.Gdi gdi=WinCE.Gdi.FromHdc(hdc);
			try
			{
				// Text style comes from this view's own RenderType theme element.
				JalbeVan.ThemeElement
					 textInfo=Theme.ThemeElement(RenderType);
				gdi.TextColor=
					textInfo.ForeNormal;
				gdi.Font=
					textInfo.FontNormal;
				string msg="Connecting";
				// E.g. with m_dots at 2 the drawn text is "Connecting..".
				for (int i=0;i<m_dots;i++)
					msg+=".";

				gdi.ExtTextOut(StartX+
					PointCache.GetPoint ((int)TellySizesAndPositions.VMConnectingScreenConnectingText).X,
					StartY+
					PointCache.GetPoint ((int)TellySizesAndPositions.VMConnectingScreenConnectingText).Y,msg);
			}
			finally
			{
				if (gdi!=null)
					gdi.Dispose();
			}
		}

		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if (ConfirmWindowCloseEvent!=null)
				ConfirmWindowCloseEvent(false);
		}

		/// <summary>
		/// Trace: ticks take the phase 0→1→2→3; the next tick wraps it to 0 and bumps the dots, and
		/// dots past 3 wrap to 0. It repaints on every tick, visible or not.
		/// </summary>
		private void Heartbeat10_Tick(object sender, System.EventArgs e)
		{
			m_timerCount++;
			if (m_timerCount>3)
			{
				m_timerCount=0;
				m_dots++;
				if (m_dots>3)
					m_dots=0;
			}
			Refresh();
		}
	}
}
