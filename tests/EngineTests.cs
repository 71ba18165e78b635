/*
 * Tests the view engine on its own, without the program. Each test builds an engine on a bare
 * DeviceForm, makes views from ViewCreate records, and calls engine, tab, collection or view
 * methods directly. It then checks which view is current, visible or checked. DeviceForm stands in
 * for the device's full-screen form and feeds synthetic pen taps to the engine through its
 * protected mouse handlers.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using JalbeVan;
using NUnit.Framework;
using View = JalbeVan.View;
using Button = JalbeVan.Button;

namespace Tests
{
	// A Pocket PC form: full screen below the taskbar, no border, as the device's shell shows it.
	public class DeviceForm : Form
	{
		/// <summary>
		/// A hidden label, handed to the engine's constructor beside the form both in Device.Engine
		/// and in the first test.
		/// </summary>
		public Label Dummy = new Label();

		public DeviceForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			Bounds = new Rectangle(0, 26, 240, 294);
			Dummy.Visible = false;
			Controls.Add(Dummy);
		}

		/// <summary>
		/// Down, a 40 ms pause, then up, followed by one DoEvents pass so the tap is handled before
		/// the test asserts.
		/// </summary>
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
				// Built by hand as Device.Engine does, so the chooser item can be added and drawn
				// before the tap.
				PelrorenPagesEngine engine = new PelrorenPagesEngine(form, form.Dummy, false, "splash.gif", 240, 294, "Test", null);
				ViewCreate vc = new ViewCreate(1, StyleType.Default, engine.PelrorenPagesManager, new Rectangle(0, 0, 240, 294), false, engine.DefaultTheme);
				View view = new View(vc);
				engine.AddItemToChooser(new ChooserItem("Test App", "Loading Test App", view, true));
				engine.RefreshChooser();
				Application.DoEvents();

				// (40, 40) falls on the single chooser item, whose view then shows inside the
				// ChooserWindow.
				form.Tap(40, 40);

				Assert.IsTrue(view.Visible);
				Assert.IsInstanceOf<ChooserWindow>(view.Parent);
				engine.Dispose();
			}
		}

		static ViewCreate Create(PelrorenPagesEngine engine, StyleType style, Rectangle r)
		{
			return new ViewCreate(1, style, engine.PelrorenPagesManager, r, true, engine.DefaultTheme);
		}

		[Test]
		public void Engine_AKeyWhileNoViewHasTheFocusIsLeftAlone()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				Assert.IsNull(engine.PelrorenPagesManager.WhichViewHasFocus());
				// With no view focused, HandleGesture still has to return true for the key and
				// raise nothing.
				Assert.IsTrue(engine.PelrorenPagesManager.HandleGesture(GestureTypes.KEYDOWN, 0, 0, (int)Keys.Down, 0));
				engine.Dispose();
			}
		}

		[Test]
		public void Tabs_AfterAnEarlierPageIsRemovedEachTabStillShowsItsOwnPage()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				ViewCreate vc = Create(engine, StyleType.Default, new Rectangle(0, 0, 240, 294));
				TabbedViewCollection tabs = new TabbedViewCollection(vc, null);
				View[] pages = { new View(vc), new View(vc), new View(vc) };
				Button[] buttons = new Button[3];
				for (int i = 0; i < 3; i++)
					tabs.AddPage(pages[i], buttons[i] = new Button(0, 22, vc));

				// The middle page is removed before the click, so the third tab's button ID must
				// still lead to the third page and move the check mark from the first button to
				// the third.
				tabs.RemovePage(pages[1]);
				tabs.ForceButtonClick(buttons[2].ID);		// what a tap on the last tab sends
				Assert.AreSame(pages[2], tabs.CurrentView);
				Assert.IsTrue(buttons[2].Checked);
				Assert.IsFalse(buttons[0].Checked);
				engine.Dispose();
			}
		}

		[Test]
		public void ViewCollection_BuildsPagesHeldAsIdsAndKeepsEachPaneOnItsPageWhenAnotherIsRemoved()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				ViewCreate vc = Create(engine, StyleType.Default, new Rectangle(0, 0, 240, 294));
				View first = new View(vc), built = new View(vc), upper = new View(vc), lower = new View(vc);
				// Each pane is a list of its pages: the top pane holds a view and the id 7, the
				// bottom pane holds two views.
				ArrayList top = new ArrayList(new object[] { first, 7 }), bottom = new ArrayList(new object[] { upper, lower });
				ViewCollection views = new ViewCollection(new ArrayList(new object[] { top, bottom }), null, vc);		// page 7 is built when shown
				// The handler supplies the view for an id page; the first transition to page 1
				// goes through it, so built becomes current.
				views.BuildPageEvent += args => args.NewView = built;

				views.SetCurrentViewWithMosaicTransition(1);
				Assert.AreSame(built, views.CurrentView);

				// Page 1 of pane 1 is made current so that the removal below hits a page that is
				// showing.
				views.SetCurrentView(1, 1);
				views.RemovePage(lower, 1);		// the current page of the lower pane: that pane goes back to its first
				Assert.AreSame(built, views.CurrentView);
				Assert.IsTrue(upper.Visible);

				views.RemovePage(first, 0);		// a page before the current one
				Assert.AreSame(built, views.CurrentView);
				engine.Dispose();
			}
		}

		/// <summary>
		/// A view that records where it was told the pen went down and where it moved, and claims
		/// every gesture by returning true.
		/// </summary>
		class Pen : View
		{
			public Point Down, Moved;
			public Pen(ViewCreate vc) : base(vc) { }
			public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
			{
				if (type == GestureTypes.MOUSEDOWN)
					Down = new Point(x, y);
				if (type == GestureTypes.MOUSEMOVE)
					Moved = new Point(x, y);
				return true;
			}
		}

		[Test]
		public void Views_ACaptionedViewHoldingThePenGetsClientPointsAndHiddenChildrenTakeNoRoom()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				View root = new View(Create(engine, StyleType.Default, new Rectangle(0, 0, 240, 294)));
				Pen pen = new Pen(Create(engine, StyleType.Caption, new Rectangle(0, 100, 240, 100)));
				root.AddChildView(pen);
				root.HandleGesture(GestureTypes.MOUSEDOWN, 50, 150, 0, 0, 50, 150);		// the pen is down on the view
				root.HandleGesture(GestureTypes.MOUSEMOVE, 50, 150, 0, 0, 50, 150);		// and the view holds it
				root.HandleGesture(GestureTypes.SECONDMOUSEUP, 50, 150, 0, 0, 50, 150);
				Assert.AreEqual(new Point(50, 150 - 100 - pen.CaptionHeight), pen.Down);		// below the caption
				Assert.AreEqual(pen.Down, pen.Moved);

				View column = new View(Create(engine, StyleType.Default, new Rectangle(0, 0, 240, 300)));
				View[] children = { new View(Create(engine, StyleType.Default, Rectangle.Empty)), new View(Create(engine, StyleType.Default, Rectangle.Empty)), new View(Create(engine, StyleType.Default, Rectangle.Empty)) };
				foreach (View child in children)
					column.AddChildView(child);
				children[1].Visible = false;
				column.Size = new Rectangle(0, 0, 240, 300);		// and its children share it
				// Three children share the 300-high column and one of them is hidden, so the two
				// visible ones get 150 each and the third starts at y = 150.
				Assert.AreEqual(new Rectangle(0, 150, 240, 150), new Rectangle(children[2].X, children[2].Y, children[2].DX, children[2].DY));
				engine.Dispose();
			}
		}
	}
}
