/*
 * A scrolling list view that draws a collection of items, handles taps, drags, spins, scroll
 * buttons and arrow keys, and keeps a selection. Position is held as a top index plus a pixel
 * offset (m_topIndex, m_topPixelOffset), and every gesture ends in Scroll, which moves that pair,
 * wraps or clamps at the ends, and in caret mode re-selects the item at the centre. Index helpers
 * step forward and back with wrap-around and skip items whose DisplayThisItem is false. A spin
 * works out a speed profile and runs a SpinThread on its own thread, which sends each step back to
 * the UI thread and stops once StopThread becomes true. The pages manager's shared heartbeat timer
 * drives scroll-button repeat, one-pixel delayed scrolling and tap timing. Painting stacks the
 * items into an offscreen DC that is taller than the view, then copies the visible part to the
 * screen.
 */
using System;
using System.Collections.Generic;
using WinCE;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Drawing;

namespace JalbeVan
{


    /// <summary>
    /// Raised by HandleEnterKey with the selected item, or with null when the list has no items.
    /// </summary>
    public delegate void EnterKeyPressedDelegate( Item item );

    /// <summary>
    /// Only the UI thread changes the list's state: SpinThread reaches Scroll through
    /// MainForm.Invoke, and the heartbeat timer is a Windows Forms timer.
    /// </summary>
    public class ListBrowseItems : View
    {
        public event SayHintDelegate SayHintEvent;
        /// <summary>
        /// True while no spin is running. SpinThread's loop checks it and ends once it turns true.
        /// Setting it through the StopThread property also does the end-of-spin work.
        /// </summary>
        bool m_StopThread;
        /// <summary>
        /// When set, painting draws a hint box with the top item's name. Scroll sets it only under
        /// ShowHintsWhileSpinning, and never while snapping.
        /// </summary>
        bool m_showHint;
        /// <summary>
        /// True while a snap spin runs, either from SnapToCenter or from a caret tap. It turns off
        /// hints in Scroll and holds back the tap event in HandleItemTap, and it is cleared when
        /// StopThread becomes true.
        /// </summary>
        bool m_snappingToCenter;
        /// <summary>
        /// Written by every Scroll that moves: true for a positive delta, where content moves down
        /// toward earlier items. SnapToCenter reads it to keep going the same way.
        /// </summary>
        bool m_lastDirectionWasDown;
        /// <summary>
        /// True by default, and then each item is rendered straight into the offscreen DC. When
        /// false, painting goes through the m_itemImages cache instead.
        /// </summary>
        bool m_dontUseXParentBltHack;
        /// <summary>
        /// Set by a press on the top scroll button. While it is set, each timer tick scrolls toward
        /// earlier items. Cleared on mouse up.
        /// </summary>
        bool m_topScrollPressed;
        /// <summary>
        /// The bottom-button counterpart of m_topScrollPressed; each tick scrolls toward later
        /// items.
        /// </summary>
        bool m_bottomScrollPressed;
        /// <summary>
        /// Cleared while a caret-mode drag scrolls, and set again on mouse up.
        /// </summary>
        bool m_paintSelectedAsSelected;
        /// <summary>
        /// A one-shot flag. The next SelectedIndex assignment skips its Refresh, and the setter
        /// always clears the flag afterwards.
        /// </summary>
        bool m_skipRefreshWhenSelChanged;
        /// <summary>
        /// Pixels per tick for scroll-button repeat. Mouse down sets it to 0, or to 1 when the
        /// press lands on a button. Accelerate grows it on each tick, and mouse up reads it to tell
        /// a short press from a held one.
        /// </summary>
        int m_scrollAccellerator;
        /// <summary>
        /// -1 until the first mouse down, then reset to 0 on each press and counted up by the
        /// timer. A release within 7 ticks can count as a tap.
        /// </summary>
        int m_ticksSinceMouseDown;
        /// <summary>
        /// Vertical offset passed to the background tiling so the backdrop can be shifted.
        /// </summary>
        int m_backgroundPixeloffset;
        /// <summary>
        /// Cache of per-item images, used only when DontUseTransparentBlt is false.
        /// </summary>
        ItemImages m_itemImages;

        /// <summary>
        /// Values stored in m_threadStopAction by the gesture or snap that starts a spin.
        /// </summary>
        enum ActionToTakeWhenThreadStops
        {
            Nothing,
            Snap,
            HighlightCenterSelection
        }

        /// <summary>
        /// Pixels by which the top item is pushed down. Scroll keeps it in [0, AboveTopItemHeight).
        /// This setter takes any value without checks.
        /// </summary>
        public int TopPixelOffset {
            get{
                return m_topPixelOffset;
            }
            set{
                m_topPixelOffset = value;
            }
        }

        public int BackgroundPixelOffset {
            get {
                return m_backgroundPixeloffset;
            }
            set{
                m_backgroundPixeloffset = value;
            }
        }

        /// <summary>
        /// The item list. Most members cast its entries to Item, and many assume it is non-null and
        /// non-empty.
        /// </summary>
        ItemCollection m_items;

        int m_selectedIndex;
        /// <summary>
        /// The index painted as highlighted. It usually equals m_selectedIndex, but mouse down can
        /// set it first, and HighlightCenterSelection syncs it when a spin ends.
        /// </summary>
        int m_displaySelectedIndex;
        /// <summary>
        /// Render type used to look up theme elements. The constructor maps TreeBrowse to
        /// ListBrowse.
        /// </summary>
        int m_renderType;
        /// <summary>
        /// Index of the first item drawn at m_topPixelOffset. The row above it is drawn partly when
        /// the offset is positive.
        /// </summary>
        int m_topIndex;
        /// <summary>
        /// Absolute mouse y of the last drag step. HandleMouseMove takes deltas against it.
        /// </summary>
        int m_lastMouseYPos;
        int m_topPixelOffset;
        /// <summary>
        /// Height shared by all items when they are not VariableHeight, taken from the first item.
        /// It stays -1 until NeedsScrollbar, painting or the Items setter fills it in.
        /// </summary>
        int m_itemHeight;
        /// <summary>
        /// Width of the scroll bar bitmap, recorded while painting. It is 0 until a scroll bar has
        /// been drawn once, and OverScrollbar depends on it.
        /// </summary>
        int m_scrollbarwidth;

        System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Pixels scrolled by a held scroll button since mouse down. Mouse up spins the rest of a
        /// page from it.
        /// </summary>
        int m_totalDistanceScrolled;
        /// <summary>
        /// Client coordinates of the mouse down. Mouse up compares against them to decide whether
        /// the touch is a tap.
        /// </summary>
        int m_originalX;
        int m_originalY;
        /// <summary>
        /// Pending scroll set by DelayedSpin. The timer spends it one pixel per tick toward zero,
        /// and a negative value scrolls toward later items.
        /// </summary>
        int m_tickScroll;
        bool m_tickScrollDir;
        int m_perfchecker;
        string m_thing;

        /// <summary>
        /// Counts calls to OnPaintClientArea.
        /// </summary>
        int repaintcount;
        /// <summary>
        /// Selection at the moment of mouse down. HandleItemTap compares it with the tapped index
        /// to see whether the selection changes.
        /// </summary>
        int m_selectedIndexBeforeMouseDown;


#region public stuff

        /// <summary>
        /// Raised in caret mode on every Scroll step, with the item that ends up centred.
        /// </summary>
        public event SelChangedViaScrollDelegate SelChangedViaScrollEvent;
        public event EnterKeyPressedDelegate EnterKeyPressedEvent;

        public override int RenderType
        {
            get
            {
                return m_renderType;
            }
        }

#region items and their height etc.

        /// <summary>
        /// With the TreeBrowseStartHere style, dragging steps one whole item per item height of
        /// finger travel instead of scrolling pixel by pixel.
        /// </summary>
        bool IsSnappy
        {
            get{
                return HasStyle(StyleType.TreeBrowseStartHere);
            }
        }

        /// <summary>
        /// Clamps the index into [0, Count-1], then walks forward with wrap-around to the first
        /// displayed item. It returns -1 for a null or empty list. If no item is displayed, it
        /// returns the clamped start after a full loop. Example with 5 items: 7 clamps to 4; if
        /// item 4 is hidden and item 0 is shown, the result is 0.
        /// </summary>
        private int MakeGoodIndex(int index)
        {
            if (m_items == null){
                return -1;
            }
            if (m_items.Count == 0){
                return -1;
            }
            if (index<0){
                index=0;
            }
            if (index>=m_items.Count){
                index=m_items.Count-1;
            }
            if (((Item)m_items[index]).DisplayThisItem){
                return index;
            }
            int start=index;
            if (index>=m_items.Count){
                index=m_items.Count-1;
            }
            if (index<0){
                index=0;
            }
            do{
                if (((Item)m_items[index]).DisplayThisItem){
                    return index;
                }
                index=(index+1)%m_items.Count;
            }while(start!=index);
            return index;
        }

        /// <summary>
        /// Maps onto m_dontUseXParentBltHack. True, the default, renders each item directly during
        /// paint.
        /// </summary>
        public bool DontUseTransparentBlt {
            get{
                return m_dontUseXParentBltHack;
            }
            set{
                m_dontUseXParentBltHack=value;
            }
        }

        // returns the next index (wrapping around).  skips things not shown
        private int Next(int index)
        {
            // Starts from the nearest displayed index and advances with modulo wrap until it
            // reaches a displayed item. If none other is displayed, the loop ends back at the
            // start. Example with 4 items and item 0 hidden: Next(3) gives 1.
            if (m_items==null){
                return -1;
            }
            index=MakeGoodIndex(index);
            int start=index;
            do{
                index=(index+1)%m_items.Count;
                if (((Item)m_items[index]).DisplayThisItem){
                    return index;
                }
            }while(start!=index);
            return index;

        }

