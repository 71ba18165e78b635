/*
 * Shows a full-size call status view that swaps in one child screen at a time (confirming,
 * connecting, talking, ringing or one of four voice-mail screens) as PhoneCalls raises events. The
 * child screens are built lazily by BuildPages on the first phone event or startup check, and all
 * share one copied ViewCreate. SetMode removes the old child, picks and shows the new one, raises
 * the opening event once per session, then focuses it. FireScreenCloseEvent resets the mode and
 * dialog flag and raises the closing event, so the next call event starts a new session. A
 * resolver runs on a background thread to fill in a caller's name from contacts.
 */
using System;
using System.Drawing;
using JalbeVan;
using TellyPlugin;
using System.Threading; 

namespace TellyPlugin
{
	public class CallStatusScreen : JalbeVan.View
	{
		public event CallStatusScreenOpeningDelegate CallStatusScreenOpeningEvent;
		public event CallStatusScreenClosingDelegate CallStatusScreenClosingEvent;

		//real locals
		private Rectangle m_rectTB;
		private PhoneCalls m_phoneCalls;
		/// <summary>
		/// SetMode does nothing when asked for the mode it is already in. FireScreenCloseEvent
		/// resets this to Nothing so the next session's first SetMode always goes through.
		/// </summary>
		private CallStatusMode m_mode = CallStatusMode.Nothing;

		private ConfirmingScreen		m_confirmingScreen;
		private ConnectingScreen		m_connectingScreen;
		private TalkingScreen			m_talkingScreen;
		private RingingScreen			m_ringingScreen;

		private View					m_currentView;

		/// <summary>
		/// Makes sure CallStatusScreenOpeningEvent fires only once between a first SetMode and the
		/// next close, however many mode changes happen in between.
		/// </summary>
		private bool					m_DialogActive = false;
		/// <summary>
		/// Call object kept across events. SetTalking shows this instead of its own argument, and
		/// ResolvePhoneNumber resolves a name for it.
		/// </summary>
		private PotentialCall			m_talkingCall;
		private Contacts				m_contacts;
		/// <summary>
		/// Copy of the constructor's ViewCreate, shared by every child screen. BuildPages changes
		/// its Visible and RenderType before creating screens.
		/// </summary>
		private ViewCreate				m_cachedViewCreate;

		//vm
		private VMConnectingScreen		m_vmConnectingScreen;
		private VMMainMenuScreen		m_vmMainMenuScreen;
		private VMListenScreen			m_vmListenScreen;
		private VMManualScreen			m_vmManualScreen;
		private VMDriver				m_vmDriver;


		private HacksAndHelpers.BubbleKiller m_bk; //kill the damned tapi bubbles, for god's sake
		/// <summary>
		/// Cleared by the first BuildPages so the child screens and their event hookups are created
		/// only once.
		/// </summary>
		private bool					m_needToBuildPages = true;

		public CallStatusScreen(ViewCreate vc, PhoneCalls phoneCalls, Contacts contacts, HacksAndHelpers.BubbleKiller bk) : base(vc)
		{
			m_phoneCalls = phoneCalls;
			m_contacts = contacts;
			m_bk = bk;
			m_cachedViewCreate = vc.MakeCopy;
			// Subscribed here, before any page exists, which is why the handler calls BuildPages
			// before doing anything else.
			m_phoneCalls.PhoneCallsEvent += new PhoneCallsEventDelegate(m_phoneCalls_PhoneCallsEvent);
			ConstructorComplete();
		}

