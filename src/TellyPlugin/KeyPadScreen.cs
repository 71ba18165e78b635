/*
 * A dial screen that collects digits from a keypad, draws the formatted number, and offers
 * backspace, clear and talk buttons. The number is saved to PhoneCalls.LastPhoneNumberInUse when
 * the screen hides and reloaded when it shows. The first keypad, backspace or clear press after
 * showing wipes the reloaded number before acting. Talk, including the F3 key, raises
 * MakeACallEvent with an empty name and the current number.
 */
using System;
using JalbeVan;
using System.Drawing;

namespace TellyPlugin
{
	public class KeyPadScreen : View
	{
		PhoneCalls					m_phoneCalls;
		KeyPad						m_keypad;
		string						m_number;
		bool						m_keyPadOnLeft;

		Button						m_backspace;
		Button						m_clear;
		Button						m_talk;
		/// <summary>
		/// True from the moment the screen shows until the first edit; CheckForFirstKeyStroke
		/// clears both this flag and the number.
		/// </summary>
		bool						m_justBecameVisible;

		public event MakeACallDelegate MakeACallEvent;

		public KeyPadScreen(ViewCreate vc, PhoneCalls pc) : base(vc)
		{
			m_phoneCalls		= pc;
			m_number			= "";
			m_keyPadOnLeft		= true;
			m_justBecameVisible = false;


			ViewCreate vc2		= vc.MakeCopy;
			vc2.Visible			= true;


			m_keypad			= new KeyPad(vc2, pc);
			m_keypad.KeyPadEvent+= new KeyPadEventDelegate(m_keypad_KeyPadEvent);
			AddChildView(m_keypad);


			m_backspace			= new Button((int)TellyRenderStyles.KeyPadScreenBackSpaceButton, vc2);
			m_backspace.ButtonClickEvent += new ButtonClickDelegate(m_backspace_ButtonClickEvent);
			AddChildView(m_backspace);
			m_clear				= new Button((int)TellyRenderStyles.KeyPadScreenClearButton, vc2);
			m_clear.ButtonClickEvent += new ButtonClickDelegate(m_clear_ButtonClickEvent);
			AddChildView(m_clear);
			m_talk				= new Button((int)TellyRenderStyles.KeyPadScreenTalkButton, vc2);
			m_talk.ButtonClickEvent += new ButtonClickDelegate(m_talk_ButtonClickEvent);
			AddChildView(m_talk);
			ConstructorComplete();
		}

		public bool keypadOnLeft
		{
			set
			{
				m_keyPadOnLeft = value;
				// Lays the screen out again and repaints so the side change shows at once.
				RecalcSizes();
				Refresh();
			}
			get
			{
				return m_keyPadOnLeft;
			}
		}

		public override void RecalcSizes()
		{
			int x = JalbeVan.PointCache.GetPoint((int)TellySizesAndPositions.ManualKeypadScreenKeyPad).X;
			int y = JalbeVan.PointCache.GetPoint((int)TellySizesAndPositions.ManualKeypadScreenKeyPad).Y;
			// The left and right layouts use separate position entries for the three buttons. On
			// the right, the keypad is placed in from the right edge by the same offset used on
			// the left.
			if(m_keyPadOnLeft == true)
			{
				m_keypad.Size = new Rectangle(y,x, m_keypad.DefaultWidth, m_keypad.DefaultHeight);
				SizeView(m_talk,(int)TellySizesAndPositions.ManualKeypadScreenKeyPadDialL);
				SizeView(m_backspace,(int)TellySizesAndPositions.ManualKeypadScreenKeyPadBackSpaceL);
				SizeView(m_clear, (int)TellySizesAndPositions.ManualKeypadScreenKeyPadClearL);
			}
			else
			{
				m_keypad.Size = new Rectangle(DX - m_keypad.DefaultWidth - y,x, m_keypad.DefaultWidth, m_keypad.DefaultHeight);
				SizeView(m_talk,(int)TellySizesAndPositions.ManualKeypadScreenKeyPadDialR);
				SizeView(m_backspace,(int)TellySizesAndPositions.ManualKeypadScreenKeyPadBackSpaceR);
				SizeView(m_clear, (int)TellySizesAndPositions.ManualKeypadScreenKeyPadClearR);
			}
		}

		public override void OnLosingVisibility()
		{
			Win32Bitmap bm = BitmapCache.GetBitmap((int)TellyBitmaps.KeypadBackground);
			if(bm != null)
				bm.UnCache();
			// Saves the typed number so it is still there after the screen has been hidden.
			m_phoneCalls.LastPhoneNumberInUse = m_number;
		}

		public override void OnGettingVisibility()
		{
			Win32Bitmap bm			= BitmapCache.GetBitmap((int)TellyBitmaps.KeypadBackground);
			m_number				= m_phoneCalls.LastPhoneNumberInUse;
			m_justBecameVisible		= true;

			if(bm != null)
				bm.Cache();

		}

		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			Win32Bitmap bm = BitmapCache.GetBitmap((int)TellyBitmaps.KeypadBackground);
			if(bm != null && bm.Width > 0)
				bm.BitBlt(hdc, StartX, StartY);
			else
				Theme.ThemeElement((int)ITheme.ThemeIndex.ThemeIndexBackground).Background.TileBlt(hdc, StartX, StartY, ClipRect.Width, ClipRect.Height);


			string number = SinglePhoneCall.FormatPhoneNumber(m_number);
			using (WinCE.Gdi g = WinCE.Gdi.FromHdc(hdc))
			{
				g.Font		= (WinCE.FontGdi)WinCE.FontCache.CreateFont("Tahoma", 16, System.Drawing.FontStyle.Bold);
				g.TextColor	= System.Drawing.Color.Black;
				g.ExtTextOut(5 + StartX, 5 + StartY, number);
			}
		}

		public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			// Every key-down is consumed; only F3 acts, and it does so by pressing the talk
			// button.
			switch(type)
			{
				case GestureTypes.KEYDOWN:
					if(Param1 == (int)WinCE.Win32.VK.F3)
						m_talk_ButtonClickEvent((int)TellyRenderStyles.KeyPadScreenTalkButton);
					return true;
			}
			return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}


		private void CheckForFirstKeyStroke()
		{
			// Example: if the screen shows with 123 reloaded, pressing 7 gives 7, not 1237.
			// Backspace as the first press empties the number rather than leaving 12.
			if(m_justBecameVisible == true)
			{
				m_number = "";
				m_justBecameVisible	= false;
				Refresh();
			}
		}


		private void m_keypad_KeyPadEvent(KeyPadArgs kpa)
		{
			CheckForFirstKeyStroke();
			m_number += Convert.ToString(kpa.Digit);
			// Each digit also plays its tone through PhoneCalls.
			m_phoneCalls.GenerateDigitTones(Convert.ToString(kpa.Digit),true);
			Refresh();
		}

		private void m_backspace_ButtonClickEvent(int ID)
		{
			CheckForFirstKeyStroke();
			// Backspace on an empty number does nothing and skips the repaint.
			if(m_number.Length > 0)
			{
				m_number = m_number.Remove(m_number.Length - 1, 1);
				Refresh();
			}
		}

		private void m_clear_ButtonClickEvent(int ID)
		{
			CheckForFirstKeyStroke();
			m_number = "";
			Refresh();
		}

		private void m_talk_ButtonClickEvent(int ID)
		{
			// Does not call CheckForFirstKeyStroke, so a reloaded number can be dialed unchanged.
			if(MakeACallEvent != null)
				MakeACallEvent(new MakeACallArgs("", m_number));
		}


	}
}
