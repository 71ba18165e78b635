/*
 * Declares Windows CE coredll entry points for playing sounds and for launching another program,
 * and wraps the launch in Spawn. Spawn copies the program name and its parameter line into
 * zero-initialised native buffers, points a SHELLEXECUTEEX record at them, makes the call and then
 * frees both buffers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace JalbeVan
{
    public class Helpers
    {
        [DllImport("coredll")]
        public static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);

        /// <summary>
        /// Bit values for the flags argument of PlaySound; the Flags attribute lets callers OR
        /// several of them together.
        /// </summary>
        [Flags]
        public enum PlaySoundFlags : int
        {
            SND_SYNC = 0x0000,
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            SND_MEMORY = 0x0004,
            SND_LOOP = 0x0008,
            SND_NOSTOP = 0x0010,
            SND_NOWAIT = 0x00002000,
            SND_ALIAS = 0x00010000,
            SND_ALIAS_ID = 0x00110000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004,
        }

        [DllImport("coredll")]
         private static extern IntPtr LocalAlloc(int flags, int size);

         [DllImport("coredll")]
         private static extern void LocalFree(IntPtr ptr);

         [DllImport("coredll")]
         private static extern int ShellExecuteEx(SHELLEXECUTEEX ex);

         /// <summary>
         /// Sequential layout keeps the fields in their declared order when the record is
         /// marshalled to ShellExecuteEx.
         /// </summary>
         [StructLayout(LayoutKind.Sequential)]
         private class SHELLEXECUTEEX
         {
             public UInt32 cbSize;
             public UInt32 fMask;
             public IntPtr hwnd;
             public IntPtr lpVerb;
             public IntPtr lpFile;
             public IntPtr lpParameters;
             public IntPtr lpDirectory;
             public Int32 nShow;
             public IntPtr hInstApp;
             public IntPtr lpIDList;
             public IntPtr lpClass;
             public IntPtr hkeyClass;
             public UInt32 dwHotKey;
             public IntPtr hIcon;
             public IntPtr hProcess;
        }

        /// <summary>
        /// UnicodeParamLine chooses how the parameter line is encoded: UTF-16 when true, one byte
        /// per character when false. The program name is always UTF-16.
        /// </summary>
        public static void Spawn(string appname, string cmdLine, bool UnicodeParamLine)
        {
            // Two bytes per UTF-16 character plus two for the terminator. Only len - 2 bytes are
            // copied, so the last two stay zero from the zero-init flag. For "app" this allocates
            // 8 bytes and copies 6.
            int len = appname.Length*2 + 2;
            IntPtr appptr = LocalAlloc(0x0040 /*Zero Init*/, len);
            //Copy byte by byte.
             System.Runtime.InteropServices.Marshal.Copy(System.Text.Encoding.Unicode.GetBytes(appname), 0, appptr, len - 2);

            IntPtr cmdptr;
            if (UnicodeParamLine)
            {    
                len = cmdLine.Length*2 + 2;
                cmdptr = LocalAlloc(0x0040 /*Zero Init*/, len);
                System.Runtime.InteropServices.Marshal.Copy(System.Text.Encoding.Unicode.GetBytes(cmdLine), 0, cmdptr, len - 2);
            }
            else
            {
                // The one-byte path needs one byte per character plus one zero terminator: "abc"
                // allocates 4 bytes and copies 3.
                len = cmdLine.Length + 1;
                cmdptr = LocalAlloc(0x0040 /*Zero Init*/, len);
                System.Runtime.InteropServices.Marshal.Copy(System.Text.Encoding.ASCII.GetBytes(cmdLine), 0, cmdptr, len-1);
            }
            SHELLEXECUTEEX ex = new SHELLEXECUTEEX();
            // cbSize must hold the marshalled size of the record.
            ex.cbSize = (UInt32)Marshal.SizeOf(ex);
            ex.dwHotKey = 0;
            ex.fMask = 0;
            ex.hIcon = IntPtr.Zero;
            ex.hInstApp = IntPtr.Zero;
            ex.hProcess = IntPtr.Zero;
            ex.lpClass = IntPtr.Zero;
            ex.lpDirectory = IntPtr.Zero;
            ex.lpIDList = IntPtr.Zero;
            ex.lpParameters = cmdptr;
            ex.lpVerb = IntPtr.Zero;
            ex.nShow = 0;
            ex.lpFile = appptr;

            ShellExecuteEx(ex);
            // Both buffers are freed as soon as ShellExecuteEx returns, so no pointer to them may
            // be kept after this call.
            LocalFree(appptr);
            LocalFree(cmdptr);
        }
    }
}