        // moves the index on by count (wrapping around).  skips things not shown
        private int AddToIndex(int index,int count)
        {
            // if negative then sub
            if (count<0){
                return SubFromIndex(index,count);
            }

            // Calls Next count times, so the cost grows with count and each step skips hidden
            // items. Example with 10 items all shown: AddToIndex(8,3) gives 1.
            index=MakeGoodIndex(index);

            for (int a=0;a<count;a++){
                index=Next(index);
            }
            return index;

        }

        /// <summary>
        /// Steps back count times through Prev, the mirror of AddToIndex. Scroll uses it with a
        /// signed jump: a positive jump moves the top index back and a negative one moves it
        /// forward.
        /// </summary>
        private int SubFromIndex(int index,int count)
        {
            // if negative then add
            if (count<0){
                return AddToIndex(index,-count);
            }
            index=MakeGoodIndex(index);


            for (int a=0;a<count;a++){
                index=Prev(index);
            }
            return index;

        }


        // returns the previous (wrapping around).  skips things that shouldnt be shown
        private int Prev(int index)

        {
            // Adding Count before the modulo keeps the value non-negative, so Prev(0) wraps to the
            // last displayed item. Other members use Prev(0) to mean "last item".
            if (m_items==null){
                return -1;
            }
            index=MakeGoodIndex(index);
            int start=index;
            do{
                index=(index-1+m_items.Count)%m_items.Count;
                if (((Item)m_items[index]).DisplayThisItem){
                    return index;
                }
            }while(start!=index);
            return index;
        }


        /// <summary>
        /// Frees the offscreen DC. The next paint creates a new one.
        /// </summary>
        public override void OnLosingVisibility()
        {
            if (m_downDC != IntPtr.Zero){
                PelrorenPagesManager.ReleaseOffScreenDC(m_downDC);
            }
            m_downDC=IntPtr.Zero;
        }

        /// <summary>
        /// Unlike MakeGoodIndex, this wraps instead of clamping. With 5 items, -1 becomes 4 and 12
        /// becomes 2, and the result is then moved to a displayed item.
        /// </summary>
        private int CorrectIndex(int index)
        {
            if (m_items==null || m_items.Count==0){     // no item for any index
                return -1;
            }
            while(index<0){
                index+=m_items.Count;
            }
            return MakeGoodIndex(index % m_items.Count);
        }
#endregion items and their height etc.

#region spinner control and main view

        /// <summary>
        /// makes the selected index the displayed selection
        /// </summary>
        private void HighlightCenterSelection()
        {
            // Indexes m_items without a check, so it needs a non-empty list.
            m_displaySelectedIndex = m_selectedIndex;
            FireSelChangedEvent((Item)m_items[m_selectedIndex]);
        }

        /// <summary>
        /// Ignores assignments that don't change the value. Any change hides the hint and
        /// refreshes. Turning it true also ends snapping and publishes the selection through
        /// HighlightCenterSelection. The SpinThread constructor turns it false, and mouse down
        /// turns it true to halt a running spin.
        /// </summary>
        public bool StopThread
        {
            get{
                return m_StopThread;
            }
            set{
                if (m_StopThread == value){
                    return;
                }
                m_StopThread= value;
                m_showHint=false;
                if (value){
                    m_snappingToCenter=false;
                    HighlightCenterSelection();
                }
                Refresh();
            }
        }

        public override void RecalcSizes ()
        {
            if (m_items != null && m_items.Count != 0)
            {
                int numItems = NumItemsVisible - 1;

                // If there are no visible lines, ignore the call
                if (numItems < 0) return;

                // Distance in rows from the top index down to the selection. The wrapped case
                // covers a selection that lies before the top index. Example: 10 items, top 8,
                // selected 1 gives 10-8+1+1 = 4.
                int selItem = SelectedIndex - m_topIndex;
                if (selItem < 0) selItem = m_items.Count - m_topIndex + SelectedIndex + 1;

                // Continuing the example with 4 visible rows: 4 > 3, so TopIndex becomes 8+1+4-3 =
                // 10, which the TopIndex setter wraps or clamps.
                if (selItem > numItems)
                {
                    TopIndex = TopIndex + 1 + selItem - numItems;
                    TopPixelOffset = 0;
                }
            }
            // its been resized so dump the down bitmap
            if (m_downDC != IntPtr.Zero){
                PelrorenPagesManager.ReleaseOffScreenDC(m_downDC);
                m_downDC=IntPtr.Zero;
            }
        }

        public ListBrowseItems(ItemCollection items,ViewCreate vc):base(vc)
        {
            // True means no spin is running, so the first StopThread assignment of true does
            // nothing.
            m_StopThread=true;
            m_showHint=false;
            m_snappingToCenter=false;
            m_lastDirectionWasDown=false;
            m_dontUseXParentBltHack=true;
            m_topScrollPressed=false;
            m_bottomScrollPressed=false;
            m_paintSelectedAsSelected=true;
            m_skipRefreshWhenSelChanged=false;
            m_scrollAccellerator=1;
            m_ticksSinceMouseDown=-1;
            m_backgroundPixeloffset=0;
            repaintcount=0;
            m_lastCalculatedTappedIndex=0;
            m_downDC=IntPtr.Zero;
            m_textWhenEmpty="";
            if (vc.RenderType==(int)RenderTypes.TreeBrowse){
                m_renderType=(int)RenderTypes.ListBrowse;
            }
            else{
                m_renderType=vc.RenderType;
            }
            m_threadStopAction=ActionToTakeWhenThreadStops.Nothing;
            // Subscribes to the shared heartbeat timer. Its Tick runs m_timer_Tick for scroll
            // buttons, delayed scrolling and tap timing.
            m_timer=vc.PelrorenPagesManager.Heartbeat25;
            m_timer.Tick+= new EventHandler(m_timer_Tick);
            m_items=items;
            m_itemHeight=-1;
            // One RenderItemArgs is reused by RenderItem for every item drawn.
            m_ria=new RenderItemArgs(null,IntPtr.Zero,new Rectangle(0,0,0,0),false,null,CurrentTapType,false);

            m_itemImages = new ItemImages();

            // attemt to sort the items
            if (items!=null && items.Count>0 && HasStyle(StyleType.Sorted)){
                // The first item's comparer sorts the whole collection. Any exception is
                // swallowed, and the order stays as it was.
                try{
                    Item sample=(Item)items[0];
                    if (sample.CanSort){
                        System.Collections.IComparer iImSorting=sample.SorterComparer;
                        items.Sort(iImSorting);
                    }
                }
                catch{
                }
            }

            m_selectedIndex=0;
            m_displaySelectedIndex=0;
            m_topPixelOffset=0;
            m_topIndex=0;
            // Called after all fields above have their starting values.
            ConstructorComplete();
        }

        /// <summary>
        /// Called by SpinThread on its worker thread after the spin has stopped.
        /// </summary>
        public void ThreadDone()
        {
        }

        /// <summary>
        /// 0 until a scroll bar has been painted.
        /// </summary>
        public int ScrollBarWidth
        {
            get{
                return m_scrollbarwidth;
            }
        }

        /// <summary>
        /// Returns true when the gesture is consumed, so a hidden view consumes nothing. Most cases
        /// do nothing on an empty list but still return true.
        /// </summary>
        public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
        {
            if (!Visible){
                return false;
            }
            switch(type){
                case GestureTypes.SPINUP:
                    if (m_items==null || m_items.Count==0){
                        return true;
                    }
                    if (!HasStyle(StyleType.AllowSpin)){
                        return true;
                    }
                    // For spins, Param1 is the speed that Spin(int,bool) turns into a pixel
                    // distance. Up spins toward later items.
                    m_threadStopAction=ActionToTakeWhenThreadStops.Snap;
                    Spin(Param1,true);
                    return true;
                case GestureTypes.SPINDOWN:
                    if (m_items==null || m_items.Count==0){
                        return true;
                    }
                    if (!HasStyle(StyleType.AllowSpin)){
                        return true;
                    }
                    m_threadStopAction=ActionToTakeWhenThreadStops.Snap;
                    Spin(Param1,false);
                    return true;
                case GestureTypes.PUSHANDHOLD:
                {
                    if (m_items==null || m_items.Count==0){
                        return true;
                    }
                    // Presses on the scroll bar are ignored. Otherwise the pressed item's own
                    // press-and-hold action decides between a press-and-hold event and an ordinary
                    // tap.
                    if (!OverScrollbar(x,y)){
                        Item selected=(Item)m_items[SelectedIndex];
                        int itemx=0;
                        int itemy=0;
                        int pressedIndex=ItemIndexAtCoordinates(x,y,ref itemx,ref itemy);
                        Item pressed=(Item)m_items[pressedIndex];
                        if (pressed.ItemPressAndHoldAction == ItemPressAndHoldAction.SignalPressAndHold){
                            PushAndHoldArgs pha=new PushAndHoldArgs(
                                selected,
                                pressed,
                                m_items,
                                x,
                                y,
                                Theme.ThemeElement(selected.GetCustomRenderType(m_renderType)),
                                CurrentTapType,
                                SelectedIndex
                                );
                            FireItemPressAndHoldEvent(pha);
                        }
                        if (pressed.ItemPressAndHoldAction == ItemPressAndHoldAction.SignalTap){
                            HandleItemTap(x,y,false);
                        }
                    }
                    return true;
                }
                case GestureTypes.MOUSEDOWN:
                {
                    if (m_items==null || m_items.Count==0){
                        return true;
                    }
                    int tapx=0;
                    int tapy=0;
                    // Stored so the theme can draw the touched item as pressed.
                    m_lastCalculatedTappedIndex=ItemIndexAtCoordinates(x,y,ref tapx,ref tapy);
                    m_threadStopAction=ActionToTakeWhenThreadStops.Nothing;
                    // Halts any running spin before the touch is handled.
                    StopThread=true;
                    SignalGestureActionEvent(type,x,y);
                    // A theme button that is taking the gesture keeps the list from handling it,
                    // but the gesture is still signalled to listeners.
                    if (!ThemeButtonInAction){
                        HandleMouseDown(x,y,MouseAbsY);
                    }
                    return true;
                }
                case GestureTypes.MOUSEMOVE:
                    if (m_items==null || m_items.Count==0){
                        return true;
                    }
                    SignalGestureActionEvent(type,x,y);
                    if (!ThemeButtonInAction){
                        HandleMouseMove(x,y,MouseAbsY);
                    }
                    return true;
                case GestureTypes.SECONDMOUSEUP:
                    if (m_items==null || m_items.Count==0){
                        return true;
                    }
                    if (!ThemeButtonInAction){
                        // On release the list is handled before listeners are told, the reverse of
                        // the order used for down and move.
                        HandleMouseUp(x,y);
                    }
                    SignalGestureActionEvent(type,x,y);
                    return true;
                case GestureTypes.KEYDOWN:
                    switch((Keys)Param1){
                        case Keys.Down:
                            if (m_items==null || m_items.Count==0){
                                return true;
                            }
                            HandleKeyDown();
                            return true;
                        case Keys.Up:
                            if (m_items==null || m_items.Count==0){
                                return true;
                            }
                            HandleKeyUp();
                            return true;
                        // Return is handled even with no items, and then fires with a null item.
                        case Keys.Return:
                            HandleEnterKey();
                            return true;
                        default:
                            // Unhandled keys return false so the caller can act on them.
                            return false;
                    }
                default:
                    return false;
            }
        }

