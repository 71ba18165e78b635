/*
 * Controls voice-mail playback by sending the tone string that the VMDriver supplies for each
 * action into the active call through PhoneCalls. Each playback button is created only when the
 * driver defines its command. Every click goes to OnButtonClickEvent, which maps the button's ID
 * to a driver string. Reply and call-sender also raise mode-change events so the owner can switch
 * screens. When the driver defines Pause, a pause button and a resume button share one slot and
 * are swapped in and out of the child list, so only one is shown at a time.
 */
using System;
using System.Drawing;
using System.Collections;
using JalbeVan;

namespace TellyPlugin
{
	/// <summary>
	/// The voice mail message listening screen.
	/// </summary>
	public class VMListenScreen : View
	{
		#region Members

		Rectangle	m_rectTB;
		PhoneCalls	m_phoneCalls;
		VMDriver	m_voiceMailDriver;
		#endregion

		#region Events
		public event ConfirmWindowCloseDelegate ConfirmWindowCloseEvent;
		public event VMSetToManualModeDelegate	VMSetToManualModeEvent;
		public event VMSetConnectingCallModeDelegate	VMSetConnectingCallModeEvent;
		#endregion

		#region Child Controls
		/// <summary>
		/// Holds the buttons created by AddButton, in order. The exit, play and pause buttons are
		/// not in this list.
		/// </summary>
		ArrayList					m_buttons;
		Button						m_exitButton;
		Button						m_playButton;
		Button						m_buttonStartOver;
		Button						m_buttonMoveBackwardsInMessage;
		Button						m_buttonMoveForwardInMessage;
		Button						m_buttonSkipMessage;
		Button						m_buttonSaveMessage;
		Button						m_buttonDeleteMessage;
		Button						m_buttonCallSender;
		Button						m_buttonReplyToMessage;
		Button						m_pauseButton;
		#endregion

		public VMListenScreen(ViewCreate vc, VMDriver driver, PhoneCalls phoneCalls) : base(vc)
		{
			m_voiceMailDriver = driver;
			m_phoneCalls = phoneCalls;

			ViewCreate vc1 = vc.MakeCopy;
			vc1.Visible = true;

			// The exit button has its own handler, which only asks the owner to close the window.
			m_exitButton = new Button((int)TellyRenderStyles.VMExitButton, vc1);
			m_exitButton.ButtonClickEvent += new ButtonClickDelegate(m_exitButton_ButtonClickEvent);
			AddChildView(m_exitButton);
			BuildButtons(vc1);

			ConstructorComplete();
		}

		#region Member Functions
		#region Overrides of View
		/// <summary>
		/// Recalcs all the child view windows.
		/// </summary>
		override public void RecalcSizes()
		{
			SizeView(m_exitButton,							(int)TellySizesAndPositions.VMListenScreenExitButton);
			SizeView(m_playButton,							(int)TellySizesAndPositions.VMListenScreenPlayorResume);
			SizeView(m_buttonStartOver,						(int)TellySizesAndPositions.VMListenScreenStartOver);
			SizeView(m_buttonMoveBackwardsInMessage,		(int)TellySizesAndPositions.VMListenScreenMoveBackwards);
			SizeView(m_buttonMoveForwardInMessage,			(int)TellySizesAndPositions.VMListenScreenMoveForwards);
			SizeView(m_buttonSkipMessage,					(int)TellySizesAndPositions.VMListenScreenSkipMessage);
			SizeView(m_buttonSaveMessage,					(int)TellySizesAndPositions.VMListenScreenSave);
			SizeView(m_buttonDeleteMessage,					(int)TellySizesAndPositions.VMListenScreenDelete);
			SizeView(m_buttonCallSender,					(int)TellySizesAndPositions.VMListenScreenCallSender);
			SizeView(m_buttonReplyToMessage,				(int)TellySizesAndPositions.VMListenScreenReply);
			SizeView(m_pauseButton,							(int)TellySizesAndPositions.VMListenScreenPlayorResume);
		}
		
		/// <summary>
		/// Each time the screen is shown, it resets to the playing state: the resume button is
		/// removed and the pause button is shown. This only happens when the driver defines Pause.
		/// </summary>
		public override void OnGettingVisibility()
		{
			if(m_pauseButton != null)
			{
				RemoveChildView(m_playButton);
				AddChildView(m_pauseButton);
			}

		}
		#endregion

		/// <summary>
		/// Adds the main buttons to the stuff we look at.
		/// </summary>
		Button AddButton(ViewCreate vc, string command, int renderType)
		{	
			// A null driver command means that action is not offered. No button is created, and
			// null is returned, so the matching field stays null.
			if (command == null)
				return null;
			Button b = new Button(renderType, vc);
			b.ButtonClickEvent	+= new ButtonClickDelegate(OnButtonClickEvent);
			m_buttons.Add(b);
			AddChildView(b);
			return b;
		}

