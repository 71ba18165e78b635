/*
 * Wraps the native telephony line functions of a Windows CE phone in a MessageWindow so that line
 * notifications arrive as window messages. The constructor passes the window handle to
 * MonitorTapi, gets the line handle, subscribes to device-state notifications and loads the calls
 * that already exist. WndProc treats each message at or above 0x400 as a callback, reads four ints
 * from LParam and dispatches to handlers. The handlers keep m_calls (keyed by native call handle)
 * and m_conference current and raise the public events. Variable-size native structures are
 * fetched in two passes: a header-only probe, then a LocalAlloc buffer sized from dwNeededSize.
 * Close stops monitoring and closes the phone device the constructor opened.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Text;
using Microsoft.WindowsCE.Forms;

namespace TapiLib
{
	/// <summary>
	/// Provide a public interface to the telephony APIs.
	/// </summary>
	public class Tapi : MessageWindow
	{
		#region Native interface

		/// <summary>
		/// Fixed header of a variable-size call list. The array of call handles follows this header
		/// at dwCallsOffset bytes from the start of the block, so an instance of this class on its
		/// own only works as a size probe.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class LineCallList
		{
			public uint dwTotalSize;
			public uint dwNeededSize;
			public uint dwUsedSize;
			public int dwCallsNumEntries;
			public int dwCallsSize;
			public uint dwCallsOffset;

			public LineCallList()
			{
				// With no room for handles, the first native call can only fill in dwNeededSize,
				// which the second pass uses to size its buffer.
				dwTotalSize = (uint)Marshal.SizeOf(typeof(LineCallList));
			}
		}


		private enum ELineCallSelect
		{
			Line = 1,
			Address = 2,
			Call = 4,
			DeviceId = 8,
			CallId = 16,
		}

		/// <summary>
		/// The class overload is used for the size probe. The IntPtr overload takes a LocalAlloc
		/// buffer whose header already carries the enlarged dwTotalSize.
		/// </summary>
		[DllImport("coredll")]
		private static extern int lineGetNewCalls(IntPtr hLine, int addressId, ELineCallSelect select, LineCallList list);
		[DllImport("coredll")]
		private static extern int lineGetNewCalls(IntPtr hLine, int addressId, ELineCallSelect select, IntPtr plist);

		[Flags]
		private enum EMuteState
		{
			Enabled = 0x0001, // optional capability
			Disabled = 0x0002, // optional capability
		}

		[DllImport("cellcore")]
		private static extern int lineGetMuteState(IntPtr hLine, out EMuteState state);

		[DllImport("cellcore")]
		private static extern int lineSetMuteState(IntPtr hLine, EMuteState state);

		[Flags]
		private enum EHookSwitch
		{
			Handset = 1,
			Speaker = 0x02,
			Headset = 0x04
		}

		[DllImport("coredll")]
		private static extern int lineGetHookSwitch(IntPtr hCall, out EHookSwitch setting);

		[DllImport("coredll")]
		private static extern int lineSetHookSwitch(IntPtr hCall, EHookSwitch dev, EHookSwitch mode);

		[DllImport("coredll")]
		internal static extern int lineDrop(IntPtr hCall, string lpsUserUserInfo, int dwSize);

		[DllImport("coredll")]
		private static extern int lineGetConfRelatedCalls(IntPtr hCall, LineCallList list);
		[DllImport("coredll")]
		private static extern int lineGetConfRelatedCalls(IntPtr hCall, IntPtr plist);

		[DllImport("coredll")]
		private static extern int lineAddToConference(IntPtr hConfCall, IntPtr hConsultCall);

		[DllImport("coredll")]
		private static extern int lineRemoveFromConference(IntPtr hCall);

		public enum ELineTransferMode
		{
			Transfer = 1,
			Conference = 2,
		}

		[DllImport("coredll")]
		private static extern int lineCompleteTransfer(IntPtr hCall, IntPtr hConsultCall, out IntPtr hConfCall, ELineTransferMode mode);

		[DllImport("coredll")]
		private static extern int lineDeallocateCall(IntPtr hCall);

		[StructLayout(LayoutKind.Sequential)]
		private struct LineDialParams
		{
			public uint dwDialPause;
			public uint dwDialSpeed;
			public uint dwDigitDuration;
			public uint dwWaitForDialtone;
		}

		[Flags]
		private enum ELineCallParamFlags
		{
			Secure = 0x00000001,
			Idle = 0x00000002,
			BlockID = 0x00000004,
			OrigOffHook = 0x00000008,
			DestOffHook = 0x00000010,
			NoHoldConference = 0x00000020,
			PredictiveDial = 0x00000040,
			OneStepTransfer = 0x00000080
		}

		/// <summary>
		/// Passed by reference as a class. Only the flags and dwTotalSize are set, and every
		/// size/offset pair is left zero, so no variable-length data follows the header.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class LineCallParams
		{
			public uint dwTotalSize;
			public uint dwBearerMode;
			public uint dwMinRate;
			public uint dwMaxRate;
			public uint dwMediaMode;
			public ELineCallParamFlags dwCallParamFlags;
			public uint dwAddressMode;
			public uint dwAddressID;
			public LineDialParams DialParams;
			public uint dwOrigAddressSize;
			public uint dwOrigAddressOffset;
			public uint dwDisplayableAddressSize;
			public uint dwDisplayableAddressOffset;
			public uint dwCalledPartySize;
			public uint dwCalledPartyOffset;
			public uint dwCommentSize;
			public uint dwCommentOffset;
			public uint dwUserUserInfoSize;
			public uint dwUserUserInfoOffset;
			public uint dwHighLevelCompSize;
			public uint dwHighLevelCompOffset;
			public uint dwLowLevelCompSize;
			public uint dwLowLevelCompOffset;
			public uint dwDevSpecificSize;
			public uint dwDevSpecificOffset;
			public uint dwPredictiveAutoTransferStates;
			public uint dwTargetAddressSize;
			public uint dwTargetAddressOffset;
			public uint dwSendingFlowspecSize;
			public uint dwSendingFlowspecOffset;
			public uint dwReceivingFlowspecSize;
			public uint dwReceivingFlowspecOffset;
			public uint dwDeviceClassSize;
			public uint dwDeviceClassOffset;
			public uint dwDeviceConfigSize;
			public uint dwDeviceConfigOffset;
			public uint dwCallDataSize;
			public uint dwCallDataOffset;
			public uint dwNoAnswerTimeout;
			public uint dwCallingPartyIDSize;
			public uint dwCallingPartyIDOffset;
			public uint dwAddressType;
		}

		[DllImport("coredll")]
		private static extern int lineSetupConference(IntPtr hCall, IntPtr hLine, out IntPtr hConfCall, out IntPtr hConsultCall, int numParties, LineCallParams callParams);

		[DllImport("ossvcs", EntryPoint="#217")]
		private static extern int SHGetSpeakerMode(out int mode);
		
		[DllImport("coredll")]
		private static extern int TSPI_lineCompleteTransfer(int dwRequestId, IntPtr hCall, IntPtr hConsultCall, out IntPtr hConfCall, ELineTransferMode mode);

		/// <summary>
		/// The returned pointer is opaque here; it is only handed back to GetHline and
		/// UnmonitorTapi.
		/// </summary>
		[DllImport("PocketOutlook")]
		private static extern IntPtr MonitorTapi(IntPtr hwnd);

		[DllImport("PocketOutlook")]
		private static extern void UnmonitorTapi(IntPtr pTapi);

		[DllImport("PocketOutlook")]
		private static extern IntPtr GetHline(IntPtr pTapi);

		[DllImport("PocketOutlook")]
		private static extern int GetVoiceMailNumber(StringBuilder number);

		/// <summary>
		/// Every buffer this class allocates with LocalAlloc is freed with LocalFree in the same
		/// method, after its contents have been copied into managed objects.
		/// </summary>
		[DllImport("coredll")]
		public static extern IntPtr LocalAlloc(uint flags, uint size);

		[DllImport("coredll")]
		public static extern void LocalFree(IntPtr p);
		public const uint LPTR = 0x0040;	// LMEM_ZEROINIT | LMEM_FIXED

		/// <summary>
		/// Declared as uint because lineGetLineDevStatus is imported with a uint result, and
		/// GetStatus compares the two directly.
		/// </summary>
		private const uint LINEERR_STRUCTURETOOSMALL = 0x8000004D;


		/// <summary>
		/// These values are offsets from 0x400 (WM_USER). WndProc subtracts 0x400 from the message
		/// number, so message 0x402 becomes CallState.
		/// </summary>
		private enum CallbackMessage
		{
			CallInfo = 1,
			CallState = 2,
			DevSpecific = 4,
			DevState = 8,
			Reply = 23,
		}

		/// <summary>
		/// The constructor only asks for Ringing and RoamMode notifications. OnDevStateChanged
		/// compares the exact value, so a combined flag value falls to its default case.
		/// </summary>
		[Flags]
		private enum ELineDevState
		{
			Other = 0x00000001,
			Ringing = 0x00000002,
			Connected = 0x00000004,
			Disconnected = 0x00000008,
			MsgWaitOn = 0x00000010,
			MsgWaitOff = 0x00000020,
			InService = 0x00000040,
			OutOfService = 0x00000080,
			Maintenance = 0x00000100,
			Open = 0x00000200,
			Close = 0x00000400,
			NumCalls = 0x00000800,
			NumCompletions = 0x00001000,
			Terminals = 0x00002000,
			RoamMode = 0x00004000,
			Battery = 0x00008000,
			Signal = 0x00010000,
			DevSpecific = 0x00020000,
			Reinit = 0x00040000,
			Lock = 0x00080000,
			CapsChange = 0x00100000,
			ConfigChange = 0x00200000,
			TranslateChange = 0x00400000,
			ComplCancel = 0x00800000,
			Removed = 0x01000000,
		}

		/// <summary>
		/// RadioOn reports true only for On; Unknown and a failed query both read as off.
		/// </summary>
		enum ERadioState
		{
			Off = 1,
			On = 2,
			Unknown = 3,
		}

		private enum EEquipmentState
		{
			Minimum = 1,
			RxOnly = 2,
			TxOnly = 3,
			NoTxRx = 4,
			Full = 5,
		}

		[DllImport("cellcore")]
		private static extern int lineGetEquipmentState(IntPtr hLine, out EEquipmentState equipment, out ERadioState radio);

		[DllImport("cellcore")]
		private static extern int lineSetEquipmentState(IntPtr hLine, EEquipmentState state);

		/// <summary>
		/// Chooses which device-state changes are reported to the window. The constructor passes
		/// zero for address states, so no address-state notifications are requested.
		/// </summary>
		[DllImport("coredll")]
		private static extern int lineSetStatusMessages(IntPtr hLine, ELineDevState lineState, int addressState);

		[DllImport("coredll")]
		private static extern int lineGetStatusMessages(IntPtr hLine, out ELineDevState lineState, out int addressState);

		[StructLayout(LayoutKind.Sequential)]
		private class LineDevStatus
		{
			public uint dwTotalSize;
			public uint dwNeededSize;
			public uint dwUsedSize;
			public uint dwNumOpens;
			public uint dwOpenMediaModes;
			public uint dwNumActiveCalls;
			public uint dwNumOnHoldCalls;
			public uint dwNumOnHoldPendCalls;
			public uint dwLineFeatures;
			public uint dwNumCallCompletions;
			public uint dwRingMode;
			public uint dwSignalLevel;
			public uint dwBatteryLevel;
			public uint dwRoamMode;
			public uint dwDevStatusFlags;
			public uint dwTerminalModesSize;
			public uint dwTerminalModesOffset;
			public uint dwDevSpecificSize;
			public uint dwDevSpecificOffset;
		}

		/// <summary>
		/// Same probe-then-buffer pair as lineGetNewCalls, used by GetStatus.
		/// </summary>
		[DllImport("coredll")]
		private static extern uint lineGetLineDevStatus(IntPtr hLine, LineDevStatus status);
		[DllImport("coredll")]
		private static extern uint lineGetLineDevStatus(IntPtr hLine, IntPtr pStatus);

		enum ERadioPresence
		{
			Present = 1,
			NotPresent = 2
		}

		[DllImport("cellcore")]
		private static extern int lineGetRadioPresence(IntPtr hLine, out ERadioPresence radioPrsence);

		[DllImport("cellcore")]
		private static extern int lineGetRegisterStatus(IntPtr hLine, out ECellRegistration reg);

		[DllImport("coredll")]
		private static extern int lineSetAppPriority(string appFilename, ELineMediaMode mediaMode, LineExtensionID extensionID, ELineRequestMode requestMode, string extensionName, uint priority);

		[DllImport("coredll")]
		private static extern int lineGetAppPriority(string appFilename, ELineMediaMode mediaMode, LineExtensionID extensionID, ELineRequestMode requestMode, string extensionName, out uint priority);
		
		[Flags]
		public enum ELineMediaMode
		{
			InteractiveVoice = 0x00000004,
		}

		[Flags]
		private enum ELineRequestMode
		{
			MakeCall = 0x00000001,
			MediaCall = 0x00000002,
			Drop = 0x00000004
		}

		private class LineExtensionID
		{
			public uint dwExtensionID0;
			public uint dwExtensionID1;
			public uint dwExtensionID2;
			public	uint dwExtensionID3;
		}

		[DllImport("cellcore")]
		public static extern int tapiRequestMakeCall(string destAddress, string appName, string calledParty, string comment);
		#endregion

		// Class members
		public event PhoneCallEventHandler CallEnded;
		public event PhoneCallEventHandler InfoChanged;
		public event PhoneCallEventHandler NewCall;
		public event EventHandler RadioStateChanged;
		public event RingEventHandler Ring;
		public event CallStateEventHandler StateChanged;
		public event EventHandler VolumeChanged;

		/// <summary>
		/// Maps each native call handle (IntPtr) to its PhoneCall. The conference call is never
		/// stored here; it lives only in m_conference.
		/// </summary>
		private HybridDictionary m_calls = new HybridDictionary();
		private PhoneCall m_conference;
		/// <summary>
		/// Set to IntPtr.Zero by Close, and GetStatus checks for that value before touching the
		/// line.
		/// </summary>
		private IntPtr m_tapi;
		private IntPtr m_hline;
		/// <summary>
		/// Last observed radio and registration state. WndProc compares fresh readings against
		/// these so RadioStateChanged fires only on a change.
		/// </summary>
		private bool m_radioOn;
		private bool m_canCall;
		/// <summary>
		/// Long-lived phone device used to read Volume and to forward VolumeChanged; Close releases
		/// it.
		/// </summary>
		private TapiPhone m_phone;
		private string m_appName;
		/// <summary>
		/// m_consult and m_hconf are filled by lineSetupConference or TSPI_lineCompleteTransfer.
		/// AddToConference needs m_hconf to be set first.
		/// </summary>
		private IntPtr m_consult;
		private IntPtr m_hconf;

		/// <summary>
		/// Tapi constructor.
		/// </summary>
		public Tapi(string appName)
		{
			// The order matters. MonitorTapi must run before GetHline, and m_hline must be set
			// before RadioOn and CanCall are read, because both query the line.
			m_appName = appName;
			m_tapi = MonitorTapi(Hwnd);
			m_hline = GetHline(m_tapi);
			m_radioOn = RadioOn;
			m_canCall = CanCall;
			m_phone = new TapiPhone(m_appName, false);
			m_phone.VolumeChanged += new EventHandler(m_phone_VolumeChanged);
			// Subscribes to ring and roam-mode device-state changes; these arrive in WndProc as
			// DevState messages.
			lineSetStatusMessages(m_hline, ELineDevState.Ringing | ELineDevState.RoamMode, 0);

			// Loads calls that already exist, so Calls is filled in before any call-state callback
			// arrives.
			GetNewCalls();
		}

		public void SetAppPriority()
		{
			string fileName = "TestDialer.exe";
			LineExtensionID extId = new LineExtensionID();
			uint priority;
			lineGetAppPriority(fileName, ELineMediaMode.InteractiveVoice, extId, 0, null, out priority);
		}

		/// <summary>
		/// Place a call.
		/// </summary>
		public void Call(string number)
		{
			tapiRequestMakeCall(number, m_appName, null, null);
		}

		/// <summary>
		/// Test if the radio is ready to place calls.
		/// </summary>
		public bool CanCall
		{
			get
			{
				ECellRegistration registration;
				int ret = lineGetRegisterStatus(m_hline, out registration);
				if (ret < 0)		// zero is success, an error is negative
					return false;
				// The result depends on the declared order of ECellRegistration: any value
				// numerically at or above RoamHome counts as ready to call.
				return registration >= ECellRegistration.RoamHome;
			}
		}

		/// <summary>
		/// Get a list of current calls.
		/// </summary>
		public PhoneCall[] Calls
		{
			get
			{
				// An empty list gives a zero-length array, never null.
				if (m_calls.Count == 0)
					return new PhoneCall[0];
				PhoneCall[] calls = new PhoneCall[m_calls.Count];
				// Copies the values into a snapshot array, so later changes to m_calls do not
				// affect it. The conference call is not included.
				m_calls.Values.CopyTo(calls, 0);
				return calls;
			}
		}

		public void Close()
		{
			// After this, m_tapi is zero and GetStatus returns null.
			UnmonitorTapi(m_tapi);
			m_tapi = IntPtr.Zero;
			// Removing with a new delegate works because delegates compare equal when they have
			// the same target and method.
			m_phone.VolumeChanged -= new EventHandler(m_phone_VolumeChanged);
			m_phone.Close();		// the phone device the constructor opened
		}

		public PhoneCall Conference
		{
			get
			{
				return m_conference;
			}
		}

		public void Finish(PhoneCall call)
		{
			IntPtr hconf;
			lineCompleteTransfer(call.HCall, m_consult, out hconf, ELineTransferMode.Conference);
		}

		public bool CreateConference(PhoneCall call1, PhoneCall call2)
		{
			// A zero or positive result counts as success. The conference handle is written
			// straight into m_hconf for later use by AddToConference.
			int ret = TSPI_lineCompleteTransfer(10, call1.HCall, call2.HCall, out m_hconf, ELineTransferMode.Conference);
			return ret >= 0;
		}

		public bool CreateConference(PhoneCall call)
		{
			LineCallParams callParams = new LineCallParams();
			// dwTotalSize must equal the marshalled header size, because no variable part follows
			// the structure.
			callParams.dwCallParamFlags = ELineCallParamFlags.Idle;
			callParams.dwTotalSize = (uint)Marshal.SizeOf(typeof(LineCallParams));

			// On success the native call returns both a conference handle and a consultation call
			// handle. The consultation call is dropped and deallocated at once, leaving only
			// m_hconf for AddToConference.
			int ret = lineSetupConference(call.HCall, m_hline, out m_hconf, out m_consult, 3, callParams);
			if (ret >= 0)
			{
				ret = lineDrop(m_consult, null, 0);
				ret = lineDeallocateCall(m_consult);
				m_consult = IntPtr.Zero;
			}
			// When setup succeeded, this reflects lineDeallocateCall; otherwise it is the setup
			// result.
			return ret >= 0;
		}

		public bool AddToConference(PhoneCall call)
		{
			// Relies on m_hconf having been set by one of the CreateConference overloads.
			int ret = lineAddToConference(m_hconf, call.HCall);
			return ret >= 0;
		}

		/// <summary>
		/// Test / set the radio mute state.
		/// </summary>
		public bool Mute
		{
			get
			{
				EMuteState state;
				int ret = lineGetMuteState(m_hline, out state);
				// Muted only when the query succeeds and the state is exactly Enabled.
				return ret == 0 && state == EMuteState.Enabled;
			}
			set
			{
				EMuteState state = value ? EMuteState.Enabled : EMuteState.Disabled;
				lineSetMuteState(m_hline, state);
			}
		}

		/// <summary>
		/// Test if the phone actually has a radio.
		/// </summary>
		public bool RadioPresent
		{
			get
			{
				ERadioPresence radio;
				int res = lineGetRadioPresence(m_hline, out radio);
				return res == 0 && radio == ERadioPresence.Present;
			}
		}

		/// <summary>
		/// Test radio state / set the radio state.
		/// </summary>
		public bool RadioOn
		{
			get
			{
				EEquipmentState equip;
				ERadioState radio;
				int res = lineGetEquipmentState(m_hline, out equip, out radio);
				return res == 0 && radio == ERadioState.On;
			}
			set
			{
				// Reads the current state first, so no native call is made when it already
				// matches.
				if (RadioOn == value)
					return;
				// true selects Full equipment state and false selects Minimum.
				EEquipmentState state = value ? EEquipmentState.Full : EEquipmentState.Minimum;
				lineSetEquipmentState(m_hline, state);
			}
		}

		public bool SpeakerPhone
		{
			get
			{
				int mode;
				SHGetSpeakerMode(out mode);
				return false;
			}
		}

		public static string VoiceMailNumber
		{
			get
			{
				// The native call gets a 50-character buffer; any nonzero result is returned as
				// null.
				StringBuilder num = new StringBuilder(50);
				int res = GetVoiceMailNumber(num);
				if (res != 0)
					return null;
				return num.ToString();
			}
		}

		public int Volume
		{
			get
			{
				return m_phone.Volume;
			}
			set
			{
				// Opens a separate TapiPhone, passing true where the constructor's device was
				// opened with false, sets the volume, then closes it again.
				TapiPhone p = new TapiPhone(m_appName, true);
				p.Volume = value;
				p.Close();
			}
		}

		public IntPtr[] GetRelatedCalls(PhoneCall call)
		{
			// Two-pass read. If the probe fails, null is returned. Otherwise a buffer of
			// dwNeededSize plus 10 bytes is allocated and the header is copied in with the new
			// dwTotalSize; for example, a need of 32 bytes gives a 42-byte buffer with dwTotalSize
			// 42. The second call fills in the handles.
			LineCallList list = new LineCallList();
			int ret = lineGetConfRelatedCalls(call.HCall, list);
			if (ret != 0)
				return null;
			uint size = list.dwNeededSize + 10;
			IntPtr p = LocalAlloc(LPTR, size);
			list.dwTotalSize = size;
			Marshal.StructureToPtr(list, p, false);
			ret = lineGetConfRelatedCalls(call.HCall, p);
			list = (LineCallList)Marshal.PtrToStructure(p, typeof(LineCallList));
			IntPtr[] rval = GetCallHandles(p);
			// Freed only after GetCallHandles has copied the handles into a managed array.
			LocalFree(p);
			return rval;
		}

		private void AddCall(PhoneCall call)
		{
			// Only one conference call is tracked; a later conference call replaces the earlier
			// one.
			if (call.IsConferenceCall)
			{
				m_conference = call;
				return;
			}
			// HybridDictionary.Add throws ArgumentException if this handle is already present.
			m_calls.Add(call.HCall, call);
		}

		private void RemoveCall(PhoneCall call)
		{
			// Mirrors AddCall: the conference call is cleared from its own field rather than
			// removed from m_calls.
			if (call == m_conference)
			{
				m_conference = null;
				return;
			}
			m_calls.Remove(call.HCall);
		}

		private void GetNewCalls()
		{
			// Same two-pass read as GetRelatedCalls, with 100 bytes of slack, using line scope and
			// address 0. If the probe fails, the method returns and m_calls is left unchanged.
			LineCallList list = new LineCallList();
			int ret = lineGetNewCalls(m_hline, 0, ELineCallSelect.Line, list);
			if (ret != 0)
				return;
			uint size = list.dwNeededSize + 100;
			IntPtr p = LocalAlloc(LPTR, size);
			list.dwTotalSize = size;
			Marshal.StructureToPtr(list, p, false);
			ret = lineGetNewCalls(m_hline, 0, ELineCallSelect.Line, p);
			list = (LineCallList)Marshal.PtrToStructure(p, typeof(LineCallList));
			IntPtr[] handles = GetCallHandles(p);
			for (int i = 0; i < handles.Length; i++)
			{
				IntPtr call = handles[i];
				PhoneCall pc = new PhoneCall(call);
				// Reads each handle's current state so that idle calls are skipped and not added.
				PhoneCall.LineCallStatus cstat = PhoneCall.GetCallStatus(call);
				pc.SetState(cstat.callState);
				if (pc.State != ECallState.Idle)
				{
					AddCall(pc);
				}
			}
			LocalFree(p);
			// Runs after every call has been added, so the conference call is already in
			// m_conference wherever it appeared in the list.
			foreach (PhoneCall c in m_calls.Values)
			{
				if (c.State == ECallState.Conferenced)
					c.SetConference(m_conference);
			}
		}

		/// <summary>
		/// Reads the header from the native block, then copies dwCallsNumEntries 32-bit ints
		/// starting at dwCallsOffset and widens each to IntPtr. For example, offset 24 and 2
		/// entries read 8 bytes at pList+24. A count of zero or less gives an empty array, never
		/// null.
		/// </summary>
		private IntPtr[] GetCallHandles(IntPtr pList)
		{
			LineCallList list = (LineCallList)Marshal.PtrToStructure(pList, typeof(LineCallList));
			IntPtr[] handles = new IntPtr[0];
			if (list.dwCallsNumEntries > 0)
			{
				IntPtr ptr = (IntPtr)((int)pList + list.dwCallsOffset);
				int[] calls = new int[list.dwCallsNumEntries];
				Marshal.Copy(ptr, calls, 0, list.dwCallsNumEntries);
				handles = new IntPtr[calls.Length];
				for (int i = 0; i < calls.Length; i++)
				{
					handles[i] = (IntPtr)calls[i];
				}
			}
			return handles;
		}

		/// <summary>
		/// Get the status of the TAPI device
		/// </summary>
		private LineDevStatus GetStatus()
		{
			// Returns null once Close has run.
			if (m_tapi == IntPtr.Zero)
				return null;
			LineDevStatus status = new LineDevStatus();
			status.dwTotalSize = (uint)Marshal.SizeOf(typeof(LineDevStatus));
			uint r = lineGetLineDevStatus(m_hline, status);
			// If the header was too small, the method allocates dwNeededSize bytes, writes the
			// header with the updated total size and retries. The buffer's contents replace status
			// only if the retry returns zero; otherwise the probe's values are returned.
			if (r == LINEERR_STRUCTURETOOSMALL)
			{
				IntPtr p = LocalAlloc(LPTR, status.dwNeededSize);
				status.dwTotalSize = status.dwNeededSize;
				Marshal.StructureToPtr(status, p, false);
				r = lineGetLineDevStatus(m_hline, p);
				if (r == 0)
					status = (LineDevStatus)Marshal.PtrToStructure(p, typeof(LineDevStatus));
				LocalFree(p);
			}
			else if (r != 0)
				return null;
			return status;
		}

		/// <summary>
		/// Re-raises the phone device's volume change with this Tapi as the sender.
		/// </summary>
		private void m_phone_VolumeChanged(object sender, EventArgs e)
		{
			if (VolumeChanged != null)
				VolumeChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// TAPI callback for call state change
		/// </summary>
		private void OnCallStateChanged(IntPtr hcall, int[] param)
		{
			// param[1] holds the new call state. The handle is looked up first in m_calls, then
			// checked against the conference call.
			ECallState state = (ECallState)param[1];
			PhoneCall call = (PhoneCall)m_calls[hcall];
			if (call == null && m_conference != null && m_conference.HCall == hcall)
			{
				call = m_conference;
			}
			if (call == null)
			{
				// An unknown handle gets a new PhoneCall, added through AddCall, before NewCall is
				// raised, so handlers can already find it.
				call = new PhoneCall(hcall);
				AddCall(call);
				call.SetState(state);
				if (NewCall != null)
					NewCall(this, new PhoneCallEventArgs(call));
			}
			else
			{
				call.SetState(state);
			}
			if (state == ECallState.Conferenced)
			{
				call.SetConference(m_conference);
			}
			// StateChanged is raised for every state message, including Idle, before the call is
			// removed.
			if (StateChanged != null)
				StateChanged(this, new CallStateEventArgs(call, state));
			if (state == ECallState.Idle)
			{
				// The call is removed before CallEnded so that Calls no longer includes it inside
				// handlers. The native handle is deallocated only after those handlers have
				// returned.
				RemoveCall(call);
				if (CallEnded != null)
					CallEnded(this, new PhoneCallEventArgs(call));
				lineDeallocateCall(hcall);
			}
		}

		/// <summary>
		/// TAPI callback for changes in call information
		/// </summary>
		private void OnCallInfoChanged(IntPtr hcall, int[] param)
		{
			// Only m_calls is searched, so info changes for the conference call raise no event.
			PhoneCall call = (PhoneCall)m_calls[hcall];
			if (call != null)
			{
				call.UpdateCallInfo();
				if (InfoChanged != null)
					InfoChanged(this, new PhoneCallEventArgs(call));
			}
		}

		/// <summary>
		/// TAPI callback for changes in device state
		/// </summary>
		private void OnDevStateChanged(IntPtr hcall, int[] param)
		{
			ELineDevState state = (ELineDevState)param[1];
			switch (state)
			{
				// Picks the first call in the Offering state, in the dictionary's enumeration
				// order. param[3] is passed on as the ring count. No event is raised if no call is
				// offering.
				case ELineDevState.Ringing:
					PhoneCall call = null;
					foreach (PhoneCall c in m_calls.Values)
					{
						if (c.State == ECallState.Offering)
						{
							call = c;
							break;
						}
					}
					if (Ring != null && call != null)
						Ring(this, new RingEventArgs(call, param[3]));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Communication point with TAPI
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// The base handler runs first; messages below 0x400 are not line callbacks and stop
			// here.
			base.WndProc(ref m);
			if (m.Msg < 0x400)
				return;
			CallbackMessage message = (CallbackMessage)(m.Msg - 0x400);
			int[] param = new int[4];
			// LParam points to four ints: [0] the call handle, [1] the new state, and [3], which
			// OnDevStateChanged uses as the ring count.
			Marshal.Copy(m.LParam, param, 0, 4);
			IntPtr hcall = (IntPtr)param[0];
			switch (message)
			{
				case CallbackMessage.CallState:
					OnCallStateChanged(hcall, param);
					break;
				case CallbackMessage.CallInfo:
					OnCallInfoChanged(hcall, param);
					break;
				case CallbackMessage.DevState:
					OnDevStateChanged(hcall, param);
					break;
				case CallbackMessage.DevSpecific:
					// Re-queries the radio and registration state and updates the cached values
					// before raising the event, so handlers that read RadioOn or CanCall see the
					// new values.
					bool on = RadioOn;
					bool can = CanCall;
					if (on != m_radioOn || can != m_canCall)
					{
						m_radioOn = on;
						m_canCall = can;
						if (RadioStateChanged != null)
							RadioStateChanged(this, EventArgs.Empty);
					}
					break;
				// Reply messages and any unlisted values are ignored.
				case CallbackMessage.Reply:
					break;
			}
		}
	}
}
