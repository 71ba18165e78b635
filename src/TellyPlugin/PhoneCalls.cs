/*
 * Wraps a Tapi session and keeps a list of voice calls keyed by call handle. Tapi state changes
 * add calls on dialing, connecting or offering, remove them on disconnect, and raise
 * PhoneCallsEvent for listeners. Commands such as answer, drop and the juggle methods act on the
 * first matching call in that list. The talking-call list is one shared buffer that is refilled on
 * every read of CurrentConversation.
 */
using System;
using TapiLib;
using System.Collections;

using JalbeVan;
using HacksAndHelpers;

namespace TellyPlugin
{

	/// <summary>
	/// Pairs a display name with a phone number; the name can be changed later but the number
	/// cannot.
	/// </summary>
	public class PotentialCall
	{
		private string m_name;
		private string m_phone;

		public PotentialCall(string name, string phone)
		{
			m_name = name;
			m_phone = phone;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string Phone
		{
			get
			{
				return m_phone;
			}
		}
	}

	/// <summary>
	/// Wraps one Tapi call and records the number and state-entry time when it is registered. Live
	/// state and actions are delegated to the wrapped call.
	/// </summary>
	public class SinglePhoneCall
	{
		private PhoneCall m_phoneCall;
		private DateTime m_StartTime;
		private string   m_number;
		private string   m_name;
		private bool     m_isVoiceMail;

		public DateTime StartTime
		{
			get
			{
				return m_StartTime;
			}
		}

		public bool IsVoiceMail
		{
			get
			{
				// Both the recorded number and the live call's number are formatted before
				// comparing, so differences in formatting do not hide a voicemail match.
				if (FormatPhoneNumber(m_number) == FormatPhoneNumber(Tapi.VoiceMailNumber))
					return true;

				if (FormatPhoneNumber(m_phoneCall.Number) == FormatPhoneNumber(Tapi.VoiceMailNumber))
					return true;

				return false;
			}
		}

		public static string StripPhoneNumber(string number)
		{
			return JalbeVan.Number.StripPhoneNumber(number);
		}

		public static string FormatPhoneNumber(string number)
		{
			return JalbeVan.Number.FormatPhoneNumber(number);
		}

		public SinglePhoneCall(PhoneCall pc)
		{
			m_phoneCall = pc;
			m_number = pc.Number;
			m_name = "test";
			m_StartTime = pc.StateEntryTime;

			m_isVoiceMail = (m_number == Tapi.VoiceMailNumber);
		}

		/// <summary>
		/// Stores the supplied number, such as the number that was dialed, instead of the call's
		/// own Number.
		/// </summary>
		public SinglePhoneCall(PhoneCall pc, string phonenumber)
		{
			m_phoneCall = pc;
			m_number = phonenumber;
			m_name = "test";
			m_StartTime = pc.StateEntryTime;

			m_isVoiceMail = (m_number == Tapi.VoiceMailNumber);
		}

		public PhoneCall PhoneCall
		{
			get
			{
				return m_phoneCall;
			}
		}

		public void Unhold()
		{
			m_phoneCall.Unhold();
		}

		public void Answer()
		{
			m_phoneCall.Answer();
		}

		public void Drop()
		{
			m_phoneCall.Drop();
		}

		public IntPtr CallHandle
		{
			get
			{
				return m_phoneCall.CallHandle;
			}
		}

		public bool IsOnHold
		{
			get
			{
				return m_phoneCall.IsOnHold;
			}
		}

		public bool IsVoiceCall
		{
			get
			{
				return m_phoneCall.IsVoiceCall;
			}
		}

		public string Number
		{
			get
			{
				return m_phoneCall.Number;
			}
		}

		public ECallState State
		{
			get
			{
				return m_phoneCall.State;
			}
		}
	}

	public class PhoneCallsEventArgs
	{
		public PotentialCall potentialCall;
		public PhoneCallEventType Type;
		public PhoneCallsEventArgs(PotentialCall pc, PhoneCallEventType type)
		{
			potentialCall = pc;
			Type = type;
		}
	}

