/*
 * Presents a hierarchy through one ListBrowse that shows the current level. For each level drilled
 * into, a TreeBrowseHeader is stacked at the top, and m_headers holds these headers in depth
 * order. DrillDown saves the list's items, selection and scroll in a new header, slides that
 * header up from the tapped row, and shows the item's children. Closeup on a header pops it and
 * every deeper header, restores the saved level, and slides the header back down. RecalcSizes
 * stacks the headers from y 0 and puts the list under them. Taps, selection, render and gesture
 * events are re-fired from this view, and HandleItemTap lets subclasses claim taps.
 */
using System;
using System.Collections;
using System.Drawing;

namespace JalbeVan
{
    public class TreeBrowse : View
    {
        public event TreeNodeChangingDelegate TreeNodeChangingEvent;
        public event TreeBrowseQueryEmptyStringDelegate TreeBrowseQueryEmptyStringEvent;

        ListBrowse m_listBrowse;
        ArrayList m_headers;
        int m_renderType;

        /// <summary>
        /// Added to the total header height when RecalcSizes passes a background offset to the
        /// list, and used directly when this view paints its own background.
        /// </summary>
        int m_backgroundPixelOffset = 0;

        /// <summary>
        /// When true, DrillDown and Closeup skip PopSound, the sliding loops and
        /// WashDownTransition, but still do the same state changes.
        /// </summary>
        bool m_noSoundsorAnimations = false;

        public TreeBrowse(ItemCollection items, int RenderTypeListBrowse, ViewCreate vc)
            : base(vc)
        {
            PaintsClient = false;

            // A Default render type falls back to TreeBrowse. This value sets the header row
            // height in DrillDown and the header's final render type.
            if (vc.RenderType == (int)RenderTypes.Default)
            {
                m_renderType = (int)RenderTypes.TreeBrowse;
            }
            else
            {
                m_renderType = vc.RenderType;
            }

            Rectangle rectList = new Rectangle(0, 0, vc.Coordinates.Width, vc.Coordinates.Height);

            ViewCreate vclist = vc.MakeCopy;
            // The inner list never draws a caption and is flagged PartofTreeBrowse. It fills the
            // whole area until a header exists.
            vclist.Style = (StyleType)RemoveStyle((uint)(vclist.Style), (uint)StyleType.Caption);//remove the caption style..
            vclist.Coordinates = rectList;
            vclist.RenderType = RenderTypeListBrowse;

            vclist.Style = vclist.Style | StyleType.PartofTreeBrowse;

            m_listBrowse = new ListBrowse(items, vclist);
            AddChildView(m_listBrowse);

            m_headers = new ArrayList();

            m_listBrowse.ItemTapEvent += new ItemTapDelegate(TreeBrowseItemTapEvent);
            m_listBrowse.SelChangedEvent += new SelChangedDelegate(m_listBrowse_SelChangedEvent);
            m_listBrowse.ItemPressAndHoldEvent += new ItemPressAndHoldDelegate(m_listBrowse_ItemPressAndHoldEvent);

            if (HasStyle(StyleType.SendRenderEvents))
            {
                m_listBrowse.RenderItemEvent += new RenderItemDelegate(TreeBrowseRenderItemEvent);
            }

            if (HasStyle(StyleType.SendMouseEvents))
            {
                m_listBrowse.GestureActionEvent += new GestureActionDelegate(LocalGestureActionEvent);
            }

            ConstructorComplete();
        }

        public bool NoSoundsorAnimations
        {         
            set
            { 
             m_noSoundsorAnimations = value;
            } 

        }

        /// <summary>
        /// The live header stack. ListBrowse reads its count as the current depth of an index tree.
        /// </summary>
        public ArrayList Headers
        {
            get { return m_headers; }
        }

        public int SelectedIndex
        {
            get
            {
                return m_listBrowse.SelectedIndex;
            }

            set
            {
                m_listBrowse.SelectedIndex = value;
            }
        }

        public int TopIndex
        {
            get
            {
                return m_listBrowse.TopIndex;
            }
            set
            {
                m_listBrowse.TopIndex = value;
            }
        }
        /// <summary>
        /// Header 0 holds the root level, so closing it returns to the top. With no headers open,
        /// Closeup(int) swallows the failure and nothing happens.
        /// </summary>
        public void CloseupAll()
        {
            Closeup(0);
        }
        /// <summary>
        /// index is a position in the header stack, not in the list. Any failure, such as an index
        /// out of range, is caught and ignored.
        /// </summary>
        public void Closeup(int index)
        {
            try
            {
                Closeup(((TreeBrowseHeader)m_headers[index]).Item);
            }
            catch{}
        }

