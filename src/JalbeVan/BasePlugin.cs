/*
 * Runs a plugin's startup in stages and shows its progress in a chooser entry. Start copies the
 * view settings, creates the chooser item, fires the add and refresh events, calls PreThreadLoad
 * on the calling thread, starts a 333 ms forms timer that animates the loading name, and launches
 * a LoadThread. That thread runs Load and then DoneLoading, which marks the item ready and starts
 * a PostReadyLoadThread. That second thread runs PostReadyLoad and then DonePostLoading, which
 * stops the timer and raises PlugInDoneLoadingEvent. Subclasses override the virtual names and
 * load hooks, and Stop removes the item and then calls Unload.
 */
using System;

namespace JalbeVan
{
    //This class is a hack to be able to create a new thread and tell it where to jump
    public class LoadThread
    {
        /// <summary>
        /// Holds everything the thread entry needs, since a ThreadStart delegate takes no
        /// arguments.
        /// </summary>
        private IPlugIn m_plugin;
        private ViewCreate m_vc;
        private System.Windows.Forms.Control m_dummycontrol;

        public LoadThread(IPlugIn plugin, ViewCreate vc, System.Windows.Forms.Control dummycontrol)
        {
            m_plugin = plugin;
            m_vc = vc;
            m_dummycontrol = dummycontrol;
        }

        public void DoThread()
        {
            // Load runs first and DoneLoading second on this worker thread, so the chooser item
            // turns ready only after Load returns.
            m_plugin.Load(m_vc, m_dummycontrol);
            m_plugin.DoneLoading();
        }
    }
    public class PostReadyLoadThread
    {
        private IPlugIn m_plugin;
        private ViewCreate m_vc;
        private System.Windows.Forms.Control m_dummycontrol;

        public PostReadyLoadThread(IPlugIn plugin, ViewCreate vc, System.Windows.Forms.Control dummycontrol)
        {
            m_plugin = plugin;
            m_vc = vc;
            m_dummycontrol = dummycontrol;
        }

        public void DoThread()
        {
            // Runs on the thread started by DoneLoading; DonePostLoading is what stops the loading
            // timer and raises the done event.
            m_plugin.PostReadyLoad(m_vc, m_dummycontrol);
            m_plugin.DonePostLoading();
        }
    }

    //This class is the base plugin.  Inherit off of it to speed up creation of a new plugin
    public class BasePlugin : IPlugIn
    {
        private ChooserItem m_chooserItem;
        /// <summary>
        /// Forms timer created in Start and disposed in DonePostLoading; m_ElipsesCount counts the
        /// dots it appends and cycles from 0 to 3.
        /// </summary>
        private System.Windows.Forms.Timer m_timer;
        private int m_ElipsesCount;

        private ViewCreate m_vc;
        private System.Windows.Forms.Control m_dummycontrol;

        public BasePlugin()
        {
            m_ElipsesCount = 0;
        }

        public virtual string PluginNameWhenReady
        {
            get { return "Plugin"; }
        }

        public virtual string PluginNameWhenLoading
        {
            get { return "Loading Plugin"; }
        }

        public virtual void Load(ViewCreate vc, System.Windows.Forms.Control dummycontrol)
        {

        }

        public virtual void PostReadyLoad(ViewCreate vc, System.Windows.Forms.Control dummycontrol)
        {
        }

        public virtual void PreThreadLoad(ViewCreate vc, System.Windows.Forms.Control dummycontrol)
        {
        }

        public void DoneLoading()
        {
            //display ready in the chooser
            m_chooserItem.Name = PluginNameWhenReady;
            // Once Ready is true the timer tick stops rewriting the name, so the ready name set
            // here stays.
            m_chooserItem.Ready = true;
            FireRefreshChooserListEvent();

            //Load stuff that we need to wait for other plugins to load
            PostReadyLoadThread ptld = new PostReadyLoadThread(this, m_vc, m_dummycontrol);
            // A new thread is started rather than calling PostReadyLoad directly, so DoneLoading
            // returns as soon as that thread starts.
            System.Threading.Thread pt = new System.Threading.Thread(new System.Threading.ThreadStart(ptld.DoThread));
            pt.Start();
        }