        private void HandleKeyDown()
        {
            if (Items.Count==0){
                return;
            }
            // In caret mode the list scrolls by one item height, and Scroll picks the new centred
            // selection.
            if (HasStyle(StyleType.ShowSelectedCaret)){
                MoveSelection(ItemHeight(SelectedIndex),true);
                return;
            }
            int oldIndex=SelectedIndex;
            int newIndex=Next(SelectedIndex);
            // no wrapping to the start when rollover is off
            if (newIndex<oldIndex && HasStyle(StyleType.NoDataScrollRollover)){
                // A smaller new index means Next wrapped to the start, which is not allowed when
                // rollover is off.
                return;
            }
            // The height is taken from the item being left, before the selection moves.
            int height=ItemHeight(SelectedIndex);
            SelectedIndex=newIndex;
            int bottom=ItemYPosGivenIndex(SelectedIndex)+height;
            int last=Prev(0);
            // Prev(0) is the last displayed item. Reaching it with rollover off scrolls exactly
            // one step, because Scroll clamps at the bottom.
            if (SelectedIndex==last && NeedsScrollbar && HasStyle(StyleType.NoDataScrollRollover)){
                MoveSelection(height,true);
            }
            else if (NeedsScrollbar){
                // Scrolls toward later items until the new selection's bottom edge is no lower
                // than DY.
                do{
                    if (bottom > DY){
                        MoveSelection(height,true);
                    }
                    bottom=ItemYPosGivenIndex(SelectedIndex)+height;
                }while(bottom > DY);
            }
            if (m_items!=null && m_items.Count>0){
                Item it=(Item)m_items[SelectedIndex];
                // A tap event with zero coordinates and tap type 3 marks a keyboard move.
                TapArgs ta=new TapArgs(
                    it,
                    m_items,
                    0,
                    0,
                    Theme.ThemeElement(it.GetCustomRenderType(m_renderType)),
                    3,
                    SelectedIndex
                    );
                FireItemTapEvent(ta);
            }
        }

        private void HandleKeyUp()
        {
            if (Items.Count==0){
                return;
            }
            // Mirrors HandleKeyDown: caret mode scrolls one item height toward earlier items.
            if (HasStyle(StyleType.ShowSelectedCaret)){
                MoveSelection(ItemHeight(SelectedIndex),false);
                return;
            }
            int oldIndex=SelectedIndex;
            int newIndex=Prev(SelectedIndex);
            // no wrapping to the end when rollover is off
            if (newIndex>oldIndex && HasStyle(StyleType.NoDataScrollRollover)){
                // A larger new index means Prev wrapped to the end, which is not allowed when
                // rollover is off.
                return;
            }
            int height=ItemHeight(SelectedIndex);
            SelectedIndex=newIndex;
            int top=ItemYPosGivenIndex(SelectedIndex);
            // The first displayed item. Reaching it with rollover off scrolls one step toward the
            // start.
            int first=MakeGoodIndex(0);
            if (m_selectedIndex==first && HasStyle(StyleType.NoDataScrollRollover)){
                MoveSelection(height,false);
            }
            else{
                if (NeedsScrollbar){
                    do{
                        // ItemYPosGivenIndex reports 0 for the item just above the top, so the
                        // list keeps scrolling toward earlier items until that item is drawn as a
                        // full row.
                        if (top==0){
                            MoveSelection(height,false);
                        }
                        top=ItemYPosGivenIndex(SelectedIndex);
                    }while(top==0);
                }
                // An item reached by wrapping lies far below the view. Making it the top index
                // brings it into view directly.
                if (top > DY){
                    m_topIndex=SelectedIndex;
                }
            }
            if (m_items!=null && m_items.Count>0){
                Item it=(Item)m_items[SelectedIndex];
                TapArgs ta=new TapArgs(
                    it,
                    m_items,
                    0,
                    0,
                    Theme.ThemeElement(it.GetCustomRenderType(m_renderType)),
                    3,
                    SelectedIndex
                    );
                FireItemTapEvent(ta);
            }
        }

        private void HandleEnterKey()
        {
            // With handlers attached, the selected item is passed, or null when the list is empty.
            // Without handlers nothing happens.
            if (m_items!=null && m_items.Count>0){
                Item it=(Item)m_items[SelectedIndex];
                if (EnterKeyPressedEvent!=null){
                    EnterKeyPressedEvent(it);
                    return;
                }
            }
            else if (EnterKeyPressedEvent!=null){
                EnterKeyPressedEvent(null);
            }
        }

        // scrolls the given amount in a few small steps
        private void MoveSelection(int pixels,bool up)
        {
            // Splits the distance into three equal steps plus a remainder, each sent through
            // Scroll and so refreshed. Example: 40 gives 13, 13, 13 then 1. "up" sends negative
            // deltas, which move the list toward later items.
            int numsteps=3;
            int ppts=pixels/numsteps;
            int remainder=pixels-ppts*numsteps;
            // Below 3 pixels it uses one-pixel steps instead: 2 becomes two steps of 1, and 0
            // gives no steps.
            if (ppts<1){
                ppts=1;
                numsteps=pixels;
                remainder=0;
            }
            for (int i=0;i<numsteps;i++){
                if (up){
                    Scroll(-ppts,false);
                }
                else{
                    Scroll(ppts,false);
                }
            }
            if (remainder!=0){
                if (up){
                    Scroll(-remainder,false);
                    return;
                }
                Scroll(remainder,false);
            }
        }

        private void SignalGestureActionEvent(GestureTypes type,int x,int y)
        {
            if (m_items!=null && m_items.Count>0){
                int itemx=0;
                int itemy=0;
                // itemx and itemy come back relative to the item under the point, and those
                // coordinates are passed on.
                int index=ItemIndexAtCoordinates(x,y,ref itemx,ref itemy);
                if (index!=-1){
                    Item it=(Item)m_items[index];
                    GestureActionArgs gaa=new GestureActionArgs(
                        type,
                        it,
                        itemx,
                        itemy,
                        Theme.ThemeElement(it.GetCustomRenderType(m_renderType)),
                        CurrentTapType,
                        index==SelectedIndex,
                        index
                        );
                    // let the parent have it first
                    if (!((View)Parent).FireGestureActionEvent(gaa)){
                        // The parent view is offered the event first. This list handles it only
                        // when the parent returns false. Parent must be a View for the cast.
                        GestureActionEventReciever(gaa);
                    }
                }
            }
        }

        private int IndexCorrectedForRange(int index)
        {
            // Values below -1 or at Count and above become -1, meaning no item. Example: -5 and
            // Count both give -1, and 3 stays 3.
            if (index < -1){
                index=-1;
            }
            if (index >= m_items.Count){
                index=-1;
            }
            return index;
        }

        private int ItemHeight(int index)
        {
            if (m_items!=null){
                // The index is wrapped, so out-of-range rows still name an item. Without a list
                // the cached uniform height is returned, which is -1 if it was never filled in.
                index=CorrectIndex(index);
                Item it=(Item)m_items[index];
                return it.ItemHeight(RenderType,Theme);
            }
            return m_itemHeight;
        }

        public int TopItemHeight
        {
            get{
                // With uniform heights, the cached value avoids asking the item.
                if (HasStyle(StyleType.VariableHeight)){
                    return ItemHeight(m_topIndex);
                }
                return m_itemHeight;
            }
        }

        /// <summary>
        /// Height of the row just before the top index. That row is drawn partly when the top
        /// offset is positive, and it also sets the top margin of the offscreen DC.
        /// </summary>
        public int AboveTopItemHeight
        {
            get{
                if (HasStyle(StyleType.VariableHeight)){
                    return ItemHeight(Prev(m_topIndex));
                }
                return m_itemHeight;
            }
        }

        public int BottomItemHeight
        {
            get{
                if (m_items!=null && HasStyle(StyleType.VariableHeight)){
                    // The last visible row is NumItemsVisible-1 steps past the top, counted with
                    // wrap-around.
                    return ItemHeight(AddToIndex(m_topIndex,NumItemsVisible-1));
                }
                return m_itemHeight;
            }
        }

        public int BelowBottomItemHeight
        {
            get{
                if (m_items!=null && HasStyle(StyleType.VariableHeight)){
                    // The row just past the last visible one. It sets the extra bottom margin of
                    // the offscreen DC.
                    return ItemHeight(AddToIndex(m_topIndex,NumItemsVisible));
                }
                return m_itemHeight;
            }
        }

