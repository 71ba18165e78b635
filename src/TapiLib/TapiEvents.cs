using System;

namespace TapiLib
{
	#region Event Arguments
	/// <summary>
	/// Define event arguments for a phone call.
	/// </summary>
	public class PhoneCallEventArgs : EventArgs
	{
		private PhoneCall m_call;
		/// <summary>
		/// PhoneCallEventArgs constructor.
		/// </summary>
		public PhoneCallEventArgs(PhoneCall call)
		{
			// Stored without a null check, so Call may return null.
			m_call = call;
		}
		/// <summary>
		/// Retrieve the call.
		/// </summary>
		public PhoneCall Call
		{
			get
			{
				return m_call;
			}
		}
	}

	/// <summary>
	/// Event arguments for a change in call state.
	/// </summary>
	public class CallStateEventArgs : PhoneCallEventArgs
	{
		private ECallState m_state;
		/// <summary>
		/// State is fixed at construction, so handlers see this value even if the call changes
		/// afterwards.
		/// </summary>
		public CallStateEventArgs(PhoneCall call, ECallState state) : base(call)
		{
			m_state = state;
		}
		/// <summary>
		/// Retrieve the new state of the call.
		/// </summary>
		public ECallState State
		{
			get
			{
				return m_state;
			}
		}
	}

	/// <summary>
	/// Event arguments for a ring event.
	/// </summary>
	public class RingEventArgs : PhoneCallEventArgs
	{
		private int m_numRings;
		/// <summary>
		/// Internal, so only TapiLib can raise ring events; numRings is stored without any range
		/// check.
		/// </summary>
		internal RingEventArgs(PhoneCall call, int numRings) : base(call)
		{
			m_numRings = numRings;
		}
		/// <summary>
		/// Retrieve the number of ringer rings that have occurred.
		/// </summary>
		public int NumRings
		{
			get
			{
				return m_numRings;
			}
		}
	}
	#endregion
}
