/*
 * Tests the voicemail tab and VMDriver, which reads the carrier's menu digits from voicemail.txt
 * beside the assembly. The first test calls the voicemail number, listens and saves with the
 * default digits, then hangs up. The second writes voicemail.txt with codes at fixed line
 * positions and checks that a file too short or absent falls back to the defaults.
 */
using System.IO;
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	public class VoiceMailTests
	{
		[Test]
		public void Voicemail_CallsListensAndSavesAMessage()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				Device.Tap(app, 54, 32);		// the Voicemail tab
				Device.Tap(app, 120, 265);		// Enter
				StringAssert.Contains("dial 206-555-0100", Device.LogText);
				Device.Network("answer");
				Device.Run(1500);
				Device.Tap(app, 120, 44);		// Listen to msgs
				Device.Tap(app, 120, 95);		// Save
				// dtmf 1 then dtmf 9 are the default Listen and Save digits, the same defaults
				// checked in the test below.
				StringAssert.Contains("dtmf 1\ndtmf 9\n", Device.Handset);
				Device.Tap(app, 120, 275);		// Exit
				StringAssert.Contains("drop 206-555-0100", Device.LogText);
			}
		}

		[Test]
		public void VMDriver_ReadsVoicemailTxtAndFallsBackToTheDefaults()
		{
			string file = Path.Combine(Path.GetDirectoryName(typeof(VMDriver).Assembly.Location), "voicemail.txt");
			try
			{
				// Thirty-one lines, each a filler line unless overwritten, because VMDriver reads
				// each code from a fixed line.
				string[] lines = new string[31];
				for (int i = 0; i < lines.Length; i++)
					lines[i] = "# carrier notes";
				lines[12] = "Listen: 7"; lines[13] = "Record: 8"; lines[14] = "Greetings: 5"; lines[15] = "Options: 6";
				string[] listen = { "StartOver: 11", "Pause: 12", "Resume: 13", "Forward: 14", "Back: 15", "Skip: 16", "Save: 17", "Delete: 18", "Reply: 19", "CallSender: 20" };
				listen.CopyTo(lines, 19);
				File.WriteAllLines(file, lines);
				VMDriver carrier = new VMDriver();
				Assert.AreEqual("7", carrier.Listen);
				Assert.AreEqual("17", carrier.SaveMessage);
				Assert.AreEqual("20", carrier.CallSender);

				File.WriteAllLines(file, new string[] { "too short" });
				// A one-line file is too short, so Listen falls back to its default, 1.
				Assert.AreEqual("1", new VMDriver().Listen);
				File.Delete(file);
				// With no file at all, Save falls back to its default, 9.
				Assert.AreEqual("9", new VMDriver().SaveMessage);
			}
			finally
			{
				// Runs even when an assertion fails, so no voicemail.txt is left for other tests.
				File.Delete(file);
			}
		}
	}
}