        // number of items down from the top index at the given y
        public int ItemOffset(int y)
        {
            // With variable heights, row heights are subtracted from y, starting at the top item,
            // until y fits. Difference then turns the item reached into a signed row count.
            if (m_items!=null && HasStyle(StyleType.VariableHeight)){
                int index=m_topIndex;
                while(y > ItemHeight(index)){
                    y-=ItemHeight(index);
                    index=Next(index);
                }
                int offset=Difference(index,m_topIndex);
                return offset;
            }
            // Uniform example: height 20 and y 45 give row 2. A y of 0 or less gives -1, meaning
            // above the top item.
            if (y>0){
                return y/m_itemHeight;
            }
            return -1;
        }

        // y position of the item the given number of items down from the top index
        public int ItemYPos(int offset)
        {
            // The result already includes the top offset. Uniform example: offset 2, height 20 and
            // top offset 5 give 45.
            int pos=m_topPixelOffset;
            if (HasStyle(StyleType.VariableHeight)){
                int index=m_topIndex;
                for (int a=0;a<offset;a++){
                    pos+=ItemHeight(index);
                    index=Next(index);
                }
                return pos;
            }
            return pos+offset*m_itemHeight;
        }

        public int ItemYPosGivenIndex(int index)
        {
            // While scrolling, the item just above the top counts as y 0.
            if (index==Prev(m_topIndex) && NeedsScrollbar){
                return 0;
            }
            int offset=0;
            int current=m_topIndex;
            // The walk forward from the top wraps, so an item that lies before the top gets a
            // large row count and a y below the view.
            while(current!=index){
                current=Next(current);
                offset++;
            }
            return ItemYPos(offset);
        }

        public int NumItemsVisible
        {
            get{
                // Counts rows from the top offset until the running position reaches ClientDY, so
                // a partly shown bottom row is included.
                if (HasStyle(StyleType.VariableHeight) && m_items!=null){
                    int index=m_topIndex;
                    int count=0;
                    int pos=m_topPixelOffset;
                    while(pos < ClientDY){
                        count++;
                        pos+=ItemHeight(index);
                        index=Next(index);
                    }
                    return count;
                }
                // With uniform heights the top offset is ignored. Example: 100 / 30 gives 3 rows.
                return ClientDY/m_itemHeight;
            }
        }

        public int ItemIndexAtCoordinates(int x,int y,ref int itemx,ref int itemy)
        {
            // The top offset is taken away to find the row, then added back so itemy is measured
            // from that row's top.
            y-=m_topPixelOffset;
            if (m_items==null || m_items.Count==0){
                return -1;
            }
            int index=0;
            int numItemsVisible=NumItemsVisible;
            int offset=ItemOffset(y);
            y+=m_topPixelOffset;
            if (offset==-1){
                // A touch above the top item's first pixel selects the partly drawn row above it.
                return Prev(m_topIndex);
            }
            // Example with height 20, top offset 5, top index 3 and y 50: row 2, itemy = 50-45 =
            // 5, and the item is AddToIndex(3,2) = 5.
            itemy=y-ItemYPos(offset);
            itemx=x;
            // When the rows outnumber the items, the row number is used as the item index
            // directly.
            if (numItemsVisible > m_items.Count){
                if (offset>=0 && offset<m_items.Count){
                    return CorrectIndex(offset);
                }
                if (offset<0){
                    return 0;
                }
                return m_items.Count-1;
            }
            if (HasStyle(StyleType.ShowSelectedCaret)){
                if (m_items.Count <= numItemsVisible){
                    if (offset < m_items.Count){
                        index=offset;
                    }
                }
                else if (NeedsScrollbar){
                    // With a scroll bar the row count wraps past the end through AddToIndex.
                    // Without one, the row is a plain offset from the top.
                    index=AddToIndex(m_topIndex,offset);
                }
                else{
                    index=offset+m_topIndex;
                }
            }
            else if (NeedsScrollbar){
                index=AddToIndex(m_topIndex,offset);
            }
            else{
                index=offset+m_topIndex;
            }
            if (index<0){
                return 0;
            }
            // Indexes at or past the end become the last item, so only indexes below -1 can still
            // reach -1.
            if (index >= m_items.Count-1){
                index=m_items.Count-1;
            }
            return IndexCorrectedForRange(index);
        }

        public int TopIndex
        {
            get
            {
                return m_topIndex;
            }
            set
            {
                // if there is no data scroll, dont scroll outside
                if (HasStyle(StyleType.NoDataScrollRollover)){
                    // With rollover off, the top index is clamped to [0, Count-NumItemsVisible-1].
                    // Example: 20 items and 5 visible rows allow at most 14. Otherwise it wraps
                    // through CorrectIndex.
                    if (value > m_items.Count-NumItemsVisible-1){
                        value=m_items.Count-NumItemsVisible-1;
                    }
                    if (value <0){
                        value = 0;
                    }
                }
                else{
                    value=CorrectIndex(value);
                }
                m_topIndex=value;
                // Any new top index starts exactly at the top edge.
                m_topPixelOffset=0;
            }

        }

        public void EnsureVisible()
        {
            // Without a scroll bar every item is shown already.
            if (!NeedsScrollbar){
                return;
            }
            bool found=false;
            bool showing=true;
            int index=m_topIndex;
            int pos=0;
            do
            {
                // The selection counts as showing if its row begins before the summed heights pass
                // DY, and before the walk wraps back to the top.
                if (m_selectedIndex==index){
                    found=true;
                    showing=false;
                }
                pos+=ItemHeight(index);
                index=Next(index);
                if (pos > DY){
                    showing=false;
                }
                if (index==m_topIndex)      // wrapped round to the top: the selection is not showing
                    showing=false;

            }while(showing);
            if (found){
                return;
            }

            // Otherwise the selection becomes the top row. The pixel offset is left as it is and
            // nothing is refreshed.
            m_topIndex=m_selectedIndex;

        }




        public int NavBarSelectedIndex
        {
            set
            {
                // Sets the selection without the setter's own Refresh, puts the item at the top,
                // then refreshes once.
                m_skipRefreshWhenSelChanged=true;
                SelectedIndex=value;
                m_topIndex=value;
                Refresh();
            }
        }

        /// <summary>
        /// Index under the last mouse down, passed to the theme so it can draw that item as
        /// pressed.
        /// </summary>
        int m_lastCalculatedTappedIndex;

        /// <summary>
        /// Offscreen DC, taller than the view by the heights of the rows above and below. Paint
        /// creates it when needed, and it is freed on resize and on losing visibility.
        /// </summary>
        IntPtr m_downDC;

        public int SelectedIndex
        {
            get
            {
                return m_selectedIndex;
            }
            set
            {
                // On an empty list the value is stored unchecked. Otherwise it is clamped and
                // moved to a displayed item.
                if (m_items != null && m_items.Count != 0){
                    // make sure its sane
                    if (value<0){
                        value = 0;
                    }
                    if (value > m_items.Count-1){
                        value = m_items.Count-1;
                    }
                    value=MakeGoodIndex(value);
                }
                m_selectedIndex=value;
                m_displaySelectedIndex=m_selectedIndex;
                // Caret mode puts the top so the selection is centred. Example: ClientDY 200 and
                // heights of 40 give current 80. The first item back shrinks it to 40, the second
                // doesn't fit, so the top is the item before the selection and the offset is 40.
                // The selected item then spans 80..120, centred on 100.
                if (HasStyle(StyleType.ShowSelectedCaret)){
                    // work out whats right for topitem
                    int current=ClientDY/2;

                    current-=ItemHeight(m_selectedIndex)/2;


                    int i=Prev(m_selectedIndex);
                    while(current>ItemHeight(i)){
                        current-=ItemHeight(i);
                        i=Prev(i);
                    }

                    // should be able to get away with incrementing here, m_top is def no containing something a page high
                    m_topIndex=Next(i);

                    m_topPixelOffset=current;
                }
                // Skipped only for the one assignment after the flag was set, because the flag is
                // cleared next.
                if (!m_skipRefreshWhenSelChanged){
                    Refresh();
                }

                m_skipRefreshWhenSelChanged=false;
            }
        }

        public override ItemCollection Items
        {
            get
            {
                return m_items;
            }
            set
            {
                // Only the field is set, so a running spin stops without the highlight and refresh
                // the property does.
                m_StopThread=true;
                m_items=value;
                m_topIndex = 0;
                m_selectedIndex = 0;
                m_topPixelOffset = 0;
                // If the new list is empty, the old cached height stays. Nothing is refreshed here
                // and the offscreen DC is kept.
                if (m_items!=null && m_items.Count !=0 ){
                    m_itemHeight = ((IItem)m_items[0]).ItemHeight((int)RenderType,Theme);
                }
                
            }
        }

        public bool NeedsScrollbar
        {
            get
            {
                if (m_items != null && m_items.Count != 0)
                {
                    // Fills in the uniform height on first use.
                    if (m_itemHeight == -1){
                        IItem i=(IItem)m_items[0];
                        m_itemHeight=i.ItemHeight(m_renderType,Theme);
                    }
                    int numItemsVisible = NumItemsVisible;

                    // Count includes hidden items.
                    if (m_items.Count <= numItemsVisible)
                    {
                        return false;
                    }
                    return true;
                }
                return false;              
            }
        }
        RenderItemArgs m_ria;
        /// <summary>
        /// Fills the shared args object. A RenderItemEvent handler that returns true takes over the
        /// drawing. Otherwise the theme draws, using m_ria.Selected, which a handler may have
        /// changed.
        /// </summary>
        public virtual void RenderItem(Item item,int index,IThemeElement te, IntPtr hDC, Rectangle r, bool selected)
        {
            m_ria.Item=item;
            m_ria.hDC=hDC;
            m_ria.r=r;
            m_ria.Selected=selected;
            m_ria.themeElement = te;
            m_ria.TapType = CurrentTapType;
            m_ria.ShowPressed=Pressed;
            // only render if the renderitemevent isnt overridden
            if(FireRenderItemEvent(m_ria) == false)
            {
                te.Render((IItem)item, index, m_lastCalculatedTappedIndex,hDC, r,m_ria.Selected,CurrentTapType,Pressed);
            }
        }

