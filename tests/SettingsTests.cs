/*
 * Tests that settings changed on the settings screens take effect at once, are written to
 * settings.txt beside the test assembly and come back after a restart. Each test starts from
 * Device.Fresh, launches the app, taps through the chooser and then drives the screens by tapping
 * screen coordinates. Results are read from the saved file by line index, and from private fields
 * reached through Device.Field.
 */
using System.IO;
using System.Collections;
using JalbeVan;
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	public class SettingsTests
	{
		static string SettingsFile
		{
			// settings.txt is resolved next to the assembly that holds Device, so the test reads
			// the same file the app writes.
			get { return Path.Combine(Path.GetDirectoryName(typeof(Device).Assembly.Location), "settings.txt"); }
		}

		static int Tabs(MellaTo.MellaTo app)
		{
			// Counts the tabs now shown by reaching through two private fields, TellyApp's
			// m_tabbedViewCollection and its m_tabs list.
			return Device.Field<ArrayList>(Device.Field<TabbedViewCollection>(Device.Find<TellyApp>(app), "m_tabbedViewCollection"), "m_tabs").Count;
		}

		[Test]
		public void MainSettings_HidingATabIsSavedAndKeptAfterARestart()
		{
			// Device.Fresh comes first so no settings.txt left by an earlier test decides which
			// tabs exist.
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 225, 32);		// the gears button
				Assert.IsNotNull(Device.Find<MainSettingsScreen>(app));
				Device.Tap(app, 20, 118);		// Voicemail: off
				Device.Tap(app, 20, 52);		// Confirm Outgoing: off
				Device.Tap(app, 178, 278);		// Exit
				// Five tabs with Voicemail hidden leaves four, so the change applies before any
				// restart.
				Assert.AreEqual(4, Tabs(app));
				Assert.IsNull(Device.Field<JalbeVan.View>(Device.Find<TellyApp>(app), "m_dialogView"));
			}
			// The file is read after the using block has disposed the app, so the settings must
			// already be on disk.
			string[] saved = File.ReadAllLines(SettingsFile);
			Assert.AreEqual("False", saved[4]);		// ShowVoicemail
			Assert.AreEqual("False", saved[12]);	// ConfirmOutgoing

			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				// The second start reads the saved file: still four tabs, and Confirm Outgoing is
				// off, so Talk dials straight away.
				Assert.AreEqual(4, Tabs(app));
				Device.Tap(app, 18, 32);		// the Keypad tab is now the fourth, at the left
				Device.Tap(app, 139, 165);		// 5
				Device.Tap(app, 25, 227);		// talk: no confirm screen, the handset dials
				StringAssert.Contains("dial 5", Device.Handset);
			}
		}

		/// <summary>
		/// Taps a tab at x along the tab row (y 32) and returns the page it brings up.
		/// </summary>
		static JalbeVan.View PageOfTab(MellaTo.MellaTo app, int x)
		{
			Device.Tap(app, x, 32);
			return Device.Field<TabbedViewCollection>(Device.Find<TellyApp>(app), "m_tabbedViewCollection").CurrentView;
		}

		[Test]
		public void MainSettings_UntickingATabBesideOpenedPagesLeavesEachTabOnItsOwnPage()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				// Opening Contacts and Keypad first builds their pages, so the check below covers
				// pages that already exist when a tab is hidden.
				Device.Tap(app, 126, 32);		// Contacts and Keypad, so that they are built
				Device.Tap(app, 18, 32);
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 20, 93);		// Call History: off
				Device.Tap(app, 178, 278);		// Exit
				Assert.AreEqual(4, Tabs(app));
				// With Call History hidden, the four remaining tabs must each still show their own
				// page and not a neighbour's.
				Assert.IsInstanceOf<KeyPadScreen>(PageOfTab(app, 18));
				Assert.IsInstanceOf<VoiceMailScreen>(PageOfTab(app, 54));
				Assert.IsInstanceOf<ContactBrowser>(PageOfTab(app, 90));
				Assert.IsInstanceOf<SpeedDialScreen>(PageOfTab(app, 126));
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 20, 93);		// Call History: on
				Device.Tap(app, 178, 278);		// Exit
				// Turning Call History back on gives five tabs again, with its page in the slot at
				// x 90.
				Assert.AreEqual(5, Tabs(app));
				Assert.IsInstanceOf<CallHistoryScreen>(PageOfTab(app, 90));
			}
		}

		[Test]
		public void ContactSettings_AlphabarMovesToTheLeftOfTheOpenContactsTab()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 125, 32);		// Contacts, so that it is built
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 180, 165);		// Contact Browser
				Device.Tap(app, 20, 49);		// Alphabar on Left
				Device.Tap(app, 20, 109);		// Read Names
				Device.Tap(app, 120, 275);		// Exit to the main settings
				// The already built Contacts page picks up the Alphabar change without a restart.
				Assert.IsTrue(Device.Find<ContactBrowser>(app).AlphaBarOnLeft);
			}
			string[] saved = File.ReadAllLines(SettingsFile);
			Assert.AreEqual("True", saved[6]);		// AlphabarOnLeft
			Assert.AreEqual("True", saved[8]);		// ReadNames
		}

		[Test]
		public void SettingsFile_ReadsEachVersion()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				// Load is called three times on one handler, so each load must set every property
				// from the stream it is given.
				SettingsPageHandler settings = Device.Field<SettingsPageHandler>(Device.Find<TellyApp>(app), "m_settingsPageHandler");
				// The first line of each stream is its version, and each version has its own count
				// and order of lines, so one property is read from different positions.
				settings.Load(new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
					"100\nTrue\nFalse\nTrue\nTrue\nTrue\nFalse\nTrue\nTrue\nFalse\nFalse\nTrue\nFalse\nFalse\nFalse\n"))));
				Assert.IsFalse(settings.MakeNoises);
				Assert.IsFalse(settings.ShowVoicemail);
				Assert.IsTrue(settings.AlphabarOnLeft);
				Assert.IsFalse(settings.ConfirmOutgoing);

				settings.Load(new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
					"101\nTrue\nTrue\nFalse\nTrue\nTrue\nFalse\nTrue\nTrue\nTrue\nFalse\nFalse\nTrue\n"))));
				Assert.IsTrue(settings.MakeNoises);
				Assert.IsFalse(settings.ShowContacts);
				Assert.IsTrue(settings.ReadNames);
				Assert.IsTrue(settings.ConfirmOutgoing);

				settings.Load(new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
					"102\nTrue\nTrue\nTrue\nTrue\nFalse\nFalse\nTrue\nFalse\nTrue\nFalse\nFalse\ngarbage\n40000\n"))));
				Assert.IsFalse(settings.ShowManualDial);
				Assert.IsFalse(settings.ConfirmOutgoing);		// what cannot be read is off
				StringAssert.Contains("volume 40000", Device.Handset);
			}
		}
	}
}
