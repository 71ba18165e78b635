/*
 * Keeps a window handle and its form, starts a helper executable from the res folder beside the
 * running assembly with that handle as its command line, and posts a message to the same handle to
 * bring the window forward.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
namespace HacksAndHelpers
{
	/// <summary>
	/// Summary description for BubbleKiller.
	/// </summary>
	public class BubbleKiller
	{
		System.Windows.Forms.Form m_parent;
		IntPtr m_hWnd;
		[DllImport("coredll.dll", CharSet=CharSet.Auto)]
		public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

		[DllImport("coredll.dll")]
		public static extern bool FreeLibrary(System.IntPtr hLibModule);

		[DllImport("coredll.dll")]
		public static extern IntPtr LoadLibrary(string libFileName);

		[DllImport("Greenbuttonsdll")]
 			public static extern void Start( IntPtr hWndTelly);

		[DllImport("Greenbuttonsdll")]
			public static extern void Stop();

		public BubbleKiller(IntPtr hwnd, System.Windows.Forms.Form parent)
		{
			m_parent = parent;
			m_hWnd = hwnd;
		}
		
		public void Start()
		{
			// The handle is passed as a decimal string, so a handle of 0x1A2B becomes "6699".
			string s = Convert.ToString((int)m_hWnd);
			string exedir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string runthis = Path.Combine(exedir, @"res\TellyHelperApp.exe");
			Helpers.Spawn(runthis, s, false);
		}

		public void BringTellyToTop()
		{
			// 32768 is 0x8000, the first application-defined message number (WM_APP), sent with
			// both parameters zero.
			PostMessage(m_hWnd, 32768, 0, 0);
		}
	}
}
