/*
 * Wraps a Windows CE TAPI phone device so the handset volume can be read and written, and raises
 * VolumeChanged when the device reports a handset-volume change. The constructor passes this
 * message window's handle to MonitorTapiPhone. That call returns a monitor pointer, which is kept
 * for Close, and the phone handle that every coredll call uses. The constructor then asks for
 * handset-volume state messages only. WndProc decodes incoming window messages at or above 1024
 * into phone messages, checks the reported state flags and fires the event. Close releases the
 * monitor pointer and clears it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace TapiLib
{
    /// <summary>
    /// Holds the library name shared by the two monitor imports, so both resolve against the same
    /// DLL.
    /// </summary>
    public class DllReference
    {
        public const string Dll = "PocketOutlook";
    }

    class TapiPhone : MessageWindow
    {

        /// <summary>
        /// Hook-switch device bits; only Handset is passed to the volume calls here.
        /// </summary>
        enum EPhoneHookSwitchDev
        {
            Handset                 = 0x00000001,
            Speaker                 = 0x00000002,
            Headset                 = 0x00000004,
        }

        enum EPhoneHookSwitchMode
        {
            OnHook                  = 0x00000001,
            Mic                     = 0x00000002,
            Speaker                 = 0x00000004,
            MicSpeaker              = 0x00000008,
            Unknown                 = 0x00000010,
        }

        /// <summary>
        /// Phone message codes, stored as offsets from window message 1024 rather than as raw
        /// message numbers.
        /// </summary>
        enum EPhoneMessage
        {
            Button                  = 14,
            Close                   = 15,
            DevSpecific             = 16,
            Reply                   = 17,
            State                   = 18,
            Create                  = 20,
        }

        /// <summary>
        /// Single-bit state flags that can arrive combined. WndProc tests HandsetVolume with a mask
        /// rather than equality, and the constructor subscribes to that bit alone.
        /// </summary>
        enum EPhoneState
        {
            Other                   = 0x00000001,
            Connected               = 0x00000002,
            Disconnected            = 0x00000004,
            Owner                   = 0x00000008,
            Monitors                = 0x00000010,
            Display                 = 0x00000020,
            Lamp                    = 0x00000040,
            RingMode                = 0x00000080,
            RingVolume              = 0x00000100,
            HandsetHookSwitch       = 0x00000200,
            HandsetVolume           = 0x00000400,
            HandsetGain             = 0x00000800,
            SpeakerHookSwitch       = 0x00001000,
            SpeakerVolume           = 0x00002000,
            SpeakerGain             = 0x00004000,
            HeadsetHookSwitch       = 0x00008000,
            HeadsetVolume           = 0x00010000,
            HeadsetGain             = 0x00020000,
            Suspend                 = 0x00040000,
            Resume                  = 0x00080000,
            DevSpecific             = 0x00100000,
            Reinit                  = 0x00200000,
            CapsChange              = 0x00400000,
            Removed                 = 0x00800000,
        }

        [ DllImport(DllReference.Dll) ]
        static extern IntPtr MonitorTapiPhone(IntPtr hwnd, out IntPtr hPhone, string appName, bool owner);

        [DllImport(DllReference.Dll)]
        static extern void UnmonitorTapiPhone(IntPtr pPhone);

        [DllImport("coredll")]
        static extern int phoneGetHookSwitch(IntPtr hPhone, out EPhoneHookSwitchDev dev);

        [DllImport("coredll")]
        static extern int phoneGetStatus(IntPtr hPhone, PhoneStatus status);

        [DllImport("coredll")]
        static extern int phoneGetVolume(IntPtr hPhone, EPhoneHookSwitchDev hookSwitchDev, out int volume);

        [DllImport("coredll")]
        static extern int phoneSetHookSwitch(IntPtr hPhone, EPhoneHookSwitchDev dev, EPhoneHookSwitchMode mode);

        [DllImport("coredll")]
        static extern int phoneSetStatusMessages(IntPtr hPhone, EPhoneState state, int buttonModes, int buttonStates);

        [DllImport("coredll")]
        static extern int phoneSetVolume(IntPtr hPhone, EPhoneHookSwitchDev hookSwitchDev, int volume);

        /// <summary>
        /// Pointer returned by MonitorTapiPhone, used only to undo the monitor in Close.
        /// </summary>
        IntPtr m_pPhone;
        /// <summary>
        /// Phone handle filled by MonitorTapiPhone's out parameter and passed to every coredll
        /// phone call.
        /// </summary>
        IntPtr m_hPhone;
        private EventHandler   m_volumeChanged;

        /// <summary>
        /// Add and remove lock on this instance, so concurrent subscribers cannot lose each other's
        /// changes to the delegate.
        /// </summary>
        public event EventHandler VolumeChanged
        {
            add
            {
                lock (this)
                {
                    m_volumeChanged+=value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_volumeChanged-=value;
                }
            }
        }

        public TapiPhone(string appName, bool owner)
        {
            // Passes this window's handle with the app name and owner flag; the pointer and handle
            // it yields are kept for all later calls.
            m_pPhone = MonitorTapiPhone( Hwnd, out m_hPhone, appName, owner );
            // Enables state messages for the HandsetVolume bit alone, with no button modes or
            // states, which is the only state WndProc reacts to.
            phoneSetStatusMessages(m_hPhone, EPhoneState.HandsetVolume, 0, 0);
        }

        public void Close()
        {
            UnmonitorTapiPhone( m_pPhone );
            m_pPhone = IntPtr.Zero;
        }

        public int Volume
        {
            get
            {
                int volume;
                // Negative TAPI results are errors and the getter maps them to -1, so callers must
                // treat -1 as failure rather than as a volume.
                int status = phoneGetVolume(m_hPhone, EPhoneHookSwitchDev.Handset, out volume);
                if (status < 0)
                {
                    return -1;
                }
                return volume;
            }
            set
            {
                phoneSetVolume(m_hPhone, EPhoneHookSwitchDev.Handset, value);
            }
        }

        private PhoneStatus GetStatus()
        {
            PhoneStatus status = new PhoneStatus();
            // dwTotalSize must hold the record's marshaled size before the call, so phoneGetStatus
            // knows how much of the record it may fill.
            status.dwTotalSize = Marshal.SizeOf(typeof(PhoneStatus));
            int result = phoneGetStatus(m_hPhone, status);
            // A negative result yields null instead of a partly filled record.
            if (result < 0)
            {
                return null;
            }

            return status;
        }

        /// <summary>
        /// Managed record filled by phoneGetStatus. The three hook-switch mode fields are typed as
        /// EPhoneHookSwitchMode so their flags can be read directly.
        /// </summary>
        class PhoneStatus
        {
            public int                  dwTotalSize;
            public int                  dwNeededSize;
            public int                  dwUsedSize;
            public int                  dwStatusFlags;
            public int                  dwNumOwners;
            public int                  dwNumMonitors;
            public int                  dwRingMode;
            public int                  dwRingVolume;
            public EPhoneHookSwitchMode dwHandsetHookSwitchMode;
            public int                  dwHandsetVolume;
            public int                  dwHandsetGain;
            public EPhoneHookSwitchMode dwSpeakerHookSwitchMode;
            public int                  dwSpeakerVolume;
            public int                  dwSpeakerGain;
            public EPhoneHookSwitchMode dwHeadsetHookSwitchMode;
            public int                  dwHeadsetVolume;
            public int                  dwHeadsetGain;
            public int                  dwDisplaySize;
            public int                  dwDisplayOffset;
            public int                  dwLampModesSize;
            public int                  dwLampModesOffset;
            public int                  dwOwnerNameSize;
            public int                  dwOwnerNameOffset;
            public int                  dwDevSpecificSize;
            public int                  dwDevSpecificOffset;
            public int                  dwPhoneFeatures;
        }

        protected override void WndProc(ref Message m)
        {
            // Base handling runs first for every message, including those below 1024 that return
            // right after.
            base.WndProc (ref m);

            if (m.Msg < 1024)
            {
                return;
            }

            // Codes from 1024 upward are taken as phone messages offset by 1024; for example, 1042
            // - 1024 = 18 gives State.
            EPhoneMessage msg = (EPhoneMessage)(m.Msg - 1024);
            int[] Params = new int[4];
            // LParam is read as four consecutive ints; the State branch uses only the second one.
            Marshal.Copy(m.LParam, Params, 0, 4);

            if (msg == EPhoneMessage.State)
            {
                EPhoneState state = (EPhoneState)Params[ 1 ];
                // A mask test, so combined flags still match. Params[1] = 0x600 (HandsetHookSwitch
                // | HandsetVolume) raises the event, while 0x200 alone does not, and nothing fires
                // when there are no subscribers.
                if ((state & EPhoneState.HandsetVolume) == EPhoneState.HandsetVolume && m_volumeChanged!=null)
                {
                    m_volumeChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
