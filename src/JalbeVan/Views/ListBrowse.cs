/*
 * Wraps a ListBrowseItems child that renders the list and tracks selection. Around it sits an
 * optional alphabet NavBar on either side and an optional vertical index scrollbar, which is a
 * TreeBrowse over the collection's indexers. Most properties and gestures pass straight to the
 * inner list, and its events are re-fired from this view. Selection changes keep the side controls
 * in step: SetVertScrollIndex drills the index tree to the selected item's path, and
 * SetAlphaBarIndexer gives the NavBar the item's first letter. Choosing in the NavBar or the index
 * tree moves the inner list in turn. Setting Items rebuilds the scrollbar and lays the children
 * out again.
 */
using System.Collections;
using System.Drawing;

namespace JalbeVan
{
    /// <summary>
    /// Carries a hint request from the NavBar, which ListBrowse re-raises unchanged through its own
    /// SayHintEvent.
    /// </summary>
    public class SayHintArgs
    {
        public ArrayList Symbols;
        public int MaxSymbolsToSay;
        public bool FinishSayingPreviousHint;
        public SayHintTypes SayHintType;

        public SayHintArgs(ArrayList symbols, int maxSymbolsToSay, bool finishSayingPreviousHint, SayHintTypes sayHintType)
        {
            Symbols = symbols;
            MaxSymbolsToSay = maxSymbolsToSay;
            FinishSayingPreviousHint = finishSayingPreviousHint;
            SayHintType = sayHintType;
        }
    }
        
    public class ListBrowse : View
    {
        public event SayHintDelegate SayHintEvent;
        public event SelChangedViaScrollDelegate SelChangedViaScrollEvent;
        public event EnterKeyPressedDelegate EnterKeyPressedEvent;

        TreeBrowse m_vertScroll;
        ListBrowseItems m_listBrowseItems;
        int m_vertScrollWidth;
        /// <summary>
        /// Set only by RecalcSizes, when the scrollbar is both allowed and needed.
        /// SetChildrenVisibility reads it so that showing this view does not reveal a scrollbar
        /// RecalcSizes chose to hide.
        /// </summary>
        bool m_showVert;
        NavBar m_navBar;
        ViewCreate m_vc; //this is used for the vertical scrollbar

        public ListBrowse(ItemCollection data, ViewCreate vc) : base(vc)
        {
            PaintsClient = false;
            m_vc = vc.MakeCopy;
            
            m_showVert = false;

            // This width is taken off the list's width in RecalcSizes whenever the scrollbar is
            // shown.
            m_vertScrollWidth = Theme.ThemeElement((int)RenderTypes.VertScrollListBrowse).Width;

            ViewCreate vclist = vc.MakeCopy;
            // The inner list must not draw a caption of its own. Subtracting the flag is valid
            // only because HasStyle has just confirmed it is set.
            if (HasStyle(StyleType.Caption))
            {
                vclist.Style = (StyleType)((int)vclist.Style - (int)StyleType.Caption);
            }

            m_listBrowseItems = new ListBrowseItems(null, vclist);//null is ok, we'll have our own event recievers and pretty much pass them off
            m_listBrowseItems.Parent = this;//just so it knows the height of the shebang

            AddChildView(m_listBrowseItems);

            // BuildAlphabar runs before Items is assigned, so the NavBar already exists when the
            // Items setter reaches RecalcSizes and reads its width.
            BuildAlphabar(data);

            m_listBrowseItems.ItemTapEvent += new ItemTapDelegate(ListBrowseItemTapEvent);
            m_listBrowseItems.SelChangedEvent += new SelChangedDelegate(m_listBrowseItems_SelChangedEvent);
            m_listBrowseItems.SelChangedViaScrollEvent += new SelChangedViaScrollDelegate(m_listBrowseItems_SelChangedViaScrollEvent);
            m_listBrowseItems.EnterKeyPressedEvent += new EnterKeyPressedDelegate(m_listBrowseItems_EnterKeyPressedEvent);

            // Render events from the inner list are forwarded only with SendRenderEvents, and
            // gesture actions only with SendMouseEvents. Taps, selection, key and press-and-hold
            // events are always forwarded.
            if (HasStyle(StyleType.SendRenderEvents) && HasStyle(StyleType.SendRenderEvents))
            {
                m_listBrowseItems.RenderItemEvent += new RenderItemDelegate(ListBrowseRenderItemEvent);
            }

            if (HasStyle(StyleType.SendMouseEvents))
            {
                m_listBrowseItems.GestureActionEvent += new GestureActionDelegate(LocalGestureActionEvent);
            }

            m_listBrowseItems.ItemPressAndHoldEvent += new ItemPressAndHoldDelegate(m_listBrowseItems_ItemPressAndHoldEvent);




            Items = data;//this will fire events, so I need to put it after ALL the event ressignations!

            ConstructorComplete();
        }
        /// <summary>
        /// Alphabar placement follows the style flags, so a style change adds, moves or detaches
        /// the NavBar before the layout is redone.
        /// </summary>
        protected override void OnStyleChanged()
        {
            BuildAlphabar(Items);
            RecalcSizes();
        }

