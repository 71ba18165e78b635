/*
 * In-call screen for the current call, plus an optional second call on hold. A 1-second heartbeat
 * reads duration, name and number from PhoneCalls into text fields and repaints. OnPaintClientArea
 * draws those fields, or starts a background name lookup when a name is null. F3 toggles a keypad
 * that sends DTMF digits, together with a volume gauge; while they are shown, the call text is not
 * drawn. The on-hold button swaps the two PotentialCall references and asks PhoneCalls to juggle
 * to the next call. Setting either PotentialCall property resets which child views are attached.
 */
using System;
using System.Drawing;

using JalbeVan;
using WinCE;
using Win32=WinCE.Win32;


namespace TellyPlugin
{
	public class TalkingScreen : JalbeVan.View
	{
		/// <summary>
		/// Re-raises the volume gauge's change event to whoever owns this screen.
		/// </summary>
		public event VolumeChangedDelegate VolumeChangedEvent;

		private PhoneCalls m_phoneCalls;
		/// <summary>
		/// True while the keypad and volume gauge are attached; ShowGoodies flips it, and the
		/// heartbeat clears it when the screen is hidden.
		/// </summary>
		private bool m_controlsVisible;
		private KeyPad m_keyPad;
		private VolumeGauge m_vol;

		private PotentialCall m_talkingCall;
		private PotentialCall m_talkingCall2;

		private Contacts m_contacts;

		/// <summary>
		/// The heartbeat fills these strings and painting reads them. The name fields may become
		/// null from PotentialCall.Name, which makes the paint start a lookup.
		/// </summary>
		private string m_timeText="";
		private string m_nameText="";
		private string m_numberText="";

		private string m_timeText2="";
		private string m_nameText2="";
		private string m_numberText2="";

		/// <summary>
		/// Attached only when a second call exists and the keypad controls are hidden.
		/// </summary>
		private Button m_CallOnHoldButton;


		public TalkingScreen(ViewCreate vc,PhoneCalls pc,
			Contacts c) : base(vc)
		{
			m_phoneCalls=pc;
			m_contacts=c;

			ViewCreate  vc1=vc.MakeCopy;
			vc1.Visible=true;

			// controls do not belong to PelrorenPagesManager, if they did, we
			// would do the construction in PPM......... We do make them
			// find their theme at construction time ( and copy thier size if not
			// defined in ViewCreate parameter.
			m_keyPad=
				new KeyPad(vc1,m_phoneCalls);
			m_keyPad.KeyPadEvent+=
				new KeyPadEventDelegate (m_keyPad_KeyPadEvent);

			m_vol=
				new VolumeGauge(vc1,m_phoneCalls);
			m_vol.VoumeChangedEvent+=
				new VolumeChangedDelegate(m_vol_VoumeChangedEvent);
			// Pulls the current call volume into the gauge at construction; OnGettingVisibility
			// repeats this each time the screen is shown.
			SetVolume();

			PelrorenPagesManager.Heartbeat1.Tick+=
				new EventHandler(Heartbeat1_Tick);


			m_CallOnHoldButton = new Button((int)TellyTapTypes.KeyPadScreenTalkButton,
				(int)TellyRenderStyles.KeyPadScreenTalkButton,vc1);			
			m_CallOnHoldButton.ButtonClickEvent+=
				new ButtonClickDelegate(m_CallOnHoldButton_ButtonClickEvent);
			

			ConstructorComplete();
		}
		private void SetVolume()
		{
			// Scales the 0..65535 call volume to 0..99 with integer math; e.g. 32768 * 100 / 65536
			// = 50, and 65535 gives 99.
			m_vol.Volume=m_phoneCalls.Volume*100/65536;
		}
		public PotentialCall PotentialCall 
		{
			get{return m_talkingCall;}
			set
			{
				// A new talking call always starts with the keypad and gauge detached and hidden.
				m_talkingCall=value;
				RemoveChildView(m_keyPad);
				RemoveChildView(m_vol);
				m_keyPad.Visible=false;
				m_vol.Visible=false;
				m_controlsVisible=false;
				
			}

		}