        /// <summary>
        /// Up and Down go to the list. Left closes the deepest header, which is one level up. Right
        /// or Enter drills into the selected item. Failures, such as Left with nothing open or
        /// Enter on an empty list, are swallowed and still count as handled. Any other key or
        /// gesture goes to the base.
        /// </summary>
        public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            if (type == GestureTypes.KEYDOWN)
            {
                Item it;
                switch (Param1)
                {
                    case 38://Up
                        return m_listBrowse.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
                      
                    case 37://Left
                        try
                        {
                             Closeup(((TreeBrowseHeader)m_headers[m_headers.Count - 1]).Item);
                        }
                        catch
                        {}
                        return true;

                    case 13://Enter
                    case 39://Right
                        try
                        {
                            it = (Item)m_listBrowse.Items[m_listBrowse.SelectedIndex];
                            DrillDown(it);
                        }
                        catch
                        {}
                        return true;

                    case 40://Down
                        return m_listBrowse.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
                }
            }

            return base.OnGestureEvent(type, x, y, Param1, Param2, MouseAbsX, MouseAbsY);
        }

        /// <summary>
        /// The TreeNodeChanging event (false means closing) and the sound happen before the search,
        /// so they occur even when no header matches. A matching header at position i is removed
        /// along with all deeper headers, and the list then shows the level that header saved.
        /// </summary>
        public void Closeup(Item item)
        {


            if (TreeNodeChangingEvent != null)
            {
                TreeNodeChangingEvent(new TreeNodeChangingArgs(false, item));
            }


            if (!m_noSoundsorAnimations)
            {
                PelrorenPagesManager.PopSound();
            }

            for (int i = 0; i < m_headers.Count; i++)
            {
                TreeBrowseHeader tbh = (TreeBrowseHeader)m_headers[i];


                if (tbh.Item == item)//i found the item to open up i think.
                {
                    // Deeper headers are removed first, so only the matching header is left to
                    // animate.
                    int af = i + 1;
                    if (af < m_headers.Count)
                    {
                        for (int kill = af; kill < m_headers.Count; kill++)
                        {
                            RemoveChildView((TreeBrowseHeader)m_headers[kill]);
                        }
                        m_headers.RemoveRange(af, m_headers.Count - af);
                    }

                    // The list is detached during the slide, so only the header moves on screen.
                    m_listBrowse.Visible = false;
                    RemoveChildView(m_listBrowse);

                    //add to them first so the animation works!
                    if (!m_noSoundsorAnimations)
                    {
                        // The header slides from the list's top back down to the row it came from,
                        // in AnimateDelta steps. For example, stop 20, ypos 120 and delta 10 paint
                        // y 20, 30, ... 110, which is ten frames.
                        for (int j = tbh.HeaderYPosStop; j < tbh.HeaderYPos; j += tbh.AnimateDelta)
                        {
                            tbh.Y = j;
                            Refresh();
                        }
                    }


                    RemoveChildView((TreeBrowseHeader)m_headers[i]);
                    m_headers.RemoveAt(i);

                    AddChildView(m_listBrowse);
                    m_listBrowse.Visible = true;
                    m_listBrowse.GrabFocus();



                    // Layout runs with the header already gone, so the list takes back the freed
                    // height before its items and scroll state are restored.
                    RecalcSizes();

                    // Redraw is off while the items, empty text, selection and scroll are
                    // restored, so Refresh paints only the final state. The items must be set
                    // first, because the saved indexes refer to that collection.
                    m_listBrowse.Redraw = false;

                    m_listBrowse.Items = tbh.Items;


                    FigureOutEmptytextString(item);

                    
                    m_listBrowse.SelectedIndex = tbh.SelectedIndex;

                    m_listBrowse.TopIndex = tbh.TopIndex;
                    m_listBrowse.TopIndexOffset = tbh.ListBrowseSelItemOffset;

                    m_listBrowse.Redraw = true;

                    if (!m_noSoundsorAnimations)
                    {
                        PelrorenPagesManager.WashDownTransition(this);
                    }

                    Refresh();
                }
            }
        }
        /// <summary>
        /// Asks subscribers for the list's empty text. It reports the parent's type when item has a
        /// parent, and the shown collection's item type when one is shown. With no subscriber, the
        /// text is whatever the newly built args hold.
        /// </summary>
        void FigureOutEmptytextString(Item item)
        {
            TreeBrowseQueryEmptyStringArgs tbqesa = new TreeBrowseQueryEmptyStringArgs();

            if (item.Parent != null)
            {
                tbqesa.HasParentType = true;
                tbqesa.ParentType = (int)item.Parent.Type;
            }

            if (m_listBrowse.Items != null)
            {
                tbqesa.HasType = true;
                tbqesa.Type = m_listBrowse.Items.ItemType;
            }

            if (TreeBrowseQueryEmptyStringEvent != null)
            {
                TreeBrowseQueryEmptyStringEvent(tbqesa);
            }

            m_listBrowse.TextWhenEmpty = tbqesa.Text;
        }

