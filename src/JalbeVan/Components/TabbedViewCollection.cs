using System;
using System.Collections;
using System.Drawing;

namespace JalbeVan
{
    /// <summary>
    /// <para>A view to hold a ViewCollection with a set of tabs to call SetCurrentPage.  The client can add pages and have as
    /// many pages as you want for the view collection.</para>
    /// <para>This class gives us a button bar with tabs where we can click on a tab and load a new view/page for a given view.
    /// Also includes additional user buttons to the right side of the view that we can make look any way.</para>
    /// </summary>
    /// 
    public class TabbedViewCollection : View
    {
        private ViewCollection m_viewCollection;
        private ArrayList m_tabs;
        private ArrayList m_userButtons;
        private ArrayList m_pages;
        private ArrayList m_arrayOfPages;
        private ViewCreate m_cachedViewCreate;
        private bool m_tabsOnTop;
        private bool m_showTabs;
        private Button m_helpButton;

        public event ViewCollectionViewChangedDelegate ViewCollectionViewChangedEvent;
        public event ButtonClickDelegate ButtonClickEvent;
        public event ButtonClickReturnRenderTypeDelegate ButtonClickReturnRenderTypeEvent;
        public event ClickedOnTabDelegate ClickedOnTabEvent;
        public event BuildPageDelegate BuildPageEvent;

        private Win32Bitmap m_statusBitmap = null;
        private Win32Bitmap m_buttonbarBackground = null;

        /// <summary>
        /// Construct a viewFrame with the given view
        /// </summary>
        /// <param name="vc">The styles, renderType, pelrorenPagesManager, const within the constructors all passed along</param>
        /// <param name="buttonbar">Image to use as the button bar image (8 bit legacy)</param>
        public TabbedViewCollection(ViewCreate vc, Win32Bitmap buttonbar) : base(vc)
        {
            m_buttonbarBackground = buttonbar;

            // Works on a copy so forcing Visible to true below never changes the ViewCreate the
            // caller passed in. MakeCopy builds a new instance, so the change stays local.
            m_cachedViewCreate = vc.MakeCopy;
            m_cachedViewCreate.Visible = true;
            m_viewCollection = null;
            m_pages = new ArrayList();
            m_arrayOfPages = new ArrayList();
            // m_arrayOfPages holds the m_pages list object itself, not a snapshot. Pages added to
            // m_pages later are seen through m_arrayOfPages without adding them again.
            m_arrayOfPages.Add(m_pages);
            m_tabs = new ArrayList();
            m_userButtons = new ArrayList();
            // The StartHere style decides the initial placement: tabs at the top with it, at the
            // bottom without it.
            m_tabsOnTop = (HasStyle(StyleType.StartHere)) ? true : false;
            m_showTabs = true;

            // Help button always exists
            m_helpButton = new Button((int)PelrorenTapTypes.HelpButton, (int)RenderTypes.HelpButton, m_cachedViewCreate);
            m_helpButton.ButtonClickEvent += new ButtonClickDelegate(m_helpButton_ButtonClickEvent);
            // The help button is the first user button. AddButton always inserts before the last
            // entry, so the help button stays last in m_userButtons.
            m_userButtons.Add(m_helpButton);
            AddChildView(m_helpButton);

            // When this view gets focus, the focus is passed on to the page currently shown in the
            // view collection.
            ViewFocusChangedEvent +=new ViewFocusChangedDelegate(TabbedViewCollection_ViewFocusChangedEvent);

            // make sure that the above member variables get the right values
            ConstructorComplete();
        }

        /// <summary>
        /// Display the tabbuttons on top
        /// </summary>
        public bool TabsOnTop
        {
            get
            {
                return m_tabsOnTop;
            }

            set
            {
                m_tabsOnTop = value;
                RecalcSizes();
                Refresh();
            }
        }

