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
				"1\n3\nFriends\n1\n65538\nBob Baker\n206-555-0112\n3\n0\nFamily\n0\nBusiness\n0\n");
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
				Device.Run(1000);
				Device.Tap(app, 60, 82);		// Bob Baker: his numbers
				Device.Run(1000);
				Device.Hold(app, 80, 155);		// the second, his cell phone
				Assert.IsInstanceOf<ConfirmingScreen>(Device.Field<JalbeVan.View>(Device.Find<CallStatusScreen>(app), "m_currentView"));
				Device.Tap(app, 120, 209);		// Dial
				StringAssert.Contains("dial 206-555-0111", Device.LogText);
			}
		}
	}
}
