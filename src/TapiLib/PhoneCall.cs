/*
 * Wraps one TAPI call handle. The constructor reads the number, origin and media mode through
 * lineGetCallInfo, and the action methods pass the handle directly to lineAnswer, lineDrop,
 * lineUnhold and lineGenerateDigits. The state and its entry time are not read from TAPI; the
 * caller sets them through SetState. GetCallStatus queries a handle's current state on demand.
 */
using System;
using System.Runtime.InteropServices;
using WinCE;

namespace TapiLib
{
	/// <summary>
	/// One call on the line, over the TAPI call functions.
	/// </summary>
	public class PhoneCall
	{
		#region Native interface

		[StructLayout(LayoutKind.Sequential)]
		public class LineCallStatus
		{
			public uint dwTotalSize;
			public uint dwNeededSize;
			public uint dwUsedSize;
			public ECallState callState;
			public uint dwCallStateMode;
			public uint dwCallPrivilege;
			public uint dwCallFeatures;
			public uint dwDevSpecificSize;
			public uint dwDevSpecificOffset;
			public uint dwCallFeatures2;
			public SYSTEMTIME tStateEntryTime;

			public LineCallStatus()
			{
				// TAPI reads dwTotalSize to learn how much it may write into the structure.
				dwTotalSize = (uint)Marshal.SizeOf(typeof(LineCallStatus));
			}
		}

		// offsets of the LINECALLINFO fields read here
		private const int OffsetMediaMode = 32;
		private const int OffsetOrigin = 80;
		private const int OffsetCallerIDSize = 112;
		private const int OffsetCallerIDOffset = 116;
		private const int OffsetCalledIDSize = 132;
		private const int OffsetCalledIDOffset = 136;
		private const uint CallInfoSize = 1024;
		private const int LINEMEDIAMODE_INTERACTIVEVOICE = 0x00000004;
		private const int LINEDIGITMODE_DTMF = 0x00000002;

		[DllImport("coredll")]
		private static extern int lineGetCallStatus(IntPtr hCall, LineCallStatus status);
		[DllImport("coredll")]
		private static extern int lineGetCallInfo(IntPtr hCall, IntPtr pCallInfo);
		[DllImport("coredll")]
		private static extern int lineAnswer(IntPtr hCall, string userUserInfo, int size);
		[DllImport("coredll")]
		private static extern int lineUnhold(IntPtr hCall);
		[DllImport("coredll", CharSet = CharSet.Unicode)]
		private static extern int lineGenerateDigits(IntPtr hCall, int digitMode, string digits, int duration);
		#endregion

		private IntPtr m_hcall;
		private ECallState m_state = ECallState.Unknown;
		private DateTime m_stateEntryTime = DateTime.Now;
		private string m_number = "";
		private ECallOrigin m_origin = ECallOrigin.Unknown;
		private bool m_isVoiceCall = true;
		private PhoneCall m_conference;

		/// <summary>
		/// UpdateCallInfo runs at once, so Number and IsVoiceCall are filled in when the object is
		/// created.
		/// </summary>
		public PhoneCall(IntPtr hcall)
		{
			m_hcall = hcall;
			UpdateCallInfo();
		}

		public static LineCallStatus GetCallStatus(IntPtr hcall)
		{
			LineCallStatus status = new LineCallStatus();
			// Any nonzero return is a failure. The status is still returned, with callState forced
			// to Unknown.
			if (lineGetCallStatus(hcall, status) != 0)
				status.callState = ECallState.Unknown;
			return status;
		}

		public IntPtr HCall { get { return m_hcall; } }
		public IntPtr CallHandle { get { return m_hcall; } }
		public string Number { get { return m_number; } }
		public ECallState State { get { return m_state; } }
		public DateTime StateEntryTime { get { return m_stateEntryTime; } }
		public bool IsVoiceCall { get { return m_isVoiceCall; } }
		public bool IsOnHold { get { return m_state == ECallState.OnHold; } }
		/// <summary>
		/// Origin is a bit set, so a conference call can carry other origin bits as well.
		/// </summary>
		public bool IsConferenceCall { get { return (m_origin & ECallOrigin.Conference) != 0; } }
		public PhoneCall ConferenceCall { get { return m_conference; } }

		public void Answer()
		{
			lineAnswer(m_hcall, null, 0);
		}

		public void Drop()
		{
			Tapi.lineDrop(m_hcall, null, 0);
		}

		public void Unhold()
		{
			lineUnhold(m_hcall);
		}

		public void GenerateDigitTones(string digits)
		{
			lineGenerateDigits(m_hcall, LINEDIGITMODE_DTMF, digits, 0);
		}

		public void SetState(ECallState state)
		{
			// The entry time is reset only on a real change, so repeated reports of the same state
			// keep the original time.
			if (state != m_state)
				m_stateEntryTime = DateTime.Now;
			m_state = state;
		}

		public void SetConference(PhoneCall conference)
		{
			m_conference = conference;
		}

		/// <summary>
		/// Read the call's number, origin and media mode from TAPI.
		/// </summary>
		public void UpdateCallInfo()
		{
			// A fixed 1024-byte zeroed buffer. Its first field, dwTotalSize, is written before the
			// call so that TAPI knows the buffer's capacity.
			IntPtr p = Tapi.LocalAlloc(Tapi.LPTR, CallInfoSize);
			Marshal.WriteInt32(p, (int)CallInfoSize);
			if (lineGetCallInfo(m_hcall, p) == 0)
			{
				m_isVoiceCall = (Marshal.ReadInt32(p, OffsetMediaMode) & LINEMEDIAMODE_INTERACTIVEVOICE) != 0;
				m_origin = (ECallOrigin)Marshal.ReadInt32(p, OffsetOrigin);
				bool outbound = (m_origin & ECallOrigin.Outbound) != 0;
				// Outbound calls take the called number; all other calls take the caller's number.
				int size = Marshal.ReadInt32(p, outbound ? OffsetCalledIDSize : OffsetCallerIDSize);
				int offset = Marshal.ReadInt32(p, outbound ? OffsetCalledIDOffset : OffsetCallerIDOffset);
				// Size is in bytes and includes the terminating null: 22 bytes give 22/2 - 1 = 10
				// characters. With 2 bytes or fewer, m_number keeps its previous value. The offset
				// counts from the start of the buffer.
				if (size > 2)
					m_number = Marshal.PtrToStringUni((IntPtr)((int)p + offset), size / 2 - 1);
			}
			// The buffer is freed on both paths. If lineGetCallInfo fails, the fields keep their
			// defaults or their earlier values.
			Tapi.LocalFree(p);
		}
	}
}
