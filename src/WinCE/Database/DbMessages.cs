/*
 * A hidden message window turns database notification messages into DbChanged events. DatabaseCE
 * puts this window's handle into its notification request and subscribes to the event.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.WindowsCE.Forms;

namespace WinCE.Database
{
	internal class DbMessages : MessageWindow
	{
		private const int WM_DBNOTIFICATION = 0x3fd;
		CENOTIFYREQUEST	m_request;
		
		[DllImport("coredll.dll")]
		static public extern bool CeFreeNotification(CENOTIFYREQUEST pRequest, IntPtr pNotify);

		public event DbMessageEventHandler DbChanged;
		
		public DbMessages(CENOTIFYREQUEST request)
		{
			m_request = request;
		}
		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);

			// The notification is copied out of LParam before CeFreeNotification releases it, and
			// handlers receive only that copy.
			if (m.Msg == WM_DBNOTIFICATION)
			{
				CENOTIFICATION notify = (CENOTIFICATION)Marshal.PtrToStructure(m.LParam, typeof(CENOTIFICATION));
				CeFreeNotification(m_request, m.LParam);
				if (DbChanged != null)
					DbChanged(this, new DbMessageEventArgs(notify));
			}
		}
	}
	
	public class DbMessageEventArgs : EventArgs
	{
		private IntPtr			m_oid;
		private int				m_param;
		private EDbMessages		m_message;
		
		internal DbMessageEventArgs(CENOTIFICATION notify)
		{
			m_oid = notify.oid;
			m_param = notify.dwParam;
			// uType is cast directly to EDbMessages; dwParam is stored but not exposed.
			m_message = (EDbMessages)notify.uType;
		}
		
		public IntPtr oid
		{
			get { return m_oid; }
		}
		public EDbMessages Message
		{
			get { return m_message; }
		}
	}
}