        string m_textWhenEmpty;

        /// <summary>
        /// Drawn centred and word-wrapped when the list has no items. Null draws no text.
        /// </summary>
        public string TextWhenEmpty
        {
            get{
                return m_textWhenEmpty;
            }
            set{
                m_textWhenEmpty=value;
            }
        }

        public override void OnPaintClientArea(IntPtr hdc,Rectangle ClipRect, int StartX, int StartY)
        {
            // Before drawing, a selection that points at a hidden or out-of-range item is moved,
            // without a nested Refresh.
            repaintcount++;
            if (m_selectedIndex != MakeGoodIndex(m_selectedIndex)){
                m_skipRefreshWhenSelChanged=true;
                SelectedIndex=MakeGoodIndex(m_selectedIndex);
            }
            // Resets the cache's drawn marks before this pass, and the pass ends with a Purge.
            m_itemImages.ClearDrawnFlags();
            if (m_items != null && m_items.Count != 0)            {
                if (m_downDC == IntPtr.Zero){
                    // The extra height above and below gives room for the partly shown rows at
                    // both ends. It is only set when the DC is created, so later height changes
                    // take effect after the DC is released.
                    m_downDC=PelrorenPagesManager.GetOffScreenDC(ClipRect.Width,ClipRect.Height+AboveTopItemHeight+BelowBottomItemHeight,"m_downDC: "+m_items.Name);
                }
            }
            else{
                if (m_downDC == IntPtr.Zero){
                    m_downDC=PelrorenPagesManager.GetOffScreenDC(ClipRect.Width,ClipRect.Height,"m_downDC: empty");
                }
            }

            Win32Bitmap bkgbitmap;
            IThemeElement te=null;

            int lastrendertype=0;
            int dsi = m_displaySelectedIndex;

            if (m_items != null && m_items.Count != 0)
            {
                // The first item's render type and background bitmap are used for the backdrop of
                // the whole list.
                lastrendertype=((IItem)m_items[0]).GetCustomRenderType(m_renderType);
                bkgbitmap=((IItem)m_items[0]).BackGroundBitmap(m_renderType,Theme);
            }
            else{
                lastrendertype=m_renderType;
                bkgbitmap=Theme.ThemeElement(m_renderType).Background;
            }



            if (m_items != null && m_items.Count != 0)
            {
                Rectangle r = new Rectangle(0,0,ClipRect.Width,ClipRect.Height);

                if (m_itemHeight == -1){
                    Item i=(Item)m_items[0];
                    m_itemHeight=i.ItemHeight(m_renderType,Theme);
                }
                // draw each item down the bitmap

                int numItemsVisible = NumItemsVisible;

                IntPtr down;

                    // The backdrop starts at y AboveTopItemHeight, the DC row that matches the
                    // screen's top edge. With no bitmap and a transparent colour nothing is drawn.
                    down=m_downDC;

                    if (bkgbitmap != null)
                        bkgbitmap.TileBltWithYOffset(down,0,AboveTopItemHeight,ClipRect.Width,ClipRect.Height,m_backgroundPixeloffset);
                    else if (Theme.ThemeElement(lastrendertype).BackNormal != Color.Transparent)
                        Win32Bitmap.Fill(down,Theme.ThemeElement(lastrendertype).BackNormal,0,AboveTopItemHeight,ClipRect.Width,ClipRect.Height);

                    // Item rectangles start at the same margin, so later blits crop off the row
                    // above.
                    r.Height=AboveTopItemHeight;
                    r.Y+=AboveTopItemHeight;

                if (NeedsScrollbar == false){
                    // Next(Prev(0)) is the first displayed item even when item 0 is hidden. The
                    // loop then draws Count rows downward from there with no offset.
                    int ren = Next(Prev(0));
                    // display all the items without a scrollbar
                    for (int index=0;index<m_items.Count;index++){
                        r.Height = ItemHeight(ren);
                        if (te == null){
                            te = Theme.ThemeElement(lastrendertype);
                        }
                        RenderItem((Item)m_items[ren],ren,te,down, r,ren==dsi);

                        // In debug mode the DC is copied to the screen after each item so drawing
                        // can be watched.
                        if (PelrorenPagesManager.Debug){
                            // push it out for debugging purposes
                            Win32.BitBlt( hdc, StartX, StartY, ClipRect.Width, ClipRect.Height, down, 0, AboveTopItemHeight, Win32.ERop.SRCCOPY);
                        }


                        r.Y += r.Height;

                        ren=Next(ren);
                    }
                }
                else{
                    if (HasStyle(StyleType.VertScroll) && NeedsScrollbar)
                    {
                        // Items are narrowed to leave room for the scroll bar, and moved right
                        // when the bar is on the left.
                        r.Width = r.Width - Theme.ThemeElement((int)RenderTypes.VertScrollPageDown).Width;
                        if (HasStyle(StyleType.ScrollOnLeft)){
                            r.X = r.X + Theme.ThemeElement((int)RenderTypes.VertScrollPageDown).Width;
                        }
                    }

                    // we are scrollable, need a scrollbar, start one previous
                    int i=m_topIndex;

                    // Drawing starts one item before the top, moved up by that item's height, and
                    // then down by the offset. Example: offset 10 and a row above of 30 place that
                    // row at screen -20..10, so its bottom 10 pixels show.
                    if (m_topPixelOffset >= 0){
                        i=Prev(i);
                        r.Y-=ItemHeight(i);
                    }

                    int displayoffset=m_topPixelOffset;

                    // apply offset
                    r.Y+=displayoffset;

                    // render each page item
                    for (int index=0;index<numItemsVisible + 2;index++){
                        // numItemsVisible+2 rows cover the partial row above and one row below the
                        // view.
                        r.Height = ItemHeight(i);
                        if (te == null){
                            te = Theme.ThemeElement(lastrendertype);
                        }
                        // Direct rendering, or the cached image for this index when one exists. On
                        // a cache miss the item is drawn at the origin of a new memory image, and
                        // that image is composited into the DC.
                        if (m_dontUseXParentBltHack) {
                            RenderItem((Item)m_items[i],i,te,down, r,i==dsi);
                        } else if (!m_itemImages.Render(down, r.X, r.Y, i, i == dsi))
                        {
                            ItemImage image = m_itemImages.NewItemImage(PelrorenPagesManager.hWnd, r.Width, r.Height, i);
                            Rectangle br = new Rectangle(0, 0, r.Width, r.Height);
                            RenderItem((Item) m_items[i], i, te, image.hMemDC, br, false);
                            image.Render(down, r.X, r.Y, i == dsi);
                        }

                        // quick debug test line
                        if (PelrorenPagesManager.Debug){
                            // push it out for debugging purposes
                            Win32.BitBlt( hdc, StartX, StartY, ClipRect.Width, ClipRect.Height, down, 0, AboveTopItemHeight, Win32.ERop.SRCCOPY);
                        }


                        r.Y=r.Y + r.Height;
                        i=Next(i);
                    }
                }


                // some versions of windowsce cant transparentblt off screen, so we render transparent stuff to coloured stuff to black one at a time, and if its transpaernt
                // we look up in the itemimages store for previous ones and try to use them tot ransparent blt

                if (! m_dontUseXParentBltHack)
                    m_itemImages.Purge();

                // Copies from the margin row, so only the visible area reaches the screen.
                Win32.BitBlt(hdc, StartX, StartY, ClipRect.Width, ClipRect.Height, down, 0, AboveTopItemHeight, Win32.ERop.SRCCOPY);

                if (m_showHint){
                    // display hint?
                    ThemeElement te2=Theme.ThemeElement((int)RenderTypes.HintBox);
                    // Hint box centred in the view, showing the top item's name.
                    Rectangle rdraw=new Rectangle(StartX+DX/2-te2.Width/2,StartY+ClientDY/2-te2.Height/2,te2.Width,te2.Height);
                    te2.Render(((Item)m_items[TopIndex]).Name,hdc,rdraw,false,0,false);
                }

                if (HasStyle(StyleType.VertScroll) && NeedsScrollbar){
                    int topy,bottomy;
                    bool pressuptogo=true;
                    bool pressdowntogo=true;
                    // An end the list is pinned against gets the BackgroundSelected image, showing
                    // that button can't move the list further.
                    if (PeggedAtBottom){
                        pressdowntogo=false;
                    }
                    if (PeggedAtStart){
                        pressuptogo=false;
                    }

                    // blit the up rect
                    Win32Bitmap w;
                    if (pressuptogo){
                        if (m_topScrollPressed){
                            w=Theme.ThemeElement((int)RenderTypes.VertScrollPageUpPressed).Background;
                        }
                        else{
                            w=Theme.ThemeElement((int)RenderTypes.VertScrollPageUp).Background;
                        }

                    }
                    else{
                        w=Theme.ThemeElement((int)RenderTypes.VertScrollPageUp).BackgroundSelected;
                    }
                    // x of the scroll bar column: the right edge of the client area, or StartX
                    // when the bar is on the left.
                    int ScrollbarOnLeftChange=StartX + ClientDX-w.Width;
                    if (HasStyle(StyleType.ScrollOnLeft)){
                        ScrollbarOnLeftChange=StartX;
                    }
                    // The page-up image's height is used for both the top and the bottom button.
                    topy=w.Height;

                    bottomy=topy;
                    w.BitBlt(hdc,ScrollbarOnLeftChange,StartY,0,0,w.Width,topy);


                    // blit the normal
                    w=Theme.ThemeElement((int)RenderTypes.VertScrollBar).Background;
                    // Recorded for OverScrollbar.
                    m_scrollbarwidth=w.Width;
                    w.TileBlt(hdc,ScrollbarOnLeftChange,StartY + bottomy,w.Width,ClientDY-bottomy);

                    if (pressdowntogo){
                        if (m_bottomScrollPressed){
                            w=Theme.ThemeElement((int)RenderTypes.VertScrollPageDownPressed).Background;
                        }
                        else{
                            w=Theme.ThemeElement((int)RenderTypes.VertScrollPageDown).Background;
                        }

                    }
                    else{
                        w=Theme.ThemeElement((int)RenderTypes.VertScrollPageDown).BackgroundSelected;
                    }

                    // blit the down
                    w.BitBlt(hdc,ScrollbarOnLeftChange,StartY + ClientDY-topy,0,0,w.Width,topy);
                }
            }
            else{

                // no data at all
                if (bkgbitmap != null)
                    bkgbitmap.TileBltWithYOffset(hdc,StartX,StartY,ClipRect.Width,ClipRect.Height,m_backgroundPixeloffset);
                else
                    Win32Bitmap.Fill(hdc,Theme.ThemeElement(m_renderType).BackNormal,StartX,StartY,ClipRect.Width,ClipRect.Height);

                // text when empty?
                if (m_textWhenEmpty!=null){
                    // The GDI wrapper is disposed in finally even if drawing throws.
                    Gdi dc=Gdi.FromHdc(hdc);
                    try{
                        dc.TextColor = Theme.ThemeElement(m_renderType).ForeNormal;
                        dc.Font = Theme.ThemeElement(m_renderType).FontNormal;
                        Win32.RECT rect=new Win32.RECT(StartX+5,StartY+5,DX-10,DY-10);
                        dc.DrawText(m_textWhenEmpty,rect,WinCE.Win32.DT.CENTER | WinCE.Win32.DT.WORDBREAK);
                    }
                    finally{
                        if (dc != null){((IDisposable)dc).Dispose();}
                    }
                }
            }
        }

#endregion spinner control and main view
#endregion public stuff
        /// <summary>
        /// The uniform item height. Accelerate uses twice this as its cap.
        /// </summary>
        int AverageItemHeight
        {
            get{
                return m_itemHeight;
            }
        }

