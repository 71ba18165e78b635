/*
 * Keeps a vertical stack of panes, each holding a list of pages, with one page per pane shown and
 * the rest hidden. A page is stored either as a View or as an int ID. PageAt swaps an ID for the
 * view returned by a BuildPageEvent handler and writes that view back into the list, so each page
 * is built once. SetCurrentView changes the shown page: it hides and detaches the old page,
 * attaches the new one, resizes through RecalcSizes and raises ViewCollectionViewChangedEvent. A
 * left or right drag picks the pane under the touch and steps to the next or previous enabled
 * page, only once per drag until a LASTDRAG gesture clears m_dragging.
 */
using System;
using System.Collections;
using System.Drawing;

namespace JalbeVan
{
	/// <summary>
	/// A view made of panes stacked from top to bottom. Each pane holds a set of
	/// pages that can be dragged through; a page may be held as an ID and built on demand.
	/// </summary>
	public class ViewCollection:View
	{
		/// <summary>
		/// One ArrayList of pages per pane, in top-to-bottom order. An entry is a View, or a boxed
		/// int ID until PageAt replaces it.
		/// </summary>
		ArrayList m_viewArray;
		/// <summary>
		/// Pixel height of each pane, in the same order as m_viewArray. The base CalcHeights
		/// overwrites it on every CalcRects, so heights given to the constructor hold only until
		/// the first resize.
		/// </summary>
		ArrayList m_heights;
		/// <summary>
		/// Pane rectangles rebuilt by CalcRects. Its count is the pane count that RecalcSizes
		/// walks.
		/// </summary>
		ArrayList m_rectArray;
		/// <summary>
		/// Index of the shown page in each pane, stored as a boxed int.
		/// </summary>
		ArrayList m_currentViews;
		/// <summary>
		/// Index of the page shown before the current one in each pane. ViewHideEventHandler
		/// returns to it.
		/// </summary>
		ArrayList m_lastView;
		/// <summary>
		/// Set by the first drag step so the rest of the same drag changes nothing. LASTDRAG clears
		/// it.
		/// </summary>
		bool m_dragging;

		public event ViewCollectionViewChangedDelegate ViewCollectionViewChangedEvent;
		public event BuildPageDelegate BuildPageEvent;

		public ViewCollection(ArrayList ViewArray, ArrayList ViewHeights, ViewCreate vc):base(vc)
		{
			m_currentViews = new ArrayList();
			m_rectArray = new ArrayList();
			m_lastView = new ArrayList();
			m_heights = ViewHeights;
			// A null heights list becomes one zero per pane, so every pane has a slot before
			// CalcHeights fills in real values.
			if (m_heights == null)
			{
				m_heights = new ArrayList();
				for (int i = 0; i < ViewArray.Count; i++)
				{
					m_heights.Add(0);
				}
			}
			m_viewArray = ViewArray;
			PaintsClient = false;

			// The bookkeeping slots for a pane are added before SetCurrentView(pane, 0), because
			// that call and its RecalcSizes index them by pane; RecalcSizes only walks the panes
			// set up so far. Since page 0 was just hidden, the call attaches and shows it, unless
			// it is already visible.
			for (int pane = 0; pane < ViewArray.Count; pane++)
			{
				ArrayList pages = (ArrayList)ViewArray[pane];
				for (int i = 0; i < pages.Count; i++)
				{
					View page = pages[i] as View;		// a page held as an ID is built when it is shown
					if (page != null)
						page.Visible = false;
				}
				m_currentViews.Add(0);
				m_rectArray.Add(new Rectangle(0, 0, 0, 0));
				m_lastView.Add(null);
				SetCurrentView(pane, 0);
			}
			m_dragging = false;
			ConstructorComplete();
		}

		// A page held as an ID is turned into a view by whoever handles BuildPageEvent
		void ValidatePage(ref object page)
		{
			// Views and null pass through unchanged; anything else is unboxed as an int ID.
			if (page == null || page is View)
				return;

			// Pages held as IDs need a handler attached before they are shown. Without one the ID
			// stays in place and PageAt's cast to View throws InvalidCastException.
			if (BuildPageEvent != null)
			{
				BuildPageArgs args = new BuildPageArgs(null, (int)page);
				BuildPageEvent(args);
				page = args.NewView;
			}
		}

