/*
 * Lets the user type voice-mail digits directly on a keypad. Each key press is sent into the call
 * as a digit tone through PhoneCalls. The exit button only asks the owner to close the window.
 */
using System;
using System.Drawing;
using JalbeVan;

namespace TellyPlugin
{
	/// <summary>
	/// The voice mail manual entry screen.
	/// </summary>
	public class VMManualScreen : View
	{
		#region Members
		Rectangle					m_rectTB;
		PhoneCalls					m_phoneCalls;
		VMDriver					m_voiceMailDriver;
		#endregion

		#region Events
		public event ConfirmWindowCloseDelegate ConfirmWindowCloseEvent;
		#endregion

		#region Child Controls
		JalbeVan.Button			m_exitButton;
		KeyPad						m_keyPad;
		#endregion

		public VMManualScreen(ViewCreate vc, VMDriver driver, PhoneCalls phoneCalls) : base(vc)
		{
			m_voiceMailDriver = driver;
			m_phoneCalls = phoneCalls;

			ViewCreate vc1 = vc.MakeCopy;
			vc1.Visible = true;

			m_exitButton = new JalbeVan.Button((int)TellyRenderStyles.VMExitButton, vc1);
			m_exitButton.ButtonClickEvent += new ButtonClickDelegate(m_exitButton_ButtonClickEvent);
			AddChildView(m_exitButton);

			m_keyPad = new KeyPad(vc1, phoneCalls);
			m_keyPad.KeyPadEvent += new KeyPadEventDelegate(m_keyPad_KeyPadEvent);
			AddChildView(m_keyPad);

			ConstructorComplete();
		}

		#region Member Functions
		#region Overrides of View
		/// <summary>
		/// Recalcs all the child view windows.
		/// </summary>
		override public void RecalcSizes()
		{
			// The keypad uses its own default size and is placed against the right edge at X = DX
			// - DefaultWidth. For example, a DX of 240 with a keypad 180 wide gives X = 60. The
			// vertical position comes from the cached VMManualScreenKeyPad point.
			m_rectTB.X		= DX - m_keyPad.DefaultWidth;
			m_rectTB.Width	= m_keyPad.DefaultWidth;
			m_rectTB.Y		= PointCache.GetPoint((int)TellySizesAndPositions.VMManualScreenKeyPad).Y;
			m_rectTB.Height = m_keyPad.DefaultHeight;
			m_keyPad.Size = m_rectTB;
		}

		/// <summary>
		/// Handles painting the client area.
		/// </summary>
		override public void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			Win32Bitmap b = BitmapCache.GetBitmap((int)TellyBitmaps.VoiceMail);
			if (b != null)
			{
				b.BitBlt(hdc, StartX, StartY);
			} 
			else
			{
				Win32Bitmap.Fill(hdc, Color.Black, StartX, StartY, ClipRect.Width, ClipRect.Height);
			}
		}
		
		#endregion
		#region Event Handlers
		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if(ConfirmWindowCloseEvent != null)
				ConfirmWindowCloseEvent(false);
		}
		private void m_keyPad_KeyPadEvent(KeyPadArgs kpa)
		{
			// Each key press sends exactly one digit, converted to a string, with true as the
			// second argument.
			m_phoneCalls.GenerateDigitTones(Convert.ToString(kpa.Digit), true);
		}
		#endregion
		#endregion
	}
}