        /// <summary>
        /// Hide the tabs
        /// </summary>
        public bool ShowTabs
        {
            get
            {
                return m_showTabs;
            }

            set
            {
                m_showTabs = value;
                RecalcSizes();
                Refresh();
            }
        }

        /// <summary>
        /// Lays out the page area and the button bar. The bar height is the tallest tab or user
        /// button; the page area gets whatever height is left.
        /// </summary>
        public override void RecalcSizes()
        {
            // m_viewCollection is only built on the first AddPage, so there is nothing to lay out
            // before any page exists.
            if (m_viewCollection == null)
                return;

            if (!m_showTabs)
            {
                // With tabs hidden, the pages take the whole view and the buttons are not moved.
                m_viewCollection.Size = Size;
                return;
            }

            // Determine max dy of the tab buttons
            int maxdy = -1;
            for (int i = 0; i < m_tabs.Count; i++)
            {
                Button b = (Button)m_tabs[i];
                if (b.DY > maxdy)
                    maxdy = b.DY;
            }

            // and the user buttons...
            for (int i = 0; i < m_userButtons.Count; i++)
            {
                Button b = (Button)m_userButtons[i];
                if (b.DY > maxdy)
                    maxdy = b.DY;
            }

            // ViewCollection is located either at the buttom of the screen
            // or at the top of the screen.  Take away the height of the tabs.

            Rectangle newsize;
            if (m_tabsOnTop)
            {
                // Example: DY 300 and tallest button 40 gives pages at Y 40 with height 260 when
                // tabs are on top, or Y 0 with height 260 when they are below.
                newsize = new Rectangle(0, maxdy, DX, DY - maxdy);
            }
            else
            {
                newsize = new Rectangle(0, 0, DX, DY - maxdy);
            }
            m_viewCollection.Size = newsize;

            // put tabs on the end

            newsize.X = 0;
            // Start X at the total width of all tabs, so the loop below can place them right to
            // left.
            for (int i = 0; i < m_tabs.Count; i++)
            {
                Button b = (Button)m_tabs[i];
                newsize.X += b.DX;
            }

            if (m_tabsOnTop)
            {
                newsize.Y = 0;
            }
            else
            {
                newsize.Y = DY - maxdy;
            }

            // Each tab takes its own width off X before it is placed, so tab 0 ends up rightmost
            // and the last tab at X 0. Example: widths 50 and 60 give tab 0 at X 60 and tab 1 at X
            // 0. Tabs are top-aligned in the bar, not centred.
            for (int i = 0; i < m_tabs.Count; i++)
            {
                Button b = (Button)m_tabs[i];
                newsize.Height = b.DY;
                newsize.Width = b.DX;
                newsize.X -= newsize.Width;
                b.Size = newsize;
            }

            // user buttons are on the right
            newsize.X = DX;
            // User buttons are placed right to left from the right edge. Index 0 sits at the far
            // right, and the help button, being last, is the leftmost of them.
            for (int i = 0; i < m_userButtons.Count; i++)
            {
                Button b = (Button)m_userButtons[i];
                newsize.Height = b.DY;
                newsize.Width = b.DX;
                newsize.X -= newsize.Width;
                // Only the last user button is centred vertically in the bar height. Example:
                // maxdy 40 and button DY 20 give Y 10. The others keep the Y left over from the
                // tab row.
                if (i == m_userButtons.Count - 1)
                    newsize.Y = (maxdy / 2) - (b.DY / 2);
                b.Size = newsize;
            }
        }

        public Win32Bitmap StatusBitmap
        {
            get
            {
                return m_statusBitmap; 
            }
 
            set 
            { 
                m_statusBitmap = value;
                Refresh();
            }
        }

        public Win32Bitmap ButtonBarBitmap
        {
            get
            {
                return m_buttonbarBackground;
            }

            set
            {
                m_buttonbarBackground = value;
                Refresh();
            }
        }

