/*
 * Shows a lock screen over a keypad cut down to three buttons, painting the date, time, exit hint
 * and version over a background bitmap or the theme background. The screen locks when it becomes
 * visible. Typing 1, 2, 3 in a row unlocks it and raises GoToSettingsScreenEvent, which goes to
 * call history when the missed-call icon is showing. The 1-tick heartbeat repaints the screen
 * while it is locked so the clock stays current, and the 10-tick heartbeat blinks a missed-call
 * icon.
 */
using System;
using JalbeVan;
using System.Drawing;
using HacksAndHelpers;
using System.Windows.Forms;
using WinCE;
using View = JalbeVan.View;


namespace TellyPlugin
{


	public class KeyGaurdScreen : View
	{
		KeyPad					m_keypad;
		bool					m_locked;
        /// <summary>
        /// Whether the missed-call icon is drawn; Heartbeat10_Tick toggles it.
        /// </summary>
        bool m_showMissedCall;
        /// <summary>
        /// Counts down the missed-call blink cycle. It starts at 0, so the first tick starts a new
        /// cycle.
        /// </summary>
        int m_missedCallTick;
        /// <summary>
        /// Last digit matched in the 1-2-3 unlock sequence; a space means nothing has matched yet.
        /// </summary>
        private char m_lastchar = ' ';
		public event GoToSettingsScreenDelegate GoToSettingsScreenEvent;

		public KeyGaurdScreen(ViewCreate vc, PhoneCalls pc) : base(vc)
		{
			ViewCreate vc2			= vc.MakeCopy;
			vc2.Visible				= true;


			m_keypad				= new KeyPad(vc2, pc);
			m_keypad.KeyPadEvent	+= new KeyPadEventDelegate(m_keypad_KeyPadEvent);
			m_keypad.ShowFirstThreeButtonsOnly = true;
			AddChildView(m_keypad);

			PelrorenPagesManager.Heartbeat1.Tick +=new EventHandler(Heartbeat1_Tick);
			PelrorenPagesManager.Heartbeat10.Tick += new EventHandler(Heartbeat10_Tick);
			m_locked				= false;
			ConstructorComplete();
		}




		public override void RecalcSizes()
		{
			m_keypad.Size = new Rectangle(	JalbeVan.PointCache.GetPoint((int)TellySizesAndPositions.ManualKeypadScreenKeyPad).X,
											JalbeVan.PointCache.GetPoint((int)TellySizesAndPositions.ManualKeypadScreenKeyPad).Y, m_keypad.DefaultWidth, m_keypad.DefaultHeight);
		}


		public override void OnLosingVisibility()
		{
			Win32Bitmap bm = BitmapCache.GetBitmap((int)TellyBitmaps.KeyguardBackground);
			if(bm != null)
				bm.UnCache();
			m_locked = false;
		}

		public override void OnGettingVisibility()
		{
			Win32Bitmap bm = BitmapCache.GetBitmap((int)TellyBitmaps.KeyguardBackground);
			if(bm != null)
				bm.Cache();
			m_locked = true;
		}

		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			Win32Bitmap bm;

			bm = BitmapCache.GetBitmap((int)TellyBitmaps.KeyguardBackground);
			if(bm != null && bm.Width > 0)
				bm.StretchBlt(hdc, StartX, StartY, 0, 0, DX, DY, bm.Width, bm.Height);
			else
				Theme.ThemeElement((int)ITheme.ThemeIndex.ThemeIndexBackground).Background.TileBlt(hdc, StartX, StartY, ClipRect.Width, ClipRect.Height);


			// The current time's string is split on spaces, and its first two parts are drawn as
			// the date and the time, so the format must hold them in that order.
			string str	= Convert.ToString(System.DateTime.Now);
			string[] t	= str.Split(new char[]{' '});


            if (m_showMissedCall)
            {
                 bm = BitmapCache.GetBitmap((int)TellyBitmaps.MissedCallIcon);
                 if (bm != null)
                     bm.BitBlt(hdc, StartX + PointCache.GetPoint((int)TellySizesAndPositions.MissedCallIcon).X, StartY + PointCache.GetPoint((int)TellySizesAndPositions.MissedCallIcon).Y);
            }


