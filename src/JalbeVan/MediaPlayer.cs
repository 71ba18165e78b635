/*
 * Drives a native music player through MusicDll.dll. The constructor hands the player the parent
 * control's window and a hidden message window. PlayerEvents turns the messages it receives into
 * events and cached play and open states, and MediaPlayer folds these into one combined State
 * before raising its own events. Pause and Play work together so that a stopped, seekable stream
 * resumes at the paused position, and a half-second timer raises CheckPosition while media plays.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System;

namespace JalbeVan
{
	public class MediaPlayer
	{
		/// <summary>
		/// Combines both kinds of state in one range: play states keep their values 0 to 8, open
		/// states are shifted by 10 (OpenStates is an alias for Closed, 10), and buffering uses 20
		/// and 21.
		/// </summary>
		public enum MediaPlayerState
		{
			Stopped,
			Paused,
			Playing,
			Waiting,
			SkippingNext = 6,
			SkippingPrevious,
			NotOpen,
			PlayStates = Stopped,
			Closed = 10,
			LoadingWmf,
			LoadingNsc,
			FindingServer,
			Connecting,
			Opening,
			Opened,
			OpenStates = Closed,
			BufferingStart = 20,
			BufferingDone = 21,
		}

		public enum PlayStates
		{
			Stopped,
			Paused,
			Playing,
			Waiting,
			SkippingNext = 6,
			SkippingPrevious,
			NotOpen = 8,
		}

		public enum OpenStates
		{
			Closed,
			LoadingWmf,
			LoadingNsc,
			FindingServer,
			Connecting,
			Opening,
			Opened,
		}
		
		MediaPlayerState m_currentState;

		#region Native Methods

		[DllImport("MusicDll.dll", EntryPoint = "CanSeek")]
		static extern bool CanSeek();
		[DllImport("MusicDll.dll", EntryPoint = "CreatePlayer")]
		static extern bool CreatePlayer(IntPtr hwnd, IntPtr hwndNotify);
		[DllImport("MusicDll.dll", EntryPoint = "FastForward")]
		static extern int FastForward();
		[DllImport("MusicDll.dll", EntryPoint = "FastReverse")]
		static extern int FastReverse();
		[DllImport("MusicDll.dll", EntryPoint = "GetCurrentPosition")]
		static extern void GetCurrentPosition(out double position);
		[DllImport("MusicDll.dll", EntryPoint = "SetCurrentPosition")]
		static extern void SetCurrentPosition(ref double position);
		[DllImport("MusicDll.dll", EntryPoint = "GetDuration")]
		static extern void GetDuration(out double duration);
		[DllImport("MusicDll.dll", EntryPoint = "GetVolume")]
		static extern int GetVolume();
		[DllImport("MusicDll.dll", EntryPoint = "SetVolume")]
		static extern int SetVolume(int volume);
		[DllImport("MusicDll.dll", EntryPoint = "GetPlayState")]
		static extern PlayStates GetPlayState();
		[DllImport("MusicDll.dll", EntryPoint = "Pause")]
		static extern int DllPause();
		[DllImport("MusicDll.dll", EntryPoint = "Play")]
		static extern int DllPlay();
		[DllImport("MusicDll.dll", EntryPoint = "PlayMedia")]
		static extern bool PlayMedia(string name);
		[DllImport("MusicDll.dll", EntryPoint = "Stop")]
		static extern int DllStop();
		[DllImport("coredll.dll", EntryPoint = "GetCapture")]
		public static extern IntPtr GetCapture();

		#endregion

		class PlayerEvents : Microsoft.WindowsCE.Forms.MessageWindow
		{
			/// <summary>
			/// These are WM_USER + 1 to + 4, since WM_USER is 1024; WParam carries the new state or
			/// the buffering flag.
			/// </summary>
			const int WM_GRAPHEVENT = 1025;
			const int WM_PLAYSTATECHANGED = 1026;
			const int WM_BUFFERING = 1027;
			const int WM_OPENSTATECHANGED = 1028;

			public event EventHandler EndOfStream;
			public event EventHandler PlayStateChanged;
			public event BoolEventHandler Buffering;
			public event EventHandler OpenStateChanged;

			PlayStates m_playState = PlayStates.NotOpen;
			OpenStates m_openState = OpenStates.Closed;

			public OpenStates OpenState
			{
				get { return m_openState; }
			}

			public PlayStates PlayState
			{
				get { return m_playState; }
			}

			/// <summary>
			/// The base handler runs first. Each message updates its cached state, where it has
			/// one, before its event fires, so handlers read the new value.
			/// </summary>
			protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
			{
				base.WndProc (ref m);
				switch (m.Msg)
				{
					case WM_GRAPHEVENT:
						if (EndOfStream != null)
							EndOfStream(this, EventArgs.Empty);
						break;
					case WM_PLAYSTATECHANGED:
						m_playState = (PlayStates)(int)(IntPtr)m.WParam;
						if (PlayStateChanged != null)
							PlayStateChanged(this, EventArgs.Empty);
						break;
					case WM_BUFFERING:
						if (Buffering != null)
							Buffering(this, new BoolEventArgs(m.WParam != IntPtr.Zero));
						break;
					case WM_OPENSTATECHANGED:
						m_openState = (OpenStates)(int)(IntPtr)m.WParam;
						if (OpenStateChanged != null)
							OpenStateChanged(this, EventArgs.Empty);
						break;
				}
			}
		}

		/// <summary>
		/// Created as a field so that its window exists before the constructor passes m_events.Hwnd
		/// to CreatePlayer.
		/// </summary>
		PlayerEvents m_events = new PlayerEvents();

		public MediaPlayer(Control parent)
		{
			m_parent = parent;

			CreatePlayer(Hwnd, m_events.Hwnd);

			m_events.Buffering += new BoolEventHandler(m_events_Buffering);
			m_events.EndOfStream += new EventHandler(m_events_EndOfStream);
			m_events.OpenStateChanged += new EventHandler(m_events_OpenStateChanged);
			m_events.PlayStateChanged += new EventHandler(m_events_PlayStateChanged);

			m_timer = new Timer();
			m_timer.Interval = 500;
			m_timer.Tick += new EventHandler(m_timer_Tick);
			m_timer.Enabled = true;		// the position is checked while media plays
		}

		public double Duration
		{
			get
			{
				double duration;
				GetDuration(out duration);
				return duration;
			}
		}

		public string Filename
		{
			get { return m_filename; }
		}

		/// <summary>
		/// When the stream can seek, the position is saved so that Play() after a stop can return
		/// to it; the pause itself is sent either way.
		/// </summary>
		public void Pause()
		{
			if (CanSeek())
			{
				m_wasPaused = true;
				m_pausePosition = Position;
			}

			DllPause();
		}

		/// <summary>
		/// The filename is kept whatever PlayMedia returns, so Play() can reopen it later.
		/// </summary>
		public void Play(string name)
		{
			PlayMedia(name);
			m_filename = name;
		}

		/// <summary>
		/// Acts on the native player's current state. Stopped reopens the file and, after a
		/// seekable pause, seeks back; Paused resumes; NotOpen reopens only if a file was played
		/// before; other states do nothing. The saved pause is cleared on every call.
		/// </summary>
		public void Play()
		{
			PlayStates playState = GetPlayState();
			switch (playState)
			{
				case PlayStates.Stopped:
					Play(m_filename);
					if (m_wasPaused)
						Position = m_pausePosition;
					break;
				case PlayStates.Paused:
					DllPlay();
					break;
				case PlayStates.NotOpen:
					if (m_filename != null)
						Play(m_filename);
					break;
			}
			m_wasPaused = false;
		}

		/// <summary>
		/// Reports the state from the last notification message, not from a fresh GetPlayState
		/// query.
		/// </summary>
		public PlayStates PlayState
		{
			get { return m_events.PlayState; }
		}

		public double Position
		{
			get
			{
				double position;
				GetCurrentPosition(out position);
				return position;
			}
			set
			{
				SetCurrentPosition(ref value);
			}
		}

		public MediaPlayerState State
		{
			get { return m_currentState; }
		}

		public void Stop()
		{
			DllStop();
		}

		public int Volume
		{
			get
			{
				return GetVolume();
			}
			set
			{
				SetVolume(value);
			}
		}

		/// <summary>
		/// Gets the parent control's window handle by briefly capturing the mouse and asking which
		/// window holds the capture. The handle is cached once it is nonzero.
		/// </summary>
		IntPtr Hwnd
		{
			get
			{
				if (m_hwnd != IntPtr.Zero)
					return m_hwnd;
				m_parent.Capture = true;
				m_hwnd = GetCapture();
				m_parent.Capture = false;
				return m_hwnd;
			}
		}
	
		void m_events_Buffering(object sender, BoolEventArgs e)
		{
			ChangeState(e.Value ? MediaPlayerState.BufferingStart : MediaPlayerState.BufferingDone);
			if (Buffering != null)
				Buffering(this, e);
		}
		void m_events_EndOfStream(object sender, EventArgs e)
		{
			if (EndOfStream != null)
				EndOfStream(this, e);
		}
		void m_events_OpenStateChanged(object sender, EventArgs e)
		{
			// Open states are shifted into the combined range: Opened (6) plus OpenStates (10)
			// gives 16, which is MediaPlayerState.Opened.
			ChangeState((MediaPlayerState)((int)m_events.OpenState + (int)MediaPlayerState.OpenStates));
			if (OpenStateChanged != null)
				OpenStateChanged(this, e);
		}
		void m_events_PlayStateChanged(object sender, EventArgs e)
		{
			// Play state values equal their MediaPlayerState counterparts, so a direct cast works;
			// for example, NotOpen is 8 in both.
			ChangeState((MediaPlayerState)m_events.PlayState);
			if (PlayStateChanged != null)
				PlayStateChanged(this, e);
		}
		
		/// <summary>
		/// All three state notifications go through here, so State and StateChanged stay in step.
		/// </summary>
		void ChangeState(MediaPlayerState newState)
		{
			m_currentState = newState;
			OnStateChanged(EventArgs.Empty);
		}

		protected virtual void OnStateChanged(EventArgs e)
		{
			if (StateChanged != null)
				StateChanged(this, e);
		}

		#region Event Handlers

		public event EventHandler CheckPosition;
		public event EventHandler EndOfStream;
		public event EventHandler OpenStateChanged;
		public event EventHandler PlayStateChanged;
		public event BoolEventHandler Buffering;
		public event EventHandler StateChanged;

		#endregion

		#region Polling Position

		/// <summary>
		/// CheckPosition fires only while the last reported play state is Playing, so paused or
		/// stopped media is not polled.
		/// </summary>
		void m_timer_Tick(object sender, EventArgs e)
		{
			if (CheckPosition != null && m_events.PlayState == PlayStates.Playing)
				CheckPosition(this, EventArgs.Empty);
		}

		#endregion

		#region Fields

		Control m_parent;
		IntPtr m_hwnd;
		Timer m_timer;
		string m_filename;
		bool m_wasPaused;
		double m_pausePosition;

		#endregion
	}

	public class BoolEventArgs : EventArgs
	{
		public BoolEventArgs(bool val)
		{
			m_value = val;
		}

		public bool Value
		{
			get { return m_value; }
		}

		bool m_value;
	}
}