		/// <summary>
		/// Creates all eight child screens and the VM driver, then wires their close, mode-change
		/// and volume events to this class. The three VM screens besides the connecting one share
		/// one VMDriver instance.
		/// </summary>
		private void					BuildPages()
		{
			if (!m_needToBuildPages)
				return;

			m_needToBuildPages = false;
			m_cachedViewCreate.Visible = false;

			m_vmDriver				= new VMDriver();
			m_confirmingScreen		= new ConfirmingScreen(m_cachedViewCreate, m_phoneCalls, null);
			m_connectingScreen		= new ConnectingScreen(m_cachedViewCreate, m_phoneCalls, null);
			m_talkingScreen			= new TalkingScreen(m_cachedViewCreate, m_phoneCalls, m_contacts);
			m_ringingScreen			= new RingingScreen(m_cachedViewCreate, m_phoneCalls);

			//hack to get rendertype on nrecalls attached to view
			m_cachedViewCreate.RenderType = (int)TellyRenderStyles.VMConnectingScreen;
			// RenderType is set after the four non-VM screens are created and is never reset, so
			// only the VM screens are built with it.
			m_vmConnectingScreen	= new VMConnectingScreen(m_cachedViewCreate, m_phoneCalls);
			m_vmMainMenuScreen		= new VMMainMenuScreen(m_cachedViewCreate, m_vmDriver, m_phoneCalls);
			m_vmListenScreen		= new VMListenScreen(m_cachedViewCreate, m_vmDriver, m_phoneCalls);
			m_vmManualScreen		= new VMManualScreen(m_cachedViewCreate, m_vmDriver, m_phoneCalls);

			m_confirmingScreen.ConfirmWindowCloseEvent	+= new ConfirmWindowCloseDelegate(m_confirmingScreen_ConfirmWindowCloseEvent);
			m_connectingScreen.ConfirmWindowCloseEvent	+= new ConfirmWindowCloseDelegate(m_connectingScreen_ConfirmWindowCloseEvent);
			
			m_ringingScreen.RingingScreenActionEvent	+= new RingingScreenActionDelegate(m_ringingScreen_RingingScreenActionEvent);
			
			
			m_vmConnectingScreen.ConfirmWindowCloseEvent += new ConfirmWindowCloseDelegate(m_vmConnectingScreen_ConfirmWindowCloseEvent);
			m_vmMainMenuScreen.ConfirmWindowCloseEvent	+= new ConfirmWindowCloseDelegate(m_vmMainMenuScreen_ConfirmWindowCloseEvent);
			m_vmMainMenuScreen.VMSetToListenModeEvent	+= new VMSetToListenModeDelegate(m_vmMainMenuScreen_VMSetToListenModeEvent);
			m_vmMainMenuScreen.VMSetToManualModeEvent	+= new VMSetToManualModeDelegate(OnSetToManualModeEvent);
			m_vmListenScreen.ConfirmWindowCloseEvent	+= new ConfirmWindowCloseDelegate(m_vmListenScreen_ConfirmWindowCloseEvent);
			m_vmListenScreen.VMSetToManualModeEvent		+= new VMSetToManualModeDelegate(OnSetToManualModeEvent);
			m_vmListenScreen.VMSetConnectingCallModeEvent += new VMSetConnectingCallModeDelegate(m_vmListenScreen_VMSetConnectingCallModeEvent);
			m_vmManualScreen.ConfirmWindowCloseEvent	+= new ConfirmWindowCloseDelegate(m_vmManualScreen_ConfirmWindowCloseEvent);

			//controls
			m_talkingScreen.VolumeChangedEvent			+= new VolumeChangedDelegate(OnVolumeChangedEvent);

		}

		

		/// <summary>
		/// The current child is sized to fill the whole client area from the origin, DX by DY.
		/// </summary>
		public override void RecalcSizes()
		{
			m_rectTB.X = 0;
			m_rectTB.Width = DX;

			m_rectTB.Y = 0;
			m_rectTB.Height = DY;

			if (m_currentView != null)
				m_currentView.Size = m_rectTB;
		}

		/// <summary>
		/// Draws the background bitmap if the cache has it, otherwise fills the clip area with
		/// black.
		/// </summary>
		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			Win32Bitmap bmpWorking = JalbeVan.BitmapCache.GetBitmap((int)TellyBitmaps.ConfirmAndConnectBackground);