        /// <summary>
        /// index is a row in the current list. Bad indexes and other failures are swallowed.
        /// </summary>
        public void DrillDown(int index)
        {
            try
            {
                DrillDown((Item)m_listBrowse.Items[index]);
            }
            catch
            { }
        }

        public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
        {
            DefaultPaintClientAreaWithOffset(hdc, ClipRect, StartX, StartY, m_backgroundPixelOffset);
        }

        /// <summary>
        /// Only items with a non-null Children collection drill; for any other item nothing
        /// happens, and not even TreeNodeChanging fires. An empty Children collection still opens
        /// an empty level.
        /// </summary>
        public void DrillDown(Item item)
        {
            if (item.Children != null)
            {
                if (TreeNodeChangingEvent != null)
                {
                    TreeNodeChangingEvent(new TreeNodeChangingArgs(true, item));
                }

                //send out animation and all this crap!
                if (!m_noSoundsorAnimations)
                {
                    PelrorenPagesManager.PopSound();
                }

                TreeBrowseHeader tbh;

                // sum is the total height of the headers already open, so the new header begins
                // below them at the selected row.
                int sum = 0;
                int itemdy = 0;

                for (int i = 0; i < m_headers.Count; i++)
                {
                    tbh = (TreeBrowseHeader)m_headers[i];
                    sum += tbh.DY;
                }



                itemdy = item.ItemHeight(m_renderType, Theme);

                int ypos = m_listBrowse.ItemYPosGivenIndex(m_listBrowse.SelectedIndex);

                Rectangle headerrect = new Rectangle(0, sum + ypos, DX, itemdy);

                int rti = m_listBrowse.RenderType;

                ViewCreate vc = new ViewCreate(rti, Style, PelrorenPagesManager, headerrect, Visible, Theme);


                // The header saves the level being left (selection, top row, items) together with
                // the drilled item. Closeup restores from these values.
                tbh = new TreeBrowseHeader(m_listBrowse.SelectedIndex, m_listBrowse.TopIndex, m_listBrowse.Items, item, vc);

                tbh.ItemTapEvent += new ItemTapDelegate(tbh_ItemTapEvent);

                if (HasStyle(StyleType.SendRenderEvents))
                {
                    tbh.RenderItemEvent += new RenderItemDelegate(TreeBrowseRenderItemEvent);
                }

                if (HasStyle(StyleType.SendMouseEvents))
                {
                    tbh.GestureActionEvent += new GestureActionDelegate(LocalGestureActionEvent);
                }

                tbh.HeaderYPos = ypos; //this is the return y position
                tbh.HeaderYPosStop = m_listBrowse.Y; //this is the ending y position
                // The pixel scroll offset is saved too, so Closeup can restore the exact scroll
                // position and not just the top row.
                tbh.ListBrowseSelItemOffset = m_listBrowse.TopIndexOffset;

                AddChildView(tbh);//this needs to go in so I can animate because I need the reconfigured listbrowse!
                m_headers.Add(tbh);

                // The list switches to the children with the first row selected while it is still
                // hidden, and is then detached for the slide.
                m_listBrowse.Items = item.Children;

                FigureOutEmptytextString(item);
                m_listBrowse.Visible = false;
                m_listBrowse.SelectedIndex = 0;
                m_listBrowse.GrabFocus();

                RemoveChildView(m_listBrowse);

                // ystart is the selected row in this view's coordinates and ystop is the list's
                // top; each step is a tenth of the distance, at least 1. For example, list Y 20
                // and ypos 100 give a start of 120 and a step of 10, with frames at 120, 110, ...
                // 20. Closeup reuses the step through AnimateDelta.
                int ystart = m_listBrowse.Y + ypos;
                int ystop = m_listBrowse.Y;
                int ydiff = ystart - ystop;
                int div = Math.Max(1, ydiff / 10);

                tbh.AnimateDelta = div;

                if (!m_noSoundsorAnimations)
                {
                    for (int j = ystart; j >= ystop; j -= div)
                    {
                        tbh.Y = j;
                        Refresh();
                    }
                }

                // The header snaps to the list's top even when animation is off. RecalcSizes then
                // moves it to its stacked place.
                tbh.Y = m_listBrowse.Y;
                Refresh();

                m_listBrowse.Visible = true;
                AddChildView(m_listBrowse);

                tbh.RenderType = m_renderType;//this should force a redraw

                RecalcSizes();

                if (!m_noSoundsorAnimations)
                {
                    PelrorenPagesManager.WashDownTransition(this);
                }
            }
        }