		/// <summary>
		/// Builds the page from its ID on first use and stores the view back in the list. After
		/// that, HasPage(View) finds it, and HasPage(int) and RemovePage(int) no longer match it.
		/// </summary>
		View PageAt(ArrayList pages, int index)
		{
			object page = pages[index];
			ValidatePage(ref page);
			pages[index] = page;
			return (View)page;
		}

		public bool HasPage(View page, int whichPane)
		{
			if (whichPane >= m_viewArray.Count)
				return false;

			ArrayList pages = (ArrayList)m_viewArray[whichPane];
			for (int i = 0; i < pages.Count; i++)
			{
				// Matched by reference, so a page still held as an ID is not found by its view.
				if (pages[i] == (object)page)
					return true;
			}
			return false;
		}

		public bool HasPage(int ID, int whichPane)
		{
			if (whichPane >= m_viewArray.Count)
				return false;

			ArrayList pages = (ArrayList)m_viewArray[whichPane];
			for (int i = 0; i < pages.Count; i++)
			{
				// The is-check skips built views, so an ID matches only while its page has not
				// been built.
				if (pages[i] is int && (int)pages[i] == ID)
					return true;
			}
			return false;
		}

		public void AddPage(View page, int whichPane)
		{
			if (whichPane >= m_viewArray.Count)
				return;
			// Duplicates within one pane are ignored. An added page is neither hidden nor attached
			// here; SetCurrentView does that when it shows it.
			if (HasPage(page, whichPane))
				return;

			ArrayList pages = (ArrayList)m_viewArray[whichPane];
			pages.Add(page);
		}

		public void AddPage(int ID, int whichPane)
		{
			if (whichPane >= m_viewArray.Count)
				return;
			if (HasPage(ID, whichPane))
				return;

			ArrayList pages = (ArrayList)m_viewArray[whichPane];
			pages.Add(ID);
		}

		public void RemovePage(int ID, int whichPane)
		{
			if (!HasPage(ID, whichPane))
				return;

			ArrayList pages = (ArrayList)m_viewArray[whichPane];
			for (int i = 0; i < pages.Count; i++)
			{
				try
				{
					// The cast throws for view entries, and the catch skips them, so only ID
					// entries are compared.
					if ((int)pages[i] == ID)
					{
						// Removing the shown page first switches away from it: to page 0, or to
						// page 1 when the shown page is 0.
						if (i == (int)m_currentViews[whichPane])
						{
							if (i != 0)
								SetCurrentView(whichPane, 0);
							else
								SetCurrentView(whichPane, 1);
						}
						pages.RemoveAt(i);
						// Removing an entry before the current index shifts the shown page down,
						// so the index follows it. For example, removing shown page 0 switches to
						// page 1; after RemoveAt(0) that page sits at 0, and the index drops from
						// 1 to 0.
						if (i < (int)m_currentViews[whichPane])
							m_currentViews[whichPane] = (int)m_currentViews[whichPane] - 1;
						break;
					}
				}
				catch (InvalidCastException)		// a page held as a view
				{
				}
			}
		}

		public void RemovePage(View page, int whichPane)
		{
			if (!HasPage(page, whichPane))
				return;

			ArrayList pages = (ArrayList)m_viewArray[whichPane];
			for (int i = 0; i < pages.Count; i++)
			{
				// Same switch-away and index shift as RemovePage(int), matched by reference.
				if (pages[i] == (object)page)
				{
					if (i == (int)m_currentViews[whichPane])
					{
						if (i != 0)
							SetCurrentView(whichPane, 0);
						else
							SetCurrentView(whichPane, 1);
					}
					pages.RemoveAt(i);
					if (i < (int)m_currentViews[whichPane])
						m_currentViews[whichPane] = (int)m_currentViews[whichPane] - 1;
					return;
				}
			}
		}

		public ArrayList HeightArray
		{
			get
			{
				// Returns the live list, not a copy.
				return m_heights;
			}
		}

		public virtual void CalcHeights()
		{
			// Share the client area evenly between the panes
			for (int i = 0; i < m_heights.Count; i++)
			{
				// Integer division: a ClientDY of 294 over 4 panes gives 73 each, leaving 2 pixels
				// below the last pane. With no panes the loop body never runs, so there is no
				// division by zero.
				int height = ClientDY / m_heights.Count;
				m_heights[i] = height;
			}
		}