        // This paint routine builds the top or bottom status bar and draws 
        public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
        {
            // A button bar bitmap is tiled only in a strip of its own height, at the top or the
            // bottom. Without a bitmap, the theme background fills the whole view.
            if (m_buttonbarBackground != null)
            {
                if (m_tabsOnTop)
                {
                    m_buttonbarBackground.TileBlt(hdc, StartX, StartY, DX, m_buttonbarBackground.Height);
                }
                else
                {
                    m_buttonbarBackground.TileBlt(hdc, StartX, StartY + DY - m_buttonbarBackground.Height, DX, m_buttonbarBackground.Height);
                }
            }
            else
            {
                Theme.ThemeElement(RenderType).Background.TileBlt(hdc, StartX, StartY, DX, DY);
            }

            if (m_statusBitmap != null)
            {
                if (m_tabsOnTop)
                {
                    // The status bitmap is right-aligned, on the same edge as the tabs.
                    m_statusBitmap.BitBlt(hdc, StartX + DX - m_statusBitmap.Width, StartY);
                }
                else
                {
                    m_statusBitmap.BitBlt(hdc, StartX + DX - m_statusBitmap.Width, StartY + DY - m_statusBitmap.Height);
                }
            }
        }

        /// <summary>
        /// Make the viewCollection if it doesn't already exist
        /// </summary>
        private void BuildViewCollection()
        {
            // Can return without doing anything, because if the viewCollection 
            // doesn't exist we'll just build in the next BuildTabs
            if (m_viewCollection != null)
                return;

            // Built once, on the first AddPage. By then m_pages and m_tabs each hold one entry, so
            // checking m_tabs[0] just below is valid.
            m_viewCollection = new ViewCollection(m_arrayOfPages, null, m_cachedViewCreate);
            m_viewCollection.ViewCollectionViewChangedEvent += new ViewCollectionViewChangedDelegate(m_viewCollection_ViewCollectionViewChangedEvent);
            m_viewCollection.BuildPageEvent += new BuildPageDelegate(m_viewCollection_BuildPageEvent);
            AddChildView(m_viewCollection);
            ((Button)m_tabs[0]).Checked = true;     // Make sure the first tab is checked down

        }
        /// <summary>
        /// Only valid after the first AddPage; until then m_viewCollection is null.
        /// </summary>
        public View CurrentView
        {
            get
            {
                return m_viewCollection.CurrentView;
            }
        }

        public override void OnGetFocus(View view)
        {
        }

        /// <summary>
        /// <para>Based on the page the user wishes to see, create or call AddChildView for that view, add the button to the tab list,
        /// sets up the clickability of the tab</para>.
        /// </summary>
        /// <param name="page">A view that the user wishes to display</param>
        /// <param name="button">The user overides this call to construct the buttons that will allow the user to switch views</param>
        /// 
        public void AddPage(int PageID, Button button)
        {
            // Adds a page by ID. IDs must be zero or more, because a negative ID selects the View
            // overload's path.
            AddPage(PageID, null, button);
        }

        public void AddPage(View page, Button button)
        {
            // -1 marks this page as View-based rather than ID-based.
            AddPage(-1, page, button);
        }

        private void AddPage(int PageID, View page, Button button)
        {
            // Adding a page that is already present is ignored. There is nothing to check before
            // the first page, because the collection does not exist yet.
            if (PageID >= 0)
            {
                // If statement to check and make sure that the page doesn't already exist
                if (m_viewCollection != null && m_viewCollection.HasPage(PageID, 0))
                {
                    return;
                }
            }
            else
            {
                // If statement to check and make sure that the page doesn't already exist
                if (m_viewCollection != null && m_viewCollection.HasPage(page, 0))
                {
                    return;
                }
            }
            // A tab's ID is its page's index in m_pages. TabButtonClickEvent gets this ID back and
            // passes it to SetCurrentView, so the two must stay in step.
            int index = m_pages.Count;
            button.ID = index;  // Allows us to click any button without ugly verboseness
            button.Checkable = true;    // show's that we can have this button checked
            // add the pages to the array list.  This will allow us to switch between pages in the rendering
            if (PageID >= 0)
                m_pages.Add(PageID);
            else
                m_pages.Add(page);
            // add tab
            m_tabs.Add(button);
            AddChildView(button);
            button.ButtonClickEvent +=new ButtonClickDelegate(TabButtonClickEvent);
            // Must come after the page and tab are added, since the first build reads m_tabs[0]
            // and the shared page list.
            BuildViewCollection();
            // Only View-based pages trigger layout and repaint here. ID-based additions leave that
            // to the caller, for example one RecalcAndRefresh after adding several.
            if (PageID < 0)
            {
			    RecalcSizes();
			    Refresh();
            }
        }