			if (bmpWorking != null)
				bmpWorking.BitBlt(hdc, StartX, StartY);
			else
				Win32Bitmap.Fill(hdc, System.Drawing.Color.Black, StartX, StartY, ClipRect.Width, ClipRect.Height);

		}

		private void FireScreenOpenEvent()
		{
			if (CallStatusScreenOpeningEvent != null)
				CallStatusScreenOpeningEvent();
		}

		/// <summary>
		/// Hides and detaches the current child before raising the closing event, leaving no child
		/// attached for the next session.
		/// </summary>
		private void FireScreenCloseEvent()
		{
			m_mode = CallStatusMode.Nothing;

			if (m_currentView != null)
			{
				m_currentView.Visible = false;
				RemoveChildView(m_currentView);
			}

			m_currentView = null;

			m_DialogActive = false;

			if (CallStatusScreenClosingEvent != null)
				CallStatusScreenClosingEvent();
		}

		private void CheckForDialogActive()
		{
			if (!m_DialogActive)
			{
				m_DialogActive = true;
				FireScreenOpenEvent();
			}

		}

		private void SetConfirming(PotentialCall pc)
		{
			m_confirmingScreen.PotentialCall = pc;
			m_currentView = m_confirmingScreen;
		}

		private void SetConnecting(PotentialCall pc)
		{
			m_connectingScreen.PotentialCall = pc;
			m_talkingCall = pc; //we don't want to loose the call obj, since the phone recycles unpredictably
			m_currentView = m_connectingScreen;
		}
		/// <summary>
		/// Ignores pc and shows m_talkingCall, which the phone event handler has already set.
		/// </summary>
		private void SetTalking(PotentialCall pc)
		{
			m_talkingScreen.PotentialCall = m_talkingCall;
			m_currentView = m_talkingScreen;
		}
		private void SetRinging(PotentialCall pc)
		{
			m_ringingScreen.PotentialCall = pc;
			m_currentView = m_ringingScreen;
		}

		/// <summary>
		/// The VM setters only switch the view; pc is not used by any of them.
		/// </summary>
		private void SetVMConnecting(PotentialCall pc)
		{
			m_currentView = m_vmConnectingScreen;
		}

		private void SetVMListening(PotentialCall pc)
		{
			m_currentView = m_vmListenScreen;
		}

		private void SetVMMainMenu(PotentialCall pc)
		{
			m_currentView = m_vmMainMenuScreen;
		}

		private void SetVMManual(PotentialCall pc)
		{
			m_currentView = m_vmManualScreen;
		}

		public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		//nothing is isolated, mouse moves all over
		{
			// Mouse up, down and move are swallowed here by returning true; every other gesture
			// goes to the base view.
			switch (type)
			{
				case GestureTypes.MOUSEUP:
				case GestureTypes.MOUSEDOWN:
				case GestureTypes.MOUSEMOVE:
					return true;
			}
			
			return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
		}

		

		/// <summary>
		/// Detach the old child, choose the new one, attach and show it, raise the opening event if
		/// needed, size it, bring it to the top, repaint and focus. A repeat of the current mode
		/// returns at once, so its setter is not re-run.
		/// </summary>
		private void SetMode(CallStatusMode mode, PotentialCall pc)
		{
			if (m_mode == mode)
				return;

			//throw out old crap
			if (m_currentView != null)
			{
				m_currentView.Visible = false;
				RemoveChildView(m_currentView);
				m_currentView = null;
			}

			switch (mode)
			{
				case CallStatusMode.Confirming:
					SetConfirming(pc);
					break;
				case CallStatusMode.Connecting:
					SetConnecting(pc);
					break;
				case CallStatusMode.Talking:
					SetTalking(pc);
					break;
				case CallStatusMode.Ringing:
					SetRinging(pc);
					break;
				case CallStatusMode.VMConnecting:
					SetVMConnecting(pc);
					break;
				case CallStatusMode.VMListening:
					SetVMListening(pc);
					break;
				case CallStatusMode.VMMainMenu:
					SetVMMainMenu(pc);
					break;
				case CallStatusMode.VMManual:
					SetVMManual(pc);
					break;
			}

			//put shit up
			this.AddChildView(m_currentView);
			m_currentView.Visible = true;
			CheckForDialogActive();
			RecalcSizes();
			m_bk.BringTellyToTop();

			Refresh();
			PelrorenPagesManager.SetFocus(m_currentView);

			// Only the confirming and connecting screens play an audio cue on entry.
			switch (mode) {	
				case CallStatusMode.Confirming:
					m_confirmingScreen.PlayAudioCue();
				break;
				case CallStatusMode.Connecting:
					m_connectingScreen.PlayAudioCue();
				break;
			}
		}

