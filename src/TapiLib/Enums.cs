/*
 * Defines the telephony enums for caller ID, call state, call origin, cell registration and call
 * type. ECallerIDType, ECallState and ECallOrigin use single-bit values, so members can be
 * combined and tested with bitwise AND. ECellRegistration, ECallType and ECallerIdType are
 * sequential codes instead.
 */
namespace TapiLib
{
	public enum ECallerIDType
	{	
		Blocked		    = 0x00000001,
		OutOfArea		= 0x00000002,
		Name		    = 0x00000004,
		Address		    = 0x00000008,
		Partial		    = 0x00000010,
		Unknown		    = 0x00000020,
		Unavail		    = 0x00000040,
	}

	public enum ECallState
	{
		Idle		    = 0x00000001,
		Offering	    = 0x00000002,
		Accepted	    = 0x00000004,
		DialTone	    = 0x00000008,
		Dialing		    = 0x00000010,
		RingBack	    = 0x00000020,
		Busy		    = 0x00000040,
		SpecialInfo	    = 0x00000080,
		Connected	    = 0x00000100,
		Proceeding	    = 0x00000200,
		OnHold		    = 0x00000400,
		Conferenced	    = 0x00000800,
		OnHoldPendConf	= 0x00001000,
		OnHoldPendTransfer = 0x00002000,
		Disconnected	= 0x00004000,
		Unknown		    = 0x00008000,
	}

	public enum ECallOrigin
	{
		Outbound	    = 0x00000001,
		Internal	    = 0x00000002,
		External	    = 0x00000004,
		/// <summary>
		/// Unknown is 0x10, which skips the 0x08 bit after External.
		/// </summary>
		Unknown		    = 0x00000010,
		Unavail		    = 0x00000020,
		Conference	    = 0x00000040,
		Inbound		    = 0x00000080,
	}

	/// <summary>
	/// Registration values are plain counts, not bits. CanCall and RoamHome both alias Home (5), so
	/// converting 5 back to a name may give any of the three.
	/// </summary>
	public enum ECellRegistration
	{
		Unknown		    = 0x00000001,
		Denied		    = 0x00000002,
		Unregistered    = 0x00000003,
		Attempting	    = 0x00000004,
		Home		    = 0x00000005,
		Roam		    = 0x00000006,
		Digital		    = 0x00000007,
		Analog		    = 0x00000008,

		// Alias for above - based on what registration allows.
		CanCall	        = 0x00000005,
		RoamHome	    = 0x00000005,
	}



	public enum ECallType
	{
		/// <summary>
		/// Missed is 0, so an unassigned ECallType field reads as Missed.
		/// </summary>
		Missed		    = 0x00000000,
		Incoming	    = 0x00000001,
		Outgoing	    = 0x00000002,
	}



	/// <summary>
	/// ECallerIdType differs from ECallerIDType only in letter case, and is a three-value code
	/// rather than flags.
	/// </summary>
	public enum ECallerIdType
	{
		Unavailable		= 0x00000000,
		Blocked 		= 0x00000001,
		Available		= 0x00000002,
	}
}