	public class PhoneCalls
	{
		/// <summary>
		/// Only voice calls are ever added here, and at most one entry exists per call handle.
		/// </summary>
		private ArrayList m_Calls;
		private ArrayList m_TalkingCalls;
		private Tapi m_Tapi;
		/// <summary>
		/// Holds the call being dialed; set by MakeCall(PotentialCall), and cleared by
		/// MakeCall(string) and by Idle.
		/// </summary>
		private PotentialCall m_connectingCall;
		private bool m_voiceMailTurnedToRegularCall;
		/// <summary>
		/// True from CallVoiceMail until the next Connected or Idle state.
		/// </summary>
		private bool m_placingVoiceMailCall;
		private bool m_missedCallIconVisible;

		private JalbeVan.PelrorenPagesManager m_pelrorenPagesManager;
		private string m_lastNumberUsed = "";


		public event PhoneCallsEventDelegate PhoneCallsEvent;

		public PhoneCalls(JalbeVan.PelrorenPagesManager pm)
		{
			m_pelrorenPagesManager = pm;

			// m_Calls must exist before the loop registers calls Tapi already has.
			m_Tapi = new Tapi("Pelroren Telly");
			m_Tapi.StateChanged += new CallStateEventHandler(m_Tapi_StateChanged);
			m_Calls = new ArrayList();
			for (int i = 0; i < m_Tapi.Calls.Length; i++)
			{
				Set(m_Tapi.Calls[i]);
			}
			m_TalkingCalls = new ArrayList();
			m_voiceMailTurnedToRegularCall = false;
			m_placingVoiceMailCall = false;
		}

		public TimeSpan CallDuration(IntPtr Handle)
		{
			int index = FindCallIndex(Handle);
			if (index != -1)
			{
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[index];
				// Measured from the state-entry time captured at registration. An unknown handle
				// gives a zero span.
				TimeSpan ts = DateTime.Now - c.StartTime;
				return ts;
			}
			return new TimeSpan(0);
		}

		public void FirePhoneCallsEvent(PotentialCall pc, PhoneCallEventType type)
		{
			if (PhoneCallsEvent != null)
				PhoneCallsEvent(new PhoneCallsEventArgs(pc, type));
		}

		public string StripPhoneNumber(string number)
		{
			return SinglePhoneCall.StripPhoneNumber(number);
		}
	
		/// <summary>
		/// Linear search by handle; returns -1 when the handle is not in the list.
		/// </summary>
		private int FindCallIndex(IntPtr Handle)
		{
			for (int Index = 0; Index < m_Calls.Count; Index++)
			{
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
				if (c.CallHandle == Handle)
					return Index;
			}
			return -1;	
		
		}
	
		public void Answer()
		{
			// Acts only on the first offering call in list order.
			for (int Index = 0; Index < m_Calls.Count; Index++)
			{
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
				if (c.State == ECallState.Offering)
				{
					c.Answer();
					break;
				}
			}
		}
	
		public void Ignore()
		{
			for (int Index = 0; Index < m_Calls.Count; Index++)
			{
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
				if (c.State == ECallState.Offering)
				{
					c.Drop();
					break;
				}
			}
		}
	
		/// <summary>
		/// Drops the first call that is still dialing or proceeding.
		/// </summary>
		public void DropConnectingCall()
		{
			for (int Index = 0; Index < m_Calls.Count; Index++)
			{
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
				if (c.State == ECallState.Dialing || c.State == ECallState.Proceeding)
				{
					c.Drop();
					break;
				}
			}
		}
	
		public void MakeCall(string number)
		{
			// The listener is told before dialing starts. Clearing m_connectingCall makes the
			// Dialing handler build a fresh PotentialCall from the call's own number.
			FirePhoneCallsEvent(new PotentialCall("todomakeacall",number), PhoneCallEventType.OutgoingCallConnecting);
			m_connectingCall = null;		// this number is not the last potential call's
			m_lastNumberUsed = number;
			m_Tapi.Call(number);
		}