			using (Gdi g = Gdi.FromHdc(hdc))
			{
				g.Font		= CachedFonts.GetFont((int)TellyFonts.KeygaurdText);
				g.TextColor = CachedColors.GetColor((int)TellyFonts.KeygaurdText);
				WinCE.Win32.RECT rect = new WinCE.Win32.RECT(StartX + PointCache.GetPoint((int)TellySizesAndPositions.KeyGaurdDate).X, StartY + PointCache.GetPoint((int)TellySizesAndPositions.KeyGaurdDate).Y, 240, 40);
				g.DrawText(Convert.ToString(t[0]), rect, WinCE.Win32.DT.VCENTER);

				rect = new WinCE.Win32.RECT(StartX + PointCache.GetPoint((int)TellySizesAndPositions.KeyGaurdTime).X, StartY + PointCache.GetPoint((int)TellySizesAndPositions.KeyGaurdTime).Y, 240, 40);
				g.DrawText(Convert.ToString(t[1]), rect, WinCE.Win32.DT.VCENTER);
			
				rect = new WinCE.Win32.RECT(StartX + PointCache.GetPoint((int)TellySizesAndPositions.KeyGaurdText).X, StartY + PointCache.GetPoint((int)TellySizesAndPositions.KeyGaurdText).Y, 240, 40);
				g.Font		= CachedFonts.GetFont((int)TellyFonts.Keyguard123ToExit);
				g.TextColor = CachedColors.GetColor((int)TellyFonts.Keyguard123ToExit);
				g.DrawText(PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings._123_to_exit), rect, WinCE.Win32.DT.VCENTER);
				// The version line is drawn 15 pixels below the exit hint, in a rectangle of the
				// same size.
				rect.Y = rect.Y + 15;
				g.DrawText(PelrorenPagesManager.DefaultLangaugePostLoadedString((int)TellyStrings.Version) + " " + TellyApp.Version, rect, WinCE.Win32.DT.VCENTER);
			}
		}

        public bool Locked
        {
            get { return m_locked; }
            set { m_locked = value; }
        }

		private void m_keypad_KeyPadEvent(KeyPadArgs kpa)
		{
			// Each step accepts only the next digit of 1, 2, 3, and any other key, a repeat of the
			// current digit included, returns to the start. Example: 1, 1, 2, 3 does not unlock,
			// because the second 1 resets the sequence and the 2 is then ignored.
			switch(m_lastchar)
			{
				case ' ':
					if(kpa.Digit == '1')
						m_lastchar = kpa.Digit;
					else
						m_lastchar = ' ';
					break;
				case '1':
					if(kpa.Digit == '2')
						m_lastchar = kpa.Digit;
					else
						m_lastchar = ' ';
					break;
				case '2':
					// Reset before the check, so after an unlock or a wrong third key the next
					// attempt starts fresh.
					m_lastchar = ' ';
					if(kpa.Digit == '3')
					{
						m_locked = false;
						if (GoToSettingsScreenEvent != null)
						{
                            if (HacksAndHelpers.Helpers.MissedCallIconVisible())
                                GoToSettingsScreenEvent(new GoToSettingsScreenArgs(SettingsScreenMode.ExitSettingsAndGoToCallHistory));
                            else
							    GoToSettingsScreenEvent(new GoToSettingsScreenArgs(SettingsScreenMode.ExitSettings));
						}
					}
					break;
			}
		}

		private void Heartbeat1_Tick(object sender, EventArgs e)
		{
			if(m_locked)
				Refresh();
		}

        void Heartbeat10_Tick(object sender, EventArgs e)
        {
            bool oldshow = m_showMissedCall;
            // At -1 the counter resets to 10, and the icon shows if MissedCallIconVisible reports
            // true; at 3 it hides. The icon is therefore shown for 7 ticks and hidden for 4 of
            // every 11.
            m_missedCallTick--;

            if (m_missedCallTick < 0)
            {
                m_missedCallTick = 10;
                if (HacksAndHelpers.Helpers.MissedCallIconVisible())
                    m_showMissedCall = true;
            }

            if (m_missedCallTick == 3)
                m_showMissedCall = false;

            // Repaints only when the state changed and the screen is visible.
            if (oldshow != m_showMissedCall)
                if (Visible == true)
                    Refresh();
        }

	}
}
