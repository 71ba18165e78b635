/*
 * Windows Forms entry point that sizes the form to a fixed 240 by 294 area. On Load it finds its
 * own window handle, starts a BubbleKiller on it, builds the PelrorenPagesEngine and adds a
 * TellyPlugin, and Closing disposes the engine.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace MellaTo
{
	public class MellaTo:Form
	{
		private Label Dummy;
		private MainMenu mainMenu1;
		private JalbeVan.PelrorenPagesEngine m_core;
		private HacksAndHelpers.BubbleKiller m_bk;

		public MellaTo()
		{
			InitializeComponent();

			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			path = Path.Combine(path, "res", "debug.button");
			// A debug.button file in the res folder next to the assembly turns the minimize box
			// off.
			if (File.Exists(path))
			{
				MinimizeBox = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(MellaTo));
			mainMenu1 = new MainMenu();
			Dummy = new Label();
			// 
			// Dummy
			// 
			Dummy.Location = new Point(2, 168);
			Dummy.Size = new Size(238, 24);
			Dummy.Text = "Dummy";
			Dummy.Visible = false;
			// 
			// MellaTo
			// 
			// full screen below the taskbar, as the Pocket PC shell shows a form
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			Bounds = new Rectangle(0, 26, 240, 294);
			Controls.Add(Dummy);
			Icon = (Icon)resources.GetObject("$this.Icon");
			Text = "MellaTo";
			Closing += new CancelEventHandler(MellaTo_Closing);
			Load += new EventHandler(MellaTo_Load);
		}

		static void Main()
		{
			Application.Run(new MellaTo());
		}

		private void MellaTo_Load(object sender, EventArgs e)
		{
			// Capturing the mouse is the way to get at our window handle
			Capture = true;
			// GetCapture returns the window holding mouse capture, which is this form while
			// Capture is true.
			IntPtr hwnd = WinCE.Win32.GetCapture();
			Capture = false;

			m_bk = new HacksAndHelpers.BubbleKiller(hwnd, this);
			m_bk.Start();

			// 240 and 294 match the size set in Bounds.
			m_core = new JalbeVan.PelrorenPagesEngine(this, Dummy, true, "splash.gif", 240, 294, "MellaTo", m_bk);
			Refresh();
			m_core.AddPlugin(new TellyPlugin.Plugin());
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		private void MellaTo_Closing(object sender, CancelEventArgs e)
		{
			// m_core is set only in Load, so this relies on Load having run.
			m_core.Dispose();
		}
	}
}
