/*
 * Tests the time-limited trial and the registration key. FirstRunWas writes a first-run date into
 * the registry in the form Registration reads, so tests can set how long ago the trial began. The
 * trial lasts 31 days counting the first day, and once it is over the app stops at the nag screen
 * instead of the tabs.
 */
using System;
using System.IO;
using HacksAndHelpers;
using NUnit.Framework;
using TellyPlugin;
using WinCE;

namespace Tests
{
	public class TrialTests
	{
		// the first run's date, in the registry as Registration keeps it
		static void FirstRunWas(DateTime date)
		{
			KeyBuilder kb = new KeyBuilder();
			// Opens the key under HKEY_LOCAL_MACHINE at the path from KeyBuilder, with true as the
			// third argument.
			Registry reg = new Registry(Registry.RootKey.HKEY_LOCAL_MACHINE, @"\" + kb.Dir, true);
			reg.SetValue(kb.App, kb.AppName);
			// Each part is stored as its complement and packed into decimal digits: month 3 gives
			// 97 and day 5 gives 95, so the last four digits are 9795, with the year's complement
			// in front.
			reg.SetValue(kb.Data, (10000 - date.Year) % 10000 * 10000 + (100 - date.Month) % 100 * 100 + (100 - date.Day) % 100);
			// The key is disposed at once so Registration, created separately, reads the value
			// just written.
			reg.Dispose();
		}

		static string KeyFile
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(Registration).Assembly.Location), "Pelroren Telly.dll"); }
		}

		[Test]
		public void Trial_FirstDayGoesToTheTabsAnExpiredTrialStopsAtTheNagScreen()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Assert.IsNotNull(Device.Find<SpeedDialScreen>(app));
				Assert.IsNull(Device.Field<JalbeVan.View>(Device.Find<TellyApp>(app), "m_dialogView"));
			}

			Device.Fresh();
			FirstRunWas(DateTime.Now.AddDays(-40));
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				NagScreen nag = Device.Find<NagScreen>(app);
				// On an expired trial the nag screen is the dialog that is up, and no speed dial
				// page is built behind it.
				Assert.AreSame(nag, Device.Field<JalbeVan.View>(Device.Find<TellyApp>(app), "m_dialogView"));
				Assert.AreEqual("This trial has expired", Device.Field<string>(nag, "m_prompt"));
				Assert.IsNull(Device.Find<SpeedDialScreen>(app));
			}
		}

		[Test]
		public void Registration_CountsTheDaysLeftFromTheFirstRun()
		{
			Device.Fresh();
			Registration registration = new Registration();
			// With no stored date the first run is today, so all 31 days remain.
			Assert.AreEqual(31, registration.NumberOfDaysLeft);		// the first run is today
			Assert.IsTrue(registration.FirstDay);

			FirstRunWas(DateTime.Now.AddDays(-10));
			// Ten days ago gives 31 - 10 = 21. The same object is asked again, so the count is
			// read anew on each call.
			Assert.AreEqual(21, registration.NumberOfDaysLeft);
			Assert.IsFalse(registration.FirstDay);

			DateTime lastNewYearsEve = new DateTime(DateTime.Now.Year - 1, 12, 31);
			FirstRunWas(lastNewYearsEve);
			// A first run on the last day of the previous year tests a count across the year
			// change, clamped at zero.
			Assert.AreEqual(Math.Max(0, 31 - (DateTime.Now - lastNewYearsEve).Days), registration.NumberOfDaysLeft);

			FirstRunWas(DateTime.Now.AddDays(-40));
			// Forty days ago gives 31 - 40 below zero, which is clamped to 0.
			Assert.AreEqual(0, registration.NumberOfDaysLeft);
		}

		[Test]
		public void Registration_RefusesAWrongKeyAndNeedsTheKeyFile()
		{
			Device.Fresh();
			Registration registration = new Registration();
			Assert.AreEqual("Jane Doe", registration.OwnerName);
			Assert.IsFalse(File.Exists(KeyFile));
			Assert.IsFalse(registration.IsFullyRegistered);

			// A wrong key writes no key file and leaves the registration incomplete.
			registration.TryKey("12345");
			Assert.IsFalse(File.Exists(KeyFile));
			Assert.IsFalse(registration.IsFullyRegistered);
		}

		[Test]
		public void NagScreen_RegisterLaterGivesTheKeysBackToTheForm()
		{
			Device.Fresh();
			FirstRunWas(DateTime.Now.AddDays(-10));
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				// Four seconds pass before the nag screen shows its buttons, so the tap below has
				// something to hit.
				Device.Run(4000);		// the nag screen's buttons come up
				Device.Tap(app, 172, 153);		// Register Later
				Device.Tap(app, 18, 32);		// the Keypad tab
				Device.Tap(app, 139, 165);		// 5
				Device.Key(app, 0xFFC0);		// F3: Talk
				// Getting to the confirm screen shows that Register Later returned the keys to the
				// form and the keypad.
				Assert.IsInstanceOf<ConfirmingScreen>(Device.Field<JalbeVan.View>(Device.Find<CallStatusScreen>(app), "m_currentView"));
			}
		}
	}
}
