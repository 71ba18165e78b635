/*
 * Tests the tools on the settings screen, each reached through Settings, which starts the app,
 * passes the chooser and taps the gears. Tests build their input on disk or in the app's state,
 * tap the tool and then check the file, the handset log or the contacts database. Files the tests
 * create are deleted in finally blocks so later tests see only the standard theme.
 */
using System;
using System.IO;
using System.Text;
using JalbeVan;
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	// The settings screen's tools: themes, ringtones, keyguard, tell a friend
	public class ToolsTests
	{
		/// <summary>
		/// Folder of the test assembly; the themes folder, theme.txt and MellaTo.htm are all looked
		/// up under it.
		/// </summary>
		static string Bin = Path.GetDirectoryName(typeof(Device).Assembly.Location);

		static MellaTo.MellaTo Settings()
		{
			MellaTo.MellaTo app = Device.Start();
			Device.Tap(app, 60, 40);
			Device.Tap(app, 225, 32);		// gears
			return app;
		}

		[Test]
		public void ThemeChooser_ListsTheThemesAndSwitchesToThePickedOne()
		{
			Device.Fresh();
			// a second theme: the standard one under another name, in a file named otherwise
			byte[] dll = File.ReadAllBytes(Path.Combine(Bin, "themes", "standard.dll"));
			// Both names are eight characters, so their UTF-16 forms are both 16 bytes and the
			// patched DLL keeps its size and layout.
			byte[] from = Encoding.Unicode.GetBytes("standard"), to = Encoding.Unicode.GetBytes("midnight");
			// Scans every byte offset where a whole 16-byte match still fits; checking the first
			// byte first avoids decoding at most offsets, and each match is overwritten in place.
			for (int i = 0; i + from.Length <= dll.Length; i++)
				if (dll[i] == from[0] && Encoding.Unicode.GetString(dll, i, from.Length) == "standard")
					Array.Copy(to, 0, dll, i, to.Length);
			string second = Path.Combine(Bin, "themes", "night.dll"), notATheme = Path.Combine(Bin, "themes", "engine.dll");
			File.WriteAllBytes(second, dll);
			// engine.dll is placed in the themes folder but lacks the theme type, so the chooser
			// must skip it.
			File.Copy(Path.Combine(Bin, "jalbevantheme.dll"), notATheme, true);		// a DLL without the theme type
			try
			{
				using (MellaTo.MellaTo app = Settings())
				{
					Device.Tap(app, 62, 226);		// Theme
					ThemeChooserScreen chooser = Device.Find<ThemeChooserScreen>(app);
					ItemCollection themes = Device.Field<ItemCollection>(chooser, "m_items");
					// Two entries: standard and the patched midnight; engine.dll is left out.
					Assert.AreEqual(2, themes.Count);
					// The list order is not assumed, so the row of midnight is looked up by name.
					int index = ((Item)themes[0]).Name == "midnight" ? 0 : 1;
					int height = ((Item)themes[0]).ItemHeight(2, chooser.Theme);
					// Taps the middle of that row: with height 40 and index 1, y is 47 + 40 + 20 =
					// 107. The same point is tapped twice.
					Device.Tap(app, 60, 47 + index * height + height / 2);
					Device.Tap(app, 60, 47 + index * height + height / 2);
					// The chosen theme's path is written to theme.txt and also becomes the running
					// theme's DLL.
					Assert.AreEqual(second, File.ReadAllText(Path.Combine(Bin, "theme.txt")).Trim());
					Assert.AreEqual(second, Device.Find<TellyApp>(app).TellyTheme.ThemeDLL);
				}
			}
			finally
			{
				File.Delete(second);
				File.Delete(notATheme);
				File.Delete(Path.Combine(Bin, "theme.txt"));
			}
		}

		[Test]
		public void Ringtones_AContactsRingtoneIsSavedInTheContactsDatabaseAndPlayed()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Settings())
			{
				Device.Tap(app, 180, 226);		// Ringtones
				Device.Tap(app, 50, 78);		// Ann Adams: the previous ringtone
				StringAssert.Contains("PlayMedia /windows/rings/Ring-Tones.wma", Device.Handset);

				int percent = 0;
				// A new Contacts object is built from the engine's pages manager, so the ringtone
				// is checked as stored in the database and not in the screen's copy.
				Contacts contacts = new Contacts(ref percent, Device.Field<PelrorenPagesEngine>(app, "m_core").PelrorenPagesManager);
				StringAssert.EndsWith("Ring-Tones.wma", ((Contact)contacts.Everything[0]).RingTone);
			}
		}

		[Test]
		public void Keyguard_LocksWhenIdleAndOnlyOneTwoThreeUnlocksToTheMissedCalls()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				// A ring followed by a hangup with no answer leaves a missed call.
				Device.Network("ring 425-555-0199");		// rings out unanswered
				Device.Run(1000);
				Device.Network("hangup");
				Device.Run(1000);
				PelrorenPagesManager ppm = Device.Field<PelrorenPagesEngine>(app, "m_core").PelrorenPagesManager;
				// m_ticksUntilIdle is private, so reflection sets it to 1 to make the next tick
				// count as the end of the idle time.
				typeof(PelrorenPagesManager).GetField("m_ticksUntilIdle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ppm, 1);
				Device.Run(1500);		// a second without a gesture: that was the last of the 45
				KeyGaurdScreen keyguard = Device.Find<KeyGaurdScreen>(app);
				Assert.IsTrue(keyguard.Locked);

				Device.Tap(app, 64, 100);		// 1
				Device.Tap(app, 118, 100);		// 2
				// The second 2 breaks the sequence, so 1 2 2 3 leaves the keyguard locked.
				Device.Tap(app, 118, 100);		// 2: wrong
				Device.Tap(app, 172, 100);		// 3
				Assert.IsTrue(keyguard.Locked);

				Device.Tap(app, 64, 100);
				Device.Tap(app, 118, 100);
				Device.Tap(app, 172, 100);
				Assert.IsFalse(keyguard.Locked);
				Assert.IsNull(Device.Field<JalbeVan.View>(Device.Find<TellyApp>(app), "m_dialogView"));
				// Unlocking after a missed call closes any dialog and opens the call history page.
				Assert.IsInstanceOf<CallHistoryScreen>(Device.Field<TabbedViewCollection>(Device.Find<TellyApp>(app), "m_tabbedViewCollection").CurrentView);

				// with the contacts tab hidden, the call history's tab is the second
				Device.Tap(app, 225, 32);		// gears
				// Hiding Contact Browser shifts the later tabs left, so this checks that the call
				// history is found by its page and not by a fixed tab slot.
				Device.Tap(app, 20, 71);		// Contact Browser: off
				Device.Tap(app, 178, 278);		// Exit
				Device.Network("ring 425-555-0198");
				Device.Run(1000);
				Device.Network("hangup");
				Device.Run(1000);
				Device.Tap(app, 225, 32);
				// The keyguard is locked from the settings screen this time instead of by idling.
				Device.Tap(app, 62, 273);		// KeyGuard
				Device.Tap(app, 64, 100);
				Device.Tap(app, 118, 100);
				Device.Tap(app, 172, 100);
				Assert.IsInstanceOf<CallHistoryScreen>(Device.Field<TabbedViewCollection>(Device.Find<TellyApp>(app), "m_tabbedViewCollection").CurrentView);
			}
		}

		[Test]
		public void TellAFriend_SendsMellaToHtm()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Settings())
			{
				Device.Tap(app, 62, 250);		// Tell a Friend
				// The handset log must show the file name followed by its full path under the test
				// folder.
				StringAssert.Contains("SendFile MellaTo.htm " + Path.Combine(Bin, "MellaTo.htm"), Device.Handset);
			}
		}
	}
}
