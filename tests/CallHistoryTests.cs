/*
 * Takes an unanswered incoming call on the running program, then checks two things: opening the
 * Call Log tab removes the missed-call icon, and holding an entry in the Missed Calls list opens a
 * confirm screen for that entry's contact whose Dial tap dials its number.
 */
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	public class CallHistoryTests
	{
		[Test]
		public void CallLog_ShowsTheMissedCallsAndCallsOneBack()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Network("ring 425-555-0199");	// rings out unanswered: the missed-call icon lights
				Device.Run(1000);
				Device.Network("hangup");
				Device.Run(1000);
				Device.Tap(app, 90, 32);		// the Call Log tab
				StringAssert.Contains("missed-call icon removed", Device.LogText);
				Device.Tap(app, 60, 82);		// Missed Calls
				Device.Hold(app, 60, 110);		// Dan Diaz's call
				// The confirm screen is read through the call status screen's private
				// m_currentView field, as the other call tests do.
				ConfirmingScreen confirm = Device.Field<JalbeVan.View>(Device.Find<CallStatusScreen>(app), "m_currentView") as ConfirmingScreen;
				Assert.AreEqual("Diaz, Dan", confirm.PotentialCall.Name);
				Device.Tap(app, 120, 209);
				StringAssert.Contains("dial 206-555-0131", Device.LogText);
			}
		}
	}
}
