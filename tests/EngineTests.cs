using System.Drawing;
using System.Windows.Forms;
using JalbeVan;
using NUnit.Framework;
using View = JalbeVan.View;

namespace Tests
{
	// A Pocket PC form: full screen below the taskbar, no border, as the device's shell shows it.
	public class DeviceForm : Form
	{
		public Label Dummy = new Label();

		public DeviceForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			Bounds = new Rectangle(0, 26, 240, 294);
			Dummy.Visible = false;
			Controls.Add(Dummy);
		}

		public void Tap(int x, int y)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			System.Threading.Thread.Sleep(40);
			OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			Application.DoEvents();
		}
	}

	public class EngineTests
	{
		[Test]
		public void Engine_TappingAChooserItem_ShowsItsView()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				form.Show();
				Application.DoEvents();
				PelrorenPagesEngine engine = new PelrorenPagesEngine(form, form.Dummy, false, "splash.gif", 240, 294, "Test", null);
				ViewCreate vc = new ViewCreate(1, StyleType.Default, engine.PelrorenPagesManager, new Rectangle(0, 0, 240, 294), false, engine.DefaultTheme);
				View view = new View(vc);
				engine.AddItemToChooser(new ChooserItem("Test App", "Loading Test App", view, true));
				engine.RefreshChooser();
				Application.DoEvents();

				form.Tap(40, 40);

				Assert.IsTrue(view.Visible);
				Assert.IsInstanceOf<ChooserWindow>(view.Parent);
				engine.Dispose();
			}
		}
	}
}
