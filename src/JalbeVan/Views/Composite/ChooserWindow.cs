/*
 * Shows a list of chooser items and, when a ready item is tapped, swaps that list out for the
 * item's own view. A tap on the window while a view is showing swaps the list back in. The list
 * (m_list over m_items) and the current view (m_view) take turns being attached as children, and
 * CalcRects places each one. The list is inset below a top band, and the view starts below the
 * height of the first item's row. Painting draws a single header row across the top: the default
 * item while the list is up, or the selected item once its view is open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.WindowsCE.Forms;


namespace JalbeVan
{
    public class ChooserWindow : View
    {
        int m_renderType;
        ListBrowse m_list;
        Rectangle m_rectList;
        ItemCollection m_items;

        View m_view;
        Rectangle m_rectView;

        ChooserItem m_DefaultChooserItem;

        Form m_form;
        bool m_onlyOneApp;

        /// <summary>
        /// The default item is built from the view's name when none is given, so the header row
        /// always has an item to render.
        /// </summary>
        public ChooserWindow(Form form, ChooserItem defaultChooserItem, ViewCreate vc) : base(vc)
        {
            m_form = form;
            m_renderType = (int)RenderTypes.ListBrowse;
            m_DefaultChooserItem = defaultChooserItem;
            if (m_DefaultChooserItem == null)
            {
                m_DefaultChooserItem = new ChooserItem(vc.Name, vc.Name, null, true);
            }
            m_items = new ItemCollection((int)Types.ChooserItem, vc.Name, null);
            // At this point m_list is still null, so CalcRects only fills m_rectList, which the
            // list's coordinates are then taken from.
            CalcRects();

            ViewCreate vclist = vc.MakeCopy;
            vclist.RenderType = m_renderType;
            vclist.Coordinates = m_rectList;
            vclist.Visible = true;
            m_list = new ListBrowse(m_items, vclist);
            // Taps on entries go to m_list_ItemTapEvent, which opens an item's view only when that
            // item is Ready.
            m_list.ItemTapEvent += new ItemTapDelegate(m_list_ItemTapEvent);
            AddChildView(m_list);
            ConstructorComplete();
        }

        public override void RecalcSizes()
        {
            CalcRects();
            if (m_list != null && m_list.Visible)
            {
                m_list.Size = m_rectList;
            }
            if (m_view != null && m_view.Visible)
            {
                m_view.Size = m_rectView;
            }
        }

        /// <summary>
        /// The item's view is hidden before listing because only ShowView makes a view visible. The
        /// form caption takes this item's AppName, so after several adds it shows the most recently
        /// added one.
        /// </summary>
        public void AddChooserItem(ChooserItem ci)
        {
            if (ci.View != null)
            {
                ci.View.Visible = false;
            }

            m_form.Text = ci.AppName;

            m_items.Add(ci);
            m_list.Refresh();
        }

        /// <summary>
        /// Removes only the first entry that compares equal to ci and then refreshes. When nothing
        /// matches, the list is left as is and not refreshed.
        /// </summary>
        public void RemoveChooserItem(ChooserItem ci)
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                if ((ChooserItem)m_items[i] == ci)
                {
                    m_items.RemoveAt(i);
                    m_list.Refresh();
                    return;
                }
            }
        }

        public void RefreshList()
        {
            m_list.Refresh();

            // Goes straight to the view only when m_onlyOneApp is set and exactly one item is
            // listed and that item is ready.
            if (m_onlyOneApp && m_items.Count == 1 && ((ChooserItem)m_items[0]).Ready)
            {
                ShowView();
            }
        }

        /// <summary>
        /// The list is inset 10 px left, right and bottom, and starts 30 px down. For example, DX
        /// 240 and ClientDY 300 give a list at (10,30) sized 220x260. In the single-app case the
        /// view fills the whole client area and m_rectList keeps its old value. Without list items,
        /// m_rectView is left unchanged.
        /// </summary>
        void CalcRects()
        {
            if (m_onlyOneApp && m_items.Count == 1 && ((ChooserItem)m_items[0]).Ready)
            {
                m_rectView.X = 0;
                m_rectView.Y = 0;
                m_rectView.Width = DX;
                m_rectView.Height = ClientDY;
                return;
            }

            m_rectList.X = 10;
            m_rectList.Width = DX - 20;
            m_rectList.Y = 30;
            m_rectList.Height = ClientDY - m_rectList.Y - 10;

            if (m_list == null)
                return;

            if (m_list.Items == null || m_list.Items.Count == 0)
                return;

            Item it = (Item)m_list.Items[0];

            m_rectView.X = 0;
            // The view begins below one row of the first item, leaving room for the header row
            // painted in OnPaintClientArea.
            m_rectView.Y = it.ItemHeight(m_renderType, Theme);
            m_rectView.Width = DX;
            m_rectView.Height = ClientDY - m_rectView.Y;
        }

        /// <summary>
        /// The header row spans the full width at the theme element's height. The selected item is
        /// used only while the list is hidden and not empty, so an open view is headed by its own
        /// app.
        /// </summary>
        public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
        {
            DefaultPaintClientArea(hdc, ClipRect, StartX, StartY);
            Item it;
            if (m_list.Items == null || m_list.Items.Count == 0 || m_list.Visible)
            {
                it = m_DefaultChooserItem;
            }
            else
            {
                it = (Item)m_list.Items[m_list.SelectedIndex];
            }
            

            ThemeElement rt = Theme.ThemeElement(it.GetCustomRenderType(m_renderType));

            rt.Render(it, hdc, new Rectangle(StartX, StartY, DX, rt.Height), false, 0, false);
        }

        /// <summary>
        /// The view is hidden and detached, but m_view keeps referring to it until ShowView
        /// replaces it.
        /// </summary>
        public void ShowChoices()
        {
            if (m_view != null)
            {
                m_view.Visible = false;
                RemoveChildView(m_view);
            }

            m_list.Visible = true;
            AddChildView(m_list);
            RecalcSizes();
            Refresh();
        }


        /// <summary>
        /// m_items is indexed by the list's SelectedIndex, so a valid selection must exist.
        /// RecalcSizes then sizes m_view, because it is now the visible child.
        /// </summary>
        public void ShowView()
        {
            m_list.Visible = false;
            RemoveChildView(m_list);
            m_view = ((ChooserItem)m_items[m_list.SelectedIndex]).View;
            AddChildView(m_view);
            m_view.Visible = true;
            RecalcSizes();
            Refresh();
        }

        void m_list_ItemTapEvent(TapArgs ta)
        {
            if (((ChooserItem)ta.Item).Ready)
            {
                ShowView();
            }
        }

        /// <summary>
        /// Any tap while a view is open returns to the chooser list. Taps are always reported as
        /// handled; every other gesture is not.
        /// </summary>
        public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            switch (type)
            {
                case GestureTypes.TAP:
                    if (!m_list.Visible)
                    {
                        ShowChoices();
                    }
                    return true;
            }
            return false;
        }
    }
}
