/*
 * Shows the top-level voice-mail menu as a vertical stack of buttons, one for each command the
 * VMDriver defines, plus an exit button. A click sends that command's tone string into the call
 * through PhoneCalls. It then raises an event telling the owner which screen to show next: listen
 * mode for Listen, manual mode for Record, Greetings and Personal Options, or a close request for
 * exit. RecalcSizes lays the buttons out top to bottom in the order BuildButtons added them.
 */
using System;
using System.Drawing;
using System.Collections;
using JalbeVan;

namespace TellyPlugin
{
	/// <summary>
	/// The voice mail main menu.
	/// </summary>
	public class VMMainMenuScreen : View
	{
		#region Members
		Rectangle					m_rectTB;
		ArrayList					m_buttons;
		VMDriver					m_voiceMailDriver;
		PhoneCalls					m_phoneCalls;
		#endregion

		#region Events
		public event VMSetToManualModeDelegate VMSetToManualModeEvent;
		public event VMSetToListenModeDelegate VMSetToListenModeEvent;
		public event ConfirmWindowCloseDelegate ConfirmWindowCloseEvent;
		#endregion

		#region Child Controls
		#endregion

		public VMMainMenuScreen(ViewCreate vc, VMDriver driver, PhoneCalls phoneCalls) : base(vc)
		{
			m_voiceMailDriver = driver;
			m_phoneCalls = phoneCalls;
			m_buttons = new ArrayList();

			ViewCreate vc1 = vc.MakeCopy;
			vc1.Visible = true;
			BuildButtons(vc1);

			ConstructorComplete();
		}

		#region Member Functions

		/// <summary>
		/// Adds the main buttons to the stuff we look at.
		/// </summary>
		void AddButton(ViewCreate vc, string command, int renderType)
		{	
			// Commands the driver leaves null get no button. Because the layout stacks only the
			// buttons that exist, leaving one out leaves no gap.
			if (command == null)
				return;
			Button b = new Button(renderType, vc);
			b.ButtonClickEvent	+= new ButtonClickDelegate(OnButtonClickEvent);
			m_buttons.Add(b);
			AddChildView(b);
		}

		/// <summary>
		/// Builds up all of the buttons.
		/// </summary>
		void BuildButtons(ViewCreate vc)
		{
			AddButton(vc, m_voiceMailDriver.Listen,			(int)TellyRenderStyles.VMListenButton);
			AddButton(vc, m_voiceMailDriver.Record,			(int)TellyRenderStyles.VMRecordButton);
			AddButton(vc, m_voiceMailDriver.Greetings,		(int)TellyRenderStyles.VMGreetingsButton);
			AddButton(vc, m_voiceMailDriver.PersonalOptions,(int)TellyRenderStyles.VMPersonalOptionsButton);
			// Any non-null string makes AddButton create the exit button. The exit case never
			// sends this string as tones.
			AddButton(vc, "Tom loves Ann!",					(int)TellyRenderStyles.VMBigExitButton);
			RecalcSizes();

		}
		#region Overrides of View
		/// <summary>
		/// Recalcs all the child view windows.
		/// </summary>
		override public void RecalcSizes()
		{
			// The layout starts from the cached VMMainMenu rectangle on every call, so repeated
			// recalculations do not drift downward.
			m_rectTB.X		= PointCache.GetPoint((int)TellySizesAndPositions.VMMainMenu).X;
			m_rectTB.Y		= PointCache.GetPoint((int)TellySizesAndPositions.VMMainMenu).Y;
			m_rectTB.Width	= SizeCache.GetSize((int)TellySizesAndPositions.VMMainMenu).Width;
			m_rectTB.Height	= SizeCache.GetSize((int)TellySizesAndPositions.VMMainMenu).Height;

			int count = m_buttons.Count;
			for (int index = 0;index < count;index++)
			{
				Button mmb = (Button)m_buttons[index];
				mmb.Size = m_rectTB;
				// Each button moves down by the button-height-with-spacing value. For example,
				// with a start Y of 50 and a step of 40, the buttons sit at 50, 90 and 130.
				m_rectTB.Y += SizeCache.GetSize((int)TellySizesAndPositions.VMMainMenuButtonHeightWithWhiteSpace).Height;
			}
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
		/// <summary>
		/// A button has been pressed.  Distribute that onto the
		/// proper screens.
		/// </summary>
		/// <param name="ID">The ID of the button that was pressed.</param>
		private void OnButtonClickEvent(int ID)
		{
			// The cast assumes each button's ID matches a TellyTapTypes value. Any ID not listed
			// is ignored.
			TellyTapTypes tellyTapType = (TellyTapTypes)ID;
			switch (tellyTapType)
			{
				default:
					break;
				case TellyTapTypes.VMListenButton:
				{
					// Listen sends its tones and then hands control to the listen screen through
					// VMSetToListenModeEvent.
					m_phoneCalls.GenerateDigitTones(m_voiceMailDriver.Listen, false);
					SetToListenMode();
					break;
				}
				case TellyTapTypes.VMRecordButton:
				{
					m_phoneCalls.GenerateDigitTones(m_voiceMailDriver.Record, false);
					SetToManualMode();
					break;
				}
				case TellyTapTypes.VMGreetingsButton:
				{
					m_phoneCalls.GenerateDigitTones(m_voiceMailDriver.Greetings, false);
					SetToManualMode();
					break;
				}
				case TellyTapTypes.VMPersonalOptionsButton:
				{
					m_phoneCalls.GenerateDigitTones(m_voiceMailDriver.PersonalOptions, false);
					SetToManualMode();
					break;
				}
				case TellyTapTypes.VMBigExitButton:
				{
					if(ConfirmWindowCloseEvent != null)
						ConfirmWindowCloseEvent(false);
					break;
				}
			}
		}
		#endregion

		void SetToManualMode()
		{
			if(VMSetToManualModeEvent != null)
				VMSetToManualModeEvent();
		}

		void SetToListenMode()
		{
			if(VMSetToListenModeEvent != null)
				VMSetToListenModeEvent();
		}
		#endregion
	}
}
