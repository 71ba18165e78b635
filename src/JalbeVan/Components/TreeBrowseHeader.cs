using System;
using System.Drawing;

namespace JalbeVan
{
	/// <summary>
	/// This class is used for passing around selected node changing information
	/// </summary>
    public class TreeNodeChangingArgs
    {
        /// <summary>
        /// True if expanding; otherwise, collapsing
        /// </summary>
        public bool Expanding;
        /// <summary>
        /// The item is expanding or collapsing
        /// </summary>
        public Item Node;

        public TreeNodeChangingArgs(bool expanding, Item node)
        {
            Expanding = expanding;
            Node = node;
        }
    }

    public class TreeBrowseQueryEmptyStringArgs
    {
        /// <summary>
        /// True if query applies to items with a given type of parent
        /// </summary>
        public bool HasParentType;
        /// <summary>
        /// Type of parent
        /// </summary>
        public int ParentType;
        /// <summary>
        /// True if query applies to items of a given type
        /// </summary>
        public bool HasType;
        /// <summary>
        /// Type of item
        /// </summary>
        public int Type;
        /// <summary>
        /// This is a return value, a string that the TreeBrowse control will show at offset 0
        /// </summary>
        public string Text;
        /// <summary>
        /// Text is left null; it is the field a handler fills in.
        /// </summary>
        public TreeBrowseQueryEmptyStringArgs()
        {
            HasParentType = false;
            ParentType = 0;
            HasType = false;
            Type = 0;
        }
    }


    public class TreeBrowseHeader : View
    {
        private Item m_item;
        private int m_renderType;

        private ItemCollection m_items;

        // Selection
        private int m_selectedIndex;    // Index of item that is selected in the whole treebrowse

        // Scrolling.  Used to scroll the entire treebrowse to show different line items.
        private int m_topIndex;         // Index of topmost item being displayed.

        /// <summary>
        /// One args object is reused for every RenderItem call. Its fields are overwritten each
        /// time, so a handler must not keep it past the event.
        /// </summary>
        RenderItemArgs m_ria;

        private int m_prevListBrowseSelitem;
        private int m_prevListBrowseSelitemOffset;
        private int m_headerYPos;
        private int m_headerYPosStop;
        private int m_animateDelta;
        
        public TreeBrowseHeader(int selindex, int topindex, ItemCollection items, Item item, ViewCreate vc) : base(vc)
        {
            // We render with either LinearTab, this pops back to ActivityTab if appropriate

            m_ria = new RenderItemArgs(null, IntPtr.Zero, new Rectangle(0, 0, 0, 0), false, null, (int)RenderTypes.ActivityTab, false);

            m_items = items;
            m_selectedIndex = selindex;
            m_topIndex = topindex;

            m_item = item;

            // A plain Tab render type is drawn as LinearTab; any other render type is used as
            // given.
            if (vc.RenderType == (int)RenderTypes.Tab)
            {
                m_renderType = (int)RenderTypes.LinearTab;
            }
            else
            {
                m_renderType = vc.RenderType;
            }

            ConstructorComplete();
        }

        #region tree animation support

        /// <summary>
        /// Accessor for member list_browse_selitem_offset
        /// </summary>
        public int ListBrowseSelItemOffset
        {
            // These animation values are only stored here. Nothing in this class reads them.
            get { return m_prevListBrowseSelitemOffset; }
            set { m_prevListBrowseSelitemOffset = value; }
        }

        /// <summary>
        /// Accessor for member tree_header_y_pos
        /// </summary>
        public int HeaderYPos
        {
            get { return m_headerYPos; }
            set { m_headerYPos = value; }
        }

        /// <summary>
        /// Accessor for member tree_header_y_pos_stop
        /// </summary>
        public int HeaderYPosStop
        {
            get { return m_headerYPosStop; }
            set { m_headerYPosStop = value; }
        }

        /// <summary>
        /// Accessor for member animate_delta
        /// </summary>
        public int AnimateDelta
        {
            get { return m_animateDelta; }
            set { m_animateDelta = value; }
        }
        #endregion

        /// <summary>
        /// Accessor for member selected_index
        /// </summary>
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
        }

        /// <summary>
        /// Accessor for member top_index
        /// </summary>
        public int TopIndex
        {
            get { return m_topIndex; }
        }
        public override ItemCollection Items
        {
            get { return m_items; }
        }

        public override int RenderType 
        {
            get { return m_renderType; }
            set { m_renderType = value; }
        }

        /// <summary>
        /// Fills the shared args and lets a RenderItemEvent handler draw the item. The item shows
        /// as pressed when it is the current tap item.
        /// </summary>
        public virtual void RenderItem(Item item, IThemeElement te, IntPtr hDC, Rectangle r, bool selected)
        {
            m_ria.Item = item;
            m_ria.hDC = hDC;
            m_ria.r = r;
            m_ria.Selected = selected;
            m_ria.themeElement = te;
            m_ria.TapType = CurrentTapType;
            m_ria.ShowPressed = item == CurrentTapItem;

            // When no handler takes over, the theme element draws the item itself.
            if (!FireRenderItemEvent(m_ria))
            {
                te.Render(item, hDC, r, selected, CurrentTapType, (item == CurrentTapItem));
            }
        }

        public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
        {
            int width = ClipRect.Width;
            int height = ClipRect.Height;

            // The whole header item is drawn into a rectangle the size of the clip rect, starting
            // at StartX, StartY.
            Rectangle itemrect = new Rectangle(StartX, StartY, ClipRect.Width, ClipRect.Height);

            ThemeElement te = Theme.ThemeElement(m_item.GetCustomRenderType(m_renderType));

            // The header item is never drawn as selected.
            RenderItem(m_item, te, hdc, itemrect, false);
        }