        public void RecalcAndRefresh()
        {
            RecalcSizes();
            Refresh();
        }

        /// <summary>
        /// <para>This call removes a view from the current page collections</para>
        /// </summary>
        /// <param name="page">The page that we want to remove from the calling list</param>
        /// 
        public void RemovePage(View page)
        {
            // Returns early for a page the collection does not hold. The null check comes after
            // that.
            if (m_viewCollection != null && !m_viewCollection.HasPage(page, 0))
                return;

            if (page == null)
                return;

            page.Visible = false;
            for (int count = 0; count < m_pages.Count; count++)
            {
                if (m_pages[count] == (object)page)
                {
                    m_viewCollection.RemovePage(page, 0);
                    RemoveChildView((Button)m_tabs[count]);
                    m_tabs.RemoveAt(count);
                }
            }
            RenumberTabs();
            RecalcSizes();
        }

        public void RemovePage(int ID)
        {
            if (m_viewCollection != null && !m_viewCollection.HasPage(ID, 0))
                return;

            for (int count = 0; count < m_pages.Count; count++)
            {
                // m_pages mixes boxed IDs and View objects. Unboxing a View throws
                // InvalidCastException, which the empty catch swallows, so only ID entries are
                // compared.
                try
                {
                    int ViewID = (int)m_pages[count];
                    if (ViewID == ID)
                    {
                        m_viewCollection.RemovePage(ID, 0);
                        RemoveChildView((Button)m_tabs[count]);
                        m_tabs.RemoveAt(count);
                    }
                }
                catch
                {
                }
            }
            RenumberTabs();
        }

        // a tab's ID is its page's index, which a removed page changes for the pages after it
        private void RenumberTabs()
        {
            for (int count = 0; count < m_tabs.Count; count++)
                ((Button)m_tabs[count]).ID = count;
        }

        /// <summary>
        /// <para>The internal event that sets the page the user wishes to view.  It handles the ability of switching tabs</para>
        /// </summary>
        /// <param name="ID">The unique identifier for the event</param>
        /// 
        private void TabButtonClickEvent(int ID)
        {
            int i;

            // Exactly one tab ends up checked: the one whose index equals ID.
            for (i=0; i < m_tabs.Count; i++)
            {
                if (i != ID)
                    ((Button)m_tabs[i]).Checked = false;
                else
                    ((Button)m_tabs[i]).Checked = true;
            }

            // invokes the paint routine
            Refresh();

            // Read before the switch so ClickedOnTabEvent gets both the old and the new view.
            View oldview = m_viewCollection.CurrentView;

            // set up the pages for viewing
            if (m_viewCollection != null)
                m_viewCollection.SetCurrentView(ID);       // SetCurrentView does invalidate;

            View newview = m_viewCollection.CurrentView;

            if (ClickedOnTabEvent != null)
                ClickedOnTabEvent(new ClickedOnTabArgs(oldview, newview));

            // invokes the paint routine
            Refresh();
        }

        /// <summary>
        /// Switches tabs in code with the same effects as a click, including ClickedOnTabEvent. ID
        /// is the tab index.
        /// </summary>
        public void ForceButtonClick(int ID)
        {
            TabButtonClickEvent(ID);
        }