        ActionToTakeWhenThreadStops m_threadStopAction;
        public class SpinThread
        {
            /// <summary>
            /// Worker that scrolls a decaying series of steps. Example with first step 4: the
            /// remainder first, then 4, 3, 2, 1. It ends early once the list's StopThread turns
            /// true.
            /// </summary>
            ListBrowseItems m_lbi;
            int m_FirstScrollPixels;
            int m_multiplier;
            bool m_startSlow;
            int m_remainder;
            public SpinThread(ListBrowseItems lbi,int firstscrollpixels, int multiplier, bool startslow, int remainder)
            {
                m_lbi=lbi;
                m_FirstScrollPixels=firstscrollpixels;
                m_multiplier=multiplier;
                m_startSlow=startslow;
                // Set on the thread that creates the worker, so the spin counts as running before
                // the thread starts. A mouse down can then stop it.
                m_lbi.StopThread=false;
                m_remainder=remainder;
            }
            delegate void ScrollDelegate(int delta,bool showHint);

            // the list is the UI thread's: each step of the spin is taken there, between its own gestures
            void Scroll(int delta,bool showHint)
            {
                // Invoke waits until the UI thread has run the step, so the steps never pile up.
                m_lbi.PelrorenPagesManager.MainForm.Invoke(new ScrollDelegate(m_lbi.Scroll),new object[]{delta,showHint});
            }

            void Stop()
            {
                m_lbi.StopThread=true;
            }

            public void DoThread()
            {
                int sofar=1;
                if (m_startSlow== false){
                    sofar=m_FirstScrollPixels;
                }
                // The remainder goes first. Its hint flag is on unless the step is one pixel, and
                // a zero remainder moves nothing.
                Scroll(m_remainder * m_multiplier,m_remainder!=1);
                while(sofar>0 && m_lbi.StopThread == false)
                {
                    Scroll(sofar*m_multiplier,sofar!=1);

                    // Starting slow ramps 1, 2, 3 … up to the first step size, then counts down
                    // like the normal path.
                    if (m_startSlow){
                        sofar++;
                        if (sofar == m_FirstScrollPixels){
                            m_startSlow=false;
                        }
                    }
                    else{
                        sofar--;
                    }
                }
                // StopThread is set on the UI thread, which highlights the centred selection and
                // refreshes. ThreadDone then runs on this worker thread.
                m_lbi.PelrorenPagesManager.MainForm.Invoke(new System.Windows.Forms.MethodInvoker(Stop));
                m_lbi.ThreadDone();

            }
        }

        /// <summary>
        /// Counts Prev steps from index2 back to index1. With 10 items, diff(3,5) is 2 and
        /// diff(5,3) is 8.
        /// </summary>
        int diff(int index1, int index2)
        {
            int x=0;
            while(index1!=index2){
                index2=Prev(index2);
                x++;
            }
            return x;
        }
        
        /// <summary>
        /// A signed row distance from index2 to index1. If the forward count is more than a page,
        /// the backward count is tried and returned negated when it is shorter. Example with 10
        /// items and 5 visible: Difference(9,1) is -2 and Difference(3,1) is 2.
        /// </summary>
        int Difference(int index1, int index2)
        {
            index1=MakeGoodIndex(index1);
            index2=MakeGoodIndex(index2);
            int count1to2= diff(index2,index1);
            int count2to1;
            if (count1to2>NumItemsVisible){
                count2to1 =diff(index1,index2);
            }
            else{
                // A forward count of a page or less is kept, because this makes the backward value
                // larger.
                count2to1=count1to2+1;
            }
            if (count2to1 < count1to2){
                return -count2to1;
            }
            return count1to2;
        }

        void SnapSpin(int diff)
        {
            // A negative distance spins with positive deltas, so content moves toward earlier
            // items. A positive one moves toward later items.
            if (diff<0){
                Spin(false,-diff,false);
            }
            else{
                Spin(true,diff,false);
            }
        }

        void SnapToCenter(int index)
        {
            Item i=(Item)m_items[index];
            string sz=i.Name;

            int diff=Difference(index,m_topIndex);

            int offset=ItemYPos(diff);

            int yAlignment=ItemHeight(index)/2;
            // The code's measure of where the item's centre is, compared with half the client
            // height. Example with top offset 0, heights 40, row 3 and ClientDY 200: centre 140,
            // target 100, difference 40.
            int currentcenteredpos=ItemYPos(diff)+TopPixelOffset + yAlignment;

            int proposedOffset=ClientDY/2;
            int difference=currentcenteredpos-proposedOffset;

            // now we go up or down to get the correct alignment

            m_threadStopAction=ActionToTakeWhenThreadStops.HighlightCenterSelection;
            // Marks a snap: hints stay off and tap events are held back until the spin ends.
            m_snappingToCenter=true;
            if (m_lastDirectionWasDown){
                // After moving downward, an item above centre is pulled back by the gap.
                if (difference < 0){

                    // backtrack the needed amount
                    SnapSpin(difference);
                    return;
                }
                // Otherwise the spin keeps moving down far enough to centre the item above, by
                // half of each height plus the gap. The motion doesn't reverse.
                difference = -(yAlignment - difference);
                int above=Prev(index);
                difference-= ItemHeight(above)/2;
                SnapSpin(difference);
                return;
            }
            // After moving upward, an item below centre is moved up by the gap.
            if (difference >  0){
                    SnapSpin(difference);
                    return;
            }
                // Otherwise it keeps moving up far enough to centre the item below.
                difference = yAlignment + difference;
                int below=Next(index);
                difference+= ItemHeight(below)/2;
                SnapSpin(difference);
        }


        private void HandleItemTap(int x,int y,bool JustSelChangedWanted)
        {
            int itemx=0;
            int itemy=0;
            bool selectionChanged=false;
            int indexb4=m_selectedIndexBeforeMouseDown;
            int index=ItemIndexAtCoordinates(x,y,ref itemx, ref itemy);
            // A touch that maps to no item sends a tap with type 2 for the current selection, or
            // for no item on an empty list.
            if (index==-1){
                Item it;
                TapArgs ta;
                if (m_items!=null && m_items.Count >0){
                    it=(Item)m_items[SelectedIndex];
                    ta=new TapArgs(
                        it,
                        m_items,
                        itemx,
                        itemy,
                        Theme.ThemeElement(it.GetCustomRenderType(m_renderType)),
                        2,
                        SelectedIndex
                        );
                }
                else{
                    it=null;
                    ta=new TapArgs(
                        it,
                        m_items,
                        itemx,
                        itemy,
                        Theme.ThemeElement(m_renderType),
                        2,
                        SelectedIndex
                        );
                }
                if (HasStyle(StyleType.NoSounds)==false){
                    PelrorenPagesManager.TapSound();
                }
                FireItemTapEvent(ta);
                return;
            }

            // if its selected, go straight to snap to center if needed (future feature) and fire the selitemchanged thing
            if (index!=indexb4){
                // Keeps the earlier selection inside the list in case the list shrank.
                if (indexb4 > m_items.Count-1){
                    indexb4=m_items.Count-1;
                }
                string wasName=((Item)m_items[indexb4]).Name;
                string isName=((Item)m_items[index]).Name;

                if (HasStyle(StyleType.ShowSelectedCaret)){
                    // In caret mode the item heights between the old and the tapped item are added
                    // up. The list spins that many pixels so the tapped item reaches the centre,
                    // and Scroll updates the selection on the way.
                    int amount=Difference(index,indexb4);
                    bool up;
                    int pixels=0;
                    if (amount>0){
                        int i=indexb4;
                        for (int j=0;j<Math.Abs(amount);j++){
                            pixels+=ItemHeight(i);
                            i=Next(i);
                        }
                        up=true;
                    }
                    else{
                        int i=index;
                        for (int j=0;j<Math.Abs(amount);j++){
                            pixels+=ItemHeight(i);
                            i=Prev(i);
                        }
                        up=false;
                    }
                    m_threadStopAction=ActionToTakeWhenThreadStops.Snap;
                    m_threadStopAction=ActionToTakeWhenThreadStops.Nothing;
                    // Halts any running spin before the new one starts.
                    StopThread=true;
                    m_snappingToCenter=true;
                    Spin(up,pixels,false);
                    selectionChanged=true;
                }
                else{
                    // Without caret mode, the selection and highlight move straight to the tapped
                    // item.
                    m_selectedIndex=index;
                    m_displaySelectedIndex=index;
                    FireSelChangedEvent((Item)m_items[SelectedIndex]);
                }


            }
            // No refresh for a tree-browse item that has children, or when a spin will refresh.
            if ( !(HasStyle(StyleType.PartofTreeBrowse) && ((Item)m_items[SelectedIndex]).Children!=null  ))
            {
                if (selectionChanged == false){
                    Refresh();
                }
            }

            // No tap event while snapping. A caret move therefore reports only selection changes.
            if (JustSelChangedWanted == false && m_snappingToCenter == false){
                Item it;
                TapArgs ta;
                it=(Item)m_items[SelectedIndex];
                ta=new TapArgs(
                    it,
                    m_items,
                    itemx,
                    itemy,
                    Theme.ThemeElement(it.GetCustomRenderType(m_renderType)),
                    CurrentTapType,
                    SelectedIndex
                    );
                if (HasStyle(StyleType.NoSounds)==false){
                    PelrorenPagesManager.TapSound();
                }
                FireItemTapEvent(ta);
            }

        }