        public override bool GestureActionEventReciever(GestureActionArgs gaa)
        {
            return m_listBrowseItems.GestureActionEventReciever(gaa);
        }

        /// <summary>
        /// The NavBar is created once and reused. Later calls only move it to a side by resetting
        /// OnLeft and OnRight. Because its elements come from data.AlphaBarElements, data must be
        /// non-null the first time an alphabar style is set. Bringing it to the top makes it draw
        /// above the list. Without an alphabar style it is detached but kept in m_navBar.
        /// </summary>
        void BuildAlphabar(ItemCollection data)
        {
            if (HasStyle(StyleType.AlphaBarLeft) || HasStyle(StyleType.AlphaBarRight))
            {
                if (m_navBar == null)//i can keep it around if it doesn't change
                {
                    // This also leaves m_vc's RenderType at Default. Scrollbar copies made from
                    // m_vc later set their own render type anyway.
                    m_vc.RenderType = (int)RenderTypes.Default;
                    m_navBar = new NavBar(m_vc, data.AlphaBarElements, HasStyle(StyleType.AlphaBarLeft), HasStyle(StyleType.AlphaBarRight), m_listBrowseItems);
                    m_navBar.NavBarAlphaBarChangedEvent += new NavBarAlphaBarChangedDelegate(m_navBar_NavBarAlphaBarChangedEvent);
                    m_navBar.SayHintEvent += new SayHintDelegate(m_navBar_SayHintEvent);
                }
                else
                {
                    m_navBar.OnRight = HasStyle(StyleType.AlphaBarRight);
                    m_navBar.OnLeft = HasStyle(StyleType.AlphaBarLeft);
                }

                AddChildView(m_navBar);
                BringChildToTop(m_navBar);
            }
            else//not showing it, remove it!
            {
                if (m_navBar != null)
                {
                    RemoveChildView(m_navBar);
                }
            }
        }

        public void AlphabarNext()
        {
            if (m_navBar != null)
                m_navBar.Next();
        }
        public void AlphabarPrev()
        {
            if (m_navBar != null)
                m_navBar.Prev();
        }

        /// <summary>
        /// Focus goes to the inner list, since it is the child that handles key gestures.
        /// </summary>
        public void GrabFocus()
        {
            PelrorenPagesManager.SetFocus(m_listBrowseItems);
        }
        
        /// <summary>
        /// A caption tap is reported as a tap (type 2) on the selected item, or on a null item when
        /// the list is empty. The theme element comes from the item's GetCustomRenderType applied
        /// to the inner list's render type, or from that render type itself without an item.
        /// </summary>
        public override bool OnCaptionGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            if (!Visible)
            {
                return false;
            }

            Item it;

            switch (type)
            {
                case GestureTypes.TAP:
                    if (Items != null && Items.Count > 0)
                    {
                        it = (Item)Items[SelectedIndex];
                    }
                    else
                    {
                        it = null;
                    }

                    int renderType = (it != null) ? it.GetCustomRenderType(m_listBrowseItems.RenderType) : m_listBrowseItems.RenderType;
                    TapArgs ta = new TapArgs(it, Items, x, y, Theme.ThemeElement(renderType), 2, SelectedIndex);
                    FireItemTapEvent(ta);

                    return true;
            }


            return false;
        }