		/// <summary>
		/// Builds up all of the buttons.
		/// </summary>
		void BuildButtons(ViewCreate vc)
		{
			m_buttons = new ArrayList();


			m_buttonStartOver				= AddButton(vc, m_voiceMailDriver.StartOver,							(int)TellyRenderStyles.VMStartOverButton);
			m_buttonMoveBackwardsInMessage	= AddButton(vc, m_voiceMailDriver.MoveBackwardsInMessage,				(int)TellyRenderStyles.VMMoveBackwardsInMessageButton);
			m_buttonMoveForwardInMessage	= AddButton(vc, m_voiceMailDriver.MoveForwardInMessage,					(int)TellyRenderStyles.VMMoveForwardInMessageButton);
			m_buttonSkipMessage				= AddButton(vc, m_voiceMailDriver.SkipMessage,							(int)TellyRenderStyles.VMSkipMessageButton);
			m_buttonSaveMessage				= AddButton(vc, m_voiceMailDriver.SaveMessage,							(int)TellyRenderStyles.VMSaveMessageButton);
			m_buttonDeleteMessage			= AddButton(vc, m_voiceMailDriver.DeleteMessage,						(int)TellyRenderStyles.VMDeleteMessageButton);
			m_buttonCallSender				= AddButton(vc, m_voiceMailDriver.CallSender,							(int)TellyRenderStyles.VMCallSenderButton);
			m_buttonReplyToMessage			= AddButton(vc, m_voiceMailDriver.ReplyToMessage,						(int)TellyRenderStyles.VMReplyToMessageButton);
			
			// When Pause is defined, both toggle buttons are created and both report clicks to
			// OnButtonClickEvent. Only the pause button starts as a child. The resume button is
			// attached by the pause click.
			if(m_voiceMailDriver.Pause != null)
			{
				m_playButton					= new Button((int)TellyRenderStyles.VMResumeButton, vc);
				m_playButton.ButtonClickEvent	+= new ButtonClickDelegate(OnButtonClickEvent);

				m_pauseButton					= new Button((int)TellyRenderStyles.VMPauseButton, vc);
				m_pauseButton.ButtonClickEvent	+= new ButtonClickDelegate(OnButtonClickEvent);
				AddChildView(m_pauseButton);	
			}

			RecalcSizes();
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

		#region Event Handlers
		/// <summary>
		/// The exit button has been pressed.  Forward the event to the parent.
		/// </summary>
		private void m_exitButton_ButtonClickEvent(int ID)
		{
			if (ConfirmWindowCloseEvent != null)
				ConfirmWindowCloseEvent(false);
		}
		/// <summary>
		/// A button has been pressed.  Distribute that onto the
		/// proper screens.
		/// </summary>
		/// <param name="ID">The ID of the button that was pressed.</param>
		private void OnButtonClickEvent(int ID)
		{
			// The button ID is cast to TellyTapTypes, so a button's ID must match one of these
			// cases to have any effect. An unknown ID does nothing.
			TellyTapTypes tellyTapType = (TellyTapTypes)ID;
			switch (tellyTapType)
			{
				default:
					break;
				case TellyTapTypes.VMStartOverButton:
				{
					GenerateTones(m_voiceMailDriver.StartOver);
					break;
				}
				case TellyTapTypes.VMMoveBackwardsInMessageButton:
				{
					GenerateTones(m_voiceMailDriver.MoveBackwardsInMessage);
					break;
				}
				case TellyTapTypes.VMMoveForwardInMessageButton:
				{
					GenerateTones(m_voiceMailDriver.MoveForwardInMessage);
					break;
				}
				case TellyTapTypes.VMSkipMessageButton:
				{
					GenerateTones(m_voiceMailDriver.SkipMessage);
					break;
				}
				case TellyTapTypes.VMSaveMessageButton:
				{
					GenerateTones(m_voiceMailDriver.SaveMessage);
					break;
				}
				case TellyTapTypes.VMDeleteMessageButton:
				{
					GenerateTones(m_voiceMailDriver.DeleteMessage);
					break;
				}
				case TellyTapTypes.VMReplyToMessageButton:
				{
					// The tones are sent first, then the owner is asked to switch to manual entry,
					// presumably because the voice-mail system now expects typed input.
					GenerateTones(m_voiceMailDriver.ReplyToMessage);

					if(VMSetToManualModeEvent != null)
						VMSetToManualModeEvent();

					break;
				}
				case TellyTapTypes.VMCallSenderButton:
				{
					// After the call-sender tones, the owner is told to move to connecting-call
					// mode.
					GenerateTones(m_voiceMailDriver.CallSender);

					if(VMSetConnectingCallModeEvent != null)
						VMSetConnectingCallModeEvent();

					break;
				}
				case TellyTapTypes.VMExitButton:
				{
					if(ConfirmWindowCloseEvent != null)
						ConfirmWindowCloseEvent(false);
	
					break;
				}
				case TellyTapTypes.VMPauseButton:
				{
					// Pause sends the driver's Pause tones and then swaps to the resume button.
					// Resume below does the reverse. Refresh repaints the screen with the new
					// button.
					GenerateTones(m_voiceMailDriver.Pause);
					RemoveChildView(m_pauseButton);
					AddChildView(m_playButton);
					Refresh();
					break;
				}
				case TellyTapTypes.VMResumeButton:
				{
					GenerateTones(m_voiceMailDriver.Resume);
					RemoveChildView(m_playButton);
					AddChildView(m_pauseButton);
					Refresh();
					break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Generic tone generation for entering text.
		/// </summary>
		void GenerateTones(string tones)
		{
			// The string goes to the call as digit tones with false as the second argument. The
			// manual keypad screen sends single digits with true.
			m_phoneCalls.GenerateDigitTones(tones, false);
		}
		
		#endregion
	}
}