		void CalcRects()
		{
			CalcHeights();
			int top = 0;
			// Each rectangle starts where the previous one ended and spans the width DX; for
			// example, heights 73 and 73 give Y values 0 and 73.
			for (int i = 0; i < m_rectArray.Count; i++)
			{
				Rectangle r = (Rectangle)m_rectArray[i];
				r.Y = top;
				r.X = 0;
				r.Height = (int)m_heights[i];
				r.Width = DX;
				m_rectArray[i] = r;
				top += r.Height;
			}
		}

		public override void RecalcSizes()
		{
			CalcRects();
			for (int pane = 0; pane < m_rectArray.Count; pane++)
			{
				ArrayList pages = (ArrayList)m_viewArray[pane];
				int current = (int)m_currentViews[pane];
				// A current index left past the end after removals is clamped to the last page and
				// stored back.
				if (current >= pages.Count)
				{
					current = pages.Count - 1;
					m_currentViews[pane] = current;
				}
				// Casts without PageAt, so the current page must already be a built view, as
				// SetCurrentView leaves it. Only shown pages are sized.
				View view = (View)pages[current];
				Rectangle r = (Rectangle)m_rectArray[pane];
				view.Size = r;
			}
		}

		void FireViewChangedEvent(View oldview, View newview, int oldindex, int newindex)
		{
			if (ViewCollectionViewChangedEvent != null)
				ViewCollectionViewChangedEvent(new ViewChangedArgs(oldview, newview, oldindex, newindex));
		}

		public void SetCurrentView(int viewnumber)
		{
			SetCurrentView(0, viewnumber);
		}

		public View CurrentView
		{
			get
			{
				int current = (int)m_currentViews[0];
				return (View)((ArrayList)m_viewArray[0])[current];
			}
		}

		/// <summary>
		/// Works on pane 0 only. The transition and the switch are both skipped when the target
		/// page is already shown.
		/// </summary>
		public void SetCurrentViewWithMosaicTransition(int viewnumber)
		{
			ArrayList pages = (ArrayList)m_viewArray[0];
			View oldView = PageAt(pages, (int)m_currentViews[0]);
			View newView = PageAt(pages, viewnumber);
			if (oldView == newView)
				return;

			PelrorenPagesManager.MosaicTransition(newView);
			SetCurrentView(0, viewnumber);
		}

		public void SetCurrentView(int pane, int viewnumber)
		{
			if (pane >= m_currentViews.Count)
				return;

			ArrayList pages = (ArrayList)m_viewArray[pane];
			int oldIndex = (int)m_currentViews[pane];
			// An old index left past the end makes the call return without switching or storing
			// viewnumber.
			if (oldIndex >= pages.Count)
				return;

			View oldView = PageAt(pages, oldIndex);
			// The index is stored before the early return, so asking for a page that is already
			// shown and visible raises no event.
			m_currentViews[pane] = viewnumber;
			// A hidden current page still goes through the full switch; this is how the
			// constructor shows page 0.
			if (oldIndex == viewnumber && oldView.Visible)
				return;

			// ViewHideEventHandler uses this index to return here when the new page hides itself.
			m_lastView[pane] = oldIndex;
			oldView.Visible = false;
			// Removing the hide handler here and adding it below leaves exactly one subscription
			// on the shown page, even when the old and new pages are the same view.
			oldView.ViewHideEvent -= new ViewHideDelegate(ViewHideEventHandler);
			RemoveChildView(oldView);

			View newView = PageAt(pages, viewnumber);
			newView.ViewHideEvent += new ViewHideDelegate(ViewHideEventHandler);
			// The new page takes the collection's own visibility, so a switch made while the
			// collection is hidden keeps the page hidden.
			newView.Visible = Visible;
			AddChildView(newView);
			// The index is already stored, so RecalcSizes sizes the new page into its pane before
			// the event fires and the page refreshes.
			RecalcSizes();
			FireViewChangedEvent(oldView, newView, oldIndex, viewnumber);
			newView.Refresh();
			PelrorenPagesManager.SetFocus(newView);
		}

