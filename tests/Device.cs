using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using JalbeVan;
using View = JalbeVan.View;

namespace Tests
{
	// A fresh device for each test: a copy of the device stand-in's seed data, its own log, the phone's command file.
	public static class Device
	{
		public static string Folder;
		static MellaTo.MellaTo s_app;
		public static string Log;
		/// <summary>
		/// The process id keeps test runs side by side from sharing a command file. Unlike Folder,
		/// this path lasts across tests.
		/// </summary>
		public static string Phone = Path.Combine(Path.GetTempPath(), "mellato-phone-" + System.Diagnostics.Process.GetCurrentProcess().Id);
		static string Bin = Path.GetDirectoryName(typeof(Device).Assembly.Location);

		/// <summary>
		/// This resets the device's native state, including its database handles.
		/// </summary>
		[DllImport("libwince.so")]
		static extern void wince_reset();

		// The last program started stops: its timers too, as its process would.
		static void Stop()
		{
			if (s_app == null)
				return;
			PelrorenPagesManager ppm = Field<PelrorenPagesEngine>(s_app, "m_core").PelrorenPagesManager;
			// The heartbeat timers are stopped first, so none of them fires into the next test's
			// program.
			ppm.Heartbeat1.Enabled = ppm.Heartbeat10.Enabled = ppm.Heartbeat25.Enabled = false;
			s_app.Close();
			s_app = null;
		}

