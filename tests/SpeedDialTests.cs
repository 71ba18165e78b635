using System.IO;
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	public class SpeedDialTests
	{
		// Friends holds Bob Baker (his car phone first); Family and Business are empty
		public static void SeedSpeedDial()
		{
			File.WriteAllText(Path.Combine(Path.GetDirectoryName(typeof(Device).Assembly.Location), "speeddial.txt"),
				"1\n3\nFriends\n1\n65538\nBob Baker\n206-555-0112\n0\n0\nFamily\n0\nBusiness\n0\n");
		}

		[Test]
		public void SpeedDial_PressAndHoldOnAnEntrysNumberCallsIt()
		{
			Device.Fresh();
			SeedSpeedDial();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 60, 82);		// Friends
				// A second runs between taps so that the next tap lands on the page just opened.
				Device.Run(1000);
				Device.Tap(app, 60, 82);		// Bob Baker: his numbers
				Device.Run(1000);
				Device.Hold(app, 80, 155);		// the second, his cell phone
				Assert.IsInstanceOf<ConfirmingScreen>(Device.Field<JalbeVan.View>(Device.Find<CallStatusScreen>(app), "m_currentView"));
				Device.Tap(app, 120, 209);		// Dial
				// The seed lists only 206-555-0112, so the dialed 206-555-0111 shows that the hold
				// picked the second row.
				StringAssert.Contains("dial 206-555-0111", Device.LogText);
			}
		}
	
		static string SpeedDialFile
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(Device).Assembly.Location), "speeddial.txt"); }
		}

		[Test]
		public void SpeedDialEditing_AddsAnEntryAndDeletesItAfterTheConfirmScreen()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 65, 165);		// Speed Dial
				Device.Tap(app, 64, 280);		// Edit... the first list, Friends
				Device.Tap(app, 64, 234);		// Add...
				Device.Tap(app, 64, 280);		// OK: Ann Adams, her cell phone
				string[] saved = File.ReadAllLines(SpeedDialFile);
				Assert.AreEqual(new string[] { "Friends", "1", "65537", "Ann Adams", "206-555-0102" }, new string[] { saved[2], saved[3], saved[4], saved[5], saved[6] });

				Device.Tap(app, 60, 80);		// the entry
				Device.Tap(app, 176, 234);		// Delete...
				Assert.IsInstanceOf<ConfirmScreen>(Device.Field<JalbeVan.View>(Device.Find<SpeedDialConfigScreen>(app), "m_currentView"));
				Device.Tap(app, 64, 280);		// OK
				// The count falls to 0 only after OK on the confirm screen, not at Delete.
				Assert.AreEqual("0", File.ReadAllLines(SpeedDialFile)[3]);
			}
		}

		[Test]
		public void SpeedDialEditing_MovesASelectedEntryUpAndKeepsTheOrderAfterDone()
		{
			Device.Fresh();
			SeedSpeedDial();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 65, 165);		// Speed Dial
				Device.Tap(app, 64, 280);		// Edit... the first list, Friends
				Device.Tap(app, 64, 234);		// Add...
				Device.Tap(app, 64, 280);		// OK: Ann Adams, her cell phone, after Bob Baker
				Device.Tap(app, 150, 117);		// Ann Adams
				Device.Tap(app, 20, 117);		// her Up button
				// Up on the first entry leaves the order as it is.
				Device.Tap(app, 20, 84);		// Up again: she is first already
				Device.Tap(app, 120, 272);		// Done
				// The order is read after Done: two entries, with Ann first.
				string[] saved = File.ReadAllLines(SpeedDialFile);
				Assert.AreEqual(new string[] { "Friends", "2", "65537", "Ann Adams" }, new string[] { saved[2], saved[3], saved[4], saved[5] });
			}
		}

		[Test]
		public void SpeedDialEditor_LeavesTheKeysToTheKeypadWhenItIsDone()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 65, 165);		// Speed Dial
				Device.Tap(app, 176, 272);		// Done
				Device.Tap(app, 178, 272);		// Exit
				Device.Tap(app, 18, 32);		// the Keypad tab
				Device.Tap(app, 225, 32);		// gears
				Device.Tap(app, 65, 165);		// Speed Dial
				Device.Tap(app, 100, 75);		// Friends
				Device.Tap(app, 64, 272);		// Edit...
				Device.Tap(app, 64, 232);		// Add...
				Device.Tap(app, 176, 274);		// Cancel
				Device.Tap(app, 120, 274);		// Done
				Device.Tap(app, 176, 272);		// Done
				Device.Tap(app, 178, 272);		// Exit
				Device.Tap(app, 18, 32);		// the Keypad tab
				Device.Tap(app, 64, 102);		// 1
				// Talk reaches the keypad and brings up the confirm screen only if both visits to
				// the editor gave the keys back.
				Device.Key(app, 0xFFC0);		// F3: Talk
				Assert.IsInstanceOf<ConfirmingScreen>(Device.Field<JalbeVan.View>(Device.Find<CallStatusScreen>(app), "m_currentView"));
			}
		}

		[Test]
		public void SpeedDialFile_RoundTripsAlternatesAndMarksEntriesWhoseContactIsGone()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				// Bob has two alternates, each a number, a NUL and an index. Gone Person's id is
				// unknown to the contacts, and Ann's id line is "?".
				File.WriteAllText(SpeedDialFile, "1\n1\nFriends\n3\n65538\nBob Baker\n206-555-0112\n0\n2\n206-555-0112\u00000\n206-555-0111\u00001\n"
					+ "99999\nGone Person\n555-0000\n1\n0\n" + "?\nAnn Adams\n206-555-0102\n2\n0\n");
				SpeedDialLists lists;
				using (StreamReader sr = new StreamReader(SpeedDialFile))
					lists = new SpeedDialLists(sr);
				SpeedDialList friends = lists.SpeedDialListFromIndex(0);
				Assert.AreEqual(2, friends.Entry(0).Children.Count);
				Assert.AreEqual("206-555-0111", ((SpeedDialAlternateNumbers)friends.Entry(0).Children[1]).Number);

				// VerifyUnderlyingData checks the entries against the contacts only with this flag
				// set.
				friends.CheckDataAgainstContactsDB = true;
				friends.VerifyUnderlyingData();
				StringWriter written = new StringWriter();
				using (StreamWriter sw = new StreamWriter(new MemoryStream()))
				{
					lists.Write(sw);
					// Flush comes before rewinding; without it part of the text would still be in
					// the writer's buffer.
					sw.Flush();
					sw.BaseStream.Position = 0;
					written.Write(new StreamReader(sw.BaseStream).ReadToEnd());
				}
				string[] lines = written.ToString().Split('\n');
				Assert.AreEqual("65538", lines[4].Trim());
				Assert.AreEqual("206-555-0112\u00000", lines[9].Trim());
				Assert.AreEqual("?", lines[11].Trim());		// Gone Person: no such contact
				Assert.AreEqual("65537", lines[16].Trim());		// Ann Adams, marked before, is found again
			}
		}
	}
}