        /// <summary>
        /// Stores a distance for the timer to scroll one pixel per tick. "up" becomes negative.
        /// </summary>
        protected void DelayedSpin(bool up, int pixels, bool whatever)
        {
            m_tickScrollDir=up;
            if (up){
                pixels=-pixels;
            }
            m_tickScroll = pixels;
        }

        /// <summary>
        /// Hit test against the recorded scroll bar width, on whichever side the bar is.
        /// </summary>
        bool OverScrollbar(int x, int y)
        {
            if (NeedsScrollbar==false){
                return false;
            }
            if (HasStyle(StyleType.ScrollOnLeft)){
                if (x <= ScrollBarWidth){
                    return true;
                }
            }
            else if (x > DX-ScrollBarWidth){
                    return true;
            }
            return false;
        }

        private void HandleMouseDown(int x, int y, int newMouseY)
        {
            int itemx=0, itemy=0;

            // 0 means no scroll button is held. Mouse up reads this.
            m_scrollAccellerator = 0;

            m_totalDistanceScrolled=0;
            m_ticksSinceMouseDown=0;

            m_originalX = x;
            m_originalY = y;

            // HandleItemTap compares against this to see whether the tap changed the selection.
            m_selectedIndexBeforeMouseDown=SelectedIndex;

            // handle the scroll bars
            bool inScroll=false;
            if (HasStyle(StyleType.ScrollOnLeft)){
                // The scroll bar column is as wide as the page-up button. Only its top and bottom
                // button areas start button scrolling.
                if (x<Theme.ThemeElement((int)RenderTypes.VertScrollPageUp).Width){
                    inScroll=true;
                }
            }
            else{
                if (x>ClientDX-Theme.ThemeElement((int)RenderTypes.VertScrollPageUp).Width){
                    inScroll=true;
                }
            }
            if (inScroll){
                if (y < Theme.ThemeElement((int)RenderTypes.VertScrollPageUp).Height){
                    m_scrollAccellerator=1;
                    m_topScrollPressed=true;
                }
                if (y > ClientDY-Theme.ThemeElement((int)RenderTypes.VertScrollPageDown).Height){
                    m_scrollAccellerator=1;
                    m_bottomScrollPressed=true;
                }
            }
            else{
                // we can set the "displayselectedindex" to indicate a looser overlay thing
                if (HasStyle(StyleType.ShowSelectedCaret)==false){
                    // Outside caret mode, the touched item becomes the selection at once, with a
                    // refresh.
                    m_displaySelectedIndex=ItemIndexAtCoordinates(x,y,ref itemx, ref itemy);


                    // only accept movements in the items, else revert
                    // display selected index set back
                    SelectedIndex=m_displaySelectedIndex;
                }
            }
            // Absolute y, so later moves are measured in screen space.
            m_lastMouseYPos=newMouseY;
        }

        void HandleMouseMove(int x,int y,int newMouseY)
        {
            int diff_y = newMouseY - m_lastMouseYPos;
            if (IsSnappy){
                // The reference point only moves when a step is taken, so slow drags add up.
                // Dragging down (diff_y > 0) steps to the previous item.
                if (Math.Abs(diff_y) > ItemHeight(SelectedIndex)){
                    m_lastMouseYPos = newMouseY;
                    if (diff_y > 0){
                        ClickOneSelection(false);
                    }
                    else{
                        ClickOneSelection(true);
                    }
                }
            }
            else{
                // mouse talk
                m_lastMouseYPos = newMouseY;
                if (HasStyle(StyleType.ShowSelectedCaret)){
                    m_paintSelectedAsSelected=false;
                }
                // The content follows the finger pixel for pixel.
                Scroll(diff_y,false);
            }
        }

        private void HandleMouseUp(int x, int y)
        {
            bool refreshwanted=true;

            // stop the scrolling accelleration
            if (m_scrollAccellerator != 0){
                // A short button press, with the accelerator still below 7, spins the rest of a
                // page in the button's direction. A longer press just drops the hint.
                if (m_scrollAccellerator < 7){
                    m_threadStopAction=ActionToTakeWhenThreadStops.Snap;
                    Spin(m_bottomScrollPressed,ClientDY-m_totalDistanceScrolled,false);
                }
                else{
                    m_showHint=false;
                }
            }

            m_topScrollPressed=false;
            m_bottomScrollPressed=false;

            // A running spin, including one Spin started just above, ends the handling here, so no
            // tap is processed.
            if (m_StopThread == false){
                return;
            }

            // True when the release lands within 30 pixels of the scroll bar edge.
            bool scrollx=true;
            if (HasStyle(StyleType.ScrollOnLeft)){
                if (x>30){
                    scrollx=false;
                }
            }
            else{
                if (x<ClientDX-30){
                    scrollx=false;
                }
            }
            if (scrollx==false){
                if (y<0){
                    y=0;
                }
                // A release below the view is treated as a release on the last visible row.
                if (y>ClientDY){
                    // if its a click on the edge then y = the rectangle size of item selection
                    y=ClientDY-BottomItemHeight-1;
                }
            }

            bool timeBasedTap=false;
            if (scrollx == false){
                // A tap is a release within 7 ticks that moved less than 8 pixels on both axes.
                if (m_ticksSinceMouseDown < 7 && Math.Abs(x-m_originalX) < 8 && Math.Abs(y-m_originalY) < 8){
                    timeBasedTap=true;
                }
            }

            // tap? better to wait until a first pass to see if its a double touch for a "new window"

            if (timeBasedTap)
            {
                // synthesize a tap even because tbh its hardly ever been registered
                HandleItemTap(x,y,false);
            }
            else{
                // nothing was pressed
                // if we are in a snappy thing, make sure a selection has been made
                if (IsSnappy == false){

                    // Caret mode with a scroll bar snaps the selection to the centre, and that
                    // spin does its own refreshing.
                    if ((HasStyle(StyleType.ShowSelectedCaret) && HasStyle(StyleType.VertScroll) && NeedsScrollbar)){
                        refreshwanted=false;
                        SnapToCenter(m_selectedIndex);
                    }
                    if (refreshwanted){
                        Refresh();
                    }
                    m_paintSelectedAsSelected=true;

                }
            }
        }

        /// <summary>
        /// Finds the largest n whose triangle number n(n+1)/2 is below the total, so the steps n,
        /// n-1 … 1 plus a remainder add up to exactly the total. Example: 25 gives n 6, steps 21,
        /// remainder 4. Each call starts a new thread.
        /// </summary>
        private void Spin(bool up,int totalPixelsToSpin, bool startslow)
        {
            int firstScrollPixels=0;
            if (startslow){
                // A slow start covers each step size about twice, so the total is halved first.
                totalPixelsToSpin/=2;
            }
            for(;;){
                firstScrollPixels++;
                int scrolled=(firstScrollPixels*(firstScrollPixels+1))/2;

                if (scrolled >= totalPixelsToSpin){
                    break;
                }
            }
            if (firstScrollPixels>0){
                firstScrollPixels--;
            }

            {
                int scrolled=(firstScrollPixels*(firstScrollPixels+1))/2;;
                int remainder=totalPixelsToSpin-scrolled;
                // now spin
                int multiplier=1;
                // "up" gives negative deltas, which move toward later items.
                if (up){
                    multiplier=-1;
                }
                SpinThread spinthread=new SpinThread(this,firstScrollPixels,multiplier,startslow,remainder);
                Thread thread=new Thread(new ThreadStart(spinthread.DoThread));
                thread.Start();
            }
        }

        private void Spin(int Speed,bool up)
        {
            if (NeedsScrollbar==false){
                return;
            }
            // Param1 from 100 to 200 maps to 0..100, and half of that is the percentage of items
            // to travel. Example: 160 gives 30%, so 50 items of height 20 spin 15 × 20 = 300
            // pixels.
            Speed-=100;
            if (Speed<0){
                Speed=0;
            }
            if (Speed>100){
                Speed=100;
            }

            int usablepixels=Speed/2;
            int usableitems = m_items.Count * usablepixels / 100;

            int totalPixelsToSpin = usableitems * TopItemHeight;

            Spin(up,totalPixelsToSpin,false);
        }

