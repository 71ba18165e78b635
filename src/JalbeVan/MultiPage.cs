/*
 * Stacks one child browser per level of an item tree in a column and divides the client height
 * among them as percentages. Selecting an item on one level fills every lower level with its
 * children, going down through first children, and tapping a level animates a zoom that enlarges
 * it and the level below while the rest shrink. Requested percentages live in m_calcHeights:
 * CalcHeights turns them into m_actualHeights summing to 100, FigureCalcRects turns those into
 * pixel rectangles, and RecalcSizes pushes the rectangles to the browsers. During a zoom the
 * browsers are detached and painted from offscreen snapshots.
 */
using System;
using System.Collections;
using System.Drawing;
using WinCE;

namespace JalbeVan
{
	/// <summary>
	/// Summary description for MultiPage.
	/// </summary>
	public class MultiPage : View
	{
		/// <summary>
		/// One view per level, top to bottom; a level with no supplied browser gets a ListBrowse in
		/// Constructor.
		/// </summary>
		private ArrayList m_browsers;
		/// <summary>
		/// Pixel rectangle for each level, rebuilt by FigureCalcRects.
		/// </summary>
		private ArrayList m_rects;
		/// <summary>
		/// Per-level height rule: a positive value is a fixed percent, zero is an equal share, and
		/// a negative value caps the pane at that many percent but shrinks it to its content.
		/// </summary>
		private ArrayList m_MinimumHeights;
		/// <summary>
		/// Requested heights, using the same encoding as the minimums; the drag and zoom code
		/// overwrite them with resolved percents so the next layout keeps those sizes.
		/// </summary>
		private ArrayList m_calcHeights;
		/// <summary>
		/// Resolved percents of ClientDY, which sum to at least 100 after CalcHeights.
		/// </summary>
		ArrayList m_actualHeights;
		/// <summary>
		/// Item Type found at each depth of the tree, used to map an item back to its level.
		/// </summary>
		ArrayList m_types;

		/// <summary>
		/// Floor in percent below which ShrinkHeights will not push a pane, and the share the zoom
		/// reserves for each pane it does not enlarge.
		/// </summary>
		private int m_smallestPaneSize = 20;
		/// <summary>
		/// Index of the bar being dragged; bar i sits between levels i-1 and i, and -1 means none.
		/// </summary>
		int m_SelectedBar = -1;
		int m_zoomedLevel = -1;
		int m_borderWidthx;
		int m_borderWidthy;
		int m_RenderType;

		public new event FocusChangedDelegate FocusChangedEvent;
		public new event FigureResizeBrowserDelegate FigureResizeBrowserEvent;
		public new event UpdateCaptionDelegate UpdateCaptionEvent;

		/// <summary>
		/// Holds an offscreen DC handle for each level while a zoom runs.
		/// </summary>
		ArrayList m_cachedBitmapArrays;
		/// <summary>
		/// True only during ZoomPane's animation, which makes OnPaintClientArea draw the snapshots.
		/// </summary>
		bool m_zooming = false;
		bool m_zoomed;
		ItemCollection m_items;

		int m_currentBrowserActive;
		Win32Bitmap m_bmBar;
		Win32Bitmap m_bmBarSel;

		public MultiPage(ItemCollection items,ArrayList browsers,ArrayList heights, ViewCreate vc)
			: base(vc)
		{
			// Without a browser list, Constructor takes the level count from the heights list.
			if(browsers != null)
				Constructor(browsers,items,browsers.Count,heights,vc);
			else
				Constructor(browsers,items,0, heights, vc);
		}

		public MultiPage(ItemCollection items,int Levels,ArrayList heights,ViewCreate vc)
			: base(vc)
		{
			Constructor(null,items,Levels,heights,vc);
		}