        public void DonePostLoading()
        {
            // Disabling the timer before Dispose ends the ticks, so the chooser stops being
            // refreshed by the timer once post-loading is done.
            m_timer.Enabled = false;
            m_timer.Dispose();
            if (PlugInDoneLoadingEvent != null) PlugInDoneLoadingEvent();
        }

        //return the chooser item representing us
        public ChooserItem ChooserItem
        {
            get { return m_chooserItem; }
        }

        //Start the plugin from the main engine
        public void Start(ViewCreate vc, System.Windows.Forms.Control dummycontrol)
        {
            // PostReadyLoad later gets this copy, while PreThreadLoad and Load below get vc
            // itself.
            m_vc = vc.MakeCopy;
            m_dummycontrol = dummycontrol;

            //create the chooser item
            m_chooserItem = new ChooserItem(PluginNameWhenReady, PluginNameWhenLoading, null, false);

            //Fire the Events to add the chooser item
            FireAddChooserItemEvent();
            // Both events fire before any load hook runs, so handlers must already be attached, as
            // the engine's AddPlugin does before it calls Start.
            FireRefreshChooserListEvent();

            // PreThreadLoad runs synchronously on the caller's thread, before the timer and the
            // worker thread exist.
            PreThreadLoad(vc, dummycontrol);

            //Start the Timer
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 333;
            // A forms timer raises Tick through the message loop of the thread that created it, so
            // the name animation runs on Start's thread while Load runs on the worker.
            m_timer.Tick += new EventHandler(m_timer_Tick);
            m_timer.Enabled = true;

            //Start the Thread
            LoadThread ld = new LoadThread(this, vc, dummycontrol);
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(ld.DoThread));
            t.Start();
        }

        private void m_timer_Tick(object sender, EventArgs e)
        {
            if (!m_chooserItem.Ready)
            {
                m_chooserItem.Name = PluginNameWhenLoading;
                // Rebuilds the name each tick from the loading name plus m_ElipsesCount dots, so
                // counts 0, 1, 2 and 3 give no dots up to three dots, and then the count wraps
                // back to 0.
                for (int i = 0; i < m_ElipsesCount; i++)
                {
                    m_chooserItem.Name += ".";
                }

                if (m_ElipsesCount == 3) { m_ElipsesCount = 0; }
                else
                {
                    m_ElipsesCount++;
                }
            }
            // The refresh fires on every tick, whether or not the item is ready.
            FireRefreshChooserListEvent();
        }

        public virtual void Unload(ChooserItem chooserItem)
        {
        }

        //called when being shut down
        public void Stop()
        {
            //Fire the Event to remove the chooser item
            FireDeleteChooserItemEvent();
            // The delete event fires before Unload, so the chooser drops the item before the
            // plugin's own teardown runs.
            Unload(m_chooserItem);
        }

        public event AddChooserItemDelegate AddChooserItemEvent;
        public event DeleteChooserItemDelegate DeleteChooserItemEvent;
        public event RefreshChooserListDelegate RefreshChooserListEvent;
        public event PluginDoneLoadingDelegate PlugInDoneLoadingEvent;

        /// <summary>
        /// Each helper checks for a subscriber first and passes the current chooser item, which is
        /// null until Start has run.
        /// </summary>
        public void FireAddChooserItemEvent() { if (AddChooserItemEvent != null) AddChooserItemEvent(m_chooserItem); }
        public void FireDeleteChooserItemEvent() { if (DeleteChooserItemEvent != null) DeleteChooserItemEvent(m_chooserItem); }
        public void FireRefreshChooserListEvent() { if (RefreshChooserListEvent != null) RefreshChooserListEvent(); }
    }
}