		private void m_phoneCalls_PhoneCallsEvent(PhoneCallsEventArgs pcea)
		{
			BuildPages();
			switch (pcea.Type)
			{
				case PhoneCallEventType.OutgoingCallDefined:
					// Both outgoing and incoming calls store the call first so ResolvePhoneNumber
					// works on it before the screen shows.
					m_talkingCall = pcea.potentialCall;
					ResolvePhoneNumber();
					SetMode(CallStatusMode.Confirming, pcea.potentialCall);
					break;
				case PhoneCallEventType.OutgoingCallConnecting:
					// The voice-mail check picks between the VM screens and the regular ones at
					// both connecting and connected time.
					if (m_phoneCalls.CurrentCallIsVoiceMail())
						SetMode(CallStatusMode.VMConnecting, pcea.potentialCall);
					else
						SetMode(CallStatusMode.Connecting, pcea.potentialCall);
					break;
				case PhoneCallEventType.CallConnected:
					if (m_phoneCalls.CurrentCallIsVoiceMail())
						SetMode(CallStatusMode.VMMainMenu, pcea.potentialCall);
					else
					{
						// With several calls, an empty second slot takes the talking screen's
						// current call; otherwise m_talkingCall takes that call. SetMode(Talking)
						// then puts m_talkingCall on the screen, unless the mode was already
						// Talking, in which case SetMode returns early.
						if (m_phoneCalls.Count > 1)
						{
							if (m_talkingScreen.PotentialCall2 == null)
								m_talkingScreen.PotentialCall2 = m_talkingScreen.PotentialCall;
							else
								m_talkingCall = m_talkingScreen.PotentialCall;
						}

						SetMode(CallStatusMode.Talking, null);
					}
					break;

				case PhoneCallEventType.Idle:
					
					// With no calls left the whole screen closes; otherwise the second slot is
					// cleared and the view falls back to the phone's current call.
					if (m_phoneCalls.Count == 0)
						FireScreenCloseEvent();
					else
					{
						m_talkingScreen.PotentialCall2 = null;
						m_talkingCall = m_phoneCalls.CurrentPotentialCall;
						SetMode(CallStatusMode.Talking, m_talkingCall);
						m_phoneCalls.CheckForAllCallsOnHold();
					}
					break;
				case PhoneCallEventType.IncomingCall:
					m_talkingCall = pcea.potentialCall;
					ResolvePhoneNumber();
					SetMode(CallStatusMode.Ringing, pcea.potentialCall);
					break;

			}
		}

		/// <summary>
		/// Called at startup to show the talking screen if calls already exist; with zero calls the
		/// pages are not even built.
		/// </summary>
		public void CheckForTalkingCallsAtStartup()
		{
			if (m_phoneCalls.Count == 0)
				return;

			BuildPages();
			m_talkingCall = m_phoneCalls.CurrentPotentialCall;
			SetMode(CallStatusMode.Talking, m_talkingCall);
			m_phoneCalls.CheckForAllCallsOnHold();
			CheckForDialogActive();		// SetMode has told them already
		}

		private void m_confirmingScreen_ConfirmWindowCloseEvent(bool OK)
		{
			// Only a cancel closes the screen; OK leaves it up until the next phone event changes
			// the mode.
			if (OK == false)
				FireScreenCloseEvent();
			
		}
		private void m_connectingScreen_ConfirmWindowCloseEvent(bool OK)
		{
			if (OK == false)
			{
				m_phoneCalls.DropConnectingCall();
				FireScreenCloseEvent();
			}
		}