		public void CallVoiceMail()
		{
			m_placingVoiceMailCall = true;

			MakeCall(Tapi.VoiceMailNumber);
		}

		public void MakeCall(PotentialCall pc, bool confirm)
		{
			m_connectingCall = pc;
			m_lastNumberUsed = pc.Phone;
			// With confirm set, only OutgoingCallDefined is raised and nothing is dialed.
			if (confirm)
			{
				FirePhoneCallsEvent(m_connectingCall, PhoneCallEventType.OutgoingCallDefined);
			}
			else
			{
				FirePhoneCallsEvent(m_connectingCall,PhoneCallEventType.OutgoingCallConnecting);
				m_Tapi.Call(pc.Phone);
			}
		}
	
		/// <summary>
		/// Ignores non-voice calls and handles already present, so repeated state events do not
		/// create duplicates.
		/// </summary>
		public void Set(PhoneCall pc)
		{
			if (pc.IsVoiceCall == false)
				return;

			int Index = FindCallIndex(pc.CallHandle);
			if (Index == -1)
			{
				IntPtr ptr = pc.CallHandle;
				m_Calls.Add(new SinglePhoneCall(pc));
			}
		}
	
		public void Set(PhoneCall pc, string phonenumber)
		{
			if (pc.IsVoiceCall == false)
				return;

			int Index = FindCallIndex(pc.CallHandle);
			if (Index == -1)
			{
				IntPtr ptr = pc.CallHandle;
				m_Calls.Add(new SinglePhoneCall(pc, phonenumber));
			}
		}
	

		private SinglePhoneCall Get(IntPtr Handle)
		{
			int Index = FindCallIndex(Handle);
			if (Index == -1)
				return null;
			return (SinglePhoneCall)m_Calls[Index];
		}
	
		public int Volume
		{
			get
			{
				return m_Tapi.Volume;
			}
			set
			{
				m_Tapi.Volume = value;
			}
		}

		/// <summary>
		/// Returns the first entry of CurrentConversation, or null when no call is talking.
		/// </summary>
		public PhoneCall CurrentTalkingCall
		{
			get
			{
				ArrayList talkingCalls = CurrentConversation;
				if (talkingCalls.Count >= 1)
				{
					IntPtr Handle = (IntPtr) talkingCalls[0];
					PhoneCall talkingCall = Get(Handle).PhoneCall;
					return talkingCall;
				}
				return null;
			}
		}

		public PotentialCall CurrentPotentialCall
		{
			get
			{
				PhoneCall pc = CurrentTalkingCall;
				if (pc == null)
					return null;
				return new PotentialCall(null, pc.Number);

			}
		}

		public PotentialCall PotentialCallFromPhoneCall(PhoneCall pc)
		{
			if (pc == null)
				return null;
			return new PotentialCall(null, pc.Number);
		}


		public void GenerateDigitTones(string s, bool playwave)
		{
			if (s == null)
				return;

			if (s.Length == 0)
				return;

			PhoneCall pc = CurrentTalkingCall;
			// Comma-separated pieces are sent one at a time, and each piece is also played as a
			// wave file when requested. "#" maps to "pound.wav", "*" to "star.wav", and "5" to
			// "5.wav".
			string[] sa = s.Split(',');
			for(int i=0; i < sa.Length; i++)
			{
				if (pc != null)
				{
					pc.GenerateDigitTones(sa[i]);
				}
				if (playwave)
				{
					string n = sa[i];
					if (n == "#")
						n = "pound";
					if (n == "*")
						n = "star";
					m_pelrorenPagesManager.AddDefaultLanguageWave(n + ".wav");
				}

				//pause only if not last one
				if (i != (sa.Length - 1))
				{
					// Busy-waits about 100 ms between pieces, measured in Environment.TickCount
					// milliseconds. If now+100 overflows to a negative value, it first spins until
					// the counter itself wraps, so the comparison with the wrapped end is
					// meaningful.
					int now= Environment.TickCount;
					int end = now + 100;
					if (end < now)
					{
						//we wrapped around
						while (Environment.TickCount > now)
						{
							//spin
						}
						end = now + 100;
					}
					while (Environment.TickCount < end)
					{
						//spin
					}
				}
			}
		}

