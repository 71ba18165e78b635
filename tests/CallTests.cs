/*
 * Each test starts a fresh device, opens the plug-in through Telly and drives it with taps at
 * screen coordinates and with network commands appended to the phone file. It checks the plug-in's
 * screens by reading private fields, and what the handset did in the device log. Calls go from the
 * keypad through a confirm screen and a Dial tap. Answer and hangup arrive from the network, each
 * followed by a Run so the program can take them in.
 */
using System.IO;
using JalbeVan;
using NUnit.Framework;
using TellyPlugin;
using View = JalbeVan.View;

namespace Tests
{
	public class CallTests
	{
		/// <summary>
		/// Starts the program and taps (60, 40), the step each call test takes before reaching the
		/// plug-in's tabs.
		/// </summary>
		static MellaTo.MellaTo Telly()
		{
			MellaTo.MellaTo app = Device.Start();
			Device.Tap(app, 60, 40);
			return app;
		}

		/// <summary>
		/// The view the call status screen shows now, or null once a call has ended, as the
		/// outgoing call test expects after hangup.
		/// </summary>
		static View CallScreen(MellaTo.MellaTo app)
		{
			return Device.Field<View>(Device.Find<CallStatusScreen>(app), "m_currentView");
		}

		[Test]
		public void Keypad_TypesANumberAndTalkCallsIt()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Telly())
			{
				Device.Tap(app, 18, 32);		// the Keypad tab
				KeyPadScreen keypad = Device.Find<KeyPadScreen>(app);
				Device.Tap(app, 139, 165);		// 5
				Device.Tap(app, 193, 110);		// 3
				Device.Tap(app, 85, 270);		// *
				Device.Tap(app, 25, 131);		// backspace
				Device.Tap(app, 139, 270);		// 0
				// Backspace took off the star, so the number is 5, 3, 0 in tap order.
				Assert.AreEqual("530", Device.Field<string>(keypad, "m_number"));

				Device.Tap(app, 25, 227);		// talk
				Assert.IsInstanceOf<ConfirmingScreen>(CallScreen(app));
				Device.Tap(app, 120, 209);		// Dial
				StringAssert.Contains("dial 530", Device.LogText);
			}
		}

		[Test]
		public void Keypad_TalkBeforeAnyDigitGoesToTheConfirmScreenAndTheProgramRunsOn()
		{
			Device.Fresh();
			System.Exception died = null;
			System.UnhandledExceptionEventHandler dies = (s, e) => died = (System.Exception)e.ExceptionObject;	// it would end the program
			System.AppDomain.CurrentDomain.UnhandledException += dies;
			using (MellaTo.MellaTo app = Telly())
			{
				Device.Tap(app, 18, 32);
				Device.Tap(app, 25, 227);		// talk: the caller's name is looked up beside the confirm screen
				Device.Run(500);
				Assert.IsInstanceOf<ConfirmingScreen>(CallScreen(app));
			}
			// The handler comes off before the assert, so a failing test leaves none attached for
			// later tests.
			System.AppDomain.CurrentDomain.UnhandledException -= dies;
			Assert.IsNull(died);
		}

		[Test]
		public void Calls_LeaveTheHandsetVolumeAsSet()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Telly())
			{
				// Two full calls, keypad to hangup; the assertion below passes only if the two
				// calls together wrote exactly one volume line to the log.
				for (int call = 0; call < 2; call++)
				{
					Device.Tap(app, 18, 32);
					Device.Tap(app, 139, 165);
					Device.Tap(app, 25, 227);
					Device.Tap(app, 120, 209);
					Device.Network("answer");
					Device.Run(500);
					Device.Network("hangup");
					Device.Run(500);
				}
				CollectionAssert.AreEqual(new string[] { "volume 65000" }, System.Array.FindAll(Device.Handset.Split('\n'), l => l.StartsWith("volume")));
			}
		}

		[Test]
		public void OutgoingCall_ConnectsTalksAndEndsInTheCallLog()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Telly())
			{
				Device.Tap(app, 18, 32);
				Device.Tap(app, 139, 165);
				Device.Tap(app, 25, 227);
				Device.Tap(app, 120, 209);
				Assert.IsInstanceOf<ConnectingScreen>(CallScreen(app));

				Device.Network("answer");
				Device.Run(500);
				Assert.IsInstanceOf<TalkingScreen>(CallScreen(app));

				Device.Network("hangup");
				Device.Run(500);
				Assert.IsNull(CallScreen(app));
				// The seeded log yields four entries in
				// ContactsTests.CallLog_ReadsTheDeviceCallLog, so index 4 is the line this call
				// added.
				StringAssert.StartsWith("outgoing", File.ReadAllLines(Path.Combine(Device.Folder, "calllog.txt"))[4]);
			}
		}

		[Test]
		public void IncomingCall_RingsWithTheCallersNameAndIsAnswered()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Telly())
			{
				Device.Network("ring 206-555-0112");
				Device.Run(1500);
				RingingScreen ringing = CallScreen(app) as RingingScreen;
				Assert.IsNotNull(ringing);
				Assert.AreEqual("Baker, Bob", ringing.PotentialCall.Name);

				Device.Tap(app, 64, 258);		// Answer
				StringAssert.Contains("answer 206-555-0112", Device.LogText);
				Assert.IsInstanceOf<TalkingScreen>(CallScreen(app));
			}
		}
	
		[Test]
		public void CallToTheVoicemailNumber_IsKnownAsVoicemail()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Telly())
			{
				Device.Tap(app, 18, 32);
				foreach (char digit in "2065550100")
				{
					// Position on the keypad grid: '2' gives k = 1, so x = 85 + 54 = 139 in the
					// first row at y = 110; '0' gives k = 10, so x = 139 at y = 270.
					int k = "123456789*0#".IndexOf(digit);
					Device.Tap(app, 85 + 54 * (k % 3), new int[] { 110, 165, 220, 270 }[k / 3]);
				}
				Assert.AreEqual("2065550100", Device.Field<string>(Device.Find<KeyPadScreen>(app), "m_number"));
				Device.Tap(app, 25, 227);
				Device.Tap(app, 120, 209);
				Device.Network("answer");
				Device.Run(500);
				Assert.IsInstanceOf<VMMainMenuScreen>(CallScreen(app));
			}
		}
	}
}