		private void Constructor(ArrayList browsers,ItemCollection items,int Levels,ArrayList heights,ViewCreate vc)
		{
			if(vc.RenderType == (int)RenderTypes.Default)
			{
				m_RenderType = (int)RenderTypes.MultiPage;
			}
			else
				m_RenderType = vc.RenderType;

			m_bmBar = Theme.ThemeElement((int)RenderTypes.MultiPageBar).Background;
			m_bmBarSel = Theme.ThemeElement((int)RenderTypes.MultiPageBarSel).Background;
			m_currentBrowserActive = -1;
			m_zoomed = false;

			if(Levels==0)
				Levels = heights.Count;

			m_browsers = new ArrayList();

			int i;
			if(browsers == null)
			{
				for(i=0;i<Levels;i++)
					m_browsers.Add(null);
			}
			else
			{
				for (i=0;i<Levels;i++)
					m_browsers.Add ( browsers[ i ] ) ;
			}
			m_rects = new ArrayList();
			m_types = new ArrayList();

			m_MinimumHeights = new ArrayList();
			// Without heights, every level starts at zero, which CalcHeights reads as an equal
			// share.
			if (heights == null )
			{
				for(i=0;i<Levels;i++)
					m_MinimumHeights.Add ( 0);
			}
			else
			{
				for(i=0;i<Levels;i++)
					m_MinimumHeights.Add( heights[i] );
			}

			m_actualHeights = new ArrayList();
			m_cachedBitmapArrays = new ArrayList();

			m_calcHeights = new ArrayList();
			for(i=0;i<m_MinimumHeights.Count;i++)
			{
				m_actualHeights.Add ( 0 );
				m_cachedBitmapArrays.Add(0);
				m_calcHeights.Add ( m_MinimumHeights[ i ] ) ;
			}

			m_borderWidthx = 0;
			m_borderWidthy = 0;
			// Child browsers get a copy of the create parameters with this view's render type and
			// no caption style, so only the container carries a caption.
			ViewCreate new_vc = vc.MakeCopy;
			new_vc.RenderType = this.m_RenderType;
			if (HasStyle(StyleType.Caption))
				new_vc.Style -= (int)StyleType.Caption;

			for (i = 0; i < m_actualHeights.Count; i++)
			{
				bool hasBrowser = m_browsers[i] != null;
				// Rectangles start empty; the real layout comes once Items is set.
				m_rects.Add(new Rectangle(0, 0, 0, 0));
				new_vc.Coordinates = (Rectangle)m_rects[i];

				View browser;
				if(!hasBrowser)
				{
					browser = new ListBrowse(null, new_vc);

				}
				else
				{
					browser = (View)m_browsers[i];
				}
				// Child events are routed through this view; mouse and render events are forwarded
				// only when the matching style asks for them.
				browser.ItemTapEvent += new ItemTapDelegate(LocalItemTapEvent);
				browser.SelChangedEvent += new SelChangedDelegate(LocalSelChangedEvent);
				if(HasStyle(StyleType.SendMouseEvents))
				{
					browser.GestureActionEvent +=
						new GestureActionDelegate(LocalGestureActionEvent);
				}
				if(HasStyle(StyleType.SendRenderEvents))
				{
					browser.RenderItemEvent +=
						new RenderItemDelegate(LocalRenderItemEvent);
				}
				m_browsers[i] = browser;
				AddChildView(browser);
			}
			// Setting Items runs the first layout and fills the levels, so it must follow the loop
			// that creates the browsers.
			Items = items;
			ConstructorComplete();
		}

