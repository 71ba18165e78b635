/*
 * Base screen for a call that is about to be dialled or is connecting. It paints a tiled
 * background, an instruction line, and the pending call's name and formatted number. It also
 * offers a stop button that reports ConfirmWindowCloseEvent(false). ConfirmingScreen adds a
 * force-dial button, an instruction and key handling that dial through PhoneCalls.MakeCall.
 * ConnectingScreen only swallows mouse gestures and changes the instruction. A 10-per-period
 * heartbeat repaints the screen while a potential call is set.
 */
using System;
using System.Drawing;

using JalbeVan;
using WinCE;


namespace TellyPlugin
{

	public class ConnectConfirm:View
	{
		/// <summary>
		/// Raised with false by the stop button and by F4 on the confirming screen; subscribers
		/// decide what closing means.
		/// </summary>
		public event ConfirmWindowCloseDelegate ConfirmWindowCloseEvent;
	

		public PhoneCalls  m_phoneCalls;
		public PotentialCall m_potentialCall;
		private Button m_StopSignButton;

		private Rectangle m_rectStopSign;

		public ConnectConfirm(ViewCreate vc,
			PhoneCalls pc,PotentialCall potentialcall):base(vc)
		{
			m_phoneCalls=pc;
			m_potentialCall=potentialcall;

			// The copy is forced visible so the child button is shown without changing the
			// screen's own creation settings.
			ViewCreate  vc1=vc.MakeCopy;
		
			vc1.Visible=true;

			m_StopSignButton = new Button((int)TellyTapTypes.StopSignButton,
				(int)TellyRenderStyles.CallStatusStopButton,vc1);
			
			m_StopSignButton.ButtonClickEvent+=
				new ButtonClickDelegate(m_StopSignButton_ButtonClickEvent);

			AddChildView(m_StopSignButton);

			// Static heartbeat subscription; Heartbeat10_Tick repaints only while m_potentialCall
			// is set.
			PelrorenPagesManager.Heartbeat10.Tick+=
				new EventHandler(Heartbeat10_Tick);

			ConstructorComplete();
		}

		public  PotentialCall PotentialCall 
		{
			get{return m_potentialCall;}
			set{m_potentialCall=value;}

		}
		public override void RecalcSizes()
		{
			// Any exception while sizing the stop button is swallowed, leaving it at its previous
			// size.
			try
			{
				Win32Bitmap standard1=BitmapCache.GetBitmap((int)TellyBitmaps.ThermometerEmpty);
				Win32Bitmap standard2=BitmapCache.GetBitmap((int)TellyBitmaps.StopSign);

				SizeView(m_StopSignButton, (int)TellySizesAndPositions.ConnectConfirmStopButton);
			}
			catch
			{}


		}

		public  override void OnLosingVisibility()
		{
			Win32Bitmap bmp =
				BitmapCache.GetBitmap((int)TellyBitmaps.ConfirmAndConnectBackground);
			if (bmp!=null)
				bmp.UnCache();
		}

		public override void OnGettingVisibility()
		{
			Win32Bitmap bmp =
				BitmapCache.GetBitmap((int)TellyBitmaps.ConfirmAndConnectBackground);
			if (bmp!=null)
				bmp.Cache();
		}

		/// <summary>
		/// Shared by the stop button, F4 and subclasses; with no subscribers it does nothing.
		/// </summary>
		public void FireWindowCloseEvent(bool OK)
		{
			if(ConfirmWindowCloseEvent!=null)
				ConfirmWindowCloseEvent(OK);
		}

		/// <summary>
		/// The base screen draws an empty instruction; subclasses override it with localized text.
		/// </summary>
		public virtual string Instruction
		{
			get{return "";}
		}
		
		
		public override void OnPaintClientArea(IntPtr hdc,Rectangle ClipRect,int StartX, int StartY)
		{
			Win32Bitmap bmp;

			bmp=BitmapCache.GetBitmap((int)TellyBitmaps.ConfirmAndConnectBackground);
			// The background is tiled over the clip area rather than blitted once, so it covers
			// any screen size.
			if (bmp!=null)
				bmp.TileBlt(hdc,StartX,StartY,ClipRect.Width,ClipRect.Height);
			else
				Win32Bitmap.Fill(hdc,Color.Black,StartX,StartY,ClipRect.Width,ClipRect.Height);


			// Text positions come straight from each theme element's render coordinates, not from
			// StartX or StartY. The Gdi wrapper is disposed in finally even if drawing throws.
			WinCE.Gdi gdi=WinCE.Gdi.FromHdc(hdc);
			try
			{
				JalbeVan.ThemeElement
					textInfo=Theme.ThemeElement((int)TellyRenderStyles.CallStatusInstructions);
				gdi.Font=
					textInfo.FontNormal;
				gdi.TextColor=
					textInfo.ForeNormal;
				gdi.ExtTextOut(textInfo.RenderX,textInfo.RenderY,Instruction);

				textInfo=Theme.ThemeElement((int)TellyRenderStyles.CallStatusName);
				gdi.Font=
					textInfo.FontNormal;
				gdi.TextColor=
					textInfo.ForeNormal;
				// Needs m_potentialCall to be non-null at paint time.
				gdi.ExtTextOut(textInfo.RenderX,textInfo.RenderY,m_potentialCall.Name);

				textInfo=Theme.ThemeElement((int)TellyRenderStyles.CallStatusNumber);
				gdi.Font=
					textInfo.FontNormal;
				gdi.TextColor=
					textInfo.ForeNormal;
				gdi.ExtTextOut(textInfo.RenderX,textInfo.RenderY,
					SinglePhoneCall.FormatPhoneNumber(m_potentialCall.Phone));
			}
			finally
			{
				if (gdi!=null)
					gdi.Dispose();
			}
		}

		
		private void m_StopSignButton_ButtonClickEvent(int ID)
		{
			FireWindowCloseEvent(false);
		}

