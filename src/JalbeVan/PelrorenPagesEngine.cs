/*
 * Sets up the paged UI on a parent form and hosts plugins in a top-level chooser. The constructor
 * gets the form's window handle, sends gestures to the pages manager, registers English, hooks the
 * form's painting to RenderAll, and builds the chooser. In single-app mode a splash screen is
 * shown instead of the chooser. AddPlugin ties each plugin's chooser events to the chooser and
 * starts the plugin, and in single-app mode the first plugin to finish loading swaps the splash
 * for the chooser.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

namespace JalbeVan
{
    public class PelrorenPagesEngine
    {
        private GestureCore m_gestures;
        private Form m_parent;
        private IntPtr m_hwnd;

        private PelrorenPagesManager m_srm;
        private DefaultTheme m_theme;

        private Control m_dummyControl;

        private ChooserWindow m_ToplevelChooser;

        private bool m_singleApp;

        /// <summary>
        /// Non-null only in single-app mode, and only until the first plugin finishes loading.
        /// </summary>
        private SplashScreen m_splashScreen=null;

        public PelrorenPagesEngine(Form parent, Control dummycontrol, bool singleApp, string splashBitmap, int splashwidth, int splashheight, string appName, object AppObject)
        {
            m_parent = parent;
            m_singleApp = singleApp;

            m_dummyControl = dummycontrol;

            //Set the parent window capture
            parent.Capture = true;
            // Taking mouse capture makes the form the capture window, so GetCapture returns its
            // handle; capture is released straight after.
            m_hwnd = WinCE.Win32.GetCapture();
            parent.Capture = false;
            //Create the helper classes

            m_gestures = new GestureCore(parent);
            m_gestures.GestureEvent += new GestureDelegate(GestureEvent);

            // The manager's area is the parent's bounds shifted up 26 pixels, the same rectangle
            // the top-level view gets below.
            m_srm = new PelrorenPagesManager(m_hwnd, parent, dummycontrol, m_parent.Left, m_parent.Top - 26, m_parent.Width, m_parent.Height, m_gestures, AppObject);

            AddLanguages();


            //Set event handlers
            m_parent.Paint += new PaintEventHandler(Paint);

            // The theme gets the same handle and manager, and it is passed into every ViewCreate
            // made here and in AddPlugin.
            m_theme = new DefaultTheme(m_hwnd, m_srm);

            //Create the Top Level Window
            Rectangle rect = new Rectangle(m_parent.Left, m_parent.Top - 26, m_parent.Width, m_parent.Height);
            ViewCreate vc = new ViewCreate((int)RenderTypes.Default, StyleType.Default, m_srm, rect, false, m_theme, "Pelroren Pages");
            // The chooser is built in both modes, but in single-app mode it is only added to the
            // manager later, by plugin_PlugInDoneLoadingEvent.
            m_ToplevelChooser = new ChooserWindow(parent, null, vc);
            if (singleApp)
            {
                parent.Text = appName;
                m_splashScreen = new SplashScreen(vc, splashBitmap, splashwidth, splashheight);
                m_splashScreen.Visible = true;
                m_srm.Add(m_splashScreen);
            }
            else
            {
                m_ToplevelChooser.Visible = true;
                m_srm.Add(m_ToplevelChooser);
            }
        }

        public void Dispose()
        {
            m_srm.Dispose();
        }

        private void AddLanguages()
        {
            // Registers English with its letter and digit sets and then makes it the default
            // language.
            m_srm.AddLanguage(LanguageTypes.English, "ABCDEFGHIJKLMNOPQRSTUVWXYZ", "0123456789", "English", true);
            m_srm.DefaultLangauge = LanguageTypes.English;
        }

        public void AddItemToChooser(ChooserItem item) { m_ToplevelChooser.AddChooserItem(item); }
        public void RemoveItemFromChooser(ChooserItem item) { m_ToplevelChooser.RemoveChooserItem(item); }
        public void RefreshChooser() { m_ToplevelChooser.RefreshList(); }

        public void AddPlugin(IPlugIn plugin)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            // Plugins get a zero rectangle, and their chooser events are attached before Start
            // because Start fires the add and refresh events at once.
            ViewCreate vc = new ViewCreate((int)RenderTypes.Default, StyleType.Default, m_srm, rect, true, m_theme);
            plugin.RefreshChooserListEvent += new RefreshChooserListDelegate(RefreshChooser);
            plugin.AddChooserItemEvent += new AddChooserItemDelegate(AddItemToChooser);
            plugin.DeleteChooserItemEvent += new DeleteChooserItemDelegate(RemoveItemFromChooser);
            if (m_singleApp)
            {
                // Only single-app mode listens for done loading, since only that mode has a splash
                // screen to replace.
                plugin.PlugInDoneLoadingEvent += new PluginDoneLoadingDelegate(plugin_PlugInDoneLoadingEvent);
            }
            plugin.Start(vc, m_dummyControl);
        }

        public void GestureEvent(GestureTypes gesture, int x, int y, int p1, int p2)
        {
            // Gestures from GestureCore go straight to the manager with their position and two
            // extra values.
            m_srm.HandleGesture(gesture, x, y, p1, p2);
        }

        #region Parent form events

        private void Paint(object sender, PaintEventArgs e)
        {
            // Every paint of the parent form redraws all views through the manager.
            m_srm.RenderAll();
        }

        #endregion

        public IntPtr hWnd
        {
            get { return m_hwnd; }
        }

        public DefaultTheme DefaultTheme
        {
            get { return m_theme; }
        }

        public PelrorenPagesManager PelrorenPagesManager
        {
            get { return m_srm; }
        }

        public GestureCore GestureCore
        {
            get { return m_gestures; }
        }

        public System.Drawing.Rectangle PageSize
        {
            // Same size as the parent but placed at origin 0,0, unlike the chooser rectangle,
            // which uses the parent's position.
            get { return new Rectangle(0, 0, this.m_parent.Width, this.m_parent.Height); }
        }

        private void plugin_RefreshChooserListEvent()
        {
        }

        private void plugin_PlugInDoneLoadingEvent()
        {
            if (m_splashScreen == null)     // another plugin was done first
                return;
            // The chooser is added before the splash is removed, and the field is then cleared so
            // that plugins finishing later return early.
            m_ToplevelChooser.Visible = true;
            m_srm.Add(m_ToplevelChooser);
            m_srm.Remove(m_splashScreen);
            m_splashScreen.Dispose();
            m_splashScreen = null;
        }
    };
}