		public override bool OnGestureEvent(GestureTypes type, int x, int y, int Param1, int Param2, int MouseAbsX, int MouseAbsY)
		{
			// A drag over a pane returns true. LASTDRAG ends the drag and, like every other
			// gesture, returns false.
			switch (type)
			{
				case GestureTypes.LEFTDRAG:
					return HandleLeftDrag(x, y);
				case GestureTypes.RIGHTDRAG:
					return HandleRightDrag(x, y);
				case GestureTypes.LASTDRAG:
					m_dragging = false;
					break;
			}
			return false;
		}

		int WhichPane(int x, int y)
		{
			// Subtracts each pane height from y in turn; for example, heights 73 and 73 with y 100
			// give 27 after pane 0, so the result is pane 1. A y below every pane gives -1, and x
			// is not used.
			for (int pane = 0; pane < m_heights.Count; pane++)
			{
				if (y < (int)m_heights[pane])
					return pane;
				y -= (int)m_heights[pane];
			}
			return -1;
		}

		public override void SetChildrenVisibility(bool visible)
		{
			for (int pane = 0; pane < m_viewArray.Count; pane++)
			{
				ArrayList pages = (ArrayList)m_viewArray[pane];
				int current = (int)m_currentViews[pane];
				((View)pages[current]).Visible = visible;
			}
		}

		bool HandleLeftDrag(int x, int y)
		{
			int pane = WhichPane(x, y);
			if (pane == -1)
				return false;

			if (!m_dragging)
			{
				ArrayList pages = (ArrayList)m_viewArray[pane];
				if (pages.Count > 1)
				{
					int index = (int)m_currentViews[pane];
					View oldView = PageAt(pages, index);
					int start = index;
					bool disabled;

					// Move on to the next enabled page, wrapping around
					do
					{
						// Each page visited is built through PageAt to read Enabled. For example,
						// with 3 pages at index 2 and page 0 disabled, 0 is skipped and 1 is
						// chosen. If no other page is enabled, the loop ends back on the start
						// page.
						index++;
						if (index == pages.Count)
							index = 0;
						disabled = !PageAt(pages, index).Enabled;
					}
					while (start != index && disabled);

					View newView = PageAt(pages, index);
					// Reaching the start page again means no enabled page was found, so no slide
					// or switch happens.
					if (oldView != newView)
					{
						PelrorenPagesManager.SlideLeft(oldView, newView);
						SetCurrentView(pane, index);
					}
				}
				// Set even for single-page panes, so the rest of the drag is swallowed.
				m_dragging = true;
			}
			return true;
		}

		bool HandleRightDrag(int x, int y)
		{
			int pane = WhichPane(x, y);
			if (pane == -1)
				return false;

			if (!m_dragging)
			{
				ArrayList pages = (ArrayList)m_viewArray[pane];
				if (pages.Count > 1)
				{
					int index = (int)m_currentViews[pane];
					View oldView = PageAt(pages, index);
					int start = index;
					bool disabled;

					// Move back to the previous enabled page, wrapping around
					do
					{
						// Steps backward with wraparound; for example, index 0 of 3 pages goes to
						// 2.
						if (index != 0)
							index--;
						else
							index = pages.Count - 1;
						disabled = !PageAt(pages, index).Enabled;
					}
					while (start != index && disabled);

					View newView = PageAt(pages, index);
					if (newView != oldView)
					{
						// SlideRight receives the new page first and the old one second, the
						// reverse of SlideLeft.
						PelrorenPagesManager.SlideRight(newView, oldView);
						SetCurrentView(pane, index);
					}
				}
				m_dragging = true;
			}
			return true;
		}

		// When the current page hides itself, go back to the page shown before it
		void ViewHideEventHandler(View view)
		{
			// Only the first pane whose shown page raised the event is handled.
			for (int pane = 0; pane < m_currentViews.Count; pane++)
			{
				ArrayList pages = (ArrayList)m_viewArray[pane];
				View current = (View)pages[(int)m_currentViews[pane]];
				if (current == view)
				{
					View last = (View)pages[(int)m_lastView[pane]];
					PelrorenPagesManager.MosaicTransition(last);
					// SetCurrentView records the hiding page as the new last view, so the next
					// hide swaps back again.
					SetCurrentView(pane, (int)m_lastView[pane]);
					return;
				}
			}
		}
	}
}