		private void Heartbeat10_Tick(object sender, System.EventArgs e)
		{
			// The repaint keeps the name and number current when PotentialCall is replaced; with
			// no call set, nothing is redrawn.
			if (m_potentialCall!=null)
				Refresh();
		}
	}

	//******************************************************************************************
	//
	// CLASS Confirming SCREEN
	// 
	//******************************************************************************************

	public class ConfirmingScreen : ConnectConfirm
	{

		private Button m_forceDialButton;

		public ConfirmingScreen(ViewCreate vc,
			PhoneCalls pc,PotentialCall potentialcall):base(vc,pc,potentialcall)
		{
			ViewCreate vc1=vc.MakeCopy;

			vc1.Visible=true;

			// This button is created from a render style alone, without the tap-type id that the
			// stop button gets.
			m_forceDialButton = new Button((int)TellyRenderStyles.CallStatusForceDialButton,vc1);
			
			m_forceDialButton.ButtonClickEvent+=
				new ButtonClickDelegate(m_forceDialButton_ButtonClickEvent);

			AddChildView(m_forceDialButton);
			
			ConstructorComplete();
		}

		public override void RecalcSizes()
		{
			// Sizes the force-dial button first, then lets the base size the stop button.
			SizeView(m_forceDialButton, (int)TellySizesAndPositions.ConnectConfirmForceDial);
			base.RecalcSizes();

		}
		public override bool OnGestureEvent(GestureTypes type,int x,int y,int Param1,int Param2, int MouseAbsX, 
			int MouseAbsY)
		{
			// Raw mouse events are consumed here, so they never reach the base view.
			// Press-and-hold dials immediately.
			switch (type)
			{
				case GestureTypes.MOUSEUP:
				case GestureTypes.MOUSEMOVE:
				case GestureTypes.MOUSEDOWN:
					return true;

				case GestureTypes.PUSHANDHOLD:
					MakeCall();
					return true;

				case GestureTypes.SECONDMOUSEUP:
					// SECONDMOUSEUP breaks out of the switch to reach the base handler after it.
					break;

				case GestureTypes.KEYDOWN:
					// F3 dials, F4 closes with false, and any other key is still reported handled.
					switch (Param1)
					{
						case (int)Win32.VK.F3:
							MakeCall();
							break;
						case (int)Win32.VK.F4:
							FireWindowCloseEvent(false);
							break;
					}
					return true;
				default:
					return base.OnGestureEvent (type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
			}
			return base.OnGestureEvent (type, x, y, Param1, Param2,MouseAbsX,
				MouseAbsY);
		}

		public  void PlayAudioCue()
		{
			PelrorenPagesManager.PlayDefaultLangaugeWave("todialpandhold.wav");
		}
		private void MakeCall()
		{
			// Dials the pending call, passing false as the second argument.
			m_phoneCalls.MakeCall(m_potentialCall,false);
		}
		
		public override string Instruction
		{
			get{return PelrorenPagesManager.DefaultLangaugePostLoadedString ((int)TellyStrings.To_dial_press_and_hold);}
		}

		private void m_forceDialButton_ButtonClickEvent(int ID)
		{
			MakeCall();
		}
	}

	//******************************************************************************************
	//
	// CLASS Connecting SCREEN
	// 
	//******************************************************************************************

	// basically the same as Confirming, but shows no dial button
	public class ConnectingScreen:ConnectConfirm
	{

		/// <summary>
		/// Takes everything from the base, including its stop button; it adds no controls.
		/// </summary>
		public ConnectingScreen(ViewCreate vc,
			PhoneCalls pc,PotentialCall potentialcall):base(vc,pc,potentialcall)
		{
		}

		public override bool OnGestureEvent(GestureTypes type,int x,int y,int Param1,int Param2, int MouseAbsX, 
			int MouseAbsY)
		{
			// Mouse gestures are swallowed, and all other gestures, keys included, go to the base
			// view.
			switch (type)
			{
				case GestureTypes.MOUSEUP:
				case GestureTypes.MOUSEMOVE:
				case GestureTypes.MOUSEDOWN:
					return true;

				case GestureTypes.SECONDMOUSEUP:
				break;

			}
			return base.OnGestureEvent (type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}

		public  void PlayAudioCue()
		{
			// Unlike the confirming cue, this one waits for playback to finish.
			PelrorenPagesManager.PlayDefaultLangaugeWaveAndWait("cc.wav");
		}
		
		public override string Instruction
		{
			get{return PelrorenPagesManager.DefaultLangaugePostLoadedString ((int)TellyStrings.Connecting_Call);}
		}
	}
}