		/// <summary>
		/// Returns the percent of ClientDY a level needs to show all its items, or
		/// PercentageThreshold when that is smaller. Content height is the item count times the
		/// first item's height, plus borders and the caption, and a FigureResizeBrowserEvent
		/// handler may replace it. Example: ClientDY 300, five items of 20 and a 20 caption give
		/// 120 pixels; a request of 60 percent is 180 pixels, so 120*100/300+1 = 41 is returned.
		/// Any exception, such as an empty level, returns the request unchanged.
		/// </summary>
		int FigureThresholdHeight(int level, int PercentageThreshold, bool fakefocus)
		{
			try
			{
				ItemCollection items = ((IView)m_browsers[level]).Items;
				Item firstitem = (Item)items[0];
				int thresholdHeight = items.Count * firstitem.ItemHeight(m_RenderType, Theme) + 4 * m_borderWidthy + ((View)m_browsers[level]).CaptionHeight;
				if (FigureResizeBrowserEvent != null)
				{
					MultiPageFigureResizeBrowserArgs mfrba = new MultiPageFigureResizeBrowserArgs(thresholdHeight, (View)m_browsers[level], fakefocus);
					FigureResizeBrowserEvent(mfrba);
					thresholdHeight = mfrba.Height;
				}
				int calcHeight = ClientDY * PercentageThreshold / 100;

				if (calcHeight > thresholdHeight)
					return (thresholdHeight * 100 / ClientDY + 1);

			}
			catch
			{}

			return PercentageThreshold;
		}
		/// <summary>
		/// Returns the index of the lower pane when y lies between the midpoints of two
		/// neighbouring panes, or -1; x is ignored.
		/// </summary>
		int FigureSelectedBar(int x, int y)
		{
			for(int i = 1; i < m_rects.Count; i++)
			{
				Rectangle r1 = (Rectangle)m_rects[i-1];
				Rectangle r2 = (Rectangle)m_rects[i];
				if(y > r1.Y + r1.Height/2 && y < r2.Y + r2.Height/2)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Moves the selected bar to y by growing the pane above it and taking the same amount from
		/// the last pane. Example: panes 40,30,30, ClientDY 200, bar 1 and y 100 give a target of
		/// 50 and a delta of 10, so the panes become 50,30,20.
		/// </summary>
		void HandleMouseMove(int x, int y)
		{
			int rEnd = (m_actualHeights.Count - 1);

			if ( m_SelectedBar != -1)
			{
				int sum = 0;
				for(int i = 0; i < m_SelectedBar; i++)
					sum += (int)m_actualHeights[i];
				int targetPos = y * 100 / ClientDY;
				int delta = targetPos - sum;

				int originallast2 = (int)m_actualHeights[m_SelectedBar];
				int originallast3 = (int)m_actualHeights[m_SelectedBar-1];
					
				m_actualHeights[rEnd] = (int)m_actualHeights[rEnd] - delta;
				m_actualHeights[m_SelectedBar-1] = (int)m_actualHeights[m_SelectedBar-1]+delta;
				// If a pane next to the bar would drop under 5 percent, the values saved above are
				// written back.
				if ((int)m_actualHeights[m_SelectedBar-1] < 5 || (int)m_actualHeights[m_SelectedBar] < 5)
				{
					m_actualHeights[rEnd] = originallast2;
					m_actualHeights[m_SelectedBar-1] = originallast3;
				}
				// Writing the result into the requested heights makes the following RecalcSizes
				// keep it.
				m_calcHeights[m_SelectedBar-1] = m_actualHeights[m_SelectedBar-1];
				m_calcHeights[rEnd] = m_actualHeights[rEnd];

				RecalcSizes();
				this.Refresh();
			}
		}

		/// <summary>
		/// Find the actual heights (percent of the client area)
		/// sum of all the heights
		/// </summary>
		/// <returns>Sum of all heights</returns>
		int HeightSum()
		{
			int retval = 0;
			for(int i = 0; i < m_actualHeights.Count; i++)
			{
				retval += (int)m_actualHeights[i];
			}
			return retval;
		}

		/// <summary>
		///		Shrinks all of the panes by 1% that aren's set to min height and aren't PaneToIgnore
		/// </summary>
		/// <param name="PaneToIgnore">Pane that doesn't need to shrink</param>
		void ShrinkHeights(int PaneToIgnore)
		{
			// Panes at or below m_smallestPaneSize stay as they are, so repeated calls can stop
			// making progress; CalcHeights checks for that.
			for(int i = 0; i < m_actualHeights.Count; i++)
				if(i !=  PaneToIgnore)
					if((int)m_actualHeights[i] > m_smallestPaneSize)
						m_actualHeights[i] = (int)m_actualHeights[i]-1;
		}
		/// <summary>
		/// 	Over the course of ShrinkHeights, all of the panes may not end up the correct height. This adjusts
		///		the length of the last pane, to ensure that it fits
		/// </summary>
		void MakeLastPaneFit()
		{
			// Pads the last pane until the total reaches 100; a total above 100 is left as it is.
			while(HeightSum() < 100)
				m_actualHeights[m_calcHeights.Count-1] = (int)m_actualHeights[m_calcHeights.Count-1] + 1;
		}

		/// <summary>
		/// Follows the first item of each level down through Children and records its Type; the
		/// walk ends at a null child list or at the first exception, such as an empty collection.
		/// </summary>
		public virtual void RecalcTypeArray()
		{
			m_types.Clear();
			ItemCollection items = m_items;
			try
			{
				while(items!=null)
				{
					Item item = (Item)items[0];
					m_types.Add(item.Type);
					items = item.Children;
				}
			}
			catch{}
		}

		public ArrayList Heights
		{
			get 
			{
				return m_calcHeights;
			}
			set
			{
				m_calcHeights = value;
				RecalcSizes();
				Refresh();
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
				// Drawing is held off while the levels are refilled, so intermediate layouts are
				// not painted.
				Redraw = false;
				m_items = value;
				int remaining = 100;
				RecalcTypeArray();
				// Every level but the first takes its minimum rule again, and the first gets what
				// is left of 100. Example: minimums of 30 and 20 below the first leave 50 for it;
				// a negative minimum adds to the remainder instead.
				for(int i = m_rects.Count-1; i > 0; i--)
				{
					m_calcHeights[i] = m_MinimumHeights[i];
					remaining -= (int)m_MinimumHeights[i];
				}
				m_calcHeights[0] = remaining;
				RecalcSizes();
				try
				{
					((IView)m_browsers[0]).Items = value;
					Item first = (Item)value[0];
					LocalSelChangedEvent(first);
				}
				catch{}
				Redraw = true;
				Refresh();
			}
		}

		/// <summary>
		/// Maps an item Type to the first level that showed it, or to -1.
		/// </summary>
		int WhichLevelTapped(int type)
		{
			for(int i = 0; i < m_types.Count; i++)
				if((int)m_types[i] == type)
					return i;

			return -1;
		}

		/// <summary>
		/// Resolves each requested height into a percent, then shrinks panes by one percent per
		/// round, skipping m_zoomedLevel, until the sum is at most 100 or a round changes nothing.
		/// Example: three zero entries give 33 each, and MakeLastPaneFit raises the last one to 34.
		/// </summary>
		public virtual void CalcHeights()
		{
			for(int i = 0; i < m_calcHeights.Count; i++)
			{
				int calc = (int)m_calcHeights[i];
				if(calc == 0)
					m_actualHeights[i] = 100/m_calcHeights.Count;
				if(calc < 0)
					m_actualHeights[i] = FigureThresholdHeight(i, Math.Abs((int)m_calcHeights[i]), false);
				if(calc > 0)
					m_actualHeights[i] = m_calcHeights[i];
			}
			while(HeightSum()>100)
			{
				int sum = HeightSum();
				ShrinkHeights(m_zoomedLevel);
				if(HeightSum() == sum)
					break;		// no pane left to shrink
			}
			MakeLastPaneFit();
		}
		/// <summary>
		/// 		Given the heights that panes want to be, calculate the real heights
		/// </summary>
		void FigureCalcRects()
		{
			CalcHeights();
			int curPos = 0;
			for(int i = 0; i < m_actualHeights.Count; i++)
			{
				// Pixel heights are truncated, so the stacked rectangles can end a few pixels
				// above ClientDY.
				int newHeight = (int)m_actualHeights[i] * ClientDY / 100;
				Rectangle r = new Rectangle(0, curPos, DX, newHeight);
				// Each pane is inset by the border, and the outer edges of the first and last
				// panes are pushed back out by one border; the constructor sets both widths to
				// zero.
				r.Inflate(- m_borderWidthx, - m_borderWidthy);
				if(i == 0)
				{
					r.Y -= m_borderWidthy;
					r.Height +=m_borderWidthy;
				}
				if(i == m_actualHeights.Count-1)
				{
					r.Height +=m_borderWidthy;
				}
				m_rects[i] = r;
				curPos += newHeight;
			}
		}
		public override void RecalcSizes()
		{
			FigureCalcRects();
			for(int i  = 0; i < m_rects.Count; i++)
				((IView)m_browsers[i]).Size=(Rectangle)m_rects[i];
		}

		/// <summary>
		/// Tell all consumers that someplace may want to know that there is a new
		/// focus. This is for full screen reqs. and 'caption' handling.(title bar)
		/// </summary>
		public bool SignalFocusChanged(View view, bool gotfocus)
		{
			// Layout runs again only when a listener exists, since a listener may change captions
			// or the screen mode; the return value tells the caller to refresh once more.
			if(FocusChangedEvent != null)
			{
				FocusChangedEvent(new MultiPageFocusChangedArgs(view, gotfocus));
				RecalcSizes();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Makes the resolved percents the new requests, so later layouts reproduce the current
		/// sizes.
		/// </summary>
		void CopyHeights()
		{
			for(int i = 0; i < m_calcHeights.Count; i++)
				m_calcHeights[i] = m_actualHeights[i];
		}
		void CopyArray(ArrayList dst, ArrayList src)
		{
			dst.Clear();
			for(int i = 0; i < src.Count; i++)
				dst.Add(src[i]);
		}
		/// <summary>
		/// Compares element by element with Equals, so boxed ints match by value.
		/// </summary>
		bool ArraysEqual(ArrayList a1, ArrayList a2)
		{
			if(a1.Count != a2.Count)
				return false;
			for(int i = 0; i < a1.Count; i++)
				if (!a1[i].Equals(a2[i]))
					return false;
			return true;
		}

		/// <summary>
		/// Animates the tapped level and the one below it toward larger heights while the other
		/// panes shrink toward a common size. The space for the two is 100 minus m_smallestPaneSize
		/// for each other pane; for the bottom level there is no pane below, and one more
		/// m_smallestPaneSize is taken off. Example: four levels leave 60; tapping level 1 with
		/// thresholds that do not limit it gives 30 to level 2, 30 to level 1, and (100-30-30)/2 =
		/// 20 to each other pane.
		/// </summary>
		void ZoomPane(int level)
		{
			int i;
			int step = 2;
			int remains = 100 - m_smallestPaneSize * (m_calcHeights.Count - 2);
			int lastPaneHeight;
			int nextLevelHeight = 0;

			int nextlevel = level + 1;
			bool reachedbottom = false;
			bool reachedtop = false;

			if (nextlevel >= m_calcHeights.Count)
			{
				remains -= m_smallestPaneSize;
				nextlevel = -1;
				lastPaneHeight = remains;
				reachedtop = true;
			}
			else
			{
				// The next level is offered what the tapped level leaves over from half of the
				// space.
				nextLevelHeight = remains - FigureThresholdHeight(level, remains/2, false);
			}
			
			if (nextlevel != -1)
			{
				nextLevelHeight = FigureThresholdHeight(nextlevel, nextLevelHeight, false);
				if (nextLevelHeight < (int)m_MinimumHeights[nextlevel])
				{
					nextLevelHeight = (int)m_MinimumHeights[nextlevel];
				}
			}
			else
			{
				nextLevelHeight = 0;
			}
			
			lastPaneHeight = remains - nextLevelHeight;
			
			// A negative minimum on the tapped level caps it at its content, with fakefocus
			// telling the resize handler that it is measured as if focused.
			if ((int)m_MinimumHeights[level] < 0)
			{
				lastPaneHeight = FigureThresholdHeight(level, lastPaneHeight, true);
				if (lastPaneHeight < (int)m_MinimumHeights[level])
				{
					lastPaneHeight = (int)m_MinimumHeights[level];
				}
			}

			int smallerPaneHeight;
			int numDec = m_calcHeights.Count - 2;
			if (nextlevel == -1)
				numDec++;

			if (numDec > 0)
			{
				smallerPaneHeight = (100 - lastPaneHeight - nextLevelHeight) / numDec;
			}
			else
			{
				smallerPaneHeight = 0;
			}

			// The current sizes become the starting frame, and m_zooming switches painting to the
			// snapshots.
			CopyHeights();
			m_zoomedLevel = level;
			m_zooming = true;

			for(i = 0; i < m_actualHeights.Count; i++)
			{
				// Each browser is detached, sized to its target if it is one of the two growing
				// panes, and rendered once into an offscreen DC that OnPaintClientArea blits on
				// every frame.
				RemoveChildView((View)m_browsers[i]);
				int DYY = ((View)m_browsers[i]).DY;
				if(i == level)
				{
					DYY = lastPaneHeight * ClientDY /100;
					((View)m_browsers[i]).DY = DYY;

				}
				if(i == nextlevel)
				{
					DYY = nextLevelHeight * ClientDY /100;
					((View)m_browsers[i]).DY = DYY;
				}
				IntPtr hdc = PelrorenPagesManager.GetOffScreenDC(DX, DYY, "zoompane:hdc");

				PelrorenPagesManager.RenderViewToMemDC(hdc, (View)m_browsers[i], 0, 0, DX, DYY);
				m_cachedBitmapArrays[i] = hdc;
			}

			
			bool done = true;
			int countAnimations = 0;
			ArrayList previous = new ArrayList();
			CopyArray(previous, m_actualHeights);
			// Each round moves heights by a step of 2: other panes shrink toward smallerPaneHeight
			// but not below their minimum, and the two target panes move by Math.Max(i, 1) times
			// the step until they reach their targets.
			while(done)
			{
				countAnimations++;
				done = false;
				for(i = 0; i < m_actualHeights.Count; i++)
				{
					if(i != level && i != nextlevel)
					{
						if ((int)m_actualHeights[i] > smallerPaneHeight)
						{
							// Other panes keep shrinking only until both targets are reached.
							if (!(reachedtop & reachedbottom))
							{
								done = true;
								m_actualHeights[i] = Math.Max((int)m_actualHeights[i] - step, (int)m_MinimumHeights[i]);
							}
						}
						else
						{
							m_actualHeights[i] = smallerPaneHeight;
						}
					}
					else
					{
						int target;
						if(i == level || nextlevel == -1)
							target = lastPaneHeight;
						else
							target = nextLevelHeight;

						if ((int)m_actualHeights[i] != target)
						{
							if((int)m_actualHeights[i] < target)
								m_actualHeights[i] = Math.Min(target, (int)m_actualHeights[i] +  Math.Max(i, 1)*step);
							else
								m_actualHeights[i] = Math.Max(target, (int)m_actualHeights[i] - Math.Max(i, 1)*step);
							done = true;
						} else {
							if(i == level)
								reachedtop = true;
							else
								reachedbottom = true;
						}
					}
				}
				// The last pane absorbs any rounding, so each frame sums to 100.
				if(HeightSum() < 100)
					m_actualHeights[m_actualHeights.Count-1] = (int)m_actualHeights[m_actualHeights.Count-1] + (100-HeightSum());
				if(HeightSum() > 100)
					m_actualHeights[m_actualHeights.Count-1] = (int)m_actualHeights[m_actualHeights.Count-1] - (HeightSum() - 100);
				
				CopyHeights();
				
				RecalcSizes();
				Refresh();
				// A frame identical to the one before ends the loop even if a pane still reports
				// movement, so it cannot spin forever.
				if(ArraysEqual(previous, m_actualHeights) == true)
					done = false;
				CopyArray(previous, m_actualHeights);
			}
			// Live browsers replace the snapshots, and each offscreen DC is released.
			for(i = 0; i < m_actualHeights.Count; i++) 
			{
				AddChildView((View)m_browsers[i]);
				PelrorenPagesManager.ReleaseOffScreenDC((System.IntPtr)m_cachedBitmapArrays[i]);
			}
			m_zooming = false;

			Refresh();
		}
		void UnZoomPane(int level)
		{
			// Only clears the zoomed flag; the heights stay as ZoomPane set them.
			if(!m_zoomed)
				return;

			m_zoomed = false;

		}

		/// <summary>
		/// Finds the tapped level from the item's Type, using level 0 by default, moves focus and
		/// the active state from the old level to it, and zooms it. A TapType of 2 stops here;
		/// other taps are forwarded with Items set to that level's collection.
		/// </summary>
		public virtual void LocalItemTapEvent(TapArgs ta)
		{
			bool needrefresh = false;
			int lvl;
			if(ta.Item != null)
				lvl = WhichLevelTapped((int)ta.Item.Type);
			else
				lvl = 0;

			if(lvl == -1)
				lvl = 0;

			if(m_currentBrowserActive != -1)
			{
				((View)m_browsers[m_currentBrowserActive]).Active = false;

				needrefresh |= SignalFocusChanged((View)m_browsers[m_currentBrowserActive],false);
				UnZoomPane(m_currentBrowserActive);
			}
			m_currentBrowserActive = lvl;

			needrefresh |= SignalFocusChanged((View)m_browsers[m_currentBrowserActive],true);

			((View)m_browsers[m_currentBrowserActive]).Active = true;
			ZoomPane(m_currentBrowserActive);
			RecalcSizes();
			Refresh();
			if(needrefresh)
				Refresh();
			if(ta.TapType == 2)
				return;

			ta.Items = ((View)m_browsers[lvl]).Items;
			FireItemTapEvent(ta);
		}

		/// <summary>
		/// When the selection changes on a level above the last, each lower level is filled with
		/// the children of the selected item, then of its first child, one level deeper each time,
		/// raising UpdateCaptionEvent for each. An exception, such as a missing first child, ends
		/// the cascade; layout then runs again because negative height rules depend on item counts.
		/// </summary>
		public void LocalSelChangedEvent(Item item)
		{
			int lvl = WhichLevelTapped((int)item.Type);
			try
			{
				if(lvl != -1 && lvl != m_browsers.Count-1)
				{
					IView browser = (IView)m_browsers[lvl];
					for(int i = lvl+1; i < m_browsers.Count; i++)
					{
						browser = (IView)m_browsers[i];
						browser.Items = item.Children;
						if(UpdateCaptionEvent != null)
						{
							UpdateCaptionEvent(new UpdateCaptionArgs((View)browser, browser.Items, item.Name));
						}
						item = (Item)item.Children[0];
					}
				}
			}
			catch{}
			RecalcSizes();
			Refresh();
		}
		public override void OnPaintClientArea(IntPtr hdc, Rectangle ClipRect, int StartX, int StartY)
		{
			int StartingPoint = 0;
			// While zooming, the area is cleared to black and each level's snapshot is drawn at
			// the running top of its rectangle, clipped to the rectangle's height; otherwise the
			// child browsers paint themselves.
			if(m_zooming)
			{
				Win32Bitmap.Fill(hdc, Color.Black, StartX, StartY, ClipRect.Width, ClipRect.Height);
			}
			
		
			for(int i = 0; i < m_rects.Count; i++)
			{
				if(m_zooming)
				{
					int x1 = DX;
					int y1 = ((Rectangle)m_rects[i]).Height;
					
					WinCE.Win32.BitBlt(hdc,
						StartX, StartY + StartingPoint, x1, y1,
						(IntPtr)m_cachedBitmapArrays[i],
						0, 0,
						WinCE.Win32.ERop.SRCCOPY
						);
				}
				StartingPoint += ((Rectangle)m_rects[i]).Height;
			}
		}

		/// <summary>
		/// Forwards child render events to this view's own listeners; the handler is subscribed
		/// only under SendRenderEvents.
		/// </summary>
		public virtual void LocalRenderItemEvent(RenderItemArgs ria)
		{
			FireRenderItemEvent(ria);
		}
		private void LocalGestureActionEvent(GestureActionArgs gaa)
		{
			FireGestureActionEvent(gaa);
		}
	}
}
