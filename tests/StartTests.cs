/*
 * Tests what a user first sees on starting the app. Telly stays hidden until its chooser entry is
 * tapped; then it shows five tabs with the speed dial page in front and starts a helper program. A
 * second test switches tabs by tapping, by dragging across the page and through the help button.
 */
using System.Collections;
using JalbeVan;
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	public class StartTests
	{
		[Test]
		public void Start_ChooserShowsTellyAndTappingItOpensTheTabs()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				TellyApp telly = Device.Find<TellyApp>(app);
				Assert.IsFalse(telly.Visible);

				Device.Tap(app, 60, 40);		// "Pelroren Telly" in the chooser

				Assert.IsTrue(telly.Visible);
				TabbedViewCollection tabs = Device.Field<TabbedViewCollection>(telly, "m_tabbedViewCollection");
				// A fresh start with default settings shows all five tabs.
				Assert.AreEqual(5, Device.Field<ArrayList>(tabs, "m_tabs").Count);
				Assert.IsInstanceOf<SpeedDialScreen>(tabs.CurrentView);
				StringAssert.Contains("TellyHelperApp.exe", Device.LogText);	// the helper that keeps the phone's bubbles away
			}
		}

		[Test]
		public void Tabs_TapADragAndTheHelpButton()
		{
			Device.Fresh();
			using (MellaTo.MellaTo app = Device.Start())
			{
				Device.Tap(app, 60, 40);
				TabbedViewCollection tabs = Device.Field<TabbedViewCollection>(Device.Find<TellyApp>(app), "m_tabbedViewCollection");

				Device.Tap(app, 125, 32);		// the Contacts tab
				Assert.IsInstanceOf<ContactBrowser>(tabs.CurrentView);

				// The drag goes from x 40 to x 200, and moving to the right brings up the page to
				// the left of Contacts.
				Device.Drag(app, 40, 200, 200, 200);	// a drag to the right shows the page before
				Assert.IsInstanceOf<SpeedDialScreen>(tabs.CurrentView);

				Device.Tap(app, 198, 32);		// help
				// The help button's effect shows only in the device log, as the help page's name.
				StringAssert.Contains("onlinehelp.htm", Device.LogText);
			}
		}
	}
}