		/// <summary>
		/// Actions other than Answer and Ignore are ignored; the resulting call state arrives later
		/// as a phone event.
		/// </summary>
		private void m_ringingScreen_RingingScreenActionEvent(RingingActions action)
		{
			switch (action)
			{
				case RingingActions.Answer:
					m_phoneCalls.Answer();
					break;
				case RingingActions.Ignore:
					m_phoneCalls.Ignore();
					break;
			}
		}

		
		private void OnVolumeChangedEvent(VolumeChangedArgs vca)
		{
			if (vca.ChangedByMouse)
			{
				// Maps a 0–100 slider to 0–65536 using integer math; 50 gives 65536*50/100 =
				// 32768, and 100 gives 65536. Only changes made with the mouse are applied.
				int NewVol =  65536 * vca.NewValue / 100;
				m_phoneCalls.Volume = NewVol;
			}
		}

		

		/// <summary>
		/// The VM close handlers ignore OK and always drop the call and close.
		/// </summary>
		private void m_vmConnectingScreen_ConfirmWindowCloseEvent(bool OK)
		{
			m_phoneCalls.DropConnectingCall();
			FireScreenCloseEvent();

		}

		private void m_vmMainMenuScreen_ConfirmWindowCloseEvent(bool OK)
		{
			m_phoneCalls.CurrentTalkingCall.Drop();
			FireScreenCloseEvent();
		}
		
		private void m_vmListenScreen_ConfirmWindowCloseEvent(bool OK)
		{
			m_phoneCalls.CurrentTalkingCall.Drop();
			FireScreenCloseEvent();
		}
		
		private void m_vmManualScreen_ConfirmWindowCloseEvent(bool OK)
		{
			m_phoneCalls.CurrentTalkingCall.Drop();
			FireScreenCloseEvent();
		}

		

		private void m_vmMainMenuScreen_VMSetToListenModeEvent()
		{
			SetMode(CallStatusMode.VMListening, null);
		}

		/// <summary>
		/// Shared by the main menu and listen screens; both switch to the manual VM screen.
		/// </summary>
		private void OnSetToManualModeEvent()
		{
			SetMode(CallStatusMode.VMManual, null);
		}

		private void m_vmListenScreen_VMSetConnectingCallModeEvent()
		{

			m_phoneCalls.VoiceMailTurnedToRegularCall = true;
		}

		private void ResolvePhoneNumber()
		{
			// The lookup runs on a separate below-normal-priority thread, so the name may be
			// filled in after the screen has already shown the call.
			ResolvePhoneNumberThread rptt = new ResolvePhoneNumberThread(m_talkingCall, m_contacts);
			Thread thrd = new Thread(new ThreadStart(rptt.DoThread));
			thrd.Priority = ThreadPriority.BelowNormal;
			thrd.Start();

		}

	}// end of class CallStatusScreen

	/// <summary>
	/// Fills in a call's missing name from the contact list; built per lookup by ResolvePhoneNumber
	/// and run through DoThread.
	/// </summary>
	public class ResolvePhoneNumberThread
	{
		private PotentialCall m_pc;
		private Contacts m_contacts;

		public ResolvePhoneNumberThread(PotentialCall pc, Contacts contacts)
		{
			m_contacts = contacts;
			m_pc = pc;
		}

		public void DoThread()
		{
			// Only calls with a null or empty name are looked up, and the first contact holding
			// the number wins; with no match the name stays as it was.
			if (m_pc.Name == "" || m_pc.Name == null)
			{
				for (int i = 0; i < m_contacts.Everything.Count; i++)
				{
					Contact c = (Contact)m_contacts.Everything[i];
					if (c.HasPhoneNumber(m_pc.Phone))
					{
						m_pc.Name = c.Name;
						break;
					}
				}
			}
		}
	}
}