        private bool PeggedAtStart
        {
             get{
                // Only with rollover off, and only at top index 0, whatever the pixel offset.
                if (HasStyle(StyleType.NoDataScrollRollover)==false){
                    return false;
                }

                if (m_topIndex==0){
                    return true;
                }
                return false;
            }
        }

        int PixelsUntilPeggedAtBottom
        {
            get{
                // -1 means no pinning applies. 0 means pinned, a positive value counts the pixels
                // left, and -1000 flags a bottom row that resolves to item 0.
                if (HasStyle(StyleType.NoDataScrollRollover)==false){
                    // cant have a bottom peg
                    return -1;
                }
                if (NeedsScrollbar==false){
                    // inside it when not enough data, 0 away from the "bottomspin" blocker
                    return 0;
                }
                // return the number of pixels so each peg is 0
                int itemx=0, itemy=0;
                int bottom=ItemIndexAtCoordinates(0,DY-1,ref itemx, ref itemy);
                if (bottom == m_items.Count-1){
                    if (itemy == ItemHeight(bottom)){
                        return 0;
                    }
                    // Example: the last item with height 20 and itemy 12 leaves max(1, 20-12-1) =
                    // 7 pixels.
                    return Math.Max(1,ItemHeight(bottom)-itemy-1);
                }
                if (bottom == 0){
                    return -1000;
                }
                return -1;
            }
        }

        private bool PeggedAtBottom
        {
             get{
                // Pinned when none is left, or in the item-0 case.
                int dist=PixelsUntilPeggedAtBottom;
                 if (dist ==0 || dist == -1000){
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Positive delta moves content down toward earlier items, negative toward later ones. Each
        /// move also updates direction, hint, top index and pixel offset, and in caret mode the
        /// selection, then refreshes.
        /// </summary>
        private void Scroll(int delta,bool showHint)
        {
            if (NeedsScrollbar==false){
                return;
            }

            // block certian things
            {

                // At the start, a move toward earlier items is dropped.
                if (delta > 0){
                    // wants to move downward
                    if (PeggedAtStart){
                        return;
                    }
                }
                // The sign is flipped, so 1000 is the item-0 flag, 0 means pinned, and a negative
                // value is the pixels left.
                int tillPeggedAtbottom=
                    -PixelsUntilPeggedAtBottom;
                if (delta<0 && tillPeggedAtbottom==1000){
                    // have bottom pegging and little data
                    return;
                }
                if (delta<0 && tillPeggedAtbottom==0){
                    // have bottom pegging and we are there
                    return;
                }
                // A move toward later items is cut to the pixels left. Example: 7 left and a delta
                // of -20 give -7.
                if (delta<0 && tillPeggedAtbottom <0 && delta < tillPeggedAtbottom){
                    // have bottom pegging and little data
                    delta=tillPeggedAtbottom;
                }
            }

            if (Math.Abs(delta) <1){
                return;
            }

            if (HasStyle(StyleType.ShowHintsWhileSpinning) && m_snappingToCenter==false){
                m_showHint=showHint;
            }
            else{
                m_showHint=false;
            }


            int newOffset = m_topPixelOffset + delta;
            if (delta < 0)
            {
                m_lastDirectionWasDown=false; 
            }
            else
            {
                m_lastDirectionWasDown=true; 
            }

            // if the new n is inside of the top, good, ez
            if (newOffset < AboveTopItemHeight && newOffset >=0){
                // Inside the row above, only the offset changes.
                m_topPixelOffset=newOffset;
            }
            else{

                // newoffset overshot either way,
                // first we calc the new offset
                if (delta>0){
                    // must be inside 1 jump which is AboveTopIndexHeight, unnormalized newoffset cant me more than TopItemHeight
                    m_topPixelOffset= (newOffset + AboveTopItemHeight) %  AboveTopItemHeight;
                }
                else{
                    // must be inside 1 jump backwards of  TopItemHeight,
                    m_topPixelOffset= (newOffset + TopItemHeight) %  TopItemHeight;
                }

                // Past either edge the offset wraps by one row and whole rows are jumped. Uniform
                // example with height 20: offset 15 plus 10 gives 25, so the offset becomes 5 and
                // the list jumps back 1. Offset 5 minus 10 gives -5, so the offset becomes 15 and
                // the list jumps forward 1.
                int tojump;
                // now "jump" by items the remaining amount
                if (HasStyle(StyleType.VariableHeight)){
                    // Negative case: counts the items from the top whose heights cover the
                    // overshoot, each one a step forward.
                    if (delta < 0){
                        tojump = 0;
                        int j=CorrectIndex(m_topIndex);
                        int newOffset2=-newOffset;
                        while(newOffset2>0){
                            tojump--;
                            newOffset2-=ItemHeight(j);
                            j=Next(j);
                        }
                    }
                    else{
                        // Positive case: the overshoot past the current top row is covered walking
                        // backwards, with at least one jump.
                        tojump = 0;
                        int j=Prev(m_topIndex);
                        int newOffset2=newOffset - TopItemHeight;
                        while(newOffset2>0){
                            tojump++;
                            newOffset2-=ItemHeight(j);
                            j=Prev(j);
                        }
                        if (tojump == 0){
                            // we are at the very bottom but need there to be 1 sub jump though we havent been able to
                            tojump++;
                        }
                    }
                }
                else{
                    // not variable heights, so accurate maths possible
                    if (delta<0){
                        // Integer division truncates toward zero, so one more step is taken: -5/20
                        // gives 0, then -1.
                        tojump=(newOffset) / TopItemHeight;
                        tojump--;
                    }
                    else{
                        tojump=(newOffset) / AboveTopItemHeight;
                    }
                }
                // A negative jump moves the top index forward, a positive one back.
                m_topIndex=SubFromIndex(m_topIndex,tojump);



                if (HasStyle(StyleType.NoDataScrollRollover)){
                    // With rollover off, the ends are clamped with zero offset. The stop field is
                    // set directly, so the spin ends without the property's highlight.
                    if (m_topIndex <= 0){
                        m_topIndex = 0;
                        m_topPixelOffset=0;
                        m_StopThread=true;
                    }
                    if (m_topIndex > m_items.Count - NumItemsVisible){
                        m_topIndex = m_items.Count - NumItemsVisible -1;
                        if (m_topIndex < 0){
                            m_topIndex=0;
                        }
                        m_topPixelOffset=0;
                        m_StopThread=true;
                    }
                }
                // Wraps the top index into range with rollover on.
                m_topIndex=CorrectIndex(m_topIndex);
            }

            if ( HasStyle(StyleType.ShowSelectedCaret) && NeedsScrollbar){
                // work out the item at the center

                int offset= ItemOffset (ClientDY/2- m_topPixelOffset);

                // The item under the centre line, moved forward past any item that can't be
                // selected.
                int index=AddToIndex(TopIndex, offset);

                while (((Item)m_items[index]).CanSelectThisItem == false){
                    index=Next(index);
                }

                // A sound plays only when the centred item changes, but both selection events fire
                // on every step.
                if (index != m_selectedIndex){
                    PelrorenPagesManager.TapSound();
                }
                m_selectedIndex=index;
                Item it=(Item)m_items[m_selectedIndex];
                if (SelChangedViaScrollEvent != null){
                    SelChangedViaScrollEvent(it);
                }
                FireSelChangedEvent(it);
                m_displaySelectedIndex=m_selectedIndex;
            }
            Refresh();
        }

        int Accelerate(int old)
        {
            // Grows the step by about 30% per tick, with at least +1, until it reaches twice the
            // item height. Example: 1, 2, 3, 4, 5, and 10 becomes 13.
            if (old >= AverageItemHeight*2){
                return old;
            }
            double scaled=Convert.ToDouble(old);
            scaled *= 1.3;
            int ret=Convert.ToInt32(scaled);
            if (ret == old){
                ret++;
            }
            return ret;
        }

        void ClickOneSelection(bool up)
        {
            int CurHeight = ItemHeight(SelectedIndex);
            int NewHeight;
            if (up){
                NewHeight = ItemHeight(Next(SelectedIndex));
            }
            else{
                NewHeight = ItemHeight(Prev(SelectedIndex));
            }
            // Moves by the mean of the current and neighbouring heights, in three steps, the last
            // of which takes the rounding. Example: heights 20 and 25 give 22, in steps of 7, 7
            // and 8.
            int TotalHeight = (CurHeight + NewHeight) / 2;

            int numsteps=3;
            int ppts=TotalHeight/numsteps;

            PelrorenPagesManager.PopSound();

            for (int i=0;i<numsteps;i++){
                if (i==numsteps-1){
                    ppts=TotalHeight-(numsteps-1)*ppts;
                }
                if (up){
                    Scroll(-ppts,false);
                }
                else{
                    Scroll(ppts,false);
                }
            }

        }


        private void m_timer_Tick(object sender, EventArgs e)
        {
            // Counting only starts after the first mouse down. HandleMouseUp uses the count to
            // time taps.
            if (m_ticksSinceMouseDown >= 0)
                m_ticksSinceMouseDown++;

            if (m_topScrollPressed){
                // The top button moves toward earlier items, with a hint once a step reaches a
                // whole item height.
                Scroll(m_scrollAccellerator,m_scrollAccellerator>=m_itemHeight);
                m_totalDistanceScrolled+=m_scrollAccellerator;
                m_scrollAccellerator=Accelerate(m_scrollAccellerator);
            }
            if (m_bottomScrollPressed){
                Scroll(-m_scrollAccellerator,m_scrollAccellerator>=m_itemHeight);
                m_totalDistanceScrolled+=m_scrollAccellerator;
                m_scrollAccellerator=Accelerate(m_scrollAccellerator);
            }
            // Spends the delayed scroll one pixel per tick until it reaches zero.
            if (m_tickScroll != 0){
                if (m_tickScroll <0){
                    Scroll(-1,false);
                    m_tickScroll++;
                }
                else{
                    Scroll(+1,false);
                    m_tickScroll--;
                }
            }
        }

    }

}