		public static void Fresh()
		{
			Stop();
			// what the last program held is let go and finalized now, before the device's reset frees its database
			// handles, so that no late finalizer closes a handle of the next program's under the same number
			typeof(TellyPlugin.TellyApp).GetField("m_contacts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			wince_reset();
			foreach (string name in new string[] { "m_Capture", "m_Focus" })		// a new process starts with no view holding the pen
				typeof(View).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// A new folder each time means no file an earlier test wrote is seen.
			Folder = Path.Combine(Path.GetTempPath(), "mellato-device-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			foreach (string f in Directory.GetFiles(Path.Combine(Bin, "device-seed")))
				File.Copy(f, Path.Combine(Folder, Path.GetFileName(f)));
			Log = Path.Combine(Folder, "log.txt");
			File.WriteAllText(Log, "");
			// The command file is emptied, so nothing queued by the last test reaches this one.
			File.WriteAllText(Phone, "");
			// The device finds its folder, log and command file through these variables.
			Environment.SetEnvironmentVariable("WINCE_DEVICE", Folder);
			Environment.SetEnvironmentVariable("WINCE_LOG", Log);
			Environment.SetEnvironmentVariable("WINCE_PHONE", Phone);
			// Files an earlier run left beside the test binary are removed, so each program starts
			// without them.
			foreach (string f in new string[] { "settings.txt", "speeddial.txt", "theme.txt", "Pelroren Telly.dll" })
				File.Delete(Path.Combine(Bin, f));
		}

		public static string LogText { get { return File.ReadAllText(Log); } }

		// What the handset did, without the sounds played
		public static string Handset
		{
			// The result ends with a newline even when the log is empty.
			get { return string.Join("\n", Array.FindAll(File.ReadAllLines(Log), l => !l.StartsWith("PlaySound"))) + "\n"; }
		}

		public static void Network(string command)
		{
			File.AppendAllText(Phone, command + "\n");
		}

		// Lets timers and the device's messages run for a while.
		public static void Run(int milliseconds)
		{
			// This uses wall-clock time, so a slow DoEvents means fewer loops but not a shorter
			// wait.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				// A short sleep lets timers fire without the loop spinning.
				System.Threading.Thread.Sleep(10);
			}
		}

		// Starts the program as MellaTo.Main does and waits for the plug-in to load.
		public static MellaTo.MellaTo Start()
		{
			Stop();
			MellaTo.MellaTo app = s_app = new MellaTo.MellaTo();
			app.Show();
			// This runs at most 100 rounds of 100 ms, about ten seconds, and carries on without
			// error if the plug-in never loads.
			for (int i = 0; i < 100; i++)		// until the plug-in is done loading: its gears button is up
			{
				Run(100);
				TellyPlugin.TellyApp telly = Find<TellyPlugin.TellyApp>(app);
				if (telly != null && Field<object>(telly, "m_gearsButton") != null)
					break;
			}
			// One more second lets whatever the plug-in starts on load get going.
			Run(1000);
			return app;
		}

		static object Field(object o, string name)
		{
			// Only fields declared on the object's own type are found; a private field of a base
			// type gives null here, and GetValue then throws.
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
		}

		public static T Field<T>(object o, string name)
		{
			return (T)Field(o, name);
		}

		// The program's view of a type, found among all the views the engine knows.
		public static T Find<T>(MellaTo.MellaTo app) where T : View
		{
			// The first match wins, so if two views share a type only one of them is returned.
			PelrorenPagesManager ppm = Field<PelrorenPagesEngine>(app, "m_core").PelrorenPagesManager;
			foreach (object v in Field<ArrayList>(ppm, "m_allExistingViews"))
				if (v is T)
					return (T)v;
			return null;
		}

		static void Mouse(Control c, string what, int x, int y)
		{
			// The protected handlers are invoked directly, so no real pointer or window event is
			// involved.
			typeof(Control).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		// A finger on the screen: down, held for a moment, up.
		public static void Tap(Control c, int x, int y)
		{
			Mouse(c, "OnMouseDown", x, y);
			// This is a short press, far below the time Hold waits.
			Thread.Sleep(60);
			Mouse(c, "OnMouseUp", x, y);
			Run(300);
		}

		// Held long enough for the gesture timer to call it a press-and-hold.
		public static void Hold(Control c, int x, int y)
		{
			Mouse(c, "OnMouseDown", x, y);
			// Run is used rather than Sleep, so the gesture timer can fire while the pen is down.
			Run(1300);
			Mouse(c, "OnMouseUp", x, y);
			Run(300);
		}

		public static void Drag(Control c, int x1, int y1, int x2, int y2)
		{
			Mouse(c, "OnMouseDown", x1, y1);
			// There are four equal steps with integer division. From 0 to 10, the points are 2, 5,
			// 7 and 10.
			for (int i = 1; i <= 4; i++)
			{
				Thread.Sleep(20);
				Mouse(c, "OnMouseMove", x1 + (x2 - x1) * i / 4, y1 + (y2 - y1) * i / 4);
			}
			Mouse(c, "OnMouseUp", x2, y2);
			Run(300);
		}

		[DllImport("libX11.so.6")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")]
		static extern int XKeysymToKeycode(IntPtr display, IntPtr keysym);
		[DllImport("libX11.so.6")]
		static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);
		[DllImport("libX11.so.6")]
		static extern int XCloseDisplay(IntPtr display);

		// A hardware key pressed and let go: X key events sent to the form's window, which the window system
		// hands to whichever control holds the keyboard focus.
		public static void Key(Control form, int keysym)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			foreach (int type in new int[] { 2, 3 })		// KeyPress, KeyRelease
			{
				long[] e = new long[24];		// XKeyEvent: type, serial, send_event, display, window, root, subwindow,
				e[0] = type;					// time, x and y, x_root and y_root, state and keycode, same_screen
				e[3] = (long)display;
				e[4] = (long)form.Handle;
				// The keycode sits in the high 32 bits of the long shared with state, which stays
				// 0.
				e[10] = (long)XKeysymToKeycode(display, (IntPtr)keysym) << 32;
				// same_screen is set to true.
				e[11] = 1;
				XSendEvent(display, form.Handle, false, (IntPtr)3, e);		// KeyPressMask | KeyReleaseMask
			}
			XCloseDisplay(display);
			// This gives the key events time to be delivered and handled.
			Run(500);
		}

		public static PelrorenPagesEngine Engine(DeviceForm form, bool singleApp)
		{
			// The form is shown and pumped first, so it has a window before the engine uses it.
			form.Show();
			Application.DoEvents();
			// The size matches DeviceForm's bounds, 240 by 294.
			return new PelrorenPagesEngine(form, form.Dummy, singleApp, "splash.gif", 240, 294, "MellaTo", null);
		}
	}
}