        /// <summary>
        /// Headers are stacked from y 0 in order, and the list takes the rest of the height. For
        /// example, two 30 px headers with ClientDY 300 put the headers at 0 and 30 and the list at
        /// y 60, 240 high, with background offset 60 plus m_backgroundPixelOffset. Returns early if
        /// the header stack or the list is not built yet.
        /// </summary>
        public override void RecalcSizes()
        {
            if (m_headers == null || m_listBrowse == null)
            {
                return;
            }

            int sum = 0;

            for (int i = 0; i < m_headers.Count; i++)
            {
                TreeBrowseHeader tbh = (TreeBrowseHeader)m_headers[i];
                tbh.Y = sum;
                sum += tbh.DY;
            }

            Rectangle rect = new Rectangle(0, sum, DX, this.ClientDY - sum);
            m_listBrowse.Size = rect;
            m_listBrowse.BackgroundPixelOffset = sum + m_backgroundPixelOffset;
        }

        public int BackgroundPixelOffset
        {
            get
            {
                return m_backgroundPixelOffset;
            }
            set
            {
                m_backgroundPixelOffset = value;
            }
        }

        public override ItemCollection Items
        {
            get
            {
                return m_listBrowse.Items;
            }
            set
            {
                m_listBrowse.Items = value;
            }
        }

        /// <summary>
        /// Override hook. Returning true stops the default drill-down or close-up and the outgoing
        /// ItemTap for that tap.
        /// </summary>
        public virtual bool HandleItemTap(TapArgs ta)
        {
            return false;
        }

        /// <summary>
        /// Tap type 3 is dropped without firing anything. Otherwise, after the hook, the item is
        /// drilled into (which does nothing for items without children) and only then is the tap
        /// fired. Listeners therefore see the list already showing the children.
        /// </summary>
        void TreeBrowseItemTapEvent(TapArgs ta)
        {
            if (ta.TapType == 3) //we won't drill down or anything
            {
                return;
            }

            if (HandleItemTap(ta))
            {
                return;
            }

            DrillDown(ta.Item);

            FireItemTapEvent(ta);
        }

        public int ItemIndexAtCoordinates(int x, int y, ref int itemx, ref int itemy)
        {
            return m_listBrowse.ItemIndexAtCoordinates(x, y, ref itemx, ref itemy);
        }

        private void m_listBrowse_SelChangedEvent(Item item)
        {
            FireSelChangedEvent(item);
        }

        /// <summary>
        /// Tap types 0 and 1 on a header close it, returning the list to the level that header
        /// saved. Every tap the hook does not claim is fired outward, whatever its type.
        /// </summary>
        private void tbh_ItemTapEvent(TapArgs ta)
        {
            if (HandleItemTap(ta))
            {
                return;
            }

            if (ta.TapType == 1 || ta.TapType == 0)
            {
                for (int i = 0; i < m_headers.Count; i++)
                {
                    TreeBrowseHeader tbh = (TreeBrowseHeader)m_headers[i];

                    if (tbh.Item == ta.Item)//i found the item to open up i think.
                    {
                        Closeup(ta.Item);
                    }
                }
            }

            FireItemTapEvent(ta);
        }

        public virtual void TreeBrowseRenderItemEvent(RenderItemArgs ria)
        {
            FireRenderItemEvent(ria);
        }

        private void LocalGestureActionEvent(GestureActionArgs gaa)
        {
            FireGestureActionEvent(gaa);
        }

        private void m_listBrowse_ItemPressAndHoldEvent(PushAndHoldArgs paha)
        {
            FireItemPressAndHoldEvent(paha);
        }
    }
}
