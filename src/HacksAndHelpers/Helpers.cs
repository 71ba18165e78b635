/*
 * Declares native shell and memory calls. In Spawn, it starts a program through ShellExecuteEx by
 * copying the program path and its parameters into zero-filled native buffers. It then points the
 * structure at those buffers and frees both after the call returns.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace HacksAndHelpers
{
	/// <summary>
	/// Summary description for Helpers.
	/// </summary>

	public class Helpers
	{

		/// <summary>
		/// The sequential layout follows the native field order. Because it is a class, it is
		/// marshaled by reference, as the native call expects a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class SHELLEXECUTEEX
		{
			public uint cbSize;
			public uint fMask;
			public IntPtr hwnd;
			public IntPtr lpVerb;
			public IntPtr lpFile;
			public IntPtr lpParameters;
			public IntPtr lpDirectory;
			public int nShow;
			public IntPtr hInstApp;
			public IntPtr lpIDList;
			public IntPtr lpClass;
			public IntPtr hkeyClass;
			public uint dwHotKey;
			public IntPtr hIcon;
			public IntPtr hProcess; 
		}


		[DllImport("coredll", CharSet=CharSet.Auto)]
		private static extern int ShellExecuteEx(SHELLEXECUTEEX ex);

		[DllImport("coredll", CharSet=CharSet.Auto)]
		private static extern IntPtr LocalAlloc(int flags, int size);

		[DllImport("coredll", CharSet=CharSet.Auto)]
		private static extern void LocalFree(IntPtr ptr);

		[DllImport("shellstuff", CharSet=CharSet.Auto)]
		public static extern bool MissedCallIconVisible();

		[DllImport("shellstuff", CharSet=CharSet.Auto)]
		public static extern void RemoveMissedCallIcon();

		[DllImport("ImageLoader",CharSet=CharSet.Auto)]
		public static extern void SendFile(string szFileName,string szFileNameAndPath);
 
		public static void Spawn(string appname, string cmdLine, bool UnicodeParamLine)
		{
			int i;
			// Each buffer is one terminator larger than the bytes copied into it. The 0x40 flag
			// (LMEM_ZEROINIT) zero-fills it, so the untouched tail is the terminating null; for
			// example, "ab" gets a 6-byte buffer with 4 bytes copied.
			i = appname.Length * 2 + 2;
			IntPtr appnameW = LocalAlloc(0x40, i);

			Marshal.Copy(Encoding.Unicode.GetBytes(appname), 0, appnameW, i - 2);           
			IntPtr CmdLine;
			if (UnicodeParamLine)
			{
				i = cmdLine.Length * 2 + 2;
				CmdLine = LocalAlloc(0x40, i);
				Marshal.Copy(Encoding.Unicode.GetBytes(cmdLine), 0, CmdLine, i - 2);
			}
			else
			{
				// One byte per character plus a single zero terminator, so "6699" takes 5 bytes.
				i = cmdLine.Length + 1;
				CmdLine = LocalAlloc(0x40, i);
				Marshal.Copy(Encoding.ASCII.GetBytes(cmdLine), 0, CmdLine, i - 1);
			}
			SHELLEXECUTEEX ex = new SHELLEXECUTEEX();
			// 60 bytes is fifteen four-byte fields, which is the structure's size with 32-bit
			// pointers.
			ex.cbSize = 60;
			ex.dwHotKey = 0;
			ex.fMask = 0;
			ex.hIcon = IntPtr.Zero;
			ex.hInstApp = IntPtr.Zero;
			ex.hProcess = IntPtr.Zero;
			ex.lpClass = IntPtr.Zero;
			ex.lpDirectory = IntPtr.Zero;
			ex.lpIDList = IntPtr.Zero;
			ex.lpParameters = CmdLine;
			ex.lpVerb = IntPtr.Zero;
			ex.nShow = 0;
            ex.lpFile = appnameW;
            // The return value is not checked, and both buffers are freed in either case.
            ShellExecuteEx(ex);
            LocalFree(appnameW);
			LocalFree(CmdLine);
		}
    }
}