		public bool CurrentCallIsVoiceMail()
		{
			// While a voicemail call is being placed, this reports true even before any call is
			// talking.
			if (m_placingVoiceMailCall)
				return true;
			
			ArrayList talkingCalls = CurrentConversation;
			if (talkingCalls.Count >= 1)
			{
				IntPtr Handle = (IntPtr) talkingCalls[0];
				SinglePhoneCall spc = Get(Handle);
				return spc.IsVoiceMail;
			}
			return false;
		}
	
		public void Delete(IntPtr Handle)
		{
			int Index = FindCallIndex(Handle);
			if (Index != -1)
			{
				m_Calls.RemoveAt(Index);
				// After a call is removed, the remaining calls are checked so that one is taken
				// off hold if none is talking.
				CheckForAllCallsOnHold();
			}

		}
	
		public int Count
		{
			get
			{
				int count = 0;
				for (int i=0; i< m_Calls.Count; i++)
				{
					SinglePhoneCall spc = (SinglePhoneCall)m_Calls[i];
					if (spc.IsVoiceCall == true)
						count++;
				}
				return count;
			}
		}
	
		/// <summary>
		/// A lone call counts as talking even while on hold; with two or more calls, only calls not
		/// on hold count. The same ArrayList is returned each time and cleared on the next read.
		/// </summary>
		public ArrayList CurrentConversation
		{
			get
			{
				m_TalkingCalls.Clear();
				for (int Index = 0; Index < m_Calls.Count; Index++)
				{
					SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
					if (m_Calls.Count == 1)
					{
						if (c.IsVoiceCall == true)
							m_TalkingCalls.Add(c.CallHandle);
						continue;
					}

					if (c.IsOnHold == false && c.IsVoiceCall == true)
						m_TalkingCalls.Add(c.CallHandle);
				}
				return m_TalkingCalls;
			}
		}
	
		public ArrayList CurrentHolds
		{
			get
			{
				ArrayList a = new ArrayList();
				// Fewer than two calls always reports no holds, matching CurrentConversation's
				// treatment of a lone call.
				if (m_Calls.Count < 2)
					return a;
				
				for (int Index = 0; Index < m_Calls.Count; Index++)
				{
					SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
					if (c.IsOnHold == true && c.IsVoiceCall == true)
						a.Add(c.CallHandle);
				}
				return a;
			}
		}
	

		public ArrayList AllPotentialCalls
		{
			get
			{
				ArrayList a = new ArrayList();
				for (int Index = 0; Index < m_Calls.Count; Index++)
				{
					SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
					if (c.IsVoiceCall == true)
						a.Add(new PotentialCall(null, c.Number));
				}
				return a;
			}
		}
	
		public bool CanFlipThroughCalls
		{
			get
			{
				// Needs more than one voice call and exactly one talking.
				if (Count > 1)
				{
					if (CurrentConversation.Count == 1)
						return true;
					return false;
				}
				return false;
			}
		}
	
		public string LastPhoneNumberInUse
		{
			get
			{
				return m_lastNumberUsed;
			}
			set
			{
				m_lastNumberUsed = value;
			}
		}
	
		public void CheckForAllCallsOnHold()
		{
			if (m_Calls.Count > 0)
			{
				// If nothing is talking, the first call is unheld. CurrentConversation is then
				// read again, and the first call is unheld if it is still on hold while one call
				// talks, which is the case for a single held call.
				if (CurrentConversation.Count == 0)
				{
					SinglePhoneCall c = (SinglePhoneCall)m_Calls[0];
					c.Unhold();
				}
				if (CurrentConversation.Count == 1)
				{
					SinglePhoneCall c = (SinglePhoneCall)m_Calls[0];
					if (c.IsOnHold)
						c.Unhold();
				}
			}
		}
	
