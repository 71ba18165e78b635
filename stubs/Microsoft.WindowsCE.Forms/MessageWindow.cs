// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms assembly: the two types the project
// uses. A MessageWindow's Hwnd is a window handle of the device stand-in (libwince.so); messages the
// device posts to it arrive in WndProc on the UI thread, fetched by a timer of the thread that made it.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		public IntPtr HWnd;
		public int Msg;
		public IntPtr WParam;
		public IntPtr LParam;
		public IntPtr Result;

		public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
		{
			Message m = new Message();
			m.HWnd = hWnd; m.Msg = msg; m.WParam = wparam; m.LParam = lparam;
			return m;
		}
	}

	public class MessageWindow : IDisposable
	{
		[DllImport("libwince.so")]
		static extern uint wince_create_window();
		[DllImport("libwince.so")]
		static extern bool wince_get_message(out uint hwnd, out int msg, out IntPtr wparam, out IntPtr lparam);

		static Hashtable s_windows = new Hashtable();
		static Timer s_pump;

		IntPtr m_hwnd;

		public MessageWindow()
		{
			m_hwnd = (IntPtr)wince_create_window();
			lock (s_windows)
				s_windows[m_hwnd] = new WeakReference(this);
			if (s_pump == null)
			{
				s_pump = new Timer();
				s_pump.Interval = 20;
				s_pump.Tick += new EventHandler(Pump);
				s_pump.Enabled = true;
			}
		}

		public IntPtr Hwnd { get { return m_hwnd; } }

		protected virtual void WndProc(ref Message m) { }

		/// <summary>
		/// Delivers the messages the device has posted.
		/// </summary>
		public static void Pump(object sender, EventArgs e)
		{
			uint hwnd;
			int msg;
			IntPtr wparam, lparam;
			while (wince_get_message(out hwnd, out msg, out wparam, out lparam))
			{
				WeakReference target;
				lock (s_windows)
					target = (WeakReference)s_windows[(IntPtr)hwnd];
				MessageWindow window = target == null ? null : (MessageWindow)target.Target;
				if (window == null)
					continue;
				Message m = Message.Create((IntPtr)hwnd, msg, wparam, lparam);
				window.WndProc(ref m);
			}
		}

		public void Dispose()
		{
			lock (s_windows)
				s_windows.Remove(m_hwnd);
		}
	}
}