        // leaving this event names as AddButton for legacy reasons, but in fact they are not generic buttons but generally speaking activity buttons
        public void AddButton(Button button)
        {
            int index = m_userButtons.Count;
            // Inserting at Count - 1 keeps the help button last. Example: [help] becomes [b1,
            // help], then [b1, b2, help].
            m_userButtons.Insert(index - 1, button);
            AddChildView(button);
            button.ButtonClickEvent +=new ButtonClickDelegate(button_ButtonClickEvent);
            button.ButtonClickReturnRenderTypeEvent +=new ButtonClickReturnRenderTypeDelegate(button_ButtonClickReturnRenderTypeEvent);
            RecalcSizes();
            Refresh();
        }

        // leaving this event names as AddButton for legacy reasons, but in fact they are not generic buttons but generally speaking activity buttons
        public void RemoveButton(Button buttontoremove)
        {
            if (m_userButtons.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift unvisited entries. Every occurrence
                // of the button is removed.
                for (int i = m_userButtons.Count - 1; i >= 0 ; i--)
                {
                    Button button = (Button)m_userButtons[i];
                    if (button == buttontoremove)
                    {
                        m_userButtons.RemoveAt(i);
                    }
                }
            }
            RemoveChildView(buttontoremove);
            // Removing via a new delegate instance works because C# delegates compare equal when
            // their target and method match.
            buttontoremove.ButtonClickEvent -= new ButtonClickDelegate(button_ButtonClickEvent);
            buttontoremove.ButtonClickReturnRenderTypeEvent -= new ButtonClickReturnRenderTypeDelegate(button_ButtonClickReturnRenderTypeEvent);
        }

        public void ForceRecalcSizesAndRefresh()
        {
            RecalcSizes();
            Refresh();
        }

        private void button_ButtonClickEvent(int ID)
        {
            if (ButtonClickEvent != null)
                ButtonClickEvent(ID);
        }

        private void button_ButtonClickReturnRenderTypeEvent(int RenderType)
        {
            if (ButtonClickReturnRenderTypeEvent != null)
                ButtonClickReturnRenderTypeEvent(RenderType);
        }

        /// <summary>
        /// <para>This event switches the calling mechinism to the current view.  Invokes a paint for the new view that is calling it.</para>
        /// </summary>
        /// <param name="vca">Contains a view and an index of the current page</param>
        /// 
        private void m_viewCollection_ViewCollectionViewChangedEvent(ViewChangedArgs vca)
        {            
            // Keeps the checked tab in step when the collection changes page itself. This relies
            // on NewViewIndex being the tab index.
            for (int i = 0; i < m_tabs.Count; i++)
            {
                if (vca.NewViewIndex == i)
                {
                    ((Button)m_tabs[i]).Checked = true;
                }
                else
                {
                    ((Button)m_tabs[i]).Checked = false;
                }
            }
            if (ViewCollectionViewChangedEvent != null)
                ViewCollectionViewChangedEvent(vca);

            Refresh();
        }

        /// <summary>
        /// Gives PelrorenPagesManager the focus change for the current page whenever this view's
        /// focus changes.
        /// </summary>
        private void TabbedViewCollection_ViewFocusChangedEvent(FocusChangedArgs fca)
        {
            // allow the set focus in PPM just in case anything special needs to be taken care of
            PelrorenPagesManager.SetFocus(m_viewCollection.CurrentView);
            return;
        }

        private void m_viewCollection_BuildPageEvent(BuildPageArgs bpa)
        {
            if (BuildPageEvent != null)
                BuildPageEvent(bpa);
        }

        private void m_helpButton_ButtonClickEvent(int ID)
        {
            // The help page path is resolved through PelrorenPagesManager.FullDir.
            String fullname = PelrorenPagesManager.FullDir("onlinehelp.htm");
            Helpers.Spawn( fullname, "", false );
        }
    }
}