		public void JugglePrev()
		{
			if (CanFlipThroughCalls)
			{
				IntPtr Handle = (IntPtr) CurrentConversation[0];
				int Index = FindCallIndex(Handle);
				int nextIndex = Index;
				// Moving back from index 0 wraps to the last call, so with three calls index 0
				// goes to 2.
				nextIndex--;
				if (nextIndex == -1)
					nextIndex = Count - 1;
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
				SinglePhoneCall c1 = (SinglePhoneCall)m_Calls[nextIndex];
				c1.Unhold();
			}
		}
	
		public void JuggleNext()
		{
			if (CanFlipThroughCalls)
			{
				IntPtr Handle = (IntPtr) CurrentConversation[0];
				int Index = FindCallIndex(Handle);
				int nextIndex = Index;
				// Moving forward past the end wraps to index 0, so with three calls index 2 goes
				// to 0. Only the target call is unheld.
				nextIndex++;
				if (nextIndex >= Count)
					nextIndex = 0;
				SinglePhoneCall c = (SinglePhoneCall)m_Calls[Index];
				SinglePhoneCall c1 = (SinglePhoneCall)m_Calls[nextIndex];
				c1.Unhold();
			}

		}

		public bool VoiceMailTurnedToRegularCall
		{
			get
			{
				return m_voiceMailTurnedToRegularCall;
			}
			set
			{
				m_voiceMailTurnedToRegularCall = value;
			}
		}

		private void m_Tapi_StateChanged(object sender, CallStateEventArgs e)
		{
			ECallState state = e.State;
			switch (state)
			{
				case ECallState.Idle:
				{
					// The call has ended, so the voicemail flag resets and the next dial builds a
					// new connecting call.
					m_placingVoiceMailCall = false;
					m_connectingCall = null;		// the call is over: the next one is dialed anew
					FirePhoneCallsEvent(null, PhoneCallEventType.Idle);
					break;
				}
				case ECallState.Dialing:
				{
					if (e.Call.IsVoiceCall == true)
					{
						m_voiceMailTurnedToRegularCall = false;
						// A call placed through MakeCall(string) has no PotentialCall yet, so one
						// is made from the call's number. That number is then stored with the
						// call.
						if (m_connectingCall == null)
							m_connectingCall = new PotentialCall("", e.Call.Number);
						Set(e.Call, m_connectingCall.Phone);
					}
					break;
				}
				case ECallState.Connected:
				{
					m_placingVoiceMailCall = false;
					
					// The missed-call icon is removed only if it was not showing at the last
					// offering, so an icon that was already present stays.
					if (m_missedCallIconVisible == false)
					{
						HacksAndHelpers.Helpers.RemoveMissedCallIcon();
					}
					if (e.Call.IsVoiceCall == true)
					{
						m_Tapi.Mute = false;
						Set(e.Call);
						FirePhoneCallsEvent(m_connectingCall, PhoneCallEventType.CallConnected);					
					}
					break;
				}
				case ECallState.Offering:
				{
					if (e.Call.IsVoiceCall == true)
					{
						m_missedCallIconVisible = HacksAndHelpers.Helpers.MissedCallIconVisible();

						// An offering is registered and announced only while fewer than two voice
						// calls are tracked; the incoming number is formatted before it becomes
						// the last number used.
						if (Count < 2)
						{
							Set(e.Call);
							m_lastNumberUsed = SinglePhoneCall.FormatPhoneNumber(e.Call.Number);
							FirePhoneCallsEvent(new PotentialCall("", m_lastNumberUsed), PhoneCallEventType.IncomingCall);
						}
					}
					break;
				}
				case ECallState.Disconnected:
				{
					Delete(e.Call.CallHandle);
					break;
				}
			}
		}
	}
}
