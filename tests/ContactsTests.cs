/*
 * Checks the contact store read from the seeded device database and the Contacts tab built on it.
 * The store tests build an engine on a bare DeviceForm and construct Contacts directly, while the
 * tab tests start the whole program and tap its screen. CallLog_ReadsTheDeviceCallLog reads the
 * seeded call log straight through TapiLib, with no program running.
 */
using System.Collections;
using JalbeVan;
using NUnit.Framework;
using View = JalbeVan.View;

namespace Tests
{
	public class ContactsTests
	{
		[Test]
		public void Contacts_ReadsTheDeviceContactsInFileAsOrderWithTheirNumbers()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				int percent = 0;
				Contacts contacts = new Contacts(ref percent, engine.PelrorenPagesManager);

				ItemCollection all = contacts.Everything;
				// Ten contacts come back in the seed's order; the second contact's number is
				// matched in bare digits, so HasPhoneNumber finds a number whatever its
				// punctuation.
				Assert.AreEqual(10, all.Count);
				Contact first = (Contact)all[0], second = (Contact)all[1];
				Assert.AreEqual("Adams, Ann", first.Name);
				Assert.AreEqual("Baker, Bob", second.Name);
				Assert.AreEqual("Young, Yara", ((Contact)all[9]).Name);
				Assert.AreEqual(3, first.NumberCount);
				Assert.IsTrue(first.HasPhoneNumber("206-555-0102"));
				Assert.IsTrue(second.HasPhoneNumber("2065550112"));
				engine.Dispose();
			}
		}

		[Test]
		public void Contacts_AlphabarPointsEachLetterAtItsFirstContact()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				int percent = 0;
				Contacts contacts = new Contacts(ref percent, engine.PelrorenPagesManager);

				ArrayList letters = contacts.Everything.AlphaBarElements;
				// One element per letter, A at index 0 through Z at index 25, each holding the
				// list index of the contact it jumps to.
				Assert.AreEqual(26, letters.Count);
				Assert.AreEqual(0, ((AlphaBarElement)letters[0]).HostIndex);		// A: Adams
				Assert.AreEqual(5, ((AlphaBarElement)letters[6]).HostIndex);		// G: Garcia
				Assert.AreEqual(6, ((AlphaBarElement)letters[7]).HostIndex);		// H: no one, the next is Miller
				Assert.AreEqual(0, ((AlphaBarElement)letters[25]).HostIndex);		// Z: past the end
				engine.Dispose();
			}
		}
	
		[Test]
		public void Contacts_HearOfAChangeWrittenToTheDatabase()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				int percent = 0;
				Contacts contacts = new Contacts(ref percent, engine.PelrorenPagesManager);
				int changes = 0;
				contacts.ContactChangedEvent += delegate { changes++; };

				((Contact)contacts.Everything[2]).RingTone = "Ring-Jazz.wav";
				Device.Run(200);

				Assert.AreEqual(1, changes);
				// A second store, read afresh, shows the tone was stored and not just held on the
				// object.
				Contacts again = new Contacts(ref percent, engine.PelrorenPagesManager);
				Assert.AreEqual("Ring-Jazz.wav", ((Contact)again.Everything[2]).RingTone);
				engine.Dispose();
			}
		}

		[Test]
		public void ContactsTab_StepsToAContactsSecondNumberAndCallsIt()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 125, 32);		// the Contacts tab
				Device.Tap(app, 60, 154);		// Bob Baker
				Device.Tap(app, 60, 154);		// his second number
				Device.Hold(app, 60, 154);
				Assert.AreEqual("Baker, Bob", ((TellyPlugin.ConfirmingScreen)Device.Field<View>(Device.Find<TellyPlugin.CallStatusScreen>(app), "m_currentView")).PotentialCall.Name);
				Device.Tap(app, 120, 209);
				StringAssert.Contains("dial 206-555-0111", Device.LogText);
			}
		}

		[Test]
		public void Alphabar_JumpsToALetterAndSaysItOnlyWithReadHintsOn()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 125, 32);		// Contacts
				// The jump to F lands on the first contact under G. With read hints on, the
				// letter's sound is played, and Run(1500) leaves time for that.
				Device.Tap(app, 234, 159);		// F
				Device.Run(1500);
				StringAssert.Contains("English/F.wav", Device.LogText);
				ListBrowse list = Device.Field<ListBrowse>(Device.Find<TellyPlugin.ContactBrowser>(app), "m_browser");
				Assert.AreEqual("Garcia, Gil", ((Item)list.Items[list.SelectedIndex]).Name);

				// Read hints are turned off directly on the settings handler, without going
				// through the settings screen.
				Device.Field<TellyPlugin.SettingsPageHandler>(Device.Find<TellyPlugin.TellyApp>(app), "m_settingsPageHandler").ReadHints = false;
				Device.Tap(app, 234, 240);		// K
				StringAssert.DoesNotContain("English/K.wav", Device.LogText);
			}
		}

		[Test]
		public void CallLog_ReadsTheDeviceCallLog()
		{
			Device.Fresh();
			TapiLib.CallLog log = new TapiLib.CallLog();
			// Entries come back in the log's order: a missed call, then an incoming one lasting
			// five minutes, then two more, then null once the log is exhausted.
			TapiLib.CallLogEntry missed = log.GetNext(), incoming = log.GetNext();
			Assert.AreEqual(TapiLib.ECallType.Missed, missed.iom);
			Assert.AreEqual("206-555-0131", missed.Number);
			Assert.AreEqual(TapiLib.ECallType.Incoming, incoming.iom);
			Assert.AreEqual(System.TimeSpan.FromMinutes(5), incoming.End - incoming.Start);
			Assert.IsNotNull(log.GetNext());
			Assert.IsNotNull(log.GetNext());
			Assert.IsNull(log.GetNext());
		}
	}
}