		public PotentialCall PotentialCall2 
		{
			get{return m_talkingCall2;}
			set
			{
				m_talkingCall2=value;
				// A null second call hides and detaches the hold button. Otherwise the button is
				// attached only if the keypad is not showing, since ShowGoodies re-adds it when
				// the keypad closes.
				if (m_talkingCall2 == null)
				{
					m_CallOnHoldButton.Visible=false;	
					RemoveChildView( m_CallOnHoldButton );
				}
				else
					if (!m_controlsVisible)
					{
						m_CallOnHoldButton.Visible=true;	
						AddChildView( m_CallOnHoldButton );
					}
			}

		}


		public override void RecalcSizes()
		{
			// Any exception while placing the children, such as a missing thermometer bitmap, is
			// swallowed.
			try
			{
				Win32Bitmap standard1=
					BitmapCache.GetBitmap((int)TellyBitmaps.ThermometerEmpty);

				m_keyPad.Size=
					new Rectangle(
					PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenKeyPad).X,
					PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenKeyPad).Y,
					m_keyPad.DefaultWidth,
					m_keyPad.DefaultHeight
					);

				// The gauge takes the empty-thermometer bitmap's width and height.
				m_vol.Size=
					new Rectangle(
					PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenVol).X,
					PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenVol).Y,
					standard1.Width,
					standard1.Height
					);

				SizeView(m_CallOnHoldButton, (int)TellySizesAndPositions.TakeCallOffHoldButton);
			}
			catch
			{
			}
		}

		public override void OnLosingVisibility()
		{
			Win32Bitmap bmp =	BitmapCache.GetBitmap(
				(int)TellyBitmaps.Talking);
			// The hold button is detached whenever the screen is hidden; it returns only through
			// PotentialCall2 or ShowGoodies.
			RemoveChildView(m_CallOnHoldButton);
			if (bmp!=null)
				bmp.UnCache();
		}

		public override void OnGettingVisibility()
		{
			Win32Bitmap bmp =	BitmapCache.GetBitmap(
				(int)TellyBitmaps.Talking);
			if (bmp!=null)
				bmp.Cache();

			SetVolume();
		}

		
		public override void OnPaintClientArea(IntPtr hdc,Rectangle ClipRect,int StartX, int StartY)
		{
			Win32Bitmap bmp =	BitmapCache.GetBitmap(
				(int)TellyBitmaps.Talking);
			if (bmp!=null) bmp.BitBlt(hdc,StartX,StartY);
			else
				Win32Bitmap.Fill(hdc,Color.Black,StartX,StartY,ClipRect.Width,ClipRect.Height);

			// With the keypad showing, only the background is painted and the call text is
			// skipped.
			if (m_controlsVisible)
				return;

			WinCE.Gdi gdi=WinCE.Gdi.FromHdc(hdc);
			try
			{
				gdi.Font=
					CachedFonts.GetFont((int)TellyFonts.TalkingScreenNumberActive);
				gdi.TextColor=
					CachedColors.GetColor((int)TellyFonts.TalkingScreenNumberActive);
				gdi.ExtTextOut(
					StartX+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenNumber1).X,
					StartY+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenNumber1).Y,
					m_numberText);

				WinCE.Win32.RECT 
					rc =new WinCE.Win32.RECT(
					StartX+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenName1).X,
					StartY+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenName1).Y,
					SizeCache.GetSize((int)TellySizesAndPositions.TalkingScreenName1).Width,
					SizeCache.GetSize((int)TellySizesAndPositions.TalkingScreenName1).Height);

				// A null name means the caller is not yet known, so a below-normal-priority thread
				// resolves it against the contacts instead of drawing. This happens on each paint
				// while the name stays null.
				if (m_nameText!=null)
				{
					// Id Test
					gdi.Font=
						CachedFonts.GetFont((int)TellyFonts.TalkingScreenNameActive);
					gdi.TextColor=
						CachedColors.GetColor((int)TellyFonts.TalkingScreenNameActive);
					gdi.DrawText(m_nameText,
						rc, WinCE.Win32.DT.TOP);
				}
				else
				{
					// lookup id
					ResolvePhoneNumberThread rpnt=
						new ResolvePhoneNumberThread(m_talkingCall,m_contacts);
					
					System.Threading.Thread t=
						new System.Threading.Thread(new System.Threading.ThreadStart(rpnt.DoThread));
					t.Priority=	System.Threading.ThreadPriority.BelowNormal;
					t.Start();
				}

				gdi.Font=
					CachedFonts.GetFont((int)TellyFonts.TalkingScreenTimeActive);
				gdi.TextColor=
					CachedColors.GetColor((int)TellyFonts.TalkingScreenTimeActive);
				gdi.ExtTextOut(
					StartX+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenTime1).X,
					StartY+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenTime1).Y,
					m_timeText);

				// Now the second call, if any
				if (m_talkingCall2!=null)
				{
					int callsOnHoldX=
						PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenOnCallHoldBk).X;
					int callsOnHoldY=
						PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenOnCallHoldBk).Y;
					
					Win32Bitmap wp;
					wp=BitmapCache.GetBitmap((int)TellyBitmaps.OnHoldCallBackground);
					if (wp!=null)
						wp.BitBlt(hdc,StartX+callsOnHoldX,StartY+callsOnHoldY);

					// The on-hold number is drawn with the on-hold name font and the on-hold
					// number color.
					gdi.Font=
						CachedFonts.GetFont((int)TellyFonts.TalkingScreenNameOnHold);
					gdi.TextColor=
						CachedColors.GetColor((int)TellyFonts.TalkingScreenNumberOnHold);
					gdi.ExtTextOut(
						StartX+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenNumber2).X,
						StartY+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenNumber2).Y,
						m_numberText2);

					WinCE.Win32.RECT 
						rc2 =new WinCE.Win32.RECT(
						StartX+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenName2).X,
						StartY+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenName2).Y,
						SizeCache.GetSize((int)TellySizesAndPositions.TalkingScreenName2).Width,
						SizeCache.GetSize((int)TellySizesAndPositions.TalkingScreenName2).Height);

					if (m_nameText2!=null)
					{
						// Id Test
						gdi.Font=
							CachedFonts.GetFont((int)TellyFonts.TalkingScreenNameOnHold);
						gdi.TextColor=
							CachedColors.GetColor((int)TellyFonts.TalkingScreenNameOnHold);
						gdi.DrawText(m_nameText2,
							rc2, WinCE.Win32.DT.TOP);
					}
					else
					{
						// lookup id
						ResolvePhoneNumberThread rpnt=
							new ResolvePhoneNumberThread(m_talkingCall2,m_contacts);
					
						System.Threading.Thread t=
							new System.Threading.Thread(new System.Threading.ThreadStart(rpnt.DoThread));
						t.Priority=	System.Threading.ThreadPriority.BelowNormal;
						t.Start();
					}

					gdi.Font=
						CachedFonts.GetFont((int)TellyFonts.TalkingScreenTimeOnHold);
					gdi.TextColor=
						CachedColors.GetColor((int)TellyFonts.TalkingScreenTimeOnHold);
					gdi.ExtTextOut(
						StartX+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenTime2).X,
						StartY+PointCache.GetPoint((int)TellySizesAndPositions.TalkingScreenTime2).Y,
						m_timeText2);

				}


			}
			finally
			{
				if (gdi!=null)
					gdi.Dispose();
			}

		}

		private void m_vol_VoumeChangedEvent(VolumeChangedArgs vca)
		{
			if (VolumeChangedEvent!=null)
				VolumeChangedEvent(vca);
		}

		/// <summary>
		/// Toggles the keypad and gauge. Hiding them re-attaches the hold button if a second call
		/// exists and gives focus back to this screen. The flag flips after the views change, and
		/// the screen repaints either way.
		/// </summary>
		private void ShowGoodies()
		{
		
			if (m_controlsVisible)
			{
				RemoveChildView(m_keyPad);
				RemoveChildView(m_vol);
				m_keyPad.Visible=false;
				m_vol.Visible=false;

				if (m_talkingCall2!=null)
				{
					m_CallOnHoldButton.Visible=true;	
					AddChildView( m_CallOnHoldButton );
				}


			}
			else
			{
				AddChildView(m_keyPad);
				AddChildView(m_vol);
				m_keyPad.Visible=true;
				m_vol.Visible=true;

			}
			m_controlsVisible=!m_controlsVisible;
			if (!m_controlsVisible)
				PelrorenPagesManager.SetFocus(this);
			 
			 Refresh();

		}
		public override bool OnGestureEvent(GestureTypes type,int x,int y,int Param1,int Param2, 
			int MouseAbsX,int MouseAbsY)
		{
			// Only F3 is handled here; everything else goes to the base view.
			if (type==GestureTypes.KEYDOWN && Param1==(int)Win32.VK.F3)
			{
				ShowGoodies();
				return true;
			}
			return base.OnGestureEvent (type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}


		private void m_gearsButton_ButtonClickEvent(int ID)
		{
			ShowGoodies();
		}

		private void Heartbeat1_Tick(object sender, System.EventArgs e)
		{
			// While hidden, the text is left as is and only the controls flag is cleared.
			if (Visible)
			{

				// Duration comes from PhoneCalls' current call handle, while the name and number
				// come from m_talkingCall. Both must be non-null, or all three strings are
				// blanked.
				if (m_phoneCalls.CurrentTalkingCall!=null &&
					m_talkingCall!=null)
				{
					m_timeText=
						Convert.ToString( 
						m_phoneCalls.CallDuration(m_phoneCalls.CurrentTalkingCall.HCall) );
					m_nameText=
						m_talkingCall.Name;
					m_numberText=
						SinglePhoneCall.FormatPhoneNumber(m_talkingCall.Phone);
				}
				else
				{
					m_timeText="";
					m_nameText="";
					m_numberText="";
				}

				System.Collections.ArrayList holdList =
					m_phoneCalls.CurrentHolds;
				// The second line shows the localized on-hold text in place of a time, and only
				// when PhoneCalls reports exactly two calls.
				if (
					m_phoneCalls.Count == 2 &&		//one talking, one on hold
					m_talkingCall2!=null &&
					holdList.Count>0)
				{
					m_timeText2=
						PelrorenPagesManager.DefaultLangaugePostLoadedString ((int)TellyStrings.On_hold);
					m_nameText2=
						m_talkingCall2.Name;
					m_numberText2=
						SinglePhoneCall.FormatPhoneNumber(m_talkingCall2.Phone);
				}
				else
				{
					m_timeText2="";
					m_nameText2="";
					m_numberText2="";
				}
				
				Refresh();
			}
			else
				m_controlsVisible=false;
		}
		private void m_keyPad_KeyPadEvent(KeyPadArgs kpa)
		{
			// Each keypad digit is sent to PhoneCalls as a one-character tone string.
			m_phoneCalls.GenerateDigitTones(Convert.ToString(kpa.Digit),true);
		}

		private void m_CallOnHoldButton_ButtonClickEvent(int ID)
		{
			// Only the local references are swapped here; the text follows on the next heartbeat
			// after JuggleNext changes the calls in PhoneCalls.
			PotentialCall temp=m_talkingCall;
			m_talkingCall=m_talkingCall2;
			m_talkingCall2=temp;
			m_phoneCalls.JuggleNext();
		}


	}
}