        public Item Item
        {
            get
            {
                return m_item;
            }
        }


        /// <summary>
        /// Tap fires ItemTapEvent. Mouse down, move and up fire GestureActionEvent. Each of these
        /// returns true; any other gesture returns false.
        /// </summary>
        public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            TapArgs ta;
            GestureActionArgs gaa;

            switch (type)
            {
                case GestureTypes.TAP:
                    // We do not want to animate out.  The Tab control does that for us.
                    ta = new TapArgs(m_item, null, x, y, Theme.ThemeElement(m_item.GetCustomRenderType(m_renderType)), CurrentTapType, 0);
                    // The header belongs to no item collection, so the tap carries null items and
                    // index 0.
                    FireItemTapEvent(ta);
                    return true;
                case GestureTypes.MOUSEUP:
                case GestureTypes.MOUSEMOVE:
                case GestureTypes.MOUSEDOWN:

                    gaa = new GestureActionArgs(type, m_item, x, y, Theme.ThemeElement(m_item.GetCustomRenderType(m_renderType)), CurrentTapType, true, 0);

                    // GestureActionEventReciever handles the gesture only when no
                    // GestureActionEvent handler took it.
                    if (!FireGestureActionEvent(gaa))
                    {
                        GestureActionEventReciever(gaa);
                    }

                    return true;

            }
            return false;
        }
    }


    public class RenderItemArgs
    {
        public Item Item;
        public int Index;
        public IntPtr hDC;
        public Rectangle r;
        public bool Selected;
        public IThemeElement themeElement;
        public int TapType;
        public bool ShowPressed;

        /// <summary>
        /// Without an index, Index is set to -1.
        /// </summary>
        public RenderItemArgs(Item item, IntPtr hdc, Rectangle rect, bool sel, IThemeElement te, int taptype, bool showpressed)
        {
            Constructor(item, -1, hdc, rect, sel, te, taptype, showpressed);
        }

		public RenderItemArgs(Item item, int index, IntPtr hdc, Rectangle rect, bool sel, IThemeElement te, int taptype, bool showpressed)
		{
			Constructor (item, index, hdc, rect, sel, te, taptype, showpressed);
		}

        /// <summary>
        /// Sets every field, so one instance can be refilled instead of allocating new args.
        /// </summary>
        public void Constructor(Item item, int index, IntPtr hdc, Rectangle rect, bool sel, IThemeElement te, int taptype, bool showpressed)
        {
            this.Index = index;
            this.Item = item;
            this.hDC = hdc;
            this.r = rect;
            this.Selected = sel;
            this.themeElement = te;
            this.TapType = taptype;
            this.ShowPressed = showpressed;
        }
    }

    public class GestureActionArgs
    {
        public GestureTypes GestureType;
        public Item Item;
        public int x;
        public int y;
        public IThemeElement ThemeElement;
        public int TapType;
        public bool Selected;
        public int Index;

        /// <summary>
        /// Contains the information necesary to handle a tap on a specific item within an item collection
        /// </summary>
        /// <param name="item">The item that receive the tap</param>
        /// <param name="x">The x coordinate of the tap</param>
        /// <param name="y">The y coordinate of the tap</param>
        /// <param name="te">The theme element</param>
        /// <param name="taptype">The type of tap (menu, hold and tap, etc.)</param>
        public GestureActionArgs(GestureTypes gt, Item item, int _x, int _y, IThemeElement te, int taptype, bool selected, int index)
        {
            GestureType = gt;
            this.Item = item;
            x = _x;
            y = _y;
            ThemeElement = te;
            TapType = taptype;
            Selected = selected;
            Index = index;
        }
    }

    /// <summary>
    /// Used by the OnTap delegate system for passing arguments.
    /// </summary>
    public class TapArgs
    {
        public Item Item;
        public ItemCollection Items;
        public int x;
        public int y;
        public IThemeElement ThemeElement;
        public int TapType;
        public int Index;

        /// <summary>
        /// TapArgs constructor
        /// </summary>
        /// <param name="item">The item that recieved the tap</param>
        /// <param name="items">The items that the tapped item belongs to</param>
        /// <param name="_x">The x coordinate of the tap</param>
        /// <param name="_y">The y coordinate of the tap</param>
        /// <param name="te">The theme element</param>
        /// <param name="taptype">The tap type (up, down, left, right)</param>
        public TapArgs(Item item, ItemCollection items, int _x, int _y, IThemeElement te, int taptype, int index)
        {
            Item = item;
            Items = items;
            x = _x;
            y = _y;
            ThemeElement = te;
            TapType = taptype;
            Index = index;
        }
    }

    public class PushAndHoldArgs : TapArgs
    {
        public Item ItemAtCoordinates;

        /// <summary>
        /// selectedindex is stored as the base Index. ItemAtCoordinates is the item under the
        /// point, which may differ from item.
        /// </summary>
        public PushAndHoldArgs(Item item, Item itematcoordinates, ItemCollection items, int _x, int _y, IThemeElement te, int taptype, int selectedindex) : base(item, items, _x, _y, te, taptype, selectedindex)
        {
            ItemAtCoordinates = itematcoordinates;
        }
    }

    public class FocusChangedArgs
    {
        public View NewView;
        public bool GotFocus;

        public FocusChangedArgs(View newview, bool gotfocus)
        {
            NewView = newview;
            GotFocus = gotfocus;
        }
    }
}
