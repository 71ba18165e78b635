// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms assembly: the two types the project
// uses. A MessageWindow is a hidden window; messages posted to its Hwnd arrive in WndProc on the UI thread.
using System;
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
		class Receiver : NativeWindow
		{
			MessageWindow m_Owner;
			public Receiver(MessageWindow owner) { m_Owner = owner; CreateHandle(new CreateParams()); }
			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				Message msg = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
				m_Owner.WndProc(ref msg);
				m.Result = msg.Result;
				base.WndProc(ref m);
			}
		}

		Receiver m_Receiver;

		public MessageWindow() { m_Receiver = new Receiver(this); }

		public IntPtr Hwnd { get { return m_Receiver.Handle; } }

		protected virtual void WndProc(ref Message m) { }

		public void Dispose() { if (m_Receiver != null) m_Receiver.DestroyHandle(); m_Receiver = null; }
	}
}
