/*
 * Drives a set of top-level views that draw into one window handle inside the rectangle (m_x, m_y,
 * m_dx, m_dy). Drawing goes through a shared off-screen canvas: nested RenderViewToDevice calls
 * share a recursion counter, so only the outermost call copies the screen into the canvas and
 * back. Off-screen DCs come from a pool of bitmaps that are locked while in use and trimmed when
 * memory runs low. Gestures are routed to the focused view, a capturing view, or all visible
 * views. Sounds are queued on a background sound thread, which the constructor starts and Dispose
 * stops. Languages and themes are also kept here, along with three timers and an idle countdown.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using WinCE;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Collections;

namespace JalbeVan
{
    public class PelrorenPagesManager
    {
        const string SND_POP = "\\Windows\\hwandsw.wav";
        const string SND_SCROLL = "\\Windows\\type.wav";
        const string SND_DIAL = "\\Windows\\notify.wav";



        /// <summary>
        /// Top-level views that RenderAll draws and HandleGesture offers gestures to.
        /// m_allExistingViews is a separate list used for focus and theme changes.
        /// </summary>
        ArrayList m_views;
        ArrayList m_allExistingViews;
        /// <summary>
        /// These three lists are parallel and share one index: the bitmap, whether it is locked,
        /// and its label. Every add or remove must touch all three at the same position.
        /// </summary>
        ArrayList m_OffscreenBitmaps;
        ArrayList m_OffscreenBitmapsLocked;
        ArrayList m_OffscreenBitmapsInfo;
        MediaPlayer m_mediaPlayer;
        /// <summary>
        /// While true, ReleaseOffScreenDC unlocks a bitmap but does not dispose it, even when
        /// memory is low.
        /// </summary>
        bool m_threadLocksemaphore = false;
        /// <summary>
        /// Counted down once per second by the heartbeat1 timer. IdleEvent fires when it reaches 0,
        /// and ResetIdle sets it back to 45.
        /// </summary>
        int m_ticksUntilIdle = 0;

        IntPtr m_hwnd;
        int m_x;
        int m_y;
        int m_dx;
        int m_dy;
        bool m_debug;
        /// <summary>
        /// Non-zero only inside RenderViewToMemDC. It redirects RenderViewToDevice from the window
        /// DC to a caller's memory DC.
        /// </summary>
        IntPtr m_memDC;
        IntPtr m_MainRenderCanvas;
        /// <summary>
        /// Screen position of the outermost RenderViewToDevice call. Nested calls draw at their own
        /// position minus this, which places them inside the canvas.
        /// </summary>
        int m_initialDrawX;
        int m_initialDrawY;
        int m_recursionLevels;
        /// <summary>
        /// When set, this view receives every pointer gesture until the next MOUSEUP.
        /// </summary>
        View m_capture;
        System.Windows.Forms.Timer m_heartbeat1;
        System.Windows.Forms.Timer m_heartbeat10;
        System.Windows.Forms.Timer m_heartbeat25;
        bool m_busy;
        bool m_silent;
        bool m_doingOffScreenRender;
        Form m_topLevelForm;
        Control m_dummy;
        GestureCore m_gestureCore;
        Language m_defaultLanguageObject;
        Thread m_playSoundThread;
        PelrorenPagesSoundThread m_soundThread;
        LanguageTypes m_defaultLangauge;
        string m_themeDLLName;
        object m_appObject;

        public object AppObject
        {
            get { return m_appObject; }
            set { m_appObject = value; }
        }

        public event NewThemeDelegate NewThemeEvent;
        public event DisposingDelegate DisposingEvent;
        public event IdleDelegate IdleEvent;

        public void AddLanguage(LanguageTypes type, String Letters, String Numbers, String LanguageFolder,
            bool lefttoright)
        {
            // No duplicate check is made. If a type is added twice, Language(type) returns the one
            // added first.
            m_languages.Add(new Language(type, Letters, Numbers, LanguageFolder, this, lefttoright));
        }


        /// <summary>
        /// Linear search by type. It returns null when that type was never added.
        /// </summary>
        public Language Language(LanguageTypes type)
        {
            for (int i = 0; i < m_languages.Count; i++)
            {
                if (((Language)m_languages[i]).Type == type)
                    return (Language)m_languages[i];
            }
            return null;
        }

        public void ResetIdle()
        {
            // With the 1000 ms heartbeat, 45 ticks means IdleEvent fires about 45 seconds after
            // the last gesture.
            m_ticksUntilIdle = 45;
        }

        ArrayList m_languages;
        public LanguageTypes DefaultLangauge
        {
            get { return m_defaultLangauge; }
            set 
            { 
                // The type must already have been added with AddLanguage. The lookup result is
                // used directly to load "postload.txt".
                m_defaultLangauge = value;
                m_defaultLanguageObject = Language(value);
                m_defaultLanguageObject.LoadStrings("postload.txt");
            }
        }

        public string FullDir(string filename)
        {
            // Combines the directory of the running assembly with the given name, replacing
            // backslashes with the platform separator. For example, "snd\a.wav" becomes <exe
            // dir>/snd/a.wav on a platform that uses '/'.
            string exeName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(exeName, filename.Replace('\\', Path.DirectorySeparatorChar));
        }

        public string DefaultLangaugePostLoadedString(int id)
        {
            // Returns the placeholder text until DefaultLangauge has been set.
            if(m_defaultLanguageObject != null)
                return m_defaultLanguageObject.Text(id);
            return "<<<empty>>>";
        }

        public string DllThemeFileName
        {
            get { return m_themeDLLName; }
            set { m_themeDLLName = value; }
        }

        [DllImport("ImageLoader.dll", CharSet = CharSet.Unicode)]
        public static extern int SystemBytesFree();

        public MediaPlayer MediaPlayer
        { get { return m_mediaPlayer; } }

        public void NewTheme(string dllName)
        {
            // Mouse capture and the wait cursor are held while handlers reload the theme. Views
            // are told to refresh only when NewThemeEvent has at least one subscriber.
            m_topLevelForm.Capture = true;
            Cursor.Current = Cursors.WaitCursor;
            m_themeDLLName = dllName;
            if (NewThemeEvent != null)
            {
                NewThemeEvent(dllName);
                for (int i = 0; i < m_allExistingViews.Count; i++)
                {
                    ((View)m_allExistingViews[i]).OnNewTheme();
                }
            }
            m_topLevelForm.Capture = false;
            Cursor.Current = Cursors.Default;
        }

        public void AddViewToAllViews(View view)
        {
            // Compares by reference, so a view is listed once and its focus handler is subscribed
            // only once.
            for (int i = 0; i < m_allExistingViews.Count; i++)
            {
                if ((View)m_allExistingViews[i] == view)
                    return;
            }
            m_allExistingViews.Add(view);
            view.ViewFocusChangedEvent += new ViewFocusChangedDelegate(view_ViewFocusChangedEvent);
        }

        /// <summary>
        /// Returns the first listed view whose HasFocus is true, or null.
        /// </summary>
        public View WhichViewHasFocus()
        {
            for (int i = 0; i < m_allExistingViews.Count; i++)
            {
                if (((View)m_allExistingViews[i]).HasFocus)
                    return ((View)m_allExistingViews[i]);
            }
            return null;
        }

        /// <summary>
        /// Clears focus on the current holder before granting it to v. Passing null only clears
        /// focus, and nothing changes when v already holds it.
        /// </summary>
        public void SetFocus(View v)
        {
            View viewwithFocus = WhichViewHasFocus();
            if (v != viewwithFocus)
            {
                if (viewwithFocus != null)
                    viewwithFocus.HasFocus = false;
                if (v != null)
                    v.HasFocus = true;
            }
        }

        public void RemoveViewFromAllViews(View view)
        {
            for (int i = 0; i < m_allExistingViews.Count; i++)
            {
                if ((View)m_allExistingViews[i] == view)
                {
                    // Only the first matching entry is removed; the list holds no duplicates
                    // because AddViewToAllViews checks for them.
                    m_allExistingViews.RemoveAt(i);
                    return;
                }
            }
        }

        public bool ThreadLockSemaphore
        {
            get { return m_threadLocksemaphore; }
            set { m_threadLocksemaphore = value; }
        }

        /// <summary>
        /// Write-only switch. True grabs mouse capture on the main form and shows the wait cursor;
        /// false undoes both.
        /// </summary>
        public bool WaitCursor
        {
            set
            {
                if (value == true)
                {
                    m_topLevelForm.Capture = true;
                    Cursor.Current = Cursors.WaitCursor;
                }
                else
                {
                    m_topLevelForm.Capture = false;
                    Cursor.Current = Cursors.Default;
                }
            }
        }


        public Control Dummy
        {
            get { return m_dummy; }
        }
        /// <summary>
        /// The sound thread starts immediately. All lists must exist before GetOffScreenDC is
        /// called for the main canvas.
        /// </summary>
        public PelrorenPagesManager(
            IntPtr hwnd, 
            Form parent,
            Control dummy,
            int x, int y, int dx, int dy,
            GestureCore gc,
            object appobject)
        {
            m_appObject = appobject;
            m_dummy = dummy;
            m_allExistingViews = new ArrayList();
            m_themeDLLName = "";
            m_topLevelForm = parent;
            m_gestureCore = gc;
            m_soundThread = new PelrorenPagesSoundThread();
            m_playSoundThread = new Thread(new ThreadStart(m_soundThread.SpinInLoop));
            m_playSoundThread.Start();
            m_languages = new ArrayList();
            m_silent = false;
            m_busy = false;
            m_doingOffScreenRender = false;
            m_capture = null;
            m_recursionLevels = 0;
            m_memDC = IntPtr.Zero;
            m_x = x;
            m_y = y;
            m_dx = dx;
            m_dy = dy;
            m_debug = false;
            m_hwnd = hwnd;
            m_views = new ArrayList();
            m_OffscreenBitmaps = new ArrayList();
            m_OffscreenBitmapsLocked = new ArrayList();
            m_OffscreenBitmapsInfo = new ArrayList();
            // The main canvas comes from the pool and stays locked, because this class never
            // releases it. The low-memory trims only remove unlocked bitmaps, so they skip it.
            m_MainRenderCanvas = GetOffScreenDC(dx, dy, "m_MainRenderCanvas");
            // The 1000 ms, 100 ms and 40 ms timers are exposed as Heartbeat1/10/25. Only the
            // one-second timer gets a handler here.
            m_heartbeat1 = new System.Windows.Forms.Timer();
            m_heartbeat1.Interval = 1000;
            m_heartbeat1.Enabled = true;
            m_heartbeat10 = new System.Windows.Forms.Timer();
            m_heartbeat10.Interval = 100;
            m_heartbeat10.Enabled = true;
            
            // 40 means 25 times per second
            m_heartbeat25 = new System.Windows.Forms.Timer();
            m_heartbeat25.Interval = 40;
            m_heartbeat25.Enabled = true;

            m_heartbeat1.Tick +=new EventHandler(m_heartbeat1_Tick);
        }

        public void Dispose()
        {
            // DisposingEvent is raised first, while the timers, sound thread and bitmaps are still
            // alive for subscribers.
            if (DisposingEvent != null)
                DisposingEvent();
            m_soundThread.DieDieDie();
            m_heartbeat1.Dispose();
            m_heartbeat10.Dispose();
            m_heartbeat25.Dispose();
            // Disposes every pooled bitmap, locked or not, including the main canvas.
            for (int i = 0; i < m_OffscreenBitmaps.Count; i++)
                ((Win32Bitmap)m_OffscreenBitmaps[i]).Dispose();
        }

        public bool Silent
        {
            get { return m_silent; }
            set { m_silent = value; }
        }

        public void TapSound()
        {
            // Clearing the queue first makes this sound replace anything still waiting. The Add*
            // methods queue without clearing.
            m_soundThread.ClearWaves();
            m_soundThread.AddWave(m_silent, "littleclick.wav");
        }

        public void PopSound()
        {
            m_soundThread.ClearWaves();
            m_soundThread.AddSysWave(m_silent, "hwandsw.wav");
        }

        public void SwishLeftSound()
        {
            m_soundThread.ClearWaves();
            m_soundThread.AddWave(m_silent, "left.wav");
        }
        public void SwishRightSound()
        {
            m_soundThread.ClearWaves();
            m_soundThread.AddWave(m_silent, "right.wav");
        }

        public void AddWave(string wave)
        {
            m_soundThread.AddWave(m_silent, wave);
        }

        public void AddDefaultLanguageWave(string wave)
        {
            // The wave is looked up in the default language's folder, joined with a backslash. The
            // default language must have been added.
            wave = Language(DefaultLangauge).Folder + "\\" + wave;
            m_soundThread.AddWave(m_silent, wave);
        }

        public void PlayWave(string wave)
        {
            m_soundThread.ClearWaves();
            m_soundThread.AddWave(m_silent, wave);
        }

        public void PlayString(string text, int maxlen)
        {
            // The name is spoken with the default language object.
            m_soundThread.SayName(m_silent, text, maxlen,Language(DefaultLangauge));
        }

        public void PlayString(SayHintArgs sha)
        {
            m_soundThread.SayString(m_silent, sha);
        }

        public void PlayDefaultLangaugeWave(string wave)
        {            
            wave = Language(DefaultLangauge).Folder + "\\" + wave;
            m_soundThread.ClearWaves();
            m_soundThread.AddWave(m_silent, wave);
        }


        public void PlayDefaultLangaugeWaveAndWait(string wave)
        {
            wave = Language(DefaultLangauge).Folder + "\\" + wave;
            m_soundThread.PlayWaveAndWait(m_silent, wave);
        }

        public void AddSysWave(string wave)
        {
            m_soundThread.AddSysWave(m_silent, wave);
        }

        public void PlaySysWave(string wave)
        {
            m_soundThread.ClearWaves();
            m_soundThread.AddSysWave(m_silent, wave);
        }

        public void SelectSound()
        {
            m_soundThread.AddSysWave(m_silent, SND_POP);
        }

        public System.Windows.Forms.Timer Heartbeat1
        {
            get { return m_heartbeat1; }
        }
        public System.Windows.Forms.Timer Heartbeat10
        {
            get { return m_heartbeat10; }
        }
        public System.Windows.Forms.Timer Heartbeat25
        {
            get { return m_heartbeat25; }
        }

        public Form MainForm
        { 
            get { return m_topLevelForm; } 
        }
        public IntPtr hWnd
        {
            get { return m_hwnd; }
        }

        /// <summary>
        /// Diagnostic drawing straight to the window. It blacks out the manager's rectangle, whites
        /// an area of dx by dy, then copies hdc there from its origin.
        /// </summary>
        public void TestBitmap(IntPtr hdc, int dx, int dy)
        {
            IntPtr hDC = WinCE.Win32.GetDC(m_hwnd);
            WinCE.Win32.SetViewportOrgEx(hDC, m_x, m_y, IntPtr.Zero);
            Win32Bitmap.Fill(hDC, System.Drawing.Color.Black, 0, 0, m_dx, m_dy);
            Win32Bitmap.Fill(hDC, System.Drawing.Color.White, 0, 0, dx, dy);
            WinCE.Win32.BitBlt(hDC, 0, 0, dx, dy, hdc, 0, 0, WinCE.Win32.ERop.SRCCOPY);
            WinCE.Win32.ReleaseDC(m_hwnd, hDC);
        }

        public bool Debug
        {
            get { return m_debug; }
            set { m_debug = value; }
        }

        public void SetCapture(View view)
        {
            m_capture = view;
        }

        public bool HasCapture
        {
            get { return m_capture != null; }
        }

        /// <summary>
        /// Only in debug mode is the viewport origin moved to the manager's offset plus x, y.
        /// Otherwise hDC is the canvas, and x, y are already canvas coordinates.
        /// </summary>
        public void internalRenderViewToDevice(IntPtr hDC, IView view, int x, int y, int dx, int dy)
        {
            if (m_debug)
            {
                WinCE.Win32.SetViewportOrgEx(hDC, m_x + x, m_y + y, IntPtr.Zero);
            }
            view.PaintView(hDC, x, y, dx, dy);
        }

        /// <summary>
        /// Temporarily forces debug off and the view visible, and points m_memDC at hDC so
        /// RenderViewToDevice draws there. All of these are restored afterwards. Because the
        /// outermost call's position becomes the canvas origin, the view lands at (0,0) in hDC.
        /// </summary>
        public void RenderViewToMemDC(
            IntPtr hDC, IView view, int x, int y, int dx, int dy)
        {
            bool orgDebugState = Debug;
            bool ovs = view.Visible;
            Debug = false;
            m_memDC = hDC;
            view.Visible = true;
            m_doingOffScreenRender = true;
            RenderViewToDevice(view, view.AbsX, view.AbsY, dx, dy);
            m_doingOffScreenRender = false;
            view.Visible = ovs;
            m_memDC = IntPtr.Zero;
            Debug = orgDebugState;
        }

        void ShowGestureDebugInfo(IntPtr hdc)
        {
            GestureDebugInfo gdi = m_gestureCore.GestureDebugInfo;
            Color color;
            if (gdi.UserMovedTooMuch)
                color = Color.Red;
            else
                color = Color.Green;
            Win32Bitmap.Fill(hdc, color, gdi.AllMouseActivity);
            Rectangle rect = new Rectangle(gdi.MouseDown.X, gdi.MouseDown.Y, 2, 2);
            Win32Bitmap.Fill(hdc, Color.Black, rect);
            rect = new Rectangle(gdi.MouseUp.X, gdi.MouseUp.Y, 2, 2);
            Win32Bitmap.Fill(hdc, Color.White, rect);
        }

        /// <summary>
        /// In normal mode the outermost call (level 0) first copies the current screen area into
        /// the canvas at (0,0), so undrawn parts keep their background. The view then paints into
        /// the canvas. Nested calls made while painting only add their offset relative to the
        /// outermost position. Example: outer view at (10,20) and child at (30,25), so the child
        /// draws at canvas (20,5). When the level returns to 0, the canvas is copied back.
        /// </summary>
        public void RenderViewToDevice(IView view, int AbsX, int AbsY, int dx, int dy)
        {
            m_busy = true;
            // Get the DC for the application.
            IntPtr hDC;
            if (m_memDC == IntPtr.Zero)
                hDC = WinCE.Win32.GetDC(m_hwnd);
            else
                hDC = m_memDC;
            if (m_debug)
            {
                internalRenderViewToDevice(hDC, view, AbsX, AbsY, dx, dy);
            }
            else
            {
                if (m_recursionLevels == 0)
                {
                    m_initialDrawX = AbsX;
                    m_initialDrawY = AbsY;
                    WinCE.Win32.BitBlt(
                        m_MainRenderCanvas,
                        0, 0,
                        dx,
                        dy,
                        hDC,
                        AbsX,
                        AbsY,
                        WinCE.Win32.ERop.SRCCOPY);
                }
                m_recursionLevels++;
                internalRenderViewToDevice(m_MainRenderCanvas, view, view.AbsX - m_initialDrawX, 
                    view.AbsY - m_initialDrawY, dx, dy);
                m_recursionLevels--;
                if (m_recursionLevels == 0)
                {
                    // The window gets the canvas at the outermost view's position. A memory DC
                    // gets it at (0,0).
                    if (m_memDC == IntPtr.Zero)
                    {
                        WinCE.Win32.BitBlt(
                            hDC,
                            AbsX,
                            AbsY,
                            dx,
                            dy,
                            m_MainRenderCanvas,
                            0,
                            0,
                            WinCE.Win32.ERop.SRCCOPY);
                    }
                    else
                    {
                        WinCE.Win32.BitBlt(
                            hDC,
                            0,
                            0,
                            dx,
                            dy,
                            m_MainRenderCanvas,
                            0,
                            0,
                            WinCE.Win32.ERop.SRCCOPY);
                    }
                }
            }
            // Only a DC obtained from GetDC is released; a caller's memory DC stays with the
            // caller.
            if(m_memDC == IntPtr.Zero)
                WinCE.Win32.ReleaseDC(m_hwnd, hDC);
            m_busy = false;
        }

        public bool Busy
        {
            get 
            {
                // Off-screen renders do not count as busy, even though RenderViewToDevice sets
                // m_busy during them.
                if (m_doingOffScreenRender)
                    return false;
                return m_busy; 
            }
        }

        public void Add(IView view)
        {
            m_views.Add(view);
            // Adding a view redraws everything immediately.
            RenderAll();
        }

        public void Remove(IView view)
        {
            for (int i = 0; i < m_views.Count; i++)
            {
                if ((IView)m_views[i] == view)
                {
                    m_views.RemoveAt(i);
                    // Only re-render if it was visible in the first place.
                    if (view.Visible)
                        RenderAll();
                }
            }
        }

        /// <summary>
        /// Each visible top-level view is refreshed in list order. In normal mode the whole canvas
        /// is then copied to the window at (m_x, m_y) with size m_dx by m_dy.
        /// </summary>
        public void RenderAll()
        {
            // Get the DC for the application.
            IntPtr hDC = WinCE.Win32.GetDC(m_hwnd);
            if (m_debug)
            {
                internalRenderAll(hDC);
            }
            else
            {
                internalRenderAll(m_MainRenderCanvas);
                WinCE.Win32.BitBlt(
                    hDC,
                    m_x,
                    m_y,
                    m_dx,
                    m_dy,
                    m_MainRenderCanvas,
                    0,
                    0,
                    WinCE.Win32.ERop.SRCCOPY);
            }
            WinCE.Win32.ReleaseDC(m_hwnd, hDC);
        }

        private void internalRenderAll(IntPtr hDC)
        {
            for (int i = 0; i < m_views.Count; i++)
            {
                IView view = (IView)m_views[i];
                if (view.Visible)
                    view.Refresh();
            }
        }

        public bool HandleGesture(
            GestureTypes type, int X, int Y, int Param1, int Param2)
        {
            bool handled = false;
            if (type == GestureTypes.DEBUGINFOCHANGED)
            {
                // Returned before ResetIdle, so debug-info updates do not delay IdleEvent.
                return true;
            }
            ResetIdle();
            // Key presses go to the focused view and then up its parent chain until one handles
            // it. The method reports true even when none does.
            if (type == GestureTypes.KEYDOWN)
            {
                View v = WhichViewHasFocus();
                while (v != null)
                {
                    if (v.HandleGesture(type, -1, -1, Param1, Param2, -1, -1))
                        return true;
                    v = (View)v.Parent;
                }
                return true;
            }

            if (m_capture == null)
            {
                // Without capture, every visible view receives the gesture and the results are
                // OR-ed. Coordinates are relative to the view inside the manager's rectangle. For
                // example, X=50, m_x=0 and view.X=10 give 40.
                for (int i = 0; i < m_views.Count; i++)
                {
                    IView view = (IView)m_views[i];
                    if (view.Visible)
                    {
                        int relativeX = X - m_x - view.X;
                        int relativeY = Y - m_y - view.Y;
                        handled |= view.HandleGesture(type,
                            relativeX, relativeY,
                            Param1, Param2, X, Y);
                    }
                }
            }
            else
            {
                // The capturing view gets coordinates relative to its absolute position. Capture
                // is dropped on MOUSEUP after delivery.
                int relativeX = X - m_x - m_capture.AbsX;
                int relativeY = Y - m_y - m_capture.AbsY;
                handled = m_capture.HandleGesture(
                    type, relativeX, relativeY, Param1, Param2, X, Y);
                if (type == GestureTypes.MOUSEUP)
                {
                    m_capture = null;
                }
            }
            return handled;
        }


        /// <summary>
        /// The incoming right view takes the left view's size so both panes match. The negative
        /// speed runs the slide from full width down to 0.
        /// </summary>
        public void SlideLeft(View left, View right)
        {
            SwishLeftSound();
            right.Size = left.Size;
            Slide(left, right, -3);
        }
        /// <summary>
        /// The incoming left view takes the right view's size. The positive speed runs the slide
        /// from 0 up to full width.
        /// </summary>
        public void SlideRight(View left, View right)
        {
            SwishRightSound();
            left.Size = right.Size;
            Slide(left, right, 3);
        }

        private void Slide(View left, View right, int speed)
        {
            IntPtr hdcR, hdcL;
            // Both buffers use the left view's size, which the callers have copied onto the other
            // view.
            hdcR = GetOffScreenDC(left.DX, left.DY, "Slide:hdcR");
            hdcL = GetOffScreenDC(left.DX, left.DY, "Slide:hdcL");

            RenderViewToMemDC(hdcL, left, 0, 0, left.DX, left.DY);
            RenderViewToMemDC(hdcR, right, 0, 0, right.DX, right.DY);

            // The midpoint steps by 3 pixels each frame. The positive direction draws relative to
            // the right view, and the negative direction relative to the left view.
            if (speed > 0)
            {
                for (int i = 0; i <= left.DX; i += speed)
                {
                    DrawSlidePanes(right, left.DX, left.DY, hdcL, hdcR, i);
                }
            }
            else
            {
                for (int i = left.DX; i >= 0; i += speed)
                {
                    DrawSlidePanes(left, left.DX, left.DY, hdcL, hdcR, i);
                }
            }
            ReleaseOffScreenDC(hdcR);
            ReleaseOffScreenDC(hdcL);
        }

        /// <summary>
        /// The left image's last midpoint columns are drawn at x = 0, and the right image's first
        /// columns fill the rest. Example: width 240 and midpoint 60 copy left columns 180 to 239
        /// to 0 to 59, and right columns 0 to 179 to 60 to 239.
        /// </summary>
        private void DrawSlidePanes(View refview, int width, int height, IntPtr hdcL, IntPtr hdcR, int midpoint)
        {
            int rightxdst, leftxdst;
            int leftwidth, rightwidth;

            rightwidth = width - midpoint;
            leftwidth = midpoint;

            leftxdst = width - midpoint;
            rightxdst = 0;
            BltToDevice(refview, hdcL, 0, 0, leftwidth, height, leftxdst, 0);
            BltToDevice(refview, hdcR, midpoint, 0, rightwidth, height, rightxdst, 0);
        }

        public void WashDownTransition(View newView)
        {
            IntPtr hdcnew;
            hdcnew = GetOffScreenDC(newView.DX, newView.DY, "Washdown:hdcnew");
            RenderViewToMemDC(hdcnew, newView, 0, 0, newView.DX, newView.DY);
            // Copies the new view down in 2-pixel strips from top to bottom.
            for (int i = 0; i < newView.DY; i += 2)
            {
                BltToDevice(newView, hdcnew, 0, i, newView.DX, 2, 0, i);
            }

            ReleaseOffScreenDC(hdcnew);
        }

        public void TvOffTransition(View newView)
        {
            const int numsteps = 16;
            IntPtr hdcnew;
            hdcnew = GetOffScreenDC(newView.DX, newView.DY, "tvoff:hdcnew");
            RenderViewToMemDC(hdcnew, newView, 0, 0, newView.DX, newView.DY);
            // The height is split into 16-row bands. In pass i, row i and row 16 - i of every band
            // are copied, so each band fills from its edges inward. With DY = 320 there are 20
            // bands, and pass 0 copies rows 0 and 16, 16 and 32, and so on.
            int h = newView.DY / numsteps;
            for (int i = 0; i < numsteps/2; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    int y = j * numsteps + i; 
                    int y2 = (j + 1) * numsteps - i;
                    BltToDevice(newView, hdcnew, 0, y, newView.DX, 1, 0, y);
                    BltToDevice(newView, hdcnew, 0, y2, newView.DX, 1, 0, y2);
                }
            }
            ReleaseOffScreenDC(hdcnew);
        }

        public void MosaicTransition(View newView)
        {
            IntPtr hdcnew;
            hdcnew = GetOffScreenDC(newView.DX, newView.DY, "mosaic:hdcnew");
            RenderViewToMemDC(hdcnew, newView, 0, 0, newView.DX, newView.DY);

            Random random = new Random();

            const int numblocksWide = 15;
            const int numblocksHigh = 15;

            int numBlocks = numblocksWide * numblocksHigh;
            ArrayList blocksNotDoneYet = new ArrayList();
            int i;
            for (i = 0; i < numBlocks; i++)
            {
                blocksNotDoneYet.Add(true);
            }

            int destWidth;
            int destHeight;
            int x, y;

            // The block size uses integer division. With DY 320, each of the 15 rows of blocks is
            // 21 pixels high, covering 315 pixels and leaving 5 rows for the edge copies below.
            destWidth = newView.DX / numblocksWide;
            destHeight = newView.DY/ numblocksHigh;
            for (i = 0; i < numBlocks; i++)
            {
                // A random start is moved forward, wrapping at 225, to the next block not yet
                // drawn. Each of the 225 steps therefore draws a distinct block, and all blocks
                // get drawn.
                int block = random.Next(numBlocks);
                while ((bool)blocksNotDoneYet[block] == false)
                {
                    block++;
                    if (block == numBlocks)
                        block = 0;
                }
                // Mark that block as done.
                blocksNotDoneYet[block] = false;
                // Block numbers run row by row: column = block % 15 and row = block / 15.
                int blockx = block % numblocksWide;
                int blocky = block / numblocksWide;

                x = blockx * destWidth;
                y = blocky * destHeight;

                BltToDevice(newView, hdcnew, x, y, destWidth, destHeight, x, y);
            }
            // what the blocks leave at the right and the bottom
            x = numblocksWide * destWidth;
            y = numblocksHigh * destHeight;
            // The right strip spans the full height; the bottom strip covers only the width the
            // blocks reached.
            BltToDevice(newView, hdcnew, x, 0, newView.DX - x, newView.DY, x, 0);
            BltToDevice(newView, hdcnew, 0, y, x, newView.DY - y, 0, y);
            ReleaseOffScreenDC(hdcnew);
        }

        /// <summary>
        /// x and y are the destination and xsrc and ysrc the source in hmemDC. The window origin is
        /// moved to the reference view's absolute position, so the destination is relative to that
        /// view.
        /// </summary>
        public void BltToDevice(View viewToUseForCoordinates,
            IntPtr hmemDC, int x, int y, int dx, int dy, int xsrc, int ysrc)
        {
            IntPtr hDC = WinCE.Win32.GetDC(m_hwnd);
            WinCE.Win32.SetViewportOrgEx(hDC, viewToUseForCoordinates.AbsX, viewToUseForCoordinates.AbsY, IntPtr.Zero);
            WinCE.Win32.BitBlt(hDC, x, y, dx, dy, hmemDC, xsrc, ysrc, WinCE.Win32.ERop.SRCCOPY);
            WinCE.Win32.ReleaseDC(m_hwnd, hDC);
        }

        public IntPtr GetOffScreenDC(int dx, int dy, int info)
        {
            return GetOffScreenDC(dx, dy, Convert.ToString(info));
        }
        /// <summary>
        /// First fit: the first unlocked bitmap at least dx by dy is locked and relabelled, so the
        /// returned DC may be larger than requested. If none fits, a new bitmap of exactly that
        /// size is added already locked.
        /// </summary>
        public IntPtr GetOffScreenDC(int dx, int dy, string info)
        {
            for (int i = 0; i < m_OffscreenBitmaps.Count; i++)
            {
                if ((bool)m_OffscreenBitmapsLocked[i] == false)
                {
                    Win32Bitmap bmp = (Win32Bitmap)m_OffscreenBitmaps[i];
                    if (bmp.Width >= dx && bmp.Height >= dy)
                    {
                        m_OffscreenBitmapsLocked[i] = true;
                        m_OffscreenBitmapsInfo[i] = info;
                        return bmp.hMemDC;
                    }
                }
            }

            Win32Bitmap win32Bitmap = new Win32Bitmap(m_hwnd, dx, dy);
            m_OffscreenBitmaps.Add(win32Bitmap);
            m_OffscreenBitmapsLocked.Add(true);
            m_OffscreenBitmapsInfo.Add(info);
            return win32Bitmap.hMemDC;
        }

        public int NumberOfOffScreenDCs
        {
            get { return m_OffscreenBitmaps.Count; }
        }

        /// <summary>
        /// One line per pooled bitmap: index, width x height, label, then L for locked or U for
        /// unlocked. For example, "0: 240x320 m_MainRenderCanvas L".
        /// </summary>
        public string OffScreenDCInfo
        {
            get 
            {
                string s = "";
                for (int i = 0; i < m_OffscreenBitmaps.Count; i++)
                {
                    Win32Bitmap win32Bitmap = (Win32Bitmap)m_OffscreenBitmaps[i];
                    string x = Convert.ToString(i) + ": " + 
                        Convert.ToString(win32Bitmap.Width) +
                        "x" + 
                        Convert.ToString(win32Bitmap.Height) + " " + 
                        (string)m_OffscreenBitmapsInfo[i] + " ";
                    if ((bool)m_OffscreenBitmapsLocked[i])
                        x += "L\r\n";
                    else
                        x += "U\r\n";
                    s += x;
                }
                return s; 
            }
        }

        /// <summary>
        /// Unlocks the bitmap behind hDC so GetOffScreenDC can reuse it. A DC not in the pool is
        /// ignored.
        /// </summary>
        public void ReleaseOffScreenDC(IntPtr hDC) 
        {
            for (int i = 0; i < m_OffscreenBitmaps.Count; i++)
            {
                if (((Win32Bitmap)m_OffscreenBitmaps[i]).hMemDC == hDC)
                {
                    m_OffscreenBitmapsLocked[i] = false;
                    // Delete it,  but only if we're low on memory,
                    // and don't delete it if we're in a critical section;
                    if (SystemBytesFree() < 8000)
                    {
                        if (m_threadLocksemaphore == false)
                        {
                            ((Win32Bitmap)m_OffscreenBitmaps[i]).Dispose();
                            // The same index is removed from all three parallel lists.
                            m_OffscreenBitmaps.RemoveAt(i);
                            m_OffscreenBitmapsLocked.RemoveAt(i);
                            m_OffscreenBitmapsInfo.RemoveAt(i);
                        }
                    }
                    break;
                }
            }
        }

        // Use to restore memory after some memory hog is kill.
        private void m_heartbeat1_Tick(object sender, EventArgs e)
        {
            if (SystemBytesFree() < 8000 && m_OffscreenBitmaps.Count > 0)
            {
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // checked yet. Only unlocked bitmaps are disposed.
                for (int i = m_OffscreenBitmaps.Count - 1; i >= 0; i--)
                {
                    if ((bool)m_OffscreenBitmapsLocked[i] == false)
                    {
                        ((Win32Bitmap)m_OffscreenBitmaps[i]).Dispose();
                        m_OffscreenBitmaps.RemoveAt(i);
                        m_OffscreenBitmapsLocked.RemoveAt(i);
                        m_OffscreenBitmapsInfo.RemoveAt(i);
                    }
                }
            }

            // IdleEvent fires once when the count reaches 0. The count then stays at 0 until
            // ResetIdle.
            if (m_ticksUntilIdle > 0)
            {
                m_ticksUntilIdle--;
                if (m_ticksUntilIdle == 0 && IdleEvent != null)
                    IdleEvent();
            }
        }

        private void view_ViewFocusChangedEvent(FocusChangedArgs fca)
        {
            // Only gaining focus is acted on; a loss of focus leaves the other views as they are.
            if (fca.GotFocus == true)
            {
                SetFocus(fca.NewView);
            }
        }
    }
}