        public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            return m_listBrowseItems.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
        }

        /// <summary>
        /// Any existing scrollbar is hidden and detached first. It is created lazily, only for a
        /// collection with indexers, and then kept for reuse. It is re-attached with the new
        /// indexers only when the VertScroll style is set and the collection has indexers, so
        /// otherwise it stays detached. The null item set passed here means the scrollbar's own
        /// inner ListBrowse builds no scrollbar of its own.
        /// </summary>
        void AddorRemoveScrollBar()
        {
            if (Items == null)
            {
                return;
            }
            
            if (m_vertScroll != null)
            {
                m_vertScroll.Visible = false;
                RemoveChildView(m_vertScroll);
            }

            if (m_vertScroll == null)
            {
                if (Items.HasIndexers)
                {
                    ViewCreate vc = m_vc.MakeCopy;
                    vc.RenderType = (int)RenderTypes.VertScrollTreeView;
                    
                    m_vertScroll = new TreeBrowse(null, (int)RenderTypes.VertScrollListBrowse, vc);

                    m_vertScroll.SelChangedEvent += new SelChangedDelegate(m_vertScroll_SelChangedEvent);
                    m_vertScroll.ItemTapEvent += new ItemTapDelegate(m_vertScroll_ItemTapEvent);
                }
            }
            if (HasStyle(StyleType.VertScroll))
            {
                if (Items.HasIndexers)
                {
                    m_vertScroll.Items = Items.Indexers;
                    m_vertScroll.Visible = Visible;
                    AddChildView(m_vertScroll);
                }
            }
        }

        /// <summary>
        /// The scrollbar is shown only when visible is true and the last RecalcSizes decided it was
        /// needed. The NavBar is not changed here.
        /// </summary>
        public override void SetChildrenVisibility(bool visible)
        {
            if (m_listBrowseItems != null)
                m_listBrowseItems.Visible = visible;
            
            if (m_vertScroll != null)
            {
                if (visible && m_showVert)
                {
                    m_vertScroll.Visible = visible;
                }
                else
                {
                    m_vertScroll.Visible = false;
                }
            }
        }

        public int ScrollBarWidth
        {
            get
            {
                return m_listBrowseItems.ScrollBarWidth;
            }
        }

        /// <summary>
        /// The NavBar gets the full client rectangle, and the list rectangle is trimmed around it.
        /// A left bar shifts the list right and narrows it; a right bar only narrows it. For
        /// example, DX 240 with a 20 px left bar gives the list X 20 and width 220. The scrollbar
        /// is hidden first and reshown at the right edge, DY tall, only with VertScroll style and
        /// when the inner list reports NeedsScrollbar; its width then comes off the list.
        /// </summary>
        public override void RecalcSizes() 
        {
            m_showVert = false;

            Rectangle listrect = new Rectangle(0, 0, DX, ClientDY);

            if (HasStyle(StyleType.AlphaBarLeft) || HasStyle(StyleType.AlphaBarRight))
            {
                m_navBar.Size = listrect;
            }

            if (HasStyle(StyleType.AlphaBarLeft))
            {
                listrect.X += m_navBar.Width;
                listrect.Width -= m_navBar.Width;
            }
            if (HasStyle(StyleType.AlphaBarRight))
            {
                listrect.Width -= m_navBar.Width;
            }

            if (m_listBrowseItems.Items == null)
            {
                m_listBrowseItems.Size = listrect;
            }
            else
            {
                if (m_vertScroll != null)
                {
                    m_vertScroll.Visible = false;
                    if (HasStyle(StyleType.VertScroll) && m_listBrowseItems.NeedsScrollbar)
                    {
                        m_showVert = true;
                        Rectangle vertrect = new Rectangle(DX - m_vertScrollWidth, 0, m_vertScrollWidth, DY);

                        listrect.Width -= m_vertScrollWidth;

                        m_vertScroll.Size = vertrect;
                        m_vertScroll.Visible = Visible;
                    }
                }

                m_listBrowseItems.Size = listrect;
            }
        }

        public int TopIndex
        {
            get
            {
                return m_listBrowseItems.TopIndex;
            }

            set
            {
                m_listBrowseItems.TopIndex = value;
            }
        }

        public int TopIndexOffset
        {
            get
            {
                return m_listBrowseItems.TopPixelOffset;
            }

            set
            {
                m_listBrowseItems.TopPixelOffset = value;
            }
        }

        public int BackgroundPixelOffset
        {
            get
            {
                return m_listBrowseItems.BackgroundPixelOffset;
            }

            set
            {
                m_listBrowseItems.BackgroundPixelOffset = value;
            }
        }


        public int SelectedIndex
        {
            get
            {
                return m_listBrowseItems.SelectedIndex;
            }

            set
            {
                m_listBrowseItems.SelectedIndex = value;
            }
        }

        /// <summary>
        /// The inner list takes the collection before the scrollbar is rebuilt, because
        /// AddorRemoveScrollBar reads it back through this getter. Layout runs even for null, so an
        /// empty view still gets a sized list.
        /// </summary>
        public override ItemCollection Items
        {
            get
            {
                return m_listBrowseItems.Items;
            }

            set
            {
                m_listBrowseItems.Items = value;
                if (value != null)
                {
                    AddorRemoveScrollBar();
                }

                RecalcSizes();
            }
        }

        public int ItemIndexAtCoordinates(int x, int y, ref int itemx, ref int itemy)
        {
            return m_listBrowseItems.ItemIndexAtCoordinates(x, y, ref itemx, ref itemy);
        }

        public int ItemYPosGivenIndex(int index)
        {
            return m_listBrowseItems.ItemYPosGivenIndex(index);
        }

        /// <summary>
        /// Syncs the index tree with the list selection. FindSelectedIndex returns a path of row
        /// indexes, given the number of headers currently open in the tree. The tree is closed back
        /// to its root, every path entry but the last drills one level down, and the last entry
        /// selects that row and scrolls to it. For example, [2, 5] drills into row 2 and then
        /// selects row 5. Redraw is off during these steps so only the final state is painted.
        /// </summary>
        void SetVertScrollIndex(Item item)
        {
            if (Items == null)
            {
                return;
            }
            if (!Items.HasIndexers)
            {
                return;
            }
            if (m_vertScroll == null)
            {
                return;
            }

            int NumInRowCurrently = m_vertScroll.Headers.Count;


            ArrayList paths = Items.FindSelectedIndex(item, NumInRowCurrently);
            m_vertScroll.Redraw = false;
            m_vertScroll.Closeup(0);
            for (int i = 0; i < paths.Count; i++)
            {
                if (i < (paths.Count - 1))
                {
                    m_vertScroll.DrillDown((int)paths[i]);
                }
                else
                {
                    m_vertScroll.SelectedIndex = (int)paths[i];
                    m_vertScroll.TopIndex = (int)paths[i];
                }
            }
            m_vertScroll.Redraw = true;
            m_vertScroll.Refresh();
        }

        /// <summary>
        /// Only the first character of the name is passed. Items with a null or empty name leave
        /// the NavBar unchanged.
        /// </summary>
        public void SetAlphaBarIndexer(Item item)
        {            
            if (m_navBar != null && !string.IsNullOrEmpty(item.Name))
            {
                m_navBar.HostIndexChanged(item.Name.Substring(0,1));
            }
        }

        /// <summary>
        /// Selection changes update the index tree, then the alphabar, and only then notify
        /// listeners.
        /// </summary>
        public virtual void m_listBrowseItems_SelChangedEvent(Item item)
        {
            SetVertScrollIndex(item);
            SetAlphaBarIndexer(item);
            FireSelChangedEvent(item);
        }

        /// <summary>
        /// Taps resync the index tree but not the alphabar.
        /// </summary>
        public virtual void ListBrowseItemTapEvent(TapArgs ta)
        {
            SetVertScrollIndex(ta.Item);
            FireItemTapEvent(ta);
        }


        public string TextWhenEmpty
        {
            get
            {
                return m_listBrowseItems.TextWhenEmpty;
            }
            set
            {
                m_listBrowseItems.TextWhenEmpty = value;
            }
        }
        /// <summary>
        /// A tap in the index tree is treated the same as selecting there.
        /// </summary>
        void m_vertScroll_ItemTapEvent(TapArgs ta)
        {
            m_vertScroll_SelChangedEvent(ta.Item);
        }

        /// <summary>
        /// An index item's RecordNumber is used directly as a row in the inner list, and both the
        /// selection and the top row move to it.
        /// </summary>
        void m_vertScroll_SelChangedEvent(Item item)
        {
            m_listBrowseItems.SelectedIndex = item.RecordNumber;
            m_listBrowseItems.TopIndex = item.RecordNumber;
        }

        public virtual void ListBrowseRenderItemEvent(RenderItemArgs ria)
        {
            FireRenderItemEvent(ria);
        }

        public virtual void LocalGestureActionEvent(GestureActionArgs gaa)
        {
            FireGestureActionEvent(gaa);
        }

        void m_listBrowseItems_ItemPressAndHoldEvent(PushAndHoldArgs paha)
        {            
            FireItemPressAndHoldEvent(paha);
        }

        /// <summary>
        /// Ignored for an empty list. Otherwise the element's HostIndex moves the inner list
        /// through NavBarSelectedIndex, and SelChanged fires with the item at the inner list's
        /// resulting SelectedIndex. The index tree is not resynced on this path.
        /// </summary>
        void m_navBar_NavBarAlphaBarChangedEvent(NavAlphaBarChangedEventArgs nabc)
        {
            if (m_listBrowseItems.Items != null && m_listBrowseItems.Items.Count > 0)
            {
                m_listBrowseItems.NavBarSelectedIndex = nabc.AlphaBarElement.HostIndex;

                FireSelChangedEvent((Item)m_listBrowseItems.Items[m_listBrowseItems.SelectedIndex]);
            }
        }

        /// <summary>
        /// This and the two forwarders below re-raise an inner event only when this view has a
        /// subscriber.
        /// </summary>
        void m_navBar_SayHintEvent(SayHintArgs sha)
        {
            if (SayHintEvent != null)
            {
                SayHintEvent(sha);
            }
        }

        void m_listBrowseItems_SelChangedViaScrollEvent(Item item)
        {
            if (SelChangedViaScrollEvent != null)
            {
                SelChangedViaScrollEvent(item);
            }
        }

        void m_listBrowseItems_EnterKeyPressedEvent(Item item)
        {
            if (EnterKeyPressedEvent != null)
            {
                EnterKeyPressedEvent(item);
            }
        }

        

    }
}
